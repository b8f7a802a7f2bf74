using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace CALBEREL.Common.PInvoke
{
    /// <summary>
    /// Window and process lookups of user32 that the Lync adapter needs to find the Lync main window.
    /// </summary>
    public static class PInvoke
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        /// <summary>
        /// The class name of the window, or an empty string for no window.
        /// </summary>
        public static string GetWindowClassName(IntPtr a_hWnd)
        {
            var className = new StringBuilder(256);
            return a_hWnd != IntPtr.Zero && GetClassName(a_hWnd, className, className.Capacity) > 0 ? className.ToString() : string.Empty;
        }

        /// <summary>
        /// The id of the process that owns the first top-level window of the class, or 0 if there is none.
        /// </summary>
        public static int FindWindowProcessID(string a_className)
        {
            IntPtr hWnd = FindWindow(a_className, null);
            if (hWnd == IntPtr.Zero)
                return 0;
            GetWindowThreadProcessId(hWnd, out int processId);
            return processId;
        }

        /// <summary>
        /// The version of the main module of the process.
        /// </summary>
        public static FileVersionInfo GetProcessModuleVersion(int a_processId)
        {
            using (Process process = Process.GetProcessById(a_processId))
                return process.MainModule.FileVersionInfo;
        }
    }
}
