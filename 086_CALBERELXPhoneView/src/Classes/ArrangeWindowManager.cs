/*
 * Keeps a static, weakly referenced registry of windows of type T and places each new one on
 * screen when Arrange is called. Arrange first drops entries whose windows were collected, then
 * computes a position, adds the window to the registry and removes it again when it closes. The
 * position comes either from the docked panel's side and the screen working area, or from free
 * space beside a referring window with the monitor's centre as a fallback. Either way,
 * ShiftOverlay then steps the point diagonally while a registered window that is not auto-closing
 * already sits there within the tolerance, so stacked windows cascade.
 */
using System;
using System.Collections.Generic;
using CALBEREL.GUI.Windows;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.ViewModel.Classes;

namespace CALBEREL.XPhone.View.Classes
{
    /// <summary>
    /// Manager for positioning the new windows and preceding the old windows, that don't get closed by deactivation.
    /// </summary>
    /// <typeparam name="T">Type of the manage windows.</typeparam>
    public class ArrangeWindowManager<T> where T : System.Windows.Window, IArrangeWindow
    {
        /// <summary>
        /// Weak references let windows be collected without this static list keeping them alive;
        /// dead entries are pruned on each Arrange.
        /// </summary>
        private static readonly List<WeakReference<T>> s_windows = new List<WeakReference<T>>();

        /// <summary>
        /// Readonly list of all managed windows.
        /// </summary>
        public static IReadOnlyCollection<WeakReference<T>> Windows => s_windows;

        /// <summary>
        /// Pixels on either side within which two coordinates count as the same position; against a
        /// window at 100, the integers 91 through 109 match but 90 and 110 do not.
        /// </summary>
        private const int CompareTolerance = 10;
        /// <summary>
        /// Distance kept between the referring window and a new window placed beside it.
        /// </summary>
        private const int Gap = 5;
        /// <summary>
        /// Used both as the offset from the docked panel in app-bar mode and as the per-step
        /// diagonal shift in ShiftOverlay, where it is scaled by DPI.
        /// </summary>
        private const int TeamPanelGap = 30;

        /// <summary>
        /// Arrange a new call overlay.
        /// </summary>
        /// <param name="a_window">new call overlay.</param>
        public static void Arrange(T a_window)
        {
            // Any exception during placement or registration is swallowed, so a failure leaves the
            // window where it was and possibly untracked.
            try
            {
                // Pruning first keeps dead references out of the overlap checks made while
                // positioning.
                RemoveOldReferences();

                // Positioning happens before the window is added, so the overlap check never
                // compares the window with itself.
                SetWindowPosition(a_window);

                s_windows.Add(new WeakReference<T>(a_window));

                // Unregistering on Closed stops a closed window that is not yet collected from
                // blocking its position in later overlap checks.
                a_window.Closed += (a_s, a_e) =>
                {
                    RemoveWindow(a_window);
                };
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the entry whose live target is this window; entries whose targets were collected
        /// are left for RemoveOldReferences.
        /// </summary>
        private static void RemoveWindow(T a_window)
        {
            if ((a_window == null))
            {
                return;
            }

            // The match is removed after the loop, because removing from a List during foreach
            // throws.
            WeakReference<T> windowReference = null;
            foreach (var w in s_windows)
            {
                if (w.TryGetTarget(out var window) && window == a_window)
                {
                    windowReference = w;
                    break;
                }
            }

            if (windowReference != null)
            {
                s_windows.Remove(windowReference);
            }
        }

        /// <summary>
        /// Collects dead references first and removes them in a second pass, so the list is not
        /// changed while it is being enumerated.
        /// </summary>
        private static void RemoveOldReferences()
        {
            var oldReferences = new List<WeakReference<T>>();
            foreach (var windowReference in s_windows)
            {
                if (!windowReference.TryGetTarget(out _))
                {
                    oldReferences.Add(windowReference);
                }
            }

            foreach (var oldReference in oldReferences)
            {
                s_windows.Remove(oldReference);
            }
        }

        /// <summary>
        /// Uses the panel-based position when the window was opened from the docked panel and the
        /// referring-window position otherwise; a null monitor, when neither a referring nor a main
        /// window exists, leaves the window where it is.
        /// </summary>
        private static void SetWindowPosition(T a_window)
        {
            Monitor monitor;
            double newLeft, newTop;
            if (a_window.IsExecutedFromTeamPanel)
            {
                monitor = GetNextWindowPositionForTeamPanel(a_window.Width, a_window.Height, out newLeft, out newTop);
            }
            else
            {
                monitor = GetNextWindowPosition(a_window.ReferringWindow, a_window.Width, a_window.Height, out newLeft, out newTop);
            }

            if (monitor == null)
            {
                return;
            }

            var handle = new System.Windows.Interop.WindowInteropHelper(a_window).Handle;

            // MoveWindow takes device pixels, so the WPF size in device-independent units is
            // scaled by the monitor DPI; at 150% a width of 400 becomes 600.
            var width = (int)(a_window.Width * monitor.DpiScale.DpiScaleX);
            var height = (int)(a_window.Height * monitor.DpiScale.DpiScaleY);

            NativeMethods.MoveWindow(handle, (int)newLeft, (int)newTop, width, height, false);
            NativeMethods.MoveWindow(handle, (int)newLeft, (int)newTop, width, height, false);
        }

        /// <summary>
        /// Places the window beside the docked panel: right of a left-docked panel, left of a
        /// right-docked one, and below and horizontally centred for any other dock. In app-bar mode
        /// only TeamPanelGap is added to the working-area edge; otherwise the panel's width or
        /// height, converted to pixels, is added.
        /// </summary>
        private static Monitor GetNextWindowPositionForTeamPanel(double a_width, double a_height, out double a_newLeft, out double a_newTop)
        {
            var teamPanel = TeamPanelHelper.TeamPanelWindow;
            var pointToScreen = teamPanel.PointToScreen(new System.Windows.Point(0d, 0d));
            var screen = TeamPanelHelper.GetCurrentScreen();
            switch (TeamPanelHelper.DockingPosition)
            {
                case System.Windows.Controls.Dock.Left:
                    // Top is set to half the window's own height, so a window 300 units tall gets
                    // a top of 150.
                    a_newTop = a_height / 2;
                    a_newLeft = screen.WorkingArea.X;
                    if (TeamPanelHelper.IsAppBarModeActive)
                    {
                        a_newLeft += TeamPanelGap;
                    }
                    else
                    {
                        a_newLeft += teamPanel.ActualWidth * screen.DpiScale.DpiScaleX;
                    }
                    break;
                case System.Windows.Controls.Dock.Right:
                    a_newTop = a_height / 2;
                    // The window's right edge meets the panel's left edge: a panel at X 1500 and a
                    // 320-unit window at scale 1 give a left of 1180.
                    a_newLeft = pointToScreen.X - (a_width * screen.DpiScale.DpiScaleX);
                    if (TeamPanelHelper.IsAppBarModeActive)
                    {
                        a_newLeft -= TeamPanelGap;
                    }
                    break;
                default:
                    a_newTop = screen.WorkingArea.Y;
                    if (TeamPanelHelper.IsAppBarModeActive)
                    {
                        a_newTop += TeamPanelGap;
                    }
                    else
                    {
                        a_newTop += teamPanel.Height * screen.DpiScale.DpiScaleY;
                    }
                    // Centres the window across the working-area width, measured from the panel's
                    // screen X; with X 0, width 1920 and a 400-pixel window, left is 0 + 960 - 200
                    // = 760.
                    a_newLeft = pointToScreen.X + screen.WorkingArea.Width / 2 - (a_width * screen.DpiScale.DpiScaleX) / 2;
                    break;
            }

            ShiftOverlay(screen, ref a_newLeft, ref a_newTop);

            return screen;
        }

        /// <summary>
        /// Falls back to the application main window when no referring window is given, and returns
        /// null when neither exists, which makes the caller skip positioning.
        /// </summary>
        private static Monitor GetNextWindowPosition(System.Windows.Window a_referringWindow, double a_width, double a_height, out double a_newLeft, out double a_newTop)
        {
            a_newLeft = 0;
            a_newTop = 0;

            if (a_referringWindow == null)
            {
                a_referringWindow = System.Windows.Application.Current.MainWindow;
            }

            if (a_referringWindow == null)
            {
                return null;
            }

            var restoreWindows = false;
            var windowState = a_referringWindow.WindowState;
            var visibility = a_referringWindow.Visibility;
            // A minimized window is briefly restored while hidden so that its monitor and top-left
            // corner are read from its normal placement; the saved state and visibility are put
            // back afterwards.
            if (a_referringWindow.WindowState == System.Windows.WindowState.Minimized)
            {
                restoreWindows = true;
                a_referringWindow.Visibility = System.Windows.Visibility.Hidden;
                a_referringWindow.WindowState = System.Windows.WindowState.Normal;
            }

            var monitor = Monitor.GetMonitorFromWindow(a_referringWindow);
            // PointToScreen returns device pixels, which is why the sizes compared with it are
            // multiplied by the DPI scale.
            var pointToScreen = a_referringWindow.PointToScreen(new System.Windows.Point(0d, 0d));

            if (restoreWindows)
            {
                a_referringWindow.WindowState = windowState;
                a_referringWindow.Visibility = visibility;
            }

            GetNewLocation(monitor, pointToScreen, a_referringWindow, a_width, a_height, out a_newLeft, out a_newTop);
            ShiftOverlay(monitor, ref a_newLeft, ref a_newTop);

            return monitor;
        }

        /// <summary>
        /// Tries three places in order: right of the referring window, then left of it, then
        /// centred in the working area. The first that fits wins, and both side placements align
        /// the top with the referring window.
        /// </summary>
        private static void GetNewLocation(
            Monitor a_monitor,
            System.Windows.Point a_pointToScreen,
            System.Windows.Window a_referringWindow,
            double a_width,
            double a_height,
            out double a_newLeft,
            out double a_newTop)
        {
            a_newLeft = 0;
            a_newTop = 0;

            // Right fits when the window's offset in the working area plus its width, the new
            // width and Gap stays below the working-area width: at scale 1, 1000 + 500 + 400 + 5 =
            // 1905 < 1920 fits.
            var isRightSpaceEnough = a_pointToScreen.X - a_monitor.WorkingArea.X
                + (a_referringWindow.DesiredSize.Width * a_monitor.DpiScale.DpiScaleX)
                + (a_width * a_monitor.DpiScale.DpiScaleX)
                + Gap < a_monitor.WorkingArea.Width;
            // Left fits when the space from the working-area edge to the referring window, less
            // Gap, holds the new width: an offset of 500 gives 495 >= 400 for a 400-wide window.
            var isLeftSpaceEnough = a_pointToScreen.X - a_monitor.WorkingArea.X - Gap
                >= (a_width * a_monitor.DpiScale.DpiScaleX);

            var positionSet = false;

            // check right
            if (isRightSpaceEnough)
            {
                a_newTop = a_pointToScreen.Y;
                a_newLeft = a_pointToScreen.X + a_referringWindow.ActualWidth * a_monitor.DpiScale.DpiScaleX + Gap;
                positionSet = true;
            }

            // check left
            if (!positionSet && isLeftSpaceEnough)
            {
                a_newTop = a_pointToScreen.Y;
                a_newLeft = a_pointToScreen.X - (a_width * a_monitor.DpiScale.DpiScaleX) - Gap;
                positionSet = true;
            }

            // set to screen middle
            if (!positionSet)
            {
                // At scale 1, a 1920 by 1040 working area and a 400 by 300 window give left 760
                // and top 370.
                var workingArea = a_monitor.WorkingArea;
                a_newTop = workingArea.Top + (workingArea.Height - (a_height * a_monitor.DpiScale.DpiScaleX)) / 2;
                a_newLeft = workingArea.Left + (workingArea.Width - (a_width * a_monitor.DpiScale.DpiScaleY)) / 2;
            }
        }

        /// <summary>
        /// Moves the point down and right by TeamPanelGap pixels, scaled by DPI, until no
        /// registered window's corner lies within CompareTolerance of it; at scale 1, a taken spot
        /// at 100,100 moves to 130,130.
        /// </summary>
        private static void ShiftOverlay(Monitor a_monitor, ref double a_newLeft, ref double a_newTop)
        {
            while (ExistsOtherWindowInPosition(a_newLeft, a_newTop))
            {
                a_newLeft += TeamPanelGap * a_monitor.DpiScale.DpiScaleX;
                a_newTop += TeamPanelGap * a_monitor.DpiScale.DpiScaleY;
            }
        }

        /// <summary>
        /// Compares the point with the screen top-left corner of each live registered window;
        /// entries whose windows were collected are skipped.
        /// </summary>
        private static bool ExistsOtherWindowInPosition(double a_left, double a_top)
        {
            foreach (var windowReference in s_windows)
            {
                if (windowReference.TryGetTarget(out var window))
                {
                    // Auto-closing windows are skipped; later entries are still checked.
                    if (window.IsAutoClosingAfterDeactivation)
                    {
                        continue;
                    }

                    // PointToScreen throws when the window has no presentation source; any
                    // exception ends the whole search with false, and the current point is kept.
                    try
                    {
                        var pointToScreen = window.PointToScreen(new System.Windows.Point(0d, 0d));
                        if (IsEqualWithTolerance(a_left, pointToScreen.X) && IsEqualWithTolerance(a_top, pointToScreen.Y))
                        {
                            return true;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Both bounds are exclusive, so values exactly CompareTolerance apart are not equal.
        /// </summary>
        private static bool IsEqualWithTolerance(double a_valueA, double a_valueB)
        {
            var upperLimit = a_valueB + CompareTolerance;
            var lowerLimit = a_valueB - CompareTolerance;

            return a_valueA < upperLimit && a_valueA > lowerLimit;
        }
    }
}
