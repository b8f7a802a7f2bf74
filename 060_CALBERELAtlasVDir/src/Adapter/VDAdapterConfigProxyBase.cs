/*
 * Wraps an adapter configuration, and optionally its adapter, behind one object that implements
 * the admin-config, mapping-config and keep-alive interfaces. Almost every property and method
 * forwards to the stored configuration through GetAdapterAdminConfig or GetMappingAdminConfig.
 * AssignAdapterConfig must therefore run first: until then m_adapterConfig is null, and each
 * forwarded call ends in a NullReferenceException. AssignAdapterConfig checks up front that the
 * configuration implements all three interfaces, and those checks are what let the later casts
 * succeed. Initialize, Delete, Deinitialize and IsDisposed are fixed defaults here that subclasses
 * can override.
 */
using System;
using System.Security.Principal;
using System.Security.AccessControl;

using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.Adapter
{
    /// <summary>
    /// Abstrakte Basisklasse fuer alle VDirAdapterConfigProxies
    /// ATTENTION: This code is also used by the Client-DLL! Make sure no server-specific code is included!
    /// </summary>
    public class VDAdapterConfigProxyBase : IVDAdapterAdminConfig, IVDMappingAdminConfig, IVDKeepAlive
    {
        // ************************
        // *** PROTECTED MEMBERS ***
        // ************************
        protected IVDAdapterConfig m_adapterConfig;
        /// <summary>
        /// Stays null until AssignAdapter is called, and RenewTimeToLive skips it in that case; the
        /// proxy itself never reads it except through GetAdapter.
        /// </summary>
        private IVDAdapter m_adapter;

        // **********************
        // *** PUBLIC METHODS ***
        // **********************
        public VDAdapterConfigProxyBase()
        {
        }

        /// <summary>
        /// Ignores both GUIDs and changes no state; the wrapped objects come only from
        /// AssignAdapterConfig and AssignAdapter.
        /// </summary>
        public void Init(ATGuid a_vdGuid, ATGuid a_adapterGuid)
        {
        }

        #region IVDAdapterConfigInit Members

        // **********
        // *** GetAdapterConfig
        // **********
        public IVDAdapterConfig GetAdapterConfig()
        {
            // Returns the stored configuration, or null before AssignAdapterConfig has run; both
            // protected cast helpers and RenewTimeToLive go through this method.
            return m_adapterConfig;
        }

        #endregion

        #region IVDAdapterAdminConfig Members

        /// <summary>
        /// This and every following property read and write straight through to the assigned
        /// configuration. The proxy caches nothing, so each get asks the configuration again.
        /// </summary>
        public ATGuid Guid
        {
            get { return this.GetAdapterAdminConfig().Guid; }
        }

        public ATGuid VDirGuid
        {
            get { return this.GetAdapterAdminConfig().VDirGuid; }
        }

        public string AdapterType
        {
            get { return this.GetAdapterAdminConfig().AdapterType; }
        }

        /// <summary>
        /// State has no setter on the proxy, so it can only be read through here.
        /// </summary>
        public VDAdapterConfigState State
        {
            get { return this.GetAdapterAdminConfig().State; }
        }

        public string Name
        {
            get { return this.GetAdapterAdminConfig().Name; }

            set { this.GetAdapterAdminConfig().Name = value; }
        }

        public string DisplayName
        {
            get { return this.GetAdapterAdminConfig().DisplayName; }

            set { this.GetAdapterAdminConfig().DisplayName = value; }
        }

        public string Description
        {
            get { return this.GetAdapterAdminConfig().Description; }

            set { this.GetAdapterAdminConfig().Description = value; }
        }

        public VDAccessControlList Acl
        {
            get { return this.GetAdapterAdminConfig().Acl; }
            set { this.GetAdapterAdminConfig().Acl = value; }
        }

        public ATGuid DialParamGuid
        {
            get { return this.GetAdapterAdminConfig().DialParamGuid; }
            set { this.GetAdapterAdminConfig().DialParamGuid = value; }
        }

        public bool Autostart
        {
            get { return this.GetAdapterAdminConfig().Autostart; }
            set { this.GetAdapterAdminConfig().Autostart = value; }
        }

        public VDAdapterCache Cache
        {
            get { return this.GetAdapterAdminConfig().Cache; }
            set { this.GetAdapterAdminConfig().Cache = value; }
        }

        public string Classification
        {
            get { return this.GetAdapterAdminConfig().Classification; }

            set { this.GetAdapterAdminConfig().Classification = value; }
        }

        public int Priority
        {
            get { return this.GetAdapterAdminConfig().Priority; }

            set { this.GetAdapterAdminConfig().Priority = value; }
        }


        public bool UseFuzzySearch
        {
            get { return this.GetAdapterAdminConfig().UseFuzzySearch; }

            set { this.GetAdapterAdminConfig().UseFuzzySearch = value; }
        }

        /// <summary>
        /// The hash is computed by the wrapped configuration, not from this proxy object.
        /// </summary>
        public int GetConfigHashCode()
        {
            return this.GetAdapterAdminConfig().GetConfigHashCode();
        }

        /// <summary>
        /// Passes Dispose on to the wrapped configuration instead of releasing only the proxy.
        /// VDAdapterConfigProxyBaseEx overrides this to deinitialize the configuration instead.
        /// </summary>
        public virtual void Dispose()
        {
            this.GetAdapterAdminConfig().Dispose();
        }

        #endregion

        #region IVDMappingAdminConfig Members

        /// <summary>
        /// Although it sits with the mapping members, this property goes through
        /// GetAdapterAdminConfig, so it is the admin-config interface that must carry it.
        /// </summary>
        public string DbApplicaton
        {
            get { return this.GetAdapterAdminConfig().DbApplicaton; }
            set { this.GetAdapterAdminConfig().DbApplicaton = value; }
        }

        /// <summary>
        /// Each mapping member passes its key, SID or column arguments through unchanged via
        /// GetMappingAdminConfig. Nothing is validated here, so an unknown key produces whatever
        /// the configuration returns or throws.
        /// </summary>
        public string[] GetMappingKeys()
        {
            return this.GetMappingAdminConfig().GetMappingKeys();
        }

        public VDMapping GetCurrentMapping(string a_mappingKey)
        {
            return this.GetMappingAdminConfig().GetCurrentMapping(a_mappingKey);
        }

        public void SetCurrentMapping(string a_mappingKey, VDMapping a_mapping)
        {
            this.GetMappingAdminConfig().SetCurrentMapping(a_mappingKey, a_mapping);
        }

        public void VerifyMapping(string a_mappingKey, VDMapping a_mapping)
        {
            this.GetMappingAdminConfig().VerifyMapping(a_mappingKey, a_mapping);
        }

        public VDMapping GetDefaultMapping(string a_mappingKey)
        {
            return this.GetMappingAdminConfig().GetDefaultMapping(a_mappingKey);
        }

        public IVDColumn[] GetSourceColumns(string a_mappingKey, string a_sid)
        {
            return this.GetMappingAdminConfig().GetSourceColumns(a_mappingKey, a_sid);
        }

        public bool CanCreateNewSourceColumns(string a_mappingKey)
        {
            return this.GetMappingAdminConfig().CanCreateNewSourceColumns(a_mappingKey);
        }

        public IVDColumn CreateNewSourceColumn(string a_mappingKey, string a_displayName, string a_id)
        {
            return this.GetMappingAdminConfig().CreateNewSourceColumn(a_mappingKey, a_displayName, a_id);
        }

        public IVDColumn[] GetDestinationColumns(string a_mappingKey, string a_sid)
        {
            return this.GetMappingAdminConfig().GetDestinationColumns(a_mappingKey, a_sid);
        }

        public bool CanCreateNewDestinationColumns(string a_mappingKey)
        {
            return this.GetMappingAdminConfig().CanCreateNewDestinationColumns(a_mappingKey);
        }

        public IVDColumn CreateNewDestinationColumn(string a_mappingKey, string a_displayName, string a_id)
        {
            return this.GetMappingAdminConfig().CreateNewDestinationColumn(a_mappingKey, a_displayName, a_id);
        }

        public bool AllowMultiSourceBindings(string a_mappingKey)
        {
            return this.GetMappingAdminConfig().AllowMultiSourceBindings(a_mappingKey);
        }

        /// <summary>
        /// The proxy keeps no reading position, so any state between InitializeSourceDataConnection
        /// and later GetNextSourceData calls lives in the configuration.
        /// </summary>
        public bool InitializeSourceDataConnection(string a_mappingKey)
        {
            return this.GetMappingAdminConfig().InitializeSourceDataConnection(a_mappingKey);
        }

        public VDRecord GetNextSourceData(string a_mappingKey, string a_sid)
        {
            return this.GetMappingAdminConfig().GetNextSourceData(a_mappingKey, a_sid);
        }

        public VDTransferer GetSourceDataTransferer(string a_mappingKey)
        {
            return this.GetMappingAdminConfig().GetSourceDataTransferer(a_mappingKey);
        }

        #endregion

        #region IVDKeepAlive Members

        public void RenewTimeToLive()
        {
            // The configuration is renewed before the adapter. Both share one try block, so an
            // exception from the configuration also skips the adapter renewal.
            try
            {
                // Achtung: Wir sind auch beim Client im Spiel, wo es keine Adapter gibt!
                IVDKeepAlive adapterConfig = this.GetAdapterConfig() as IVDKeepAlive;
                // The as-cast yields null when no configuration has been assigned, so an
                // unassigned proxy simply skips this step instead of throwing.
                if (adapterConfig != null)
                {
                    adapterConfig.RenewTimeToLive();
                }

                IVDKeepAlive adapter = this.GetAdapter() as IVDKeepAlive;
                if (adapter != null)
                {
                    adapter.RenewTimeToLive();
                }
            }
            catch // Fehler muessen unterdrueckt werden, sonst stirbt der Remoting-Sponsor
            {
            }
        }

        #endregion

        /// <summary>
        /// All three interface checks run before anything is stored, so a rejected argument leaves
        /// any earlier configuration in place. A null argument fails the first is-check and raises
        /// ArgumentException.
        /// </summary>
        public virtual void AssignAdapterConfig(IVDAdapterConfig a_adapterConfig)
        {
            if (!(a_adapterConfig is IVDAdapterAdminConfig))
            {
                throw new ArgumentException("a_adapterConfig implementiert nicht IVDAdapterAdminConfig", "a_adapterConfig");
            }

            if (!(a_adapterConfig is IVDMappingAdminConfig))
            {
                throw new ArgumentException("a_adapterConfig implementiert nicht IVDMappingAdminConfig", "a_adapterConfig");
            }

            if (!(a_adapterConfig is IVDKeepAlive))
            {
                throw new ArgumentException("a_adapterConfig implementiert nicht IVDKeepAlive", "a_adapterConfig");
            }

            m_adapterConfig = a_adapterConfig;
        }

        /// <summary>
        /// A null argument fails the first is-check and throws, so once m_adapter is set it cannot
        /// be cleared through this method.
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

        /// <summary>
        /// m_adapterConfig is protected, so a subclass that writes it directly bypasses the
        /// interface checks, and a mismatched object then fails here with InvalidCastException. A
        /// null configuration passes through as null.
        /// </summary>
        protected IVDAdapterAdminConfig GetAdapterAdminConfig()
        {
            return (IVDAdapterAdminConfig) this.GetAdapterConfig();
        }

        protected IVDMappingAdminConfig GetMappingAdminConfig()
        {
            return (IVDMappingAdminConfig) this.GetAdapterConfig();
        }

        public IVDAdapter GetAdapter()
        {
            return m_adapter;
        }

        /// <summary>
        /// These defaults touch neither wrapped object: Initialize always reports success and
        /// IsDisposed always reports false. VDAdapterConfigProxyBaseEx overrides all four to reach
        /// the configuration.
        /// </summary>
        public virtual void Delete()
        {
        }

        public virtual bool Initialize()
        {
            return true;
        }

        public virtual void Deinitialize()
        {
        }

        public virtual bool IsDisposed()
        {
            return false;
        }
    }
}
