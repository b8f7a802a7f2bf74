/*
 * Declares the Win32 entry points the view models call: wallpaper changes, window moves and
 * lookup, file moves, and system error text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CALBEREL.XPhone.ViewModel
{
    /// <summary>
    /// Win32 functions of the view models (user32, kernel32).
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The action for SystemParametersInfo that sets the desktop wallpaper.
        /// </summary>
        public const int SPI_SETDESKWALLPAPER = 0x0014;
        /// <summary>
        /// These flags are combined to write the setting to the user profile and to broadcast the
        /// change.
        /// </summary>
        public const int SPIF_UPDATEINIFILE = 0x01;
        public const int SPIF_SENDCHANGE = 0x02;

        [Flags]
        public enum FormatMessageFlags : uint
        {
            /// <summary>
            /// Takes the message text for an error code from the system message table.
            /// </summary>
            FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SystemParametersInfo(int a_action, int a_param, string a_value, int a_winIni);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr a_hWnd, int a_x, int a_y, int a_width, int a_height, bool a_repaint);

        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(System.Drawing.Point a_point);

        /// <summary>
        /// Because SetLastError is on, Marshal.GetLastWin32Error gives the cause when the call
        /// returns false.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool MoveFileEx(string a_existingFileName, string a_newFileName, int a_flags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern uint FormatMessage(FormatMessageFlags a_flags, IntPtr a_source, uint a_messageId, uint a_languageId, StringBuilder a_buffer, int a_size, IntPtr[] a_arguments);
    }
}
