/*
 * Static holder for DATEV integration settings, made of plain auto-properties with no logic. Every
 * value is process-wide shared state. Readers see the defaults until a caller sets a value: false
 * for booleans, null for references and Guid.Empty for UserGuid.
 */
using System;
using XPDatevIntegrationInterface;

namespace CALBEREL.XPhone.ViewModel.DatevIntegration
{
    #region XPDatevIntegrationSettingsHelper

    internal static class XPDatevIntegrationSettingsHelper
    {
        #region Properties

        internal static IDatevIntegrationBuddy DatevIntegrationBuddy { get; set; }

        internal static bool DatevEnabled { get; set; }

        internal static bool TransferCallDataExternal { get; set; }

        internal static bool TransferCallDataInternal { get; set; }

        internal static bool TransferOnlyWhenAdressatenIdExists { get; set; }

        internal static bool TransferOnlyWhenDialConnected { get; set; }

        internal static bool AutomaticSubmitionEnabled { get; set; }

        internal static bool AltDataSourceAvailable { get; set; }

        internal static bool AutomaticJournalSubmitionDisabled { get; set; }

        /// <summary>
        /// The array is handed out as stored, so every caller shares its contents.
        /// </summary>
        internal static string[] AltDataSourceNames { get; set; }

        internal static TimeZoneInfo LocalTimeZone { get; set; }

        internal static Guid UserGuid { get; set; }

        #endregion
    }
    
    #endregion
}
