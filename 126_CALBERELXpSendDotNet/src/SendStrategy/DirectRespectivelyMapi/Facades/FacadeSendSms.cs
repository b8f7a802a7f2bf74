/*
 * Routes one SMS send along the same steps as the fax facade. Recipient numbers get the SMS
 * domain, interactive mode opens a new item for the user, and Retain is refused. The remaining
 * sends go through the internal interface with an optional sent item, or through MAPI. Results
 * reach the caller only through out_sendResult.
 */
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions;
using System;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Facades
{
    internal class FacadeSendSms : FacadeSendBase
    {
        const string LogPrefix = "SendStrategy.DirectRespectivelyMapi.SendSms - ";

        readonly CreateAndShowNewMailItem.CreateAndShowNewMailItemSms _createAndShowNewMailItemSmsItem;

        readonly SentItem.CreateSentItemSms _createSentItemSms;

        readonly SendViaMailItem.SendViaMailItemSms _sendViaMailMessageSms;

        readonly SendViaMapi.SendViaMapiSms _sendViaMapiSms;

        public FacadeSendSms()
        {
            _createAndShowNewMailItemSmsItem = new CreateAndShowNewMailItem.CreateAndShowNewMailItemSms();
            _createSentItemSms = new SentItem.CreateSentItemSms();

            _sendViaMailMessageSms = new SendViaMailItem.SendViaMailItemSms();

            _sendViaMapiSms = new SendViaMapi.SendViaMapiSms();

            // All four children forward their debug and error messages to this facade's events.
            _createAndShowNewMailItemSmsItem.Out_Log_Debug += Fire_Out_Log_Debug;
            _createAndShowNewMailItemSmsItem.Out_Log_Error += Fire_Out_Log_Error;

            _createSentItemSms.Out_Log_Debug += Fire_Out_Log_Debug;
            _createSentItemSms.Out_Log_Error += Fire_Out_Log_Error;

            _sendViaMailMessageSms.Out_Log_Debug += Fire_Out_Log_Debug;
            _sendViaMailMessageSms.Out_Log_Error += Fire_Out_Log_Error;

            _sendViaMapiSms.Out_Log_Debug += Fire_Out_Log_Debug;
            _sendViaMapiSms.Out_Log_Error += Fire_Out_Log_Error;
        }

        public void Execute(SmsItem a_item, bool a_createSentItem, SendModes a_sendMode, UMSettings a_umSettings, Action<SendResult> out_sendResult)
        {
            // AddDomain2Number changes each recipient in the caller's list and skips numbers that
            // already contain @.
            a_item.Recipients.ForEach(x => x.AddDomain2Number(a_umSettings, SupportedUMFunctionality.SendSms));

            if (a_sendMode == SendModes.Interactive)
            {
                // Returns before the send option and the send method are looked at.
                _createAndShowNewMailItemSmsItem.Exectue(a_item, out_sendResult);
                return;
            }

            if (IsNotSupportedSendOption(a_item.SendOptions))
            {
                // The result is reported first, then the reason is logged as debug, not as error.
                out_sendResult(new SendResult(false, $"Sendoption '{a_item.SendOptions}' is not supported by DirectRespectivelyMapiStrategy-SMS"));
                Fire_Out_Log_Debug($"{LogPrefix} Sendoption '{a_item.SendOptions}' is not supported by this strategy.");
                return;
            }

            // Only the exact string InternalInterface selects the mail item path; anything else
            // goes to MAPI, where a_createSentItem is not used.
            if (a_umSettings.GeneralSettings.ClientSendMailMethod == "InternalInterface")
            {
                _sendViaMailMessageSms.Execute(a_item, a_umSettings, out_sendResult);
                if (a_createSentItem)
                {
                    // Called after the send whether or not it succeeded, so the callback can
                    // receive two results.
                    _createSentItemSms.Execute(a_item, a_umSettings, out_sendResult);
                }
            }
            else
            {
                _sendViaMapiSms.Execute(a_item, a_umSettings, out_sendResult);
            }
        }
    }
}
