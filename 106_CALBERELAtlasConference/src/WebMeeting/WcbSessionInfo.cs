/*
 * Data contract describing one web meeting session: its identifiers, organiser, subject, planned
 * and actual times, audio options and dial-in data, state flags, and a bandwidth limit. The
 * properties are plain values filled and read by callers. ToString formats the key ones for logs.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Telephony.Conference;
namespace CALBEREL.Atlas.Conference.WebMeeting
{
    [DataContract]
    public class WcbSessionInfo
    {
        /// <summary>
        /// The values are powers of two so they combine: AudioConference | Video is 5. No member is
        /// 0, so an empty combination has no name.
        /// </summary>
        [Flags, DataContract]
        public enum AudioOption
        {
            [EnumMember]
            AudioConference = 1,

            [EnumMember]
            Softphone = 2,

            [EnumMember]
            Video = 4
        }

        [DataMember]
        public String SessionId { get; set; }
        [DataMember]
        public ATGuid ConferenceGuid { get; set; }
        [DataMember]
        public bool PasswordRequired { get; set; }
        [DataMember]
        public WcbOrganisator Organisator { get; set; }
        [DataMember]
        public String Subject { get; set; }
        [DataMember]
        public DateTime? StartTime { get; set; }
        [DataMember]
        public DateTime? ExpectedEndTime { get; set; }
        [DataMember]
        public AudioOption AudioOptions { get; set; }
        [DataMember]
        public ATTConferenceDialInData AudioConferenceDialIn { get; set; }
        [DataMember]
        public String AudioConferencePin { get; set; }
        [DataMember]
        public bool IsScheduled { get; set; }
        [DataMember]
        public bool IsStarted { get; set; }
        [DataMember]
        public bool IsClosed { get; set; }
        [DataMember]
        public bool HasAudio { get; set; }
        [DataMember]
        public bool HasChat { get; set; }
        [DataMember]
        public bool HasScreensharing { get; set; }
        [DataMember]
        public bool IsAdHoc { get; set; }
        [DataMember]
        public bool IsRecurring { get; set; }
        [DataMember]
        public bool IsLocked { get; set; }

        /// <summary>
        /// delta in minutes to activate appointment/conferences/adhoc antial actual startime.
        /// Only accounts for conference and adhoc. StatTime is null for appointments.
        /// </summary>
        [DataMember]
        public int ActivationDeltaPre { get; set; }

        /// <summary>
        /// Time till host pr system starts conference
        /// </summary>
        [DataMember]
        public TimeSpan? TimeSpanToStartTime { get; set; }

        /// <summary>
        /// actual start time of the conference/meeting
        /// </summary>
        [DataMember]
        public DateTime? ActualStartTime { get; set; }

        /// <summary>
        /// actual end time of the conference/meeting
        /// </summary>
        [DataMember]
        public DateTime? ActualEndTime { get; set; }

        /// <summary>
        /// ToString treats Int32.MaxValue as unlimited and otherwise divides by 1024 and labels the
        /// result kbit/s. For example, 2097152 prints as 2048, and integer division turns 1500 into
        /// 1.
        /// </summary>
        [DataMember]
        public int MaxBandwidth { get; set; }

        /// <summary>
        /// The start and end times are converted with ToLocalTime, which treats a value of
        /// unspecified kind as UTC. The null-conditional operator makes a missing time print as an
        /// empty field.
        /// </summary>
        public override String ToString()
        {
            return String.Format(
                @"WcbSessionInfo({0}, {1}, '{2}', StartTime={3}, ExpectedEndTime={4}, MaxBandwidth={5} kbit/s, IsClosed={6}, IsLocked={7}, IsStarted={8}, IsAdHoc={9}, IsRecurring={10}, IsScheduled={11})",
                SessionId, ConferenceGuid, Subject,
                StartTime?.ToLocalTime(), ExpectedEndTime?.ToLocalTime(),
                MaxBandwidth == Int32.MaxValue ? "unlimited" : (MaxBandwidth / 1024).ToString(),
                IsClosed, IsLocked, IsStarted, IsAdHoc, IsRecurring, IsScheduled);
        }
    }
}
