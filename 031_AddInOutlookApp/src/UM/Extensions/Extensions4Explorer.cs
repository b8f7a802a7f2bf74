/*
 * Extension helpers on an Outlook Explorer: reading the current folder's EntryID or name, testing
 * whether the current folder is a given default folder, and getting the explorer's window handle.
 * Both folder readers go through Get_Folder. It fetches CurrentFolder, hands it to a callback,
 * reports failures through an error callback tagged with the caller's name, and releases the
 * folder afterwards.
 */
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using System;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4Explorer
    {

        /// <summary>
        /// Returns an empty string when there is no current folder or reading it fails. Any failure
        /// text goes to out_errMsg.
        /// </summary>
        public static string Get_Folders_EntryID(this Explorer a_olExplorer, Action<String> out_errMsg)
        {
            String entryId = String.Empty;
            Get_Folder(a_olExplorer,
                folder =>
                {
                    entryId = folder.EntryID;
                },
                () => { return "Get_Folders_EntryID"; },
                out_errMsg);
            return entryId;
        }

        public static string Get_Folders_DisplayName(this Explorer a_olExplorer, Action<String> out_errMsg1)
        {
            String displayName = String.Empty;
            Get_Folder(a_olExplorer,
                folder =>
                {
                    displayName = folder.Name;
                },
                () => { return "Get_Folders_DisplayName"; },
                out_errMsg1);
            return displayName;
        }

        /// <summary>
        /// The function name is passed as a Func, so it is only evaluated when an error message is
        /// written. The folder is released in finally, so out_folder must copy out whatever it
        /// needs during the call.
        /// </summary>
        private static void Get_Folder(Explorer a_olExplorer, Action<MAPIFolder> out_folder, Func<String> get_functionName, Action<String> out_errMsg)
        {
            MAPIFolder? oFolder = null;

            try
            {
                oFolder = a_olExplorer.CurrentFolder;
                if (oFolder != null)
                    out_folder(oFolder);
            }
            catch (Exception ex)
            {
                out_errMsg($"Explorer ExtensionMethod '{get_functionName()}' Exception: {ex}");
            }
            finally
            {

                ReleaseComObjectSafe.Execute(oFolder);
            }
        }

        public static bool Folder_Selected(this Explorer a_olExplorer, OlDefaultFolders a_folder, Action<String> out_errMsg)
        {
            MAPIFolder? oFolder = null;
            MAPIFolder? olDefaultFolder = null;
            NameSpace? appSession = null;

            bool retVal = false;

            try
            {
                oFolder = a_olExplorer.CurrentFolder;
                appSession = AddinOutlookApp.AddinModule.CurrentInstance.OutlookApp.Session;
                olDefaultFolder = appSession.GetDefaultFolder(a_folder);

                // Compares EntryIDs, so for OlDefaultFolders.olFolderInbox this is true only while
                // the session's default Inbox is the current folder. A missing folder or an
                // exception leaves the result false.
                if (oFolder != null && olDefaultFolder != null)
                    retVal = oFolder.EntryID == olDefaultFolder.EntryID;
            }
            catch (Exception ex)
            {
                out_errMsg($"Explorer.Folder_Selected for Folder: '{a_folder}' Exception: {ex}");
            }
            finally
            {

                ReleaseComObjectSafe.Execute(oFolder, olDefaultFolder, appSession);
            }

            return retVal;
        }

        /// <summary>
        /// Asks the explorer for its window through the IOLEWindow interface. On any exception
        /// out_Hwnd is not called and nothing is reported.
        /// </summary>
        public static void Get_WindowHandle(this Explorer a_olExplorer, Action<IntPtr> out_Hwnd)
        {
            try
            {
                IntPtr olExplorerWinHandle = IntPtr.Zero;
                ((AddinExpress.MSO.IOLEWindow)a_olExplorer).GetWindow(out olExplorerWinHandle);

                out_Hwnd(olExplorerWinHandle);
            }
            catch (Exception)
            {

            }
        }
    }
}
