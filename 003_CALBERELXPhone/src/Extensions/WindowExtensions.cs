using System;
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
  }

}
