/*
 * Declares the user32 calls that register and release system-wide hotkeys for a window handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Win32 functions for system-wide hotkeys (user32).
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// WPF ModifierKeys values equal the Win32 MOD_ flags, so they pass straight through.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr a_hWnd, int a_id, ModifierKeys a_modifiers, int a_virtualKey);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr a_hWnd, int a_id);
    }
}
