using System;
using Microsoft.Graph;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Access;
using System.Web;
using CALBEREL.XPGraphAPILibrary.Authorization;

namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    /// <summary>
    /// This class helps to initialize Client for user authication and handling the interaction with Microsoft Graph API
    /// 
    /// Workflow:
    /// 1. Initialize/get instance - class is create as singleton 
    /// 2. Call *Initialize* method to connect to azure AD.
    /// 3. Use the property *GraphClient* to get the Microsoft Graph client after successful init
    /// </summary>
    public class GraphClientHelperManager: IDisposable
    {
        /// <summary>
        /// One instance per process, created on first use with Graph v1.0 and the GraphAPI log.
        /// </summary>
        public static GraphClientHelperManager Instance
        {
            get { return getInstance(GraphApiVersion.V1_0, Log.GraphAPI); }
        }

        /// <summary>
        /// Double-checked creation: the unlocked read serves the common case, and the lock makes
        /// racing threads build only one instance. The first caller's version and logger win. Later
        /// arguments are ignored.
        /// </summary>
        protected static GraphClientHelperManager getInstance(GraphApiVersion a_apiVersion, Atlas.Log.IATLog a_logger)
        {
            GraphClientHelperManager tempInstance = s_instance;
            if (tempInstance != null)
                return tempInstance;

            lock (s_lock)
            {
                if (s_instance == null)
                    s_instance = new GraphClientHelperManager(a_apiVersion, a_logger);
                return s_instance;
            }
        }

        protected static GraphClientHelperManager s_instance;
        protected readonly IATLog _logger;

        /// <summary>
        /// Returns null instead of throwing. The failure is written to the GraphAPI log, not to
        /// a_logger.
        /// </summary>
        public static GraphClientHelperManager GetInstance(IATLog a_logger)
        {
            try
            {
                return getInstance(GraphApiVersion.V1_0, a_logger);
            }
            catch (Exception ex)
            {
                Log.GraphAPI.ERROR(ex);
            }
            return null;
        }


        protected static readonly object s_lock = new object();
        protected readonly object m_lock = new object();
        protected readonly GraphApiVersion m_ApiVersion;
        protected bool m_disposed;
        protected GraphServiceClient m_graphClient;
        protected IGraphAccess m_graphAccessController;

        /// <summary>
        /// A null logger falls back to the GraphAPI log, so Logger always returns a logger.
        /// </summary>
        protected GraphClientHelperManager(GraphApiVersion a_apiVersion, IATLog logger)
        {
            this.m_ApiVersion = a_apiVersion;
            this.m_disposed = false;
            this._logger = logger;
            if (this._logger == null)
            {
                this._logger = CALBEREL.XPGraphAPILibrary.Log.GraphAPI;
            }
        }

        /// <summary>
        /// Without a controller, only the client reference is dropped. Otherwise teardown runs
        /// under m_lock, so it cannot overlap Initialize or TestConnection.
        /// </summary>
        protected void CloseSafe()
        {
            if (this.m_graphAccessController == null)
            {
                this.m_graphClient = null;
                return;
            }

            try
            {
                lock (this.m_lock)
                {
                    CloseGraphAccess();
                }
            }
            catch (Exception ex)
            {
                this.Logger.ERROR(ex);
            }
        }

        public void Dispose()
        {
            this.CloseSafe();
        }

        /// <summary>
        /// Initialize Microsoft Graph access with the given Azure AD application and tenant.
        /// </summary>
        /// <param name="a_clientID">Client ID of the system's Azure AD Application </param>
        /// <param name="a_tenantId">Tenant ID of the users Azure AD identity </param>
        /// <param name="a_scopes">List of permissions the user wants to have for his resource access </param>
        /// <param name="a_userToken">*EMPTY* For device code end user flow do not use this parameter </param>
        /// <param name="a_rememberAccount">Indicates if the account is to be remembered</param>
        /// <returns>Initialization success</returns>
        public bool Initialize(ATGuid a_clientID, string a_tenantId, string[] a_scopes, string a_userToken, bool a_rememberAccount)
        {
            lock (this.m_lock)
            {
                try
                {
                    bool flag;
                    // Once initialized, later calls return true at once and ignore their
                    // arguments. Dispose first to connect with other settings.
                    if (this.IsInitialized())
                    {
                        return true;
                    }
                    else
                    {

                        GraphAccessController serviceController = new GraphAccessController(a_clientID, a_tenantId, a_scopes, a_userToken, a_rememberAccount);
                        // Waits synchronously for the connection. On false, neither field is set
                        // and the method returns false.
                        if (serviceController.ConnectAsync().Result)
                        {
                            // The controller is stored before the client is taken from it, and
                            // IsInitialized needs both.
                            this.m_graphAccessController = serviceController;
                            this.m_graphClient = this.m_graphAccessController.GetServiceClient();
                        }

                        flag = this.IsInitialized();
                    }

                    return flag;
                }
                catch (Exception ex)
                {
                    this.Logger.WARNING(ex);
                    // Clearing the client makes IsInitialized report false even if the controller
                    // was already stored.
                    this.m_graphClient = null;
                }
                return false;
            }
        }

        /// <summary>
        /// Null until Initialize succeeds, and again after Dispose.
        /// </summary>
        public GraphServiceClient GraphClient
        {
            get { return this.m_graphClient; }
        }

        /// <summary>
        /// Method returns the current username of the used account.
        /// </summary>
        public string GetUsername()
        {
            try
            {
                // A missing controller, result or account throws here. That is logged, and null is
                // returned.
                return this.m_graphAccessController.GetAuthResult().Account.Username;
            }
            catch (Exception ex)
            {
                this.Logger.WARNING(ex);
            }

            return null;
        }

        public bool TestConnection()
        {
            lock (this.m_lock)
            {
                if (this.testConnection())
                    return true;
            }
            return false;
        }

        protected bool CloseGraphAccess()
        {
            try
            {
                // Both fields are cleared before disposal, so the manager reads as uninitialized
                // even if disposal fails.
                this.m_graphClient = null;
                IGraphAccess accessController = this.m_graphAccessController;
                this.m_graphAccessController = null;
                if (accessController != null)
                {
                    ATCSServices.SafeDispose(accessController);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.Logger.WARNING(ex);
            }
            return false;
        }

        /// <summary>
        /// Initialized only while both the controller and the client exist.
        /// </summary>
        protected bool IsInitialized()
        {
            if (this.m_graphAccessController == null)
            {
                return false;
            }
            return (this.m_graphClient != null);
        }

        protected bool testConnection()
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                this.Logger.WARNING(ex);
            }
            return false;
        }

        protected IATLog Logger
        {
            get
            {
                return this._logger;
            }
        }
    }
}
