/*
 * Declares P/Invoke entry points in user32 for moving windows and translating keys, and in
 * kernel32 for formatting system messages; callers handle return values and buffer sizes
 * themselves.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CALBEREL.XPhone
{
    /// <summary>
    /// Win32 functions of the configuration pages (user32, kernel32).
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr a_hWnd, int a_x, int a_y, int a_width, int a_height, bool a_repaint);

        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint a_code, uint a_mapType);

        /// <summary>
        /// Fills a 256-byte array, one state byte per virtual key.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] a_keyState);

        /// <summary>
        /// Writes at most a_bufferSize UTF-16 characters, so the StringBuilder needs at least that
        /// capacity.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int ToUnicode(uint a_virtualKey, uint a_scanCode, byte[] a_keyState, StringBuilder a_buffer, int a_bufferSize, uint a_flags);

        /// <summary>
        /// CharSet.Unicode binds FormatMessageW; a_size counts characters and the result is the
        /// count written, zero on failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern uint FormatMessage(uint a_flags, IntPtr a_source, uint a_messageId, uint a_languageId, StringBuilder a_buffer, int a_size, IntPtr[] a_arguments);
    }
}
