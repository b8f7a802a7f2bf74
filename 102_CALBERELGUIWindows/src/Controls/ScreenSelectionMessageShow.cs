using System;
using System.Collections.Generic;
using System.Windows;

using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Message that asks to show screen selection.
    /// </summary>
    public class ScreenSelectionMessageShow : MessageBase
    {
        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionMessageShow"/> class.
        /// </summary>
        public ScreenSelectionMessageShow() : base()
        {
            // All three start null; the sender sets whichever it needs before sending.
            ActionSelected = null;
            Options = null;
            PlacementTarget = null;
        }

        /// <summary>
        /// Gets or sets the action that will be called when screen selection selected in screen selection view model and wants to notify view.
        /// </summary>
        /// <remarks>This property is used when screen selection view wants to know when screen will
        /// be selected and selected item, and since these events screen does not have, because it is
        /// wide-system and has not any message/handler channel.</remarks>
        public Action<ScreenSelectionMessageSelected> ActionSelected
        {
            // Optional callback; null when the sender does not ask to be told about the selection.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the actions options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        public Dictionary<string, object> Options
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the location of popup placement help.
        /// 
        /// This property is used when screen selection is opened through popup.
        /// </summary>
        /// <value>Default value is <i>null</i>.</value>
        public UIElement PlacementTarget
        {
            get;
            set;
        }
    }
}
