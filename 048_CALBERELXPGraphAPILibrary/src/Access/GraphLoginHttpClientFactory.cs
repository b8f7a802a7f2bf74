using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

namespace CALBEREL.XPGraphAPILibrary.Access
{
    /// <summary>
    /// HTTP of the MSAL sign-in when the environment variable XPHONE_LOGIN_URL names another sign-in
    /// service (e.g. a local stand-in, "http://127.0.0.1:18230/"): the requests MSAL makes to the
    /// authority are sent there instead, with path and query kept.
    /// </summary>
    public class GraphLoginHttpClientFactory : IMsalHttpClientFactory
    {
        public static readonly string LoginUrl = Environment.GetEnvironmentVariable("XPHONE_LOGIN_URL");

        private readonly HttpClient m_httpClient;

        protected GraphLoginHttpClientFactory(string a_loginUrl)
        {
            m_httpClient = new HttpClient(new RedirectHandler(new Uri(a_loginUrl)));
        }

        /// <summary>
        /// Null without XPHONE_LOGIN_URL: MSAL then uses its own HTTP client.
        /// </summary>
        public static IMsalHttpClientFactory Create()
        {
            return string.IsNullOrEmpty(LoginUrl) ? null : new GraphLoginHttpClientFactory(LoginUrl);
        }

        public HttpClient GetHttpClient()
        {
            return m_httpClient;
        }

        private class RedirectHandler : DelegatingHandler
        {
            private readonly Uri m_loginUrl;

            public RedirectHandler(Uri a_loginUrl) : base(new HttpClientHandler())
            {
                m_loginUrl = a_loginUrl;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage a_request, CancellationToken a_cancellationToken)
            {
                a_request.RequestUri = new Uri(m_loginUrl, a_request.RequestUri.PathAndQuery);
                return base.SendAsync(a_request, a_cancellationToken);
            }
        }
    }
}
