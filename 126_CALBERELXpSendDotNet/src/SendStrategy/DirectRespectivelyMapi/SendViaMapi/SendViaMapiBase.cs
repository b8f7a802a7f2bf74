/*
 * Sends a fax or SMS item through an RDO session as a template. Execute runs a fixed order of
 * session setup, profile lookup, logon, mail item creation and common properties, then asks the
 * subclass for its kind-specific properties and the recipient string. The item and settings are
 * kept in properties so the subclass overrides read the current call's values. With a recipient
 * string the item is sent; without one it is only saved. Each path through Execute ends in one
 * callback result.
 */
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions;
using System;
using System.Reflection;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.SendViaMapi
{
    internal abstract class SendViaMapiBase<T>
    {
        protected abstract string LogPrefix { get; }
        protected abstract string MsgClass { get; }
        protected abstract string Subject { get; }
        protected abstract string Body { get; }
        protected abstract XsDnImportance Importance { get; }
        protected abstract string SendOption { get; }
        protected abstract DateTime SendTime { get; }

        /// <summary>
        /// Execute raises Out_Log_Debug directly and the Fire methods do too, so a subscriber must
        /// be attached before Execute runs.
        /// </summary>
        public event Action<string> Out_Log_Debug;
        public event Action<string> Out_Log_Error;

        protected void Fire_Out_Log_Debug(string a_msg) { Out_Log_Debug(a_msg); }
        protected void Fire_Out_Log_Error(string a_msg) { Out_Log_Error(a_msg); }

        /// <summary>
        /// Overwritten by each Execute call, so one instance handles one send at a time; the
        /// abstract property overrides read from these.
        /// </summary>
        protected T UmItem { get; private set; }
        protected UMSettings UmSettings { get; private set; }

        /// <summary>
        /// Each step reports a failure and stops, so later steps run only on an item whose earlier
        /// properties were set. Session, profile, logon and item-creation failures report a false
        /// SendResult. Property and header failures report a false SendResult as well.
        /// </summary>
        public void Execute(T a_umItem, UMSettings a_umSettings, Action<SendResult> out_sendResult)
        {
            Out_Log_Debug($"{LogPrefix} Start SendFaxViaMapi");

            // Must come before any override is read, since Subject, Body and the others read
            // UmItem and UmSettings.
            UmItem = a_umItem;
            UmSettings = a_umSettings;

            object rdoSession = null;
            object rdoMailItem = null;

            // Session, profile and logon errors are logged with LogPrefix; the later property
            // steps log the helper's message as it is.
            if (!Redemption.Try_RDO_CreateRdoSession(
                x => { rdoSession = x; },
                errMsg => { Out_Log_Error($"{LogPrefix}{errMsg}"); }
                ))
            {
                out_sendResult(new SendResult(false, $"RdoSession could not be created"));
                return;
            }

            string currentOlProfile = string.Empty;

            if (!Redemption.Try_RDO_GetCurrentOutlookProfile(
                x => { currentOlProfile = x; },
                logMsg => { Out_Log_Debug($"{LogPrefix}{logMsg}"); },
                errMsg => { Out_Log_Error($"{LogPrefix}{errMsg}"); }
                ))
            {
                out_sendResult(new SendResult(false, $"Could not get current Outlook Profile"));
                return;
            }

            if (!Redemption.Try_RDO_Logon(
                rdoSession,
                currentOlProfile,
                errMsg => { Out_Log_Error($"{LogPrefix}{errMsg}"); }
                ))
            {
                out_sendResult(new SendResult(false, $"Could not logon"));
                return;
            }

            // The item is created as IPM.Note and gets its specific message class from MsgClass
            // right after.
            if (!Redemption.Try_RDO_CreateMailItem(
                rdoSession,
                "IPM.Note",
                x => { rdoMailItem = x; },
                errMsg => { Out_Log_Error($"{LogPrefix}{errMsg}"); }
                ))
            {
                out_sendResult(new SendResult(false, $"Could not create RdoMailItem"));
                return;
            }

            if (!Redemption.Try_RDO_SetProperty(
                rdoMailItem,
                "MessageClass",
                MsgClass,
                errMsg => { Fire_Out_Log_Error(errMsg); })) { out_sendResult(new SendResult(false, $"Could not set MessageClass")); return; }

            if (!Redemption.Try_RDO_SetProperty(
                rdoMailItem,
                "Subject",
                Subject,
                errMsg => { Fire_Out_Log_Error(errMsg); })) { out_sendResult(new SendResult(false, $"Could not set Subject")); return; }

            if (!Redemption.Try_RDO_SetProperty(
                rdoMailItem,
                "Body",
                Body,
                errMsg => { Fire_Out_Log_Error(errMsg); })) { out_sendResult(new SendResult(false, $"Could not set Body")); return; }

            if (!Redemption.Try_RDO_SetSmtpHeader(
                rdoMailItem,
                "Importance",
                Importance.ToSmtpHeaderImportance(),
                errMsg => { Fire_Out_Log_Error(errMsg); })) { out_sendResult(new SendResult(false, $"Could not set Importance header")); return; }

            // Exact match on DateTime: the send time goes out as DateUTC and TimeUTC headers and
            // no SendOptions header is written; a UTC time of 14:05:09 gives TimeUTC 140509.
            if (SendOption == "DateTime")
            {
                string utcTime = string.Empty;
                string utcDate = string.Empty;
                SendTime.GetUTCValues((date, time) =>
                {
                    utcDate = date;
                    utcTime = time;
                });

                if (!Redemption.Try_RDO_SetSmtpHeader(
                    rdoMailItem,
                    "DateUTC",
                    utcDate,
                    errMsg => { Fire_Out_Log_Error(errMsg); })) { out_sendResult(new SendResult(false, $"Could not set DateUTC header")); return; }

                if (!Redemption.Try_RDO_SetSmtpHeader(
                    rdoMailItem,
                    "TimeUTC",
                    utcTime,
                    errMsg => { Fire_Out_Log_Error(errMsg); })) { out_sendResult(new SendResult(false, $"Could not set TimeUTC header")); return; }
            }
            else
            {
                // Every other option is written unchanged as the SendOptions header.
                if (!Redemption.Try_RDO_SetSmtpHeader(
                rdoMailItem,
                "SendOptions",
                SendOption,
                errMsg => { Fire_Out_Log_Error(errMsg); })) { out_sendResult(new SendResult(false, $"Could not set SendOptions header")); return; }
            }

            string to = string.Empty;

            // The subclass may report the recipient string through the callback; when it reports
            // more than once, the last value is kept.
            if (!Try_SetRDOMailItemsProperties(rdoMailItem, rdoSession, x => { to = x; }))
            {
                out_sendResult(new SendResult(false, $"Could not create SentItems properties"));
                return;
            }

            // Without recipients the item is saved instead of sent and success is reported; a save
            // error only appears in the error log.
            if (string.IsNullOrEmpty(to))
            {
                Try_KeepInDraftsFolder(rdoMailItem, x => { Out_Log_Error($"{LogPrefix}{x}"); });
                out_sendResult(new SendResult(true, string.Empty));
                return;
            }

            // Its result does not stop the send; a failure to set To is only logged.
            Redemption.Try_RDO_SetProperty(rdoMailItem, "To", to, x => { Out_Log_Error($"{LogPrefix}{x}"); });

            if (!Try_SendMailItem(rdoMailItem, x => { Out_Log_Error($"{LogPrefix}{x}"); }))
            {
                out_sendResult(new SendResult(false, $"Could not send MailItem"));
                return;
            }

            out_sendResult(new SendResult(true, string.Empty));
        }

        private bool Try_SendMailItem(object a_rdoMailItem, Action<string> out_errMsg)
        {
            bool isSuccess = false;
            try
            {
                // The item is typed as object, so Send is called late-bound by name; any exception
                // from the call is turned into an error message and false.
                a_rdoMailItem.GetType().InvokeMember(
                        "Send",
                        BindingFlags.InvokeMethod,
                        null,
                        a_rdoMailItem,
                        null);
                isSuccess = true;
            }
            catch (Exception exc)
            {
                out_errMsg($"Try_SendMailItem Exception: {exc}");
            }
            return isSuccess;
        }
        private bool Try_KeepInDraftsFolder(object a_mailItem, Action<string> out_errMsg)
        {
            bool isSuccess = false;
            try
            {
                // Calls Save by name in the same late-bound way as Try_SendMailItem.
                a_mailItem.GetType().InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod, null, a_mailItem, null);
                isSuccess = true;
            }
            catch (Exception exc)
            {
                out_errMsg($"Try_KeepInDraftsFolder Exception: {exc}");
            }
            return isSuccess;
        }

        /// <summary>
        /// Return false to stop Execute with a failed result; call out_to with the recipient
        /// string, or leave it uncalled to have the item saved instead of sent.
        /// </summary>
        protected abstract bool Try_SetRDOMailItemsProperties(
            object a_rdoMailItem,
            object a_rdoSession,
            Action<string> out_to);
    }
}
