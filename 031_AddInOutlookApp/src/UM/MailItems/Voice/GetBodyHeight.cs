/*
 * Finds the first descendant window of the given window whose class name equals the body class. It
 * reads that window's screen rectangle and reports its height in pixels through Out_Height. No
 * height is reported when no such window exists or the rectangle cannot be read, and exceptions go
 * to Out_Log_Error instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AddInOutlookApp.UM.MailItems.Voice
{
    /// <summary>
    /// Measures the height of the message body window (class _WwG) below an inspector or explorer window and
    /// reports it through Out_Height; nothing is reported when no body window is found.
    /// </summary>
    internal class GetBodyHeight
    {
        private const string BodyWndClassName = "_WwG";

        private delegate bool EnumWindowsProc(IntPtr a_hwnd, IntPtr a_lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        public event Action<string> Out_Log_Error;
        public event Action<int> Out_Height;

        public void In_Execute(IntPtr a_hwnd)
        {
            try
            {
                IntPtr body = IntPtr.Zero;
                // EnumChildWindows visits descendants as well as direct children. The callback
                // runs synchronously, so the captured body is already set when the check below
                // runs.
                EnumChildWindows(a_hwnd, (a_child, a_lParam) =>
                {
                    var className = new StringBuilder(256);
                    GetClassName(a_child, className, className.Capacity);
                    if (className.ToString() != BodyWndClassName)
                        return true;
                    body = a_child;
                    // Returning false ends the walk at the first matching window.
                    return false;
                }, IntPtr.Zero);

                if (body == IntPtr.Zero || !GetWindowRect(body, out RECT rect))
                    return;
                // Example: Top 200 and Bottom 650 give a height of 450.
                Out_Height?.Invoke(rect.Bottom - rect.Top);
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke("GetBodyHeight.In_Execute Exception: " + ex);
            }
        }
    }
}
