using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Endpoint;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Dieses Interface dient zur Erzeugung der verschiedenen Adapter-, Adaptercon-, Endpoint- und Endpointconfig-Proxies im ClientFall
    /// </summary>
    public interface IVDProxyFactory
    {
        /// <summary>
        /// Erzeugt einen Adapterproxy fuer einen bestimmten Adaptertyp
        /// </summary>
        VDAdapterProxyBase CreateAdapterProxy(string a_type);

        /// <summary>
        /// Erzeugt einen Adapterconfigproxy fuer einen bestimmten Adaptertyp
        /// </summary>
        VDAdapterConfigProxyBase CreateAdapterConfigProxy(string a_type);

        /// <summary>
        /// Erzeugt einen Endpointproxy fuer einen bestimmten Endpointtyp
        /// </summary>
        VDEndpointProxyBase CreateEndpointProxy(string a_type);

        /// <summary>
        /// Erzeugt einen Endpointconfigproxy fuer einen bestimmten Endpointtyp
        /// </summary>
        VDEndpointConfigProxyBase CreateEndpointConfigProxy(string a_type);
    }
}
