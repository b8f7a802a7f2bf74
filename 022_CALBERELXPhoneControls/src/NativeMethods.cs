using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Window messages handled by the controls.
    /// </summary>
    internal enum UIFWindowMsgCodes
    {
        /// <summary>
        /// The lParam of this message points to a MinMaxInfo.
        /// </summary>
        WM_GETMINMAXINFO = 0x0024
    }

    /// <summary>
    /// Offsets for GetWindowLong/SetWindowLong.
    /// </summary>
    internal enum UIFGetWindowConstants
    {
        /// <summary>
        /// Index of the window style bits.
        /// </summary>
        GWL_STYLE = -16
    }

    /// <summary>
    /// Win32 functions of the controls (user32).
    /// </summary>
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// MINMAXINFO of WM_GETMINMAXINFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MinMaxInfo
        {
            /// <summary>
            /// Field order matches the native MINMAXINFO; Reserved is not used.
            /// </summary>
            public Point Reserved;
            public Point MaxSize;
            public Point MaxPosition;
            public Point MinTrackSize;
            public Point MaxTrackSize;
        }

        /// <summary>
        /// The window hook's result for a message: nothing further to return.
        /// </summary>
        public static IntPtr WindowProc(IntPtr a_hwnd, int a_msg, IntPtr a_wParam, IntPtr a_lParam, ref bool a_handled)
        {
            // Always returns zero and leaves a_handled as passed in.
            return IntPtr.Zero;
        }

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr a_hWnd, int a_x, int a_y, int a_width, int a_height, bool a_repaint);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr a_hWnd, int a_index);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr a_hWnd, int a_index, int a_newLong);

        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint a_code, uint a_mapType);

        /// <summary>
        /// The array must have 256 entries, one per virtual key.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] a_keyState);

        /// <summary>
        /// Returns the number of characters written, or a negative value for a dead key.
        /// a_bufferSize counts characters.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int ToUnicode(uint a_virtualKey, uint a_scanCode, byte[] a_keyState, StringBuilder a_buffer, int a_bufferSize, uint a_flags);
    }
}
