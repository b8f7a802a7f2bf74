using System;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig.Wcf;
using CALBEREL.Atlas.Conference; 
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.Federation;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.PushNotifications.Client.Wcf.Contracts;
using CALBEREL.Atlas.RdpProxy;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.UMS;
using CALBEREL.Atlas.UserPresence; 
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.UserService.Appointment;
using CALBEREL.Atlas.UserService.Reminder;
using CALBEREL.Atlas.UserService.Search; 
using CALBEREL.Atlas.Visualization.Wcf.Contracts;
using CALBEREL.Atlas.VDir.DirectorySearchService;  
 
namespace CALBEREL.Atlas.Connection
{
    /// Helper class for the XPhone contract
    public static class XPhoneConnector
    {
        /// <summary>
        /// Creates a connection with uc login
        /// </summary>
        /// <param name="a_connectionDialogHandler">The connection dialog.</param>
        /// <param name="a_automaticReconnect">indicating if automatic reconnect is enabled</param>
        /// <returns>The connector for the server.</returns>
        public static ATClientConnector CreateWithUcSingleSignOn(
            IATConnectionDialogHandler a_connectionDialogHandler,
            Boolean a_automaticReconnect = true ) 
        {
            // IXPhoneContract fixes the operations and the callback contract available on the
            // returned connection.
            return ATClientConnector.CreateWithUcSingleSignOn<IXPhoneContract>(a_connectionDialogHandler, a_automaticReconnect); 
        }

        /// <summary>
        /// Creates a connection with customized login
        /// </summary>
        /// <param name="a_serverUri">The server uri.</param>
        /// <param name="a_clientLoginData">The client login data.</param>
        /// <param name="a_automaticReconnect">indicating if automatic reconnect is enabled</param>
        /// <returns>The connector for the server.</returns>
        public static ATClientConnector CreateWithCustomLogin(
            String a_serverUri,
            ATClientLoginData a_clientLoginData,
            Boolean a_automaticReconnect = true) 
        {
            // The server uri and login data pass through unchanged; validation of both is left to
            // the connector.
            return ATClientConnector.CreateWithCustomLogin<IXPhoneContract>(a_serverUri, a_clientLoginData, a_automaticReconnect);
        }

        /// <summary>
        /// Creates a connection with customized login
        /// </summary>
        /// <param name="a_serverHost">The server host.</param>
        /// <param name="a_user">name of the user.</param>
        /// <param name="a_password">The password.</param>
        /// <param name="a_commandLineOverwrite">indicating if command line overwrite is enabled</param>
        /// <param name="a_automaticReconnect">indicating if automatic reconnect is enabled</param>
        /// <param name="a_minVersion">The minimum version.</param>
        /// <param name="a_maxVersion">The maximum version.</param>
        /// <param name="a_serverPort">The server port.</param>
        /// <returns>The connector for the server.</returns>
        public static ATClientConnector CreateWithCustomLogin(
            String a_serverHost = "localhost",
            String a_user = "admin",
            String a_password = "admin",
            Boolean a_commandLineOverwrite = true,
            Boolean a_automaticReconnect = true,
            ATClientVersionInfo a_minVersion = ATClientVersionInfo.Version_Min,
            ATClientVersionInfo a_maxVersion = ATClientVersionInfo.Version_Current,
            Int32 a_serverPort = 2230) 
        {
            // Every optional argument is passed on unchanged, so a caller giving no arguments
            // connects to "localhost" port 2230 as "admin" and accepts any server version from
            // Version_Min to Version_Current. Changing a default here does not change the defaults of
            // CreateCustomLoginParam.
            return ATClientConnector.CreateWithCustomLogin<IXPhoneContract>(
                                                                    a_serverHost, 
                                                                    a_user, 
                                                                    a_password, 
                                                                    a_commandLineOverwrite, 
                                                                    a_automaticReconnect,
                                                                    a_minVersion,
                                                                    a_maxVersion,
                                                                    a_serverPort );
        }

        /// <summary>
        /// Creates ATClientConnectorWithUcSsoLoginParam and sets all properties to given default values 
        /// </summary> 
        /// <returns>the initialized ATClientConnectorWithUcSsoLoginParam</returns>
        public static ATClientConnectorWithUcSsoLoginParam CreateSsoLoginParam()
        {
            // The contract type tells the connector which service and callback contracts to build
            // channels for; any other type would expose a different operation set. No property is
            // set here, so every value is the connector's own default.
            return new ATClientConnectorWithUcSsoLoginParam(typeof(IXPhoneContract));            
        }

        /// <summary>
        /// Creates ATClientConnectorWithCustomLoginParam and sets all properties to given default values 
        /// </summary> 
        /// <returns>the initialized ATClientConnectorWithCustomLoginParam</returns>
        public static ATClientConnectorWithCustomLoginParam CreateCustomLoginParam()
        {
            // The connector's own defaults apply only when a value is left unset here; these five
            // are fixed to match the optional arguments of the multi-argument
            // CreateWithCustomLogin (port 2230, versions Version_Min to Version_Current), so both paths behave
            // alike. Host, user and password stay unset, unlike that overload's
            // "localhost"/"admin" defaults.
            return new ATClientConnectorWithCustomLoginParam( typeof( IXPhoneContract ) )
                   {
                       CommandLineOverwrite = true,
                       AutomaticReconnect = true,
                       MinVersion = ATClientVersionInfo.Version_Min,
                       MaxVersion = ATClientVersionInfo.Version_Current,
                       ServerPort = 2230
                   };
        }

        /// <summary>
        /// Creates a connection with customized login
        /// </summary> 
        /// <param name="a_param">ATClientConnectorWithCustomLoginParam with information about the connection</param>
        /// <returns>The connector for the server</returns>
        public static ATClientConnector CreateWithCustomLogin( ATClientConnectorWithCustomLoginParam a_param )
        {
            // The contract type is carried inside the parameter object rather than given as a
            // generic argument, so a parameter built for a contract other than IXPhoneContract
            // connects with that contract.
            return ATClientConnector.CreateWithCustomLogin( a_param );
        }

        /// <summary>
        /// Creates a connection with uc login
        /// </summary>
        /// <param name="a_param">ATClientConnectorWithUcSsoLoginParam with information about the connection</param>
        /// <returns>The connector for the server</returns>
        public static ATClientConnector CreateWithUcSingleSignOn( ATClientConnectorWithUcSsoLoginParam a_param ) 
        {
            // As with the custom login overload, the contract comes from the parameter object, so
            // only parameters made by CreateSsoLoginParam are certain to target IXPhoneContract.
            return ATClientConnector.CreateWithUcSingleSignOn( a_param );
        } 
    }
}
