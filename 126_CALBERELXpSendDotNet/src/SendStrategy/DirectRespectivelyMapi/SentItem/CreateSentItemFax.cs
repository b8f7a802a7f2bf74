/*
 * Fills the fax-specific fields of a sent item for CreateSentItemBase: message class, subject,
 * plain and HTML body, delivery options and send time as named public strings, SMTP headers for
 * send options, cover page, confirmation choices and importance, then attachments and recipients.
 * Each setter stops the chain with false at its first failure, and the base class turns that into
 * a failed SendResult.
 */
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using Outlook=Microsoft.Office.Interop.Outlook;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.SentItem
{
    internal class CreateSentItemFax :CreateSentItemBase<FaxItem>
    {
        protected override string LogPrefix 
        { 
            get {return "CreateSentItemFax - "; }
        }

        protected override string MsgClass 
        { 
            // Custom message class under IPM.Note that marks the item as a fax.
            get {return "IPM.Note.CALBEREL.FAX"; }
        }

        /// <summary>
        /// Reads the UmItem and UmSettings stored by Execute beforehand; UmSettings and its
        /// FaxSettings must be non-null for the confirmation headers below.
        /// </summary>
        protected override bool Try_SetRDOMailItemsProperties(object a_rdoMailItem, object a_rdoSession)
        {
            if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem,"Subject",     UmItem.Subject,     Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem,"Body",        UmItem.Body,        Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem,"BodyFormat",  UmItem.BodyFormat,  Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem, "HTMLBody", UmItem.HtmlBody, Fire_Out_Log_Error))
                return false;

            // The same SendOptions value is written here as a public string and again below as an
            // SMTP header.
            if (!Redemption.Try_RDO_SetPublicString(a_rdoMailItem, "XpDelivery",UmItem.SendOptions,30,Fire_Out_Log_Error))
                return false;

            // SendTime is stored as its ToString text rather than as a typed value.
            if (!Redemption.Try_RDO_SetPublicString(a_rdoMailItem, "XpDateTime", UmItem.SendTime.ToString(), 30, Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetSmtpHeader(a_rdoMailItem, "SendOptions", UmItem.SendOptions, Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetSmtpHeader(a_rdoMailItem, "CoverPageGuid", UmItem.CoverPageGuid.ToString(), Fire_Out_Log_Error))
                return false;

            // Each confirmation header gets its value from GetValuePossiblyChangeableByUser, which
            // takes the item's own flag and the matching flag from the fax settings.
            if (!Redemption.Try_RDO_SetSmtpHeader(a_rdoMailItem, 
                                                  "FaxCopyConfSuccess", 
                                                  GetValuePossiblyChangeableByUser.Execute(UmItem.IsFaxCopyConfirmation, UmSettings.FaxSettings.IsFaxCopyConfirmation), 
                                                  Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetSmtpHeader(a_rdoMailItem, 
                                                  "FaxCopyConfFailed", 
                                                  GetValuePossiblyChangeableByUser.Execute(UmItem.IsFaxCopyConfirmation, UmSettings.FaxSettings.IsFaxCopyConfirmation), 
                                                  Fire_Out_Log_Error))
                return false;

            // ConfSuccess takes the item's IsConfigSuccessFax flag combined with the server's
            // IsConfigSuccessFax setting.
            if (!Redemption.Try_RDO_SetSmtpHeader(a_rdoMailItem, 
                                                  "ConfSuccess", 
                                                  GetValuePossiblyChangeableByUser.Execute(UmItem.IsConfigSuccessFax, UmSettings.FaxSettings.IsConfigSuccessFax), 
                                                  Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetSmtpHeader(a_rdoMailItem, 
                                                 "ConfFailed", 
                                                 GetValuePossiblyChangeableByUser.Execute(UmItem.IsConfigFailedFax, UmSettings.FaxSettings.IsConfigFailedFax), 
                                                 Fire_Out_Log_Error))
                return false;

            // Importance is written as the text of its ToString value.
            if (!Redemption.Try_RDO_SetSmtpHeader(a_rdoMailItem, "Importance", UmItem.Importance.ToString(), Fire_Out_Log_Error))
                return false;

            // Attachments are added before recipients; if either fails, Execute returns before
            // SaveAndMove2SentItemsFolder, so the item is never saved.
            if (!Redemption.Try_RDO_AddAttachment_SentItem(a_rdoMailItem, UmItem, Fire_Out_Log_Error))
                return false;


            if (!Redemption.RDO_Try_AddRecipients(a_rdoMailItem, UmItem.Recipients, Fire_Out_Log_Error))
                return false;
            
            return true;
        }
    }
}
