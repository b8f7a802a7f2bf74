/*
 * Runs the message-changing steps for one item and then resolves its sender. The constructor wires
 * both steps and ResolveSender to this class's log events. A save request from either step sets
 * m_doSave, and the forward/reply step also sets m_forwardReplySave. In_Execute resets both flags,
 * runs the class change and then the forward/reply change, and saves at most once. Only after that
 * does it start sender resolution. Save_RdmpMsgItem reopens the message to decide whether the
 * passed item still needs saving.
 */
using System;
using System.Threading;
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.Component.contracts.ControlCTI.ResolveSender;
using CALBEREL.EBCPatterns;

using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.ModifyMessage
{
    internal class ModifyMessage
    {
        private const string LogPrefix = "ModifyMessage -";


        /// <summary>
        /// Reset at the start of each run and set only by the save callbacks below.
        /// </summary>
        private bool m_doSave;
        private bool m_forwardReplySave;
        private readonly ChangeMessageClass m_changeMsgClass;
        private readonly ChangeForwardReply m_changeForwardReply;
        private readonly ResolveSender m_resolveSender;


        public event Action<string> OutLogError;
        public event Action<string> OutLogDebug;


        public ModifyMessage()
        {
            m_changeMsgClass = new ChangeMessageClass();
            m_changeMsgClass.OutLogDebug += a_x => OutLogDebug?.Invoke(a_x);
            m_changeMsgClass.OutLogError += a_x => OutLogError?.Invoke(a_x);
            m_changeMsgClass.OutDoSaveMsgItem += () => { m_doSave = true; };

            m_changeForwardReply = new ChangeForwardReply();
            m_changeForwardReply.Out_Log_Debug += a_x => OutLogDebug?.Invoke(a_x);
            m_changeForwardReply.Out_Log_Error += a_x => OutLogError?.Invoke(a_x);
            // Unlike a class change, a forward/reply save request also sets m_forwardReplySave,
            // which forces the save in Save_RdmpMsgItem whatever class the reopened copy shows.
            m_changeForwardReply.Out_DoSaveMsgItem += () => { m_doSave = true; m_forwardReplySave = true; };

            m_resolveSender = new ResolveSender();
            m_resolveSender.Out_Log_Debug += a_x => OutLogDebug?.Invoke(a_x);
            m_resolveSender.Out_Log_Error += a_x => OutLogError?.Invoke(a_x);
            // The CTI component is looked up through the add-in's dependency container each time a
            // request arrives.
            m_resolveSender.Out_ResolveContactRequest += a_x => AddinModule.CurrentInstance.DI.GetControlCTI().In_Resolve_Contact(a_x);
        }


        /// <summary>
        /// Nothing runs, not even sender resolution, when UmModule is null. An exception from any
        /// step, including the save, is logged here and skips sender resolution.
        /// </summary>
        public void In_Execute(CALBERELTuple<object, string> a_rdmMsgItem2StoreId)
        {
            try
            {
                if (AddinModule.CurrentInstance.UmModule is null)
                {
                    return;
                }

                m_doSave = false;
                m_forwardReplySave = false;
                m_changeMsgClass.In_Execute(a_rdmMsgItem2StoreId);
                m_changeForwardReply.In_Execute(a_rdmMsgItem2StoreId.Component1);

                if (m_doSave)
                {
                    // Both steps share this single save, however many of them asked for it.
                    Save_RdmpMsgItem(a_rdmMsgItem2StoreId.Component1, a_rdmMsgItem2StoreId.Component2);
                }


                m_resolveSender.In_Execute(a_rdmMsgItem2StoreId.Component1, a_rdmMsgItem2StoreId.Component2);
            }
            catch (Exception ex)
            {
                OutLogError?.Invoke($"{LogPrefix} In_Execute Exception: {ex}");
            }
        }


        /// <summary>
        /// There is no catch here, so exceptions reach the catch in In_Execute; the finally still
        /// releases the COM objects.
        /// </summary>
        private void Save_RdmpMsgItem(object a_rdmpMsgItem, string a_parentStoreId)
        {
            object rdmpUtils = null;
            object rdmpMsgItem = null;
            Outlook.NameSpace outlookNs = null;

            try
            {
                // Blocks the calling thread for half a second before the item is reopened.
                Thread.Sleep(500);
                outlookNs = AddinModule.CurrentInstance.OutlookApp.Session;
                // A MAPIUtils object built from the session's MAPIOBJECT reopens the same message
                // by entry id and store id as a second Redemption item. Its class decides whether
                // the passed item is saved.
                if (!Redemption.Try_MAPIUtils_Create(
                    outlookNs.MAPIOBJECT,
                    a_x => rdmpUtils = a_x,
                    a_ex => OutLogError?.Invoke($"{LogPrefix} Try_MAPIUtils_Create Exception: {a_ex}")))
                {
                    return;
                }

                string entryId = string.Empty;
                if (!Redemption.Try_MessageItem_GetEntryID(
                    a_rdmpMsgItem,
                    a_x => entryId = a_x,
                    a_ex => OutLogError?.Invoke($"{LogPrefix}Try_MessageItem_GetEntryID Exception: {a_ex}")))
                {
                    return;
                }

                if (!Redemption.Try_MAPIUtils_GetItemFromID(
                    rdmpUtils,
                    entryId,
                    a_parentStoreId,
                    x => rdmpMsgItem = x,
                    a_ex => OutLogError?.Invoke($"{LogPrefix}Try_MAPIUtils_GetItemFromID Exception: {a_ex}")))
                {
                    return;
                }

                string msgClass = string.Empty;

                if (!Redemption.Try_MessageItem_GetMessageClass(
                    rdmpMsgItem,
                    x => msgClass = x,
                    a_ex => OutLogError?.Invoke($"{LogPrefix}Try_MessageItem_GetMessageClass Exception: {a_ex}")))
                {
                    return;
                }

                // The passed item is saved when the reopened copy does not yet carry a
                // product class, or when the forward/reply step asked for a save.
                if (m_forwardReplySave || msgClass.IndexOf(".CALBEREL.", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    OutLogDebug?.Invoke($"{LogPrefix} Message verified to be unchanged (MsgClass='{msgClass}'), save now.");

                    // The result of the save is not checked; a failure is only logged.
                    Redemption.Try_MessageItem_Save(
                        a_rdmpMsgItem,
                        a_ex => OutLogError?.Invoke($"{LogPrefix}Try_MessageItem_Save Exception: {a_ex}"));

                    msgClass = string.Empty;
                    Redemption.Try_MessageItem_GetMessageClass(
                        rdmpMsgItem,
                        x => msgClass = x,
                        a_ex => OutLogError?.Invoke($"{LogPrefix}Try_MessageItem_GetMessageClass Exception: {a_ex}"));
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(rdmpUtils, rdmpMsgItem, outlookNs);
            }
        }
    }
}
