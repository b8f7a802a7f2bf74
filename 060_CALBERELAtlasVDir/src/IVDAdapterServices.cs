using CALBEREL.Atlas.VDir.Adapter;


namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Dieses Interface ermoeglicht anderen Serverkomponenten Zugriff auf den VAdapterConfigProxy
    /// </summary>
    public interface IVDAdapterServices
    {
        /// <summary>
        /// Implemented by server components that provide the default config for XPS users.
        /// </summary>
        void SetXpsUserDefaultConfig(IVDAdapterConfig a_xpsUserEndpoint);
    }
}
