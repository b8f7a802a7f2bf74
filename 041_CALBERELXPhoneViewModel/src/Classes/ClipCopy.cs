using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Reads the clipboard text for the dial hotkey; with copyText the selection of the focused
    /// application is copied first (Ctrl+C is sent to it).
    /// </summary>
    internal static class ClipCopy
    {
        private const byte VK_CONTROL = 0x11;
        private const byte VK_C = 0x43;
        private const uint KEYEVENTF_KEYUP = 0x2;

        public static async Task<string> ClipCopyTextAsync(bool copyText = false)
        {
            if (copyText)
            {
                keybd_event(VK_CONTROL, 0, 0, UIntPtr.Zero);
                keybd_event(VK_C, 0, 0, UIntPtr.Zero);
                keybd_event(VK_C, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
                keybd_event(VK_CONTROL, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
                // the other application copies asynchronously
                await Task.Delay(200);
            }
            return Clipboard.ContainsText() ? Clipboard.GetText() : null;
        }

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte a_vk, byte a_scan, uint a_flags, UIntPtr a_extraInfo);
    }
}
