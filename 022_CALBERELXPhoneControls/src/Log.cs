#region Using-Directives

using CALBEREL.Atlas.Log;

#endregion

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Provides a means to access the controls log facilities.
    /// </summary>
    internal static class Log
    {
        /// <summary>
        /// Log access instance.
        /// </summary>
        public static readonly IATLog Control = ATLogFactory.GetOrCreateClientLog("XPhone.Controls", ATLogLevelCategory.Undefined);

        /// <summary>
        /// Log access instance.
        /// </summary>
        public static readonly IATLog Team = ATLogFactory.GetOrCreateClientLog("XPhone.Controls.TeamPanel", ATLogLevelCategory.Undefined);
    }
}
