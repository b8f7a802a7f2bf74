/*
 * Fills the SMS-specific fields of a sent item for CreateSentItemBase: subject, body, delivery
 * options and send time as public strings, importance as an SMTP header, then the recipients,
 * stopping at the first setter that fails.
 */
using CALBEREL.Component.contracts.XpSendDotNet;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.SentItem
{
    internal class CreateSentItemSms : CreateSentItemBase<SmsItem>
    {
        protected override string LogPrefix 
        { 
            get {return "CreateSentItemSms";}
        }

        protected override string MsgClass
        { 
            // Custom message class under IPM.Note that marks the item as an SMS.
            get {return "IPM.Note.CALBEREL.SMS";}
        }

        protected override bool Try_SetRDOMailItemsProperties(object a_rdoMailItem, object a_rdoSession)
        {
            if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem, "Subject", UmItem.Subject, Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetProperty(a_rdoMailItem,"Body", UmItem.Body, Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetPublicString(a_rdoMailItem,"XpDelivery", UmItem.SendOptions, 30, Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetPublicString(a_rdoMailItem,"XpDateTime", UmItem.SendTime.ToString(), 30, Fire_Out_Log_Error))
                return false;

            if (!Redemption.Try_RDO_SetSmtpHeader(a_rdoMailItem,"Importance", UmItem.Importance.ToString(), Fire_Out_Log_Error))
                return false;

            // Unlike the fax version, there are no attachments, HTML body or confirmation headers;
            // the result of adding recipients becomes the method's result.
            return Redemption.RDO_Try_AddRecipients(a_rdoMailItem, UmItem.Recipients, Fire_Out_Log_Error);
        }
    }
}
