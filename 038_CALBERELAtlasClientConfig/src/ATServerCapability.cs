using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.ClientConfig
{
    /// <summary>
    /// Erste Schnittstellenversion des Servers, die eine Funktion des Konfigurations-Managers anbietet
    /// (die Versionen, die ATClientVersionInfo für sie nennt).
    /// </summary>
    public static class ATServerCapability
    {
        public const ATClientVersionInfo SendDiagnosticData = ATClientVersionInfo.SendDiagnosticData;
        public const ATClientVersionInfo ValidateDateTime = ATClientVersionInfo.ValidateDateTime;
    }
}
