/*
 * Coordinates rebuilding Outlook's master category list from the server's appointment patterns.
 * In_Execute needs a live connection. It loads the patterns and asks whether an update is due,
 * either because the registry date differs or because the categories differ. It then requires at
 * least one pattern before calling DoUpdate. DoUpdate removes the '@' categories and recreates
 * them with colors, then stores the server date in the registry so the next check sees no change.
 * All helper log events are forwarded through this class's own events.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using CALBEREL.AddIn.Outlook.Common;
using static CALBEREL.GetUMSettings.Atlas.ClientConnection;
using CALBEREL.AddIn.Common;
using AddInOutlookApp.Sync.UpdateMasterCategories;

namespace AddinOutlookApp.Sync.UpdateMasterCategories
{
    internal class UpdateMasterCategories
    {
        private const string LogPrefix = "AddinOutlookApp.Sync.UpdateMasterCategories";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        /// <summary>
        /// Set while DoUpdate is working and read or written only under m_sync, so overlapping
        /// calls do not rebuild categories at the same time.
        /// </summary>
        private bool m_isRunning;
        private readonly object m_sync = new object();
        /// <summary>
        /// Null counts as false. Only true skips the removal and recreation, and the registry date
        /// is still written in that case.
        /// </summary>
        private bool? m_hasCategoryListOnFirstStart = null;

        private readonly MustUpdateMasterCategoriesByPatternModificatonDate m_mustUpdateMasterCategoriesByPatternModificatonDate;
        private readonly GetValidCategories m_getValidCategories;
        private readonly RemoveXPhoneCategories m_removeXPhoneCategories;
        private readonly CreateOLXPhoneCategories m_createOlXPhoneCategories;
        private readonly UpdateMasterCategoriesHelper m_helper;
        private readonly CheckCategoriesHelper m_checkCategoriesHelper;

        public UpdateMasterCategories(bool? a_hasCategoryList = null)
        {
            this.m_hasCategoryListOnFirstStart = a_hasCategoryList;
            this.m_mustUpdateMasterCategoriesByPatternModificatonDate = new MustUpdateMasterCategoriesByPatternModificatonDate();
            // The lambdas read this.Out_Log_Debug and this.Out_Log_Error when a message arrives,
            // so handlers subscribed after construction still receive the helpers' messages.
            this.m_mustUpdateMasterCategoriesByPatternModificatonDate.Out_Log_Debug += x => this.Out_Log_Debug?.Invoke(x);
            this.m_mustUpdateMasterCategoriesByPatternModificatonDate.Out_Log_Error += x => this.Out_Log_Error?.Invoke(x);

            this.m_checkCategoriesHelper = new CheckCategoriesHelper();
            this.m_checkCategoriesHelper.Out_Log_Error += x => this.Out_Log_Error?.Invoke(x);

            this.m_helper = new UpdateMasterCategoriesHelper();
            this.m_helper.Out_Log_Debug += x => this.Out_Log_Debug?.Invoke(x);
            this.m_helper.Out_Log_Error += x => this.Out_Log_Error?.Invoke(x);

            this.m_removeXPhoneCategories = new RemoveXPhoneCategories();
            this.m_removeXPhoneCategories.Out_Log_Debug += x => this.Out_Log_Debug?.Invoke(x);
            this.m_removeXPhoneCategories.Out_Log_Error += x => this.Out_Log_Error?.Invoke(x);

            this.m_getValidCategories = new GetValidCategories();
            this.m_getValidCategories.Out_Log_Debug += x => this.Out_Log_Debug?.Invoke(x);
            this.m_getValidCategories.Out_Log_Error += x => this.Out_Log_Error?.Invoke(x);

            this.m_createOlXPhoneCategories = new CreateOLXPhoneCategories();
            this.m_createOlXPhoneCategories.Out_Log_Debug += x => this.Out_Log_Debug?.Invoke(x);
            this.m_createOlXPhoneCategories.Out_Log_Error += x => this.Out_Log_Error?.Invoke(x);
        }

        public void In_Execute()
        {
            try
            {
                var cc = ClientConnector;
                if (cc == null || cc.ConnectionStateInfo?.ConnectionState != CALBEREL.Atlas.Connection.ATConnectionState.Connected)
                {
                    return;
                }
                List<string> patterns = this.m_getValidCategories.LoadPatterns();

                // The registry check runs first. The category comparison runs only when the
                // registry check says no and patterns is not null.
                if (this.m_mustUpdateMasterCategoriesByPatternModificatonDate.IsUpdateRequired() || (patterns != null && this.m_checkCategoriesHelper.UpdateRequiredDueToDifferentCategories(patterns)))
                {
                    // Cancelling here leaves the registry untouched, so the next In_Execute call
                    // evaluates the update again.
                    if (SyncModule.UserPresence?.AppointmentPatterns == null || SyncModule.UserPresence.AppointmentPatterns.Count == 0)
                    {
                        this.Out_Log_Debug?.Invoke("AddinOutlookApp.Sync.UpdateMasterCategories no AppointmentPatterns - cancel.");
                        return;
                    }
                    this.DoUpdate(patterns);
                }
            }
            catch (System.Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix} Exception: {ex}");
            }
        }

        private void DoUpdate(List<string> patterns)
        {
            // The lock covers only the flag check and set. A second caller returns at once instead
            // of waiting, and the long work runs outside the lock.
            lock (m_sync)
            {
                if (this.m_isRunning)
                {
                    return;
                }
                this.m_isRunning = true;
            }
            try
            {
                // While forms registration is running, nothing is changed, including the registry
                // date, so a later call retries.
                if (!this.m_helper.IsOLFormsRegistrationRunning())
                {
                    if (!(this.m_hasCategoryListOnFirstStart ?? false))
                    {
                        // The colors are read before RemoveXPhoneCategories runs, while the
                        // existing categories are still present, and are then passed to the
                        // recreation step.
                        List<KeyValuePair<string, OlCategoryColor>> olCategoryColors = m_helper.GetOlCatgeforyColors();
                        this.m_removeXPhoneCategories.In_ExecuteRedemption();
                        this.m_createOlXPhoneCategories.In_ExecuteRedemption(patterns, olCategoryColors);
                    }
                    // Stores the same ToString() form that IsUpdateRequired compares, which marks
                    // this server date as applied.
                    this.m_helper.UpdatePatternLastModificationDateInRegistry(this.m_mustUpdateMasterCategoriesByPatternModificatonDate.GetPatternLastModificationDateUTCFromServer().ToString());
                }
            }
            catch (System.Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix} Exception: {ex}");
            }
            finally
            {
                // The flag is cleared in finally, so an exception in the update does not block
                // every later run.
                lock (m_sync)
                {
                    m_isRunning = false;
                }
            }
        }
    }
}
