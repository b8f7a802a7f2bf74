using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Message that notifies what the resolution limit allowed variance of screen selection has been changed.
    /// </summary>
    public class ScreenSelectionMessageResolutionLimitAllowedVarianceChanged : MessageBase
    {
        /// <summary>
        /// Creates a new instance of <see cref="ScreenSelectionMessageResolutionLimitAllowedVarianceChanged"/> class.
        /// </summary>
        /// <param name="resolutionLimitAllowedVariance">The new resolution limit allowed variance of screen selection.</param>
        public ScreenSelectionMessageResolutionLimitAllowedVarianceChanged(int resolutionLimitAllowedVariance) : base()
        {
            // Stores the variance as passed; this message does not clamp negatives.
            ResolutionLimitAllowedVariance = resolutionLimitAllowedVariance;
        }

        /// <summary>
        /// Gets the new resolution limit allowed variance size of screen selection.
        /// </summary>
        public int ResolutionLimitAllowedVariance
        {
            get;
            private set;
        }
    }
}
