using System;
using System.Collections.Generic;
using System.Linq;
using AddinOutlookApp;
using AddInOutlookApp.Conference;
using AddInOutlookApp.UM.Extensions;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.EBCPatterns;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents
{
    /// <summary>
    /// Aggregated Outlook explorer events which are converted to Explorer decencies.
    /// </summary>
    partial class ExplorerWrapper
    {
        #region Public events and properties

        /// <summary>
        /// Subscribers receive every log line from the helper objects below, because each helper's
        /// log events are forwarded here.
        /// </summary>
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        private void Fire_Out_Log_Error(string a_msg) { Out_Log_Error?.Invoke(a_msg); }
        private void Fire_Out_Log_Debug(string a_msg) { Out_Log_Debug?.Invoke(a_msg); }

        public ExplorerWrapperStates State { get; private set; }

        /// <summary>
        /// Contains the entry id of the folder which was in this explorer before the close event (Entry id of parent folder in dialog).
        /// </summary>
        public string Folders_EntryID { get; private set; }

        /// <summary>
        /// Contains the name of the folder which was in this explorer before the close event (Name of parent folder in dialog).
        /// </summary>
        public string Folders_DisplayName { get; private set; }

        #endregion // Public events and properties

        #region Member variables, Constructors

        /// <summary>
        /// Every explorer event is handled against this explorer instance, which is fixed at
        /// construction.
        /// </summary>
        private readonly Explorer m_olExplorer;
        private Items m_olItems_From_CurrentFolder;
        private Items m_olItems_Inbox;
        private string m_inboxFolder_EntryId;
        private string m_outboxFolder_EntryId;
        private readonly GetRdmpMsgItemByOlMailItem m_getRdmpMsgItem;
        private readonly ModifyMessage.ModifyMessage m_modifyMessage;
        private readonly FolderSwitch.FolderSwitch m_folderSwitch;
        private readonly SelectionChange.SelectionChange m_selectionChange;
        private readonly OlItemRemove m_itemRemove;
        private readonly SaveFaxChangesInExplorer m_saveFaxChangesInExplorer;
        private TransportMessageHeadersToUserProperties m_smtpheaderToUserProps;
        /// <summary>
        /// Replaced, not appended to, on each selection change, so it only ever holds the voice
        /// mail entry IDs of the latest selection.
        /// </summary>
        private List<string> m_selectedVoiceMails;

        //SerialDisp and Outlook may call OlItems_ItemAdd multiple times with different interfaces for the same mail item without guaranteeing a clear last call.
        //This counter is used by OlItems_ItemAdd and OlItems_ItemChange to filter the multiple calls and decide on the last call. This fixes B.57177.
        private int m_counterAddCalled;
        /// <summary>
        /// Holds the counter passed to the constructor, so log lines from several explorers can be
        /// told apart.
        /// </summary>
        private readonly string m_logPrefix;

        /// <summary>
        /// Leaves every helper null, so an instance built this way can only run code that does not
        /// touch them.
        /// </summary>
        private ExplorerWrapper() { }

        public static ExplorerWrapper Create_4_UnitTests()
        {
            return new ExplorerWrapper();
        }

        public ExplorerWrapper(Explorer a_olExplorer, int a_counter4Log)
        {
            m_olExplorer = a_olExplorer;
            m_logPrefix = $"AddInOutlookApp.UM.ProcessExplorerEvents.ExplorerWrapper#{a_counter4Log} - ";

            m_selectedVoiceMails = new List<string>();
            // Starts empty, so no current folder counts as the Outbox until
            // Process_Read_Outbox_FolderId has read the real ID.
            m_outboxFolder_EntryId = string.Empty;

            State = ExplorerWrapperStates.Created;
            try
            {
                m_modifyMessage = new ModifyMessage.ModifyMessage();
                m_modifyMessage.OutLogDebug += x => Fire_Out_Log_Debug( x);
                m_modifyMessage.OutLogError += x => Fire_Out_Log_Error( x);

                m_folderSwitch = new FolderSwitch.FolderSwitch();
                m_folderSwitch.OutLogDebug += x => Fire_Out_Log_Debug( x);
                m_folderSwitch.OutLogError += x => Fire_Out_Log_Error( x);

                m_selectionChange = new SelectionChange.SelectionChange();
                m_selectionChange.OutLogDebug += x => Fire_Out_Log_Debug( x);
                m_selectionChange.OutLogError += x => Fire_Out_Log_Error( x);
                // Copies the IDs with ToList, so later changes to the source sequence do not
                // affect the list used on item removal.
                m_selectionChange.OutVoiceMailsEntryIDs += x => { m_selectedVoiceMails = x.ToList();};
                m_selectionChange.OutModifyMessage += x =>
                {
                    // The message is processed first and released after, because In_Execute still
                    // needs the COM object.
                    m_modifyMessage.In_Execute(x);
                    ReleaseComObjectSafe.Execute(new object[] { x.Component1 });
                };

                // handle item uid
                m_getRdmpMsgItem = new GetRdmpMsgItemByOlMailItem();
                m_getRdmpMsgItem.Out_Log_Debug += x => Fire_Out_Log_Debug( x);
                m_getRdmpMsgItem.Out_Log_Error += x => Fire_Out_Log_Error( x);
                m_getRdmpMsgItem.Out_RdmptMsgItem_ParentStoreID += x =>
                {
                    // A null message is what GetRdmpMsgItemByOlMailItem reports on failure, so
                    // there is nothing to process or release.
                    if (x.Component1 != null)
                    {
                        m_modifyMessage.In_Execute(x);
                        ReleaseComObjectSafe.Execute(new object[] { x.Component1 });
                    };
                };

                m_itemRemove = new OlItemRemove();
                m_itemRemove.Out_Log_Debug += x => Fire_Out_Log_Debug( x);
                m_itemRemove.Out_Log_Error += x => Fire_Out_Log_Error( x);

                m_saveFaxChangesInExplorer = new SaveFaxChangesInExplorer();
                m_saveFaxChangesInExplorer.Out_Log_Debug += x => Fire_Out_Log_Debug(x);
                m_saveFaxChangesInExplorer.Out_Log_Error += x => Fire_Out_Log_Error(x);

                m_smtpheaderToUserProps = new TransportMessageHeadersToUserProperties();
                m_smtpheaderToUserProps.OutLogDebug += x => Fire_Out_Log_Debug(x);
                m_smtpheaderToUserProps.OutLogError += x => Fire_Out_Log_Error(x);

                m_counterAddCalled = 0;

                // Read once at construction and kept, so the values stay available after the
                // explorer closes.
                Folders_EntryID = m_olExplorer.Get_Folders_EntryID(errMsg => Fire_Out_Log_Error($"{m_logPrefix}Exception: {errMsg}"));
                Folders_DisplayName = m_olExplorer.Get_Folders_DisplayName(errMsg => Fire_Out_Log_Error($"{m_logPrefix}Exception: {errMsg}"));
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{m_logPrefix} FolderSwitch() Exception: {e}");
            }
        }

        #endregion // Member variables, Constructors

        #region Outlook.Items Events

        /// <summary>
        /// Always needed.
        /// This was made as workaround for an Outlook.Explorer.SelectionChange problem 
        /// which gave up after showing voice mails from other accounts
        /// </summary>
        private void Process_Inbox_Event_Registration()
        {
            NameSpace olNameSpace = null;
            MAPIFolder olInboxFolder = null;
            try
            {
                // The lambda also stores the Inbox entry ID, which Is_Current_Folder_Inbox needs
                // later to avoid attaching Inbox events twice.
                bool success = Try_GetOlItems(
                    ()=>
                    {
                        olNameSpace = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                        olInboxFolder = olNameSpace.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
                        m_inboxFolder_EntryId = olInboxFolder.EntryID;
                        return olInboxFolder;
                    },
                    x => m_olItems_Inbox = x);

                // If the Items collection could not be obtained, no events are attached, and the
                // Inbox gets no item events from this wrapper.
                if (!success)
                {
                    return;
                }
                
                OlItems_Events_Attach(m_olItems_Inbox);
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{m_logPrefix}Process_Inbox_Event_Registration Exception: {e}");
            }
            finally
            {
                // The namespace and folder can be released here, because only the Items collection
                // is kept and it is held in m_olItems_Inbox.
                ReleaseComObjectSafe.Execute(new object[]
                {
                    olNameSpace,
                    olInboxFolder
                });
            }
        }

        /// <summary>
        /// Determines needed for:
        /// fire ItemAdd only in Inbox
        /// </summary>
        private void Process_Read_Outbox_FolderId()
        {
            NameSpace olNameSpace = null;
            MAPIFolder olOutboxFolder = null;
            try
            {
                olNameSpace = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                olOutboxFolder = olNameSpace.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
                // Until this succeeds the ID stays empty, and Is_Current_Folder_Outbox then always
                // returns false.
                m_outboxFolder_EntryId = olOutboxFolder.EntryID;
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{m_logPrefix}Process_Read_Outbox_FolderId Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[]
                {
                    olNameSpace,
                    olOutboxFolder
                });
            }
        }

        /// <summary>
        /// !!! Dont know if this function is used. No problem if not.
        /// </summary>
        /// <remarks>!!! OlItems_ItemAdd called after previous folder changing. We can't save changes in previous voiceMail. We need add handler for this event.</remarks>
        private void _olExplorer_BeforeFolderSwitch(object NewFolder, ref bool Cancel)
        {
            Fire_Out_Log_Debug($"{m_logPrefix}_olExplorer_BeforeFolderSwitch");

            m_saveFaxChangesInExplorer.In_Execute();
        }

        private void _olExplorer_SelectionChange()
        {
            Fire_Out_Log_Debug($"{m_logPrefix}_olExplorer_SelectionChange START");
            try
            {
                m_selectionChange.In_Execute(m_olExplorer);
            }
            finally
            {
                Fire_Out_Log_Debug($"{m_logPrefix}_olExplorer_SelectionChange FINISHED");
            }
        }

        /// <summary>
        /// The SelectionChange-Event on the Explorer does not fire anymore if a previously selected Voicemail is "unselected" by switching to a different folder.
        /// To be able to determine whether the user has left a CPC-XF-VoiceMail or not we need this FolderSwitch-Event.
        /// </summary>
        private void _olExplorer_FolderSwitch()
        {
            Fire_Out_Log_Debug($"{m_logPrefix}_olExplorer_FolderSwitch START - Explorer: '{m_olExplorer.Caption}'");
            try
            {
                // Runs before the Items events are re-registered, so the folder-switch processing
                // happens before the new folder's items are hooked.
                m_folderSwitch.In_Execute();

                Process_OlItems_From_CurrentFolder_Event_Registration();
            }
            finally
            {
                Fire_Out_Log_Debug($"{m_logPrefix}_olExplorer_FolderSwitch FINISHED");
            }
        }

        private void Process_OlItems_From_CurrentFolder_Event_Registration()
        {
            MAPIFolder olFolder = null;
            // The old collection's events are detached and the collection released first, so no
            // handlers stay attached to the folder being left.
            OlItems_From_CurrentFolder_Events_Detach();
            OlItems_From_CurrentFolder_ReleaseComObject();

            olFolder = m_olExplorer.CurrentFolder;
            string currentFolder_EntryId = olFolder.EntryID;
            // Try_GetOlItems releases olFolder in its finally block, so its EntryID has to be read
            // before this call.
            if (!Try_GetOlItems(() => olFolder, x => m_olItems_From_CurrentFolder = x))
            {
                return;
            }

            // The Inbox items are already hooked through Process_Inbox_Event_Registration;
            // attaching them again would run each handler twice per event.
            if (Is_Current_Folder_Inbox(currentFolder_EntryId))
            {
                return;
            }

            OlItems_Events_Attach(m_olItems_From_CurrentFolder);
        }

        private void OlItems_From_CurrentFolder_ReleaseComObject()
        {
            ReleaseComObjectSafe.Execute(new object[]
            {
                m_olItems_From_CurrentFolder
            });
            // Set to null so that a second release or detach does nothing.
            m_olItems_From_CurrentFolder = null;
        }

        /// <summary>
        /// Only the Items collection is handed out; the folder from get_folder is always released
        /// here, even when getting Items fails.
        /// </summary>
        private bool Try_GetOlItems(Func<MAPIFolder> get_folder, Action<Items> out_olItems)
        {
            bool success = false;
            MAPIFolder olFolder = null;
            try
            {
                olFolder = get_folder();
                out_olItems(olFolder.Items);
                success = true;
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{m_logPrefix}Try_GetOlItem Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[]
                {
                    olFolder
                });
            }

            return success;
        }

        private bool Is_Current_Folder_Inbox(string a_currentFolder_EntryId)
        {
            // An empty ID on either side never counts as a match, so two unknown folders are not
            // treated as the Inbox.
            return !string.IsNullOrEmpty(a_currentFolder_EntryId) && !string.IsNullOrEmpty(m_inboxFolder_EntryId) && a_currentFolder_EntryId == m_inboxFolder_EntryId;
        }

        /// <summary>
        /// OlItems_ItemAdd is fired by Outlook for all new Outlook.Message items
        /// OlItems_ItemAdd is additionally fired by incoming emails independent of whether the folder is open
        /// </summary>
        /// <remarks>
        /// OlItems_Add: this event is not fired in all cases.
        /// Sometimes Outlook starts without firing Items.ItemAdd event for the OutBox folder and other system folders.
        /// And the current explorer (inbox) became to have OutBox items.
        /// </remarks>
        private void _olItems_ItemAdd(object Item)
        {
            Fire_Out_Log_Debug($"{m_logPrefix}_olItems_ItemAdd START _counterAddCalled: '{m_counterAddCalled}'");
            try
            {
                // Raised before any work and lowered in finally, so _olItems_ItemChange skips
                // while any add is in progress, including nested or re-entrant adds.
                m_counterAddCalled++;

                if (Is_Current_Folder_Outbox())
                {
                    Fire_Out_Log_Debug($"{m_logPrefix}_olItems_ItemAdd => Ignore because its the Outbox Folder");
                    return;
                }

                // Headers are copied to user properties before the message is looked up, so later
                // processing can see them.
                m_smtpheaderToUserProps.TryTransportMessageHeadersToUserProperties(Item, true);
                m_getRdmpMsgItem.In_Execute(Item);
            }
            finally
            {
                m_counterAddCalled--;
                Fire_Out_Log_Debug($"{m_logPrefix}_olItems_ItemAdd FINISHED _counterAddCalled: '{m_counterAddCalled}'");
            }
        }

        private bool Is_Current_Folder_Outbox()
        {
            bool result = false;
            MAPIFolder folder = null;
            try
            {
                // A wrapper created for unit tests has no explorer, and the result stays false.
                if (m_olExplorer != null)
                {
                    folder = m_olExplorer.CurrentFolder;
                    if (folder == null)
                    {
                        return result;
                    }

                    string currentFolder_EntryId = folder.EntryID;
                    result = !string.IsNullOrEmpty(currentFolder_EntryId) && !string.IsNullOrEmpty(m_outboxFolder_EntryId) && currentFolder_EntryId == m_outboxFolder_EntryId;
                }
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{m_logPrefix}Is_Current_Folder_Outbox Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[]
                {
                    folder
                });
            }

            return result;
        }

        /// <summary>
        /// OlItems_ItemChange is not fired for all cases (e.g. it is not fired for new emails).
        /// OlItems_ItemChange likely also triggered regularly by Outlook outside of changes when explorer window in focus.
        /// </summary>
        private void _olItems_ItemChange(object Item)
        {
            Fire_Out_Log_Debug($"{m_logPrefix}_olItems_ItemChange START _counterAddCalled: '{m_counterAddCalled}'");

            try
            {
                // A change event raised while an add is still running belongs to that add, so it
                // is dropped to avoid processing the item twice.
                if (m_counterAddCalled > 0)
                {
                    return;
                }

                if (Ignore_ItemChange_Because_Of_RegistryKey())
                {
                    return;
                }
                // The Outbox check is repeated here because change events also come from the Inbox
                // collection, whatever folder is shown.
                if (Is_Current_Folder_Outbox())
                {
                    return;
                }

                m_getRdmpMsgItem.In_Execute(Item);
            }
            finally
            {
                Fire_Out_Log_Debug($"{m_logPrefix}_olItems_ItemChange FINISHED");
            }
        }

        internal bool Ignore_ItemChange_Because_Of_RegistryKey()
        {
            string ignoreItemChange = string.Empty;
            // The key is read again on every change event, so a registry edit takes effect without
            // a restart.
            RegistryAccess.Try_GetValue<string>(Microsoft.Win32.Registry.CurrentUser,
                                      @"Software\CALBEREL\XPhone50\Outlook",
                                      "IgnoreItemChange",
                                      x => ignoreItemChange = x,
                                      errMsg => Fire_Out_Log_Debug($"{m_logPrefix} {errMsg}"));
            if (string.IsNullOrEmpty(ignoreItemChange))
            {
                return false;
            }

            // Only the exact string "1" turns the filter on; "true", "yes" or "01" leave change
            // events processed.
            if (ignoreItemChange != "1")
            {
                return false;
            }

            return true;
        }

        private void _olItems_ItemRemove()
        {
            Fire_Out_Log_Debug($"{m_logPrefix}_olItems_ItemRemove START _counterAddCalled: '{m_counterAddCalled}'");

            try
            {
                // The voice mails checked are the last selection, not the removed item, which the
                // event does not pass in.
                m_itemRemove.In_Execute(m_selectedVoiceMails);
            }
            finally
            {
                Fire_Out_Log_Debug($"{m_logPrefix}_olItems_ItemRemove FINISHED");
            }
        }
        #endregion // Outlook.Items Events

        #region Outlook.Explorer Events

        /// <summary>
        /// Never seen it be fired.
        /// </summary>
        private void _olExplorer_Close()
        {
            Fire_Out_Log_Debug($"{m_logPrefix}_olExplorer_Close");
        }

        #endregion
    }
}
