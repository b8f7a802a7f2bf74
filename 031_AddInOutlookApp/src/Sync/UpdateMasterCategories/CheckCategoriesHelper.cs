/*
 * Checks whether the current mail profile uses any category whose name starts with '@' and whose
 * remainder is not in a given pattern list. It creates a MAPI utilities object, reads the current
 * profile name, logs a session on to that profile, reads the category names and scans them. Any
 * failing step ends the check with false after a warning. The finally block releases whichever COM
 * objects were created, and the result is logged before it is returned.
 */
using CALBEREL.Atlas;
using System;
using System.Collections.Generic;

namespace AddInOutlookApp.Sync.UpdateMasterCategories
{
    internal class CheckCategoriesHelper
    {
        const string LogPrefix = "AddinOutlookApp.Sync.CheckCategoriesHelper";

        /// <summary>
        /// Triggered, when error occured during the process.
        /// </summary>
        public event Action<string> Out_Log_Error;

        /// <summary>
        /// Returns true, if there are categories in use, which are not part of the current pattern set.
        /// </summary>
        public bool UpdateRequiredDueToDifferentCategories(List<string> a_patternList)
        {
            // Declared before the try so the finally block can release whatever was created;
            // objects from steps that never ran stay null.
            object rdoSession = null;
            object rdmpMapiUtils = null;
            object categories = null;
            string profile = string.Empty;

            bool res = false;

            try
            {

                // A null list is reported through the error event and counts as "no update
                // required" instead of throwing.
                if (a_patternList == null)
                {
                    Out_Log_Error?.Invoke(LogPrefix + " a_patternList is null");
                    return false;
                }

                if (!CALBEREL.AddIn.Outlook.Common.Redemption.Try_MAPIUtils_Create(
                   x => rdmpMapiUtils = x,
                   ex => AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return false;
                }

                if (!CALBEREL.AddIn.Outlook.Common.Redemption.Try_MAPIUtils_GetCurrentProfileName(
                        rdmpMapiUtils, x => profile = x, ex => AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(profile))
                {
                    AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().WARNING("No current Outlook profile");
                    return false;
                }

                if (!CALBEREL.AddIn.Outlook.Common.Redemption.Try_RDOSession_Create(
                   x => rdoSession = x,
                   ex => AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return false;
                }

                if (!CALBEREL.AddIn.Outlook.Common.Redemption.Try_RDOSession_Logon(
                   rdoSession, profile, ex => AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex)))
                {
                    return false;
                }
                // The return value is ignored: if no list was produced, the type test below skips
                // the scan and res stays false.
                CALBEREL.AddIn.Outlook.Common.Redemption.Try_MAPIUtils_GetCategoryNames(
                   rdoSession, x => categories = x, ex => AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex));

                if (categories is List<string> catList)
                {
                    foreach (var item in catList)
                    {
                        // Only names with a leading '@' are compared, with the '@' stripped, using
                        // case-sensitive Contains. With pattern list ["Busy"], "@Busy" is
                        // accepted, "@Away" sets res to true, and "Away" or an empty name is
                        // skipped.
                        if (!string.IsNullOrEmpty(item) && item[0] == '@' && !a_patternList.Contains(item.Substring(1)))
                        {
                            res = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only reported, and res keeps the value it had at that point.
                Out_Log_Error?.Invoke(string.Format("{0} Exception: {1}", LogPrefix, ex));
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(rdoSession, rdmpMapiUtils, categories);
            }

            try
            {
                // The log call has its own try so a failing logger cannot replace the computed
                // result.
                AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().INFO("UpdateRequiredDueToDifferentCategories = " + res.ToString());
            }
            catch (Exception)
            {
            }

            return res;
        }
    }
}
