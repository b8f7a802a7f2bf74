/*
 * Wraps one Outlook mail item and its inspector for a given UMType, hooking the item's COM events
 * in the constructor and routing them to virtual hooks that subclasses override. A container
 * creates the wrapper, calls one Init_* method to record how the item arose, and later calls
 * Release to unhook events and free the COM object. On open it snapshots subject, body, To and CC
 * and restores a per-type inspector size from the current user's registry. On close it compares
 * the item against that snapshot, then saves silently, asks the user, or discards; it also queues
 * delayed clean-up actions and stores the inspector size. Sending drops resolved-contact entries
 * that no longer match any recipient, and recipient checks reach subscribers only while
 * notification is attached.
 */
using AddInOutlookApp.Common.Extensions;
using AddInOutlookApp.UM;
using AddInOutlookApp.UM.MailItems;
using AddInOutlookApp.UM.ProcessDelayed;
using AddInOutlookApp.UM.UMAddInContactData;
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddInOutlookApp.UM.Extensions;

namespace AddInOutlookApp.UM.MailItems
{
    internal abstract class MailItemWrapperBase
    {
        /// <summary>
        /// Prepended to every log message so entries from this class can be told apart.
        /// </summary>
        private const string LogPrefix = "MailItemWrapperBase - ";
        /// <summary>
        /// Lower bound in pixels for the inspector height; a stored size below it is rejected, and
        /// a current size at or below it is raised to it.
        /// </summary>
        private const int Min_Height = 200;
        private const int Min_Width = 200;

        #region class OrigValue
        /// <summary>
        /// Snapshot of the editable fields taken when the item opens; Item_Close compares the live
        /// item against it to decide whether anything was edited.
        /// </summary>
        private class OrigValues
        {
            private string _subject;
            private string _body;
            private string _to;
            private string _cc;

            /// <summary>
            /// Starts all fields as empty strings so AreValuesChanged can compare them without null
            /// checks even before Init runs.
            /// </summary>
            public OrigValues()
            {
                _subject = string.Empty;
                _body = string.Empty;
                _to = string.Empty;
                _cc = string.Empty;
            }
            /// <summary>
            /// Stores null fields as empty strings. The body loses trailing CR and LF characters,
            /// and a body that is empty after trimming whitespace is stored as empty; for example
            /// "Hi\r\n\r\n" is stored as "Hi".
            /// </summary>
            public void Init(Outlook.MailItem a_mailItem)
            {
                _subject = a_mailItem.Subject ?? string.Empty;
                var body = a_mailItem.Body;
                if (body != null)
                    body = body.TrimEnd(Environment.NewLine.ToCharArray());
                _body = body == null || body.Trim().Length == 0
                    ? string.Empty
                    : body;
                _to = a_mailItem.To ?? string.Empty;
                _cc = a_mailItem.CC ?? string.Empty;
            }
            /// <summary>
            /// Returns true on the first field that differs, checking subject, body, To and CC in
            /// that order; a null live field counts as an empty string.
            /// </summary>
            public bool AreValuesChanged(Outlook.MailItem a_mailItem)
            {
                if (_subject != (a_mailItem.Subject ?? string.Empty))
                    return true;
                // Every "\r\n" is removed from both bodies before comparing, so the snapshot "Hi"
                // and a live body of "Hi\r\n" count as equal.
                if (_body.Replace("\r\n", string.Empty) != (a_mailItem.Body != null ? a_mailItem.Body.Replace("\r\n", string.Empty) : string.Empty))
                    return true;
                // Angle brackets are stripped from the stored To value only; the live To value is
                // compared as it is.
                if (_to.Replace("<", string.Empty).Replace(">", string.Empty) != (a_mailItem.To ?? string.Empty))
                    return true;
                if (_cc != (a_mailItem.CC ?? string.Empty))
                    return true;
                return false;
            }
        }
        #endregion

        #region Inspector Size Helper

        private enum Inspector_Size_Pos
        {
            Width,
            Height
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised from the item's BeforeCheckNames event, and from a To edit under Outlook version
        /// "14.0", but only while m_sendNotification is true.
        /// </summary>
        public event Action<Outlook.MailItem, UMType> Out_BeforeCheckNames;
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        #endregion

        #region fire events to Subclasses/External

        /// <summary>
        /// The null-conditional invoke makes logging a no-op when no listener is attached.
        /// </summary>
        protected void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }
        protected void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        #endregion

        #region Properties

        public Outlook.MailItem Item { get; private set; }
        public Outlook.Inspector Inspector { get; private set; }
        public UMType UMType { get; private set; }
        /// <summary>
        /// Set by the close logic when the snapshot comparison shows an edit, by the To clean-up in
        /// Item_PropertyChange, and by outside code through the public setter; once true, the
        /// snapshot comparison is skipped.
        /// </summary>
        public bool IsChanged { get; set; }
        public bool IsSent { get; set; }
        /// <summary>
        /// Set only by subclasses; Item_Close combines it with Item.Saved to choose between
        /// prompting and closing without a prompt.
        /// </summary>
        protected bool IsSaved { get; set; }
        /// <summary>
        /// Updated from Item.ReceivedTime whenever a "ReceivedTime" property change fires;
        /// Item_Close measures the gap between it and the item's last modification time.
        /// </summary>
        protected DateTime m_lastSavedTime;
        protected MailItemWrappers Container { get; private set; }
        public bool IsReceived { get; private set; }
        public bool IsNew { get; private set; }
        public bool IsDrafts { get; private set; }
        public bool IsReply { get; private set; }
        public bool IsForward { get; private set; }
        public bool IsOpening { get; set; }
        public bool IsClosing { get; set; }
        public bool IsClosed { get; private set; }
        protected bool IsSending { get; private set; }
        /// <summary>
        /// Set by BeforeDelete; PreventOLSaveDlgAndCloseManually consumes it once and then lets the
        /// close proceed instead of forcing a discard.
        /// </summary>
        bool m_deleteRequest;
        /// <summary>
        /// A fresh GUID per wrapper instance, independent of the item's EntryID, so it exists even
        /// before the item has been saved.
        /// </summary>
        public string Id { get; private set; }
        /// <summary>
        /// Close logic appends DeletePermanently here for the container's delayed processing to act
        /// on after the wrapper is released.
        /// </summary>
        public List<ProcessDelayedActions> Additional_Delayed_CleanUp_Actions { get; private set; }
        /// <summary>
        /// Maps each resolved address string to its contact; Add_Recipient keeps the first entry
        /// per key, and Clean_Recipient_List removes stale keys before sending.
        /// </summary>
        private readonly Dictionary<string, UMAddInContact> m_resolvedAdr2UmAddInContact;
        /// <summary>
        /// Exposes the map as a read-only sequence so callers can enumerate entries without adding
        /// or removing them.
        /// </summary>
        public IEnumerable<KeyValuePair<string, UMAddInContact>> ResolvedAdr2UmAddInContact
        {
            get { return m_resolvedAdr2UmAddInContact; }
        }

        private readonly OrigValues m_origValues;
        /// <summary>
        /// Lets a subclass retake the snapshot, so later change detection is measured from the
        /// item's current state rather than from when it opened.
        /// </summary>
        protected void Init_OrigValues()
        {
            m_origValues.Init(Item);
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Hooks the events of the item; Release unhooks them.
        /// </summary>
        protected MailItemWrapperBase(Outlook.Inspector a_inspector, Outlook.MailItem a_item, UMType a_umType, MailItemWrappers a_container)
        {
            // Every field is assigned before events are attached, because a handler may fire as
            // soon as it is hooked and reads Item, UMType and m_origValues.
            Inspector = a_inspector;
            Item = a_item;
            UMType = a_umType;
            Container = a_container;
            Id = Guid.NewGuid().ToString();
            Additional_Delayed_CleanUp_Actions = new List<ProcessDelayedActions>();
            m_resolvedAdr2UmAddInContact = new Dictionary<string, UMAddInContact>();
            m_origValues = new OrigValues();
            Item_Events_Attach(true);
        }

        private void Item_Events_Attach(bool a_attach)
        {
            // The item is cast to the COM event interface so handlers can be added and removed;
            // removing uses the same delegates, so the attach and detach lists must stay in step.
            var events = (Outlook.ItemEvents_10_Event)Item;
            if (a_attach)
            {
                events.Open += Item_Open;
                events.Send += Item_Send;
                events.Close += Item_Close;
                events.PropertyChange += Item_PropertyChange;
                events.CustomPropertyChange += Item_CustomPropertyChange;
                events.BeforeCheckNames += Item_BeforeCheckNames;
                events.AttachmentAdd += Item_AttachmentAdd;
                events.BeforeDelete += OnBeforeDelete;
            }
            else
            {
                events.Open -= Item_Open;
                events.Send -= Item_Send;
                events.Close -= Item_Close;
                events.PropertyChange -= Item_PropertyChange;
                events.CustomPropertyChange -= Item_CustomPropertyChange;
                events.BeforeCheckNames -= Item_BeforeCheckNames;
                events.AttachmentAdd -= Item_AttachmentAdd;
                events.BeforeDelete -= OnBeforeDelete;
            }
        }

        /// <summary>
        /// Called by the container when the wrapper is dropped.
        /// </summary>
        public void Release()
        {
            // Events are unhooked before the COM object is finally released, so no handler runs
            // against a released item; the wrapper must not be used after this call.
            Item_Events_Attach(false);
            ReleaseSpecificObjects();
            FinalReleaseComObject(Item);
        }
        #endregion

        #region resp. Item Events (fired by proxy class)
        /// <summary>
        /// Records the delete request without cancelling it; the flag is read later during close.
        /// </summary>
        private void OnBeforeDelete(object a_item, ref bool a_cancel)
        {
            m_deleteRequest = true;
        }

        #endregion

        #region Init
        /// <summary>
        /// Each Init_* method sets exactly one origin flag, logs all flags, then calls its subclass
        /// hook; Init_New also marks the wrapper as opening.
        /// </summary>
        public void Init_New()
        {
            IsNew = true;
            IsOpening = true;
            Log_Init();
            Init_New_Subclass();
        }
        protected virtual void Init_New_Subclass()
        {
        }
        /// <summary>
        /// Only the received path turns off recipient-check notification, so name checks on a
        /// received item do not reach Out_BeforeCheckNames unless Attach2Notification is called
        /// later.
        /// </summary>
        public void Init_Received()
        {
            IsReceived = true;
            Log_Init();
            DetachFromNotification();
            Init_Received_Subclass();
        }
        protected virtual void Init_Received_Subclass()
        {
        }

        public void Init_Response()
        {
            IsReply = true;
            Log_Init();
            Init_Response_Subclass();
        }
        protected virtual void Init_Response_Subclass()
        {
        }

        public void Init_Forward()
        {
            IsForward = true;
            Log_Init();
            Init_Forward_Subclass();
        }
        protected virtual void Init_Forward_Subclass()
        {
        }

        public void Init_From_Drafts()
        {
            IsDrafts = true;
            Log_Init();
            Init_From_Drafts_Subclass();
        }
        protected virtual void Init_From_Drafts_Subclass()
        {
        }

        /// <summary>
        /// Empty hook for subclasses; nothing shown calls it.
        /// </summary>
        public virtual void Init_Delayed()
        { }
        #endregion Init

        #region Log_Init
        private void Log_Init()
        {
            Fire_Out_Log_Debug($"{LogPrefix} IsNew: '{IsNew}' IsDrafts: '{IsDrafts}' IsReply: '{IsReply}' IsForward: '{IsForward}' IsReceived: '{IsReceived}'");
        }
        #endregion

        #region Set_Controls_Caption
        /// <summary>
        /// Fetches the inspector's form controls through a callback, looks up each control by name,
        /// and sets its Caption from the dictionary value. Every control found, together with the
        /// controls container, is released in finally, even when the lookup throws or the container
        /// is null.
        /// </summary>
        protected void Set_Controls_Caption(Dictionary<string, string> a_ctrlName_ctrlCaption)
        {
            object controls = null;
            List<object> ctrls_2_Set_Caption = new List<object>();
            try
            {
                Inspector.GetFormControls(o => { controls = o; });

                if (controls == null)
                    return;

                // A failure inside Set_Control_Caption is logged there and does not stop the loop,
                // so the remaining captions are still applied.
                a_ctrlName_ctrlCaption.ToList().ForEach(x =>
                                                        controls.GetControlItem(x.Key, ctrl =>
                                                        {
                                                            Set_Control_Caption(ctrl, x.Value);
                                                            ctrls_2_Set_Caption.Add(ctrl);
                                                        }));
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}Set_Controls_Caption Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(ctrls_2_Set_Caption, controls);
            }
        }
        private void Set_Control_Caption(object a_ctrl, string a_caption)
        {
            try
            {
                // The Caption is set by late-bound reflection because the controls arrive as plain
                // objects; a control without a settable Caption only produces a logged error.
                a_ctrl.GetType().InvokeMember("Caption", BindingFlags.SetProperty, binder: null, target: a_ctrl, args: new object[] { a_caption });
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}Set_Control_Caption Exception: {ex}");
            }
        }


        #endregion

        private void Item_Open(ref bool Cancel)
        {
            // The snapshot is taken before the subclass hook runs, so any field the hook changes
            // during open will later count as a user change.
            m_origValues.Init(Item);
            OnItemOpen(ref Cancel);
            Set_Inspector_Size(Item);
        }
        protected virtual void OnItemOpen(ref bool a_cancel)
        { }

        #region Sending
        /// <summary>
        /// Cancels the send when the item has no recipients. Otherwise IsSending stays true while
        /// stale resolved addresses are pruned and the subclass handles the send, and the finally
        /// block resets it even if either step throws.
        /// </summary>
        private void Item_Send(ref bool Cancel)
        {
            Fire_Out_Log_Debug($"{LogPrefix}Item_Send");
            if (!Item.Has_Recipients())
            {
                Fire_Out_Log_Debug($"{LogPrefix}Item_Send - MailItem has no recipients");
                Cancel = true;
                return;
            }

            IsSending = true;
            try
            {
                Clean_Recipient_List();
                OnItemSend(ref Cancel);
            }
            finally
            {
                IsSending = false;
            }
        }
        protected abstract void OnItemSend(ref bool a_cancel);

        /// <summary>
        /// GetOriginalMailItem hands the original item to the Out_Original callback, which sets its
        /// MessageClass and saves it. Errors are logged rather than thrown, and the captured
        /// original is released in finally.
        /// </summary>
        protected void Change_MsgClass_From_Original_MailItem(string a_newMsgClass)
        {
            Outlook.MailItem olOrigMailItem = null;

            try
            {
                GetOriginalMailItem logic = new GetOriginalMailItem();
                logic.Out_Log_Debug += x => Fire_Out_Log_Debug(x);
                logic.Out_Log_Error += x => Fire_Out_Log_Error(x);
                logic.Out_Original += (Outlook.MailItem x) =>
                {
                    olOrigMailItem = x;
                    Fire_Out_Log_Debug($"{LogPrefix}Change_MsgClass_From_Original_MailItem Current: '{olOrigMailItem.MessageClass}' New: '{a_newMsgClass}'");
                    olOrigMailItem.MessageClass = a_newMsgClass;
                    olOrigMailItem.Save();
                    Fire_Out_Log_Debug($"{LogPrefix}Change_MsgClass_From_Original_MailItem MessageClass after change: '{olOrigMailItem.MessageClass}'");
                };
                logic.In_Execute(this);
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}Change_MsgClass_From_Original_MailItem Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olOrigMailItem);
            }
        }

        /// <summary>
        /// Collects the address of each current recipient, then removes every resolved-address key
        /// that contains none of them as a substring. For example, a key "123 (Fax)" is kept while
        /// some recipient address is "123" and removed otherwise.
        /// </summary>
        public void Clean_Recipient_List()
        {
            Outlook.Recipients recipients = null;
            Outlook.Recipient recipient = null;
            var addrList = new List<string>();

            try
            {
                recipients = Item.Recipients;
                // The Recipients collection is indexed from 1; the previous Recipient is released
                // before the next is fetched, and the last one is released in finally.
                for (int i = 1; i <= recipients.Count; i++)
                {
                    ReleaseComObjectSafe.Execute(recipient);
                    recipient = recipients[i];
                    if (recipient.Address != null)
                        addrList.Add(recipient.Address);
                }

                var resolvedAdr_2_Remove = new List<string>();
                foreach (var resolvedAdr2UmAddInContact in m_resolvedAdr2UmAddInContact)
                {
                    bool found = false;
                    foreach (var resolvedAdr in addrList)
                    {
                        // Substring matching means an empty recipient address matches every key,
                        // so no entry is removed while such a recipient exists.
                        if (resolvedAdr2UmAddInContact.Key.Contains(resolvedAdr))
                        {
                            found = true;
                        }
                    }
                    if (!found && !resolvedAdr_2_Remove.Contains(resolvedAdr2UmAddInContact.Key))
                    {
                        resolvedAdr_2_Remove.Add(resolvedAdr2UmAddInContact.Key);
                    }
                }
                // Keys are collected first and removed afterwards because a Dictionary cannot be
                // modified while it is being enumerated.
                resolvedAdr_2_Remove.ForEach(x => m_resolvedAdr2UmAddInContact.Remove(x));

            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix} Clean_Recipient_List Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(recipients, recipient);
            }
        }
        #endregion Sending

        #region Closing
        protected virtual bool IsSentViaOutlook()
        {
            return false;
        }

        /// <summary>
        /// Decides how the closing item is handled. Early returns still run the finally block, so
        /// clean-up, IsClosed and saving the inspector size happen on every path except a Cancel
        /// answer to the save prompt, which clears releaseMgedObj. Only the unchanged, save and
        /// don't-save paths hand the wrapper to the container for asynchronous release.
        /// </summary>
        private void Item_Close(ref bool a_cancel)
        {
            bool releaseMgedObj = true;
            bool releaseFromContainer = false;
            try
            {
                if (IsSentViaOutlook())
                {
                    return;
                }

                Fire_Out_Log_Debug($"{LogPrefix} Item_Close IsSent: '{IsSent}' IsChanged: '{IsChanged}' Item.Saved: '{Item.Saved}'");

                // The modification time is read before the save below, so the later comparison
                // uses the time the item had when closing began.
                var itemLastModTimeTmpSave = Item.LastModificationTime;
                // In this class Change_Focus does nothing, so the save runs only if a subclass
                // override invokes the action.
                Change_Focus(() => Item.Save());//save changes in order to get a right a_mailItem.LastModificationTime on compare

                if (!IsChanged)
                {
                    IsChanged = m_origValues.AreValuesChanged(Item);
                }

                // A subclass may set a_cancel here; the method then returns without prompting,
                // though the finally block still runs.
                OnItemClose_Begin(ref a_cancel);

                if (a_cancel)
                {
                    return;
                }
                else if (IsSent)
                {
                    // A sent item is saved only if it has unsaved changes, and it is not handed
                    // back to the container here.
                    if (!Item.Saved)
                        Item.Save();
                    return;
                }
                else if (!IsChanged)
                {
                    OnItemClose_NothingChanged();
                    // Unchanged items close without Outlook's own save prompt unless a delete was
                    // requested.
                    PreventOLSaveDlgAndCloseManually(ref a_cancel);
                    releaseFromContainer = true;

                    //delete MailItem if new, forwarded or replied but item unchanged
                    if ((IsNew || IsForward || IsReply))
                    {
                        // Only an item that already has an EntryID has been persisted, so only
                        // that item is recorded in the deleted-items store and scheduled for
                        // permanent deletion.
                        if (!string.IsNullOrEmpty(Item.EntryID))
                        {
                            AddinModule.CurrentInstance.UmModule.ProcessDeletedMailItems.In_Save_Data(UMType, Get_EntryID());
                            Item.Save();
                            Additional_Delayed_CleanUp_Actions.Add(ProcessDelayedActions.DeletePermanently);
                        }
                    }
                    return;
                }

                // IsChanged is already true at this point, so the condition reduces to Item.Saved
                // or not IsSaved; the else branch is reached only when the item has unsaved
                // changes and IsSaved is set.
                if (IsChanged && !Item.Saved && !IsSaved ||
                    IsChanged && (Item.Saved || !IsSaved))
                {
                    // when mailitem is changed
                    OnItemClose_BeforeRequestUser2SaveChanges();
                    // Only the time of day is compared. For example, a last modification at
                    // 10:00:00.4 and a last save at 10:00:00.0 give 0.4 s, which saves silently,
                    // while a gap of 2 s leads to the prompt.
                    var ts = itemLastModTimeTmpSave.TimeOfDay - m_lastSavedTime.TimeOfDay;
                    if (ts.TotalSeconds >= 0 && ts.TotalSeconds < 1 && Item.Saved)
                    {
                        Item.RemoveBit_SideEffect_HasScript();
                        OnItemClose_BeforeSaveChanges();
                        Item.Save();
                        if (!Item.Saved)
                            Item.Close(Outlook.OlInspectorClose.olDiscard);
                        OnItemClose_AfterChangesSaved();
                        releaseFromContainer = true;
                    }
                    else
                    {
                        switch (MessageBox.Show(ResX.MsgBox_Question_SaveChanges, ResX.MsgBox_Caption_XPhoneUM, MessageBoxButtons.YesNoCancel))
                        {
                            case DialogResult.Yes:
                                Item.RemoveBit_SideEffect_HasScript();
                                OnItemClose_BeforeSaveChanges();
                                Item.Save();
                                if (!Item.Saved)
                                    Item.Close(Outlook.OlInspectorClose.olDiscard);
                                OnItemClose_AfterChangesSaved();
                                releaseFromContainer = true;
                                break;

                            case DialogResult.No:
                                OnItemClose_DoNotSaveChanges();
                                PreventOLSaveDlgAndCloseManually(ref a_cancel);
                                // Drafts and received items already exist in a folder, so only
                                // other items are saved to obtain an EntryID, queued for permanent
                                // deletion, and recorded in the deleted-items store; the save must
                                // come before Get_EntryID.
                                if (!IsDrafts && !IsReceived)
                                {
                                    Item.Save();//save - force persist EntryID
                                    Additional_Delayed_CleanUp_Actions.Add(ProcessDelayedActions.DeletePermanently);
                                    AddinModule.CurrentInstance.UmModule.ProcessDeletedMailItems.In_Save_Data(UMType, Get_EntryID());//cache this EntryID to prevent receiving the same item back from XPhoneUM gateway server
                                }
                                releaseFromContainer = true;
                                break;

                            case DialogResult.Cancel:
                                a_cancel = true;
                                // Keeps the wrapper fully alive, since the item stays open after
                                // the cancelled close.
                                releaseMgedObj = false;
                                OnItemClose_CloseCanceled();
                                break;
                        }
                    }
                }
                else
                {
                    PreventOLSaveDlgAndCloseManually(ref a_cancel);
                }

                // A forward that was edited and saved but never sent is also queued for permanent
                // deletion.
                if (IsChanged && Item.Saved && IsSaved && IsForward && !IsSent)
                {
                    Additional_Delayed_CleanUp_Actions.Add(ProcessDelayedActions.DeletePermanently);
                }
            }
            finally
            {
                if (releaseFromContainer)
                    Container.StartAsncRelease(this);
                if (releaseMgedObj)
                {
                    OnItemClose_CleanUp();
                    IsClosed = true;
                    Save_Inspector_Size();
                }
            }
        }
        protected virtual void OnItemClose_Begin(ref bool a_cancel)
        {}
        protected virtual void OnItemClose_NothingChanged()
        {}
        protected virtual void OnItemClose_BeforeRequestUser2SaveChanges()
        {}
        protected virtual void OnItemClose_BeforeSaveChanges()
        {}
        protected virtual void OnItemClose_DoNotSaveChanges()
        {}
        protected virtual void OnItemClose_AfterChangesSaved()
        {}
        protected virtual void OnItemClose_CloseCanceled()
        {}
        protected virtual void OnItemClose_CleanUp()
        {}
        #endregion Closing

        #region Inspector Size
        /// <summary>
        /// Writes the size as "width;height", for example "800;600", under the per-type value name;
        /// write errors are logged through the callback.
        /// </summary>
        private void Save_Inspector_Size()
        {
            try
            {
                RegistryAccess.Try_SetValue(
                                Registry.CurrentUser,
                                "Software\\CALBEREL\\XPhone50\\Outlook",
                                Get_RegValName_4_InspectorSize(),
                                $"{Inspector.Width};{Inspector.Height}",
                                (errMg) => Fire_Out_Log_Error($"{LogPrefix}Save_Inspector_Size Err: {errMg}"));
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix} Save_Inspector_Size Exception: {ex}");
            }
        }

        /// <summary>
        /// Any UMType other than Sms and Voice shares the fax value name.
        /// </summary>
        private string Get_RegValName_4_InspectorSize()
        {
            switch (UMType)
            {
                case UMType.Fax:
                    return "InspectorSizeFax";

                case UMType.Sms:
                    return "InspectorSizeSms";

                case UMType.Voice:
                    return "InspectorSizeVoice";

                default:
                    return "InspectorSizeFax";
            }
        }

        /// <summary>
        /// Applies the stored size only if it parses and both dimensions are at least 200. A
        /// missing value, an unparsable value or a size below the minimum instead raises the
        /// current inspector size to the minimum where needed.
        /// </summary>
        private void Set_Inspector_Size(Outlook.MailItem item)
        {
            try
            {
                string val = string.Empty;
                RegistryAccess.Try_GetValue<string>(
                    Registry.CurrentUser,
                    "Software\\CALBEREL\\XPhone50\\Outlook",
                    Get_RegValName_4_InspectorSize(),
                    (x) => val = x,
                    (errMsg) => Fire_Out_Log_Debug($"MailItemWrapperBase - Set_Inspector_Size Err: {errMsg}"));

                if (val == string.Empty)
                {
                    Set_Inspector_Min_Size_If_Required();
                    return;
                }
                int height = int.MaxValue;
                int width = int.MaxValue;

                if (!Try_Parse_Last_Height_And_Width(val, out height, out width))
                {
                    Set_Inspector_Min_Size_If_Required();
                    return;
                }
                if (Is_Last_Height_And_Width_Valid(height, width))
                {
                    Inspector.Height = height;
                    Inspector.Width = width;
                }
                else
                {
                    Set_Inspector_Min_Size_If_Required();
                }
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}Set_Inspector_Size Exception: {ex}");
            }
        }

        /// <summary>
        /// For example, a current width of 150 becomes 200 while a height of 600 is left alone; a
        /// dimension of exactly 200 is written back unchanged.
        /// </summary>
        private void Set_Inspector_Min_Size_If_Required()
        {
            if (Inspector.Width <= Min_Width)
                Inspector.Width = Min_Width;
            if (Inspector.Height <= Min_Height)
                Inspector.Height = Min_Height;
        }

        /// <summary>
        /// Expects exactly two non-empty parts, width first and height second: "800;600" yields
        /// width 800 and height 600, while "800;" or "1;2;3" fail. On failure both outputs are
        /// int.MinValue.
        /// </summary>
        private static bool Try_Parse_Last_Height_And_Width(string a_val, out int a_height, out int a_width)
        {
            a_height = int.MinValue;
            a_width = int.MinValue;
            var ok = false;
            var sizeParts = a_val.Split(';');
            if (sizeParts.Count() == 2 &&
                !string.IsNullOrEmpty(sizeParts[0]) &&
                !string.IsNullOrEmpty(sizeParts[1]))
            {
                int height = int.MaxValue;
                int width = int.MaxValue;
                if (int.TryParse(sizeParts[1], out height) &&
                    int.TryParse(sizeParts[0], out width))
                {
                    a_height = height;
                    a_width = width;
                    ok = true;
                }
            }
            return ok;
        }

        /// <summary>
        /// Negative or small parsed values such as "-5;100" fail here, even though they parse
        /// successfully.
        /// </summary>
        private static bool Is_Last_Height_And_Width_Valid(int a_height, int a_width)
        {
            return
                a_height >= Min_Height &&
                a_width >= Min_Width;
        }
        #endregion Inspector Size

        /// <summary>
        /// The base version never calls out_changed; subclasses decide whether and when the action
        /// runs.
        /// </summary>
        protected virtual void Change_Focus(Action out_changed)
        { }

        /// <summary>
        /// A pending delete request is consumed and the close is left to proceed; otherwise the
        /// close is cancelled and the item closed with discard, so Outlook shows no save dialog.
        /// </summary>
        private void PreventOLSaveDlgAndCloseManually(ref bool a_cancel)
        {
            if (m_deleteRequest)
            {
                m_deleteRequest = false;
                return;
            }
            a_cancel = true;
            Item.Close(Outlook.OlInspectorClose.olDiscard);
        }

        private void Item_CustomPropertyChange(string Name)
        { }

        /// <summary>
        /// Strips parentheses from To when the fax To control changes, then returns early, which
        /// skips the ReceivedTime and notification steps for that event. If the assignment raises
        /// PropertyChange again, the second pass finds no parentheses and continues normally.
        /// </summary>
        private void Item_PropertyChange(string Name)
        {
            Fire_Out_Log_Debug($"{LogPrefix}Item_PropertyChange PropertyName: '{Name}'");

            if (Item.To != null && Name == Consts.OLForm_FAXIn_ControlNames.Edt_To)
            {
                if (Item.To.Contains("(") || Item.To.Contains(")"))
                {
                    IsChanged = true;
                    Item.To = Item.To.Replace("(", "").Replace(")", "");
                    Item.Save();
                    Fire_Out_Log_Debug($"{LogPrefix}Item_PropertyChange: Removed '(' and ')'");
                    return;
                }
            }

            // A ReceivedTime change is treated as a save: the time is recorded for Item_Close and
            // the subclass saving hook runs.
            if (Name == "ReceivedTime")
            {
                m_lastSavedTime = Item.ReceivedTime;
                OnItemSaving();
            }

            if (!m_sendNotification)
                return;

            if (AddinModule.CurrentInstance.CurrentOutlookVersion == "14.0")
            {
                //Outlook 2010 - the recipient resolution does not work properly by changing the values of Recipents collection
                //only resolving taker_via editbox works well
                if (Name == Consts.OLForm_FAXIn_ControlNames.Edt_To ||
                    Name == Consts.OLForm_SMSIn_ControlNames.Edt_To)
                {
                    Fire_Out_Log_Debug($"{LogPrefix}Item_PropertyChange Invoke Out_BeforeCheckNames");
                    // Notification is switched off while subscribers run, so recipient changes
                    // they make cannot raise Out_BeforeCheckNames again recursively; it is
                    // switched back on afterwards.
                    DetachFromNotification();
                    Out_BeforeCheckNames?.Invoke(Item, UMType);
                    Attach2Notification();
                }
            }
        }
        protected virtual void OnItemSaving()
        { }

        /// <summary>
        /// The check itself is never cancelled here; subscribers only receive the item and its
        /// UMType.
        /// </summary>
        private void Item_BeforeCheckNames(ref bool Cancel)
        {
            Fire_Out_Log_Debug($"{LogPrefix}Item_BeforeCheckNames _sendNotification: '{m_sendNotification}'");
            if (m_sendNotification)
            {
                Out_BeforeCheckNames?.Invoke(Item, UMType);
            }
        }

        protected virtual void OnAttachmentAdd(Outlook.Attachment a_attachment)
        { }

        private void Item_AttachmentAdd(Outlook.Attachment Attachment)
        {
            OnAttachmentAdd(Attachment);
        }

        /// <summary>
        /// Enables forwarding of recipient checks; m_sendNotification starts out false, so nothing
        /// is forwarded until this is called.
        /// </summary>
        public void Attach2Notification()
        {
            Fire_Out_Log_Debug($"{LogPrefix}Attach2Notification");
            m_sendNotification = true;
        }
        public void DetachFromNotification()
        {
            Fire_Out_Log_Debug($"{LogPrefix}DetachFromNotification");
            m_sendNotification = false;
        }
        bool m_sendNotification;

        protected virtual void ReleaseSpecificObjects()
        { }

        #region Release Com Obj
        /// <summary>
        /// Drops every runtime-callable-wrapper reference to the object at once; any exception is
        /// logged rather than thrown.
        /// </summary>
        private void FinalReleaseComObject(object o)
        {
            try
            {
                Marshal.FinalReleaseComObject(o);
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}FinalReleaseComObject Exception: {ex}");
            }
        }
        #endregion release Com Obj

        /// <summary>
        /// A duplicate address is ignored, so the first contact registered for that address is
        /// kept.
        /// </summary>
        public void Add_Recipient(string a_resolvedAdr, UMAddInContact a_umContact)
        {
            if (m_resolvedAdr2UmAddInContact.ContainsKey(a_resolvedAdr))
                return;
            m_resolvedAdr2UmAddInContact.Add(a_resolvedAdr, a_umContact);
        }
        /// <summary>
        /// Returns whatever EntryID reports, or an empty string if reading it throws.
        /// </summary>
        public string Get_EntryID()
        {
            string id = string.Empty;
            try
            {
                id = Item.EntryID;
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}Get_EntryID Exception: {ex}");
            }
            return id;
        }
    }
}
