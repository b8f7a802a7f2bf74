/*
 * Hands out client-credential Graph access tokens for admin queries. It caches the current token
 * and fetches a new one through GraphAdminAuthenticationHelper.GetAdminTokenSilent once the token
 * is missing, empty or within RefreshMargin of ValidUntil. Initialize must be called first,
 * because every token method checks Initialized. Deinitialize drops the cached credentials and
 * token, and after re-initialization they are restored lazily. All credential and token state is
 * guarded by m_tokenLock; the private helpers re-enter that same Monitor lock on the calling
 * thread, and the proxy has its own lock that is read while the token lock is held.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

using CALBEREL.XPGraphAPILibrary.Access;
using CALBEREL.XPGraphAPILibrary.Authorization;

using System;
using System.Net;

namespace CALBEREL.XPGraphAPILibrary
{
    /// <summary>
    /// Wrapper of the <see cref="GraphAdminAuthenticationHelper"/> and the <see cref="GraphAdminAccessToken"/>. 
    /// Manages client credentials (App-Role) access-tokens for admin graph queries. 
    /// Handles token refreshing operations. 
    /// Always gives access to a valid and ready to use access-token. 
    /// </summary>
    public class GraphAdminTokenManager
    {
        /// <summary>
        /// Created fresh for each instance; it only serves to tell managers apart in log and
        /// exception messages.
        /// </summary>
        public ATGuid Guid { get; private set; }

        /// <summary>
        /// Guards m_currAppInfo, m_currentToken and writes to m_refreshMargin; public methods take
        /// it, and the private helpers take it again re-entrantly on the same thread.
        /// </summary>
        readonly object m_tokenLock = new object();
        /// <summary>
        /// Kept separate from m_tokenLock so the proxy can be swapped without waiting for a token
        /// refresh; GetTokenSilent takes this lock inside m_tokenLock, and no code here takes them
        /// in the opposite order.
        /// </summary>
        readonly object m_webProxyLock = new object();


        GraphPermissionsScope m_graphAppPermissionsScope;

        /// <summary>
        /// The credentials as passed to the constructor; AcquireAppCredentials copies this back
        /// into m_currAppInfo whenever the active credentials were cleared.
        /// </summary>
        GraphCredentials m_graphAppCredentials;
        /// <summary>
        /// Credentials currently used for token requests; null after Deinitialize until
        /// GetValidToken restores them.
        /// </summary>
        GraphCredentials m_currAppInfo;
        /// <summary>
        /// Last token obtained; null means the next GetValidToken call must fetch one.
        /// </summary>
        GraphAdminAccessToken m_currentToken;

        TimeSpan m_refreshMargin = TimeSpan.FromMinutes(15.0);


        System.Net.WebProxy webProxy;
        public WebProxy WebProxy
        {
            get
            {
                lock (m_webProxyLock)
                {
                    return webProxy;
                }
            }
            set
            {
                lock (m_webProxyLock)
                {
                    webProxy = value;
                }
            }
        }

        /// <summary>
        /// How long before the expriry of the token will it be refreshed
        /// default is 15 minutes
        /// </summary>
        public TimeSpan RefreshMargin
        {
            get
            {
                return m_refreshMargin;
            }
            set
            {
                lock (m_tokenLock)
                {
                    m_refreshMargin = value;
                }
            }
        }




        public bool Initialized
        {
            get;
            private set;
        }

        public bool DoReactOnAppPoolEvents
        {
            get;
            private set;
        }






        public GraphAdminTokenManager(GraphCredentials a_graphAppCredentials,
                                                        GraphPermissionsScope a_requiredPermissions,
                                                        bool a_DoReactOnAppPoolEvents = true,
                                                        System.Net.WebProxy a_proxy = null)
        {
            Guid = ATGuid.NewGuid();

            m_graphAppCredentials = a_graphAppCredentials;
            // Both fields start on the same reference, so the first GetValidToken does not need to
            // call AcquireAppCredentials.
            m_currAppInfo = a_graphAppCredentials;
            m_graphAppPermissionsScope = a_requiredPermissions;
            DoReactOnAppPoolEvents = a_DoReactOnAppPoolEvents;
            WebProxy = a_proxy;
        }




        public void Initialize()
        {
            // Only flips the flag; a second call just logs a warning and leaves any cached token
            // untouched.
            if (Initialized == false)
            {
                Initialized = true;

                Log.GraphAPI.INFO(ResX.Ids_Log_GraphAdminTokenManager_initializedObj(Guid));
            }
            else
            {
                Log.GraphAPI.WARNING(ResX.Ids_Log_GraphAdminTokenManager_already_initializedObj(Guid));
            }
        }




        public void Deinitialize()
        {
            if (Initialized)
            {
                // Both fields are cleared together under the token lock, so a concurrent
                // GetValidToken never sees one without the other; after a later Initialize,
                // GetValidToken finds m_currAppInfo null and reloads it.
                lock (m_tokenLock)
                {
                    // dispose temporarily the app info
                    m_currAppInfo = null;
                    m_currentToken = null;
                }
                Initialized = false;
                Log.GraphAPI.INFO(ResX.Ids_Log_GraphAdminTokenManager_deinitializedObj(Guid));
            }
            else
            {
                Log.GraphAPI.INFO(ResX.Ids_Log_GraphAdminTokenManager_already_deinitializedObj(Guid));
            }
        }

        

         


        /// <summary>
        /// Forces the query for new app credentials
        /// </summary>
        /// <returns>true, if App credentials were obtained</returns>
        public bool ForceChangeApp(string a_domain)
        {
            lock (m_tokenLock)
            {
                if (!Initialized)
                {
                    var ex = new AppPoolNotInitializedException(ResX.Ids_Ex_GraphAdminTokenManager_not_initialized(Guid));
                    Log.GraphAPI.ERROR(ex);
                    throw ex;
                }
                Log.GraphAPI.TRACE(() => $"GraphAdminTokenManager.ForceChangeApp {ResX.Ids_Log_GraphAdminTokenManager_ForceChangeAppCredentialObj(Guid, a_domain)}");
                // Discards the cached token, so the next GetValidToken fetches a new one.
                return AcquireAppCredentials(a_domain);
            }
        }






        /// <summary>
        /// Report that the current app credentials are throttled so that they are retried later
        /// </summary>
        public bool ReleaseAppAsThrottled(string a_domain, TimeSpan a_throttlingTimeout)
        {
            lock (m_tokenLock)
            {
                if (!Initialized)
                {
                    var ex = new AppPoolNotInitializedException(ResX.Ids_Ex_GraphAdminTokenManager_not_initialized(Guid));
                    Log.GraphAPI.ERROR(ex);
                    throw ex;
                }

                // The timeout only goes into this log entry; AcquireAppCredentials then reinstates
                // the same configured credentials and drops the token.
                Log.GraphAPI.WARNING(ResX.Ids_Log_GraphAdminTokenManager_ReleaseThrottledAppCredentialObj(Guid, m_currAppInfo.DisplayName, m_currAppInfo.AppId, a_throttlingTimeout));
                
                return AcquireAppCredentials(a_domain);
            }
        }






        bool AcquireAppCredentials(string a_domain)
        {
            lock (m_tokenLock)
            {
                // take the given app info again, without its token
                m_currAppInfo = m_graphAppCredentials;
                // Dropping the token forces the next GetValidToken to request a new one for the
                // restored credentials.
                m_currentToken = null;

                // True only when the constructor was given null credentials.
                if (m_currAppInfo is null)
                {
                    Log.GraphAPI.TRACE(() => $"GraphAdminTokenManager.AcquireAppCredentials {ResX.Ids_Log_GraphAdminTokenManager_acquiring_AppCredentials_failedObj(Guid, a_domain)}");

                    return false;
                }
                else
                {
                    Log.GraphAPI.TRACE(() => $"GraphAdminTokenManager.AcquireAppCredentials  {ResX.Ids_Log_GraphAdminTokenManager_acquiring_AppCredentials_success(Guid, a_domain)}");
                }

                return true;
            }
        }





        /// <summary>
        /// Checks if a valid admin access token can be obtained
        /// See https://learn.microsoft.com/en-us/graph/permissions-reference#admin-consent-required
        /// </summary>
        /// <returns>true, if successful</returns>
        public bool TestConnection(string a_domain, out Exception errorMsg)
        {
            errorMsg = null;
            if (!Initialized)
            {
                // Unlike the other entry points, this reports missing initialization through
                // errorMsg without logging or throwing.
                errorMsg = new AppPoolNotInitializedException(ResX.Ids_Ex_GraphAdminTokenManager_not_initialized(Guid));
                return false;
            }

            try
            {
                var token = GetValidToken(a_domain);
                // GetValidToken catches failures inside its try block and returns null, so most
                // failures land in the else branch as a NullReferenceException named after token
                // rather than in the catch.
                if (!string.IsNullOrWhiteSpace(token))
                    return true;
                else
                    errorMsg = new NullReferenceException(nameof(token));
            }
            catch (Exception e)
            {
                errorMsg = e;
            }

            return false;
        }






        /// <summary>
        /// Returns a valid graph access token for application API requests, 
        /// otherwise the current app credential will be refreshed or force changed
        /// </summary>
        /// <returns>Microsoft Graph token or null in case of an error</returns>
        public string GetValidToken(string a_domain)
        {
            lock (m_tokenLock)
            {
                if (!Initialized)
                {
                    var ex = new AppPoolNotInitializedException(ResX.Ids_Ex_GraphAdminTokenManager_not_initialized(Guid));
                    Log.GraphAPI.ERROR(ex);
                    // Returns null instead of throwing, unlike ForceChangeApp and
                    // ForceRefreshOfToken.
                    return null;
                }

                try
                {
                    // Restores credentials after Deinitialize; the MissingAppCredentialsException
                    // thrown here is caught below, so the caller gets null.
                    if (m_currAppInfo is null && !AcquireAppCredentials(a_domain))
                    {
                        var ex = new MissingAppCredentialsException(ResX.Ids_Ex_GraphAdminTokenManager_MissingAppCredentials(Guid, a_domain));
                        Log.GraphAPI.ERROR(ex);
                        throw ex;
                    }
                    else
                    {
                        // Example: a token with ValidUntil 12:00 UTC and the default 15-minute
                        // margin is refreshed from 11:45 on, while at 11:44 the cached token is
                        // returned.
                        if (m_currentToken is null ||
                            string.IsNullOrEmpty(m_currentToken.AccessToken) ||
                            DateTime.UtcNow >= (m_currentToken.ValidUntil - RefreshMargin))
                        {
                            return RefreshTokenSilent(a_domain);
                        }
                        else
                            return m_currentToken.AccessToken;
                    }
                }
                catch (Exception e)
                {
                    Log.GraphAPI.ERROR(ResX.Ids_Ex_GraphAdminTokenManager_GeneralError(Guid, e));
                }

                return null;
            }
        }






        /// <summary>
        /// Refreshes the access token (might take a long time 1-2s or longer).
        /// </summary>
        public string ForceRefreshOfToken(string a_domain)
        {
            lock (m_tokenLock)
            {
                if (!Initialized)
                {
                    var ex = (new AppPoolNotInitializedException(ResX.Ids_Ex_GraphAdminTokenManager_not_initialized(Guid)));
                    Log.GraphAPI.ERROR(ex);
                    throw ex;
                }

                try
                {
                    // GetTokenSilent already logs its failures and returns null for them, so a
                    // failed refresh reaches the caller as null.
                    return RefreshTokenSilent(a_domain);
                }
                catch (Exception e)
                {
                    Log.GraphAPI.ERROR(ResX.Ids_Ex_GraphAdminTokenManager_GeneralError(Guid, e));
                    throw;
                }
            }
        }





        private string RefreshTokenSilent(string a_domain)
        {
            return GetTokenSilent(a_domain);
        }






        string GetTokenSilent(string a_domain)
        {
            lock (m_tokenLock)
            {
                try
                {
                    Log.GraphAPI.TRACE(() => $"GraphAdminTokenManager.GetTokenSilent  {ResX.Ids_Log_GraphAdminTokenManager_acquiring_AdminToken_silentObj(Guid, a_domain, m_currAppInfo.DisplayName)}");
                    // If the helper throws, m_currentToken keeps its old value and the next
                    // GetValidToken retries; if it returns null, reading AccessToken throws into
                    // the catch, giving null, and the cleared token forces a new request next
                    // time.
                    m_currentToken = GraphAdminAuthenticationHelper.GetAdminTokenSilent(m_currAppInfo, this.WebProxy);
                    return m_currentToken.AccessToken;
                }
                catch (Exception e)
                {
                    Log.GraphAPI.ERROR(ResX.Ids_Ex_GraphAdminTokenManager_GeneralError(Guid, e));
                    return null;
                }
            }
        }




    }
}
