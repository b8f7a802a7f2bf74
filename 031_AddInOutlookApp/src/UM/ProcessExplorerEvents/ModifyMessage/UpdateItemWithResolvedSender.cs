/*
 * Writes the outcome of a contact lookup back onto the stored message item. In_Execute reopens the
 * item from the entry and store IDs carried in the ResolvedContact and then takes one of three
 * paths. If the contact name is "?", it marks the item as not resolved. If the item already
 * carries a resolved marker, it leaves the item alone. Otherwise it sets the XpCallerData marker,
 * rewrites body and subject from the contact data, and saves. Update_Body and Get_new_Subject
 * splice the resolved text into the existing body and subject rather than replacing them outright.
 * The whole run is serialized by a lock because m_resolvedCnt and m_isResolved are instance state.
 */
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.AddIn.Common;
using CALBEREL.Component.contracts.ControlCTI.ResolveSender;
using System.Collections.Generic;
using System;
using AddinOutlookApp;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.ModifyMessage
{
    internal class UpdateItemWithResolvedSender
    {
        private const string LogPrefix = "UpdateItemWithResolvedSender - ";

        /// <summary>
        /// Holds the contact for the current run. Is_Unknown_Sender, Update_Body and Update_Subject
        /// all read it, so it is set before any of them runs.
        /// </summary>
        private ResolvedContact m_resolvedCnt;
        /// <summary>
        /// These two strings are the values written into the XpCallerData property to record the
        /// outcome on the item.
        /// </summary>
        private const string Recipient_Not_Resolved = "[Recipient] not resolved";
        private const string Recipient_Resolved = "[Recipient] resolved";
        private readonly RdmpMsgItemResolved m_rdmpMsgItemResolved;
        private bool m_isResolved;

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        private void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }
        /// <summary>
        /// Write-only; In_Execute overwrites it with its own argument in any case.
        /// </summary>
        internal ResolvedContact ResolvedCnt
        {
            set => m_resolvedCnt = value;
        }

        /// <summary>
        /// Guards In_Execute so that two resolved contacts arriving together do not interleave
        /// their writes to m_resolvedCnt and m_isResolved.
        /// </summary>
        private object m_sync = new object();

        public UpdateItemWithResolvedSender()
        {
            m_rdmpMsgItemResolved = new RdmpMsgItemResolved();
            m_rdmpMsgItemResolved.Out_Log_Debug += x => { Fire_Out_Log_Debug(x); };
            m_rdmpMsgItemResolved.Out_Log_Error += x => { Fire_Out_Log_Error(x); };
            m_rdmpMsgItemResolved.Out_IsResolved += x => m_isResolved = x;

            m_resolvedCnt = new ResolvedContact();
        }

        public void In_Execute(ResolvedContact a_resolvedCnt)
        {
            lock (m_sync)
            {
                m_resolvedCnt = a_resolvedCnt;
                m_isResolved = false;
                object rdmpMsgItem = null, rdmpUtils = null;
                Microsoft.Office.Interop.Outlook.NameSpace session = null;
                try
                {
                    // The session, the MAPI utils and the item are COM objects; the finally block
                    // releases all three whether or not a step returns early.
                    session = AddinModule.CurrentInstance.OutlookApp.Session;

                    if (!Redemption.Try_MAPIUtils_Create(session.MAPIOBJECT, x => rdmpUtils = x,
                        ex => Fire_Out_Log_Error($"{LogPrefix} Try_MAPIUtils_Create Exception: {ex}")))
                    {
                        return;
                    }

                    // The item is looked up by the entry and store IDs that came back with the
                    // resolved contact.
                    if (!Redemption.Try_MAPIUtils_GetItemFromIDEx(rdmpUtils, a_resolvedCnt.EntryId, a_resolvedCnt.StoreId, 17, x => rdmpMsgItem = x,
                        ex => Fire_Out_Log_Error($"{LogPrefix} Try_MAPIUtils_GetItemFromIDEx Exception: {ex}")))
                    {
                        return;
                    }

                    if (rdmpMsgItem == null)
                    {
                        return;
                    }

                    // A full name of exactly "?" means no contact was found. The item gets the
                    // not-resolved marker and is saved, with its body and subject unchanged.
                    if (Is_Unknown_Sender())
                    {
                        Mark_MsgItem_as_not_resolved(rdmpMsgItem);
                        Redemption.Try_MessageItem_Save(rdmpMsgItem, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_Save Exception: {ex}"));
                        return;
                    }

                    m_rdmpMsgItemResolved.In_Execute(rdmpMsgItem);
                    // An already-resolved item is skipped, so a repeated result does not splice
                    // the contact text into the body a second time.
                    if (m_isResolved)
                    {
                        Fire_Out_Log_Debug("UpdateItemWithResolvedSender - Item is already resolved");
                        return;
                    }

                    // The marker is set before body and subject change. If it cannot be written,
                    // the item is saved without those edits.
                    if (!Try_Set_Field_XpCallerData(rdmpMsgItem, Recipient_Resolved))

                    {
                        Redemption.Try_MessageItem_Save(rdmpMsgItem, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_Save Exception: {ex}"));
                        return;
                    }

                    // Body first, then subject; the Save below writes the edited item back.
                    Update_Body(rdmpMsgItem);
                    Update_Subject(rdmpMsgItem);
                    Redemption.Try_MessageItem_Save(rdmpMsgItem, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_Save Exception: {ex}"));
                }
                finally
                {
                    ReleaseComObjectSafe.Execute(rdmpMsgItem, rdmpUtils, session);
                }
            }
        }

        private bool Is_Unknown_Sender()
        {
            return m_resolvedCnt.FullName == "?";
        }

        private void Mark_MsgItem_as_not_resolved(object a_rdmpMsgItem)
        {
            Fire_Out_Log_Debug("UpdateItemWithResolvedSender - Mark item as 'not resolved'");
            // If the marker cannot be set, the subject step and this save are skipped; In_Execute
            // still saves afterwards.
            if (!Try_Set_Field_XpCallerData(a_rdmpMsgItem, Recipient_Not_Resolved))
            {
                return;
            }

            string subject = string.Empty;
            if (!Redemption.Try_MessageItem_GetSubject(a_rdmpMsgItem, x => subject = x, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetSubject Exception: {ex}")))
            {
                return;
            }
            // Writes the subject back unchanged before the save.
            if (!Redemption.Try_MessageItem_SetSubject(a_rdmpMsgItem, subject, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_SetSubject Exception: {ex}")))
            {
                return;
            }
            Redemption.Try_MessageItem_Save(a_rdmpMsgItem, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_Save Exception: {ex}"));
        }

        private bool Try_Set_Field_XpCallerData(object a_rdmpMsgItem, string a_val)
        {
            Fire_Out_Log_Debug($"UpdateItemWithResolvedSender - Try to mark item as '{a_val}'");
            object propTagObj = null;
            // Asks the item for the property tag of the named property XpCallerData in the given
            // property set.
            if (!Redemption.Try_MessageItem_GetIDsFromNames(a_rdmpMsgItem, "{00020329-0000-0000-C000-000000000046}", "XpCallerData", x => propTagObj = x,
                ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetIDsFromNames Exception: {ex}")))
            {
                Fire_Out_Log_Debug($"UpdateItemWithResolvedSender - Failed to mark item as '{a_val}'");
                return false;
            }
            if (propTagObj == null)
            {
                return false;
            }

            // The tag arrives as an object and is parsed from its string form; a non-integer
            // result stops here.
            if (!int.TryParse(propTagObj.ToString(), out int propTag))
            {
                Fire_Out_Log_Error($"{LogPrefix} failed to parse '{propTagObj}'");
                return false;
            }
            // PT_STRING8
            propTag |= 0x001E;
            // Example: a tag of 0x80010000 becomes 0x8001001E after the OR, so the value is stored
            // as an 8-bit string.
            return Redemption.Try_MessageItem_SetFields(a_rdmpMsgItem, propTag, a_val, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_SetFields Exception: {ex}"));
        }

        private void Update_Body(object a_rdmpMsgItem)
        {
            try
            {
                string body = string.Empty;
                if (!Redemption.Try_MessageItem_GetBody(a_rdmpMsgItem, x => body = x, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetBody Exception: {ex}")))
                {
                    return;
                }

                // Holds the position of each \r\n\r\n in the body. The first position splits off
                // the caller block, and the second starts the trailing message part.
                var emptyLines = ParseEmptyLines(body);                
                var NrNl = "\r\n";
                var NrNlNrNl = "\r\n\r\n";
                var contact = string.Empty;
                var msg = string.Empty;
                var toReplace = string.Empty;

                var nr = 0;

                // Only the first two positions are used. contact is the text before the first
                // blank line, and msg is everything from the second one to the end, including its
                // leading \r\n\r\n.
                foreach (var empty in emptyLines)
                {
                    if (nr == 0)
                    {
                        contact = body.Substring(0, empty);
                    }

                    if (nr == 1)
                    {
                        msg = body.Substring(empty, body.Length - empty);
                    }
                    nr++;
                }

                // With no blank line, the whole resolved body is appended after one blank line.
                if (emptyLines.Count == 0)
                {
                    Fire_Out_Log_Debug("UpdateItemWithResolvedSender - No emtpy line found in mail body! Add resolved sender to existing body.");
                    Redemption.Try_MessageItem_SetBody(a_rdmpMsgItem, body + NrNlNrNl + m_resolvedCnt.Body, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_SetBody Exception: {ex}"));
                    return;
                }

                string newBody = string.Empty;

                // Removing the existing caller and message text from the resolved body leaves only
                // the new part, so that text is not repeated in the result.
                toReplace = m_resolvedCnt.Body;
                if (!string.IsNullOrEmpty(contact)) toReplace = toReplace.Replace(contact, "");
                if (!string.IsNullOrEmpty(msg)) toReplace = toReplace.Replace(msg, "");

                // With two or more blank lines everything from the second blank line onward is
                // appended as msg; beyond two, its own blank lines are kept.
                if (emptyLines.Count == 1)
                {
                    // Example: the body "From 123\r\n\r\nHello" gives [8] and contact "From 123",
                    // while msg stays empty. The result is "From 123", a blank line, then the
                    // resolved body without "From 123" and without its blank lines. "Hello"
                    // survives only if the resolved body contains it.
                    newBody = contact.Replace(NrNl, "") + NrNlNrNl + toReplace.Replace(NrNlNrNl, "");
                }
                if (emptyLines.Count >= 2)
                {
                    // Single line breaks inside contact are removed, joining its lines; the same
                    // happens inside msg when there are exactly two blank lines.
                    newBody = contact.Replace(NrNl, "") + NrNlNrNl + toReplace.Replace(NrNlNrNl, "") + NrNlNrNl + (emptyLines.Count == 2 ? msg.Replace(NrNl, "") : msg.Substring(NrNlNrNl.Length));
                }
                Fire_Out_Log_Debug($"UpdateItemWithResolvedSender - Replace body partially");
                Redemption.Try_MessageItem_SetBody(a_rdmpMsgItem, newBody ?? "", ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_SetBody Exception: {ex}"));
            }
            catch (Exception e)
            {
                // An exception while splicing ends Update_Body without a body write;
                // Update_Subject and the save in In_Execute still run.
                Out_Log_Error(
                    $"{LogPrefix}Update_Body Exception: {e}"
                    );
            }
        }

        private List<int> ParseEmptyLines(string a_body)
        {
            var retVal = new List<int>();
            try
            {
                var hasAllEmptyLines = true;
                var indexOfEmptyLines = 0;
                var foundEmptyLine = 0;

                while (hasAllEmptyLines)
                {
                    // Each search starts one past the previous hit. Because the first search
                    // starts at index 1, a blank line at the very start of the body is not
                    // reported.
                    foundEmptyLine = a_body.IndexOf("\r\n\r\n", indexOfEmptyLines + 1);

                    if (foundEmptyLine != -1)
                    {
                        retVal.Add(foundEmptyLine);
                        indexOfEmptyLines = foundEmptyLine;
                    }
                    else
                    {
                        hasAllEmptyLines = false;
                    }

                }
            }
            catch (Exception e)
            {
                Out_Log_Error(
                        $"{LogPrefix}ParseEmptyLines\\n\\rBody: {a_body}\\n\\rException: {e}"
                        );

            }
            return retVal;
        }


        private void Update_Subject(object a_rdmpMsgItem)
        {
            // Without a resolved subject, the item's subject is kept as it is.
            if (string.IsNullOrEmpty(m_resolvedCnt.Subject)) return;

            string subject = string.Empty;
            if (!Redemption.Try_MessageItem_GetSubject(a_rdmpMsgItem, x => subject = x, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetSubject Exception: {ex}")))
            {
                return;
            }

            var newSubject = Get_new_Subject(subject, () => m_resolvedCnt.Subject);
            Fire_Out_Log_Debug($"UpdateItemWithResolvedSender - Update_Subject from '{subject}' to '{newSubject}'");
            Redemption.Try_MessageItem_SetSubject(a_rdmpMsgItem, newSubject, ex => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_SetSubject Exception: {ex}"));
        }

        internal string Get_new_Subject(string a_msgItem_subject, Func<string> a_resolved_subject)
        {
            string newSubject = a_msgItem_subject;
            try
            {
                // Keeps the prefix up to and including " - " and puts the resolved subject after
                // it; without that separator the resolved subject replaces everything.
                var intIdxOfSpace = newSubject.IndexOf(" - ");
                if (-1 != intIdxOfSpace)
                {
                    newSubject = a_msgItem_subject.Substring(0, intIdxOfSpace + 3);
                    newSubject += a_resolved_subject();
                }
                else
                {
                    newSubject = a_resolved_subject();
                }

                // Example: the old subject "Voice - 0301234 [Voice]" and the resolved subject
                // "Contact [Fax]" first give "Voice - Contact [Fax]". "[Fax]" is then replaced by
                // the old text from its first "[", which yields "Voice - Contact [Voice]".
                if (Contains_UM_Info(a_msgItem_subject))
                {
                    var umInfo = a_msgItem_subject.Substring(a_msgItem_subject.IndexOf("["));
                    newSubject = newSubject.Replace("[Fax]", umInfo);
                    return newSubject;
                }

                // Without a kind tag in the old subject, everything from the last "[" onward is
                // cut. If there is no "[", Substring throws, the catch logs it, and the subject
                // built so far is returned.
                var idxLastBracket = newSubject.LastIndexOf("[");
                newSubject = newSubject.Substring(0, idxLastBracket);
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error(
                    $"{LogPrefix} Get_new_Subject MsgItemSubject: '{a_msgItem_subject}' ResolvedSubj: '{a_resolved_subject()}' Exception: {ex}"
                    );
            }
            return newSubject;
        }

        private static bool Contains_UM_Info(string a_oldSubject)
        {
            // Case-sensitive tests for the bracketed kind tags that Get_new_Subject carries over
            // into the new subject.
            return a_oldSubject.Contains("[Fax]") ||
                   a_oldSubject.Contains("[Voice]") ||
                   a_oldSubject.Contains("[Sms]");
        }
    }
}
