/*
 * Locates the source mail item of a reply or forward and hands it to Out_Original, with logging
 * going through events. The watchdog's recorded entry ID takes precedence, and the explorer
 * selection is the fallback only when no ID is recorded. Exceptions are logged, not thrown, and
 * the explorer and selection are released in every case.
 */
using System;
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.MailItems
{
    /// <summary>
    /// Finds the mail item that a reply or forward was created from: the one its watchdog noted, else the item
    /// selected in the active explorer.
    /// </summary>
    internal class GetOriginalMailItem
    {
        private const string LogPrefix = "GetOriginalMailItem - ";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<Outlook.MailItem> Out_Original;

        public void In_Execute(MailItemWrapperBase a_wrapper)
        {
            Outlook.Explorer olExplorer = null;
            Outlook.Selection olSelection = null;
            try
            {
                Outlook.MailItem olOriginal = null;
                string entryId = null;
                if (AddinModule.CurrentInstance.UmModule.WatchDogs.Try_Get_Original_EntryId(a_wrapper.Get_EntryID(), x => entryId = x))
                {
                    // The as cast gives null when the entry ID names an item that is not a mail
                    // item, which ends in the no-original log below.
                    olOriginal = AddinModule.CurrentInstance.OutlookApp.Session.GetItemFromID(entryId) as Outlook.MailItem;
                }
                else
                {
                    olExplorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                    olSelection = olExplorer?.Selection;
                    if (olSelection != null && olSelection.Count > 0)
                        olOriginal = olSelection[1] as Outlook.MailItem;
                }

                if (olOriginal == null)
                {
                    Out_Log_Debug?.Invoke($"{LogPrefix}no original found");
                    return;
                }
                Out_Original?.Invoke(olOriginal);
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}In_Execute Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olSelection, olExplorer);
            }
        }
    }
}
