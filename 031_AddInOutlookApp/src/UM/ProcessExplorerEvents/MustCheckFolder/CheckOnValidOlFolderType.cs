/*
 * Decides whether the folder shown in an Outlook explorer may be monitored. It reads the current
 * folder's EntryID and name, then compares the EntryID with those of the session's default Outbox
 * and Drafts folders. Out_IsValid receives false when the folder data cannot be read or when
 * either default folder matches, and true otherwise. When looking up a default folder fails, the
 * error is logged and no result is raised. Each COM object is released in a finally block once its
 * values have been copied into strings.
 */
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using System;
using MSOutlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.MustCheckFolder
{
    class CheckOnValidOlFolderType
    {
        const string LogPrefix = "CheckOnValidOlFoderType -";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<bool> Out_IsValid;

        private void Fire_Out_Log_Error(string a_msg)
        {
            this.Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            this.Out_Log_Debug?.Invoke(a_msg);
        }

        public void In_Execute(MSOutlook.Explorer a_olExplorer)
        {
            try
            {
                string folderEntryID = string.Empty;
                string folderName = string.Empty;

                // The EntryID and name are copied out through the callback so the folder COM
                // object can be released inside Try_GetFolderData.
                if (!Try_GetFolderData(a_olExplorer, (x, y) => 
                {
                    folderEntryID = x;
                    folderName = y;
                }))
                {
                    Out_IsValid?.Invoke(false);
                    return;
                }

                var isFolder = false;

                // A false return means the lookup threw and was logged; In_Execute then stops
                // without raising Out_IsValid.
                if (!Try_IsFolder(
                    folderEntryID,
                    MSOutlook.OlDefaultFolders.olFolderOutbox,
                    x => isFolder = x))
                {
                    return;
                }
                if (isFolder)
                {
                    Fire_Out_Log_Debug(LogPrefix + " Current folder '" + folderName +
                        "' is the outbox folder => do not monitor folder items!");

                    Out_IsValid?.Invoke(false);
                    return;
                }

                if (!Try_IsFolder(
                    folderEntryID,
                    MSOutlook.OlDefaultFolders.olFolderDrafts,
                    x => isFolder = x))
                {
                    return;
                }
                if (isFolder)
                {
                    Fire_Out_Log_Debug(LogPrefix + " Current folder '" + folderName + 
                        "' is the drafts folder => do not monitor folder items!");
                    Out_IsValid?.Invoke(false);
                    return;
                }

                Fire_Out_Log_Debug(LogPrefix + " do monitor current folder '" + folderName + "'");
                Out_IsValid?.Invoke(true);
                return;

            }
            catch (Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix} In_Execute Exception: {e}");
            }
        }
     
        /// <summary>
        /// Returns true only after the callback has run. On any exception it logs and returns
        /// false, and the folder is released in both cases.
        /// </summary>
        private bool Try_GetFolderData(MSOutlook.Explorer a_olExplorer, Action<string, string> out_FolderEntryID_2_FolderName)
        {
            MSOutlook.MAPIFolder olCurrentFolder = null;
            try
            {

                olCurrentFolder = a_olExplorer.CurrentFolder;
                Fire_Out_Log_Debug(LogPrefix + "Try_GetFolderData FolderName: '" + olCurrentFolder.Name + "' EntryID: '" + olCurrentFolder.EntryID + "'");

                out_FolderEntryID_2_FolderName(olCurrentFolder.EntryID, olCurrentFolder.Name);

                return true;
            }
            catch (Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix} Try_GetFolderData Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olCurrentFolder);
            }

            return false;
        }

        /// <summary>
        /// Compares the two EntryID strings with exact, case-sensitive equality. The session and
        /// default folder objects are released whether or not the lookup succeeds.
        /// </summary>
        private bool Try_IsFolder(string a_folderEntryID,
            MSOutlook.OlDefaultFolders a_olFolder, Action<bool> out_isFolder)
        {
            MSOutlook.NameSpace olNamespace = null;
            MSOutlook.MAPIFolder olFolder = null;

            try
            {
                olNamespace = AddinModule.CurrentInstance.OutlookApp.Session;

                olFolder = olNamespace.GetDefaultFolder(a_olFolder);
                out_isFolder(olFolder.EntryID == a_folderEntryID);
                return true;
            }
            catch (Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix} Try_IsFolder Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olNamespace, olFolder);
            }
            return false;
        }
    }
}
