using System;
using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.Adapter
{
    /// <summary>
    /// A running adapter of the engine (a connected data source).
    /// </summary>
    public interface IVDAdapter
    {
        String GetProxyType();

        ATGuid Guid { get; }

        String GetAdapterType();

        string Name { get; }

        string DisplayName { get; }

        VDAdapterState State { get; }

        IVDAdapterAdminConfig GetAdapterConfig();

        Dictionary<string, VDMapping> Mapping { get; }

        VDAccessControlList Acl { get; }

        ATGuid DialParamGuid { get; }

        bool Autostart { get; }

        VDAdapterCache Cache { get; }

        String Classification { get; }

        Int32 Priority { get; }

        bool UseFuzzySearch { get; }

        Int32 IconIndex { get; }
    }

    /// <summary>
    /// The configuration of an adapter as the engine holds it.
    /// </summary>
    public interface IVDAdapterConfig
    {
        /// <summary>
        /// Applies the changed configuration to the running adapter.
        /// </summary>
        void ModifyAdapter();

        VDAdapterSerial GetConfiguration();
    }
}
