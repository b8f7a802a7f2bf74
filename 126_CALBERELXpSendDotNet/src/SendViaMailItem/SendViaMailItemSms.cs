/*
 * Adds the SMS-specific headers to the mail item that SendViaMailItemBase built. These are the
 * success and failure confirmation flags, each derived from the item and the SMS settings, and the
 * sender's phone number. As in the fax variant, a helper message is stored locally and reported
 * once by the finally block, logged with the prefix and passed to the caller.
 */
using System;
using System.Collections.Generic;

using CALBEREL.Component.contracts.XpSendDotNet;

namespace CALBEREL.XpSendDotNet.SendViaMailItem
{
    internal class SendViaMailItemSms : SendViaMailItemBase<SmsItem>
    {
        protected override string LogPrefix
        {
            get { return "SendStrategy.DirectRespectivelyMapi.SendViaMailItemSms - "; }
        }

        protected override bool SetMailMessagePropertiesSpecific(Action<string> out_errMsg)
        {
            string errorMsg = string.Empty;
            // There is no catch here. An exception thrown while computing a header value, for
            // example when UmItem.Sender is null, runs the finally block and then leaves this
            // method and Execute.
            try
            {
                if (!MailItemServices.AddSMTPHeader(MailItem, "ConfSuccess", GetValuePossiblyChangeableByUser.Execute(UmItem.IsConfirmationOnSuccess, UmSettings.SmsSettings.IsConfirmationOnSuccess), (string x) => { errorMsg = x; }))
                {
                    return false;
                }
                if (!MailItemServices.AddSMTPHeader(MailItem, "ConfFailed", GetValuePossiblyChangeableByUser.Execute(UmItem.IsConfirmationOnFailure, UmSettings.SmsSettings.IsConfirmationOnFailure), (string x) => { errorMsg = x; }))
                {
                    return false;
                }
                if (!MailItemServices.AddSMTPHeader(MailItem, "SenderNumber", UmItem.Sender.Phone, (string x) => { errorMsg = x; }))
                {
                    return false;
                }
            }
            finally
            {
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    Fire_Out_Log_Error(string.Format("{0}{1}", LogPrefix, errorMsg));
                    out_errMsg(errorMsg);
                }
            }
            return true;
        }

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
