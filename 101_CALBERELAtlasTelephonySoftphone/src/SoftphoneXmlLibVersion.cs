namespace CALBEREL.Atlas.Telephony.SoftphoneXmlLib
{
    using CALBEREL.Atlas.Connection;

    /// <summary>
    /// Client versions from which the softphone messages are supported: video (V53), configuration
    /// updates (V86) and the local ICE configuration and server keep-alive (V90).
    /// </summary>
    public static class Version
    {
        public const ATClientVersionInfo V53 = ATClientVersionInfo.Version_53;
        public const ATClientVersionInfo V86 = ATClientVersionInfo.Version_86;
        public const ATClientVersionInfo V90 = ATClientVersionInfo.Version_90;
    }
}
