/*
 * Adds the fax-specific parts to the mail item that SendViaMailItemBase built: attachment files,
 * the cover page id, one header per To recipient, the subject, confirmation flags and the page
 * count. Helper failures are captured into one local message instead of being forwarded at once.
 * The finally block logs that message with the prefix and passes it to the caller once. The first
 * failing step returns false, and headers added before it stay on the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions;

namespace CALBEREL.XpSendDotNet.SendViaMailItem
{
    internal class SendViaMailItemFax : SendViaMailItemBase<FaxItem>
    {
        protected override string LogPrefix
        {
            get { return "SendStrategy.DirectRespectivelyMapi.SendViaMailItemFax - "; }
        }

        protected override bool SetMailMessagePropertiesSpecific(Action<string> out_errMsg)
        {
            string errorMsg = string.Empty;
            try
            {
                List<string> attachmentFileNames = UmItem.Get_Path_2_AttachmentFile();
                bool failed = false;
                if (attachmentFileNames.Count > 0)
                {
                    // Every attachment is tried even after one fails. Failure is checked after the
                    // loop, and only the last failing message survives in errorMsg.
                    attachmentFileNames.ForEach
                    (
                        delegate (string fileName)
                        {
                            if (!MailItemServices.AddAttachment(MailItem, fileName, (string x) => { errorMsg = x; }))
                            {
                                failed = true;
                            }
                        }
                    );
                }
                if (failed)
                {
                    return false;
                }

                if (!MailItemServices.AddSMTPHeader(MailItem, "CoverPageGuid", UmItem.CoverPageGuid.ToString(), (string x) => { errorMsg = x; }))
                {
                    return false;
                }
                if (!AddRecipientsToSMTP((string x) => { errorMsg = x; }))
                {
                    return false;
                }

                if (!MailItemServices.AddSubject(MailItem, Subject, (string x) => { errorMsg = x; }))
                {
                    return false;
                }

                // FaxCopyConfSuccess and FaxCopyConfFailed both receive the value derived from
                // IsFaxCopyConfirmation and the fax settings.
                if (!MailItemServices.AddSMTPHeader(MailItem, "FaxCopyConfSuccess", GetValuePossiblyChangeableByUser.Execute(UmItem.IsFaxCopyConfirmation, UmSettings.FaxSettings.IsFaxCopyConfirmation), (string x) => { errorMsg = x; }))
                {
                    return false;
                }
                if (!MailItemServices.AddSMTPHeader(MailItem, "FaxCopyConfFailed", GetValuePossiblyChangeableByUser.Execute(UmItem.IsFaxCopyConfirmation, UmSettings.FaxSettings.IsFaxCopyConfirmation), (string x) => { errorMsg = x; }))
                {
                    return false;
                }

                if (!MailItemServices.AddSMTPHeader(MailItem, "ConfSuccess", GetValuePossiblyChangeableByUser.Execute(UmItem.IsConfigSuccessFax, UmSettings.FaxSettings.IsConfigSuccessFax), (string x) => { errorMsg = x; }))
                {
                    return false;
                }
                if (!MailItemServices.AddSMTPHeader(MailItem, "TotalFaxPages", UmItem.TotalFaxPages.ToString(), (string x) => { errorMsg = x; }))
                {
                    return false;
                }
                if (!MailItemServices.AddSMTPHeader(MailItem, "ConfFailed", GetValuePossiblyChangeableByUser.Execute(UmItem.IsConfigFailedFax, UmSettings.FaxSettings.IsConfigFailedFax), (string x) => { errorMsg = x; }))
                {
                    return false;
                }
            }
            catch (System.IO.IOException exc)
            {
                // Only IOException is caught here. Other exceptions leave the method, but the
                // finally block still reports any message captured before them.
                errorMsg = exc.Message;
                return false;
            }
            finally
            {
                // Runs on every exit, so a captured message reaches the log and out_errMsg exactly
                // once, whichever return was taken.
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    Fire_Out_Log_Error(string.Format("{0}{1}", LogPrefix, errorMsg));
                    out_errMsg(errorMsg);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes one header per To recipient, numbered from Recipient-1 upward. Each value has six
        /// ';'-terminated fields: number without domain, full name, company, department, first name
        /// and last name. For example, number "+1 23@host", Ann Lee, company "Co" and no department
        /// give "+123;Ann Lee;Co;;Ann;Lee;" in the prefixed Recipient-1 header. The first failed
        /// header stops the loop.
        /// </summary>
        private bool AddRecipientsToSMTP(Action<string> out_errMsg)
        {
            int count = 1;
            IEnumerable<XsDnRecipient> rec2SendFax = UmItem.Recipients.Where<XsDnRecipient>((XsDnRecipient rec) => { return rec.RecipientType == XsDnRecipientType.To; });
            foreach (XsDnRecipient xdnF in rec2SendFax.ToList())
            {
                string fullName_1 = string.Empty;
                // The full name is "First Last" only when both parts are present. Otherwise it is
                // the last name alone, which may be empty.
                if (!string.IsNullOrEmpty(xdnF.FirstName) && !string.IsNullOrEmpty(xdnF.LastName))
                {
                    fullName_1 = string.Format("{0} {1}", xdnF.FirstName, xdnF.LastName);
                }
                else
                {
                    fullName_1 = xdnF.LastName;
                }
                string allRecipientInfo = string.Format("{0};{1};{2};{3};{4};{5};", GetNumberWithoutDomain.Execute(xdnF.Number), fullName_1, xdnF.Company, xdnF.Department, xdnF.FirstName, xdnF.LastName);
                string recipientCountProp = string.Format("Recipient-{0}", count);
                if (!MailItemServices.AddSMTPHeader(MailItem, recipientCountProp, allRecipientInfo, out_errMsg))
                {
                    return false;
                }
                count++;
            }

            return true;
        }

        /// <summary>
        /// In the base class these feed the To and CC fields with spaces removed but any domain
        /// kept. The Recipient-n headers carry the numbers without the domain.
        /// </summary>
        protected override IEnumerable<XsDnRecipient> Recipients
        {
            get { return UmItem.Recipients; }
        }
        protected override string Subject
        {
            get { return UmItem.Subject; }
        }
        protected override string Body
        {
            get { return UmItem.Body; }
        }
        protected override XsDnImportance Importance
        {
            get { return UmItem.Importance; }
        }
        protected override string SendOptions
        {
            get { return UmItem.SendOptions; }
        }
        protected override DateTime SendTime
        {
            get { return UmItem.SendTime; }
        }
    }
}
