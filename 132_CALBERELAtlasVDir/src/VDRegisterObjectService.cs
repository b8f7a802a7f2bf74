namespace CALBEREL.Atlas.VDir {
    public partial class VDRegisterObjectService : IVDRegisterObjectService {
    }
}
