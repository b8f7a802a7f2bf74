/*
 * Small helpers that each apply one change to a MailItem. Each turns any exception into a false
 * return plus a message on the error callback, so callers can chain them and stop at the first
 * failure. The send classes use them to fill in recipients, body, subject, attachments and
 * prefixed headers before sending.
 */
using System;
using System.Collections.Generic;

using CALBEREL.Atlas.MessageStore;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace CALBEREL.XpSendDotNet.SendViaMailItem
{
    internal static class MailItemServices
    {
        private const string Property_Name_CALBEREL_Prefix = "X-CALBEREL"; // create property names starting with 'X-CALBEREL' according to Atlas 

        // -----------------------------------------------------------------------

        internal static bool AddRecipients(MailItem a_mailMsg, IEnumerable<XsDnRecipient> a_recipients, Action<string> out_errMsg)
        {
            // Holds a description of the recipient being processed, so an exception message names
            // the recipient that failed.
            string recipient = string.Empty;
            try
            {
                string allToNumbers = string.Empty;
                string allCCNumbers = string.Empty;

                foreach (XsDnRecipient rec in a_recipients)
                {
                    recipient = string.Format("Firstname: '{0}' Lastname: '{1}' Company: '{2}' Number: '{3}'", rec.FirstName, rec.LastName, rec.Company, rec.Number);

                    // Only To and Cc recipients are collected, and other types are skipped. Each
                    // number has its spaces removed and ends with ';', so To numbers "0 12" and
                    // "34" give "012;34;".
                    if (rec.RecipientType == XsDnRecipientType.To)
                    {
                        allToNumbers += string.Format("{0};", rec.Number.Replace(" ", ""));
                    }
                    if (rec.RecipientType == XsDnRecipientType.Cc)
                    {
                        allCCNumbers += string.Format("{0};", rec.Number.Replace(" ", ""));
                    }
                }
                // A list is assigned only when it has entries. An item with no To or no Cc
                // recipients therefore keeps whatever that field already held.
                if (!string.IsNullOrEmpty(allToNumbers))
                {
                    a_mailMsg.To = allToNumbers;
                }
                if (!string.IsNullOrEmpty(allCCNumbers))
                {
                    a_mailMsg.CC = allCCNumbers;
                }
                return true;
            }
            catch (System.Exception exc)
            {
                out_errMsg(string.Format("AddRecipients Recipient: {0} Exception: {1}", recipient, exc));
            }
            return false;
        }

        internal static bool AddBody(MailItem a_mailMsg, string a_body, Action<string> out_errMsg)
        {
            try
            {
                a_mailMsg.Body = a_body;
                return true;
            }
            catch (System.Exception exc)
            {
                out_errMsg(string.Format("AddBody Exception: {0}", exc));
            }
            return false;
        }

        internal static bool AddSMTPHeader(MailItem a_mailMsg, string a_name, string a_val, Action<string> out_errMsg)
        {
            try
            {
                // The name is the prefix joined directly with no separator, e.g. "Importance"
                // becomes "X-CALBERELImportance".
                a_mailMsg.Headers.Add(string.Format("{0}{1}", Property_Name_CALBEREL_Prefix, a_name), a_val);
                return true;
            }
            catch (System.Exception exc)
            {
                out_errMsg(string.Format("AddSMTPHeader Exception: {0}", exc));
            }
            return false;
        }

        internal static bool AddSubject(MailItem a_mailMsg, string a_subject, Action<string> out_errMsg)
        {
            try
            {
                a_mailMsg.Subject = a_subject;
                return true;
            }
            catch (System.Exception exc)
            {
                out_errMsg(string.Format("AddSubject Exception: {0}", exc));
            }
            return false;
        }

        internal static bool AddAttachment(MailItem a_mailMsg, string a_fileName, Action<string> out_errMsg)
        {
            try
            {
                // A null or empty file name adds nothing and still counts as success.
                if (!string.IsNullOrEmpty(a_fileName))
                {
                    a_mailMsg.AddAttachment(a_fileName);
                }
                return true;
            }
            catch (System.Exception exc)
            {
                out_errMsg(string.Format("AddAttachment Exception: {0}", exc));
            }
            return false;
        }
    }
}
