using Unity;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// This interface is provided by the VDir module dlls "VDEngine.dll" and "VDClt.dll"
    /// Implementation of this interface will provide a mapping of object providers and configuration information. 
    /// </summary>
    public interface IVDRegisterObjectService
    {
        /// <summary>
        /// Initializes the Unity registration
        /// </summary>
        /// <param name="a_vdConfig">the vdir configuration handling object</param>
        void Init(object a_vdConfig);

        /// <summary>    
        /// Registers the required adapter services with the object configurations.
        /// </summary>
        /// <param name="a_serverObjectConfiguration">the server side configuration</param>
        /// <param name="a_clientObjectConfiguration">the client side configuration</param>
        void Register(IUnityContainer a_serverObjectConfiguration, IUnityContainer a_clientObjectConfiguration);
    }
}
