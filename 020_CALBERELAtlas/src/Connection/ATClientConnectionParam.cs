/*
 * Parameter objects that describe how a client connects to a service contract. The abstract base
 * holds the contract type, a reconnect flag, an optional Unity container and a send timeout. One
 * subclass adds a connection dialog handler; the other carries an explicit host, port, credentials
 * and version range. In the custom-login class, CreateLoginData and CreateServerUri build their
 * results once and cache them. ClientLoginData and SetServerUri let a caller inject a prebuilt
 * value, which then takes precedence.
 */
using System;
using CALBEREL.Atlas.CredentialStore;
using CALBEREL.Atlas.Log;
using Unity;

namespace CALBEREL.Atlas.Connection
{
    #region abstract connection param classes

    public abstract class ATClientConnectoParam
    {
        #region members

        public Type ContractType { get; protected set; }

        public bool AutomaticReconnect { get; set; }

        public IUnityContainer Unity { get; set; }

        public TimeSpan? SendTimeout { get; set; }

        /// <summary>
        /// AutomaticReconnect starts true and Unity starts null; SendTimeout is left null.
        /// </summary>
        protected ATClientConnectoParam(Type a_contractType)
        {
            ContractType = a_contractType;
            AutomaticReconnect = true;
            Unity = null;
        }

        #endregion
    }

    public class ATClientConnectorWithUcSsoLoginParam : ATClientConnectoParam
    {
        public IATConnectionDialogHandler ConnectionDialogHandler { get; set; }

        public ATClientConnectorWithUcSsoLoginParam(Type a_contractType)
            : base(a_contractType) 
        {
        }
    }

    #endregion

    #region param classes for "with custom login"

    public class ATClientConnectorWithCustomLoginParam : ATClientConnectoParam
    {
        #region properties

        public string ServerHost { get; set; }

        public int ServerPort { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public bool CommandLineOverwrite { get; set; }

        public bool IgnoreTrafficShaping { get; set; }
        
        public ATClientVersionInfo MinVersion { get; set; }

        public ATClientVersionInfo MaxVersion { get; set; }

        private ATClientLoginData m_loginData;
        /// <summary>
        /// Write-only. A value set here is returned unchanged by CreateLoginData, which then
        /// ignores User and Password.
        /// </summary>
        public ATClientLoginData ClientLoginData
        {
            set { m_loginData = value; }
        }

        #endregion

        #region ctor

        /// <summary>
        /// The first call converts Password into a secure string and blanks the plain Password
        /// property. Later calls return the cached object, so changing User or Password afterwards
        /// has no effect.
        /// </summary>
        public ATClientLoginData CreateLoginData()
        {
            if (m_loginData != null)
            {
                return m_loginData;
            }

            var loginData = new ATClientLoginData(ATClientLoginMode.Atlas, User)
            {
                Password = CredentialStoreHelper.CreateSecureStringFromString(Password)
            };
            Password = string.Empty;

            m_loginData = loginData;
            return m_loginData;
        }

        public ATClientConnectorWithCustomLoginParam(Type a_contractType)
            : base(a_contractType)
        {
            ServerHost = "localhost";
            ServerPort = 2030;
            User = "admin";
            Password = "admin";
            
            IgnoreTrafficShaping = false;
            MinVersion = ATClientVersionInfo.Version_7;
            MaxVersion = ATClientVersionInfo.Version_124;
            CommandLineOverwrite = true;
        }

        #endregion

        #region methods

        private Uri m_serverUri;

        public void SetServerUri(Uri a_uri)
        {
            m_serverUri = a_uri;
        }

        

        /// <summary>
        /// Built once from ServerHost and ServerPort and then cached; later changes to those
        /// properties are ignored. Calling SetServerUri(null) clears the cache and forces a rebuild
        /// on the next call.
        /// </summary>
        public Uri CreateServerUri()
        {
            if (m_serverUri == null)
            {
                var serverHost = ServerHost;
                if (System.Net.IPAddress.TryParse(serverHost, out var ipAddress) && ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                {
                    if (!serverHost.StartsWith("["))
                    {
                        serverHost = "[" + serverHost;
                    }
                    if (!serverHost.EndsWith("]"))
                    {
                        serverHost += "]";
                    }
                }

                m_serverUri = new Uri($"net.tcp://{serverHost}:{ServerPort}");
            }

            return m_serverUri;
        }
        #endregion
    }

    #endregion
}
