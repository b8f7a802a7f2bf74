/*
 * Implements IVDEndpointServices; both setters have empty bodies, so calls leave the passed
 * endpoint configs unchanged.
 */
namespace CALBEREL.Atlas.VDir {
    public class VDEndpointServices : IVDEndpointServices {
        public void SetLyncDefaultConfig(CALBEREL.Atlas.VDir.Endpoint.IVDEndpointConfig a_lyncEndpoint) {
        }
        public void SetLdapToPrimaryEndpoint(CALBEREL.Atlas.VDir.Endpoint.IVDEndpointConfig a_ldapEndpoint) {
        }
    }
}
