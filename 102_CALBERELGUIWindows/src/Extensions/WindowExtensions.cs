/*
 * Win32 and DWM interop for WPF windows. It hides a window from the task switcher by marking it a
 * tool window, strips caption, frame and edge styles, and moves and sizes it in physical pixels.
 * It also toggles DWM non-client rendering for a drop shadow. Each method reads the native handle
 * through WindowInteropHelper, which is zero until the window's handle has been created. Style
 * edits call GetWindowLong/SetWindowLong in 32-bit processes and the Ptr variants in 64-bit ones,
 * because user32 exports the Ptr entry points only for 64-bit processes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CALBEREL.GUI.Windows.Extensions
{
  public static class WindowExtensions
  {
    /// <summary>
    /// These carry the values of the same-named Win32 and DWM constants; WS_* bits go in GWL_STYLE
    /// and WS_EX_* bits in GWL_EXSTYLE.
    /// </summary>
    private const int DWMNC_NCRENDERING_POLICY_USEWINDOWSTYLE = 0x00000000;
    private const int DWMNC_NCRENDERING_POLICY_ENABLED = 0x00000002;
    private const int DWMWA_NCRENDERING_POLICY = 2;
    private const int GWL_EXSTYLE = -20;
    private const int GWL_STYLE = -16;
    private const int WS_CAPTION = 0x00C00000;
    private const int WS_MAXIMIZE = 0x01000000;
    private const int WS_MINIMIZE = 0x20000000;
    private const int WS_SYSMENU = 0x00080000;
    private const int WS_THICKFRAME = 0x00040000;
    private const int WS_EX_CLIENTEDGE = 0x00000200;
    private const int WS_EX_DLGMODALFRAME = 0x00000001;
    private const int WS_EX_STATICEDGE = 0x00020000;
    private const int WS_EX_TOOLWINDOW = 0x00000080;

    /// <summary>
    /// Defines Margins properties
    /// </summary>
    public struct Margins
    {
      /// <summary>
      /// Field order Left, Right, Top, Bottom matches the native MARGINS layout that
      /// DwmExtendFrameIntoClientArea reads by reference.
      /// </summary>
      public int Left;
      public int Right;
      public int Top;
      public int Bottom;
    }

    [DllImport("DWMAPI.DLL")]
    private static extern int DwmExtendFrameIntoClientArea(
      IntPtr hWnd,
      ref Margins pMarInset);

    [DllImport("DWMAPI.DLL")]
    private static extern int DwmSetWindowAttribute(
      IntPtr hwnd,
      int attr,
      ref int attrValue,
      int attrSize);

    [DllImport("USER32.DLL")]
    private static extern IntPtr GetWindowLong(
      IntPtr hWnd,
      int nIndex);

    [DllImport("USER32.DLL")]
    private static extern IntPtr GetWindowLongPtr(
      IntPtr hWnd,
      int nIndex);

    [DllImport("USER32.DLL")]
    private static extern IntPtr SetWindowLong(
      IntPtr hWnd,
      int nIndex,
      IntPtr dwNewLong);

    [DllImport("USER32.DLL")]
    private static extern IntPtr SetWindowLongPtr(
      IntPtr hWnd,
      int nIndex,
        IntPtr dwNewLong);

    [DllImport("USER32.DLL", SetLastError = true)]
    private static extern bool MoveWindow(
      IntPtr hWnd,
      int left,
      int top,
      int width,
      int height,
      bool repaint);

    public static void HideInAppSwitcher(
      this Window window)
    {
      var handle = new WindowInteropHelper(window).Handle;

      // IntPtr.Size is 4 only in a 32-bit process.
      if (IntPtr.Size.Equals(4))
      {
        var extendedWindowStyle = GetWindowLong(handle, GWL_EXSTYLE).ToInt32();
        // OR-ing keeps every other extended style bit; tool windows are left out of the taskbar
        // and Alt+Tab.
        extendedWindowStyle |= WS_EX_TOOLWINDOW;
        SetWindowLong(handle, GWL_EXSTYLE, new IntPtr(extendedWindowStyle));
      }
      else
      {
        // ToInt64 keeps the full 64-bit style value, so no upper bits are lost on write-back.
        var extendedWindowStyle = GetWindowLongPtr(handle, GWL_EXSTYLE).ToInt64();
        extendedWindowStyle |= WS_EX_TOOLWINDOW;
        SetWindowLongPtr(handle, GWL_EXSTYLE, new IntPtr(extendedWindowStyle));
      }
    }

    /// <summary>
    /// Moves the given Window instance 
    /// to the specified pixel position. 
    /// If -1 is given for the width / height,
    /// the actual width / height of the window is
    /// used for the new monitor area.
    /// </summary>
    /// <param name="window">This Window instance</param>
    /// <param name="physicalLeft">The physical pixel position to the left</param>
    /// <param name="physicalTop">The physical pixel position to the top</param>
    /// <param name="physicalWidth">Optional: The new physical pixel width</param>
    /// <param name="physicalHeight">Optional: The new physical pixel height</param>
    public static void MoveTo(
      this Window window,
      int physicalLeft,
      int physicalTop,
      int physicalWidth = -1,
      int physicalHeight = -1)
    {
      var windowInteropHelper = new WindowInteropHelper(window);
      var windowHandle = windowInteropHelper.Handle;

      // -1 means keep the current size, read from WPF Width/Height, which are device-independent
      // units; they are truncated and passed as pixels, e.g. 800.6 becomes 800.
      var windowPhysicalWidth = physicalWidth.Equals(-1)
        ? (int)window.Width
        : physicalWidth;
      var windowPhysicalHeight = physicalHeight.Equals(-1)
        ? (int)window.Height
        : physicalHeight;
      // With repaint false, MoveWindow does not repaint the window itself.
      MoveWindow(windowHandle, physicalLeft, physicalTop, windowPhysicalWidth, windowPhysicalHeight, false);

      // Screen.FromHandle reports the monitor that holds the largest part of the window after the
      // move.
      var isPrimaryScreen = System.Windows.Forms.Screen.FromHandle(windowHandle).Primary;

      // With -1, WPF Width gets the truncated value used for the move. An explicit width is
      // written to WPF only off the primary screen, and only for windows that do not implement
      // IComponentConnector, which XAML-compiled windows do.
      if (physicalWidth.Equals(-1))
      {
        window.Width = windowPhysicalWidth;
      }
      else if (!isPrimaryScreen &&
        window is not System.Windows.Markup.IComponentConnector)
      {
        window.Width = physicalWidth;
      }

      // Height follows the same rules as Width above.
      if (physicalHeight.Equals(-1))
      {
        window.Height = windowPhysicalHeight;
      }
      else if (!isPrimaryScreen &&
        window is not System.Windows.Markup.IComponentConnector)
      {
        window.Height = physicalHeight;
      }
    }

    public static void RemoveWindowBorder(
      this Window window)
    {
      var handle = new WindowInteropHelper(window).Handle;

      if (IntPtr.Size.Equals(4))
      {
        var windowStyle = GetWindowLong(handle, GWL_STYLE).ToInt32();
        // Clears the caption, system menu, sizing frame and minimize/maximize bits; all other
        // style bits are kept.
        windowStyle &= ~WS_CAPTION & ~WS_SYSMENU & ~WS_THICKFRAME & ~WS_MAXIMIZE & ~WS_MINIMIZE;
        SetWindowLong(handle, GWL_STYLE, new IntPtr(windowStyle));

        windowStyle = GetWindowLong(handle, GWL_EXSTYLE).ToInt32();
        // A second read-modify-write clears the client, dialog and static edge bits in the
        // extended style.
        windowStyle &= ~WS_EX_CLIENTEDGE & ~WS_EX_DLGMODALFRAME & ~WS_EX_STATICEDGE;
        SetWindowLong(handle, GWL_EXSTYLE, new IntPtr(windowStyle));
      }
      else
      {
        var windowStyle = GetWindowLongPtr(handle, GWL_STYLE).ToInt64();
        windowStyle &= ~WS_CAPTION & ~WS_SYSMENU & ~WS_THICKFRAME & ~WS_MAXIMIZE & ~WS_MINIMIZE;
        SetWindowLongPtr(handle, GWL_STYLE, new IntPtr(windowStyle));

        windowStyle = GetWindowLongPtr(handle, GWL_EXSTYLE).ToInt64();
        windowStyle &= ~WS_EX_CLIENTEDGE & ~WS_EX_DLGMODALFRAME & ~WS_EX_STATICEDGE;
        SetWindowLongPtr(handle, GWL_EXSTYLE, new IntPtr(windowStyle));
      }
    }

    public static void UpdateDropShadow(
      this Window window,
      bool showDropShadow)
    {
      // Any exception from the interop calls is swallowed, so a failure here is never reported to
      // the caller.
      try
      {
        var windowHandle = new WindowInteropHelper(window).Handle;
        // ENABLED turns DWM non-client rendering on; USEWINDOWSTYLE returns to the rendering the
        // window style implies.
        var attributeValue = showDropShadow
          ? DWMNC_NCRENDERING_POLICY_ENABLED
          : DWMNC_NCRENDERING_POLICY_USEWINDOWSTYLE;

        // The attribute size is the size of the 4-byte int value in both 32-bit and 64-bit
        // processes.
        if (DwmSetWindowAttribute(windowHandle, DWMWA_NCRENDERING_POLICY, ref attributeValue, sizeof(int)) is 0)
        {
          // Runs only when setting the attribute returned 0 (S_OK), in both the show and hide
          // cases; the DWM frame then extends one pixel into the client area on each side.
          var margins = new Margins
          {
            Bottom = 1,
            Left = 1,
            Right = 1,
            Top = 1
          };
          // The HRESULT of this call is discarded.
          _ = DwmExtendFrameIntoClientArea(windowHandle, ref margins);
        }
      }
      catch
      {
      }
    }
  }
}
