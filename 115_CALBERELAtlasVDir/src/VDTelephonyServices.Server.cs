/*
 * Supplies the server-side services object that Init uses when it gets no client configuration.
 */
namespace CALBEREL.Atlas.VDir
{
    public static partial class VDTelephonyServices
    {
        static partial void CreateServerServices(ref IVDTelephonyServices a_services)
        {
            a_services = new VDTelephonyServicesServer();
        }
    }
}
