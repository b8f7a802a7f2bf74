namespace CALBEREL.Atlas.VDir {
    public partial class VDProxyFactory : IVDProxyFactory {
    }
}
