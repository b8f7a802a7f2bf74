namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Erste Schnittstellenversion des Servers, die eine Funktion anbietet.
    /// Die Versionsnummern dieser Funktionen sind im Client nicht hinterlegt: sie stehen auf der
    /// kleinsten unterstützten Version, so dass der Aufruf des Servers selbst entscheidet.
    /// </summary>
    public static class ATClientProtocolVersions
    {
        public const ATClientVersionInfo SUPPORT_GET_SERVER_CLOCK = ATClientVersionInfo.Version_Min;
        public const ATClientVersionInfo SUPPORT_IDENTITY_TOKEN = ATClientVersionInfo.Version_Min;
        public const ATClientVersionInfo SUPPORT_AUTHORIZATION_TOKEN_FOR_CURRENT_USER = ATClientVersionInfo.Version_Min;
    }
}
