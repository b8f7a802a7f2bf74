/*
 * Keeps one connector and one user-presence client for the caller, creating them on demand and
 * reusing them while the connector reports Connected. InitClientConnection and
 * InitClientConnectionAsync return early when IsConnected holds. Otherwise GetClient or
 * GetClientAsync replace the connector through GetConnector or GetConnectorAsync, which first
 * close any previous connector. They then build an AUPClient over the connector's Unity and cache
 * the user's language. ShowAUPSettings makes sure of a connection before opening a configuration
 * dialog owned by the given form. Failures are logged and returned as false or null instead of
 * being thrown.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Views;
using System.Threading.Tasks;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XpSyncNotesDotNet
{
    internal class AUPConnection 
    {
        /// <summary>
        /// Stays null until a successful GetClient or GetClientAsync reads the user language; until
        /// then Language falls back to the current culture.
        /// </summary>
        CultureInfo _language;
        ATClientConnector _clientConnector;
        /// <summary>
        /// Reset to null whenever GetClient or GetClientAsync obtains a new connector, so the next
        /// client is built over the new connector's Unity.
        /// </summary>
        AUPClient _aupClient;
             
        #region Properties
        public ATClientConnector ClientConnector 
        {
            get { return _clientConnector; }
            set { _clientConnector = value; }
        }
        public ATConnectionState State
        {
            // A null connector throws NullReferenceException here; like any other exception from
            // State, it is logged and reported as NotConnected.
            get
            {
                try
                {
                    return _clientConnector.State;
                }
                catch (Exception ex)
                {
                    Logger.WARNING(ex);
                }
                return ATConnectionState.NotConnected;
            } 
        }
        public AUPClient UserPresenceClient 
        { 
            get { return _aupClient; }
        }
        /// <summary>
        /// Returns the current thread culture when no connection has set a language, or when
        /// reading UserLanguage threw.
        /// </summary>
        public CultureInfo Language
        {
            get
            {
                if (_language != null)
                    return _language;

                return System.Globalization.CultureInfo.CurrentCulture;

            }
            protected set
            {
                _language = value;
            }
        }
        #endregion Properties

        #region AUP specific
        /// <summary>
        /// Any exception from the CConfiguration constructor is logged and becomes null, so callers
        /// must check the result.
        /// </summary>
        public CConfiguration GetConfiguration(EnOriginName originName = EnOriginName.Notes)
        {
            try
            {
                return new CConfiguration(_aupClient, originName);
            }
            catch(Exception ex)
            {
                Logger.ERROR(ex);
            }
            return null;
        }
         /// <summary>
         /// Returns false for a null form or any exception, and true once the dialog has returned.
         /// If no connector exists, reading ClientConnector.Unity throws, and the method returns
         /// false.
         /// </summary>
         public bool ShowAUPSettings(Form a_syncForm)
        {
            if (a_syncForm == null) return false;
            try
            {
                InitClientConnection(a_syncForm);
                IConfigurationDialog setupDialog = new CALBEREL.XPhone.Views.ConfigurationDialog()
                {
                    Model = new XPhone.Model.XPhoneClient(ClientConnector.Unity)
                };

                // The form's window handle is passed as the dialog owner.
                setupDialog.ShowDialog(ConfigurationOption.All, a_syncForm.Handle);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }
        /// <summary>
        /// Always replaces the connector: it closes the current one, creates a new single-sign-on
        /// connector and opens it synchronously. The form only decides whether connection dialogs
        /// get a parent. The new connector is returned even if Open did not reach Connected;
        /// callers check that through ConnectorConnected.
        /// </summary>
        protected ATClientConnector GetConnector(Form a_syncForm)
        {
            try
            {
                // The old connector is closed before the field is overwritten, because afterwards
                // no reference to it remains.
                if (_clientConnector != null)
                {
                    Logger.INFO("Closing _clientConnector... ");
                    _clientConnector.Close(string.Empty);
                    Logger.INFO("_clientConnector closed ");
                }

                if (a_syncForm == null)
                {
                    Logger.INFO("Create new _clientConnector ");
                    _clientConnector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(
                        ConnectionDialogHandler.CreateWithNoParent(), true);
                    Logger.INFO("_clientConnector.Open()...");
                    OpenConnectionResult result = _clientConnector.Open();
                    Logger.INFO(string.Format("Result: {0}", result.State));
                }
                else
                {
                    Logger.INFO("Create new _clientConnector with ParentForm ");
                    _clientConnector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(
                        ConnectionDialogHandler.CreateWithParentForm(a_syncForm), true);
                    Logger.INFO("_clientConnector.Open()...");
                    OpenConnectionResult result = _clientConnector.Open();
                    Logger.INFO(string.Format("Result: {0}", result.State));
                }

                // A failure while reading ConnectionStateInfo or UserInfo throws and makes the
                // method return null, even though the field already holds the new connector.
                if (_clientConnector == null)
                {
                    Logger.INFO("End, _aupConnector is NULL ");
                }
                else
                {
                    Logger.INFO(string.Format("End, connectionState={0}, user={1} ", _clientConnector.ConnectionStateInfo.ConnectionState,
                        _clientConnector.ConnectionStateInfo.UserInfo.UcUsername));
                }
                return _clientConnector;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return null;

        }
        /// <summary>
        /// Same sequence as GetConnector, except that it awaits OpenAsync, so the caller is not
        /// blocked while the connection opens.
        /// </summary>
        protected async Task<ATClientConnector> GetConnectorAsync(Form a_syncForm)
        {
            try
            {
                Logger.INFO("Begin ");
                if (_clientConnector != null)
                {
                    Logger.INFO("Closing _clientConnector... ");
                    _clientConnector.Close(string.Empty);
                    Logger.INFO("_clientConnector closed ");
                }

                if (a_syncForm == null)
                {
                    Logger.INFO("Create new _clientConnector ");
                    _clientConnector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(
                        ConnectionDialogHandler.CreateWithNoParent(), true);
                    Logger.INFO("_clientConnector.OpenAsync...");
                    // Open the connection (separated from creation to show progress bar)
                    var result = await _clientConnector.OpenAsync();
                    Logger.INFO(string.Format("Result: {0}", result.State));
                }
                else
                {
                    Logger.INFO("Create new _aupConnector with form ");
                    _clientConnector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(
                        ConnectionDialogHandler.CreateWithParentForm(a_syncForm), true);
                    Logger.INFO("_clientConnector.OpenAsync()...");
                    // Open the connection (separated from creation to show progress bar)
                    var result = await _clientConnector.OpenAsync().ContinueWithThreadPool();
                    Logger.INFO(string.Format("Result: {0}", result.State));
                }

                if (_clientConnector == null)
                {
                    Logger.WARNING("Create failed. _clientConnector == NULL.");
                }
                else
                {
                    Logger.INFO(string.Format("End, connectionState={0}, user={1} ", _clientConnector.ConnectionStateInfo.ConnectionState,
                        _clientConnector.ConnectionStateInfo.UserInfo.UcUsername));
                }

                return _clientConnector;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return null;

        }

        /// <summary>
        /// The field is cleared before Close, so a Close that throws still leaves no connector
        /// behind, and IsConnected returns false afterwards.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                var clientConnector = _clientConnector;
                _clientConnector = null;
                if (clientConnector != null)
                {
                    Logger.INFO("Closing _clientConnector... ");
                    clientConnector.Close(string.Empty);
                    Logger.INFO("_clientConnector closed ");
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR($"Cannot disconnect connection. Exception: {ex}");
            }
        }
        /// <summary>
        /// Synchronous entry point. It leaves an existing connected connector and client untouched;
        /// otherwise it delegates to GetClient.
        /// </summary>
        public bool InitClientConnection(Form a_syncForm)
        {
            try
            {
                if (IsConnected())
                {
                    Logger.INFO("AUPClient is connected.");
                    return true;
                }
                return GetClient(a_syncForm);
                
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }
        /// <summary>
        /// Async twin of InitClientConnection, with the same early return when already connected.
        /// </summary>
        public async Task<bool> InitClientConnectionAsync(Form a_syncForm)
        {
            try
            {
                if (IsConnected())
                {
                    Logger.INFO("AUPClient is connected.");
                    return true;
                }
                return await GetClientAsync(a_syncForm);

            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }
        /// <summary>
        /// Reuses a connected connector together with its existing client. Otherwise it fetches a
        /// new connector and drops the old client. It returns true once a client exists, even if
        /// the language could not be read.
        /// </summary>
        protected async Task<bool> GetClientAsync(Form a_syncForm)
        {
            try
            {
                    #region External Client Connector


                // Any state other than Connected, including a null connector, triggers a full
                // reconnect.
                if (!ConnectorConnected())
                {
                    ClientConnector = await GetConnectorAsync(a_syncForm).ContinueWithThreadPool();
                    _aupClient = null;
                    // GetConnectorAsync can return a connector that failed to open, or null; both
                    // fail this check.
                    if (!ConnectorConnected())
                    {
                        Logger.WARNING("ClientConnector == null. Unable to create ClientConnector.");
                        return false;
                    }
                }
                else
                {
                    Logger.INFO("ClientConnector is connected");
                }
                // Created again for each new connector, and kept while the connector is reused.
                if (_aupClient == null)
                {
                    _aupClient = new AUPClient(ClientConnector.Unity, null, true, true);
                }

                #endregion External Client Connector

                Logger.INFO("Get UserLanguage");
                try
                {
                    // A failure here only produces a warning: the connection still counts as
                    // established, and Language keeps its previous value or falls back to the
                    // current culture.
                    Language = ClientConnector.ConnectionStateInfo.UserLanguage;
                }
                catch (Exception Ex)
                {
                    Logger.WARNING(Ex);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;

        }
        /// <summary>
        /// Synchronous twin of GetClientAsync: it reuses or replaces the connector, ensures a
        /// client and reads the language.
        /// </summary>
        protected bool GetClient(Form a_syncForm)
        {
            try
            {
                #region External Client Connector


                if (!ConnectorConnected())
                {
                    // The old client is discarded together with the old connector, so the check
                    // below rebuilds it for the new one.
                    ClientConnector = GetConnector(a_syncForm);
                    _aupClient = null;
                    if (!ConnectorConnected())
                    {
                        Logger.WARNING("ClientConnector == null. Unable to create ClientConnector.");
                        return false;
                    }
                }
                else
                {
                    Logger.INFO("ClientConnector is connected");
                }
                // Also covers a connector that is still connected but whose client was never
                // built.
                if (_aupClient == null)
                {
                    _aupClient = new AUPClient(ClientConnector.Unity, null, true, true);
                }

                #endregion External Client Connector

                Logger.INFO("Get UserLanguage");
                try
                {
                    Language = ClientConnector.ConnectionStateInfo.UserLanguage;
                }
                catch (Exception Ex)
                {
                    Logger.WARNING(Ex);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;

        }
        /// <summary>
        /// True only for a non-null connector whose State is Connected. A throwing State getter
        /// counts as not connected.
        /// </summary>
        protected bool ConnectorConnected()
        {
            try
            {
                if (ClientConnector == null)
                    return false;
                if (ClientConnector.State != ATConnectionState.Connected)
                    return false;
                // Succeeded.
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }
        /// <summary>
        /// Needs both a Connected connector and a client. After Disconnect the connector is null,
        /// so this returns false even though _aupClient is still set.
        /// </summary>
        public bool IsConnected()
        {
            if (!ConnectorConnected())
                return false;
            try
            {
                if (_aupClient == null)
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }
        #endregion AUP specific

        #region Members
        /// <summary>
        /// Returns Log.Write on every access instead of storing it in a field.
        /// </summary>
        protected static IATLog Logger
        {
            get
            {
                return Log.Write;
            }
        } 
        #endregion Members
    }
}
