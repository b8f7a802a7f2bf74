namespace CALBEREL.Dashboard.Client
{
    /// <summary>
    /// State of a conversation as the dashboard sees it.
    /// </summary>
    public enum DBConversationState
    {
        Unkonwn = 0,
        Invalid = 1,
        Incoming = 2,
        Established = 3,
        Terminated = 4,
    }
}
