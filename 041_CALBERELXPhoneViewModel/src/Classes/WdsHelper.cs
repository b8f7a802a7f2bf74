/*
 * Connects the desktop-sharing sharer's events to the desktop. When a shared window opens, it asks
 * the team panel to leave app-bar mode and creates four AppBarWindows, one for each screen edge.
 * When the window closes, it removes them after a two-second delay and asks for app-bar mode
 * again. Wallpaper events blank the desktop background and later restore it, keeping the original
 * path in local app data in between. The four static window fields are the shared state, and
 * AttachToEvents must run before any event arrives.
 */
using System;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using CALBEREL.XPhone.DesktopSharing;
using CALBEREL.XPhone.ViewControllerMessages;
using Environment = System.Environment;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public static class WdsHelper
    {
        // 4 windows depending of the docking position (left, top, right, bottom)
        private static AppBarWindow s_leftwnd = null;
        /// <summary>
        /// CreateAppBarGUI sets these fields and CloseWindow resets them to null. If any field is
        /// non-null, CreateAppBarGUI creates nothing.
        /// </summary>
        private static AppBarWindow s_topwnd = null;
        private static AppBarWindow s_rightwnd = null;
        private static AppBarWindow s_bottomwnd = null;

        /// <summary>
        ///     Attaches all event handlers of the sharer instance.
        /// </summary>
        public static void AttachToEvents()
        {
            // Without a conversation manager, no handlers are attached and GetWdsSharer logs the
            // error.
            var sharer = GetWdsSharer();

            if (sharer == null)
                return;

            // Calling this twice without DetachFromEvents adds each handler twice, so each event
            // would run it twice.
            sharer.EvtOpenWindow += OnWdsSharerOpenWindow;
            sharer.EvtCloseWindow += OnWdsSharerCloseWindow;
            sharer.EvtDesktopWallpaperRemove += OnWdsSharerDesktopWallpaperRemove;
            sharer.EvtDesktopWallpaperRestore += OnWdsSharerDesktopWallpaperRestore;
            sharer.EvtCurrentColorConnected += WdsSharer_EvtCurrentColorConnected;
        }

        /// <summary>
        ///     Detaches all event handlers.
        /// </summary>
        public static void DetachFromEvents()
        {
            var sharer = GetWdsSharer();

            if (sharer == null)
                return;

            sharer.EvtOpenWindow -= OnWdsSharerOpenWindow;
            sharer.EvtCloseWindow -= OnWdsSharerCloseWindow;
            sharer.EvtDesktopWallpaperRemove -= OnWdsSharerDesktopWallpaperRemove;
            sharer.EvtDesktopWallpaperRestore -= OnWdsSharerDesktopWallpaperRestore;
            sharer.EvtCurrentColorConnected -= WdsSharer_EvtCurrentColorConnected;
        }

        /// <summary>
        /// Returns null and logs an error when no conversation manager exists; otherwise it returns
        /// whatever the manager returns.
        /// </summary>
        private static XPWdsSharer GetWdsSharer()
        {
            var conversationManager = MasterViewModel.Instance.Model.Main.ConversationManager;

            if (conversationManager == null)
            {
                MasterViewModel.Instance.Logger.ERROR("No conversation manager available");
                return null;
            }

            return conversationManager.GetWdsSharer();
        }

        /// <summary>
        ///     Opens a wrapper window.
        /// </summary>
        private static void OnWdsSharerOpenWindow(object a_sender, XPWdsSharer.OpenSharerWindowEventArgs a_args)
        {
            // Any exception is logged and not passed back to the sharer that raised the event.
            try
            {
                // Disable the appbar mode to get the real screen resolution.
                Messenger.Default.Send(ViewControllerMessage.TeamPanelDisableAppBarModeForScreenSharing());

                CreateAppBarGUI(a_args.SharedScreenInfo);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        ///     Closes the wrapper window.
        /// </summary>
        private static void OnWdsSharerCloseWindow(object a_sender, EventArgs a_args)
        {
            // This try covers only scheduling the delay. The continuation runs later, after the
            // handler has returned, so its exceptions are not caught here.
            try
            {
                // A small delay with Task resolves a visual error when closing the wrapper window.
                System.Threading.Tasks.Task.Delay(2000).ContinueWith(t =>
                {
                    // The continuation may run off the UI thread; CloseWindow marshals each Close
                    // to the window's dispatcher.
                    RemoveAppBarGUI();

                    // Enable the appbar mode if exists.
                    Messenger.Default.Send(ViewControllerMessage.TeamPanelEnableAppBarMode());
                });
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        ///     Removes the wallpaper and sets it to single color.
        /// </summary>
        private static void OnWdsSharerDesktopWallpaperRemove(object a_sender, EventArgs a_args)
        {
            RemoveDesktopWallpaper();
        }

        /// <summary>
        ///     Restores the wallpaper.
        /// </summary>
        private static void OnWdsSharerDesktopWallpaperRestore(object a_sender, EventArgs a_args)
        {
            RestoreDesktopWallpaper();
        }

        /// <summary>
        ///     Connect. (Used mainly for coloring the windows background.)
        /// </summary>
        private static bool WdsSharer_EvtCurrentColorConnected(object a_sender, bool a_e)
        {
            SetConnected(a_e);
            return a_e;
        }

        /// <summary>
        ///     Removes the desktop wallpaper and sets the background to a single color.
        /// </summary>
        private static void RemoveDesktopWallpaper()
        {
            try
            {
                // OpenSubKey opens the key read-only and gives null when the key is missing. The
                // using block closes it on every path, including the early returns.
                using (var registryKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop"))
                {
                    if (registryKey == null)
                        return;

                    // A missing WallPaper value, or one that is not a string, gives null and
                    // leaves the desktop unchanged.
                    var currentWallpaperFile = registryKey.GetValue(@"WallPaper") as string;

                    if (currentWallpaperFile == null)
                        return;

                    var data = MasterViewModel.Instance.Configuration.AppDataLocal.GetSnapshot();

                    // The current path is saved only when none is saved yet. A second remove,
                    // which sees a blank wallpaper, therefore keeps the first saved path: removing
                    // with P saves P, and a later remove leaves P in place.
                    if (String.IsNullOrEmpty(data.DesktopWallPaper))
                    {
                        data.DesktopWallPaper = currentWallpaperFile;
                        // Wait blocks until the saved path is committed, before the wallpaper is
                        // blanked.
                        data.CommitChangesAsync(true).Wait();
                    }

                    SetDesktopBackground("");
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        ///     Restores the desktop wallpaper;
        /// </summary>
        public static void RestoreDesktopWallpaper()
        {
            try
            {
                // Nothing is restored when no path is saved, for example after a restore has
                // already run or when no remove happened.
                var data = MasterViewModel.Instance.Configuration.AppDataLocal.GetSnapshot();

                if (String.IsNullOrEmpty(data.DesktopWallPaper))
                    return;

                SetDesktopBackground(data.DesktopWallPaper);

                // Clearing the saved path after restoring lets the next remove save the wallpaper
                // that is current at that time.
                data.DesktopWallPaper = null;
                data.CommitChangesAsync(true).Wait();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        ///     Calls the Win32 API function for sent the WM_SETTINGSCHANGE message to all windows.
        /// </summary>
        private static void SetDesktopBackground(string a_wallpaper)
        {
            // SPIF_UPDATEINIFILE writes the setting to the user profile and SPIF_SENDCHANGE
            // broadcasts it, so the change persists and other windows pick it up.
            NativeMethods.SystemParametersInfo(
                NativeMethods.SPI_SETDESKWALLPAPER,
                string.IsNullOrEmpty(a_wallpaper) ? 0 : 1,
                a_wallpaper,
                NativeMethods.SPIF_UPDATEINIFILE | NativeMethods.SPIF_SENDCHANGE);
        }

        /// <summary>
        ///     Create the desktop wrapper GUI windows.
        /// </summary>
        private static void CreateAppBarGUI(GUI.Windows.Screen.ScreenInfo a_sharedScreenInfo)
        {
            XPWdsSharer wdsSharer = GetWdsSharer();
            // The sharer is told the app bar is visible before the RemoteApp and existing-window
            // checks, so this happens even when no window is created.
            wdsSharer.SetAppBarVisible(true);

            bool isRemoteApp = ATSystemInfo.IsRemoteApp;
            MasterViewModel.Instance.Logger.TRACE(string.Format("isRemoteApp={0}", isRemoteApp));

            // Under RemoteApp, no edge windows are created.
            if (isRemoteApp)
                return;

            if (s_leftwnd != null || s_topwnd != null || s_rightwnd != null || s_bottomwnd != null) // do nothing if a window still exists
                return;

            // 4 windows created on Left, Top, Right, Bottom
            CreateWindow(ref s_leftwnd, ABEdge.Left, "WdsLeft", a_sharedScreenInfo);
            CreateWindow(ref s_topwnd, ABEdge.Top, "WdsTop", a_sharedScreenInfo);
            CreateWindow(ref s_rightwnd, ABEdge.Right, "WdsRight", a_sharedScreenInfo);
            CreateWindow(ref s_bottomwnd, ABEdge.Bottom, "WdsBottom", a_sharedScreenInfo);
        }

        /// <summary>
        ///     Creates one window.
        /// </summary>
        private static void CreateWindow(ref AppBarWindow a_window, ABEdge a_edge, String a_windowMessage, GUI.Windows.Screen.ScreenInfo a_sharedScreenInfo)
        {
            // A failed create is logged and leaves the field null, and the remaining edges are
            // still created.
            try
            {
                a_window = AppBarWindow.Create(a_edge, a_windowMessage, a_sharedScreenInfo);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        ///     Removes all wrapper windows.
        /// </summary>
        private static void RemoveAppBarGUI()
        {
            // Each edge is closed on its own, and SetAppBarVisible(false) is called after all
            // four.
            CloseWindow(ref s_leftwnd);
            CloseWindow(ref s_topwnd);
            CloseWindow(ref s_rightwnd);
            CloseWindow(ref s_bottomwnd);

            XPWdsSharer wdsSharer = GetWdsSharer();
            wdsSharer.SetAppBarVisible(false);
        }

        /// <summary>
        ///     Closes one window.
        /// </summary>
        private static void CloseWindow(ref AppBarWindow a_window)
        {
            try
            {
                if (a_window == null)
                    return;

                // The field is nulled before Close runs, so even if Close throws, the slot is free
                // for the next CreateAppBarGUI.
                var window = Interlocked.Exchange(ref a_window, null);

                // Close must run on the window's own thread. Invoke waits for it, so the window is
                // closed when this returns.
                if (!window.Dispatcher.CheckAccess())
                    window.Dispatcher.Invoke(() => window.Close());
                else
                    window.Close();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        ///     Is called if the connection is also established
        /// </summary>
        private static void SetConnected(bool connected)
        {
            // This runs at once on the UI thread or is queued to it asynchronously. The fields are
            // read when it runs, so windows that were never created or are already closed are
            // skipped.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (s_leftwnd != null)
                    s_leftwnd.Connected = connected;

                if (s_topwnd != null)
                    s_topwnd.Connected = connected;

                if (s_rightwnd != null)
                    s_rightwnd.Connected = connected;

                if (s_bottomwnd != null)
                    s_bottomwnd.Connected = connected;
            });
        }
    }
}
