/*
 * Backs a password-change dialog: it exposes the server's password complexity rules and validation
 * flags for the view, plus a command that saves a new password through a temporary connection
 * configuration. The instance has nothing to work with until Tuple is assigned. That assignment
 * supplies the logger and client, loads the complexity rules and reads whether Atlas login is
 * allowed. The instance makes itself known over the default messenger: any bool sent on the
 * Configuration token is answered by sending this instance on that token, and Cleanup ends that
 * registration. Failures while saving are logged to XPConfigLog.Main and forwarded as exceptions
 * on the ErrorMessage token.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.User;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using P = CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.ViewModels
{
    internal sealed class CtrlPasswordManagementModel : ViewModelBase
    {
        #region Private class member declarations
        private IATLog _logger;
        private XPhoneClient _model;
        private ATUserPasswordComplexity _passwordComplexity;
        private string _passwordComplexityMessage;
        /// <summary>
        /// Nullable, so the view can keep a third state besides valid and invalid; this class only
        /// stores it.
        /// </summary>
        private bool? _isPasswordComplexityValid;
        private bool? _arePasswordsEqual;
        private string _passwortManagementStatus;
        private ICommand _changePasswordCommand;
        private ICommand _closeCommand;
        /// <summary>
        /// Logger and client, kept as given so the Tuple getter returns the same object.
        /// </summary>
        private Tuple<IATLog, XPhoneClient> _tuple;
        /// <summary>
        /// Mirrors whether the login mode includes the Atlas flag, and gates ChangePasswordCommand.
        /// </summary>
        private bool _allowXPhoneLogin;
        #endregion

        #region Constructors
        public CtrlPasswordManagementModel()
        {
            // Any bool sent on the Configuration token triggers a reply carrying this instance, so
            // a sender can obtain the view model without holding a reference to it; the bool value
            // itself is ignored.
            Messenger.Default.Register<bool>(this, MessengerToken.Configuration, o =>
            {
                try
                {
                    Messenger.Default.Send<CtrlPasswordManagementModel>(this, MessengerToken.Configuration);
                }
                catch (Exception e)
                {
                    XPConfigLog.Main.ERROR(e);
                    // The inner exception is preferred when present, and it is sent on the
                    // Configuration token rather than ErrorMessage.
                    Messenger.Default.Send<Exception>(e.InnerException ?? e, MessengerToken.Configuration);
                }
            });
        }

        #endregion Constructors
        #region Properties
        public Tuple<IATLog, XPhoneClient> Tuple
        {
            get
            {
                return _tuple;
            }
            set
            {
                // Tuple.Equals compares items, so a new tuple holding the same logger and client
                // is ignored and nothing is reloaded.
                if (Equals(_tuple, value))
                    return;
                _tuple = value;

                // Assigning null stores null but leaves the previous logger and client in place;
                // no change notification is raised for Tuple itself.
                if (_tuple != null)
                {
                    _logger = _tuple.Item1;
                    _model = _tuple.Item2;
                    if (_model != null)
                    {
                        var configRef = _model.GetComponent<XPComponentConfiguration>();
                        if (configRef != null)
                        {
                            // The connection configuration is disposed as soon as the complexity
                            // rules have been read.
                            using (var configTemp = configRef.GetConnectionConfiguration())
                            {
                                PasswordComplexity = configTemp.GetUserPasswordComplexity();
                            }

                            // HasFlag is true whenever the Atlas bit is set, even when the mode
                            // also carries other bits.
                            AllowXPhoneLogin = configRef.MasterData.LoginMode.HasFlag(ATUserLoginMode.Atlas);
                        }
                    }
                }
            }
        }
        public ATUserPasswordComplexity PasswordComplexity
        {
            get { return _passwordComplexity; }
            // Private: only the Tuple setter updates it.
            private set
            {
                if (Equals(_passwordComplexity, value))
                    return;
                _passwordComplexity = value;
                RaisePropertyChanged(() => PasswordComplexity);
            }
        }

        public string PasswordComplexityMessage
        {
            get { return _passwordComplexityMessage; }

            set
            {
                if (Equals(_passwordComplexityMessage, value))
                    return;
                _passwordComplexityMessage = value;
                RaisePropertyChanged(() => PasswordComplexityMessage);
            }
        }
        public bool? IsPasswordComplexityValid
        {
            get { return _isPasswordComplexityValid; }

            set
            {
                if (Equals(_isPasswordComplexityValid, value))
                    return;
                _isPasswordComplexityValid = value;
                RaisePropertyChanged(() => IsPasswordComplexityValid);
            }
        }

        public bool? ArePasswordsEqual
        {
            get { return _arePasswordsEqual; }

            set
            {
                if (Equals(_arePasswordsEqual, value))
                    return;
                _arePasswordsEqual = value;
                RaisePropertyChanged(() => ArePasswordsEqual);
            }
        }
        public string PasswortManagementStatus
        {
            get { return _passwortManagementStatus; }

            set
            {
                if (Equals(_passwortManagementStatus, value))
                    return;
                _passwortManagementStatus = value;
                RaisePropertyChanged(() => PasswortManagementStatus);
            }
        }

        public bool AllowXPhoneLogin
        {
            get { return _allowXPhoneLogin; }

            internal set
            {
                if (Equals(_allowXPhoneLogin, value))
                    return;

                _allowXPhoneLogin = value;
                RaisePropertyChanged(() => AllowXPhoneLogin);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// A null window parameter does nothing.
        /// </summary>
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand<XWindow>(CloseWindow));

        /// <summary>
        /// Enabled only while AllowXPhoneLogin is true; the command is created on first access and
        /// cached.
        /// </summary>
        public ICommand ChangePasswordCommand => _changePasswordCommand ?? (_changePasswordCommand = new RelayCommand<object>(ChangePassword, (x) => AllowXPhoneLogin));
        #endregion

        #region Private methods
        private void CloseWindow(XWindow a_window)
        {
            a_window?.Close();
        }

        private void ChangePassword(object parameter)
        {
            try
            {
                // The parameter must be a Tuple<XWindow, PasswordBox>; other types fail the cast
                // and reach the general catch.
                var (window, passwordBox) = (Tuple<XWindow, PasswordBox>)parameter;
                // _model is set only through Tuple; if Tuple was never assigned, this call throws
                // and the general catch reports it.
                var configRef = _model.GetComponent<XPComponentConfiguration>();
                if (configRef != null)
                {
                    if (window != null)
                    {
                        using (var configTemp = configRef.GetConnectionConfiguration())
                        {
                            Mouse.OverrideCursor = Cursors.Wait;
                            // The wait happens only when the call returns a Task<bool>; any other
                            // result goes straight to closing the window.
                            if (configTemp.SetPasswordAsync(passwordBox.Password) is System.Threading.Tasks.Task<bool> task)
                            {
                                // Blocks the calling thread until the save completes; a failure
                                // inside the task comes out of Wait as an AggregateException, so
                                // it reaches the general catch rather than the connection catch.
                                task.Wait();
                                if (!task.Result)
                                {
                                    // A false result is reported as a plain string on the
                                    // ErrorMessage token, unlike the Exception objects sent below.
                                    Messenger.Default.Send(P.Resource.ConfigurationGeneral_PasswortNotSaved, MessengerToken.ErrorMessage);
                                    window.Close();
                                }
                            }
                        }

                        // Reached after every save attempt that does not throw, so the window
                        // closes whether or not the password was saved.
                        window.Close();
                    }
                    else
                    {
                        throw new ArgumentNullException(nameof(window));
                    }
                }
                else
                {
                    // A missing configuration component is turned into an exception so it follows
                    // the general error path.
                    throw new NullReferenceException("Null configuration object");
                }
            }
            catch (Atlas.Connection.ATConnectionException e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send<Exception>(new(P.Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
                Messenger.Default.Send<Exception>(new(e.GetDetailedMessage(_logger)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
            finally
            {
                // Restored on every exit, including after the blocking wait.
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }
        #endregion

        #region Cleanup
        public override void Cleanup()
        {
            // Ends the constructor's registration so the messenger stops answering for this
            // instance.
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);

            base.Cleanup();
            _logger?.TRACE("CtrlPasswordManagementModel cleaned up");
        }
        #endregion
    }
}
