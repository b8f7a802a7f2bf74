using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.Atlas.Log;
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Class for the connection of the Atlas Server with SSO.
    /// </summary>
    public class ATUcSsoConnectingManualServer
    {
        public ATUcSsoConnectingManualServer()
        {
        }
    }

        
    /// <summary>
    /// Context for the connection
    /// </summary>
    sealed class ATUcSsoConnectionContext : IDisposable
    {
        /// <summary>
        /// List with informations of avaailable servers
        /// </summary>
        internal List<ServerWorkItem> AllServerInfos { get; set; }

        /// <summary>
        /// List with informations of avaailable servers
        /// </summary>
        internal List<ServerWorkItem> AllAvailableServerInfos { get; set; }

        /// <summary>
        /// Interfaces, that allows simple manual connecting for Connector.
        /// </summary>
        internal IATServerDiscoveryUiSupport ServerDiscovery { get; set; }

        /// <summary>
        /// Interfaces, that allows simple refreshing of user dialogs for Connector.
        /// </summary>
        internal IATConnectionDialogHandler ConnectionDialogHandler { get; set; }

        /// <summary>
        /// Success of the connection, but value only for disply.
        /// </summary>
        internal bool SuccessButInvariantUsername { get; set; }

        /// <summary>
        /// Detailled error message of invaariantname
        /// </summary>       
        internal string InvariantUsernameErrorMessage { get; set; }

        /// <summary>
        /// Message of the error
        /// </summary>
        internal string UserDisplayErrorMessage { get; set; }

        /// <summary>
        /// The current dialog Message that's displayed in the ATUcSsoConnectionDialog.
        /// </summary>
        internal string DialogMessage
        {
            get
            {
                return m_dialogMessage;
            }
            set
            {
                // Every change of the dialog text is traced, including empty values.
                AtlasCltLog.Connection.TRACE("a_context.DialogMessage wurde gesetzt: " + value);
                m_dialogMessage = value;
            }
        }

        /// <summary>
        /// Client login data for the current connection
        /// </summary>
        internal ATClientLoginData CurrentLoginData { get; set; }

        internal ATServerAddressData CurrentServerData { get; set; }

        /// <summary>
        /// Private variable for DialogMessage
        /// </summary>
        private string m_dialogMessage = string.Empty;

        /// <summary>
        /// State for the current Sso session
        /// </summary>
        internal ATUcSsoSessionStateFlags SsoSessionStateFlags { get; set; }

        /// <summary>
        /// Last exception on error
        /// </summary>
        internal Exception LastException { get; set; }

        /// <summary>
        /// Disposes the login data and drops the reference; failures are ignored so Dispose never
        /// throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (CurrentLoginData != null)
                {
                    CurrentLoginData.Dispose();
                }
                CurrentLoginData = null;
            }
            catch
            {
            }
        }

        public int WaitTimeForReconnectInSeconds { get; set; }

        public ATUcSsoConnectionContext()
        {
        }
    }
}
