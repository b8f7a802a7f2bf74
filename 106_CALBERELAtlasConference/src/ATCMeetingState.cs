using CALBEREL.Atlas.Telephony;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// Full state of a meeting object, including main properties, participants and other references to internal hosting objects.
    /// </summary>
    [DataContract]
    public enum ATCMeetingState
    {
        /// <summary>
        /// The component has been instantiated, but not scheduled.
        /// </summary>
        [EnumMember]
        New = 0,

        /// <summary>
        /// A scheduled object is an object which has been instantiated and applied to the server.
        /// </summary>
        [EnumMember]
        Scheduled = 1,

        /// <summary>
        /// An active conference is a scheduled object which has been started (e.g. meeting has been started and is under way).
        /// </summary>
        [EnumMember]
        Active = 2,

        /// <summary>
        /// A closed conference is formerly scheduled or active conference object, which has been stopped in an official way.
        /// </summary>
        [EnumMember]
        Closed = 3
    }
}
