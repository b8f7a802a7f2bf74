/*
 * Shows the WPF connection dialog on a suitable UI thread and turns the user's choice into a
 * connection result. A static factory fixes the host at creation: a WPF window, a WinForms form, a
 * dispatcher, a synchronization context, or nothing. Show picks a start path from those fields,
 * and each path marshals or blocks so the dialog runs on an STA thread with a dispatcher while the
 * caller gets the result synchronously. Every path ends in
 * ShowConnectionDialogAndGetConnectionDialogResult, which builds the view model, shows the dialog
 * modally and maps the outcome into a result object.
 */
using System;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Threading;

namespace CALBEREL.Atlas.Connection
{
    public class ConnectionDialogHandler : IATConnectionDialogHandler
    {
        /// <summary>
        /// Set only by the window constructor, including CreateWithNoParent's null window, so that
        /// Show may fall back to the application's main window.
        /// </summary>
        private readonly bool m_checkForMainWindow;
        private readonly System.Windows.Forms.Form m_parentForm;
        private readonly Dispatcher m_dispatcher;
        private readonly System.Threading.SynchronizationContext m_syncContext;
        /// <summary>
        /// Not readonly because Show may fill it with the main window on first use, and later calls
        /// then reuse that window as owner.
        /// </summary>
        private System.Windows.Window m_parentWindow;
        /// <summary>
        /// Optional factory from SetDialogFactory; when it is null, each showing creates a new
        /// ConnectionDialog.
        /// </summary>
        private Func<System.Windows.Window> m_getOrCreateDialog = null;


        /// <summary>
        /// Each private constructor sets one host field and nulls the others, so Show's checks
        /// select a single path.
        /// </summary>
        private ConnectionDialogHandler(System.Windows.Window a_parentWindow)
        {
            m_checkForMainWindow = true;

            m_parentWindow = a_parentWindow;
            m_getOrCreateDialog = null;
            m_parentForm = null;
            m_dispatcher = null;
            m_syncContext = null;
        }

        private ConnectionDialogHandler(System.Windows.Forms.Form a_parentForm)
        {
            m_checkForMainWindow = false;

            m_parentWindow = null;
            m_getOrCreateDialog = null;
            m_parentForm = a_parentForm;
            m_dispatcher = null;
            m_syncContext = null;
        }

        private ConnectionDialogHandler(Dispatcher a_dispatcher)
        {
            m_checkForMainWindow = false;

            m_parentWindow = null;
            m_getOrCreateDialog = null;
            m_parentForm = null;
            m_dispatcher = a_dispatcher;
            m_syncContext = null;
        }

        private ConnectionDialogHandler(System.Threading.SynchronizationContext a_context)
        {
            m_checkForMainWindow = false;

            m_parentWindow = null;
            m_getOrCreateDialog = null;
            m_parentForm = null;
            m_dispatcher = null;
            m_syncContext = a_context;
        }

        public ATConnectionDialogResult Show(ATConnectionDialogInit a_initData)
        {
            if (a_initData == null) throw new ArgumentNullException(nameof(a_initData));

            // When the flag is set, the cancel caption is replaced with the localized string
            // before any dialog exists.
            if (a_initData.UiOptions.HasFlag(ATConnectionDialogUiOptions.ButtonCancelText))
            {
                a_initData.ButtonCancelText = ClientConnectorClt.ids_CredentialDlg_Cancel;
            }

            // The main window is read through the application dispatcher because Show may run off
            // the UI thread; with no WPF application the handler continues without a parent.
            if (m_checkForMainWindow && m_parentWindow == null)
            {
                if (System.Windows.Application.Current != null)
                {
                    m_parentWindow = System.Windows.Application.Current.Dispatcher.Invoke(
                        new Func<System.Windows.Window>(() => System.Windows.Application.Current.MainWindow));
                }
            }

            // A WinForms parent wins, then a WPF window; the dispatcher and
            // synchronization-context hosts both end up in StartWithoutParent.
            if (m_parentForm != null)
            {
                return StartWithWinFormsParent(a_initData);
            }

            if (m_parentWindow != null)
            {
                return StartWithWpfWindowParent(a_initData);
            }

            return StartWithoutParent(a_initData);
        }

        private ATConnectionDialogResult StartWithWinFormsParent(ATConnectionDialogInit a_initData)
        {
            ATConnectionDialogResult result = null;

            var mevent = new System.Threading.ManualResetEvent(false);

            // Form.Invoke runs the dialog on the form's UI thread and returns after it closes;
            // DoDialogShowInForm sets the event once the result is stored.
            m_parentForm.Invoke((System.Windows.Forms.MethodInvoker)(() =>
            {
                DoDialogShowInForm(a_initData, mevent, out result);
            }));
            mevent.WaitOne();
            return result;
        }

        private ATConnectionDialogResult StartWithWpfWindowParent(ATConnectionDialogInit a_initData)
        {
            // Dispatcher.Invoke blocks the caller until the window's UI thread has shown and
            // closed the dialog, then hands back its result.
            return m_parentWindow.Dispatcher.Invoke(
                new Func<ATConnectionDialogResult>(() => ShowConnectionDialogAndGetConnectionDialogResult(a_initData)));
        }

        private ATConnectionDialogResult StartWithoutParent(ATConnectionDialogInit a_initData)
        {
            ATConnectionDialogResult result = null;

            // An STA caller marshals synchronously, through the context if one was given,
            // otherwise through GetDispatcher. WPF windows need an STA thread, so any other caller
            // starts a new STA thread instead.
            if (System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.STA)
            {
                if (m_syncContext != null)
                {
                    m_syncContext.Send(
                        a_state => result = ShowConnectionDialogAndGetConnectionDialogResult(a_initData),
                        null
                    );
                }
                else
                {
                    var dispatcher = GetDispatcher();
                    result = dispatcher.Invoke(
                        new Func<ATConnectionDialogResult>(() =>
                            ShowConnectionDialogAndGetConnectionDialogResult(a_initData)));
                }
            }
            else
            {
                // The caller blocks here until DoDialogShowInForm has stored the result and set
                // the event, or until the dialog has failed.
                var mevent = new System.Threading.ManualResetEvent(false);

                // The worker thread writes the captured result variable before the event releases
                // the waiting caller.
                var thread = new System.Threading.Thread(() =>
                {
                    GetDispatcher().Invoke(new Action(() =>
                    {
                        try
                        {
                            DoDialogShowInForm(a_initData, mevent, out result);
                        }
                        catch (Exception ex)
                        {
                            // The event is still set on failure, so the caller stops waiting;
                            // result then stays null.
                            AtlasCltLog.Connection.WARNING(ex);
                            mevent.Set();
                        }
                    }));
                });
                // The apartment state has to be set before Start for the thread to host WPF
                // windows.
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
                mevent.WaitOne();
            }

            return result;
        }

        /// <summary>
        /// Prefers the injected dispatcher, then the WPF application's dispatcher, and last the
        /// current thread's dispatcher, which Dispatcher.CurrentDispatcher creates if the thread
        /// has none.
        /// </summary>
        private Dispatcher GetDispatcher()
        {
            if (m_dispatcher != null)
            {
                return m_dispatcher;
            }

            if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
            {
                return System.Windows.Application.Current.Dispatcher;
            }

            return Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Takes effect on later Show calls; the factory runs on the dialog's UI thread each time a
        /// dialog is shown.
        /// </summary>
        public void SetDialogFactory(Func<System.Windows.Window> a_getOrCreateDialog)
        {
            m_getOrCreateDialog = a_getOrCreateDialog;
        }

        private void DoDialogShowInForm(ATConnectionDialogInit a_initData,
            System.Threading.ManualResetEvent a_mEvent,
            out ATConnectionDialogResult a_result)
        {
            // The result is stored before the event is set, so the woken thread reads a filled
            // value.
            a_result = ShowConnectionDialogAndGetConnectionDialogResult(a_initData);
            a_mEvent.Set();
        }

        private ATConnectionDialogResult ShowConnectionDialogAndGetConnectionDialogResult(
            ATConnectionDialogInit a_initData)
        {
            a_initData.AddMissingDataFromWindows();
            // Auto-authentication forces the automatic-logon mode before the view model reads the login data.
            if (a_initData.LoginData.AutoAuthentication)
            {
                a_initData.LoginData.LoginMode = ATClientLoginMode.AutomaticLogon;
            }

            var viewModel = new ConnectionDialogViewModel(a_initData)
            {
                ShowDummyPassword = a_initData.ShowDummyPassword
            };
            var dialogResult = ShowConnectionDialog(viewModel);
            var result = GetConnectionDialogResult(viewModel, dialogResult);
            // The view model is disposed only after its data has been copied into the result.
            viewModel.Dispose();

            return result;
        }

        private bool? ShowConnectionDialog(ConnectionDialogViewModel a_viewModel)
        {
            // The window comes from the factory when one is set; ownership below depends on which
            // host field is filled.
            var dialogToShow = m_getOrCreateDialog == null ? new ConnectionDialog() : m_getOrCreateDialog();

            if (m_parentWindow != null)
            {
                dialogToShow.Owner = m_parentWindow;
            }
            if (m_parentForm != null)
            {
                // A WinForms owner gets keyboard interop and is attached by native handle, since
                // Window.Owner accepts only WPF windows.
                ElementHost.EnableModelessKeyboardInterop(dialogToShow);
                var interop = new WindowInteropHelper(dialogToShow);
                interop.Owner = m_parentForm.Handle;
            }
            // Topmost keeps the dialog in front even when no owner was found.
            dialogToShow.Topmost = true;
            dialogToShow.DataContext = a_viewModel;

            // ShowDialog blocks until the window closes and yields its DialogResult, which may be
            // null.
            return dialogToShow.ShowDialog();
        }

        private static ATConnectionDialogResult GetConnectionDialogResult(ConnectionDialogViewModel a_viewModel,
            bool? a_dialogResult)
        {
            // Later adjustments go to the object returned by Clone, which becomes the result's
            // LoginData.
            var clonedLoginData = a_viewModel.LoginData.Clone();

            ATConnectionDialogResultButton button;
            // Only a true DialogResult counts as confirmed; null or false means cancel and work offline. Any
            // selection other than Ok maps to try again later.
            if (a_dialogResult.GetValueOrDefault())
            {
                button = a_viewModel.SelectedButton == ConnectionDialogViewModel.Result.Ok
                    ? ATConnectionDialogResultButton.Connect
                    : ATConnectionDialogResultButton.CancelTryAgainLater;
            }
            else
            {
                button = ATConnectionDialogResultButton.CancelAndWorkOffline;
            }

            // This reverses the earlier mapping. AutomaticLogon comes back as Atlas with
            // AutoAuthentication true; any other mode comes back with AutoAuthentication false.
            if (clonedLoginData.LoginMode == ATClientLoginMode.AutomaticLogon)
            {
                clonedLoginData.LoginMode = ATClientLoginMode.Atlas;
                clonedLoginData.AutoAuthentication = true;
            }
            else
            {
                clonedLoginData.AutoAuthentication = false;
            }

            // SavePassword is taken from the view model rather than from the cloned login data.
            clonedLoginData.SavePassword = a_viewModel.SavePassword;

            // The server address and the password-changed flag also come straight from the view
            // model.
            return new ATConnectionDialogResult
            {
                LoginData = clonedLoginData,
                Button = button,
                ServerAddress = a_viewModel.GetServerData(),
                UserHasPasswordChanged = a_viewModel.UserHasPasswordChanged
            };
        }

        public static ConnectionDialogHandler CreateWithParentForm(System.Windows.Forms.Form a_parentForm)
        {
            return new ConnectionDialogHandler(a_parentForm);
        }

        /// <summary>
        /// Passing a null window turns on the main-window lookup in Show; without a WPF application
        /// the call then falls to StartWithoutParent.
        /// </summary>
        public static ConnectionDialogHandler CreateWithNoParent()
        {
            return CreateWithParentWindows(null);
        }

        public static ConnectionDialogHandler CreateWithDispatcher(Dispatcher a_dispatcher)
        {
            return new ConnectionDialogHandler(a_dispatcher);
        }

        /// <summary>
        /// Named like the dispatcher factory but stores a synchronization context, which
        /// StartWithoutParent uses only for STA callers.
        /// </summary>
        public static ConnectionDialogHandler CreateWithDispatcher(System.Threading.SynchronizationContext a_context)
        {
            return new ConnectionDialogHandler(a_context);
        }

        public static ConnectionDialogHandler CreateWithParentWindows(System.Windows.Window a_window)
        {
            return new ConnectionDialogHandler(a_window);
        }
    }
}
