using System;

namespace CALBEREL.Atlas.Telephony.WebRTC
{
    /// <summary>
    /// A collection of extension methods for the <see cref="ATTWebRTCSessionState"/> enumeration.
    /// </summary>
    public static class ATTWebRTCExtensions
    {
        /// <summary>
        /// Determines whether the given <see cref="ATTWebRTCSessionState"/> instance represents an active call (<see cref="ATTWebRTCSessionState.Connecting"/> or <see cref="ATTWebRTCSessionState.Connected"/>).
        /// </summary>
        /// <param name="a_state">An instance of the <see cref="ATTWebRTCSessionState"/> enumeration.</param>
        /// <returns>True if the media session is currently active; false otherwise.</returns>
        public static Boolean IsActive(this ATTWebRTCSessionState a_state)
        {
            // The non-short-circuit | checks both comparisons; with plain bools the result is the
            // same as ||.
            return a_state == ATTWebRTCSessionState.Connecting | a_state == ATTWebRTCSessionState.Connected;
        }

        /// <summary>
        /// Determines whether the given nullable <see cref="ATTWebRTCSessionState"/> instance represents an active call (<see cref="ATTWebRTCSessionState.Connecting"/> or <see cref="ATTWebRTCSessionState.Connected"/>).
        /// </summary>
        /// <param name="a_state">A nullable instance of the <see cref="ATTWebRTCSessionState"/> enumeration.</param>
        /// <returns>True if the media session is currently active; false otherwise.</returns>
        public static Boolean IsActive(this ATTWebRTCSessionState? a_state)
        {
            // A missing state counts as not active.
            if (!a_state.HasValue)
                return false;

            return a_state.Value.IsActive();
        }
    }
}
