using System;
using System.Runtime.CompilerServices;

namespace VALMEBEX.IceLink.XirSys.V2
{
    /// <summary>
    /// Represents a XirSys V2 client.
    /// </summary>
    public class Client
    {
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
        /// Gets or sets the XirSys domain.
        /// </summary>
        /// <value>The XirSys domain.</value>
        public string Domain { get; set; }
        /// <summary>
        /// Gets or sets the XirSys application.
        /// </summary>
        /// <value>The XirSys application.</value>
        public string Application { get; set; }
        /// <summary>
        /// Gets or sets the XirSys room.
        /// </summary>
        /// <value>The XirSys room.</value>
        public string Room { get; set; }
        /// <summary>
        /// Gets or sets whether to connect to the XirSys API over a secure connection.
        /// </summary>
        /// <value>Whether to connect to the XirSys API over a secure connection.</value>
        public bool Secure { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="Client" /> class. The
        /// default domain is 'default', the default application name is
        /// 'default', the default room name is 'default', and the default
        /// security setting is true (HTTPS).
        /// </summary>
        /// <param name="ident">The XirSys ident.</param>
        /// <param name="secret">The XirSys secret.</param>
        /// <param name="domain">The XirSys domain.</param>
        public Client(string ident, string secret, string domain)
            : this(ident, secret, domain, "default")
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Client" /> class. The
        /// default room name is 'default' and the default security setting is
        /// true (HTTPS).
        /// </summary>
        /// <param name="ident">The XirSys ident.</param>
        /// <param name="secret">The XirSys secret.</param>
        /// <param name="domain">The XirSys domain.</param>
        /// <param name="application">The XirSys application.</param>
        public Client(string ident, string secret, string domain, string application)
            : this(ident, secret, domain, application, "default")
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Client" /> class. The
        /// default security setting is true (HTTPS).
        /// </summary>
        /// <param name="ident">The XirSys ident.</param>
        /// <param name="secret">The XirSys secret.</param>
        /// <param name="domain">The XirSys domain.</param>
        /// <param name="application">The XirSys application.</param>
        /// <param name="room">The XirSys room.</param>
        public Client(string ident, string secret, string domain, string application, string room)
            : this(ident, secret, domain, application, room, true)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Client" /> class.
        /// </summary>
        /// <param name="ident">The XirSys ident.</param>
        /// <param name="secret">The XirSys secret.</param>
        /// <param name="domain">The XirSys domain.</param>
        /// <param name="application">The XirSys application.</param>
        /// <param name="room">The XirSys room.</param>
        /// <param name="secure">Whether client should connect to the XirSys API over a secure connection.</param>
        public Client(string ident, string secret, string domain, string application, string room, bool secure)
        {
            Ident = ident;
            Secret = secret;
            Domain = domain;
            Application = application;
            Room = room;
            Secure = secure;
            // The endpoint is copied from the static default once, here; changing DefaultEndpoint
            // later does not affect clients already built, and Endpoint can still be set per
            // instance.
            Endpoint = Client.DefaultEndpoint;
        }
        private string ToFormData()
        {
            // Builds the same fields as the query string sent in DoGetIceServers, with Secure
            // written as "1" or "0", but no value is escaped here, so this text is only correct
            // when none of the values contain '&' or '='.
            return string.Format("ident={0}&secret={1}&domain={2}&application={3}&room={4}&secure={5}", Ident, Secret, Domain, Application, Room, Secure ? "1" : "0");
        }
        /// <summary>
        /// Gets the ICE servers details from XirSys.
        /// </summary>
        /// <returns>The ICE servers.</returns>
        public Future<VALMEBEX.IceLink.IceServer[]> GetIceServers()
        {
            // The promise is returned after the request has been started, so callers attach
            // handlers to a Future that may already be settled by the time they do.
            var promise = new Promise<VALMEBEX.IceLink.IceServer[]>();
            DoGetIceServers(promise);
            return promise;
        }
        private void DoGetIceServers(Promise<VALMEBEX.IceLink.IceServer[]> promise)
        {
            // Every field, including the secret, travels in the query string of a GET; the order
            // of the additions below only affects the order of the parameters, not their meaning.
            var url = Endpoint;
            url = HttpTransfer.AddQueryToUrl(url, "ident", Ident);
            url = HttpTransfer.AddQueryToUrl(url, "secret", Secret);
            url = HttpTransfer.AddQueryToUrl(url, "domain", Domain);
            url = HttpTransfer.AddQueryToUrl(url, "application", Application);
            url = HttpTransfer.AddQueryToUrl(url, "room", Room);
            // The service expects the secure flag as "1" or "0" rather than as a boolean word.
            url = HttpTransfer.AddQueryToUrl(url, "secure", Secure ? "1" : "0");

            var httpTransfer = HttpTransferFactory.GetHttpTransfer();

            var requestArgs = new HttpRequestArgs { };
            requestArgs.Method = IceLink.HttpMethod.Get;
            requestArgs.Url = url;

            httpTransfer.SendTextAsync(requestArgs, delegate(HttpResponseArgs responseArgs)
            {
                // The reply is parsed without looking at the HTTP status, so a transport failure
                // shows up here as a null or empty parse rather than as its own error.
                var response = IceResponse.FromJson(responseArgs.TextContent);

                // A body that cannot be parsed yields null and rejects the promise instead of
                // throwing inside the callback.
                if (response == null)
                {
                    promise.Reject(new Exception("XirSys: null response"));
                    return;
                }

                // Status is nullable, so a reply with no "s" field is also treated as a failure
                // here and reported with an empty status.
                if (response.Status != 200)
                {
                    promise.Reject(new Exception(string.Format("XirSys: {0} {1}", response.Status.ToString(), response.Error)));
                    return;
                }

                var iceServers = new System.Collections.Generic.List<VALMEBEX.IceLink.IceServer>();
                // Data and its server list are assumed to be present once the status is 200; if
                // either is missing the loop throws inside the callback and the promise is never
                // settled.
                foreach (var iceServer in response.Data.IceServers)
                {
                    // A server gets credentials only when both the username and the credential are
                    // present; if only one is given, both are dropped and the entry is added as a
                    // plain URL.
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

        /// <summary>
        /// The default uses HTTPS regardless of the Secure flag; that flag is only passed to the
        /// service as a parameter.
        /// </summary>
        private static string _DefaultEndpoint = "https://service.xirsys.com/ice";
    }
}
