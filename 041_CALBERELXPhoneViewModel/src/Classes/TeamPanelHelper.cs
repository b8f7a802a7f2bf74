using System.Windows;
using System.Windows.Controls;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Holds the single team panel window and switches it in and out of appbar docking at a screen
    /// edge.
    /// </summary>
    public static class TeamPanelHelper
    {
        /// <summary>
        /// Makes DisableAppBarModeOnExit run at most once per process.
        /// </summary>
        private static bool s_appBarmodeDeactivatedOnExit;

        public static bool IsAppBarModeActive { get; private set; }

        public static bool IsPanelExtended { get; set; }

        public static Window TeamPanelWindow { get; private set; }

        public static Dock DockingPosition { get; set; }

        /// <summary>
        ///     Initialise the teampanel window.
        /// </summary>
        /// <param name="a_window"></param>
        public static void Initialize(Window a_window)
        {
            if (a_window == null)
                return;

            // Only the first window is kept; later calls are ignored until that window closes.
            if (TeamPanelWindow != null)
                return;

            TeamPanelWindow = a_window;
            TeamPanelWindow.Closed += Window_Closed;
        }

        /// <summary>
        ///     Closed event of the main window.
        /// </summary>
        private static void Window_Closed(object a_sender, System.EventArgs a_e)
        {
            // Unhooking and clearing lets a new window be registered via Initialize.
            TeamPanelWindow.Closed -= Window_Closed;
            TeamPanelWindow = null;
        }

        /// <summary>
        ///     Disable the appbar mode if xphone closes without completing TeamPanelWindow_Closed.
        /// </summary>
        public static void DisableAppBarModeOnExit()
        {
            if (s_appBarmodeDeactivatedOnExit)
                return;

            s_appBarmodeDeactivatedOnExit = true;

            DisableAppBarMode();
        }

        /// <summary>
        ///     Disable the appbar mode and restore the previous workarea if xphone closes.
        /// </summary>
        public static void DisableAppBarMode()
        {
            // No window or no TeamPanelMainViewModel context means nothing to undo.
            if (TeamPanelWindow == null)
                return;

            var viewModel = TeamPanelWindow.DataContext as TeamPanelMainViewModel;

            if (viewModel == null)
                return;

            if (viewModel.IsAppBarModeActive)
                RemoveAppBar(viewModel.AllowsTransparency);
        }

        /// <summary>
        ///     Returns the monitor (screen) object on which the teampanel is displayed.
        /// </summary>
        public static Monitor GetCurrentScreen()
        {
            return TeamPanelWindow == null ? null : Monitor.GetMonitorFromWindowBounds(TeamPanelWindow);
        }

        public static Rect GetScreenArea()
        {
            var screen = GetCurrentScreen();

            if (screen == null)
                return Rect.Empty;

            // While docked as appbar the work area excludes the panel, so full bounds are used
            // instead.
            var rect = IsAppBarModeActive ? screen.BoundsAreaScaled : screen.WorkingAreaScaled;

            return rect;
        }

        /// <summary>
        ///     Sets the appbar mode.
        /// </summary>
        public static void SetAppBar(Dock a_dock, bool a_allowsTransparency)
        {
            if (TeamPanelWindow == null)
                return;

            // Any dock other than Left or Right, including Bottom, maps to the top edge.
            var abEdge = ABEdge.Top;
            switch (a_dock)
            {
                case Dock.Left:
                    abEdge = ABEdge.Left;
                    break;

                case Dock.Right:
                    abEdge = ABEdge.Right;
                    break;
            }

            var screen = GetCurrentScreen();
            // Throws if the panel's monitor cannot be found, since screen is not null-checked.
            AppBarFunctions.SetAppBar(TeamPanelWindow, abEdge, a_allowsTransparency, screen.Bounds);

            // we need to use "BringIntoView" for resolving the stardust issue
            TeamPanelWindow.BringIntoView();

            // Set only after the appbar call succeeds; GetScreenArea reads it.
            IsAppBarModeActive = true;
        }

        /// <summary>
        ///     Removes the appbar mode.
        ///     4 = ABEdge.None
        /// </summary>
        public static void RemoveAppBar(bool a_allowsTransparency)
        {
            // No null check on the window or screen, unlike SetAppBar; callers must ensure the
            // window exists.
            var screen = GetCurrentScreen();
            AppBarFunctions.SetAppBar(TeamPanelWindow, ABEdge.None, a_allowsTransparency, screen.Bounds);

            IsAppBarModeActive = false;
        }
    }
}
