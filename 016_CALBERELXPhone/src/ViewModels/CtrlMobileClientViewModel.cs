using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CALBEREL.Atlas.Connection;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.Views;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// View model of the XPhone mobile client configuration.
    /// </summary>
    internal sealed class CtrlMobileClientViewModel : ViewModelBase
    {
        #region Fields

        private ICommand m_openPasswordMaintenanceWindowCommand;
        private string   m_webAddress;
        private string   m_clientApiAddress;
        private string   m_username;
        private BitmapImage m_qrImage;
        private bool m_allowXPhoneLogin;
        private bool m_isInitialized;

        #endregion // Fields


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <c>CtrlMobileClientViewModel</c> class.
        /// </summary>
        public CtrlMobileClientViewModel()
        {
            // when the control became visible, check the connection state of the model
            Messenger.Default.Register<bool>(this, MessengerToken.Configuration, a_o =>
            {
                try
                {
                    // Only a visible signal is checked; a hidden signal never raises the
                    // connection error and still sends the view model on.
                    if (a_o && XPConfigModel.Instance != null && XPConfigModel.Instance.State != XPClientState.OnlineAndRunning && XPConfigModel.Instance.State != XPClientState.ConnectedToServerSyncInProgress)
                    {
                        XPConfigLog.Main.WARNING("Model state is {0} - throwing ServerNotAvailable exception.", new object[] { XPConfigModel.Instance.State });
                        // Thrown only to reach the connection catch below, so the user sees the
                        // generic no-server message instead of the state name.
                        throw ATConnectionException.ServerNotAvailable();
                    }

                    // Sends this view model on the same token with a non-bool payload, so the bool
                    // handler above is not triggered again by it.
                    Messenger.Default.Send(this, MessengerToken.Configuration);
                }
                catch (ATConnectionException ex)
                {
                    XPConfigLog.Main.ERROR(ex);
                    // Source is set to the visibility token so the receiver can tell which action
                    // failed.
                    Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
                }
                catch (Exception ex)
                {
                    XPConfigLog.Main.ERROR(ex);
                    Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
                }
            });
        }

        #endregion // Constructors


        #region Properties

        /// <summary>
        ///  Gets the username of the currently logged in user
        /// </summary>
        public string Username
        {
            get => m_username;
            private set
            {
                m_username = value;
                RaisePropertyChanged(() => Username);
            }
        }

        /// <summary>
        ///  Gets the server mobile address
        /// </summary>
        public string WebAddress
        {
            get => m_webAddress;
            private set
            {
                m_webAddress = value;
                RaisePropertyChanged(() => WebAddress);
            }
        }

        /// <summary>
        ///  Gets the server client API address
        /// </summary>
        public string ClientApiAddress
        {
            get => m_clientApiAddress;
            private set
            {
                m_clientApiAddress = value;
                RaisePropertyChanged(() => ClientApiAddress);
            }
        }

        /// <summary>
        /// Gets the QR code image containing the URLs and the user name
        /// </summary>
        public BitmapImage QrImage
        {
            get => m_qrImage;
            private set
            {
                m_qrImage = value;
                RaisePropertyChanged(() => QrImage);
            }
        }

        /// <summary>
        /// Gets a boolean value stating if the current user is allowed to use the XPhone login.
        /// </summary>
        public bool AllowXPhoneLogin
        {
            get => m_allowXPhoneLogin;
            private set
            {
                // Unchanged values return early, so no PropertyChanged is raised for repeated
                // loads of the same login info.
                if (Equals(m_allowXPhoneLogin, value))
                {
                    return;
                }
                m_allowXPhoneLogin = value;

                RaisePropertyChanged(() => AllowXPhoneLogin);
            }
        }

        /// <summary>
        /// Gets the command which is used to open the password maintenance window.
        /// </summary>
        public ICommand OpenPasswordMaintenanceWindowCommand
        {
            // Created lazily once; the command parameter is the owner window of the dialog.
            get { return m_openPasswordMaintenanceWindowCommand ?? (m_openPasswordMaintenanceWindowCommand = new RelayCommand<Window>(OpenPasswordManagement)); }
        }

        #endregion // Properties


        #region Methods

        /// <summary>
        /// Initializes the view model with the current data from the server.
        /// </summary>
        public void Initialize()
        {
            // if view model is already initialized, then do nothing
            if (m_isInitialized)
            {
                return;
            }

            try
            {
                XPConfigLog.Main.TRACE("CtrlMobileClientViewModel initialized");

                // A missing configuration component returns without setting the initialized flag,
                // so a later call tries again.
                var cmpConfig = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
                if (cmpConfig == null)
                {
                    return;
                }

                // get data from master data
                if (cmpConfig.MasterData != null)
                {
                    Username = cmpConfig.MasterData.AccountName;
                }

                // get data from common server configuration
                var serverSection = cmpConfig.CommonServer;
                if (serverSection != null)
                {
                    WebAddress = serverSection.UrlMobile;
                    ClientApiAddress = serverSection.UrlClientApi;
                }

                // check if user is allowed to use the XPhone login
                using (var connection = cmpConfig.GetConnectionConfiguration())
                {
                    // Blocks on the async call; a failed task surfaces as an AggregateException
                    // and lands in the general catch, not the connection catch.
                    ATUserLoginInfo info = connection.GetCurrentUserLoginInfoAsync(true).Result;
                    AllowXPhoneLogin = info.AllowedLoginModes.HasFlag(Atlas.User.ATUserLoginMode.Atlas);
                }

                // Must come after the username and addresses are set, because the QR text is built
                // from those properties; null values give empty elements.
                CreateQrImage();

                // Set only after everything succeeded, so any failure leaves the model to be
                // loaded again on the next Initialize.
                m_isInitialized = true;
            }
            catch (ATConnectionException ex)
            {
                XPConfigLog.Main.ERROR(ex);
                // This path sends on the visibility token, while the general catch below sends on
                // the error token with a Source set.
                Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection), MessengerToken.Configuration);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        private void CreateQrImage()
        {
            // Both URLs and the account name go into one small XML text, e.g.
            // <QR><Url>a</Url><Url2>b</Url2><User>c</User></QR>, read by the phone app.
            var codeInformation = $"<QR><Url>{WebAddress}</Url><Url2>{ClientApiAddress}</Url2><User>{Username}</User></QR>";

            // Level H restores up to about 30 percent damaged modules, at the cost of a larger
            // code.
            QrEncoder encoder = new QrEncoder(ErrorCorrectionLevel.H);
            Gma.QrCodeNet.Encoding.QrCode qrCode = encoder.Encode(codeInformation);
            Brush foregroundBrush = new SolidBrush(Color.FromArgb(86, 88, 93));
            // Each module is drawn 5 pixels wide with a 2-module white border, so the bitmap is
            // (modules + 4) * 5 pixels per side.
            GraphicsRenderer renderer = new GraphicsRenderer(new FixedModuleSize(5, QuietZoneModules.Two), foregroundBrush, Brushes.White);

            using (MemoryStream ms = new MemoryStream())
            {
                renderer.WriteToStream(qrCode.Matrix, System.Drawing.Imaging.ImageFormat.Bmp, ms);
                BitmapImage theImage = new BitmapImage();
                theImage.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image stays valid after the
                // using block disposes the stream.
                theImage.CacheOption = BitmapCacheOption.OnLoad;
                theImage.StreamSource = ms;
                theImage.EndInit();
                // A frozen image can be used by the UI thread even if this runs elsewhere.
                theImage.TryFreeze();
                QrImage = theImage;
            }
        }

        /// <summary>
        /// Opens a window which which allows the user to change its XPhone password.
        /// </summary>
        /// <param name="a_owner">The window which should be the owner of the opening window.</param>
        private void OpenPasswordManagement(Window a_owner)
        {
            try
            {
                // The dialog gets the log and model through Tag as a tuple rather than through its
                // data context.
                PasswordManagement wnd = new PasswordManagement { DataContext = new CtrlPasswordManagementModel(), Owner = a_owner, Tag = Tuple.Create(XPConfigLog.Main, XPConfigModel.Instance) };
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// This method is called when the ViewModelBase is cleaned up.
        /// Derived classes should use this method to release
        /// <see langword="unmanaged" /> resources and other cleanup code.
        /// </summary>
        public override void Cleanup()
        {
            // Without unregistering, the messenger would keep calling this instance after cleanup.
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
            base.Cleanup();

            XPConfigLog.Main?.TRACE("CtrlMobileClientViewModel cleaned up");
        }

        #endregion // Methods
    }
}
