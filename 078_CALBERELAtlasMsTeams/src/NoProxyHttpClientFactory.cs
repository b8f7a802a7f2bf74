/*
 * Hands MSAL one HttpClient supplied by the caller and returns that same instance from every
 * GetHttpClient call, so MSAL sends its requests with whatever handler that client was built with.
 */
using Microsoft.Identity.Client;
using System.Net.Http;

namespace CALBEREL.Atlas.MsTeams
{
    internal class NoProxyHttpClientFactory : IMsalHttpClientFactory
    {
        private readonly HttpClient m_httpClient;

        public NoProxyHttpClientFactory(HttpClient a_httpClient)
        {
            m_httpClient = a_httpClient;
        }

        public HttpClient GetHttpClient()
        {
            return m_httpClient;
        }
    }
}
