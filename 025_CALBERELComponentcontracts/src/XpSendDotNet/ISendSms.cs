using System;

namespace CALBEREL.Component.contracts.XpSendDotNet
{
    /// <summary>
    /// Contract for sending an SmsItem either silently or through an edit window; both paths report
    /// their outcome only through Out_SendSmsResult, so a caller must subscribe before calling.
    /// </summary>
    public interface ISendSms
    {
        /// <summary>
        /// Sends the sms without user interface or warning dialogs.
        /// 
        /// The result can be obtained by using the out /out_SendSmsResult/ event.
        /// </summary>
        void In_SendSilent(SmsItem a_items, bool a_createSentItem);

        /// <summary>
        /// A SendUMStrategy can be configured, that will be used to send the sms.
        /// </summary>
        void In_SendSilent(SmsItem a_items, bool a_createSentItem, string a_sendUMStrategyKey);

        /// <summary>
        /// Sends the sms and shows the new message in edit mode.
        /// 
        /// The result can be obtained by using the out /out_SendSmsResult/ event.
        /// </summary>
        void In_SendInteractive(SmsItem a_item, bool a_createSentItem);

        /// <summary>
        /// A SendUMStrategy can be configured, that will be used to send the sms.
        /// </summary>
        void In_SendInteractive(SmsItem a_item, bool a_createSentItem, string a_sendUMStrategyKey);

        /// <summary>
        /// Raised with the SendResult of a send started by any In_Send method, silent or
        /// interactive.
        /// </summary>
        event Action<SendResult> Out_SendSmsResult;
    }
}
