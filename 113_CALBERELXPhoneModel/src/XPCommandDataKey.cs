namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Keys under which values are stored in command data containers.
    /// </summary>
    public static class XPCommandDataKey
    {
        /// <summary>
        /// Keys for call center data.
        /// </summary>
        public static class Telephony
        {
            /// <summary>
            /// Agent provider = type of agent interface directly correlated to the type of agent voice connection (CTI vs TD)!!
            /// Data type: <see cref="XPAgentProvider"/>
            /// </summary>
            public const string CallCenterContainer = "CallCenterContainer";

            /// <summary>
            /// Agent / supervisor
            /// Data type: <see cref="XPCallCenterUser"/>
            /// </summary>
            public const string CallCenterUser = "CallCenterUser";

            /// <summary>
            /// XPCallCenterQueue
            /// Data type: <see cref="XPCallCenterQueue"/>
            /// </summary>
            public const string CallCenterQueue = "CallCenterQueue";
        }
    }
}
