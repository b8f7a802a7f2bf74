namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Erste Schnittstellenversion des Servers, die eine Funktion anbietet.
    /// Die Serverzeit kommt mit Version_91 (ab dort misst die Telefonie den Zeitversatz); die Token
    /// stehen auf den Versionen, die ATClientVersionInfo für sie nennt.
    /// </summary>
    public static class ATClientProtocolVersions
    {
        public const ATClientVersionInfo SUPPORT_GET_SERVER_CLOCK = ATClientVersionInfo.Version_91;
        public const ATClientVersionInfo SUPPORT_IDENTITY_TOKEN = ATClientVersionInfo.IdentityToken;
        public const ATClientVersionInfo SUPPORT_AUTHORIZATION_TOKEN_FOR_CURRENT_USER = ATClientVersionInfo.AuthorizationTokenForCurrentUser;
    }
}
