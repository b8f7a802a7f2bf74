/*
 * Sends a FaxItem silently or interactively, each with an overload that adds a strategy key; all
 * four are void and report only through Out_SendFaxResult.
 */
using System;

namespace CALBEREL.Component.contracts.XpSendDotNet
{
    public interface ISendFax
    {
        #region UMService-Methoden
        void In_SendSilent(FaxItem a_items, bool a_createSentItem);
        void In_SendSilent(FaxItem a_items, bool a_createSentItem, string a_sendUMStrategyKey);
        void In_SendInteractive(FaxItem a_item, bool a_createSentItem);
        void In_SendInteractive(FaxItem a_item, bool a_createSentItem, string a_sendUMStrategyKey);
        event Action<SendResult> Out_SendFaxResult;
        #endregion UMService-Methoden
    }
}
