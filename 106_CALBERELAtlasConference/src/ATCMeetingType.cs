using CALBEREL.Atlas.Telephony;
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// Type of the meeting session.
    /// </summary>
    [DataContract]
    public enum ATCMeetingType
    {
        /// <summary>
        /// The meeting is an ad hoc meeting.
        /// Note: The server must support ad hoc meetings.
        /// </summary>
        [EnumMember]
        AdHoc = 0,

        /// <summary>
        /// The meeting is an appointment.
        /// Note: The server must support appointments.
        /// </summary>
        [EnumMember]
        Appointment = 1,
    }
}
