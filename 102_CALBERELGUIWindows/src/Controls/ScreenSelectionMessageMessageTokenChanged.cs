using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Message that notifies what the message token of screen selection has been changed.
    /// </summary>
    public class ScreenSelectionMessageMessageTokenChanged : MessageBase
    {
        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionMessageMessageTokenChanged"/> class.
        /// </summary>
        /// <param name="messageToken">The new message token of screen selection.</param>
        public ScreenSelectionMessageMessageTokenChanged(object messageToken) : base()
        {
            // The token may be null; it is stored exactly as passed.
            MessageToken = messageToken;
        }

        /// <summary>
        /// Gets the new message token of screen selection.
        /// </summary>
        public object MessageToken
        {
            get;
            private set;
        }
    }
}
