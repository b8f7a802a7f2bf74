/*
 * Keeps one process-wide instance that owns an IGraphAccess controller and the GraphServiceClient
 * it hands out. getInstance creates that instance lazily under a static lock, and the first
 * caller's API version and logger fix it for good; later logger arguments are ignored.
 * CreateServiceClient builds a GraphAccessController2 under the instance lock and stores it with
 * its client, then returns true without doing anything once both are set. CloseSafe, reached
 * through Dispose, clears both and disposes the controller, so a later CreateServiceClient builds
 * afresh.
 */
using System;
using Microsoft.Graph;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Access;
using System.Web;

namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    /// <summary>
    /// This class helps to initialize Client for user authication and handling the interaction with Microsoft Graph API
    /// 
    /// Workflow:
    /// 1. Initialize/get instance - class is create as singleton 
    /// 2. Call *CreateServiceClient* method to connect to azure AD.
    /// 3. Use the property *GraphClient* to get the Microsoft Graph client after successful init
    /// </summary>
    public class GraphClientHelperManager2 : IDisposable
    {
        public static GraphClientHelperManager2 Instance
        {
            get { return getInstance(GraphApiVersion.V1_0, Log.GraphAPI); }
        }

        /// <summary>
        /// The unlocked read returns an existing instance cheaply, and the second null check inside
        /// the lock stops two racing threads from each constructing one.
        /// </summary>
        protected static GraphClientHelperManager2 getInstance(GraphApiVersion a_apiVersion, Atlas.Log.IATLog a_logger)
        {
            GraphClientHelperManager2 tempInstance = s_instance;
            if (tempInstance != null)
                return tempInstance;

            lock (s_lock)
            {
                if (s_instance == null)
                    s_instance = new GraphClientHelperManager2(a_apiVersion, a_logger);
                return s_instance;
            }
        }

        protected static GraphClientHelperManager2 s_instance;
        protected readonly IATLog _logger;

        /// <summary>
        /// Errors while creating the instance are logged and turned into a null result, so callers
        /// must check for null.
        /// </summary>
        public static GraphClientHelperManager2 GetInstance(IATLog a_logger)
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

        protected GraphClientHelperManager2(GraphApiVersion a_apiVersion, IATLog logger)
        {
            this.m_ApiVersion = a_apiVersion;
            this.m_disposed = false;
            this._logger = logger;
            // A null logger falls back to the library's GraphAPI log, so a null argument still
            // leaves a logger in place.
            if (this._logger == null)
            {
                this._logger = CALBEREL.XPGraphAPILibrary.Log.GraphAPI;
            }
        }

        /// <summary>
        /// With no controller there is nothing to dispose, so only the client reference is cleared,
        /// without taking the lock.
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
        /// Returns true at once if both a controller and a client already exist, ignoring the new
        /// arguments. The lock keeps two concurrent callers from building two controllers.
        /// </summary>
        public bool CreateServiceClient(ATGuid a_clientID, string a_tenantId, string[] a_scopes, string a_userToken)
        {
            lock (this.m_lock)
            {
                try
                {
                    bool flag;
                    if (this.IsInitialized())
                    {
                        return true;
                    }
                    else
                    {
                        GraphAccessController2 serviceController = new GraphAccessController2(a_clientID, a_tenantId, a_scopes, a_userToken, this.Logger);
                        // The controller is stored before GetServiceClient runs. If that call
                        // throws, the catch clears only the client, IsInitialized then reports
                        // false, and the next call builds a new controller.
                        this.m_graphAccessController = serviceController;
                        this.m_graphClient = this.m_graphAccessController.GetServiceClient();
                        flag = this.IsInitialized();
                    }

                    return flag;
                }
                catch (Exception ex)
                {
                    this.Logger.WARNING(ex);
                    this.m_graphClient = null;
                }
                return false;
            }
        }

        public GraphServiceClient GraphClient
        {
            get { return this.m_graphClient; }
        }

        /// <summary>
        /// Method returns the current username of the used account.
        /// </summary>
        public string GetUsername()
        {
            // With no controller or no auth result, the chain throws inside the try; the exception
            // is logged as a warning and null is returned.
            try
            {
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

        /// <summary>
        /// The fields are cleared before the detached controller goes to ATCSServices.SafeDispose,
        /// so the manager reads as uninitialized from that point on.
        /// </summary>
        protected bool CloseGraphAccess()
        {
            try
            {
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
        /// Both the controller and the client must be set; if either is missing, the manager counts
        /// as not initialized.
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
