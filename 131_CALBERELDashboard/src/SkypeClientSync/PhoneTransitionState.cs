namespace CALBEREL.Dashboard.SkypeClientSync
{
    /// <summary>
    /// Call and sharing part of a <see cref="TransitionState"/> exchanged between XPhone and the
    /// Lync client.
    /// </summary>
    public enum PhoneTransitionState
    {
        None = 0,
        IncomingOrOutgoingCall,
        QuitCall,
        OnThePhone,
        OnPhoneAndIdle,
        InPresentation,
        ScreenSharing,
        SCREEN_SHARING_END,
        InCall,
        CallEnded,
        CallRinging,
        IncommingCall,
    }
}
