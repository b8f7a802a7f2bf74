/*
 * Declares the P/Invoke signatures, structures and constants that ScreenInfos uses to enumerate
 * monitors, read their info and effective DPI, and query the task bar through app bar messages.
 * Callers must set cbSize in each structure before passing it.
 */
using System;
using System.Runtime.InteropServices;
using CALBEREL.GUI.Windows.Screen;

namespace CALBEREL.GUI.Windows.Win32
{
    /// <summary>
    /// Win32 functions and constants for monitors and the task bar (user32, shell32, shcore).
    /// </summary>
    internal static class Native
    {
        /// <summary>
        /// Edge values as the app bar data reports them in uEdge.
        /// </summary>
        public const int ABE_LEFT = 0;
        public const int ABE_TOP = 1;
        public const int ABE_RIGHT = 2;
        public const int ABE_BOTTOM = 3;

        /// <summary>
        /// Message codes for SHAppBarMessage, and the auto-hide bit in the result of ABM_GETSTATE.
        /// </summary>
        public const int ABM_GETSTATE = 0x04;
        public const int ABM_GETTASKBARPOS = 0x05;
        public const int ABS_AUTOHIDE = 0x01;

        public const uint MONITORINFOF_PRIMARY = 0x01;
        public const uint MONITOR_DEFAULTTONEAREST = 0x02;
        public const int MDT_EFFECTIVE_DPI = 0;

        [StructLayout(LayoutKind.Sequential)]
        public struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            public uint uEdge;
            public ScreenInfos.Rect rc;
            public IntPtr lParam;
        }

        /// <summary>
        /// CharSet.Auto here and on GetMonitorInfo makes both choose the same character width. That
        /// way szDevice's 32 characters marshal at the size the native call writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MONITORINFOEX
        {
            public int cbSize;
            public ScreenInfos.Rect rcMonitor;
            public ScreenInfos.Rect rcWork;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szDevice;
        }

        /// <summary>
        /// Returning true continues the enumeration; returning false stops it.
        /// </summary>
        public delegate bool MonitorEnumProc(IntPtr a_hMonitor, IntPtr a_hdcMonitor, ref ScreenInfos.Rect a_rect, IntPtr a_data);

        [DllImport("user32.dll")]
        public static extern bool EnumDisplayMonitors(IntPtr a_hdc, IntPtr a_clip, MonitorEnumProc a_callback, IntPtr a_data);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetMonitorInfo(IntPtr a_hMonitor, ref MONITORINFOEX a_info);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromRect(ref ScreenInfos.Rect a_rect, uint a_flags);

        [DllImport("shell32.dll")]
        public static extern IntPtr SHAppBarMessage(int a_message, ref APPBARDATA a_data);

        /// <summary>
        /// Returns an HRESULT, where zero means success. shcore.dll exists only from Windows 8.1
        /// on.
        /// </summary>
        [DllImport("shcore.dll")]
        public static extern int GetDpiForMonitor(IntPtr a_hMonitor, int a_dpiType, out uint a_dpiX, out uint a_dpiY);
    }
}
