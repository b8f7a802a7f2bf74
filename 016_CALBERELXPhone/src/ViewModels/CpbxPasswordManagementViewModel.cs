/*
 * Drives a sign-on dialog for a device authentication: the user enters a password, the view model
 * submits it, reports failures, and closes the window once the authentication succeeds or stops
 * being active. A weak property observer watches the authentication's Status, so a change made
 * elsewhere can also close the window. The m_authenticatePending and m_closing flags keep that
 * path from interfering with the command handlers. Commands receive the window as their parameter,
 * while the status path needs TargetWindow to be set by the view. Errors are shown either inline
 * through ErrorMessage or sent on the default messenger under the ErrorMessage token.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Authentication;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using P = CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.ViewModels
{
    internal sealed class CpbxPasswordManagementViewModel : ViewModelBase
    {
        #region Private class member declarations
        private IATLog m_logger;
        private XPhoneClient m_model;
        private XPDeviceAuthentication m_deviceAuthentication;
        private string m_errorMessage;
        private ICommand m_authenticateCommand;
        private ICommand m_takeNoticeCommand;
        private ICommand m_resetPasswordCommand;
        /// <summary>
        /// Set for the whole of an Authenticate call; it rejects a second overlapping call and
        /// makes the status handler ignore changes caused by the sign-on itself.
        /// </summary>
        private bool m_authenticatePending;
        /// <summary>
        /// Set once a window close has been requested, so the status handler does nothing further.
        /// </summary>
        private bool m_closing;
        /// <summary>
        /// Watches Status on the authentication object and is given the constructing thread's
        /// SynchronizationContext.
        /// </summary>
        private readonly ATPropertyObserver m_observer;
        #endregion

        #region Constructors
        public CpbxPasswordManagementViewModel(XPhoneClient a_model, IATLog a_logger, XPDeviceAuthentication a_deviceAuthentication)
        {
            m_observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current);
            m_observer.RegisterHandler<ATTAuthentication>(ATTAuthentication.StatusProperty, (s, c) => HandleAuthenticationStatusChanged());
            m_observer.AddSource(a_deviceAuthentication?.Authentication);

            m_model = a_model;
            m_logger = a_logger;
            m_deviceAuthentication = a_deviceAuthentication;

            // Threshold 1 on opening: with one earlier failure nothing is shown, while with two or
            // more the dialog opens already showing the sign-on-failed text with that count.
            // Failures during this dialog use threshold 0.
            UpdateAuthenticationFailedError(1);

            // Refreshes bindings to Authentication now that the field is set.
            RaisePropertyChanged(() => Authentication);
        }
        #endregion

        #region Public Properties
        public ATTAuthentication Authentication => m_deviceAuthentication.Authentication;

        /// <summary>
        /// The reset option is offered only when ExternalLogin renders to non-empty text, and
        /// ResetPassword launches that same text.
        /// </summary>
        public bool IsResetPasswordCommandVisible => !string.IsNullOrEmpty(Authentication.ExternalLogin.ToString());

        public string ErrorMessage
        {
            get { return m_errorMessage; }

            set
            {
                // An unchanged value raises no notification.
                if (m_errorMessage == value)
                    return;

                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Set by the view; until it is, status changes are ignored and only the commands can close
        /// the dialog.
        /// </summary>
        public Window TargetWindow { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// Commands are created on first access and cached, so bindings see a single instance; the
        /// always-true predicates mean they never disable themselves.
        /// </summary>
        public ICommand AuthenticateCommand => m_authenticateCommand ?? (m_authenticateCommand = new RelayCommand<object>(Authenticate, (a_x) => true));

        public ICommand TakeNoticeCommand => m_takeNoticeCommand ?? (m_takeNoticeCommand = new RelayCommand<Window>(TakeNotice, (a_x) => true));

        public ICommand ResetPasswordCommand => m_resetPasswordCommand ?? (m_resetPasswordCommand = new RelayCommand(ResetPassword));
        #endregion

        #region Private methods

        /// <summary>
        /// Sets the sign-on-failed message only while the authentication is active but
        /// unauthenticated and its failure count exceeds a_maxFailedCount; otherwise ErrorMessage
        /// keeps its current value and is not cleared.
        /// </summary>
        private void UpdateAuthenticationFailedError(int a_maxFailedCount = 0)
        {
            if (m_deviceAuthentication.Authentication.Status.IsActiveUnauthenticated() && m_deviceAuthentication.Authentication.AuthenticationsFailedCount > a_maxFailedCount)
            {
                ErrorMessage = string.Format(P.Resource.ConfigurationCpbx_SignonFailed, m_deviceAuthentication.Authentication.AuthenticationsFailedCount);
            }
        }

        private void HandleAuthenticationStatusChanged()
        {
            // While a sign-on is running, its own result decides about closing, and once a close
            // has been requested nothing more is done.
            if (m_authenticatePending || m_closing)
                return;

            if (TargetWindow == null)
                return;

            try
            {
                // Closes on success or when the authentication has become inactive; any other
                // status keeps the dialog open.
                if (m_deviceAuthentication.Authentication.Status.IsActiveAuthenticated() || m_deviceAuthentication.Authentication.Status.IsInactive())
                {
                    TargetWindow.Close();
                    m_closing = true;
                }
            }
            catch
            {
                // exceptions are ignored intentionally: the client is very likely already being closed, so this action does no harm
            }
        }

        /// <summary>
        /// async void because it is a command handler, so exceptions are handled below instead of
        /// reaching a caller.
        /// </summary>
        private async void Authenticate(object a_parameter)
        {
            if (m_authenticatePending)
                return;

            try
            {
                m_authenticatePending = true;
                // The parameter must be a Tuple<XWindow, PasswordBox>; any other type fails the
                // cast and lands in the general catch.
                var (window, passwordBox) = (Tuple<XWindow, PasswordBox>)a_parameter;
                if (window != null)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // A true result means the password was accepted; m_closing is then set so
                    // later status changes leave the window alone.
                    if (await m_deviceAuthentication.Authenticate(passwordBox.Password))
                    {
                        window.Close();
                        m_closing = true;
                    }
                    else
                    {
                        // Threshold 0: after the first failed attempt, a count of 1 already
                        // exceeds it and the message appears.
                        UpdateAuthenticationFailedError();
                    }
                }
                else
                {
                    throw new ArgumentNullException(nameof(window));
                }
            }
            catch (XPException e)
            {
                // Only an XPException carrying UXFeatures is logged and shown inline through
                // ErrorMessage.
                if (e.UXFeatures != null)
                {
                    m_logger.ERROR(e);
                    ErrorMessage = e.Message;
                }
            }
            catch (Exception e)
            {
                m_logger.ERROR(e);
                // Other failures are sent on the messenger as a new Exception holding the detailed
                // text, tagged with the Configuration source.
                Messenger.Default.Send<Exception>(new(e.GetDetailedMessage(m_logger)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            finally
            {
                // Runs on every exit: it releases the guard, refreshes Authentication bindings and
                // restores the arrow cursor.
                m_authenticatePending = false;
                RaisePropertyChanged(() => Authentication);
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Acknowledges the notice through the device authentication and then closes the given
        /// window; a connection failure is reported as no server connection, and anything else is
        /// reported with its detailed message.
        /// </summary>
        private void TakeNotice(Window a_window)
        {
            try
            {
                if (a_window != null)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    m_deviceAuthentication.TakeNotice();
                    a_window.Close();
                    m_closing = true;
                }
                else
                {
                    throw new ArgumentNullException("window");
                }
            }
            catch (Atlas.Connection.ATConnectionException e)
            {
                m_logger.ERROR(e);
                Messenger.Default.Send<Exception>(new(P.Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception e)
            {
                m_logger.ERROR(e);
                Messenger.Default.Send<Exception>(new(e.GetDetailedMessage(m_logger)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            finally
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        private void ResetPassword()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Shell execution lets the operating system open the ExternalLogin text with its
                // registered handler, for example a web address in the default browser.
                Process p = new Process();
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = m_deviceAuthentication.Authentication.ExternalLogin.ToString();
                p.Start();
            }
            catch (Atlas.Connection.ATConnectionException e)
            {
                m_logger.ERROR(e);
                Messenger.Default.Send<Exception>(new(P.Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception e)
            {
                m_logger.ERROR(e);
                Messenger.Default.Send<Exception>(new(e.GetDetailedMessage(m_logger)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            finally
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Removes any bool registration this instance holds on the Configuration token, then runs
        /// the base cleanup and traces.
        /// </summary>
        public override void Cleanup()
        {
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);

            base.Cleanup();
            m_logger?.TRACE("CpbxPasswordManagementViewModel cleaned up");
        }
        #endregion
    }
}
