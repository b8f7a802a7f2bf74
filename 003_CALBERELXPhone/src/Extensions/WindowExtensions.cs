using System;
using System.Threading.Tasks;
using System.Windows;

namespace CALBEREL.XPhone.Extensions {

  public static class WindowExtensions {
    /// <summary>
    /// Moves the window back onto the screens where it lies partly outside them.
    /// </summary>
    public static void RepositionToFitInScreen(this Window a_window) {
      double right = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
      double bottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
      a_window.Left = Math.Max(SystemParameters.VirtualScreenLeft, Math.Min(a_window.Left, right - a_window.ActualWidth));
      a_window.Top = Math.Max(SystemParameters.VirtualScreenTop, Math.Min(a_window.Top, bottom - a_window.ActualHeight));
    }

    /// <summary>
    /// Shows the window (restored when minimized) in front of all others and activates it.
    /// </summary>
    public static void BringToTop(this Window a_window) {
      if (a_window.WindowState == WindowState.Minimized) {
        a_window.WindowState = WindowState.Normal;
      }
      a_window.Show();
      a_window.Activate();
      a_window.Topmost = true;
      a_window.Topmost = false;
    }

    /// <summary>
    /// Brings the window to the top, gives it the keyboard focus and then runs the given action.
    /// </summary>
    public static void BringToTopAndSetFocus(this Window a_window, Action a_afterFocus = null) {
      a_window.BringToTop();
      a_window.Focus();
      a_afterFocus?.Invoke();
    }

    /// <summary>
    /// True when another top-level window lies over the centre of the window.
    /// </summary>
    public static bool IsOverlapped(this Window a_window) {
      var hwnd = new System.Windows.Interop.WindowInteropHelper(a_window).Handle;
      var centre = new POINT { X = (int)(a_window.Left + a_window.ActualWidth / 2), Y = (int)(a_window.Top + a_window.ActualHeight / 2) };
      var top = GetAncestor(WindowFromPoint(centre), 2 /* GA_ROOT */);
      return hwnd != IntPtr.Zero && top != IntPtr.Zero && top != hwnd;
    }

    private struct POINT { public int X; public int Y; }

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern IntPtr WindowFromPoint(POINT a_point);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern IntPtr GetAncestor(IntPtr a_hwnd, uint a_flags);

    /// <summary>
    /// Brings the window to the top on its own dispatcher.
    /// </summary>
    public static Task BringToTopAsync(this Window a_window) {
      return a_window.Dispatcher.InvokeAsync(a_window.BringToTop).Task;
    }
  }

}