/*
 * Permanently deletes a MailItem through a COM object created from the MAPIUtils ProgID and driven
 * only by late-bound InvokeMember calls. The item is looked up by EntryID and its parent's
 * storeID, or by EntryID alone if that fails. Any open inspector is closed with olDiscard before
 * that object's Delete runs. Failures are logged, and the helper object, the looked-up item and
 * the parent are released, while the MailItem passed in is left for the caller to release.
 */
using System;
using System.Reflection;
using AddInOutlookApp.UM.Extensions;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace AddInOutlookApp.UM.ProcessDelayed
{
    internal class DeleteMailItemPermanently
    {
        private const string LogPrefix = "DeleteMailItemPermanently -";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        private void Fire_Out_Log_Debug(string a_msg)
        {
            this.Out_Log_Debug?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Error(string a_msg)
        {
            this.Out_Log_Error?.Invoke(a_msg);
        }

        public void In_Execute(_MailItem a_olMailItem)
        {
            object oMAPIUtils = null;
            object messageItem = null;
            object parent = null;

            try
            {
                // get MessageItem
                oMAPIUtils = Activator.CreateInstance(Type.GetTypeFromProgID(RedemptionProgIDs.MAPIUtils));

                // The parent is expected to expose a storeID property; its value is read by late
                // binding and turned into a string.
                parent = a_olMailItem.Parent;
                var storeId = parent.GetType().InvokeMember("storeID", BindingFlags.GetProperty, null, parent, new object[] { }).ToString();

                // An exception here is only logged at debug level, so the lookup without storeID
                // below still gets a chance.
                try
                {
                    messageItem = oMAPIUtils.GetType().InvokeMember("GetItemFromID", BindingFlags.InvokeMethod, null, oMAPIUtils, new object[] { a_olMailItem.EntryID, storeId });
                }
                catch (Exception ex)
                {
                    Fire_Out_Log_Debug($"{LogPrefix} GetItemFromID with storeID failed: {ex.Message}");
                }
                
                if (messageItem == null)
                {
                    Fire_Out_Log_Debug($"{LogPrefix} Cannot get MessageItem. Retry without storeID");
                    messageItem = oMAPIUtils.GetType().InvokeMember("GetItemFromID", BindingFlags.InvokeMethod, null, oMAPIUtils, new object[] { a_olMailItem.EntryID });
                }

                if (messageItem == null)
                {
                    Fire_Out_Log_Debug($"{LogPrefix} Cannot get MessageItem. Cannot delete MessageItem from Drafts folder.");
                    return;
                }

                // Closing with olDiscard drops unsaved inspector changes, and the item is closed
                // before the underlying message is deleted.
                if (a_olMailItem.HasInspector())
                {
                    Fire_Out_Log_Debug($"{LogPrefix} MailItem is opened in Inspector. Close the inspector.");
                    a_olMailItem.Close(OlInspectorClose.olDiscard);
                }
                
                messageItem.GetType().InvokeMember("Delete", BindingFlags.InvokeMethod, null, messageItem, new object[] { });
                Fire_Out_Log_Debug($"{LogPrefix} Delete succeeded");
            }
            catch (Exception ex)
            {
                this.Fire_Out_Log_Error($"{LogPrefix} Execute Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(oMAPIUtils, messageItem, parent);
            }
        }
    }
}
