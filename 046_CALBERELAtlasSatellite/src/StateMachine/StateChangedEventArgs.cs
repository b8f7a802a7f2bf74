/*
 * Carries one state transition (old state, new state and an optional reason) as the data contract
 * sent in SatelliteStateChanged callbacks.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Satellite.StateMachine
{
    [DataContract]
    public class StateChangedEventArgs : EventArgs
    {
        #region Properties

        [DataMember] public States OldState { get; private set; }
        [DataMember] public States NewState { get; private set; }
        [DataMember] public string Message { get; private set; }

        #endregion // Properties

        /// <summary>
        /// The message defaults to empty, while an explicit null throws ArgumentNullException.
        /// </summary>
        public StateChangedEventArgs(States a_oldState, States a_newState, string a_message = "")
        {
            OldState = a_oldState;
            NewState = a_newState;
            Message = a_message ?? throw new ArgumentNullException(nameof(a_message));
        }

        public override string ToString()
        {
            // A reason line is added only when Message has visible text. For example, Assigning to
            // Assigned with message "ok" gives "StateChanged: Assigning --> Assigned" plus a line
            // "Reason: ok".
            var message = !string.IsNullOrWhiteSpace(Message) ? Environment.NewLine + $"Reason: {Message}" : "";
            return $"StateChanged: {OldState} --> {NewState}" + message;
        }
    }
}
