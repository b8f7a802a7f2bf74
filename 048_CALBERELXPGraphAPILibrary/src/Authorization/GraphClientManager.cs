/*
 * Keeps a shared GraphServiceClient that authenticates app-only through a GraphAdminTokenManager.
 * Initialize builds the token manager from the given credentials with the calendar-sync permission
 * scope. It then builds a client whose authentication provider asks that manager for a valid token
 * for the current Domain on every request, so a Domain set later through TryChangeDomain takes
 * effect on the next call. Instance is created when the type initializes, while GetInstance
 * returns s_instance, which it creates on first use; each needs its own Initialize.
 */
using CALBEREL.XPGraphAPILibrary;
using CALBEREL.XPGraphAPILibrary.Access;
using Microsoft.Graph;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    /// <summary>
    /// This class keeps up a singleton of a <see cref="Microsoft.Graph.GraphServiceClient"/>
    /// </summary>
    public class GraphClientManager
    {
        public static readonly GraphClientManager Instance = new GraphClientManager(GraphApiVersion.V1_0);

        /// <summary>
        /// The delegate acts as a getter when passed null and as a setter otherwise, and in both
        /// cases returns the stored instance. The check repeats inside the lock so that only one
        /// thread constructs and stores a new manager.
        /// </summary>
        protected static GraphClientManager getInstance(GraphApiVersion a_apiVersion, Func<GraphClientManager, GraphClientManager> fnGetSetInstance)
        {
            GraphClientManager results = fnGetSetInstance(null);
            if (results != null)
                return results;

            lock(s_lock)
            {
                results = fnGetSetInstance(null);
                if (results != null)
                    return results;

                return fnGetSetInstance(new GraphClientManager(a_apiVersion));
            }
        }

        protected static GraphClientManager s_instance;

        public static GraphClientManager GetInstance()
        {
            try
            {
                // Passing null reads s_instance; passing a manager stores it in s_instance and
                // returns it.
                return getInstance(GraphApiVersion.V1_0,
                    (GraphClientManager currentInstance) =>
                    {
                        if (currentInstance == null)
                            return s_instance;

                        s_instance = currentInstance;
                        return s_instance;
                    });
            }
            catch (Exception ex) // Logging
            {
                Log.GraphAPI.ERROR(ex);
            }
            return null;
        }

       /// <summary>
       /// Null when the instance could not be created or Initialize has not succeeded, because
       /// GraphClient stays null until then.
       /// </summary>
       public static GraphServiceClient ServiceClient
        {
            get { return GetInstance()?.GraphClient; }
        }

        protected static readonly object s_lock = new object();
        protected readonly object m_lock = new object();

        protected readonly GraphApiVersion m_ApiVersion;
        protected bool m_disposed;
        protected GraphServiceClient m_graphClient;
        protected GraphAdminTokenManager m_tokenManager;

        protected GraphClientManager(GraphApiVersion a_apiVersion)
        {
            this.m_ApiVersion = a_apiVersion;
            this.m_disposed = false;
        }

        /// <summary>
        /// Once a client exists, returns true without using the arguments. If the token manager
        /// cannot be built, returns false with no client. If client creation fails, the token
        /// manager stays set while GraphClient stays null, and a retry builds both again.
        /// </summary>
        public bool Initialize(ICalendarSynchronizationServiceCallback a_callback, GraphCredentials a_credentials)
        {
            lock (this.m_lock)
            {
                try
                {
                    if (this.isInitialized())
                        return true;
                    else
                    {
                        this.TokenManager = initializeTokenManager(a_credentials);
                        if (this.TokenManager == null)
                            return false;
                        this.m_graphClient = this.initializeGraphClient(this.m_ApiVersion, a_callback);

                        return isInitialized();
                    }
                  
                }
                catch (Exception ex) // Logging
                {
                    Log.GraphAPI.ERROR(ex);
                    this.m_graphClient = null;
                }
                return false;
            }
        }

        public GraphAdminTokenManager TokenManager
        {
            get { return this.m_tokenManager; }
            protected set { this.m_tokenManager = value; }
        }

        public string Domain { get; protected set; }

        public GraphServiceClient GraphClient
        {
            get { return this.m_graphClient; }
        }

        /// <summary>
        /// Method tries to change the microsoft domain of the current graph-client
        /// </summary>
        /// <param name="a_domain">Microsoft aad domain of the current tenant</param>
        /// <param name="a_replacedDomain">True if a different domain was replaced</param>
        public bool TryChangeDomain(string a_domain, out bool a_replacedDomain)
        {
            // Outcomes: a null or empty argument returns false and leaves Domain as it was. With
            // no Domain yet, it is set and the method returns true with a_replacedDomain false.
            // With Domain "a" and argument "b", Domain becomes "b" and the method returns true and
            // reports a replacement. Equal domains return true and change nothing.
            a_replacedDomain = false;
            if (string.IsNullOrEmpty(a_domain))
            {
                Log.GraphAPI.INFO(() => { return "domain argument null or empty."; });
                return false;
            }

            if (string.IsNullOrEmpty(this.Domain))
            {
                this.Domain = a_domain;
                return true;
            }

            if (this.Domain != a_domain)
            {
                this.Domain = a_domain;
                a_replacedDomain = true;
                return true;
            }
            else if (this.Domain == a_domain)
                return true;

            return false;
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
        /// Only the client is checked, so a manager whose token manager exists but whose client
        /// creation failed counts as uninitialized.
        /// </summary>
        protected bool isInitialized()
        {    
            return this.m_graphClient != null;
        }

        /// <summary>
        /// Delegates to the token manager's check for the current Domain, and both its reported
        /// exception and any thrown one are logged and mapped to false. Before Initialize,
        /// TokenManager is null, and the resulting exception lands in the catch and also yields
        /// false.
        /// </summary>
        protected bool testConnection()
        {
            try
            {
                if (!this.TokenManager.TestConnection(this.Domain, out Exception exL))
                {
                    Log.GraphAPI.ERROR(exL);
                    return false;
                }

                return true;
            }
            catch (Exception ex) // Logging
            {
                Log.GraphAPI.ERROR(ex);
            }
            return false;
        }

        protected GraphServiceClient initializeGraphClient(GraphApiVersion a_version, ICalendarSynchronizationServiceCallback a_callback)
        {
            try
            {
                // The proxy is read once here and built into the client, so later proxy changes on
                // the callback do not reach it.
                var proxy = a_callback.GetWebProxy();
                return GraphServiceClientFactory.CreateGraphClient(
                    a_version,
                    new DelegateAuthenticationProvider(async (requestMessage) => {
                        // The token is fetched on a thread-pool task around the synchronous
                        // GetValidToken call. The lambda reads TokenManager and Domain at request
                        // time, not when the client is created.
                        await Task.Run(() =>
                        {
                            var result = this.TokenManager.GetValidToken(this.Domain);
                            // The scheme is written as lowercase "bearer", and the token string
                            // from GetValidToken goes into the header unchanged.
                            requestMessage.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("bearer", result);
                        });
                    }),
                    proxy);
            }
            catch (Exception ex) // Logging
            {
                Log.GraphAPI.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Always uses the calendar-sync module's permission scope, whatever the credentials are
        /// for. Initialize runs inside the try, so its failure is logged and yields null, which
        /// makes the caller's Initialize return false.
        /// </summary>
        protected static GraphAdminTokenManager initializeTokenManager(GraphCredentials a_credentials)
        {
            try
            {
                GraphCredentials clientCredintals = a_credentials;
                GraphPermissionsScope scope = GraphClientModulePermissions.ParseToGraphAppPermissionsScope(GraphClientModuleType.Office365CalendarSync);
                var retVal = new GraphAdminTokenManager(clientCredintals, scope, true, null);
                retVal.Initialize();
                return retVal;
            }
            catch (Exception ex) // Logging
            {
                Log.GraphAPI.ERROR(ex);
            }

            return null;
        }
    }
}
