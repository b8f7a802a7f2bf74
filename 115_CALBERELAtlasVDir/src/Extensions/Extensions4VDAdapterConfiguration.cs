/*
 * Builds quoted adapter names for log output, adding the display name in front of the name when
 * one is set.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.Extensions
{
    public static class Extensions4VDAdapterConfiguration
    {
        #region Public Extension-Methods

        /// <summary>
        /// Created adapter name for log purposes (with or without displayname).
        /// </summary>
        public static string GetNameForLog<T>(this VDAdapterConfiguration<T> a_config) where T : VDAdapterConfiguration<T>
        {
            return GetNameForLog(a_config.DisplayName, a_config.Name);
        }
        public static string GetNameForLog(string a_displayName, string a_name)
        {
            try
            {
                // Example: display name "Main" and name "ldap1" give 'Main-ldap1'; a blank display
                // name gives 'ldap1'. The catch returns an empty string, so this overload never
                // throws into the logging call.
                return string.IsNullOrWhiteSpace(a_displayName) ? $"'{a_name}'" : $"'{a_displayName}-{a_name}'";
            }
            catch 
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
