/*
 * Classifies an Outlook folder as Public, Mailbox or Other by the store provider that holds it.
 * In_Execute wraps the folder in a Redemption MAPI folder and reads its display name, which is
 * used only in log text, and its provider property. It then turns the provider bytes into a hex
 * string through a MAPI utilities object built from the session's MAPIOBJECT, and compares that
 * string with two constants. Any failed step logs and returns, and a null provider also returns,
 * so Out_FolderType is raised only when every step succeeds. The wrapper, utilities object and
 * session are released in the finally block.
 */
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using System;
using MSOutlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.MustCheckFolder
{
    class GetFolderType
    {
        const string LogPrefix = "GetFolderType -";

        /// <summary>
        /// MAPI property tags passed to the field reader; the first yields the provider bytes, the
        /// second the display name.
        /// </summary>
        const int PR_MDB_PROVIDER = 0x34140102;
        const int PR_DISPLAY_NAME = 0x3001001E;
        /// <summary>
        /// Provider identifiers in the hex form that HrArrayToString produces; the first maps to
        /// Public, the second to Mailbox, and any other value to Other.
        /// </summary>
        const string pbExchangeProviderPublicGuid = "78B2FA70AFF711CD9BC800AA002FC45A";
        const string pbMailBoxStorePublicGuid = "5494A1C0297F101BA58708002B2A2517";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<OlFolderTypes> Out_FolderType;

        private void Fire_Out_Log_Error(string a_msg)
        {
                this.Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            this.Out_Log_Debug?.Invoke(a_msg);
        }
      

        public void In_Execute(MSOutlook.MAPIFolder a_olMapiFolder)
        {
            object folder = null;
            object mapiUtils = null;
            MSOutlook.NameSpace olNamespace = null;
            try
            {
                if (!Redemption.Try_MAPIFolder_Create(
                    x => { folder = x; },
                    ex =>
                    {
                        Fire_Out_Log_Error($"{LogPrefix}Try_MAPIFolder_Create Exception: {ex}");
                    }))
                {
                    return;
                }

                // The wrapper must be bound to the Outlook folder before any field can be read
                // from it.
                if (!Redemption.Try_MAPIFolder_SetItem(
                    folder,
                    a_olMapiFolder,
                    ex =>
                    {
                        Fire_Out_Log_Error($"{LogPrefix}Try_MAPIFolder_SetItem Exception: {ex}");
                    }))
                {
                    return;
                }

                object displayName = null;
                // Get display name of folder for user identification
                if (!Redemption.Try_MAPIFolder_GetFieldsValue(
                    folder,
                    PR_DISPLAY_NAME,
                    x => { displayName = x; },
                    ex =>
                    {
                        Fire_Out_Log_Error($"{LogPrefix}Try_MAPIFolder_Fields_GetItemValue Exception: {ex}");
                    }))
                {
                    return;
                }

                // Retrieve PR_MDB_PROVIDER property of folder
                // since msOutlook.Folder.StoreID does return a binary
                // The PR_MDB_PROVIDER property contains the GUID of
                // the MAPI provider that provides the folder. We
                // can use this GUID to determine which type of
                // folder we have
                object provider = null;
                if (!Redemption.Try_MAPIFolder_GetFieldsValue(
                    folder,
                    PR_MDB_PROVIDER,
                    x => { provider = x; },
                    ex =>
                    {
                        Fire_Out_Log_Error($"{LogPrefix}Try_MAPIFolder_Fields_GetItemValue Exception: {ex}");
                    }))
                {
                    return;
                }

                // A folder whose store exposes no provider value gets no type, and no event is
                // raised.
                if (provider == null)
                {
                    return;
                }

                olNamespace = AddinModule.CurrentInstance.OutlookApp.Session;
                // The utilities object is built from the session's underlying MAPI object and is
                // needed only to convert the provider bytes.
                if (!Redemption.Try_MAPIUtils_Create(
                    olNamespace.MAPIOBJECT,
                    x => { mapiUtils = x; },
                    ex =>
                    {
                        Fire_Out_Log_Error($"{LogPrefix} Try_MAPIUtils_Create Exception: {ex}");
                    }))
                {
                    return;
                }

                string providerGuid = string.Empty;
                if (!Redemption.Try_MAPIUtils_HrArrayToString(
                    mapiUtils,
                    provider,
                    x => { providerGuid = x;},
                    ex =>
                    {
                        Fire_Out_Log_Error($"{LogPrefix}Try_MAPIUtils_HrArrayToString Exception: {ex}");
                    }))
                {
                    return;
                }

                // The comparison is exact and case-sensitive, so the converted string must match
                // the constant's hex digits character for character.
                if (providerGuid == pbExchangeProviderPublicGuid)
                {
                    Fire_Out_Log_Debug($"{LogPrefix} Public Folder: {displayName}");
                    Out_FolderType?.Invoke(OlFolderTypes.Public);
                    return;
                }
                if (providerGuid == pbMailBoxStorePublicGuid)
                {
                    Fire_Out_Log_Debug($"{LogPrefix} Mailbox Store: {displayName}");
                    Out_FolderType?.Invoke(OlFolderTypes.Mailbox);
                    return;
                }

                Fire_Out_Log_Debug($"{LogPrefix} Other Store: {displayName}");
                Out_FolderType?.Invoke(OlFolderTypes.Other);
                return;
            }
            catch (Exception e)
            {
                Out_Log_Error($"{LogPrefix} In_Execute Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(folder, mapiUtils, olNamespace);
            }
        }
    }
}
