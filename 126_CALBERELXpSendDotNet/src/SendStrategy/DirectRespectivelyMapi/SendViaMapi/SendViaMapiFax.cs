/*
 * Fills in the fax-specific parts of the MAPI send. The common properties come straight from the
 * FaxItem. Try_SetRDOMailItemsProperties writes, in this order, the delivery and time strings, the
 * cover page header, the recipient header, four confirmation headers and the attachment. The first
 * step that fails returns false, which makes the base report failure without sending, and an
 * exception anywhere in the sequence is logged and also gives false.
 */
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions;
using System;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.SendViaMapi
{
    internal class SendViaMapiFax : SendViaMapiBase<FaxItem>
    {
        protected override string LogPrefix => $"SendStrategy.DirectRespectivelyMapi.SendViaMapiFax - ";
        /// <summary>
        /// Set by the base right after it creates the item as IPM.Note.
        /// </summary>
        protected override string MsgClass => "IPM.Note.CALBEREL.FAX";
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

                // ToString uses the current culture, so the stored text follows the machine's date
                // format settings.
                if (!Redemption.Try_RDO_SetPublicString(
                    a_rdoMailItem,
                    "XpDateTime",
                    UmItem.SendTime.ToString(),
                    30,
                    x => Fire_Out_Log_Error(x))) { return false; }

                if (!Redemption.Try_RDO_SetSmtpHeader(
                    a_rdoMailItem,
                    "CoverPageGuid",
                    UmItem.CoverPageGuid.ToString(),
                    x => Fire_Out_Log_Error(x))) { return false; }

                // The recipient step has no return value; its callback sets the To header, hands
                // the string to the base through out_to and logs it, and a failing To header is
                // only logged.
                Redemption.RDO_SetSmtpHeaderRecipients(
                    a_rdoMailItem,
                    UmItem.Recipients,
                    UmSettings.FaxSettings.FaxDomain,
                    x =>
                    {
                        Redemption.Try_RDO_SetSmtpHeader(a_rdoMailItem, "To", x, er => Fire_Out_Log_Error(er));
                        out_to(x);
                        Fire_Out_Log_Debug($"{LogPrefix}Try_SetMailItemsProperties To: {x}");
                    },
                    x => Fire_Out_Log_Error(x));

                // Both copy-confirmation headers take the same value, built from the item's and
                // the settings' IsFaxCopyConfirmation.
                if (!Redemption.Try_RDO_SetSmtpHeader(
                    a_rdoMailItem,
                    "FaxCopyConfSuccess",
                    GetValuePossiblyChangeableByUser.Execute(UmItem.IsFaxCopyConfirmation, UmSettings.FaxSettings.IsFaxCopyConfirmation),
                    x => Fire_Out_Log_Error(x))) { return false; }

                if (!Redemption.Try_RDO_SetSmtpHeader(
                    a_rdoMailItem,
                    "FaxCopyConfFailed",
                    GetValuePossiblyChangeableByUser.Execute(UmItem.IsFaxCopyConfirmation, UmSettings.FaxSettings.IsFaxCopyConfirmation),
                    x => Fire_Out_Log_Error(x))) { return false; }

                if (!Redemption.Try_RDO_SetSmtpHeader(
                    a_rdoMailItem,
                    "ConfSuccess",
                    GetValuePossiblyChangeableByUser.Execute(UmItem.IsConfigSuccessFax, UmSettings.FaxSettings.IsConfigSuccessFax),
                    x => Fire_Out_Log_Error(x))) { return false; }

                if (!Redemption.Try_RDO_SetSmtpHeader(
                    a_rdoMailItem,
                    "ConfFailed",
                    GetValuePossiblyChangeableByUser.Execute(UmItem.IsConfigFailedFax, UmSettings.FaxSettings.IsConfigFailedFax),
                    x => Fire_Out_Log_Error(x))) { return false; }

                // Added last, so a failing attachment aborts the send after all headers are
                // already set on the unsent item.
                if (!Redemption.Try_RDO_AddAttachment(
                    a_rdoMailItem,
                    UmItem,
                    x => Fire_Out_Log_Error(x))) { return false; }

                isSuccess = true;
            }
            catch (Exception exc)
            {
                // Only this catch adds LogPrefix; step failures above log the helper's message
                // unchanged.
                Fire_Out_Log_Error($"{LogPrefix} Try_SetRDOMailItemsProperties Exception: {exc}");
                isSuccess = false;
            }
            return isSuccess;
        }
    }
}
