using System;
using System.Net;
using System.Net.Http;
using Microsoft.Graph;

namespace CALBEREL.XPGraphAPILibrary
{
    /// <summary>
    /// Static factory class for creating GraphServiceClient objects. This class provides methods to construct graph service client object instances for beta and v1.0 Microsoft Graph API requests.
    /// </summary>
    public static class GraphServiceClientFactory
    { 
        /// <summary>
        /// The URL of the Microsoft Graph service.
        /// </summary>
        /// <param name="a_version">The version of Graph service used.</param>
        /// <returns>The URL of the Microsoft Graph service.</returns>
        public static Uri GetGraphServiceUrl(GraphApiVersion a_version)
        {
            var baseUri = new Uri(GraphAPIConstants.GraphApiBaseUrl);
            
            switch (a_version)
            {
                case GraphApiVersion.V1_0:
                    return new Uri(baseUri, "v1.0");
                case GraphApiVersion.Beta:
                    return new Uri(baseUri, "beta");
            }

            // Versions without a case yield null. CreateGraphClient then throws
            // NullReferenceException on AbsoluteUri.
            return null;
        }



        /// <summary>
        /// Constructs a GraphServiceClient that targets the given version endpoint of Microsoft Graph APIs.
        /// </summary>
        /// <param name="a_version">The version of Graph service used.</param>
        /// <param name="a_authProvicer">Instance of DelegateAuthenticationProvider that will be making calls to the Microsoft Graph service.</param>
        /// <param name="a_proxy">Provide infos about the  proxy to be used. Can be null.</param>
        public static GraphServiceClient CreateGraphClient(GraphApiVersion a_version, DelegateAuthenticationProvider a_authProvicer, WebProxy a_proxy = null)
        {
            var v1Url = GetGraphServiceUrl(a_version).AbsoluteUri;

            // Without a proxy the provider stays null, and GraphServiceClient builds its default
            // HTTP provider.
            IHttpProvider provider = default;
            if (a_proxy != null)
            {
                // The true argument hands ownership of the handler to the provider, which disposes
                // it.
                provider = new HttpProvider(
                    new HttpClientHandler()
                    {
                        AllowAutoRedirect = false,
                        Proxy = a_proxy
                    }, true, serializer: null);
            }
            var graphClient = new GraphServiceClient(v1Url, a_authProvicer, provider);
           
            return graphClient;
        }





    }
}
