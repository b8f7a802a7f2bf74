/*
 * Carries a TransitionState value to presence-change handlers; it is set once in the constructor
 * and read-only afterwards.
 */
namespace CALBEREL.Dashboard.SkypeClientSync
{
    using System;

    public class LyncPresenceChangedEventArgs : EventArgs
    {
        public LyncPresenceChangedEventArgs(TransitionState a_transitionState)
        {
            this.TransitionState = a_transitionState;
        }

        public TransitionState TransitionState { get; }
    }
}
