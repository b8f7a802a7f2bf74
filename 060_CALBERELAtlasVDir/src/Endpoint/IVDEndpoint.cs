using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Endpoint
{
    /// <summary>
    /// A running endpoint of the engine (a consumer of the directory, e.g. the XPhone server).
    /// </summary>
    public interface IVDEndpoint
    {
        string GetProxyType();

        ATGuid Guid { get; }

        string GetEndpointType();

        string Name { get; }

        VDEndpointState State { get; }

        IVDEndpointAdminConfig GetEndpointConfig();

        Dictionary<string, VDMapping> Mapping { get; }

        ATGuid DialParamGuid { get; }

        VDPhoneNumberFormat PhoneNumberFormat { get; }

        bool Autostart { get; }

        int SizeLimit { get; }
    }

    /// <summary>
    /// The configuration of an endpoint as the engine holds it.
    /// </summary>
    public interface IVDEndpointConfig
    {
        VDEndpointSerial GetConfiguration();
    }
}
