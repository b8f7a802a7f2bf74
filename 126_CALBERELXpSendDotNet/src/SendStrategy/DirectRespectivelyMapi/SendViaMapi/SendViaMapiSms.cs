/*
 * Fills in the SMS-specific parts of the MAPI send: delivery and time strings, the sender number,
 * two confirmation headers and finally the recipient header, with no attachment. A step that fails
 * ends the method with false, and any exception is logged and also yields false, so the base then
 * reports failure and does not send.
 */
using CALBEREL.Component.contracts.XpSendDotNet;
using System;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.SendViaMapi
{
    internal class SendViaMapiSms : SendViaMapiBase<SmsItem>
    {
        protected override string LogPrefix => $"SendStrategy.DirectRespectivelyMapi.SendViaMapiSms - ";
        protected override string MsgClass => "IPM.Note.CALBEREL.SMS";
        protected override string Subject => UmItem.Subject;
        protected override string Body => UmItem.Body;
        protected override XsDnImportance Importance => UmItem.Importance;
        protected override string SendOption => UmItem.SendOptions;
        protected override DateTime SendTime => UmItem.SendTime;

        protected override bool Try_SetRDOMailItemsProperties(
            object a_rdoMailItem,
            object a_rdoSession,
            Action<string> out_to)
        {
            bool isSuccess = false;
            try
            {
                if (!Redemption.Try_RDO_SetPublicString(
                    a_rdoMailItem,
                    "XpDelivery",
                    UmItem.SendOptions,
                    30,
                    x => Fire_Out_Log_Error(x))) { return false; }

                // Unlike the fax version, SendTime is passed as it is rather than converted with
                // ToString.
                if (!Redemption.Try_RDO_SetPublicString(
                    a_rdoMailItem,
                    "XpDateTime",
                    UmItem.SendTime,
                    30,
                    x => Fire_Out_Log_Error(x))) { return false; }

                // The sender's phone number goes out as the SenderNumber header.
                if (!Redemption.Try_RDO_SetSmtpHeader(
                    a_rdoMailItem,
                    "SenderNumber",
                    UmItem.Sender.Phone,
                    x => Fire_Out_Log_Error(x))) { return false; }

                // Success and failure confirmations come from separate flags, each combined with
                // its counterpart in the SMS settings.
                if (!Redemption.Try_RDO_SetSmtpHeader(
                    a_rdoMailItem,
                    "ConfSuccess",
                    GetValuePossiblyChangeableByUser.Execute(UmItem.IsConfirmationOnSuccess, UmSettings.SmsSettings.IsConfirmationOnSuccess),
                    x => Fire_Out_Log_Error(x))) { return false; }

                if (!Redemption.Try_RDO_SetSmtpHeader(
                    a_rdoMailItem,
                    "ConfFailed",
                    GetValuePossiblyChangeableByUser.Execute(UmItem.IsConfirmationOnFailure, UmSettings.SmsSettings.IsConfirmationOnFailure),
                    x => Fire_Out_Log_Error(x))) { return false; }

                // Uses the SMS domain; the callback sets the To header, passes the string to the
                // base through out_to and logs it, and a failing To header is only logged.
                Redemption.RDO_SetSmtpHeaderRecipients(
                    a_rdoMailItem,
                    UmItem.Recipients,
                    UmSettings.SmsSettings.SMSDomain,
                    x =>
                    {
                        Redemption.Try_RDO_SetSmtpHeader(a_rdoMailItem, "To", x, er => Fire_Out_Log_Error(er));
                        out_to(x);
                        Fire_Out_Log_Debug($"{LogPrefix}Try_SetMailItemsProperties To: {x}");
                    },
                    x => Fire_Out_Log_Error(x));

                // Reached once the recipient step has run; if its callback never fired, the base
                // saves the item instead of sending it.
                isSuccess = true;
            }
            catch (Exception exc)
            {
                Fire_Out_Log_Error($"{LogPrefix} Try_SetRDOMailItemsProperties Exception: {exc}");
                isSuccess = false;
            }
            return isSuccess;
        }
    }
}
