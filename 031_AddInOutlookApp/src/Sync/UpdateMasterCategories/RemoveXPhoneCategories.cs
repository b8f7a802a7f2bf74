/*
 * Deletes every category whose name starts with '@' from the current Outlook profile through the
 * Redemption wrapper. It creates MAPIUtils, reads the current profile name, creates an RDO
 * session, logs on with that profile, reads the category names, and removes each marked one. Each
 * Try_ step up to logon stops the method when it returns false. Those failures go to the add-in
 * logger as warnings, not to Out_Log_Error. The COM objects are released in finally on every path.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;

namespace AddinOutlookApp.Sync.UpdateMasterCategories
{
    internal class RemoveXPhoneCategories
    {
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        private const string LogPrefix = "AddinOutlookApp.Sync.RemoveXPhoneCategories";

        public void In_ExecuteRedemption()
        {
            object rdoSession = null;
            object rdmpMapiUtils = null;
            object categories = null;
            string profile = string.Empty;

            try
            {
                // Each Try_ call hands its result to the first lambda and any exception to the
                // second. A false return ends the method early, and finally still releases
                // whatever was created.
                if (!Redemption.Try_MAPIUtils_Create(x => rdmpMapiUtils = x, ex => { AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex); })) { return; }
                if (!Redemption.Try_MAPIUtils_GetCurrentProfileName(rdmpMapiUtils, x => profile = x, ex => { AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex); })) { return; }
                if (string.IsNullOrEmpty(profile))
                {
                    AddinModule.CurrentInstance.DI.GetLogger().WARNING("No current Outlook profile");
                    return;
                }

                // LogOn
                if (!Redemption.Try_RDOSession_Create(x => rdoSession = x, ex => { AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex); })) { return; }
                if (!Redemption.Try_RDOSession_Logon(rdoSession, profile, ex => { AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex); })) { return; }
                // The return value is not checked. If reading the names fails, categories stays
                // null and the type test below skips the removal loop.
                Redemption.Try_MAPIUtils_GetCategoryNames(rdoSession, x => categories = x, ex => { AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex); });

                // Only a List<string> result is processed. Any other object type removes nothing.
                if (categories is List<string> olCategories)
                {
                    Out_Log_Debug?.Invoke("AddinOutlookApp.Sync.RemoveXPhoneCategories ### Existing olCategories: ###");
                    foreach(string olCategory in olCategories)
                    {
                        // Empty entries are skipped so that olCategory[0] cannot go out of range.
                        if(String.IsNullOrEmpty(olCategory))
                        {
                            continue;
                        }
                        if(olCategory[0] == '@')
                        {
                            Redemption.Try_MAPIUtils_RemoveCategory(rdoSession, olCategory, ex => { AddinModule.CurrentInstance.DI.GetLogger().WARNING(ex); });
                            // This debug line is written after the removal call whatever that call
                            // reported.
                            Out_Log_Debug?.Invoke("AddinOutlookApp.Sync.RemoveXPhoneCategories Removed category '" + olCategory+ "'");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix} Exception: {ex}");
            }
            finally
            { 
                // Releases the session, the MAPIUtils object and the category result together,
                // including any that are still null after an early return.
                ATMarshalHelper.ReleaseComObjectSafe(rdoSession, rdmpMapiUtils, categories);
            }
        }
    }
}
