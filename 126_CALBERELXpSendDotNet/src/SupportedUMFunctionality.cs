using System;

namespace CALBEREL.XpSendDotNet
{
  /// <summary>
  /// Werte, die die Unterstützung von verschiedenen Funktionalitäten
  /// abbilden. Einige Strategies unterstützen möglicher Weise nicht
  /// alle Funktionen der UM-Bridge, daher darf auch nicht verwendet werden,
  /// was angefragt wird.
  /// </summary>
  [Flags]
  public enum SupportedUMFunctionality
  {
    /// <summary>
    /// Self explained.
    /// </summary>
    Nothing = 0x00,

    /// <summary>
    /// Self explained.
    /// </summary>
    SendSms = 0x01,

    /// <summary>
    /// Self explained.
    /// </summary>
    SendFax = 0x02
  }
}
