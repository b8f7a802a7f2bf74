/*
 * user32 declarations for moving windows, reading their screen rectangle and getting the active
 * window handle.
 */
using System;
using System.Runtime.InteropServices;

namespace CALBEREL.XPhone.View
{
    /// <summary>
    /// Win32 functions of the views (user32).
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Sequential layout keeps the field order Left, Top, Right, Bottom that GetWindowRect
        /// fills; width is Right minus Left.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr a_hWnd, int a_x, int a_y, int a_width, int a_height, bool a_repaint);

        /// <summary>
        /// Passed by ref so the native call can write the rectangle back into the caller's struct.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr a_hWnd, ref Rect a_rect);

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();
    }
}
