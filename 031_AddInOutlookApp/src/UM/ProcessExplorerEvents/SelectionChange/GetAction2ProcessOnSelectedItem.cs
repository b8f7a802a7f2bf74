/*
 * Decides what an explorer selection should trigger and reports it through Out_Action as Nothing,
 * HideUmForms or Process. The outbox folder yields Nothing and an empty selection yields
 * HideUmForms. Otherwise the first selected item's EntryID is compared with
 * m_last_Processed_EntryId, so re-selecting the same item does not trigger processing again. The
 * finally block in In_Execute reports the chosen action on every path inside the try, including
 * the early returns.
 */
using System;
using AddinOutlookApp;
using AddInOutlookApp.UM.Extensions;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.SelectionChange
{
    internal class GetAction2ProcessOnSelectedItem
    {
        private const string LogPrefix = "GetAction2ProcessOnSelectedItem - ";

        /// <summary>
        /// EntryID of the item last reported as Process. It is cleared when nothing is selected, so
        /// the same item counts as new after that.
        /// </summary>
        private string m_last_Processed_EntryId;

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        public event Action<Actions2ProcessOnSelection> Out_Action;

        void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }

        public GetAction2ProcessOnSelectedItem()
        {
            m_last_Processed_EntryId = string.Empty;
        }

        public void In_Execute(Explorer a_olExplorer)
        {
            // A null explorer is reported as Nothing directly, outside the try/finally.
            if (a_olExplorer == null)
            {
                Out_Action?.Invoke(Actions2ProcessOnSelection.Nothing);
                return;
            }

            object objSelectedItem = null;
            var sAction = Actions2ProcessOnSelection.Nothing;

            try
            {
                Fire_Out_Log_Debug("GetAction2ProcessOnSelectedItem - START");

                if (Is_Outbox_Folder(a_olExplorer))
                {
                    Fire_Out_Log_Debug("GetAction2ProcessOnSelectedItem - FINISHED - Current folder is the outbox folder => do not handle SelectionChange");
                    sAction = Actions2ProcessOnSelection.Nothing;
                    return;
                }

                if (Is_Nothing_Selected(a_olExplorer, x => objSelectedItem = x))
                {
                    Fire_Out_Log_Debug("GetAction2ProcessOnSelectedItem - FINISHED - Nothing selected => Hide ADX Forms");
                    sAction = Actions2ProcessOnSelection.HideUmForms;
                    m_last_Processed_EntryId = string.Empty;
                    return;
                }

                // Example: selecting item A gives Process and stores A, and re-selecting A gives
                // Nothing. An empty selection gives HideUmForms and clears the stored id, so
                // selecting A afterwards gives Process again.
                if (Processing_Required(objSelectedItem, x => m_last_Processed_EntryId = x))
                {
                    sAction = Actions2ProcessOnSelection.Process;
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(objSelectedItem);

                Fire_Out_Log_Debug($"{LogPrefix}Returns: '{sAction}'");

                Out_Action?.Invoke(sAction);
            }
        }

        private bool Is_Outbox_Folder(Explorer a_olExplorer)
        {
            MAPIFolder olCurrent = null;
            MAPIFolder olOutbox = null;
            NameSpace olNameSpace = null;
            // Starts as true, so when reading either folder fails the method reports the outbox
            // and In_Execute ends with Nothing.
            var sResult = true;

            try
            {
                olCurrent = a_olExplorer.CurrentFolder;
                olNameSpace = AddinModule.CurrentInstance.OutlookApp.Session;
                olOutbox = olNameSpace.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
                // Folders are compared by EntryID, not by their COM object references.
                sResult = olCurrent.EntryID == olOutbox.EntryID;
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix}Is_Outbox_Folder Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olCurrent, olOutbox, olNameSpace);
            }

            return sResult;
        }

        private bool Is_Nothing_Selected(Explorer a_olExplorer, Action<object> out_selectedItem)
        {
            Selection olSelection = null;
            bool sResult = false;

            try
            {
                olSelection = a_olExplorer.Selection;
                // On an exception the result stays false and no item is handed out.
                // Processing_Required then gets null, fails on GetType, logs and returns false, so
                // the action is Nothing.
                sResult = olSelection == null || olSelection.Count == 0;

                if (sResult == false)
                {
                    out_selectedItem(olSelection[1]);
                }
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix}Is_Nothing_Selected Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olSelection);
            }

            return sResult;
        }

        private bool Processing_Required(object a_selectedItem, Action<string> out_entryId)
        {
            try
            {
                // EntryID is read by late-bound reflection, so any selected item type that exposes
                // an EntryID property works. A type without it throws and ends in the catch with
                // false.
                object objEntryID = a_selectedItem.GetType().InvokeMember("EntryID",
                    System.Reflection.BindingFlags.GetProperty, null, a_selectedItem, new object[] { });
                
                if (objEntryID != null)
                {
                    if (m_last_Processed_EntryId != objEntryID.ToString())
                    {
                        out_entryId(objEntryID.ToString());
                        return true;
                    }

                    Fire_Out_Log_Debug("GetAction2ProcessOnSelectedItem - FINISHED - Unexpected SelectionChange Event: Same EntryID is re-selected. Ignore.");
                }
                else
                {
                    // A null EntryID counts as new and returns true without updating
                    // m_last_Processed_EntryId.
                    return true;
                }
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix}Exception: {e}");
            }

            return false;
        }
    }
}
