/*
 * Wraps a ConferenceData with a two-valued state and a message, as returned by each
 * IConferenceProxy task; left untouched it reads as Success with an empty message.
 */
using System.Diagnostics.CodeAnalysis;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Component.contracts.Conference
{
    public class ConferenceProxyResult
    {
        public ConferenceData Data { get; set; }

        public enConferenceState State { get; set; }
        
        public string StateMessage { get; set; }

        public ConferenceProxyResult()
        {
            this.Data = new ConferenceData();
            this.State = enConferenceState.Success;
            this.StateMessage = string.Empty;
        }
    }
}
