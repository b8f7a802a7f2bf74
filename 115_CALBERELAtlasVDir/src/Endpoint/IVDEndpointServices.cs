/*
 * Declares endpoint services: looking up an endpoint by name, reading authentication and mapping
 * settings, loading additional interfaces, and counting waits for a commander endpoint.
 */
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.Endpoint
{
    public interface IVDEndpointServices
    {
        /// <summary>
        /// The map is keyed by ATGuid while the lookup is by name; the bool result comes with the
        /// endpoint passed out through a_endPoint.
        /// </summary>
        bool HasEndpoint(IReadOnlyDictionary<ATGuid, VDEndpointBase> a_endPointIdToEndpoint, string a_epName, out VDEndpointBase a_endPoint);

        string EndpointWebClientAuthenticationType { get; }
        void LoadAdditionalInterfaces();
        string CommanderMappingKey { get; }
        int GetCountToWaitFromCommanderEndpoint(VDEndpointBase a_endPoint);
    }
}
