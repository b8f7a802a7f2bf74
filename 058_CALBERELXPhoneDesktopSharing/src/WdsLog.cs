/*
 * Provides one shared client log for desktop sharing, which the observer classes write their
 * traces and warnings to.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.DesktopSharing
{
    ///------------------------------------------------------------------------
    /// <summary>
    /// DesktopSharing log definitions
    /// </summary>
    internal class WdsLog
    {
        public static readonly IATLog DesktopSharing = ATLogFactory.GetOrCreateClientLog("XPhone.DesktopSharing");
    }
}
