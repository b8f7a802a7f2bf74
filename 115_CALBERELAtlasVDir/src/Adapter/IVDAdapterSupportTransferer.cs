/*
 * Exposes read-only descriptive data for an adapter: display and icon values, priority,
 * classification, configuration schema, two identifiers, attribute mappings keyed by string, an
 * LDAP DN and a virtual directory name.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.Adapter
{
    public interface IVDAdapterSupportTransferer
    {
        int IconIndex { get; }
        string Name { get; }
        int Priority { get; }
        string Classification { get; }
        string GetAdapterType();
        VDConfigSchema Schema { get; }
        ATGuid DialParamGuid {get; }
        ATGuid Guid { get; }
        Dictionary<string, CALBEREL.Atlas.VDir.Mapping.VDMapping> Mapping{ get; }
        RfcLdapDN DN { get; }
        string VirtualDirectoryName { get; }
        /// <summary>
        /// This is a string, while IconIndex is an int.
        /// </summary>
        string TrueIconIndex { get; }
        string DisplayName { get; }
    }
}
