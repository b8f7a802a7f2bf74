/*
 * Base for proxies that sit in front of an endpoint and forward its admin members to it, cast to
 * IVDEndpointAdmin. The constructor looks up the engine once, and AssignEndpoint must then supply
 * the endpoint before any forwarded member is used. GetEndpointConfig wraps the endpoint's
 * configuration in a fresh config proxy from the subclass factory. RenewTimeToLive renews the
 * endpoint and then re-fetches it from the engine by its GUIDs.
 */
namespace CALBEREL.Atlas.VDir.Endpoint
{
    public abstract class VDEndpointProxyBase : IVDEndpointAdmin, IVDKeepAlive
    {

        private IVDEndpoint m_endpoint;

        /// <summary>
        /// Null when the loader throws or returns an object that is not an IVDEngine.
        /// RenewTimeToLive then fails at the re-fetch, and that exception is swallowed.
        /// </summary>
        private IVDEngine m_engine;


        /// <summary>
        /// Subclasses return a new, unassigned config proxy, and GetEndpointConfig assigns it.
        /// </summary>
        protected abstract VDEndpointConfigProxyBase CreateConfigProxy();


        public VDEndpointProxyBase()
        {
            InitEngineServices();
        }


        /// <summary>
        /// Does nothing, and the GUIDs passed here are ignored. The endpoint comes from
        /// AssignEndpoint.
        /// </summary>
        public void Init(CALBEREL.Atlas.ATGuid a_vdGuid, CALBEREL.Atlas.ATGuid a_endpointGuid)
        {
        }

        public CALBEREL.Atlas.ATGuid Guid
        {
            get
            {
                return GetEndpointAdmin().Guid;
            }
        }

        public CALBEREL.Atlas.ATGuid VDirGuid
        {
            get
            {
                return GetEndpointAdmin().VDirGuid;
            }
        }

        public string GetProxyType()
        {
            return GetEndpointAdmin().GetProxyType();
        }

        public string GetEndpointType()
        {
            return GetEndpointAdmin().GetEndpointType();
        }

        public VDEndpointState State
        {
            get
            {
                return GetEndpointAdmin().State;
            }
        }

        public VDEndpointConfigErrorFlags ConfigErrorFlags
        {
            get
            {
                return GetEndpointAdmin().ConfigErrorFlags;
            }
        }

        public string Name
        {
            get
            {
                return GetEndpointAdmin().Name;
            }
        }

        public string GetLastError()
        {
            return GetEndpointAdmin().GetLastError();
        }

        public void ResetLastError()
        {
            GetEndpointAdmin().ResetLastError();
        }

        /// <summary>
        /// Each call builds a new proxy bound to the endpoint's current configuration. The explicit
        /// cast throws InvalidCastException if that configuration is not an IVDEndpointConfig.
        /// AssignEndpointConfig throws if the configuration lacks any required interface. The
        /// configuration is assigned before the endpoint.
        /// </summary>
        public IVDEndpointAdminConfig GetEndpointConfig()
        {
            IVDEndpointAdminConfig config = GetEndpointAdmin().GetEndpointConfig();
            VDEndpointConfigProxyBase configProxy = CreateConfigProxy();
            configProxy.AssignEndpointConfig((IVDEndpointConfig)config);
            configProxy.AssignEndpoint(GetEndpoint());
            return configProxy;
        }

        public string GetEndpointConfigXml()
        {
            return GetEndpointAdmin().GetEndpointConfigXml();
        }

        public VDSearchStatistic GetSearchStatistic()
        {
            return GetEndpointAdmin().GetSearchStatistic();
        }

        public void RenewTimeToLive()
        {
            try {
                IVDKeepAlive keepAlive = (IVDKeepAlive)GetEndpoint();
                if (keepAlive != null) {
                    keepAlive.RenewTimeToLive();
                }
                // VDirGuid and Guid are read from the current endpoint, in that order, before it
                // is replaced. Unlike AssignEndpoint, the engine's result is stored without
                // interface checks. With no engine or no endpoint, the exception is caught and
                // m_endpoint keeps its old value.
                m_endpoint = m_engine.GetEndpoint(VDirGuid, Guid);
            } catch {
            }
        }

        public virtual void AssignEndpoint(IVDEndpoint a_endpoint)
        {
            if (!(a_endpoint is IVDEndpointAdmin)) {
                throw new System.ArgumentException("a_endpoint implementiert nicht IVDEndpointAdmin", "a_endpoint");
            }

            if (!(a_endpoint is IVDKeepAlive)) {
                throw new System.ArgumentException("a_endpoint implementiert nicht IVDKeepAlive", "a_endpoint");
            }

            m_endpoint = a_endpoint;
        }

        public IVDEndpoint GetEndpoint()
        {
            return m_endpoint;
        }

        protected IVDEndpointAdmin GetEndpointAdmin()
        {
            return (IVDEndpointAdmin)GetEndpoint();
        }

        private void InitEngineServices()
        {
            try {
                // The as cast yields null rather than throwing when the loaded object is not an
                // IVDEngine.
                m_engine = CALBEREL.Atlas.Loader.ATLoaderServices.GetObject("VDirEngine", "VDEngine") as IVDEngine;
            } catch (System.Exception ex) {
                CALBEREL.Atlas.VDir.Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.VDEndpointProxyBase.EngineServices", ex);
                m_engine = null;
            }
        }
    }
}
