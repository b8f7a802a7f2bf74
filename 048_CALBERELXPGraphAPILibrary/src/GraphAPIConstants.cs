/*
 * Fixed endpoints, OAuth 2.0 client-credentials form keys, Graph API version path segments and the
 * batch limit, plus a Graph base address read once from the environment.
 */
using System;

namespace CALBEREL.XPGraphAPILibrary
{
    internal static class GraphAPIConstants
    {
        /// <summary>
        /// {0} is a placeholder filled by string formatting; AdminConsentUrl uses the same pattern.
        /// </summary>
        public const string AuthorizationUrl = "https://login.microsoftonline.com/{0}/oauth2/v2.0/token";
        public const string DefaultScopeUrl = "https://graph.microsoft.com/.default";
        public const string AdminConsentUrl = "https://login.microsoftonline.com/{0}/adminconsent";
        public const string AuthorizationHeaderKey_clientId = "client_id";
        public const string AuthorizationHeaderKey_scope = "scope";
        public const string AuthorizationHeaderKey_clientSecret = "client_secret";
        public const string AuthorizationHeaderKey_grantType = "grant_type";
        public const string AuthorizationHeaderValue_clientCredentials = "client_credentials";

        /// <summary>
        /// Base address of Microsoft Graph. The environment variable XPHONE_GRAPH_URL replaces it,
        /// e.g. by a local stand-in ("http://127.0.0.1:18230/").
        /// </summary>
        public static readonly string GraphApiBaseUrl = Environment.GetEnvironmentVariable("XPHONE_GRAPH_URL") ?? "https://graph.microsoft.com/";
        public const string GraphApiVersionBeta = "beta";
        public const string GraphApiVersion1_0 = "v1.0";
        public const string GraphBatchEndpoint = "/$batch";

        /// <summary>
        /// Caps how many requests one batch call may carry.
        /// </summary>
        public const int MaxBatchItems = 20;
    }
}
