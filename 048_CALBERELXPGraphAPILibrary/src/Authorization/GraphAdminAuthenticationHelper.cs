/*
 * Fetches an application-only Graph token through the OAuth 2.0 client credentials grant. It posts
 * the client id, secret, Graph default scope and grant type as a form to the tenant's token
 * endpoint, optionally through a proxy, and blocks until the reply arrives. HTTP error statuses
 * become a GraphAuthenticationException that carries the response body. A successful body is
 * deserialized into a GraphAdminAccessToken and tagged with the tenant.
 */
using CALBEREL.XPGraphAPILibrary.Access;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net;

namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    public static class GraphAdminAuthenticationHelper
    {
        public static GraphAdminAccessToken GetAdminTokenSilent(GraphCredentials a_app, WebProxy a_proxy)
        {
            // A null a_app throws NullReferenceException here; empty secret or tenant values reach
            // the ArgumentException check in the overload.
            return GetAdminTokenSilent(a_app.AppId.ToString(), a_app.ClientSecret, a_app.Tenant, a_proxy);
        }

        public static GraphAdminAccessToken GetAdminTokenSilent(string a_appId, string a_clientSecret, string a_tenant, WebProxy a_proxy = null)
        {
            if (string.IsNullOrEmpty(a_appId) || string.IsNullOrEmpty(a_clientSecret) || string.IsNullOrEmpty(a_tenant))
                throw new ArgumentException();
            // The handler is handed to HttpClient, and disposing that client at the end of the
            // using block also disposes the handler.
            var httpHandler = new HttpClientHandler();

            if (a_proxy != null)
            {
                httpHandler.Proxy = a_proxy;
                httpHandler.UseProxy = true;
            }

            using (HttpClient client = new HttpClient(httpHandler))
            {
                try
                {
                    var values = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("client_id", a_appId),
                    new KeyValuePair<string, string>("scope", "https://graph.microsoft.com/.default"),
                    new KeyValuePair<string, string>("client_secret", a_clientSecret),
                    new KeyValuePair<string, string>("grant_type", "client_credentials"),
                };

                    var defOfHttp = new FormUrlEncodedContent(values);
                    Task<HttpResponseMessage> postTask = client.PostAsync(String.Format("https://login.microsoftonline.com/{0}/oauth2/v2.0/token", a_tenant), defOfHttp);
                    // Wait and Result make the call synchronous, so a failed request surfaces as
                    // an AggregateException from Wait instead of the inner HttpRequestException.
                    postTask.Wait();

                    Task<string> responseTask = postTask.Result.Content.ReadAsStringAsync();
                    responseTask.Wait();
                    string result = responseTask.Result;

                    // 400 and 401 get their own error types. Any other status of 400 or above,
                    // such as 403 or 500, becomes UnspecifiedError, so only statuses below 400
                    // reach deserialization.
                    switch (postTask.Result.StatusCode)
                    {
                        case System.Net.HttpStatusCode.BadRequest: // 400
                            throw new GraphAuthenticationException(GraphAdminTokenManagerErrorType.InvalidRequest, result);
                        case System.Net.HttpStatusCode.Unauthorized: // 401
                            throw new GraphAuthenticationException(GraphAdminTokenManagerErrorType.UnauthorizedClient, result);
                        default:
                            if (postTask.Result.StatusCode >= System.Net.HttpStatusCode.BadRequest) // 400
                                throw new GraphAuthenticationException(GraphAdminTokenManagerErrorType.UnspecifiedError, result);
                            // Received is set by the token's constructor during deserialization,
                            // so ValidUntil counts from the moment the reply is parsed.
                            var tr = JsonConvert.DeserializeObject<GraphAdminAccessToken>(result);
                            tr.Tenant = a_tenant;
                            return tr;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

        }
    }
}
