/*
 * Decides, after an item removal, whether the message waiting indicator should go off. Each entry
 * ID from the last voicemail selection is looked up in the store through a Redemption MAPIUtils
 * object. Only when none of them can be opened any more is the indicator set to Off through the
 * add-in's control object.
 */
using System;
using System.Collections.Generic;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;

namespace AddInOutlookApp.UM.ProcessExplorerEvents
{
    internal class OlItemRemove
    {
        private const string LogPrefix = "OlItemRemove -";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        public void In_Execute(List<string> a_selectedVoiceMails)
        {
            Set_MWI_Depending_On_Existing_VoiceMails(a_selectedVoiceMails);
        }

        /// <summary>
        /// Set MWI-Status to OFF if all VoiceMails were deleted.
        /// </summary>
        void Set_MWI_Depending_On_Existing_VoiceMails(List<string> a_selectedVoiceMails)
        {
            // A null or empty selection means no voicemail was selected, so the indicator is left
            // as it is.
            if (a_selectedVoiceMails == null)
            {
                return;
            }
            if (a_selectedVoiceMails.Count == 0)
            {
                return;
            }
            object mapiUtil = null;
            object existingMailItem = null;
            Microsoft.Office.Interop.Outlook.NameSpace olSession = null;
            int deletedCount = 0;

            try
            {
                olSession = AddinOutlookApp.AddinModule.CurrentInstance.OutlookApp.Session;

                // Stops without touching the indicator if the MAPIUtils object cannot be created
                // from the session.
                if (!Redemption.Try_MAPIUtils_Create(
                    olSession.MAPIOBJECT,
                    x => mapiUtil = x,
                    ex => Out_Log_Error?.Invoke($"{LogPrefix} ItemRemove Try_MAPIUtils_Create Exception: {ex}")))
                {
                    return;
                }

                foreach (string entryID in a_selectedVoiceMails)
                {
                    // Releases the item found in the previous pass before the variable is reused;
                    // the last one is released in the finally block.
                    ReleaseComObjectSafe.Execute(new object[] { existingMailItem });

                    bool errOccured = false;
                    // A failed lookup and a lookup that yields no item both count as deleted; with
                    // three selected IDs of which two are gone and one still opens, the count
                    // reaches 2, not 3, so the indicator stays on.
                    if (!Redemption.Try_MAPIUtils_GetItemFromID(
                        mapiUtil,
                        entryID,
                        x => existingMailItem = x,
                        ex =>
                        {
                            Out_Log_Error?.Invoke($"{LogPrefix} ItemRemove Try_MAPIUtils_GetItemFromID Exception: {ex}");
                        }))
                    {
                        errOccured = true;
                    }
                    else
                        if (existingMailItem == null)
                    {
                        errOccured = true;
                    }

                    // The light is switched off at most once per call, once every selected ID
                    // is found deleted.
                    if (errOccured && ++deletedCount == a_selectedVoiceMails.Count)
                    {
                        Out_Log_Debug?.Invoke($"{LogPrefix} Voicemail deleted => SetMWI = Off");
                        AddinOutlookApp.AddinModule.CurrentInstance.DI.GetControlMWI().In_SetMWI(CALBEREL.Component.contracts.GetUMSettings.MWIStates.Off);
                        return;
                    }
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[]
                {
                    mapiUtil,
                    existingMailItem,
                    olSession
                });
            }
        }
    }
}
