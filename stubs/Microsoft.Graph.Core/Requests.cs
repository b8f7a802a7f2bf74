// Stand-in for Microsoft.Graph.Core 2.x (not served; see the .csproj): the request pipeline that the served
// Microsoft.Graph 4.54.0 request builders and requests are built on. Written from what Microsoft.Graph.dll and the
// parts call: a request keeps its URL, query and header options, sends its body as JSON through the client's
// authentication provider and HTTP provider, and reads the answer with the client's serializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

[assembly: AssemblyVersion("2.0.15.0")]

namespace Microsoft.Graph
{
    public enum HttpMethods { GET, POST, PATCH, PUT, DELETE }

    public class Option
    {
        protected Option(string name, string value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public class QueryOption : Option { public QueryOption(string name, string value) : base(name, value) { } }
    public class HeaderOption : Option { public HeaderOption(string name, string value) : base(name, value) { } }

    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public delegate Task AuthenticateRequestAsyncDelegate(HttpRequestMessage request);

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        public DelegateAuthenticationProvider(AuthenticateRequestAsyncDelegate authenticateRequestAsyncDelegate)
        {
            AuthenticateRequestAsyncDelegate = authenticateRequestAsyncDelegate;
        }

        public AuthenticateRequestAsyncDelegate AuthenticateRequestAsyncDelegate { get; set; }

        public Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            return AuthenticateRequestAsyncDelegate == null ? Task.FromResult(0) : AuthenticateRequestAsyncDelegate(request);
        }
    }

    public interface IBaseClient
    {
        IAuthenticationProvider AuthenticationProvider { get; }
        string BaseUrl { get; }
        IHttpProvider HttpProvider { get; }
    }

    public class BaseClient : IBaseClient
    {
        private string m_baseUrl;

        public BaseClient(string baseUrl, IAuthenticationProvider authenticationProvider, IHttpProvider httpProvider = null)
        {
            BaseUrl = baseUrl;
            AuthenticationProvider = authenticationProvider;
            HttpProvider = httpProvider ?? new HttpProvider(new Serializer());
        }

        public BaseClient(string baseUrl, HttpClient httpClient)
        {
            BaseUrl = baseUrl;
            HttpProvider = new HttpProvider(httpClient, new Serializer());
        }

        public IAuthenticationProvider AuthenticationProvider { get; set; }
        public IHttpProvider HttpProvider { get; private set; }

        public string BaseUrl
        {
            get { return m_baseUrl; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ServiceException(new Error { Code = "InvalidRequest", Message = "Base URL cannot be null or empty." });
                m_baseUrl = value.TrimEnd('/');
            }
        }
    }

    public interface IBaseRequestBuilder
    {
        IBaseClient Client { get; }
        string RequestUrl { get; }
        string AppendSegmentToRequestUrl(string urlSegment);
    }

    public class BaseRequestBuilder : IBaseRequestBuilder
    {
        public BaseRequestBuilder(string requestUrl, IBaseClient client)
        {
            Client = client;
            RequestUrl = requestUrl;
        }

        public IBaseClient Client { get; private set; }
        public string RequestUrl { get; protected set; }

        public string AppendSegmentToRequestUrl(string urlSegment)
        {
            return string.Format("{0}/{1}", RequestUrl, urlSegment);
        }
    }

    /// <summary>OData function: parameters go into the URL, e.g. <c>.../getSchedule(a='b')</c>.</summary>
    public abstract class BaseFunctionMethodRequestBuilder<T> : BaseRequestBuilder where T : IBaseRequest
    {
        private readonly List<KeyValuePair<string, object>> m_parameters = new List<KeyValuePair<string, object>>();

        protected BaseFunctionMethodRequestBuilder(string requestUrl, IBaseClient client) : base(requestUrl, client) { }

        protected abstract T CreateRequest(string functionUrl, IEnumerable<Option> options);

        public T Request(IEnumerable<Option> options = null)
        {
            return CreateRequest(RequestUrl, options);
        }

        protected void SetParameter(string name, object value, bool nullable)
        {
            if (value != null || nullable)
                m_parameters.Add(new KeyValuePair<string, object>(name, value));
        }

        protected void SetFunctionParameters()
        {
            if (m_parameters.Count == 0) return;
            RequestUrl += "(" + string.Join(",", m_parameters.Select(p => p.Key + "=" + FormatValue(p.Value))) + ")";
        }

        private static string FormatValue(object a_value)
        {
            if (a_value == null) return "null";
            if (a_value is string s) return "'" + s.Replace("'", "''") + "'";
            if (a_value is bool b) return b ? "true" : "false";
            if (a_value is DateTimeOffset dto) return dto.ToString("o");
            if (a_value is DateTime dt) return dt.ToString("o");
            return Convert.ToString(a_value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>OData action: parameters go into the JSON body that the derived request fills from them.</summary>
    public abstract class BaseActionMethodRequestBuilder<T> : BaseRequestBuilder where T : IBaseRequest
    {
        private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        protected BaseActionMethodRequestBuilder(string requestUrl, IBaseClient client) : base(requestUrl, client) { }

        protected abstract T CreateRequest(string functionUrl, IEnumerable<Option> options);

        public T Request(IEnumerable<Option> options = null)
        {
            return CreateRequest(RequestUrl, options);
        }

        protected void SetParameter<U>(string name, U value, bool nullable)
        {
            if (value != null || nullable)
                m_parameters[name] = value;
        }

        protected bool HasParameter(string name) { return m_parameters.ContainsKey(name); }

        protected U GetParameter<U>(string name) { return (U)m_parameters[name]; }
    }

    public interface IBaseRequest
    {
        string ContentType { get; set; }
        IList<HeaderOption> Headers { get; }
        IBaseClient Client { get; }
        HttpMethods Method { get; }
        string RequestUrl { get; }
        IList<QueryOption> QueryOptions { get; }
        HttpRequestMessage GetHttpRequestMessage();
    }

    public class BaseRequest : IBaseRequest
    {
        public BaseRequest(string requestUrl, IBaseClient client, IEnumerable<Option> options = null)
        {
            Method = HttpMethods.GET;
            Client = client;
            Headers = new List<HeaderOption>();
            QueryOptions = new List<QueryOption>();
            RequestUrl = InitializeUrl(requestUrl);
            if (options != null)
            {
                foreach (var option in options)
                {
                    if (option is HeaderOption header) Headers.Add(header);
                    else if (option is QueryOption query) QueryOptions.Add(query);
                }
            }
        }

        public string ContentType { get; set; }
        public IList<HeaderOption> Headers { get; private set; }
        public IBaseClient Client { get; private set; }
        public HttpMethods Method { get; set; }
        public string RequestUrl { get; internal set; }
        public IList<QueryOption> QueryOptions { get; protected set; }

        public void AppendSegmentToRequestUrl(string urlSegment)
        {
            RequestUrl = string.Format("{0}/{1}", RequestUrl, urlSegment);
        }

        public async Task SendAsync(object serializableObject, CancellationToken cancellationToken, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            using (await SendRequestAsync(serializableObject, cancellationToken, completionOption).ConfigureAwait(false)) { }
        }

        public async Task<T> SendAsync<T>(object serializableObject, CancellationToken cancellationToken, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            using (var response = await SendRequestAsync(serializableObject, cancellationToken, completionOption).ConfigureAwait(false))
            {
                if (response.Content == null) return default(T);
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return string.IsNullOrEmpty(body) ? default(T) : Client.HttpProvider.Serializer.DeserializeObject<T>(body);
            }
        }

        public async Task<Stream> SendStreamRequestAsync(object serializableObject, CancellationToken cancellationToken, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            var response = await SendRequestAsync(serializableObject, cancellationToken, completionOption).ConfigureAwait(false);
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public HttpRequestMessage GetHttpRequestMessage()
        {
            var request = new HttpRequestMessage(new HttpMethod(Method.ToString()), BuildQueryString());
            foreach (var header in Headers)
                request.Headers.TryAddWithoutValidation(header.Name, header.Value);
            return request;
        }

        private async Task<HttpResponseMessage> SendRequestAsync(object serializableObject, CancellationToken cancellationToken, HttpCompletionOption completionOption)
        {
            if (string.IsNullOrEmpty(RequestUrl))
                throw new ServiceException(new Error { Code = "InvalidRequest", Message = "Request URL is required to send a request." });

            using (var request = GetHttpRequestMessage())
            {
                if (serializableObject != null)
                {
                    var stream = serializableObject as Stream;
                    request.Content = stream != null
                        ? (HttpContent)new StreamContent(stream)
                        : new StringContent(Client.HttpProvider.Serializer.SerializeObject(serializableObject), Encoding.UTF8);
                    request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(ContentType ?? (stream != null ? "application/octet-stream" : "application/json"));
                }
                if (Client.AuthenticationProvider != null)
                    await Client.AuthenticationProvider.AuthenticateRequestAsync(request).ConfigureAwait(false);
                return await Client.HttpProvider.SendAsync(request, completionOption, cancellationToken).ConfigureAwait(false);
            }
        }

        private string BuildQueryString()
        {
            if (QueryOptions.Count == 0) return RequestUrl;
            return RequestUrl + "?" + string.Join("&", QueryOptions.Select(q => q.Name + "=" + Uri.EscapeDataString(q.Value ?? "")));
        }

        private string InitializeUrl(string a_requestUrl)
        {
            if (string.IsNullOrEmpty(a_requestUrl)) return a_requestUrl;
            int queryStart = a_requestUrl.IndexOf('?');
            if (queryStart < 0) return a_requestUrl;
            foreach (var pair in a_requestUrl.Substring(queryStart + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                QueryOptions.Add(eq < 0
                    ? new QueryOption(Uri.UnescapeDataString(pair), "")
                    : new QueryOption(Uri.UnescapeDataString(pair.Substring(0, eq)), Uri.UnescapeDataString(pair.Substring(eq + 1))));
            }
            return a_requestUrl.Substring(0, queryStart);
        }
    }

    /// <summary>Response of a *ResponseAsync call (its type is named by the request classes).</summary>
    public class GraphResponse : IDisposable
    {
        public GraphResponse(IBaseRequest iBaseRequest, HttpResponseMessage response)
        {
            BaseRequest = iBaseRequest;
            ResponseMessage = response;
        }
        public IBaseRequest BaseRequest { get; private set; }
        public HttpResponseMessage ResponseMessage { get; private set; }
        public void Dispose() { ResponseMessage?.Dispose(); }
    }

    public class GraphResponse<T> : GraphResponse
    {
        /// <summary>
        /// Unlike the Graph library, this stub's GraphResponse&lt;T&gt; has no
        /// GetResponseObjectAsync, and GraphResponse has no StatusCode, headers or content of its
        /// own. Callers must read those from ResponseMessage.
        /// </summary>
        public GraphResponse(IBaseRequest iBaseRequest, HttpResponseMessage response) : base(iBaseRequest, response) { }
    }
}
