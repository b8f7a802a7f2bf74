/*
 * Holds one app registration's settings as a data-contract object: id, redirect URI, client
 * secret, description, display name, domain, tenant, entry id, permission type, purpose and
 * notification options. Each stored string property's setter turns null into an empty string and
 * trims, and the constructor runs each through its setter, so a new object holds empty strings
 * rather than nulls. The notification listener is kept as a host plus a nullable port;
 * NotificationsListener joins them into "host:port" text and splits such text back.
 * AddChangeListener registers the watched names with the base class.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Graph
{
    [DataContract]
    public class CFGGraphApp : ATVisualParamObject
    {
        /// <summary>
        /// The backing fields are not data members; serialization goes through the properties, so
        /// deserialized strings are also trimmed and null turns into empty.
        /// </summary>
        private string _appId;
        private string _authorizationRedirectUri;
        private string _clientSecret;
        private string _description;
        private string _displayname;
        private string _domain;
        private string _tenant;

        private string _notificationsListenerHost;
        private string _notificationsUrl;

        /// <summary>
        /// EntryId starts as Guid.Empty, while PermissionType and Purpose keep their enum default.
        /// </summary>
        public CFGGraphApp()
        {
            AppId = null;
            AuthorizationRedirectUri = null;
            ClientSecret = null;
            Description = null;
            Displayname = null;
            Domain = null;
            EntryId = Guid.Empty;
            Tenant = null;

            NotificationsActivated = false;
            // Assigning null here already clears host (stored as empty) and port; the next two
            // lines repeat that.
            NotificationsListener = null;
            NotificationsListenerHost = null;
            NotificationsListenerPort = null;
            NotificationsUrl = null;
        }

        [DataMember]
        public string AppId
        {
            get { return this._appId; }
            set { this._appId = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember]
        public string AuthorizationRedirectUri
        {
            get { return this._authorizationRedirectUri; }
            set { this._authorizationRedirectUri = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember]
        public string ClientSecret
        {
            get { return this._clientSecret; }
            set { this._clientSecret = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember]
        public string Description
        {
            get { return this._description; }
            set { this._description = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember]
        public string Displayname
        {
            get { return this._displayname; }
            set { this._displayname = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember]
        public string Domain
        {
            get { return this._domain; }
            set { this._domain = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember]
        public string Tenant
        {
            get { return this._tenant; }
            set { this._tenant = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember]
        public Guid EntryId { get; set; }

        [DataMember]
        public CFGGraphAppPermissionType PermissionType { get; set; }

        [DataMember]
        public CFGGraphAppPurpose Purpose { get; set; }

        [DataMember]
        public bool NotificationsActivated { get; set; }

        /// <summary>
        /// Not a data member; it is rebuilt from host and port on each read. Host "srv" with port
        /// 8080 gives "srv:8080", host only gives "srv", port only gives "8080", and neither gives
        /// an empty string.
        /// </summary>
        public string NotificationsListener
        {
            get
            {
                var hostEmpty = string.IsNullOrEmpty(this.NotificationsListenerHost);
                var portHasValue = this.NotificationsListenerPort.HasValue;

                if (!hostEmpty)
                {
                    if (portHasValue)
                    {
                        return this.NotificationsListenerHost + ":" + this.NotificationsListenerPort;
                    }

                    return this.NotificationsListenerHost;
                }

                if (!portHasValue)
                {
                    return string.Empty;
                }

                return this.NotificationsListenerPort.Value.ToString();
            }

            set
            {
                // Null clears both parts. Plain integer text such as "8080" sets only the port.
                // Text without a colon, such as "srv", sets only the host, trimmed by its setter.
                // Otherwise the host is the text before the first colon and the port is parsed
                // from the second part: "srv:abc" gives host "srv" and no port, and "srv:80:90"
                // uses only 80.
                if (value is null)
                {
                    this.NotificationsListenerHost = null;
                    this.NotificationsListenerPort = null;
                }
                else if (int.TryParse(value, out int port))
                {
                    this.NotificationsListenerHost = string.Empty;
                    this.NotificationsListenerPort = port;
                }
                else if (value.IndexOf(':').Equals(-1))
                {
                    this.NotificationsListenerHost = value;
                    this.NotificationsListenerPort = null;
                }
                else
                {
                    this.NotificationsListenerHost = value.Split(':')[0];
                    this.NotificationsListenerPort = int.TryParse(value.Split(':')[1], out int listenerPort) ? listenerPort : (int?)null;
                }
            }
        }

        [DataMember]
        public string NotificationsListenerHost
        {
            get { return this._notificationsListenerHost; }
            set { this._notificationsListenerHost = value == null ? string.Empty : value.Trim(); }
        }

        [DataMember]
        public int? NotificationsListenerPort { get; set; }

        [DataMember]
        public string NotificationsUrl
        {
            get { return this._notificationsUrl; }
            set { this._notificationsUrl = value == null? string.Empty : value.Trim(); }
        }

        public void AddChangeListener()
        {
            // Registers a listener named "CFGGraphAppChanged"; the list names
            // NotificationsListener as well as its host and port parts.
            base.AddChangeListener(new ATVisualParamChangeListener("CFGGraphAppChanged",
                                                                   new[] {nameof(AppId),
                                                                   nameof(AuthorizationRedirectUri),
                                                                   nameof(ClientSecret),
                                                                   nameof(Description),
                                                                   nameof(Displayname),
                                                                   nameof(Domain),
                                                                   nameof(Tenant),
                                                                   nameof(PermissionType),
                                                                   nameof(Purpose),
                                                                   nameof(NotificationsActivated),
                                                                   nameof(NotificationsListener),
                                                                   nameof(NotificationsUrl),
                                                                   nameof(NotificationsListenerHost),
                                                                   nameof(NotificationsListenerPort) }));
        }

        public override string ToString()
        {
            // Returns Displayname, which its setter keeps non-null.
            return Displayname;
        }
    }
}
