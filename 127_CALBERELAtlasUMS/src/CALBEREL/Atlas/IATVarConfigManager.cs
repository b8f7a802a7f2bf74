using CALBEREL.Atlas.Resource;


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
