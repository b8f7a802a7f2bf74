/*
 * Restores and persists per-category trace levels in the current user's registry under a base key
 * supplied by the caller. Each category is stored as one value named after its ATLogLevelCategory,
 * and the EnableFileLog and AutoFlush flags are handled alongside. Loading overwrites each
 * LogLevel in the given dictionary, and saving writes the current levels back.
 */
namespace CALBEREL.Atlas.Log
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Microsoft.Win32;

    internal static class ATClientLogManagerConfigurationHelper
    {
        private const string EnableFileLog = "EnableFileLog";
        private const string AutoFlush = "AutoFlush";

        public static void LoadCategoriesFromRegistry(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos, string a_registryBaseKey)
        {
            foreach (var item in a_categoryInfos)
            {
                LoadCategoryFromRegistry(item.Value, a_registryBaseKey);
            }
        }

        private static void LoadCategoryFromRegistry(ATClientLogCategoryInfo a_category, string a_registryBaseKey)
        {
            var defaultLevel = TraceLevel.Off;

            if (a_category.LogLevelCategory == ATLogLevelCategory.Exceptions)
            {
                defaultLevel = TraceLevel.Off;
            }

            // Reads the value named after the category, passing Off as the default.
            var logLevel = ATRegistryHelper.ReadCurrentUser<TraceLevel>(a_registryBaseKey, a_category.LogLevelCategory.ToString(), defaultLevel);

            a_category.LogLevel = logLevel;
        }

        public static void SaveCategoriesInRegistry(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos, string a_registryBaseKey)
        {
            foreach (var item in a_categoryInfos)
            {
                SaveCategoryInRegistry(item.Value, a_registryBaseKey);
            }
        }

        private static void SaveCategoryInRegistry(ATClientLogCategoryInfo a_category, string a_registryBaseKey)
        {
            var logLevel = a_category.LogLevel;

            ATRegistryHelper.WriteCurrentUser(a_registryBaseKey, a_category.LogLevelCategory.ToString(), logLevel);
        }

        /// <summary>
        /// File logging counts as enabled only when the Common category is present and not Off. The
        /// flag is stored as a DWORD 1 or 0 in the 32-bit registry view.
        /// </summary>
        public static void SaveEnableFileLogInRegistry(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos, string a_registryBaseKey)
        {
            bool logFileEnabled = false;
            ATClientLogCategoryInfo common;
            if (a_categoryInfos.TryGetValue(ATLogLevelCategory.Common, out common))
            {
                logFileEnabled = common.LogLevel != TraceLevel.Off;
            }

            int enableFileLog = logFileEnabled ? 1 : 0;
            ATRegistryHelper.WriteCurrentUser(a_registryBaseKey, EnableFileLog, enableFileLog, RegistryView.Registry32, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Only a stored value of exactly 1 turns auto-flush on; 0, which is the default passed to
        /// the read, and any other number leave it off.
        /// </summary>
        public static bool IsAutoFlush(string a_registryBaseKey)
        {
            int autoFlush = ATRegistryHelper.ReadCurrentUser<int>(a_registryBaseKey, AutoFlush, 0);

            return autoFlush == 1;
        }
    }
}
