using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.ViewModels;
using VALMEBEX.IceLink;
using VALMEBEX.IceLink.WinForms;
using VALMEBEX.IceLink.Wpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Video panel manager for video teleponizing softphone clients.
    /// </summary>
    public class VideoPanelManager : ATTSoftphoneClientVideoModel
    {
        /// <summary>
        /// Current video panel instance (if open).
        /// </summary>
        private VideoPanelViewModel m_videoPanelVM = null;
        /// <summary>
        /// Set only on the UI thread after a successful open; a non-null value is what IsOpen
        /// reports.
        /// </summary>
        private Window m_videoPanel = null;


        #region //--- public interface ---

        /// <summary>
        /// Gets a value that indicates whether a video windows is currently open.
        /// </summary>
        public override bool IsOpen => (m_videoPanel != null);

        /// <summary>
        /// Closes any open video panels.
        /// </summary>
        public override void Close()
        {
            // check current state
            Window videoPanel = m_videoPanel;

            if (videoPanel == null)
            {
                return;
            }

            // close it
            m_videoPanel = null;
            // The fields are cleared before the window closes, so IsOpen is false at once and a
            // new OpenAsync can create a fresh panel.
            m_videoPanelVM = null;

            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    // Closing errors are ignored, because the panel is already detached from this
                    // manager.
                    videoPanel.Close();
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Asynchronously open a video panel.
        /// </summary>
        /// <returns>Task result is <b>true</b> if the panel is open or <b>false</b> if failed.</returns>
        public override Task<bool> OpenAsync()
        {
            // check overal enabled state
            if (!IsEnabled)
            {
                return Task.FromResult(false);
            }

            // create task
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // create a video panel via view controller + dispatcher
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // Runs on the UI thread; the task completes there, so callers awaiting it never
                // see a half-built panel.
                try
                {
                    // check current status
                    if (m_videoPanel != null)
                    {
                        // A second open while a panel exists reports success without creating
                        // another window.
                        tcs.SetResult(true);
                        return;
                    }

                    // create view
                    Window videoPanel = null;

                    // The view factory hands back the window through the callback; if no window is
                    // returned, Show throws and the task fails with that exception.
                    Messenger.Default.Send(ViewFactoryCallbackMessage.CreateVideoPanel(
                      (Window a_window) => videoPanel = a_window, Application.Current.MainWindow, "Video Panel"));

                    videoPanel.Show();

                    // work w/view model
                    m_videoPanelVM = videoPanel.DataContext as VideoPanelViewModel;

                    if (m_videoPanelVM != null)
                    {
                        // The panel view model needs this manager in order to reach its layout for
                        // local and remote views.
                        m_videoPanelVM.Manager = this;
                    }

                    // keep view
                    m_videoPanel = videoPanel;
                    tcs.SetResult(true);
                }
                catch (Exception err)
                {
                    tcs.TrySetException(err);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Gets custom view data of the specified <a_dataType> type.
        /// </summary>
        /// <param name="a_dataType">Type of data to return.</param>
        /// <param name="a_param">Optional provider-dependent value required to provide the data.</param>
        /// <returns>Custom view data used by teleponized softphone clients.</returns>
        public override object GetCustomViewData(CustomViewData a_dataType, object a_param = null)
        {
            switch (a_dataType)
            {
                // video local
                case CustomViewData.IceLink_GetViewType:
                    return typeof(System.Windows.Controls.Image);
                case CustomViewData.IceLink_GetLocalViewSink:
                    return CreateLocalViewSink();

                // video remote
                case CustomViewData.IceLink_GetRemoteViewSink:
                    return CreateRemoteViewSink();

                // video source: screen
                case CustomViewData.IceLink_GetScreenVideoSource:
                    {
                        // The caller must pass the frame rate boxed as ValueTuple<int>; any other
                        // type throws InvalidCastException.
                        var frameRate = ((ValueTuple<int>)a_param).Item1;
                        return CreateScreenVideoSource(frameRate);
                    }
            }

            // Types not listed here are rejected, including set-only types such as IceLink_SetLocalView.
            throw new ArgumentOutOfRangeException(nameof(a_dataType));
        }

        /// <summary>
        /// Sets custom view data of the specified <a_dataType> type.
        /// </summary>
        /// <param name="a_dataType">Type of data to set.</param>
        /// <param name="a_data">Data to set; meaning depends on <paramref name="a_dataType"/>.</param>
        /// <param name="a_param">Optional provider-dependent value required to set the data.</param>
        /// <returns>
        /// Tuple with the recognized data as the first item and updated data as the second item.
        /// </returns>
        public override (bool, object) SetCustomViewData(CustomViewData a_dataType, object a_data, object a_param = null)
        {
            switch (a_dataType)
            {
                // video set local
                case CustomViewData.IceLink_SetLocalView:
                    return (SetLocalView(a_data), null);

                // video set remote
                case CustomViewData.IceLink_SetRemoteView:
                    {
                        // a_data must be a (string id, object view) tuple; the cast throws for
                        // anything else.
                        var (id, view) = ((string, object))a_data;
                        return (AddRemoteView(id, view), null);
                    }
            }

            throw new ArgumentOutOfRangeException(nameof(a_dataType));
        }

        #endregion
        #region //--- view data ---

        private object CreateLocalViewSink()
        {
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var sink = new VALMEBEX.IceLink.Wpf.ImageSink();

                sink.ViewScale = LayoutScale.Contain;
                // Only the local preview is mirrored, so the user sees themselves as in a mirror;
                // the remote sink is not.
                sink.ViewMirror = true;

                tcs.TrySetResult(sink);
            });

            // Blocks until the sink is created on the UI thread. When called from the UI thread
            // the work runs inline, and the task is already complete.
            return tcs.Task.Result;
        }

        private object CreateRemoteViewSink()
        {
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                VALMEBEX.IceLink.Wpf.ImageSink sink = new VALMEBEX.IceLink.Wpf.ImageSink();

                sink.ViewScale = LayoutScale.Contain;

                tcs.TrySetResult(sink);
            });

            return tcs.Task.Result;
        }

        private bool AddRemoteView(string a_id, object a_view)
        {
            try
            {
                // Views that are not FrameworkElements, and any layout exception, are silently
                // ignored.
                if (a_view is FrameworkElement view)
                {
                    if (m_videoPanelVM?.LayoutManager == null)
                    {
                        return false;
                    }

                    m_videoPanelVM.LayoutManager.AddRemoteView(a_id, view);
                }
            }
            catch
            {
            }

            // Returns false even after the view was added, so the first tuple item never signals
            // that the data was recognised.
            return false;
        }

        private bool SetLocalView(object a_view)
        {
            try
            {
                if (a_view is FrameworkElement view)
                {
                    if (m_videoPanelVM?.LayoutManager == null)
                    {
                        return false;
                    }

                    m_videoPanelVM.LayoutManager.SetLocalView(view);
                }
            }
            catch
            {
            }

            return false;
        }

        private bool EnableScreenVideoSource()
        {
            try
            {
                // enable/disable screen video source (scope)
                RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\CALBEREL\Softphone");

                // A missing key or value, or text that is not "true" or "false", disables screen
                // sharing; the default is off.
                if (k != null)
                {
                    if (bool.TryParse(k.GetValue("EnableScreenVideoSource") as string, out var enable))
                    {
                        return enable;
                    }
                    k.Dispose();
                }
            }
            catch
            {
            }

            return false;
        }

        private object CreateScreenVideoSource(int a_frameRate)
        {
            // Screen capture is offered only when enabled in the registry; otherwise the caller
            // receives null.
            if (EnableScreenVideoSource())
            {
                return new VALMEBEX.IceLink.WinForms.ScreenSource(a_frameRate);
            }
            return null;
        }

        #endregion
    }
}
