/*
 * Forwards endpoint type listing and endpoint and config creation to the endpoint factory service
 * from VDirModeServices, which is fetched again on every call. When no factory is available, the
 * type list comes back empty and both create methods return null, so callers must handle a null
 * endpoint or config.
 */
using System.Collections;
using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.Endpoint
{
    /// <summary>
    ///     Helper class to create new Endpoint
    /// </summary>
    internal static class EndpointFactory
    {
        public static ArrayList GetEndpointTypes(ATProductCALBEREL a_product)
        {
            IVDEndpointFactory serviceAccessor = VDirModeServices.GetEndpointFactory();
            if (serviceAccessor == null)
            {
                // An empty list rather than null lets callers enumerate the types without a null
                // check.
                return new ArrayList();
            }
            return serviceAccessor.GetEndpointTypes(a_product);
        }

        public static VDEndpointConfigBase CreateEndpointConfig(string a_type, IVDVirtualDirectory a_vd)
        {
            IVDEndpointFactory serviceAccessor = VDirModeServices.GetEndpointFactory();
            if (serviceAccessor == null)
            {
                return null;
            }
            return serviceAccessor.CreateEndpointConfig(a_type, a_vd);
        }

        public static VDEndpointBase CreateEndpoint(string a_type, IVDVirtualDirectory a_vd)
        {
            IVDEndpointFactory serviceAccessor = VDirModeServices.GetEndpointFactory();
            if (serviceAccessor == null)
            {
                return null;
            }
            return serviceAccessor.CreateEndpoint(a_type, a_vd);
        }
    }
}
