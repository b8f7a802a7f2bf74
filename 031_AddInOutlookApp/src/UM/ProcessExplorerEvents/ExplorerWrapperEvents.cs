/*
 * Attaches and detaches the explorer's events and the item events of the Inbox and of the current
 * folder. Run is the entry point, and Dispose undoes the same groups. Close is reached through
 * ExplorerEvents_10_Event because the Explorer interop type also has a Close method of the same
 * name. On disposal the current-folder items are detached and then released, and then the Inbox
 * items are detached, released and cleared.
 */
using System;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents
{
    /// <summary>
    /// Attaching and detaching of the explorer and item events that ExplorerWrapper handles.
    /// </summary>
    partial class ExplorerWrapper : IDisposable
    {
        /// <summary>
        /// Hooks the explorer events and the item events of the Inbox and of the current folder.
        /// </summary>
        public void Run()
        {
            m_olExplorer.SelectionChange += _olExplorer_SelectionChange;
            m_olExplorer.FolderSwitch += _olExplorer_FolderSwitch;
            m_olExplorer.BeforeFolderSwitch += _olExplorer_BeforeFolderSwitch;
            ((ExplorerEvents_10_Event)m_olExplorer).Close += _olExplorer_Close;

            // The outbox folder id is read before any item events are registered.
            Process_Read_Outbox_FolderId();
            Process_Inbox_Event_Registration();
            Process_OlItems_From_CurrentFolder_Event_Registration();
        }

        private void OlItems_Events_Attach(Items a_olItems)
        {
            a_olItems.ItemAdd += _olItems_ItemAdd;
            a_olItems.ItemChange += _olItems_ItemChange;
            a_olItems.ItemRemove += _olItems_ItemRemove;
        }

        /// <summary>
        /// Accepts null, so Dispose can call it for an item collection that was never assigned.
        /// </summary>
        private void OlItems_Events_Detach(Items a_olItems)
        {
            if (a_olItems == null)
                return;
            a_olItems.ItemAdd -= _olItems_ItemAdd;
            a_olItems.ItemChange -= _olItems_ItemChange;
            a_olItems.ItemRemove -= _olItems_ItemRemove;
        }

        private void OlItems_From_CurrentFolder_Events_Detach()
        {
            OlItems_Events_Detach(m_olItems_From_CurrentFolder);
        }

        public void Dispose()
        {
            m_olExplorer.SelectionChange -= _olExplorer_SelectionChange;
            m_olExplorer.FolderSwitch -= _olExplorer_FolderSwitch;
            m_olExplorer.BeforeFolderSwitch -= _olExplorer_BeforeFolderSwitch;
            ((ExplorerEvents_10_Event)m_olExplorer).Close -= _olExplorer_Close;

            OlItems_From_CurrentFolder_Events_Detach();
            OlItems_From_CurrentFolder_ReleaseComObject();
            // The Inbox items are detached before their COM object is released and the field is
            // set to null.
            OlItems_Events_Detach(m_olItems_Inbox);
            ReleaseComObjectSafe.Execute(new object[] { m_olItems_Inbox });
            m_olItems_Inbox = null;
        }
    }
}
