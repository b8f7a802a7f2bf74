/*
 * Contract for sending an SMS item, either silently or interactively, with overloads that take the
 * UM settings and user GUID from the caller; outcomes can be reported through a SendResult event.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace CALBEREL.XpSendDotNet
{
  public interface ISendSmsStrategy
  {
    void In_SendSilent(SmsItem a_items, bool a_createSentItem);
    void In_SendSilent(SmsItem a_items, bool a_createSentItem, UMSettings a_UmSettings, ATGuid a_userGuid);
    void In_SendInteractive(SmsItem a_item, bool a_createSentItem);
    void In_SendInteractive(SmsItem a_item, bool a_createSentItem, UMSettings a_UmSettings, ATGuid a_userGuid);

    event Action<SendResult> Out_SendSmsResult;
  }
}
