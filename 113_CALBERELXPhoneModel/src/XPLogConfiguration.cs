using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// The log levels of the client (per log category) as the log manager keeps them; the server
    /// can enforce verbose logging of the common and the client/server categories.
    /// </summary>
    public class XPLogConfiguration : ATPropertyChangedBase
    {
        public static readonly ATPropertyInfo CategoriesProperty = ATPropertyInfo.Create<XPLogConfiguration>(c => c.Categories);

        [ATSupportPropertyChanged(true)]
        public IReadOnlyDictionary<ATLogLevelCategory, ATClientLogCategoryInfo> Categories
        {
            get => AutoGet<IReadOnlyDictionary<ATLogLevelCategory, ATClientLogCategoryInfo>>();
            private set => AutoSet(value);
        }

        /// <summary>True when the log levels cannot be changed here.</summary>
        public bool IsReadOnly => ATLogManagerBase.Instance?.IsReadOnly ?? true;

        internal void Init()
        {
            Categories = ATLogManagerBase.Instance?.GetConfiguration() ?? ATClientLogCategoryInfoList.CreateList();
        }

        /// <summary>Saves the levels of a_categories.</summary>
        public async Task SaveAsync(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categories)
        {
            var manager = ATLogManagerBase.Instance;
            if (manager == null || manager.IsReadOnly || a_categories == null)
                return;
            await manager.SaveConfigurationAsync(a_categories);
            Categories = a_categories;
        }

        /// <summary>
        /// Applies the server's settings: the enforced categories log verbose, the others are
        /// switched off again.
        /// </summary>
        internal async Task SetLogLevelWithClientData(CCServerSectionClientData a_clientData)
        {
            var manager = ATLogManagerBase.Instance;
            var config = manager?.GetConfiguration();
            if (config == null || a_clientData == null)
                return;
            if (config.TryGetValue(ATLogLevelCategory.Common, out var common))
                common.LogLevel = a_clientData.EnforceClientLogCommon ? TraceLevel.Verbose : TraceLevel.Off;
            if (config.TryGetValue(ATLogLevelCategory.ClientServerCommunication, out var communication))
                communication.LogLevel = a_clientData.EnforceClientLogClientServerCommunication ? TraceLevel.Verbose : TraceLevel.Off;
            await manager.SaveConfigurationAsync(config);
            Categories = config;
        }
    }
}
