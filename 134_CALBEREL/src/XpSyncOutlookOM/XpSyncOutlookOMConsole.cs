using System;
using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncOutlookOM
{
    /// <summary>
    /// Console of the debug test mode (-dt) of the windows program.
    /// </summary>
    internal static class XpSyncOutlookOMConsole
    {
        [DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
        private static extern bool NativeAllocConsole();

        /// <summary>
        /// Opens a console window for the debug output. Without the Windows console API (e.g. under Mono) the output goes
        /// to the console the program was started from.
        /// </summary>
        public static void AllocConsole()
        {
            try
            {
                NativeAllocConsole();
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }
        }
    }
}
