namespace CALBEREL.Dashboard.Client
{
    /// <summary>
    /// Direction of a conversation.
    /// </summary>
    public enum DBOrigin
    {
        Unknown = 0,
        Incoming = 1,
        Outgoing = 2,
    }
}
