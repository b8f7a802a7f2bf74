/*
 * Turns an Outlook item into a Redemption message object plus the store ID of its parent folder,
 * and publishes the pair through one event. In_Execute first narrows the input to a MailItem. It
 * reads the parent's store ID inside a callback while the parent COM object is still alive. It
 * then opens the same message through an RDO session bound to Outlook's own MAPI logon. The result
 * is raised from a finally block, so subscribers hear exactly once per call, even after early
 * exits and exceptions.
 */
using System;
using System.Reflection;
using AddinOutlookApp;
using AddInOutlookApp.Conference;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.EBCPatterns;

namespace AddInOutlookApp.UM.ProcessExplorerEvents
{
    /// <summary>
    /// Returns the RedemptionItem for the input Outlook.Item
    /// </summary>
    class GetRdmpMsgItemByOlMailItem
    {
        private const string LogPrefix = "GetRdmpMsgItemByOlMailItem -";

        /// <summary>
        /// Carries the Redemption message and the store ID; nothing in this class releases the
        /// message object, so subscribers take it over.
        /// </summary>
        public event Action<CALBERELTuple<object /*rdmpMsgItem*/, string /*parentStore_StoreID*/>> Out_RdmptMsgItem_ParentStoreID;
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        private void Fire_Out_Log_Error(string a_msg) { Out_Log_Error?.Invoke(a_msg); }
        private void Fire_Out_Log_Debug(string a_msg) { Out_Log_Debug?.Invoke(a_msg); }

        #region In_Execute

        public void In_Execute(object a_Item)
        {
            object rdmpMailItem = null;
            string storeId = string.Empty;
            // Set only after the RDO lookup returns; that lookup reports its own errors through a
            // callback, so success can be true while the message is still null.
            bool success = false;
            try
            {
                Microsoft.Office.Interop.Outlook.MailItem olMailItem = null;
                if (!Try_Get_Ol_MailItem(a_Item, x=>olMailItem = x))
                {
                    return;
                }

                // The store ID is read inside the callback because Try_Get_Ol_MailItem_Parent
                // releases the parent right after invoking it.
                if (!Try_Get_Ol_MailItem_Parent(olMailItem, 
                                                         parent =>
                                               {
                                                   storeId = Get_StoreID(parent);
                                               }))
                {
                    return;
                }

                rdmpMailItem = Get_Rdmp_MailItem_via_RDO(storeId, olMailItem.EntryID);
                success = true;
            }
            catch (Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix} Exception: {e}");
            }
            finally
            {
                // Runs on every path: a non-mail item, a missing parent or an exception all
                // produce a tuple of null and an empty store ID, so subscribers must check the
                // message for null.
                Out_RdmptMsgItem_ParentStoreID?.Invoke(success 
                                                               ? new CALBERELTuple<object, string>(rdmpMailItem, storeId) 
                                                               : new CALBERELTuple<object, string>(null, string.Empty));
            }
        }

        /// <summary>
        /// Content of the input objects may be a MailItem.
        /// </summary>
        bool Try_Get_Ol_MailItem(object a_mailItem, Action<Microsoft.Office.Interop.Outlook.MailItem> out_olMailItem)
        {
            // Null and any item that is not a MailItem fail the type test and end the chain with a
            // debug message rather than an error.
            if (!(a_mailItem is Microsoft.Office.Interop.Outlook.MailItem item))
            {
                Fire_Out_Log_Debug($"{LogPrefix} InputMessage is not a OlMailItem");
                return false;
            }

            out_olMailItem(item);
            return true;
        }

        /// <summary>
        /// Determine the parent of the mail item.
        /// </summary>
        bool Try_Get_Ol_MailItem_Parent(Microsoft.Office.Interop.Outlook.MailItem a_olMailItem, Action<object> out_parent)
        {
            object olParent = null;

            bool success = false;
            try
            {
                olParent = a_olMailItem.Parent;
                if (olParent == null)
                {
                    Fire_Out_Log_Debug($"{LogPrefix} MailItems Parent is null");
                    return success;
                }

                out_parent(olParent);
                success = true;
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Only COM failures are absorbed here; any other exception, including one thrown
                // by the callback, travels up to the catch in In_Execute.
                Fire_Out_Log_Debug($"{LogPrefix} MailItems Parent not accessible (0x{e.HResult:X8}): {e.Message}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[]
                {
                    olParent
                });
            }

            return success;
        }

        /// <summary>
        /// The storeId is needed by client for processing voice mails for UM.
        /// </summary>
        static string Get_StoreID(object a_olParent)
        {
            // Late-bound read of the storeID property by reflection, so any parent object exposing
            // it works; a parent without that property throws, and so does a null property value
            // on ToString.
            return a_olParent.GetType().InvokeMember("storeID", BindingFlags.GetProperty, null, a_olParent, new object[] { }).ToString();
        }

        /// <summary>
        /// Call Redemption call: CreateInstance.
        /// </summary>
        private object Get_Rdmp_MailItem(string a_storeId, string a_olMailItem_EntryID)
        {
            object mapiUtil = null;
            object rdmpMailItem = null;
            try
            {
                // Builds a MAPIUtils instance from its ProgID and looks the entry ID up in the
                // given store; only the helper object is released, and the found item is returned
                // to the caller.
                mapiUtil = Activator.CreateInstance(Type.GetTypeFromProgID(RedemptionProgIDs.MAPIUtils));

                Redemption.Try_MAPIUtils_GetItemFromID(mapiUtil, a_olMailItem_EntryID,
                                                     a_storeId,
                                                     x=> rdmpMailItem = x,
                                                     ex=>Fire_Out_Log_Error($"{LogPrefix}Try_MAPIUtils_GetItemFromID Exception: {ex}"));
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[]
                {
                    mapiUtil
                });
            }

            return rdmpMailItem;
        }

        /// <returns>
        /// RedemptionItem
        /// </returns>
        private object Get_Rdmp_MailItem_via_RDO(string a_storeId, string a_olMailItem_EntryID)
        {
            Microsoft.Office.Interop.Outlook.NameSpace olSession = null;
            object mapiObject = null;
            object rdmpSession = null;
            object rdmpMailItem = null;
            try
            {
                olSession = AddinModule.CurrentInstance.OutlookApp.Session;
                mapiObject  = olSession.MAPIOBJECT;
                rdmpSession = Activator.CreateInstance(Type.GetTypeFromProgID(RedemptionProgIDs.RDOSession));
                // Handing Outlook's MAPIOBJECT to the new RDO session makes it reuse the current
                // Outlook logon instead of opening its own.
                rdmpSession.GetType().InvokeMember("MAPIOBJECT", BindingFlags.SetProperty, null, rdmpSession, new [] { mapiObject });

                Redemption.Try_RDOSession_GetMessageFromID(rdmpSession, a_olMailItem_EntryID,
                                                            a_storeId,
                                                            x=>rdmpMailItem =x,
                                                            ex=>Fire_Out_Log_Error($"{LogPrefix}Try_RDOSession_GetMessageFromID Exception: {ex}"));
            }
            finally
            {
                // The session objects are released here, but the message they produced is returned
                // unreleased.
                ReleaseComObjectSafe.Execute(new object[]
                {
                    rdmpSession,
                    mapiObject,
                    olSession
                });
            }

            return rdmpMailItem;
        }

        #endregion In_Execute
    }
}
