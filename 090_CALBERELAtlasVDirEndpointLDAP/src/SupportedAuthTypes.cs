/*
 * Holds authentication types as uint powers of two, so several OR into one mask.
 */
namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
    public static class SupportedAuthTypes
    {
        public const uint Anonymous = 1;
        public const uint Simple = 2;
        public const uint XPhone = 4;
        public const uint GSS_SPNEGO = 8;
    }
}
