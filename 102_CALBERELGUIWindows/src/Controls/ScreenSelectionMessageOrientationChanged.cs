using System.Windows.Controls;

using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Message that notifies what the orientation of screen selection has been changed.
    /// </summary>
    public class ScreenSelectionMessageOrientationChanged : MessageBase
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionMessageOrientationChanged"/> class.
        /// </summary>
        /// <param name="orientation">The new orientation of screen selection.</param>
        public ScreenSelectionMessageOrientationChanged(Orientation orientation) : base()
        {
            // The orientation is fixed at construction; the private setter keeps it unchanged
            // after sending.
            Orientation = orientation;
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Gets the new orientation of screen selection.
        /// </summary>
        public Orientation Orientation
        {
            get;
            private set;
        }

        #endregion
    }
}
