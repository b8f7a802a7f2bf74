using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    ///     The Generic class XPContactToast is the holder for the ContactToasts send by the Server.
    /// </summary>
    public class XPContactToast : ATPropertyChangedBase
    {
        /// <summary>
        ///     Contructor for the ContactToasts send by the Server.
        /// </summary>
        /// <param name="a_message">the message</param>
        /// <param name="a_title">the title</param>
        /// <param name="a_addedGroups">the list of added groups</param>
        /// <param name="a_removedGroups">the list of removed groups</param>
        public XPContactToast(string                a_message,
                              string                a_title,
                              IList<Guid>           a_addedGroups,
                              IList<Guid>           a_removedGroups)
        {
            // This is the display time of ten seconds. The manager keeps the toast in its list for
            // twenty seconds to suppress duplicates, which is longer than it is shown.
            this.ShowTimeSpan = TimeSpan.FromSeconds(10);
            this.Message = a_message;
            this.Title = a_title;
            this.AddedGroups = a_addedGroups;
            this.RemovedGroups = a_removedGroups;
        }

        /// <summary>
        ///     ATPropertyInfo Object for the content <see cref="Title" />
        /// </summary>
        public static readonly ATPropertyInfo TitleProperty = ATPropertyInfo.Create<XPContactToast>(rs => rs.Title, 
            true, 
            false);

        /// <summary>
        ///     ATPropertyInfo Object for the content <see cref="Message" />
        /// </summary>
        public static readonly ATPropertyInfo MessageProperty = ATPropertyInfo.Create<XPContactToast>(rs => rs.Message,
            true, 
            false);

        /// <summary>
        ///     For client side when toast is closed and has an action it should be called.
        /// </summary>
        public Action ActionAfterClose;

        /// <summary>
        ///     Toast title, can change during runtime and must update outside.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string Title
        {
            get => this.AutoGet<string>();
            // The setter goes through AutoSet, so assignments raise change notification. In this
            // file it is assigned only by the constructor.
            private set => this.AutoSet<string>(value);
        }

        /// <summary>
        ///     Toast message, can change during runtime and must update outside.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string Message
        {
            get => this.AutoGet<string>();
            private set => this.AutoSet<string>(value);
        }

        /// <summary>
        ///     Gets or internal sets the show time timespan.
        /// </summary>
        /// <value>Timespan to show the message at all.</value>
        public TimeSpan ShowTimeSpan { get; private set; }

        /// <summary>
        /// The list is stored as passed, not copied. The manager always passes an empty list for
        /// whichever of the added or removed lists does not apply.
        /// </summary>
        internal IList<Guid> AddedGroups { get; private set; }

        internal IList<Guid> RemovedGroups { get; private set; }
    }
}
