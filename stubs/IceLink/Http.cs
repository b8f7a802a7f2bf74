// Stand-in for the IceLink core library (media engine, not served): HTTP text requests over HttpWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace VALMEBEX.IceLink
{
    public enum HttpMethod
    {
        Get,
        Put
    }

    public class HttpRequestArgs
    {
        public HttpMethod Method { get; set; }

        public string Url { get; set; }

        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }

    public class HttpResponseArgs
    {
        /// <summary>
        /// The response body; null when no response arrived.
        /// </summary>
        public string TextContent { get; set; }
    }

    public static class HttpTransferFactory
    {
        public static HttpTransfer GetHttpTransfer()
        {
            return new HttpTransfer();
        }
    }

    public class HttpTransfer
    {
        public static string AddQueryToUrl(string url, string key, string value)
        {
            return url + (url.Contains("?") ? "&" : "?") + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? string.Empty);
        }

        /// <summary>
        /// Sends the request on the thread pool and hands the response (also an error status's body) to the callback.
        /// </summary>
        public void SendTextAsync(HttpRequestArgs requestArgs, Action1<HttpResponseArgs> callback)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var responseArgs = new HttpResponseArgs();
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(requestArgs.Url);
                    request.Method = requestArgs.Method.ToString().ToUpperInvariant();
                    foreach (var header in requestArgs.Headers)
                    {
                        request.Headers[header.Key] = header.Value;
                    }
                    if (requestArgs.Method != HttpMethod.Get)
                    {
                        request.ContentLength = 0;
                    }
                    WebResponse response;
                    try
                    {
                        response = request.GetResponse();
                    }
                    catch (WebException ex) when (ex.Response != null)
                    {
                        response = ex.Response;
                    }
                    using (response)
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        responseArgs.TextContent = reader.ReadToEnd();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("HTTP request to " + requestArgs.Url + " failed.", ex);
                }
                callback(responseArgs);
            });
        }
    }
}
