using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Message that notifies what the width of screen selection item has been changed.
    /// </summary>
    public class ScreenSelectionMessageItemWidthChanged : MessageBase
    {
        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionMessageItemWidthChanged"/> class.
        /// </summary>
        /// <param name="itemWidth">The new width of screen selection item.</param>
        public ScreenSelectionMessageItemWidthChanged(double itemWidth) : base()
        {
            // Stores the width as passed; this message does not clamp negatives.
            ItemWidth = itemWidth;
        }

        /// <summary>
        /// Gets the new width of screen selection item.
        /// </summary>
        public double ItemWidth
        {
            get;
            private set;
        }
    }
}
