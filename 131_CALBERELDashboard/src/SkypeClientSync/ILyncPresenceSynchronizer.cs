namespace CALBEREL.Dashboard.SkypeClientSync
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// The Lync presence synchronizer as the client sees it; the Lync adapter assembly is loaded
    /// by path and its synchronizer is used through this interface.
    /// </summary>
    public interface ILyncPresenceSynchronizer
    {
        event EventHandler<LyncPresenceChangedEventArgs> OnLyncPresenceReceived;

        bool Start();
        void Stop(bool a_waitForCommunicationResumed = false);
        Task<bool> SetLyncPresenceAsync(TransitionState a_transitionState, bool a_isXPhoneTelephoneStateUpdate);

        SkypeSyncSettings CurrentSkypeSyncSettings { get; set; }
        PhoneTransitionState CurrentXPhoneCallState { get; set; }
        bool IsStarted { get; }
        ILyncClientHandler LyncClientHandler { get; }
        ILyncSyncCycleRecognition LyncSyncCycleRecognition { get; }
    }

    /// <summary>
    /// Reports when the connection to the Lync client is lost and when it comes back.
    /// </summary>
    public interface ILyncClientHandler
    {
        event EventHandler<LyncCommunicationLostEventArgs> OnLyncCommunicationLost;
        event EventHandler<EventArgs> OnLyncCommunicationResumed;
    }

    /// <summary>
    /// Recognizes the echo of a state that was sent to the Lync client.
    /// </summary>
    public interface ILyncSyncCycleRecognition
    {
        bool IsStateFromSkype(TransitionState a_transitionState, bool a_removeState = false);
    }
}
