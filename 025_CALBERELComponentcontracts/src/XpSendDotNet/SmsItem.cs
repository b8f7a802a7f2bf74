/*
 * Collects one SMS for sending: body, subject, timing, importance, sender, recipients and optional
 * confirmation flags. Callers set the properties and add recipients, then pass the item on, and
 * ToString dumps it as a labeled multi-line block for logs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CALBEREL.Component.contracts.XpSendDotNet
{
    public class SmsItem
    {
        public string Body { get; set; }
        public string Subject { get; set; }
        public DateTime SendTime { get; set; }
        public string SendOptions { get; set; }
        public XsDnImportance Importance { get; set; }

        public List<XsDnRecipient> Recipients { get; private set; }
        public XsDnSender Sender { get; set; }
        public bool? IsConfirmationOnFailure { get; set; }
        public bool? IsConfirmationOnSuccess { get; set; }

        /// <summary>
        /// Unlike FaxItem, SendTime starts at the current local time, and SendOptions starts as
        /// "Directly". The confirmation flags start as null rather than false, so an unset choice
        /// can be told apart from an explicit false.
        /// </summary>
        public SmsItem()
        {
            Body = String.Empty;
            Subject = String.Empty;
            SendTime = DateTime.Now;
            SendOptions = "Directly";
            Sender = new XsDnSender();
            Importance = XsDnImportance.Normal;
            Recipients = new List<XsDnRecipient>();
            IsConfirmationOnFailure = null;
            IsConfirmationOnSuccess = null;
        }
        public void AddRecipient(XsDnRecipient a_recipient)
        {
            // Recipients are appended in call order with no duplicate check.
            Recipients.Add(a_recipient);
        }

        public override string ToString()
        {
            StringBuilder log = new StringBuilder();

            log.AppendLine("########### SmsItems Data - START #######################");
            log.AppendLine(String.Format("Body: '{0}'", Body));
            log.AppendLine(String.Format("Importance: '{0}'", Importance));
            log.AppendLine(String.Format("IsConfirmationOnFailure: '{0}'", IsConfirmationOnFailure));
            log.AppendLine(String.Format("IsConfirmationOnSuccess: '{0}'", IsConfirmationOnSuccess));
            log.AppendLine(String.Format("Sender: '{0}'", Sender));
            log.AppendLine(String.Format("SendOptions: '{0}'", SendOptions));
            log.AppendLine(String.Format("SendTime: '{0}'", SendTime));
            log.AppendLine(String.Format("Subject: '{0}'", Subject));
            // Each recipient gets its own line prefixed "Recipient:". The two confirmation lines
            // above print empty quotes while their flag is null.
            Recipients.ForEach(rec => log.AppendLine(String.Format("Recipient: {0}", rec.ToString())));
            log.AppendLine("########### SmsItems Data - END #########################");

            return log.ToString();
        }
    }
}
