using System.Collections.Generic;

using GalaSoft.MvvmLight.Messaging;

using CALBEREL.GUI.Windows.Screen;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Message that notifies what the screen has been selected.
    /// </summary>
    public class ScreenSelectionMessageSelected : MessageBase
    {
        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionMessageSelected"/> class.
        /// </summary>
        /// <param name="screenInfo">The information about selected screen.</param>
        /// <param name="isResolutionLimitExceeded">Whether limit of selected screen resolution exceeded.</param>
        public ScreenSelectionMessageSelected(ScreenInfo screenInfo, bool isResolutionLimitExceeded) : base()
        {
            ScreenInfo = screenInfo;
            IsResolutionLimitExceeded = isResolutionLimitExceeded;
            // Options is null unless the overload that takes options is used.
            Options = null;
        }

        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionMessageSelected"/> class.
        /// </summary>
        /// <param name="screenInfo">The information about selected screen.</param>
        /// <param name="isResolutionLimitExceeded">Whether limit of selected screen resolution exceeded.</param>
        /// <param name="options">The action options.</param>
        public ScreenSelectionMessageSelected(ScreenInfo screenInfo, bool isResolutionLimitExceeded, Dictionary<string, object> options)
            : this(screenInfo, isResolutionLimitExceeded)
        {
            // Runs after the chained constructor, so it replaces the null set there; a null
            // argument keeps Options null.
            Options = options;
        }

        /// <summary>
        /// Gets the information about selected screen.
        /// </summary>
        public ScreenInfo ScreenInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the whether limit of selected screen resolution exceeded.
        /// </summary>
        public bool IsResolutionLimitExceeded
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        public Dictionary<string, object> Options
        {
            get;
            private set;
        }
    }
}
