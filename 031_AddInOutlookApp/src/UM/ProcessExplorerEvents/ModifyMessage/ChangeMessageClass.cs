/*
 * Gives an incoming message a product-specific message class, chosen from markers in its transport
 * headers or, failing that, from its Outlook form. In_Execute takes a tuple of a Redemption item
 * and a store id. It stops if the current class already contains ".calberel." and otherwise loads
 * the headers into m_smtpHeaders. Get_New_MsgClass picks the first header marker whose feature
 * AccessCheck allows. When no marker matches, it opens the item through the Outlook session and
 * inspects its form. A non-empty result is written through the Outlook object model, then
 * OutDoSaveMsgItem is raised.
 */
using System;
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.EBCPatterns;
using CALBEREL.GetUMSettings.Atlas;

using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.ModifyMessage
{
    internal class ChangeMessageClass
    {
        private const string LogPrefix = "ChangeMessageClass -";
        /// <summary>
        /// MAPI string property (type 0x001E) that holds the raw transport headers searched by
        /// Contains_Header.
        /// </summary>
        private const int PR_TRANSPORT_MESSAGE_HEADERS = 0x007D001E;

        /// <summary>
        /// Set on every run that reaches the header read. A null property value becomes empty, so
        /// Contains_Header never runs on null.
        /// </summary>
        private string m_smtpHeaders;


        public event Action<string> OutLogError;
        public event Action<string> OutLogDebug;
        public event Action OutDoSaveMsgItem;


        public ChangeMessageClass()
        {
            m_smtpHeaders = string.Empty;
        }


        /// <summary>
        /// Component1 is the Redemption item and Component2 the store id that GetItemFromID uses to
        /// reopen the item through Outlook.
        /// </summary>
        public void In_Execute(CALBERELTuple<object, string> a_rdmMsgItem2StoreId)
        {
            string currentMsgClass = string.Empty;
            if (!Redemption.Try_MessageItem_GetMessageClass(
                a_rdmMsgItem2StoreId.Component1,
                a_x => currentMsgClass = a_x,
                a_ex => OutLogError?.Invoke($"{LogPrefix}Try_MessageItem_GetMessageClass Exception: {a_ex}")))
            {
                return;
            }

            // The check ignores case, so "IPM.Note.calberel.FaxIn" also counts as already
            // converted and is skipped.
            if (Is_CALBEREL_MsgClass(currentMsgClass))
            {
                return;
            }

            if (!Redemption.Try_MessageItem_GetFields(
                a_rdmMsgItem2StoreId.Component1,
                PR_TRANSPORT_MESSAGE_HEADERS,
                a_x => m_smtpHeaders = a_x?.ToString() ?? string.Empty,
                a_ex => OutLogError?.Invoke($"{LogPrefix}Try_MessageItem_GetFields Exception: {a_ex}")))
            {
                return;
            }

            string newMsgClass = Get_New_MsgClass(a_rdmMsgItem2StoreId);
            if (New_MsgClass_Not_Found(newMsgClass))
            {
                OutLogDebug?.Invoke($"{LogPrefix} No MessageClass found => Do not change MailItems MessageClass");
                return;
            }

            // This call logs and swallows its own exceptions, so the debug line and the save
            // request below still follow if the write failed.
            Change_MsgClass_Using_Ol_Objects(a_rdmMsgItem2StoreId, newMsgClass);

            OutLogDebug?.Invoke($"{LogPrefix} Change MessageClass to '{newMsgClass}'");
            OutDoSaveMsgItem?.Invoke();
        }


        private bool Is_CALBEREL_MsgClass(string a_currentMsgClass) => a_currentMsgClass.IndexOf(".calberel.", StringComparison.OrdinalIgnoreCase) >= 0;


        /// <summary>
        /// The first match wins, and Contains_Header matches substrings. "X-MessageClass: FaxDR"
        /// also contains "X-MessageClass: Fax", so the FaxDR and FaxNDR checks must come before
        /// Fax, and SMSDR and SMSNDR before SMS. If the feature is denied, the search falls through
        /// to the later checks.
        /// </summary>
        private string Get_New_MsgClass(CALBERELTuple<object, string> a_rdmMsgItem2StoreId)
        {
            if (Contains_Header("X-MessageClass: FaxDR") && AccessCheck.AllowFaxUsage())
            {
                return "IPM.Note.CALBEREL.FaxDR";
            }

            if (Contains_Header("X-MessageClass: FaxNDR") && AccessCheck.AllowFaxUsage())
            {
                return "IPM.Note.CALBEREL.FaxNDR";
            }

            if (Contains_Header("X-MessageClass: SMSDR") && AccessCheck.AllowSmsUsage())
            {
                return "IPM.Note.CALBEREL.DR";
            }

            if (Contains_Header("X-MessageClass: SMSNDR") && AccessCheck.AllowSmsUsage())
            {
                return "IPM.Note.CALBEREL.NDR";
            }

            if (Contains_Header("X-CALBERELMessageClass: FaxReceive") && AccessCheck.AllowFaxUsage())
            {
                return "IPM.Note.CALBEREL.FaxIn";
            }

            if (Contains_Header("X-MessageClass: Fax") && AccessCheck.AllowFaxUsage())
            {
                return "IPM.Note.CALBEREL.FaxIn";
            }

            if (Contains_Header("X-CALBERELMessageClass: VoiceLiveRecord") && AccessCheck.AllowVoiceUsage())
            {
                return "IPM.Note.CALBEREL.VoiceInLiveRecord";
            }

            if (Contains_Header("X-CALBERELMessageClass: VoiceReply") && AccessCheck.AllowVoiceUsage())
            {
                return "IPM.Note.CALBEREL.VoiceInReply";
            }

            if (Contains_Header("X-MessageClass: Voice") && AccessCheck.AllowVoiceUsage())
            {
                return "IPM.Note.CALBEREL.VoiceIn";
            }

            if (Contains_Header("X-CALBERELMessageClass: SMSReceive") && AccessCheck.AllowSmsUsage())
            {
                return "IPM.Note.CALBEREL.SMSIn";
            }

            if (Contains_Header("X-MessageClass: SMS") && AccessCheck.AllowSmsUsage())
            {
                return "IPM.Note.CALBEREL.SMSIn";
            }

            // This fallback opens the item through the Outlook object model, so it runs only after
            // every header check has failed.
            if (Is_Forwared_Voice(a_rdmMsgItem2StoreId) && AccessCheck.AllowVoiceUsage())
            {
                return "IPM.Note.CALBEREL.VoiceIn";
            }

            return string.Empty;
        }


        /// <summary>
        /// string.Contains compares ordinally, so a marker must match in case and spacing exactly.
        /// </summary>
        private bool Contains_Header(string a_xphoneUmsHeader) => m_smtpHeaders.Contains(a_xphoneUmsHeader);

        /// <summary>
        /// Returns false when the entry id cannot be read, the item is not a MailItem, or any
        /// exception occurs.
        /// </summary>
        private bool Is_Forwared_Voice(CALBERELTuple<object, string> a_rdmMsgItem2StoreId)
        {
            bool retVal = false;
            Outlook.NameSpace outlookNs = null;
            Outlook.FormDescription msgFormDesc = null;
            Outlook.MailItem mailItem = null;

            try
            {
                string entryId = string.Empty;
                if (!Redemption.Try_MessageItem_GetEntryID(
                    a_rdmMsgItem2StoreId.Component1,
                    a_x => entryId = a_x,
                    a_ex => OutLogError?.Invoke($"{LogPrefix}Try_MessageItem_GetEntryID Exception: {a_ex}")))
                {
                    return retVal;
                }

                outlookNs = AddinModule.CurrentInstance.OutlookApp.Session;
                mailItem = outlookNs.GetItemFromID(entryId, a_rdmMsgItem2StoreId.Component2) as Outlook.MailItem;
                if (mailItem is null)
                {
                    return retVal;
                }

                msgFormDesc = mailItem.FormDescription;
                // Builds the class from the form's category and sub-category, for example
                // "IPM.Note" and "CALBEREL.VoiceIn" give "IPM.Note.CALBEREL.VoiceIn".
                string createdMsgClass = msgFormDesc.Category + "." + msgFormDesc.CategorySub;
                retVal = createdMsgClass.Equals("IPM.Note.CALBEREL.VoiceIn", StringComparison.OrdinalIgnoreCase) ||
                         createdMsgClass.Equals("IPM.Note.CALBEREL.VoiceInForward", StringComparison.OrdinalIgnoreCase);
                OutLogDebug?.Invoke($"{LogPrefix}Is_Forwared_Voice - from FormDescription created MessageClass '{createdMsgClass}' returns '{retVal}'");
            }
            catch (Exception ex)
            {
                OutLogError?.Invoke($"{LogPrefix}Is_Forwared_Voice Exception: {ex}");
            }
            finally
            {
                // Runs on every path, including the early returns inside the try.
                ReleaseComObjectSafe.Execute(outlookNs, msgFormDesc, mailItem);
            }

            return retVal;
        }


        private bool New_MsgClass_Not_Found(string a_newMsgClass) => string.IsNullOrEmpty(a_newMsgClass);


        /// <summary>
        /// Sets the class through an Outlook MailItem and calls its Save straight away.
        /// ModifyMessage may then save the Redemption item separately.
        /// </summary>
        private void Change_MsgClass_Using_Ol_Objects(CALBERELTuple<object, string> a_rdmMsgItem2StoreId, string a_msgClass)
        {
            Outlook.NameSpace outlookNs = null;
            object olItemObj = null;
            Outlook.MailItem olMsgItem = null;

            try
            {
                outlookNs = AddinModule.CurrentInstance.OutlookApp.Session;
                string entryId = string.Empty;
                if (!Redemption.Try_MessageItem_GetEntryID(
                    a_rdmMsgItem2StoreId.Component1,
                    a_x => entryId = a_x,
                    a_ex => OutLogError?.Invoke($"{LogPrefix}Try_MessageItem_GetEntryID Exception: {a_ex}")))
                {
                    return;
                }

                olItemObj = outlookNs.GetItemFromID(entryId, a_rdmMsgItem2StoreId.Component2);
                if (olItemObj is null)
                {
                    return;
                }

                // Items that open as something other than a MailItem keep their class unchanged.
                olMsgItem = olItemObj as Outlook.MailItem;
                if (olMsgItem is null)
                {
                    return;
                }

                olMsgItem.MessageClass = a_msgClass;
                olMsgItem.Save();
            }
            catch (Exception ex)
            {
                OutLogDebug?.Invoke($"{LogPrefix}Change_MsgClass_Using_Ol_Objects Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(outlookNs, olItemObj, olMsgItem);
            }
        }
    }
}
