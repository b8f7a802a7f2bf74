using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.ClientConfig
{
    /// <summary>
    /// Erste Schnittstellenversion des Servers, die eine Funktion des Konfigurations-Managers anbietet.
    /// Die Versionsnummern sind im Client nicht hinterlegt: sie stehen (wie ATClientProtocolVersions) auf der
    /// kleinsten unterstützten Version, so dass der Aufruf des Servers selbst entscheidet.
    /// </summary>
    public static class ATServerCapability
    {
        public const ATClientVersionInfo SendDiagnosticData = ATClientVersionInfo.Version_Min;
        public const ATClientVersionInfo ValidateDateTime = ATClientVersionInfo.Version_Min;
    }
}
