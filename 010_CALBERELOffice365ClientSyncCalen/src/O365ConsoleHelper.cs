using System;
using System.Runtime.InteropServices;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    /// <summary>
    /// The sync program has no console of its own (it runs hosted, without window); the test and
    /// command line modes open one to show their output.
    /// </summary>
    public class O365ConsoleHelper
    {
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        /// <summary>
        /// Opens a console window unless the process already has one. Without the Windows console
        /// API (e.g. under Mono) the output goes to the console the process was started from.
        /// </summary>
        public static void ShowConsoleWindow()
        {
            try
            {
                if (GetConsoleWindow() == IntPtr.Zero)
                {
                    AllocConsole();
                }
            }
            catch (DllNotFoundException)
            {
            }
        }
    }
}
