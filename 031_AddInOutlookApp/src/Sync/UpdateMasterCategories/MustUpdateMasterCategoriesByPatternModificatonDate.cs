/*
 * Decides whether the Outlook master categories must be rebuilt. It compares the newest
 * appointment-pattern modification date on the server with a string stored in a registry value
 * under HKCU. A missing key or value forces an update. A default server date prevents one, because
 * that date means the client is not connected, has no patterns, or hit an error. Otherwise the
 * update is required when the two string forms differ. Exceptions are logged and give false.
 */
using System;
using CALBEREL.Atlas.UserPresence;
using static CALBEREL.GetUMSettings.Atlas.ClientConnection;
using Microsoft.Win32;

namespace AddinOutlookApp.Sync.UpdateMasterCategories
{
    internal class MustUpdateMasterCategoriesByPatternModificatonDate
    {
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        private const string Reg_Value = "AppointmentPatternsModificationDateUTC";
        private const string Reg_Key_Outlook = @"Software\CALBEREL\XPhone50\UserPresence\Outlook";

        private const string LogPrefix = "AddinOutlookApp.Sync.MustUpdateMasterCategoriesByPatternModificatonDate";

        /// <summary>
        /// Must update MasterCategories because of AppointmentPatterns's ModificationDateUTC - using registry.
        /// </summary>
        public bool IsUpdateRequired()
        {
            RegistryKey rkBase = null;
            var is_required = false;
            try
            {
                rkBase = Registry.CurrentUser.OpenSubKey(Reg_Key_Outlook);
                if (rkBase == null)
                {
                    return true;
                }

                var value_registry = rkBase.GetValue(Reg_Value);
                if (value_registry == null)
                {
                    return true;
                }

                // Year 1 is the untouched new DateTime() from
                // GetPatternLastModificationDateUTCFromServer. No usable server date means there
                // is nothing to compare, so no update is requested.
                DateTime date_pattern_server = this.GetPatternLastModificationDateUTCFromServer();
                if (date_pattern_server.Year == 1)
                {
                    return false;
                }

                // Both sides are compared as DateTime.ToString() output. The stored value is
                // written by UpdateMasterCategories from the same ToString() call, so identical
                // dates match.
                is_required = date_pattern_server.ToString().Equals(value_registry.ToString()) == false;
                this.Out_Log_Debug?.Invoke($"{LogPrefix} UpdateMasterCategories required = {is_required}");
            }
            catch (Exception ex)
            {
                // An exception thrown before the comparison leaves is_required at false, so errors
                // never trigger a rebuild.
                this.Out_Log_Error?.Invoke($"{LogPrefix} Exception: {ex}");
            }
            finally { rkBase?.Close(); }
            return is_required;
        }

        /// <summary>
        /// Gets the pattern last modification date UTC from server.
        /// </summary>
        internal DateTime GetPatternLastModificationDateUTCFromServer()
        {
            // new DateTime() is year 1. It is returned unchanged when the client is not connected,
            // when there are no patterns, or when an exception occurs. IsUpdateRequired checks for
            // exactly that case.
            DateTime last = new DateTime();
            try
            {
                if (ClientConnector.ConnectionStateInfo.ConnectionState != CALBEREL.Atlas.Connection.ATConnectionState.Connected)
                {
                    return last;
                }

                AUPAppointmentPatternCollection patterns = SyncModule.UserPresence?.AppointmentPatterns;
                if (patterns != null && patterns.Count > 0)
                {
                    foreach (AUPAppointmentPattern p in patterns)
                    {
                        // Keeps the latest ModificationDateUTC. For example, patterns dated 2 and
                        // 5 give 5, whatever their order.
                        if (p.ModificationDateUTC > last)
                        {
                            last = p.ModificationDateUTC;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix} Exception: {ex}");
            }
            return last;
        }
    }
}
