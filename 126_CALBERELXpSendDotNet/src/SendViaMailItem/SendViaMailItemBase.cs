/*
 * Sends a fax or SMS item as a MailItem through UMSMailMessage.Send. Execute stores the item and
 * settings, builds a new MailItem, fills in the parts common to all item kinds, lets the subclass
 * add its own headers, and then sends. Subclasses supply item values through the abstract
 * properties and SetMailMessagePropertiesSpecific. Those read UmItem and UmSettings, so they
 * depend on Execute having set them first. A failing step reports its message as an unsuccessful
 * SendResult and stops the chain before sending.
 */
using System;
using System.Collections.Generic;

using CALBEREL.Atlas.MessageStore;
using CALBEREL.Atlas.UMS;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.GetUMSettings.Atlas;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions;

namespace CALBEREL.XpSendDotNet.SendViaMailItem
{
    internal abstract class SendViaMailItemBase<T>
    {
        public event Action<string> Out_Log_Debug;
        public event Action<string> Out_Log_Error;
        protected void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug(a_msg);
        }
        protected void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error(a_msg);
        }

        // -----------------------------------------------------------------------

        protected abstract string LogPrefix { get; }
        protected abstract IEnumerable<XsDnRecipient> Recipients { get; }
        protected abstract string Subject { get; }
        protected abstract string Body { get; }
        protected abstract XsDnImportance Importance { get; }
        protected abstract string SendOptions { get; }
        protected abstract DateTime SendTime { get; }

        // -----------------------------------------------------------------------

        protected abstract bool SetMailMessagePropertiesSpecific(Action<string> out_errMsg);

        // -----------------------------------------------------------------------

        protected MailItem MailItem { get; private set; }
        protected T UmItem { get; private set; }
        protected UMSettings UmSettings { get; private set; }

        // -----------------------------------------------------------------------

        public void Execute(T a_umItem, UMSettings a_umSettings, Action<SendResult> out_sendResult)
        {

            // These must be assigned before any property building, because the abstract properties
            // and the subclass code read them.
            UmItem = a_umItem;
            UmSettings = a_umSettings;

            MailItem = new MailItem();
            if (MailItem == null)
            {
                out_sendResult(new SendResult(false, "MailItem could not be created."));
                return;
            }
            // The error callback turns a helper message into a failed SendResult, and the false
            // return then ends Execute without sending.
            if (!SetMailMessagePropertiesCommon((string errMsg) => { out_sendResult(new SendResult(false, errMsg)); return; }))
            {
                return;
            }
            if (!SetMailMessagePropertiesSpecific((string errMsg) => { out_sendResult(new SendResult(false, errMsg)); return; }))
            {
                return;
            }

            string sendResult = string.Empty;
            Out_Log_Debug(string.Format("SendViaMailItem: ClientSendMailMethod = {0}", a_umSettings.GeneralSettings.ClientSendMailMethod));
            Out_Log_Debug(string.Format("SendViaMailItem: UmSettings = {0}", a_umSettings.ToString()));

            // Result blocks until the client connection exists. The outcome and the text returned
            // by Send are passed on unchanged as the SendResult.
            bool ok = UMSMailMessage.Send(ClientConnection.CreateWithNoParentAsync().Result.Unity, MailItem, out sendResult);

            out_sendResult(new SendResult(ok, sendResult));
        }

        // -----------------------------------------------------------------------

        private bool SetMailMessagePropertiesCommon(Action<string> out_errMsg)
        {
            if (!MailItemServices.AddRecipients(MailItem, Recipients, (string x) => { out_errMsg(x); return; }))
            {
                return false;
            }
            if (!MailItemServices.AddBody(MailItem, Body, (string x) => { out_errMsg(x); return; }))
            {
                return false;
            }

            // Importance goes out as the prefixed Importance header, with its value text produced
            // by ToSmtpHeaderImportance.
            if (!MailItemServices.AddSMTPHeader(MailItem, "Importance", Importance.ToSmtpHeaderImportance(), (string x) => { out_errMsg(x); return; }))
            {
                return false;
            }

            // The exact, case-sensitive text "DateTime" selects a scheduled send, and the send
            // time is split into UTC date and time headers. Any other value, including an empty
            // one, is written as-is into a SendOptions header.
            if (SendOptions == "DateTime")
            {
                string date = string.Empty;
                string time = string.Empty;
                SendTime.GetUTCValues((string x, string y) => { date = x; time = y; return; });
                if (!MailItemServices.AddSMTPHeader(MailItem, "DateUTC", date, (string x) => { out_errMsg(x); return; }))
                {
                    return false;
                }
                if (!MailItemServices.AddSMTPHeader(MailItem, "TimeUTC", time, (string x) => { out_errMsg(x); return; }))
                {
                    return false;
                }
            }
            else
            {
                if (!MailItemServices.AddSMTPHeader(MailItem, "SendOptions", SendOptions, (string x) => { out_errMsg(x); return; }))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
