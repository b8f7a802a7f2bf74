/*
 * Sends fax and SMS items silently through two mail-item senders that stamp a GUID-based From
 * address, and reports the outcome of a silent send only through the debug and error log events.
 * The constructor forwards the log events of both senders and of the settings loader to this
 * object's own events, and it caches whatever settings the loader delivers. Try_Init starts the
 * settings load. After that, the two-argument send overloads use the cached settings and the
 * loader's UserGuid, while the four-argument overloads use the values passed in by the caller.
 * Interactive sending is refused with a failed SendResult.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.GetUMSettings.Atlas;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions;
using CALBEREL.XpSendDotNet.SendViaMailItem;

namespace CALBEREL.XpSendDotNet.SendStrategy.Commander
{
  public class SendStrategyCommander : ISendUMStrategy, ISendFaxStrategy, ISendSmsStrategy
  {
    /// <summary>
    /// Each sender is created once and reused for every send, so the sender GUID set before one
    /// call stays in place until the next SetSenderGuid.
    /// </summary>
    private readonly SendViaMailItemSmsCommander _sendSms;
    private readonly SendViaMailItemFaxCommander _sendFax;

    private readonly UMSettingsAtlas _getUmSettings;
    /// <summary>
    /// Filled only by the loader's Out_UMSettings handler, and used by the two-argument send
    /// overloads; it holds nothing until the load started in Try_Init delivers settings.
    /// </summary>
    private UMSettings _umSettings;

    private const string LogPrefix = "SendStrategy.Commander";

    public SendStrategyCommander()
    {
      _sendFax = new SendViaMailItemFaxCommander();
      _sendSms = new SendViaMailItemSmsCommander();

      _getUmSettings = new UMSettingsAtlas();

      // The lambdas look up this object's events at the moment a message is raised, so log
      // messages reach whoever has subscribed to Out_Log_Debug or Out_Log_Error by then.
      _sendFax.Out_Log_Debug += (x) => Out_Log_Debug(x);
      _sendFax.Out_Log_Error += (x) => Out_Log_Error(x);
      _sendSms.Out_Log_Debug += (x) => Out_Log_Debug(x);
      _sendSms.Out_Log_Error += (x) => Out_Log_Error(x);

      _getUmSettings.Out_Log_Debug += (x) => Out_Log_Debug(x);
      _getUmSettings.Out_Log_Error += (x) => Out_Log_Error(x);
      // Keeps only the most recent settings; the boolean that comes with the event is ignored.
      _getUmSettings.Out_UMSettings += (settings, b) => _umSettings = settings;
      // Gives Out_SetMWI_Result an empty handler so that raising it does nothing here.
      _getUmSettings.Out_SetMWI_Result += (b)=>{};
    }

    public string Key => "Commander";
    /// <summary>
    /// Combines both flags (0x01 | 0x02 = 0x03), matching the silent fax and SMS paths this class
    /// implements.
    /// </summary>
    public SupportedUMFunctionality UMFunctionality => SupportedUMFunctionality.SendSms | SupportedUMFunctionality.SendFax;

    public event Action<string> Out_Log_Error;
    public event Action<string> Out_Log_Debug;

    public bool Try_Init()
    {
      // Returns true regardless of the outcome of the load; callers learn about load problems only
      // through the forwarded log events.
      _getUmSettings.In_LoadFromServer();
      return true;
    }

    public void CleanUp()
    {
    }

    /// <summary>
    /// Uses the cached _umSettings and the loader's UserGuid, so Try_Init has to have run for these
    /// values to be filled.
    /// </summary>
    public void In_SendSilent(FaxItem a_faxItem, bool a_createSentItem)
    {
      try {

        Out_Log_Debug($"{ LogPrefix }.Fax.SendSilent called => Send Fax using directly");

        // Every recipient is passed through AddDomain2Number with the fax flag before Execute sees
        // the item.
        a_faxItem.Recipients.ForEach((x) => x.AddDomain2Number(_umSettings, SupportedUMFunctionality.SendFax));
        this._sendFax.SetSenderGuid(this._getUmSettings.UserGuid);

        // The callback only logs the outcome; neither Out_SendFaxResult nor any return value
        // carries it to the caller.
        this._sendFax.Execute(a_faxItem, _umSettings, (result) =>
        {
          if (result.Success) {
            Out_Log_Debug($"{ LogPrefix }.Fax.SendSilent => succeeded");
          }
          else {
            Out_Log_Error($"{ LogPrefix }.Fax.SendSilent => failed: {result.ErrorMsg}");
          }
        });
      }
      catch (Exception ex) {
        Out_Log_Error($"{ LogPrefix }.Fax.SendSilent => failed: {ex}");
      }
    }

    /// <summary>
    /// Same flow as the two-argument overload, but it takes the settings and sender GUID from the
    /// arguments and ignores the cached ones.
    /// </summary>
    public void In_SendSilent(FaxItem a_faxItem, bool a_createSentItem, UMSettings a_umSettings, ATGuid a_userGuid)
    {
      try {

        Out_Log_Debug($"{ LogPrefix }.Fax.SendSilent called => Send Fax using directly");

        a_faxItem.Recipients.ForEach((x) => x.AddDomain2Number(a_umSettings, SupportedUMFunctionality.SendFax));
        this._sendFax.SetSenderGuid(a_userGuid);

        this._sendFax.Execute(a_faxItem, a_umSettings, (result) =>
        {
          if (result.Success) {
            Out_Log_Debug($"{ LogPrefix }.Fax.SendSilent => succeeded");
          }
          else {
            Out_Log_Error($"{ LogPrefix }.Fax.SendSilent => failed: {result.ErrorMsg}");
          }
        });
      }
      catch (Exception ex) {
        Out_Log_Error($"{ LogPrefix }.Fax.SendSilent => failed: {ex}");
      }
    }

#pragma warning disable CS0067
    public event Action<SendResult> Out_SendFaxResult;
#pragma warning restore CS0067

    /// <summary>
    /// Both interactive fax overloads answer at once with a failed SendResult on Out_SendFaxResult,
    /// and log that interactive sending is not implemented.
    /// </summary>
    public void In_SendInteractive(FaxItem a_item, bool a_createSentItem)
    {
      Out_SendFaxResult(new SendResult(false, "CommanderStrategy does not implement 'SendInteractive'"));
      Out_Log_Debug($"{ LogPrefix }.SendInteractive => not implemented");
    }

    public void In_SendInteractive(FaxItem a_item, bool a_createSentItem, UMSettings a_umSettings, ATGuid a_userGuid)
    {
      Out_SendFaxResult(new SendResult(false, "CommanderStrategy does not implement 'SendInteractive'"));
      Out_Log_Debug($"{ LogPrefix }.SendInteractive => not implemented");
    }

    /// <summary>
    /// Same steps as the silent fax send, with the SMS flag and the SMS sender; there is no
    /// try/catch here, so exceptions propagate to the caller.
    /// </summary>
    public void In_SendSilent(SmsItem a_smsItem, bool a_createSentItem)
    {
      Out_Log_Debug($"{ LogPrefix }.Sms.SendSilent called => Create Sms directly");

      a_smsItem.Recipients.ForEach((x) => x.AddDomain2Number(_umSettings, SupportedUMFunctionality.SendSms));
      this._sendSms.SetSenderGuid(this._getUmSettings.UserGuid);

      this._sendSms.Execute(a_smsItem, _umSettings, (result) =>
      {
        if (result.Success) {
          Out_Log_Debug($"{ LogPrefix }.Sms.SendSilent => succeeded");
        }
        else {
          Out_Log_Error($"{ LogPrefix }.Sms.SendSilent => failed: {result.ErrorMsg}");
        }
      });
    }

    /// <summary>
    /// Uses the caller's settings and sender GUID instead of the cached values.
    /// </summary>
    public void In_SendSilent(SmsItem a_smsItem, bool a_createSentItem, UMSettings a_umSettings, ATGuid a_userGuid)
    {
      Out_Log_Debug($"{ LogPrefix }.Sms.SendSilent called => Create Sms directly");

      a_smsItem.Recipients.ForEach((x) => x.AddDomain2Number(a_umSettings, SupportedUMFunctionality.SendSms));
      this._sendSms.SetSenderGuid(a_userGuid);

      this._sendSms.Execute(a_smsItem, a_umSettings, (result) =>
      {
        if (result.Success) {
          Out_Log_Debug($"{ LogPrefix }.Sms.SendSilent => succeeded");
        }
        else {
          Out_Log_Error($"{ LogPrefix }.Sms.SendSilent => failed: {result.ErrorMsg}");
        }
      });
    }

    /// <summary>
    /// Both interactive SMS overloads report a failed SendResult on Out_SendSmsResult instead of
    /// sending.
    /// </summary>
    public void In_SendInteractive(SmsItem a_item, bool a_createSentItem)
    {
      Out_SendSmsResult(new SendResult(false, "CommanderStrategy does not implement 'SendInteractive'"));
      Out_Log_Debug($"{ LogPrefix }.SendInteractive => not implemented");
    }

    public void In_SendInteractive(SmsItem a_item, bool a_createSentItem, UMSettings a_umSettings, ATGuid a_userGuid)
    {
      Out_SendSmsResult(new SendResult(false, "CommanderStrategy does not implement 'SendInteractive'"));
      Out_Log_Debug($"{ LogPrefix }.SendInteractive => not implemented");
    }

#pragma warning disable CS0067
    public event Action<SendResult> Out_SendSmsResult;
#pragma warning restore CS0067
  }
}
