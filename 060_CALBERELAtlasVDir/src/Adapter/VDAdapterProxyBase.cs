/*
 * Stands in for an adapter: every admin member casts the assigned adapter to IVDAdapterAdmin and
 * forwards the call, so AssignAdapter must run before any of them. The constructor fetches the
 * engine once through the loader services. RenewTimeToLive later uses that engine to replace the
 * stored adapter after each renewal. GetAdapterConfig ties both sides together: it gets the
 * configuration from the adapter, wraps it in a config proxy built by the subclass, and hands that
 * proxy the current adapter.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.Loader;



namespace CALBEREL.Atlas.VDir.Adapter
{
    /// <summary>
    /// Abstrakte Basisklasse fuer alle VDirAdapterProxies
    /// ATTENTION: This code is also used by the Client-DLL! Make sure no server-specific code is included!
    /// </summary>
    public abstract class VDAdapterProxyBase : IVDAdapterAdmin, IVDKeepAlive
    {
        /// <summary>
        /// Set by AssignAdapter with interface checks, and overwritten by RenewTimeToLive with
        /// whatever the engine returns, unchecked.
        /// </summary>
        private IVDAdapter m_adapter;
        /// <summary>
        /// Null if the loader lookup threw or returned something that is not an IVDEngine.
        /// RenewTimeToLive then throws inside its try block, and the adapter is not refreshed.
        /// </summary>
        private IVDEngine m_engine;


        public VDAdapterProxyBase()
        {
            // Runs before any AssignAdapter call, so the engine is already in place for the first
            // renewal.
            InitEngineServices();
        }


        /// <summary>
        /// Called once per GetAdapterConfig call; the result is then given the configuration and
        /// adapter, so the subclass only constructs it.
        /// </summary>
        abstract protected VDAdapterConfigProxyBase CreateConfigProxy();


        #region IVDAdapterInit Members

        // **********
        // *** Init
        // **********
        public void Init(ATGuid a_vdirGuid, ATGuid a_adapterGuid)
        {
            // Nothing to do in here. We just have this because *some* C++ client code tries to call it
        }

        #endregion

        #region IVDAdapterAdmin Members

        // **********
        // *** Guid
        // **********
        public ATGuid Guid
        {
            get
            {
                // Before AssignAdapter, GetAdapterAdmin returns null and this member access throws
                // NullReferenceException; every forwarding member below behaves the same way.
                IVDAdapterAdmin adapter = this.GetAdapterAdmin();
                return adapter.Guid;
            }
        }

        // **********
        // *** VDirGuid
        // **********
        public ATGuid VDirGuid
        {
            get
            {
                IVDAdapterAdmin adapter = this.GetAdapterAdmin();
                return adapter.VDirGuid;
            }
        }

        // **********
        // *** GetProxyType
        // **********
        public string GetProxyType()
        {
            IVDAdapterAdmin adapter = this.GetAdapterAdmin();
            return adapter.GetProxyType();
        }

        // **********
        // *** GetAdapterType
        // **********
        public string GetAdapterType()
        {
            IVDAdapterAdmin adapter = this.GetAdapterAdmin();
            return adapter.GetAdapterType();
        }

        // **********
        // *** State
        // **********
        public VDAdapterState State
        {
            get
            {
                IVDAdapterAdmin adapter = this.GetAdapterAdmin();
                return adapter.State;
            }
        }

        // **********
        // *** ConfigErrorFlags
        // **********
        public VDAdapterConfigErrorFlags ConfigErrorFlags
        {
            get
            {
                IVDAdapterAdmin adapter = this.GetAdapterAdmin();
                return adapter.ConfigErrorFlags;
            }
        }

        // **********
        // *** Name
        // **********
        public string Name
        {
            get
            {
                IVDAdapterAdmin adapter = this.GetAdapterAdmin();
                return adapter.Name;
            }
        }

        // **********
        // *** DisplayName
        // **********
        public string DisplayName
        {
            get
            {
                IVDAdapterAdmin adapter = this.GetAdapterAdmin();
                return adapter.DisplayName;
            }
        }

        // **********
        // *** GetLastError
        // **********
        public string GetLastError()
        {
            IVDAdapterAdmin adapter = this.GetAdapterAdmin();
            return adapter.GetLastError();
        }

        // **********
        // *** ResetLastError
        // **********
        public void ResetLastError()
        {
            IVDAdapterAdmin adapter = this.GetAdapterAdmin();
            adapter.ResetLastError();
        }

        // **********
        // *** GetAdapterConfig
        // **********
        public IVDAdapterAdminConfig GetAdapterConfig()
        {
            IVDAdapterAdmin adapter = this.GetAdapterAdmin();
            IVDAdapterAdminConfig adapterConfig = adapter.GetAdapterConfig();

            VDAdapterConfigProxyBase adapterConfigProxy = CreateConfigProxy();
            // The cast throws InvalidCastException if the adapter's configuration is not an
            // IVDAdapterConfig. AssignAdapterConfig then rejects it with ArgumentException unless
            // it also implements the mapping and keep-alive interfaces.
            adapterConfigProxy.AssignAdapterConfig((IVDAdapterConfig)adapterConfig);
            // Hands over the adapter held at this moment; a later RenewTimeToLive replaces
            // m_adapter here but not in the proxy already returned.
            adapterConfigProxy.AssignAdapter(GetAdapter());

            return adapterConfigProxy;
        }

        // **********
        // *** GetAdapterConfigXml
        // **********
        public string GetAdapterConfigXml()
        {
            IVDAdapterAdmin adapter = this.GetAdapterAdmin();

            return adapter.GetAdapterConfigXml();
        }

        // **********
        // *** GetSearchStatistic
        // **********
        public VDSearchStatistic GetSearchStatistic()
        {
            IVDAdapterAdmin adapter = this.GetAdapterAdmin();

            return adapter.GetSearchStatistic();
        }

        // **********
        // *** GetIndexInfo
        // **********
        public VDIndexInfo GetIndexInfo()
        {
            IVDAdapterAdmin adapter = this.GetAdapterAdmin();

            return adapter.GetIndexInfo();
        }

        #endregion

        #region IVDKeepAlive Members

        public void RenewTimeToLive()
        {
            try
            {
                // The old adapter is renewed first. Its replacement is then looked up using
                // VDirGuid and Guid, which are read from that same old adapter. If any step
                // throws, m_adapter keeps its previous value.
                IVDKeepAlive adapter = this.GetAdapter() as IVDKeepAlive;
                if (adapter != null)
                {
                    adapter.RenewTimeToLive();
                }
                // Re-Init because the engine creates a new adapter everytime it is used.
                m_adapter = m_engine.GetAdapter(VDirGuid, Guid);
            }
            catch // Fehler muessen unterdrueckt werden, sonst stirbt der Remoting-Sponsor
            {
            }
        }

        #endregion

        /// <summary>
        /// A null argument fails the first is-check and throws ArgumentException; unlike the
        /// replacement in RenewTimeToLive, this path checks both interfaces.
        /// </summary>
        public virtual void AssignAdapter(IVDAdapter a_adapter)
        {
            if (!(a_adapter is IVDAdapterAdmin))
            {
                throw new ArgumentException("a_adapter implementiert nicht IVAdapterAdmin", "a_adapter");
            }

            if (!(a_adapter is IVDKeepAlive))
            {
                throw new ArgumentException("a_adapter implementiert nicht IVDKeepAlive", "a_adapter");
            }

            m_adapter = a_adapter;
        }

        public IVDAdapter GetAdapter()
        {
            return m_adapter;
        }

        protected IVDAdapterAdmin GetAdapterAdmin()
        {
            // A null adapter passes through as null. An adapter stored by RenewTimeToLive that
            // lacks IVDAdapterAdmin fails here with InvalidCastException.
            return (IVDAdapterAdmin)this.GetAdapter();
        }

        private void InitEngineServices()
        {
            try
            {
                // The as-cast turns an object of the wrong type into null without logging; only an
                // exception thrown by the lookup reaches the log below.
                m_engine = ATLoaderServices.GetObject("VDirEngine", "VDEngine") as IVDEngine;
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Adapter.VDAdapterProxyBase.EngineServices", ex);
                m_engine = null;
            }
        }
    }
}
