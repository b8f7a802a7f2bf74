/*
 * Routes one fax send. Recipients are first domain-qualified; interactive mode then shows a new
 * mail item, while other modes reject the Retain option and send either through the internal
 * interface, optionally followed by a sent item, or through MAPI. Results go to the caller's
 * callback, and each child's log messages are forwarded through this facade's events.
 */
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions;
using System;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Facades
{
    internal class FacadeSendFax : FacadeSendBase
    {
        readonly SendViaMailItem.SendViaMailItemFax _sendViaMailMessageFax;

        readonly SentItem.CreateSentItemFax _createSentItemFax;

        readonly SendViaMapi.SendViaMapiFax _sendViaMapiFax;

        readonly CreateAndShowNewMailItem.CreateAndShowNewMailItemFax _createAndShowNewFaxMailItem;

        const string LogPrefix = "SendStrategy.DirectRespectivelyMapi.SendFaxFacade - ";

        public FacadeSendFax()
        {
            _createAndShowNewFaxMailItem = new CreateAndShowNewMailItem.CreateAndShowNewMailItemFax();
            _sendViaMapiFax = new SendViaMapi.SendViaMapiFax();
            _createSentItemFax = new SentItem.CreateSentItemFax();

            // Child loggers are hooked to the facade's Fire methods, so the facade's own log
            // events need subscribers before Execute runs.
            _createAndShowNewFaxMailItem.Out_Log_Debug += Fire_Out_Log_Debug;
            _createAndShowNewFaxMailItem.Out_Log_Error += Fire_Out_Log_Error;

            _sendViaMapiFax.Out_Log_Debug += Fire_Out_Log_Debug;
            _sendViaMapiFax.Out_Log_Error += Fire_Out_Log_Error;

            _sendViaMailMessageFax = new SendViaMailItem.SendViaMailItemFax();
            _sendViaMailMessageFax.Out_Log_Debug += Fire_Out_Log_Debug;
            _sendViaMailMessageFax.Out_Log_Error += Fire_Out_Log_Error;

            _createSentItemFax.Out_Log_Debug += Fire_Out_Log_Debug;
            _createSentItemFax.Out_Log_Error += Fire_Out_Log_Error;
        }

        public void Execute(FaxItem a_faxItem, bool a_createSentItem, SendModes a_sendMode, UMSettings a_umSettings, Action<SendResult> out_sendResult)
        {
            // Numbers are rewritten before any branch, so the interactive path sees qualified
            // addresses too.
            a_faxItem.Recipients.ForEach(x => x.AddDomain2Number(a_umSettings, SupportedUMFunctionality.SendFax));

            if (a_sendMode == SendModes.Interactive)
            {
                // Interactive mode returns before the send option check, so Retain is not rejected
                // on this path.
                _createAndShowNewFaxMailItem.Exectue(a_faxItem, out_sendResult);
                return;
            }

            if (IsNotSupportedSendOption(a_faxItem.SendOptions))
            {
                out_sendResult(new SendResult(false, $"Sendoption '{a_faxItem.SendOptions}' is not supported by DirectRespectivelyMapiStrategy-FAX"));
                Fire_Out_Log_Debug($"{LogPrefix} Sendoption '{a_faxItem.SendOptions}' is not supported by this strategy.");
                return;
            }

            // Exact, case-sensitive match: any other value, null included, takes the MAPI path,
            // which does not create a sent item here.
            if (a_umSettings.GeneralSettings.ClientSendMailMethod == "InternalInterface")
            {
                _sendViaMailMessageFax.Execute(a_faxItem, a_umSettings, out_sendResult);
                if (a_createSentItem)
                {
                    // Runs whatever the send reported, and out_sendResult then receives a second
                    // result.
                    _createSentItemFax.Execute(a_faxItem, a_umSettings, out_sendResult);
                }
            }
            else
            {
                _sendViaMapiFax.Execute(a_faxItem, a_umSettings, out_sendResult);
            }
        }
    }
}
