/*
 * Builds the list of appointment pattern names to offer as Outlook categories. It first collects
 * the status GUIDs whose flags lack the desktop-only bit, then keeps each pattern whose status is
 * in that set, except two names skipped case-insensitively. LoadPatterns returns null when the
 * client is not connected or no patterns exist. Otherwise it returns a list that may be empty or,
 * after an exception, only partly filled.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UserPresence;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AddinOutlookApp.Sync.UpdateMasterCategories
{
    internal class GetValidCategories
    {
        const string LogPrefix = "AddinOutlookApp.Sync.UpdateMasterCategories.GetValidCategories";
        /// <summary>
        /// Status flag bit that excludes a status: flags 0x201 masked with 0x200 give 0x200 and the
        /// status is dropped, while 0x001 gives 0 and it is kept.
        /// </summary>
        const int DesktopOnlyFlag = 0x200;

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        internal List<string> LoadPatterns()
        {
            var patternNames = new List<string>();
            // Loaded before the connection check; it catches its own errors and returns an empty
            // list, in which case every pattern is ignored.
            var availableAppointmentStati = LoadStatusList();

            try
            {
                var connectionState = CALBEREL.GetUMSettings.Atlas.ClientConnection.ClientConnector.ConnectionStateInfo.ConnectionState;
                if (ATConnectionState.Connected != connectionState)
                {
                    return null; //cancel
                }

                var appointmentPatterns = SyncModule.UserPresence?.AppointmentPatterns;
                if (null == appointmentPatterns || appointmentPatterns.Count == 0)
                {
                    return null;
                }

                this.Out_Log_Debug?.Invoke($"{LogPrefix} PatternInfos to add to Outlook categories");
                foreach (AUPAppointmentPattern patternInfo in appointmentPatterns)
                {
                    if (availableAppointmentStati.Contains(patternInfo.StatusGuid))
                    {
                        // These two names are excluded even when their status qualifies.
                        if (patternInfo.Name.Equals("Skype Call", StringComparison.OrdinalIgnoreCase) ||
                           patternInfo.Name.Equals("MS Teams", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        patternNames.Add(patternInfo.Name);
                        this.Out_Log_Debug?.Invoke($"ADD -> {patternInfo.Name}");
                    }
                    else
                    {
                        this.Out_Log_Debug?.Invoke($"IGNORE -> {patternInfo.Name}");
                    }
                }
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix}.LoadPatterns() {ex}");
            }
            return patternNames;
        }

        private List<ATGuid> LoadStatusList()
        {
            var statusIds = new List<ATGuid>();

            try
            {
                // Any null link in the chain, or an empty status list, yields an empty result.
                var appointmentStatusList = SyncModule.UserPresence?.SystemCaps?.StatusList;
                if (null == appointmentStatusList || appointmentStatusList.Count == 0)
                {
                    return statusIds;
                }

                foreach (AUPAppointmentStatus status in appointmentStatusList)
                {
                    if (((int)status.Flags & DesktopOnlyFlag) == 0)
                    {
                        statusIds.Add(status.StatusGuid);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix}.LoadStatusList() {ex}");
            }
            return statusIds;
        }
    }
}
