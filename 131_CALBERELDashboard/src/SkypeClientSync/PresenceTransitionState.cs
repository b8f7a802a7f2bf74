namespace CALBEREL.Dashboard.SkypeClientSync
{
    /// <summary>
    /// Presence part of a <see cref="TransitionState"/> exchanged between XPhone and the Lync
    /// client.
    /// </summary>
    public enum PresenceTransitionState
    {
        None = 0,
        Available,
        Away,
        Busy,
        DND,
        DND_InCall,
        Idle,
        Offline,
    }
}
