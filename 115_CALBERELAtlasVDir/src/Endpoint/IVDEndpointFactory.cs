/*
 * Declares a factory that lists endpoint types for a product and creates endpoint configurations
 * and endpoints from a type string and a virtual directory.
 */
using System.Collections;

namespace CALBEREL.Atlas.VDir.Endpoint
{
    public interface IVDEndpointFactory
    {
        ArrayList GetEndpointTypes(ATProductCALBEREL a_product);
        VDEndpointConfigBase CreateEndpointConfig(string a_type, IVDVirtualDirectory a_vd);
        VDEndpointBase CreateEndpoint(string a_type, IVDVirtualDirectory a_vd);
    }
}
