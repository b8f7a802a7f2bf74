using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Message that notifies what the height of screen selection item has been changed.
    /// </summary>
    public class ScreenSelectionMessageItemHeightChanged : MessageBase
    {
        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionMessageItemHeightChanged"/> class.
        /// </summary>
        /// <param name="itemHeight">The new height of screen selection item.</param>
        public ScreenSelectionMessageItemHeightChanged(double itemHeight) : base()
        {
            // Stores the height as passed; this message does not clamp negatives.
            ItemHeight = itemHeight;
        }

        /// <summary>
        /// Gets the new height of screen selection item.
        /// </summary>
        public double ItemHeight
        {
            get;
            private set;
        }
    }
}
