/*
 * Wraps an endpoint configuration object and, optionally, its endpoint, and forwards the
 * configuration and mapping properties and methods to that configuration. AssignEndpointConfig
 * must run before any forwarded member, because those members cast the stored configuration and
 * then dereference it. AssignEndpointConfig rejects objects that lack any of the three interfaces,
 * so the later casts in GetEndpointAdminConfig, GetMappingAdminConfig and RenewTimeToLive hold.
 * The proxy keeps no copies, so reads and writes go straight to the wrapped object.
 * VDEndpointProxyBase.GetEndpointConfig creates instances through a subclass factory and assigns
 * the configuration first, then the endpoint.
 */
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Endpoint
{
    public class VDEndpointConfigProxyBase : IVDEndpointAdminConfig, IVDMappingAdminConfig, IVDKeepAlive
    {
        /// <summary>
        /// Set only by AssignEndpointConfig and null until then. Casting null to an interface
        /// yields null, so before assignment every forwarding member fails with a
        /// NullReferenceException.
        /// </summary>
        private IVDEndpointConfig m_endpointConfig;
        /// <summary>
        /// Set only by AssignEndpoint. In this class it is read only by GetEndpoint and by
        /// RenewTimeToLive, which null-checks it.
        /// </summary>
        private IVDEndpoint m_endpoint;


        /// <summary>
        /// Does nothing, and the GUIDs passed here are ignored. The proxy gets its state from
        /// AssignEndpointConfig and AssignEndpoint instead.
        /// </summary>
        public void Init(CALBEREL.Atlas.ATGuid a_vdGuid, CALBEREL.Atlas.ATGuid a_endpointGuid)
        {
        }

        public CALBEREL.Atlas.ATGuid Guid
        {
            get
            {
                return GetEndpointAdminConfig().Guid;
            }
        }

        public CALBEREL.Atlas.ATGuid VDirGuid
        {
            get
            {
                return GetEndpointAdminConfig().VDirGuid;
            }
        }


        public string EndpointType
        {
            get
            {
                return GetEndpointAdminConfig().EndpointType;
            }
        }

        public VDEndpointConfigState State
        {
            get
            {
                return GetEndpointAdminConfig().State;
            }
        }

        public string Name
        {
            get
            {
                return GetEndpointAdminConfig().Name;
            }
            // Setters write through to the wrapped configuration. The proxy stores nothing itself,
            // so a value read back comes from that object.
            set
            {
                GetEndpointAdminConfig().Name = value;
            }
        }

        public string Description
        {
            get
            {
                return GetEndpointAdminConfig().Description;
            }
            set
            {
                GetEndpointAdminConfig().Description = value;
            }
        }

        public CALBEREL.Atlas.ATGuid DialParamGuid
        {
            get
            {
                return GetEndpointAdminConfig().DialParamGuid;
            }
            set
            {
                GetEndpointAdminConfig().DialParamGuid = value;
            }
        }

        public VDPhoneNumberFormat PhoneNumberFormat
        {
            get
            {
                return GetEndpointAdminConfig().PhoneNumberFormat;
            }
            set
            {
                GetEndpointAdminConfig().PhoneNumberFormat = value;
            }
        }

        public bool Autostart
        {
            get
            {
                return GetEndpointAdminConfig().Autostart;
            }
            set
            {
                GetEndpointAdminConfig().Autostart = value;
            }
        }

        public int SizeLimit
        {
            get
            {
                return GetEndpointAdminConfig().SizeLimit;
            }
            set
            {
                GetEndpointAdminConfig().SizeLimit = value;
            }
        }

        /// <summary>
        /// Disposes the wrapped configuration, not just the proxy. m_endpointConfig stays assigned,
        /// so later calls still forward to the disposed object.
        /// </summary>
        public virtual void Dispose()
        {
            GetEndpointAdminConfig().Dispose();
        }

        public int GetConfigHashCode()
        {
            return GetEndpointAdminConfig().GetConfigHashCode();
        }

        /// <summary>
        /// The mapping members forward to the same stored object, cast to IVDMappingAdminConfig.
        /// Each passes its mapping key and other arguments through unchanged, with no null or
        /// unknown-key checks here.
        /// </summary>
        public string[] GetMappingKeys()
        {
            return GetMappingAdminConfig().GetMappingKeys();
        }

        public VDMapping GetCurrentMapping(string a_mappingKey)
        {
            return GetMappingAdminConfig().GetCurrentMapping(a_mappingKey);
        }

        public void SetCurrentMapping(string a_mappingKey, VDMapping a_mapping)
        {
            GetMappingAdminConfig().SetCurrentMapping(a_mappingKey, a_mapping);
        }

        public void VerifyMapping(string a_mappingKey, VDMapping a_mapping)
        {
            GetMappingAdminConfig().VerifyMapping(a_mappingKey, a_mapping);
        }

        public VDMapping GetDefaultMapping(string a_mappingKey)
        {
            return GetMappingAdminConfig().GetDefaultMapping(a_mappingKey);
        }

        public IVDColumn[] GetSourceColumns(string a_mappingKey, string a_sid)
        {
            return GetMappingAdminConfig().GetSourceColumns(a_mappingKey, a_sid);
        }

        public bool CanCreateNewSourceColumns(string a_mappingKey)
        {
            return GetMappingAdminConfig().CanCreateNewSourceColumns(a_mappingKey);
        }

        public IVDColumn CreateNewSourceColumn(string a_mappingKey, string a_displayName, string a_id)
        {
            return GetMappingAdminConfig().CreateNewSourceColumn(a_mappingKey, a_displayName, a_id);
        }

        public IVDColumn[] GetDestinationColumns(string a_mappingKey, string a_sid)
        {
            return GetMappingAdminConfig().GetDestinationColumns(a_mappingKey, a_sid);
        }

        public bool CanCreateNewDestinationColumns(string a_mappingKey)
        {
            return GetMappingAdminConfig().CanCreateNewDestinationColumns(a_mappingKey);
        }

        public IVDColumn CreateNewDestinationColumn(string a_mappingKey, string a_displayName, string a_id)
        {
            return GetMappingAdminConfig().CreateNewDestinationColumn(a_mappingKey, a_displayName, a_id);
        }

        public bool AllowMultiSourceBindings(string a_mappingKey)
        {
            return GetMappingAdminConfig().AllowMultiSourceBindings(a_mappingKey);
        }

        /// <summary>
        /// No state is kept between InitializeSourceDataConnection and GetNextSourceData in this
        /// proxy. Both go straight to the wrapped configuration, so any state linking the calls
        /// lives there.
        /// </summary>
        public bool InitializeSourceDataConnection(string a_mappingKey)
        {
            return GetMappingAdminConfig().InitializeSourceDataConnection(a_mappingKey);
        }

        public VDRecord GetNextSourceData(string a_mappingKey, string a_sid)
        {
            return GetMappingAdminConfig().GetNextSourceData(a_mappingKey, a_sid);
        }

        public VDTransferer GetSourceDataTransferer(string a_mappingKey)
        {
            return GetMappingAdminConfig().GetSourceDataTransferer(a_mappingKey);
        }

        /// <summary>
        /// Renews the configuration first, then the endpoint. The null checks cover an unassigned
        /// field, since a cast of null succeeds. The empty catch swallows every exception, so a
        /// failure while renewing the configuration also skips the endpoint renewal, and nothing
        /// reaches the caller.
        /// </summary>
        public void RenewTimeToLive()
        {
            try {
                IVDKeepAlive keepAlive = (IVDKeepAlive)GetEndpointConfig();
                if (keepAlive != null) {
                    keepAlive.RenewTimeToLive();
                }
                keepAlive = (IVDKeepAlive)GetEndpoint();
                if (keepAlive != null) {
                    keepAlive.RenewTimeToLive();
                }
            } catch {
            }
        }

        public virtual void AssignEndpointConfig(IVDEndpointConfig a_endpointConfig)
        {
            // The is test is false for null, so a null argument also ends in ArgumentException.
            // All three checks run before the field is set, so a rejected argument leaves the
            // previous configuration in place.
            if (!(a_endpointConfig is IVDEndpointAdminConfig)) {
                throw new System.ArgumentException("a_endpointConfig implementiert nicht IVDEndpointAdminConfig", "a_endpointConfig");
            }

            if (!(a_endpointConfig is IVDMappingAdminConfig)) {
                throw new System.ArgumentException("a_endpointConfig implementiert nicht IVDMappingAdminConfig", "a_endpointConfig");
            }

            if (!(a_endpointConfig is IVDKeepAlive)) {
                throw new System.ArgumentException("a_endpointConfig implementiert nicht IVDKeepAlive", "a_endpointConfig");
            }

            m_endpointConfig = a_endpointConfig;
        }

        public virtual void AssignEndpoint(IVDEndpoint a_endpoint)
        {
            // Same pattern as AssignEndpointConfig: null, or an object missing either interface,
            // throws and leaves m_endpoint unchanged.
            if (!(a_endpoint is IVDEndpointAdmin)) {
                throw new System.ArgumentException("a_endpoint implementiert nicht IVDEndpointAdmin", "a_endpoint");
            }

            if (!(a_endpoint is IVDKeepAlive)) {
                throw new System.ArgumentException("a_endpoint implementiert nicht IVDKeepAlive", "a_endpoint");
            }

            m_endpoint = a_endpoint;
        }

        public IVDEndpointConfig GetEndpointConfig()
        {
            return m_endpointConfig;
        }

        /// <summary>
        /// Unchecked cast. It holds because AssignEndpointConfig admits only objects implementing
        /// IVDEndpointAdminConfig.
        /// </summary>
        protected IVDEndpointAdminConfig GetEndpointAdminConfig()
        {
            return (IVDEndpointAdminConfig)GetEndpointConfig();
        }

        protected IVDMappingAdminConfig GetMappingAdminConfig()
        {
            // Returns the same stored object under its mapping interface, which
            // AssignEndpointConfig also checked.
            return (IVDMappingAdminConfig)GetEndpointConfig();
        }

        public IVDEndpoint GetEndpoint()
        {
            return m_endpoint;
        }
    }
}
