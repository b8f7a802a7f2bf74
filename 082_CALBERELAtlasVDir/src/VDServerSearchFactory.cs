/*
 * Exports a VDir-provider search factory with priority 100 through MEF. It checks the config and
 * the container, then wraps a search from an inner VDSearchFactory in a VDServerSearchClient.
 * CreateSearch and CreateEdit run the same checks and return the same kind of client, so an edit
 * object can also search, and it supports Add only.
 */
using System;
using System.ComponentModel.Composition;
using CALBEREL.Atlas.VDir.Contacts;
using Unity;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// The export metadata repeats the Provider and Priority properties, so a change to one should
    /// be made to both.
    /// </summary>
    [Export(typeof(IVDCFactory))]
    [ExportMetadata("Provider", VDCProvider.VDir)]
    [ExportMetadata("Priority", 100)]
    public class VDServerSearchFactory : IVDCFactory
    {
        private readonly IVDCFactory _decoratedFactory;
        
        public VDServerSearchFactory()
        {
            // One inner factory per instance is shared with every client created here; the clients
            // use it again in CreateEditAsync.
            _decoratedFactory = new DirectorySearch.VDSearchFactory();
        }

        /// <summary>
        ///     <see cref="IVDCFactoryInfo.Provider"/>
        /// </summary>
        public VDCProvider Provider => VDCProvider.VDir;

        /// <summary>
        ///     <see cref="IVDCFactoryInfo.Priority"/>
        /// </summary>
        public int Priority => 100;

        /// <summary>
        /// <see cref="IVDCFactory.CreateSearch"/>
        /// </summary>
        public IVDCSearch CreateSearch(VDCConfig a_config, IUnityContainer a_unity)
        {
            if (a_config == null)
            {
                throw new ArgumentNullException("Parameter 'VDCConfig' is null");
            }

            if (a_unity == null)
            {
                throw new ArgumentNullException("Parameter 'IUnityContainer' is null");
            }

            // A config for any other provider is rejected, with a message that names both the
            // expected and the actual provider.
            if (a_config.Provider != VDCProvider.VDir)
            {
                throw new ArgumentException(
                    $"Configuration for provider '{Provider}' expected. Configuration for provider '{a_config.Provider}' was passed.");
            }
            
            var search = _decoratedFactory.CreateSearch(a_config, a_unity);
            // The ownership flag keeps its default of false, so disposing the returned client also
            // disposes the inner search.
            return new VDServerSearchClient(a_config, a_unity, search, _decoratedFactory);
        }

        /// <summary>
        /// <see cref="IVDCFactory.CreateEdit"/>
        /// </summary>
        public IVDCEdit CreateEdit(VDCConfig a_config, IUnityContainer a_unity)
        {
            if (a_config == null)
            {
                throw new ArgumentNullException("Parameter 'VDCConfig' is null");
            }

            if (a_unity == null)
            {
                throw new ArgumentNullException("Parameter 'IUnityContainer' is null");
            }


            if (a_config.Provider != VDCProvider.VDir)
            {
                throw new ArgumentException(
                    $"Configuration for provider '{Provider}' expected. Configuration for provider '{a_config.Provider}' was passed.");
            }
            
            var search = _decoratedFactory.CreateSearch(a_config, a_unity);
            // Identical to CreateSearch; the returned client serves as the edit, with Add as its
            // only capability.
            return new VDServerSearchClient(a_config, a_unity, search, _decoratedFactory);
        }
    }
}
