/*
 * Public entry points for TURN and Xirsys queries. Host and URL queries are passed unchanged to
 * the ATTurnClient provider path. The Xirsys queries use the HTTP path, pairing a request builder
 * with a response converter from ATXirsysTurnProvider or ATXirsysStatsProvider. HttpClientProvider
 * reuses HttpClient instances across calls: it keeps one lazily created default client and one
 * client per live proxy wrapper. A proxy wrapper's client is removed and disposed when that
 * wrapper raises Disposed. All cache changes happen under one shared lock.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Net;
using CALBEREL.Atlas.StunTurn.TurnProvider;

namespace CALBEREL.Atlas.StunTurn
{
    public static class ATTurnServices
    {
        #region Private Classes

        /// <summary>
        /// Owns every HttpClient it creates; callers borrow them and must not dispose them.
        /// </summary>
        static class HttpClientProvider
        {
            static readonly object s_lock = new object();
            static HttpClient s_instance;

            /// <summary>
            /// Double-checked creation. The unlocked read returns quickly once the client exists,
            /// and the second check inside the lock ensures that concurrent first callers create
            /// only one client.
            /// </summary>
            public static HttpClient Instance
            {
                get
                {
                    var instance = s_instance;
                    if (instance != null)
                        return instance;

                    lock (s_lock)
                    {
                        if (s_instance != null)
                            return s_instance;

                        s_instance = Create();

                        return s_instance;
                    }
                }
            }

            /// <summary>
            /// A null or already disposed wrapper falls back to the shared default client. On a
            /// cache miss a client is built with the wrapper's proxy, cached, and tied to the
            /// wrapper's Disposed event.
            /// </summary>
            public static HttpClient GetOrAdd(ATWebProxyWrapper a_webProxy = null)
            {
                if (a_webProxy == null)
                    return Instance;
                if (a_webProxy.IsDisposed)
                    return Instance;

                lock (s_lock)
                {
                    if (s_cache.TryGetValue(a_webProxy, out var httpClient))
                        return httpClient;

                    // not in cache
                    httpClient = Create(a_webProxy.Proxy);

                    s_cache.Add(a_webProxy, httpClient);
                    a_webProxy.Disposed += WebProxyDisposed;

                    // The wrapper may have been disposed after the first check and before the
                    // subscription, in which case the handler would never remove this entry. The
                    // entry is therefore undone, the new client is disposed, and the default
                    // client is returned.
                    if (a_webProxy.IsDisposed)
                    {
                        s_cache.Remove(a_webProxy);
                        a_webProxy.Disposed -= WebProxyDisposed;

                        httpClient.SafeDispose();
                        return Instance;
                    }
                    else
                        return httpClient;
                }
            }

            /// <summary>
            /// Removes and disposes the wrapper's client and unsubscribes. A client handed out
            /// earlier for this wrapper is disposed here too, so it must not be used after the
            /// wrapper is disposed.
            /// </summary>
            static void WebProxyDisposed(object sender, EventArgs e)
            {
                var webProxy = sender as ATWebProxyWrapper;
                if (webProxy == null)
                    return;

                lock (s_lock)
                {
                    if (s_cache.TryGetValue(webProxy, out var httpClient))
                    {
                        s_cache.Remove(webProxy);
                        httpClient.SafeDispose();
                    }

                    webProxy.Disposed -= WebProxyDisposed;
                }
            }

            /// <summary>
            /// Keyed by wrapper. Read and written only under s_lock, both by GetOrAdd and by the
            /// Disposed handler.
            /// </summary>
            static System.Collections.Generic.Dictionary<ATWebProxyWrapper, HttpClient> s_cache = new System.Collections.Generic.Dictionary<ATWebProxyWrapper, HttpClient>();

            /// <summary>
            /// Sends default credentials and keeps proxy use on. A given proxy replaces the default
            /// one. Connections are limited to TLS 1.2. The client owns the handler and disposes it
            /// along with itself.
            /// </summary>
            static HttpClient Create(IWebProxy a_webProxy = null)
            {
                var handler = new HttpClientHandler()
                {
                    UseDefaultCredentials = true,
                    UseProxy = true,
                };

                if (a_webProxy != null)
                    handler.Proxy = a_webProxy;

                //Security Patch
                handler.SslProtocols = System.Security.Authentication.SslProtocols.Tls12;

                var client = new HttpClient(handler);

                return client;
            }
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Forwards to the provider path, which returns an error result for an empty URL.
        /// </summary>
        public static Task<ATStunTurnMessage> QueryTurnServerAsync(string a_url,
                                                                   string a_username,
                                                                   string a_password,
                                                                   IATLog a_logger = null)
        {
            return ATTurnClient.QueryTurnResultAsync(a_url,
                                                     a_username,
                                                     a_password,
                                                     a_logger);
        }

        /// <summary>
        /// Forwards to the provider path, which builds the turn or turns URL from host and port.
        /// </summary>
        public static Task<ATStunTurnMessage> QueryTurnServerAsync(string a_hostname,
                                                                   int a_port,
                                                                   bool a_useSecure,
                                                                   string a_username,
                                                                   string a_password,
                                                                   IATLog a_logger = null)
        {
            return ATTurnClient.QueryTurnResultAsync(a_hostname,
                                                     a_port,
                                                     a_useSecure,
                                                     a_username,
                                                     a_password,
                                                     a_logger);
        }

        /// <summary>
        /// Queries the Xirsys service for the ICE servers.
        /// </summary>
        /// <param name="a_ident">User's ident from xirsys profile</param>
        /// <param name="a_secret">User's secret from xirsys profile</param>
        /// <param name="a_channel">the TURN channel</param>
        /// <param name="a_webProxy">optional web proxy.</param>
        /// <param name="a_logger">ATLog instance.</param>
        /// <returns>a ATStunTurnMessage</returns>
        public static Task<ATStunTurnMessage> QueryXirsysAsync(string a_ident,
                                                                    string a_secret,
                                                                    string a_channel,
                                                                    ATWebProxyWrapper a_webProxy = null,
                                                                    IATLog a_logger = null)
        {
            // The request is built lazily inside the send, so errors from CreateRequest become
            // error results. The converter may receive null when the response content is not a
            // StreamContent.
            return ATTurnClient.QueryTurnResultAsync(HttpClientProvider.GetOrAdd(a_webProxy),
                                                    () =>
                                                    {
                                                        return ATXirsysTurnProvider.CreateRequest(a_ident, a_secret, a_channel, 0);
                                                    },
                                                    (responseMessage) =>
                                                    {
                                                        return ATXirsysTurnProvider.CreateResult(responseMessage);
                                                    }, a_logger);
        }

        public static Task<ATStunTurnMessage> QueryXirsysStatsAsync(string a_ident,
                                                                    string a_secret,
                                                                    string a_channel,
                                                                    DateTime a_dtStart,
                                                                    DateTime a_dtEnd,
                                                                    ATWebProxyWrapper a_webProxy = null,
                                                                    IATLog a_logger = null)
        {
            // Same flow as QueryXirsysAsync, but the request covers the given start and end times
            // and the body is converted into a summary result.
            return ATTurnClient.QueryTurnResultAsync(HttpClientProvider.GetOrAdd(a_webProxy),
                                                    () =>
                                                    {
                                                        return ATXirsysStatsProvider.CreateRequest(a_ident, a_secret, a_channel, a_dtStart, a_dtEnd);
                                                    },
                                                    (responseMessage) =>
                                                    {
                                                        return ATXirsysStatsProvider.CreateSummaryResult(responseMessage);
                                                    }, a_logger);
        }

        public static Task<ATStunTurnMessage> QueryXirsysStatsAsync(ATXirsysStatsMessage a_statsRequest,
                                                                    ATWebProxyWrapper a_webProxy = null,
                                                                    IATLog a_logger = null)
        {
            // The same request object both builds the HTTP request and guides the detailed
            // conversion of the response body.
            return ATTurnClient.QueryTurnResultAsync(HttpClientProvider.GetOrAdd(a_webProxy),
                                                    () =>
                                                    {
                                                        return ATXirsysStatsProvider.CreateRequest(a_statsRequest);
                                                    },
                                                    (responseMessage) =>
                                                    {
                                                        return ATXirsysStatsProvider.CreateDetailedResult(responseMessage, a_statsRequest);
                                                    }, a_logger);
        }

        #endregion
    }
}
