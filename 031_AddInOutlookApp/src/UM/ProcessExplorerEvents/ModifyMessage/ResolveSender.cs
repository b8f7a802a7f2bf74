/*
 * Decides whether an incoming message item should have its sender resolved and, if it should,
 * raises a contact-resolution request built from the item's transport headers. In_Execute reads
 * the raw header block and runs the skip checks: registry switch, existing resolved marker, and
 * delivery-report classes. It then picks a message class and kind from the header text, parses the
 * headers and extracts a formatted caller number. A failed step returns without raising
 * Out_ResolveContactRequest. m_isResolved and m_parsedHeaders are reset by each In_Execute, so
 * overlapping calls on one instance would share them.
 */
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Win32;
using CALBEREL.Component.contracts.ControlCTI.ResolveSender;
using AddInOutlookApp.UM.MailItems;
using System.Collections.Generic;
using System;
using System.Linq;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.ModifyMessage
{
    internal class ResolveSender
    {
        private const string LogPrefix = "ResolveSender -";
        /// <summary>
        /// Checks the item for an existing resolved marker and reports the answer through
        /// Out_IsResolved, which the constructor wires to m_isResolved.
        /// </summary>
        private readonly RdmpMsgItemResolved m_isRdmpMsgItemResolved;
        private bool m_isResolved;
        private readonly ParseTransportMessageHeaders m_parseTransportMessageHeaders;
        /// <summary>
        /// Filled afresh by each In_Execute; Try_Get_Caller_Number and Create_ResolveCntRequest
        /// read from it, so it must be populated before they run.
        /// </summary>
        private Dictionary<ParseTransportMessageHeaders.Headers, string> m_parsedHeaders;
        private readonly List<ParseTransportMessageHeaders.Headers> m_requiredHeaders;

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<ResolveContactRequest> Out_ResolveContactRequest;

        private void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }

        public ResolveSender()
        {
            m_isRdmpMsgItemResolved = new RdmpMsgItemResolved();
            m_isRdmpMsgItemResolved.Out_Log_Debug += x => { Fire_Out_Log_Debug(x); };
            m_isRdmpMsgItemResolved.Out_Log_Error += x => { Fire_Out_Log_Error(x); };
            // Do_Not_Process reads m_isResolved right after calling In_Execute on the checker, so
            // it relies on this handler having run during that call.
            m_isRdmpMsgItemResolved.Out_IsResolved += x => m_isResolved = x;

            m_parseTransportMessageHeaders = new ParseTransportMessageHeaders();
            m_parsedHeaders = new Dictionary<ParseTransportMessageHeaders.Headers, string>();

            // Every value of the Headers enum is requested from the parser, so a new enum member
            // becomes a parsed header with no other change.
            m_requiredHeaders = Enum.GetValues(typeof(ParseTransportMessageHeaders.Headers)).Cast<ParseTransportMessageHeaders.Headers>().ToList();
        }

        public void In_Execute(object a_rdmpMsgItem, string a_parentStoreID)
        {
            var headers = string.Empty;
            // Reset so that a result from an earlier item cannot carry over to this one.
            m_isResolved = false;
            m_parsedHeaders.Clear();

            // PR_TRANSPORT_MESSAGE_HEADERS
            if (!Redemption.Try_MessageItem_GetFields(a_rdmpMsgItem, 0x007D001E, x => headers = x?.ToString() ?? string.Empty, 
                ex => Fire_Out_Log_Error($"{LogPrefix} Try_MessageItem_GetFields Exception: {ex}")))
            {
                // A failed read of the header property ends processing here; the error callback
                // has already logged it.
                return;
            }
            // Order matters: the skip checks run before classification, so delivery and
            // non-delivery reports never get a new class, although their header text also begins
            // with Fax or SMS.
            if (Do_Not_Process(a_rdmpMsgItem, headers)) return;

            string new_MsgClass = string.Empty, kind = string.Empty;
            Get_New_MsgClass_And_UM_Kind(headers, (x, y) => { new_MsgClass = x; kind = y; Fire_Out_Log_Debug($"ResolveSender - new MsgClass '{new_MsgClass}' Kind: '{kind}'"); });
            // A header block that matches none of Voice, Fax or SMS leaves the class empty, and
            // the item is left untouched.
            if (New_MsgClass_Not_Found(new_MsgClass)) return;

            m_parsedHeaders = m_parseTransportMessageHeaders.In_Execute(headers, m_requiredHeaders);

            string callerNumber = string.Empty;
            // A missing caller-number header, or one that formats to empty, means no request is
            // raised.
            if (!Try_Get_Caller_Number(x => callerNumber = x)) return;

            Fire_Out_Log_Debug($"ResolveSender - Caller number to be resolved: {callerNumber}");
            var cntRequest = Create_ResolveCntRequest(a_rdmpMsgItem, callerNumber, a_parentStoreID, kind);
            // The request carries the store and entry IDs so that a handler can reopen the item
            // later; nothing here waits for a reply.
            Out_ResolveContactRequest?.Invoke(cntRequest);
        }

        private bool Do_Not_Process(object a_rdmpMsgItem, string a_headers)
        {
            // The checks run in a fixed order: registry switch, then the item's resolved marker,
            // then the header text.
            if (Is_Disabled_by_RegKey())
            {
                Fire_Out_Log_Debug($"ResolveSender - Resolve sender disabled by 'DisbleResolveSender=1'");
                return true;
            }

            m_isRdmpMsgItemResolved.In_Execute(a_rdmpMsgItem);
            if (m_isResolved)
            {
                Fire_Out_Log_Debug($"ResolveSender - Skip ResolveSender: already resolved (client, XpCallerData");
                return true;
            }

            return Ignore_Because_of_MsgClass(a_headers);
        }

        private bool Is_Disabled_by_RegKey()
        {
            string regkey = string.Empty;
            RegistryAccess.Try_GetValue<string>(Microsoft.Win32.Registry.CurrentUser, 
                "Software\\CALBEREL\\XPhone50\\Outlook", 
                "DisableResolveSender", 
                x => regkey = x, 
                errMsg => Fire_Out_Log_Debug($"ResolveSender - {errMsg}"));
            // Only the exact string "1" disables resolving. A missing value or a read error leaves
            // regkey empty, and processing continues.
            return regkey == "1";
        }


        private bool Ignore_Because_of_MsgClass(string a_headers)
        {
            // Plain case-sensitive substring tests over the whole header block.
            return a_headers.Contains("X-MessageClass: SMSDR") ||
                   a_headers.Contains("X-MessageClass: SMSNDR") ||
                   a_headers.Contains("X-MessageClass: FaxDR") ||
                   a_headers.Contains("X-MessageClass: FaxNDR");
        }

        private void Get_New_MsgClass_And_UM_Kind(string a_headers, Action<string, string /*out*/> out_msgClass_Kind)
        {
            // The first match wins, so a header block with both Voice and Fax markers is classed
            // as Voice. Example: "X-MessageClass: Fax" yields the FaxIn class and the kind "Fax".
            if (Is_Voice(a_headers)) out_msgClass_Kind("IPM.Note.CALBEREL.VoiceIn", "Voice");
            else if (Is_Fax(a_headers)) out_msgClass_Kind("IPM.Note.CALBEREL.FaxIn", "Fax");
            else if (Is_Sms(a_headers)) out_msgClass_Kind("IPM.Note.CALBEREL.SMSIn", "Sms");
        }

        private static bool Is_Voice(string a_headers)
        {
            return a_headers.Contains("X-MessageClass: Voice") || a_headers.Contains("X-CALBERELMessageClass: Voice");
        }

        private static bool Is_Fax(string a_headers)
        {
            return a_headers.Contains("X-MessageClass: Fax") || a_headers.Contains("X-CALBERELMessageClass: FaxReceive");
        }

        private static bool Is_Sms(string a_headers)
        {
            return a_headers.Contains("X-MessageClass: SMS") || a_headers.Contains("X-CALBERELMessageClass: SMSReceive");
        }

        private static bool New_MsgClass_Not_Found(string a_msgClass)
        {
            return string.IsNullOrEmpty(a_msgClass);
        }

        private bool Try_Get_Caller_Number(Action<string> out_number)
        {
            if (!m_parsedHeaders.TryGetValue(ParseTransportMessageHeaders.Headers.CALBERELCallerNumber, out string callerNumber))
            {
                return false;
            }
            // FormatNumber may reduce the raw value to empty, which is handled the same way as a
            // missing header.
            callerNumber = FormatNumber.In_Execute(callerNumber);
            if (string.IsNullOrEmpty(callerNumber))
            {
                return false;
            }
            out_number(callerNumber);

            return true;
        }

        private string GetHeaderValue(ParseTransportMessageHeaders.Headers a_key)
        {
            if (!m_parsedHeaders.TryGetValue(a_key, out string retVal))
            {
                // An absent header becomes an empty string, so no header-derived request field is
                // null.
                return string.Empty;
            }
            return retVal;
        }

        private ResolveContactRequest Create_ResolveCntRequest(object a_rdmpMsgItem, string a_callerNumber, string a_parentStoreID, string a_kind)
        {
            var entryId = string.Empty;
            // A failed entry-ID read is logged but does not stop the request, which is then sent
            // with an empty EntryId.
            Redemption.Try_MessageItem_GetEntryID(a_rdmpMsgItem, 
                x => entryId = x, 
                ex => Fire_Out_Log_Error($"{LogPrefix} Try_MessageItem_GetEntryID Exception: {ex}"));

            var cntRequest = new ResolveContactRequest
            {
                CallerId = GetHeaderValue(ParseTransportMessageHeaders.Headers.CALBERELStationID).Replace(" ", ""),
                Kind = a_kind,
                CallerNumber = a_callerNumber.Replace(" ", ""),
                PhoneSettings = GetHeaderValue(ParseTransportMessageHeaders.Headers.CALBERELPhoneSettings),
                Date = GetHeaderValue(ParseTransportMessageHeaders.Headers.CALBERELDate),
                Time = GetHeaderValue(ParseTransportMessageHeaders.Headers.CALBERELTime),
                DocPages = GetHeaderValue(ParseTransportMessageHeaders.Headers.CALBERELDocPages),
                Period = GetHeaderValue(ParseTransportMessageHeaders.Headers.CALBERELPeriod),
                CallerName = GetHeaderValue(ParseTransportMessageHeaders.Headers.CALBERELCallerName).Replace(" ", ""),
                StoreId = a_parentStoreID,
                EntryId = entryId
            };
            return cntRequest;
        }
    }
}
