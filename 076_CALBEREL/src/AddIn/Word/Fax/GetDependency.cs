using CALBEREL.Atlas.Log;
using CALBEREL.Component.contracts.Fax;
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace CALBEREL.AddIn.Word.Fax
{
    /// <summary>
    /// GetDependency
    /// </summary>
    public class GetDependency
    {      
        /// <summary>
        /// Static, so every GetDependency instance shares it, and each new construction replaces it
        /// with a newly requested logger.
        /// </summary>
        private static IATLog _logger;
        private readonly IGetClientSettings _getClientSettings;
        private readonly IFaxGetSettings _faxGetSettings;
        private readonly IGetUMSettings _getUmSettings;
        private readonly ISendFax _sendFax;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public GetDependency()
        {
            // für den Client ist der user-registry zu nutzen, nicht der statische
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();
            // Requested only after the log manager above has been replaced. Moving this line above
            // that assignment would request the logger before the swap. The category is fixed to
            // Common.
            _logger = ATLogFactory.GetOrCreateClientLog("AddIn.Word.Fax.App",ATLogLevelCategory.Common);
            // Each service is created once here. The getters below return these same instances on
            // every call, never new ones.
            _getClientSettings = new CALBEREL.GetClientSettings.Atlas.GetClientSettings();
            _faxGetSettings = new GetSettings.FaxSettingsExecute();
            _getUmSettings = new CALBEREL.GetUMSettings.Atlas.UMSettingsAtlas();
            _sendFax = new CALBEREL.XpSendDotNet.XpSendDotNet();
        }

        /// <summary>
        /// GetClientSettings
        /// </summary>
        /// <returns>IGetClientSettings</returns>
        public IGetClientSettings GetClientSettings()
        {
            return _getClientSettings;
        }

        /// <summary>
        /// GetLogger
        /// </summary>
        /// <returns>IATLog</returns>
        public IATLog GetLogger()
        {
            return _logger;
        }


        /// <summary>
        /// GetFaxSettings
        /// </summary>
        /// <returns>IFaxGetSettings</returns>
        public IFaxGetSettings GetFaxSettings()
        {
            return _faxGetSettings;
        }

        /// <summary>
        /// GetUMSettings
        /// </summary>
        /// <returns>IGetUMSettings</returns>
        public IGetUMSettings GetUMSettings()
        {
            return _getUmSettings;
        }

        /// <summary>
        /// GetSendFax
        /// </summary>
        /// <returns>ISendFax</returns>
        public ISendFax GetSendFax()
        {
            return _sendFax;
        }


    }
}
