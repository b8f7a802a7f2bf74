/*
 * Implements IVDAdapterServices; the setter's empty body leaves the passed config unchanged.
 */
namespace CALBEREL.Atlas.VDir {
    public class VDAdapterServices : IVDAdapterServices {
        public void SetXpsUserDefaultConfig(CALBEREL.Atlas.VDir.Adapter.IVDAdapterConfig a_xpsUserEndpoint) {
        }
    }
}
