// Stand-in for Microsoft.Graph.Core 2.x (see Requests.cs): the HTTP provider sends the request with HttpClient and
// turns an unsuccessful answer into a ServiceException carrying the Graph error body, the status and the headers.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public interface IHttpProvider : IDisposable
    {
        ISerializer Serializer { get; }
        TimeSpan OverallTimeout { get; set; }
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken);
    }

    public class HttpProvider : IHttpProvider
    {
        private readonly HttpClient m_httpClient;

        /// <summary>
        /// With no handler given, requests go through a bare HttpClientHandler with redirects off.
        /// No retry, redirect or compression handlers are added, unlike the Graph client's default
        /// pipeline, so a 3xx answer ends in a ServiceException.
        /// </summary>
        public HttpProvider(ISerializer serializer = null) : this(new HttpClientHandler { AllowAutoRedirect = false }, true, serializer) { }

        public HttpProvider(HttpMessageHandler innerHandler, bool disposeHandler, ISerializer serializer = null)
            : this(new HttpClient(innerHandler, disposeHandler), serializer) { }

        internal HttpProvider(HttpClient httpClient, ISerializer serializer)
        {
            m_httpClient = httpClient;
            Serializer = serializer ?? new Serializer();
        }

        public ISerializer Serializer { get; private set; }

        public TimeSpan OverallTimeout
        {
            get { return m_httpClient.Timeout; }
            set { m_httpClient.Timeout = value; }
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
        {
            HttpResponseMessage response;
            try
            {
                response = await m_httpClient.SendAsync(request, completionOption, cancellationToken).ConfigureAwait(false);
            }
            catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new ServiceException(new Error { Code = "Timeout", Message = "The request timed out." }, ex);
            }
            catch (HttpRequestException ex)
            {
                throw new ServiceException(new Error { Code = "GeneralException", Message = "An error occurred sending the request." }, ex);
            }

            if (response.IsSuccessStatusCode)
                return response;

            using (response)
            {
                string body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                Error error = null;
                try { error = string.IsNullOrEmpty(body) ? null : Serializer.DeserializeObject<ErrorResponse>(body)?.Error; }
                catch (Exception) { }
                if (error == null)
                    error = new Error { Code = "GeneralException", Message = "Unexpected exception returned from the service." };
                throw new ServiceException(error, response.Headers, response.StatusCode, body);
            }
        }

        public void Dispose() { m_httpClient.Dispose(); }
    }
}
