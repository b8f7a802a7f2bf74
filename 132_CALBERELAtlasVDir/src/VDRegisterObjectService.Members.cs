using Unity;

namespace CALBEREL.Atlas.VDir {
    /// <summary>
    /// Client mode: registers the client-mode proxy factory and services.
    /// </summary>
    public partial class VDRegisterObjectService {
        /// <summary>
        /// The vdir configuration handling object given by Init.
        /// </summary>
        public object VDConfig { get; private set; }

        public void Init(object a_vdConfig) {
            VDConfig = a_vdConfig;
        }

        public void Register(IUnityContainer a_serverObjectConfiguration, IUnityContainer a_clientObjectConfiguration) {
            foreach (var container in new[] { a_serverObjectConfiguration, a_clientObjectConfiguration }) {
                if (container == null) {
                    continue;
                }
                container.RegisterType<IVDProxyFactory, VDProxyFactory>();
                container.RegisterType<IVDAdapterServices, VDAdapterServices>();
                container.RegisterType<IVDEndpointServices, VDEndpointServices>();
            }
        }
    }
}
