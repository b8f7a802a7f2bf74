namespace CALBEREL.Atlas.Config
{
    /// <summary>
    /// Configuration Defines
    /// </summary>
    public class ConfigDefines
    {
        /// <summary>
        /// Config value to disable the internal UI notifications
        /// </summary>

        public const string NotificationOff = "off";
    }
}
