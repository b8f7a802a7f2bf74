/*
 * String constants for send options and send strategy keys; callers only ever see the string
 * values.
 */
namespace CALBEREL.Component.contracts.XpSendDotNet
{
    public static class SendOptions
    {
        /// <summary>
        /// The value differs from the member name, so match against the value.
        /// </summary>
        public const string Direct = "Directly";

        public const string LowCost = "LowCost";

        public const string DateTime = "DateTime";

        public const string Retain = "Retain";
    }

    public static class SendStrategyKeys
    {
        public const string Notes = "Notes";

        public const string Commander = "Commander";

        public const string DirectRemoting_respectively_Mapi = "DirectRemoting_respectively_Mapi";
    }
}
