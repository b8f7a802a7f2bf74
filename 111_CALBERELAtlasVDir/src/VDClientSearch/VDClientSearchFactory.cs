using System;
using System.ComponentModel.Composition;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using Unity;

namespace CALBEREL.Atlas.VDir.VDClientSearch
{
    /// <summary>
    /// Public start class of the client-side engine. The contact search (094) finds it through MEF
    /// in VDirClientSearch.dll for configurations of the provider VDirClient, which the client
    /// model (113) creates as <see cref="VDClientConfig"/>. Creating a search starts the engine in
    /// this process (shared by all searches, see <see cref="VDClientVDirConfiguration"/>) and
    /// hands the engine's admin configuration back in <see cref="VDClientConfig.VDirAdminConfig"/>,
    /// where the address-book settings (016) pick it up.
    /// </summary>
    [Export(typeof(IVDCFactory))]
    [ExportMetadata("Provider", VDCProvider.VDirClient)]
    [ExportMetadata("Priority", 100)]
    public class VDClientSearchFactory : IVDCFactory
    {
        /// <summary>
        ///     <see cref="IVDCFactoryInfo.Provider"/>; must match the export metadata.
        /// </summary>
        public VDCProvider Provider => VDCProvider.VDirClient;

        /// <summary>
        ///     <see cref="IVDCFactoryInfo.Priority"/>; must match the export metadata.
        /// </summary>
        public int Priority => 100;

        /// <summary>
        /// Starts (or joins) the client engine and returns a search on its COMMANDER endpoint.
        /// Throws when the configuration is not a <see cref="VDClientConfig"/> or the engine cannot
        /// be started; the contact search records the exception as this configuration's init error.
        /// </summary>
        public IVDCSearch CreateSearch(VDCConfig a_config, IUnityContainer a_unity)
        {
            if (a_config == null)
            {
                throw new ArgumentNullException("Parameter 'VDCConfig' is null");
            }

            if (a_config.Provider != VDCProvider.VDirClient)
            {
                throw new ArgumentException(
                    $"Configuration for provider '{Provider}' expected. Configuration for provider '{a_config.Provider}' was passed.");
            }

            var clientConfig = a_config as VDClientConfig;
            if (clientConfig == null)
            {
                throw new ArgumentException($"Configuration of type '{nameof(VDClientConfig)}' expected. '{a_config.GetType().Name}' was passed.");
            }

            return new VDClientSearchClient(clientConfig);
        }

        /// <summary>
        /// The client engine's address books are read-only for the contact search (contacts come
        /// from the local adapters' indexes), so there is no edit interface.
        /// </summary>
        public IVDCEdit CreateEdit(VDCConfig a_config, IUnityContainer a_unity)
        {
            return null;
        }
    }
}
