/*
 * Requests TURN server credentials for a channel and reads the answer into an ATTurnResult.
 * CreateRequest builds an HTTPS PUT to {endpoint}/{channel} with Basic authentication and a JSON
 * body asking for the URL format, with an optional expiry. The caller sends it and hands the
 * response body to CreateResult. CreateResult checks the status, then requires a username, a
 * credential and at least one server URL before it builds an ATIceServer. Both entry points catch
 * their own errors and return null or an error result.
 */
using System;
using System.Net.Http;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CALBEREL.Atlas.StunTurn.TurnProvider
{
    public class ATXirsysTurnProvider : ATXirsysProvider
    {
        #region Defines


        public static class Defaults
        {
            public const string EndpointUrl = "https://global.xirsys.net/_turn";
            public const string Endpoint = "global.xirsys.net/_turn";
            public const int MaxTTLInSeconds = 86400;
        }

        #endregion



        #region Members


        public string Ident { get; set; }
        public string Secret { get; set; }
        public string Channel { get; set; }

        public int TTL_Seconds { get; set; }

        #endregion



        #region Register Method



        public static HttpRequestMessage CreateRequest(string a_ident, string a_secret, string a_channel, int a_ttl = 0)
        {
            // A ttl of 0, the default, sends no expiry.
            return CreateRequest(a_ident, a_secret, a_channel, a_ttl, Defaults.Endpoint);
        }


        public static HttpRequestMessage CreateRequest(string a_ident, string a_secret, string a_channel, int a_ttl, string a_endpoint)
        {
            // {domain}/_turn/{channel}

            if (string.IsNullOrEmpty(a_ident)) { return null; }
            // As with the ident, an empty secret, channel or endpoint returns null.
            if (string.IsNullOrEmpty(a_secret)) { return null; }
            if (string.IsNullOrEmpty(a_channel)) { return null; }

            if (string.IsNullOrEmpty(a_endpoint)) { return null; }

            try
            {
                // --------------------
                // Create Parameters:
                // --------------------

                // AuthorizationCode:
                var sendEndpoint = a_endpoint;
                var authText = string.Format("Basic {0}", Base64.Encode(Utf8.Encode($"{a_ident}:{a_secret}")));


                // Url:
                string endpoint = (sendEndpoint.EndsWith("/") ? sendEndpoint.Substring(0, sendEndpoint.Length - 1) : sendEndpoint);
                var channname = string.Format("{0}/{1}", endpoint, a_channel);
                var channurl = string.Format("https://{0}", channname);


                // -----------------------
                // Create Http-Message:
                // -----------------------
                var turnRequest = new HttpRequestMessage();
                // Any exception while the request is built is swallowed, and the method returns
                // null.
                turnRequest.Method = HttpMethod.Put;
                turnRequest.RequestUri = new Uri(channurl);
                turnRequest.Headers.Add("Authorization", authText);
                turnRequest.Content = createContentType(a_ttl);




                return turnRequest;
            }
            catch (Exception)
            {
            }

            return null;
        }


        // Response Regular Turn:
        // -----------------------
        // { "s":"ok", "v": 
        //   { "iceServers":   {
        //                      "username":"x",
        //                      "credential":"y",
        //                      "urls":["a","b","c"]
        //                     }
        //   }
        // }
        //
        public static ATTurnResult CreateResult(string a_jsonResponse)
        {
            if (string.IsNullOrEmpty(a_jsonResponse))
            { return new ATTurnResult("Err: No response received."); }

            var _strResponse = a_jsonResponse;

            try
            {
                var jsonResponse = JObject.Parse(_strResponse);

                bool bFind = getTurnQueryResultSafe(jsonResponse);
                // A status other than ok returns a result built from the raw body alone.
                if (!bFind) { return new ATTurnResult(_strResponse); }

                var jIceServers = getIceServersSafe(jsonResponse);
                // Fails when "v" has no iceServers object, including when iceServers is an array.
                if (jIceServers == null) { return new ATTurnResult(_strResponse); }

                var username = getValueSafe(jIceServers, "username");
                var credential = getValueSafe(jIceServers, "credential");
                var urls = getStringValuesSafe(jIceServers, "urls");

                // Each missing piece returns an error result that embeds the raw body, so the
                // reply stays visible.
                if (string.IsNullOrEmpty(username)) { return new ATTurnResult(a_errorMessage: $"Err: no user provided, ({_strResponse})."); }
                if (string.IsNullOrEmpty(credential)) { return new ATTurnResult(a_errorMessage: $"Err: no credential provided, ({_strResponse})."); }
                if (urls == null) { return new ATTurnResult(a_errorMessage: $"Err: no server urls provided, ({_strResponse})."); }
                if (urls.Count < 1) { return new ATTurnResult(a_errorMessage: $"Err: no server urls provided, ({_strResponse})."); }


                var iceServerInfo = new ATIceServer()
                {
                    Username = username,
                    Credential = credential,
                    Urls = urls,
                };

                // On success the raw body is kept alongside the parsed server; the last two
                // arguments are null.
                return new ATTurnResult(iceServerInfo, _strResponse, null, null);
            }
            catch { }

            // Reached when the body is not a JSON object.
            return new ATTurnResult("Err: Unknown error.");
        }



        #endregion


        #region Helper





        /// <summary>
        /// Values below 1 or above MaxTTLInSeconds (86400) become 0, and 0 drops the expiry. For
        /// 3600 the body is {"format":"urls","expire":"3600"}, with the expiry sent as a string.
        /// For 0 or 90000 it is {"format":"urls"}.
        /// </summary>
        private static StringContent createContentType(int a_ttlInSeconds)
        {
            var ttlInSeconds = a_ttlInSeconds;
            if (ttlInSeconds < 1) { ttlInSeconds = 0; }
            if (ttlInSeconds > Defaults.MaxTTLInSeconds) { ttlInSeconds = 0; }

            if (ttlInSeconds > 0)
            {
                var turlen = (ttlInSeconds + "");
                var objTtlUrlsValue = new { format = "urls", expire = turlen };

                var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(objTtlUrlsValue), Encoding.UTF8, mediaType: "application/json");
                // Replaces the header StringContent set, which carries a charset parameter, with
                // bare application/json. The no-expiry branch keeps the charset.
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                return content;
            }

            var objUrlsValue = new { format = "urls" };
            var content1 = new System.Net.Http.StringContent(JsonConvert.SerializeObject(objUrlsValue), Encoding.UTF8, mediaType: "application/json");
            return content1;



        }




        #endregion
    }
}
