using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Message that notifies what the resolution limit of screen selection has been changed.
    /// </summary>
    public class ScreenSelectionMessageResolutionLimitChanged : MessageBase
    {
        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionMessageResolutionLimitChanged"/> class.
        /// </summary>
        /// <param name="resolutionLimit">The new resolution limit of screen selection.</param>
        public ScreenSelectionMessageResolutionLimitChanged(int resolutionLimit) : base()
        {
            // Stores the limit as passed; this message does not clamp negatives.
            ResolutionLimit = resolutionLimit;
        }

        /// <summary>
        /// Gets the new resolution limit size of screen selection.
        /// </summary>
        public int ResolutionLimit
        {
            get;
            private set;
        }
    }
}
