using System;
using System.Runtime.CompilerServices;

namespace VALMEBEX.IceLink.XirSys.V3
{
    /// <summary>
    /// Represents a XirSys V3 client.
    /// </summary>
    public class Client
    {
        #region Properties

        /// <summary>
        /// Gets or sets the default XirSys endpoint.
        /// </summary>
        /// <value>The default XirSys endpoint.</value>
        public static string DefaultEndpoint
        {
            get { return Client._DefaultEndpoint; }
            set { Client._DefaultEndpoint = value; }
        }
        /// <summary>
        /// Gets or sets the endpoint of the XirSys API to use.
        /// </summary>
        /// <value>The XirSys API endpoint.</value>
        public string Endpoint { get; set; }
        /// <summary>
        /// Gets or sets the XirSys ident.
        /// </summary>
        /// <value>The XirSys ident.</value>
        public string Ident { get; set; }
        /// <summary>
        /// Gets or sets the XirSys secret.
        /// </summary>
        /// <value>The XirSys secret.</value>
        public string Secret { get; set; }
        /// <summary>
        /// Gets or sets the XirSys channel.
        /// </summary>
        /// <value>The XirSys channel.</value>
        public string Channel { get; set; }
        /// <summary>
        /// Gets or sets whether to connect to the XirSys API over a secure connection.
        /// </summary>
        /// <value>Whether to connect to the XirSys API over a secure connection.</value>
        public bool Secure { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Client" /> class. The
        /// default security setting is true (HTTPS).
        /// </summary>
        /// <param name="ident">The XirSys ident.</param>
        /// <param name="secret">The XirSys secret.</param>
        /// <param name="channel">The XirSys channel.</param>
        public Client(string ident, string secret, string channel)
            : this(ident, secret, channel, true)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Client" /> class.
        /// </summary>
        /// <param name="ident">The XirSys ident.</param>
        /// <param name="secret">The XirSys secret.</param>
        /// <param name="channel">The XirSys channel.</param>
        /// <param name="secure">Whether client should connect to the XirSys API over a secure connection.</param>
        public Client(string ident, string secret, string channel, bool secure)
        {
            Ident = ident;
            Secret = secret;
            Channel = channel;
            Secure = secure;
            Endpoint = Client.DefaultEndpoint;
        }

        #endregion

        #region GetIceServers

        /// <summary>
        /// Gets the ICE servers details from XirSys.
        /// </summary>
        /// <returns>The ICE servers.</returns>
        public Future<VALMEBEX.IceLink.IceServer[]> GetIceServers()
        {
            var promise = new Promise<VALMEBEX.IceLink.IceServer[]>();
            DoGetIceServers(promise);
            return promise;
        }

        private void DoGetIceServers(Promise<VALMEBEX.IceLink.IceServer[]> promise)
        {
            // At most one trailing slash is trimmed so the channel joins as "endpoint/channel";
            // for example ".../_turn/" with channel "app" becomes ".../_turn/app". The channel is
            // not escaped.
            var url = string.Format("{0}/{1}", Endpoint.EndsWith("/") ? Endpoint.Substring(0, Endpoint.Length - 1) : Endpoint, Channel);

            // This interface uses PUT on the channel path, and the credentials go in a header
            // instead of the URL.
            var requestArgs = new HttpRequestArgs { Method = IceLink.HttpMethod.Put, Url = url };
            // HTTP basic authentication: "ident:secret" is UTF-8 encoded and then Base64 encoded.
            // An ident that contains ':' would make the pair split the wrong way.
            requestArgs.Headers["Authorization"] = string.Format("Basic {0}", Base64.Encode(Utf8.Encode(string.Format("{0}:{1}", Ident, Secret))));

            HttpTransferFactory.GetHttpTransfer().SendTextAsync(requestArgs, responseArgs =>
            {
                var response = TurnResponse.FromJson(responseArgs.TextContent);

                if (response == null)
                {
                    promise.Reject(new Exception("XirSys: null response"));
                    return;
                }

                // Only the exact lower-case "ok" counts as success; a missing status is null and
                // is rejected here.
                if (response.Status != TurnResponseStatus.OK)
                {
                    // On failure the value is expected to be a JSON string that holds the error
                    // message, so it is decoded as a string before being reported.
                    promise.Reject(new Exception(string.Format("XirSys: {0} {1}", response.Status, JsonSerializer.DeserializeString(response.ValueJson))));
                    return;
                }

                // The value arrives as raw JSON and is only parsed once the status has been
                // checked, because its shape differs between success and error.
                var responseData = TurnResponseData.FromJson(response.ValueJson);
                if (responseData == null)
                {
                    promise.Reject(new Exception(string.Format("XirSys: invalid value ({0})", response.ValueJson)));
                    return;
                }

                var iceServers = new System.Collections.Generic.List<VALMEBEX.IceLink.IceServer>();
                // A success reply that has no "iceServers" leaves the list null, and the loop then
                // throws inside the callback.
                foreach (var iceServer in responseData.IceServers)
                {
                    // As in V2, a partial credential pair is dropped and the server is added
                    // without authentication.
                    if (iceServer.Username == null || iceServer.Credential == null)
                    {
                        iceServers.Add(new VALMEBEX.IceLink.IceServer(iceServer.Url));
                    }
                    else
                    {
                        iceServers.Add(new VALMEBEX.IceLink.IceServer(iceServer.Url, iceServer.Username, iceServer.Credential));
                    }
                }

                promise.Resolve(iceServers.ToArray());
            });
        }

        #endregion

        private static string _DefaultEndpoint = "https://global.xirsys.net/_turn";
    }
}
