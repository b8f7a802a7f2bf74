namespace CALBEREL.Dashboard.Client
{
    using System;

    /// <summary>
    /// Media of a conversation; a conversation may carry several at once.
    /// </summary>
    [Flags]
    public enum DBMedia
    {
        None = 0,
        Audio = 1,
        Video = 2,
        InstantMessage = 4,
        Collaboration = 8,
    }
}
