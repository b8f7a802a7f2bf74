/*
 * Reports whether a screen's physical height or width exceeds a limit plus a percentage tolerance;
 * a limit of zero or less never counts as exceeded.
 */
using CALBEREL.GUI.Windows.Screen;

namespace CALBEREL.GUI.Windows.Extensions
{
  public static class ScreenInfoExtensions
  {
    public static bool IsResolutionLimitExceeded(
      this ScreenInfo screenInfo,
      int resolutionLimit,
      int resolutionLimitAllowedVariance = 10)
    {
      // Limit 1080 with the default 10% gives a threshold of 1188, so a height of 1200 exceeds it.
      return 0 < resolutionLimit && (
        screenInfo.PhysicalMonitorArea.Height > resolutionLimit * (1D + (resolutionLimitAllowedVariance / 100D)) ||
        screenInfo.PhysicalMonitorArea.Width > resolutionLimit * (1D + (resolutionLimitAllowedVariance / 100D)));
    }
  }
}
