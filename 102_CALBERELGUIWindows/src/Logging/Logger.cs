using System;
using CALBEREL.Atlas.Log;

namespace CALBEREL.GUI.Windows.Logging
{
    /// <summary>
    /// Client log of the GUI pieces (screens, image viewer).
    /// </summary>
    internal static class Logger
    {
        private static readonly IATLog s_log = ATLogFactory.GetOrCreateClientLog("GUI.Windows", ATLogLevelCategory.Common);

        public static void INFO(string a_msg) => s_log.INFO(a_msg);

        public static void ERROR(Func<string> a_msgFunc) => s_log.ERROR(a_msgFunc);
    }
}
