using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Message that notifies what the item stretch of screen selection has been changed.
    /// </summary>
    public class ScreenSelectionMessageItemStretchChanged : MessageBase
    {
        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionMessageItemStretchChanged"/> class.
        /// </summary>
        /// <param name="itemStretch">The new item stretch of screen selection.</param>
        public ScreenSelectionMessageItemStretchChanged(ScreenSelectionItemStretch itemStretch) : base()
        {
            // The stretch value is fixed at construction; the private setter keeps the message
            // unchanged after it is sent.
            ItemStretch = itemStretch;
        }

        /// <summary>
        /// Gets the new item stretch of screen selection.
        /// </summary>
        public ScreenSelectionItemStretch ItemStretch
        {
            get;
            private set;
        }
    }
}
