using System;
using System.Runtime.InteropServices;

namespace CALBEREL.Common
{
    /// <summary>
    /// The user32 and kernel32 calls the Lync adapter makes on windows and processes.
    /// </summary>
    public static class Win32API
    {
        private const int WM_CLOSE = 0x0010;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

        /// <summary>
        /// Asks the window to close, as its close button does.
        /// </summary>
        public static void CloseWindow(IntPtr a_hWnd)
        {
            PostMessage(a_hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// True for a 64-bit process: one on a 64-bit Windows that does not run under WOW64.
        /// </summary>
        public static bool Is64BitProcess(IntPtr a_hProcess)
        {
            return Environment.Is64BitOperatingSystem && IsWow64Process(a_hProcess, out bool wow64) && !wow64;
        }
    }
}
