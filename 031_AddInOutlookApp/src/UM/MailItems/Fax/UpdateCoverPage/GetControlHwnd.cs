/*
 * Finds one control among all descendant windows of a parent window with the Win32 child-window
 * enumeration, matching on window class, control ID and optionally window text. The result and any
 * error are reported through events rather than returned, and nothing is raised when no window
 * matches.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using CALBEREL.EBCPatterns;

namespace AddInOutlookApp.UM.MailItems.Fax.UpdateCoverPage
{
    /// <summary>
    /// Searches the child windows of a window for the control with the given window class and control ID
    /// (and window text, where one is given) and reports its handle with its class name.
    /// </summary>
    internal class GetControlHwnd
    {
        private delegate bool EnumWindowsProc(IntPtr a_hwnd, IntPtr a_lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
        [DllImport("user32.dll")]
        private static extern int GetDlgCtrlID(IntPtr hWnd);

        public event Action<string> Out_Log_Error;
        public event Action<CALBERELTuple<IntPtr, string>> Out_Hwnd_2_WndClassName;

        public void In_Execute(IntPtr a_parentHwnd, string a_wndClassName, int a_controlId, string a_windowText)
        {
            try
            {
                IntPtr found = IntPtr.Zero;
                // EnumChildWindows walks grandchildren as well as children and calls the lambda
                // synchronously, so found is set before the call returns. Returning false from the
                // lambda stops the walk at the first match.
                EnumChildWindows(a_parentHwnd, (a_hwnd, a_lParam) =>
                {
                    var className = new StringBuilder(256);
                    // Class names longer than the 256-character buffer are cut off and then never
                    // equal the wanted name.
                    GetClassName(a_hwnd, className, className.Capacity);
                    if (className.ToString() != a_wndClassName || GetDlgCtrlID(a_hwnd) != a_controlId)
                        return true;
                    var text = new StringBuilder(256);
                    GetWindowText(a_hwnd, text, text.Capacity);
                    // A null or empty a_windowText matches any text; UpdateCoverPage passes an
                    // empty string this way.
                    if (!string.IsNullOrEmpty(a_windowText) && text.ToString() != a_windowText)
                        return true;
                    found = a_hwnd;
                    return false;
                }, IntPtr.Zero);

                if (found != IntPtr.Zero)
                    Out_Hwnd_2_WndClassName?.Invoke(new CALBERELTuple<IntPtr, string>(found, a_wndClassName));
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke("GetControlHwnd.In_Execute Exception: " + ex);
            }
        }
    }
}
