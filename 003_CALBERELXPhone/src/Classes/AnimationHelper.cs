using CALBEREL.Atlas;
using System.Windows;
using System.Windows.Media;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// The fields are set once by the static constructor but stay publicly writable.
    /// </summary>
    public static class AnimationHelper
    {
        /// <summary>A category for a frame rate - "Low", "Medium" or "High"</summary>
        public static FrameRateCategory FrameRateCategory;

        /// <summary>The desired frame rate for animations</summary>
        /// <remarks>Depends on the frame rate category, either of a low, medium or high value</remarks>
        public static int DesiredFrameRate;

        private const int LowAnimationRate = 5;
        private const int MediumAnimationRate = 30;
        private const int HighAnimationRate = 60;

        /// <summary>
        /// Initializes the <see cref="AnimationHelper"/> class.
        /// </summary>
        static AnimationHelper()
        {
            // IsRemoteApp is nullable, so null counts as not remote. A remote app or terminal
            // server session forces Low whatever the graphics hardware.
            if (ATSystemInfo.IsRemoteApp == true || ATSystemInfo.IsTerminalServerSession)
            {
                // Remote Desktop normally has a virtual driver instead of a physical one.
                // Fallback to the slowest animation rate.
                AnimationHelper.FrameRateCategory = FrameRateCategory.Low;
                AnimationHelper.DesiredFrameRate = LowAnimationRate;
            }
            else
            {

                // Tier keeps the WPF rendering tier in its high word, so the shift gives 0, 1 or
                // 2. Tier 0 and any other value fall through to Low (5 fps).
                switch (RenderCapability.Tier >> 16)
                {
                    case 1:
                        AnimationHelper.FrameRateCategory = FrameRateCategory.Medium;
                        AnimationHelper.DesiredFrameRate = MediumAnimationRate;
                        break;
                    case 2:
                        AnimationHelper.FrameRateCategory = FrameRateCategory.High;
                        AnimationHelper.DesiredFrameRate = HighAnimationRate;
                        break;
                    default:
                        AnimationHelper.FrameRateCategory = FrameRateCategory.Low;
                        AnimationHelper.DesiredFrameRate = LowAnimationRate;
                        break;
                }
            }
        }
    }
}
