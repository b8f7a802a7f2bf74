using CALBEREL.Atlas.Memento;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Extensions;
using CALBEREL.Atlas.Util;

using CALBEREL.Atlas.Connection.Config;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Interface for implementing the variable configurator
    /// </summary>
    public interface IATVarConfigManager
    {
        /// <summary>
        /// Holt die Beschreibung der Konfigurationsschlüssel
        /// </summary>
        ATArrayList GetVarConfigParamInfo();

        /// <summary>
        /// Prüft die Validität des Values
        /// </summary>
        void ValidateVarConfigValue(string a_name, string a_value);

    }
}
