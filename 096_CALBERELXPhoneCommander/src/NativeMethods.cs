/*
 * P/Invoke declarations of user32 and kernel32 functions: registering a window message, the active
 * console session id, sending messages with and without a timeout, enumerating top-level windows,
 * and the thread-input and window-position calls.
 */
using System;
using System.Runtime.InteropServices;

namespace CALBEREL.XPhone.Commander
{
    /// <summary>
    /// Win32 functions the single-instance message exchange and the action dialog call.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Returning nonzero continues the enumeration; returning zero stops it.
        /// </summary>
        internal delegate int EnumWindowsProc(IntPtr a_hWnd, IntPtr a_lParam);

        /// <summary>
        /// Returns zero on failure; otherwise the id lies in the range reserved for registered
        /// messages.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint RegisterWindowMessage(string a_message);

        [DllImport("kernel32.dll")]
        internal static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("user32.dll")]
        internal static extern IntPtr SendMessage(IntPtr a_hWnd, int a_msg, IntPtr a_wParam, IntPtr a_lParam);

        /// <summary>
        /// A nonzero return means the window answered in time, and a_result then holds its reply;
        /// a_timeout is in milliseconds.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int SendMessageTimeout(IntPtr a_hWnd, int a_msg, IntPtr a_wParam, IntPtr a_lParam, int a_flags, int a_timeout, out int a_result);

        [DllImport("user32.dll")]
        internal static extern bool EnumWindows(EnumWindowsProc a_callback, IntPtr a_lParam);

        /// <summary>
        /// With IntPtr.Zero as a_processId the process id is not written, and only the thread id is
        /// returned.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern uint GetWindowThreadProcessId(IntPtr a_hWnd, IntPtr a_processId);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        internal static extern bool AttachThreadInput(uint a_attach, uint a_attachTo, bool a_doAttach);

        [DllImport("user32.dll")]
        internal static extern bool SetWindowPos(IntPtr a_hWnd, IntPtr a_hWndInsertAfter, int a_x, int a_y, int a_cx, int a_cy, uint a_flags);
    }
}
