using CALBEREL.Atlas.VDir.Endpoint;


namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Dieses Interface ermoeglicht anderen Serverkomponenten Zugriff auf den VDEndpointConfigProxy
    /// </summary>
    public interface IVDEndpointServices
    {
        /// <summary>
        /// Implemented by server components that promote an LDAP endpoint config to be the primary
        /// endpoint.
        /// </summary>
        void SetLdapToPrimaryEndpoint(IVDEndpointConfig a_ldapEndpoint);
    }
}
