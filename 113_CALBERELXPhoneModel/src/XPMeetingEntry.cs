using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Conference;
using System;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// An entry of the meeting list: a running meeting (its conversation), a scheduled meeting (its
    /// conference setup) or a past meeting (its journal entry).
    /// </summary>
    public sealed class XPMeetingEntry : ATPropertyChangedBase
    {
        /// <summary>The group of the meeting list an entry belongs to.</summary>
        public enum MeetingGroup
        {
            Active,
            Scheduled,
            Past,
        }

        public static readonly ATPropertyInfo SetupConferenceProperty = ATPropertyInfo.Create<XPMeetingEntry>(c => c.SetupConference);
        public static readonly ATPropertyInfo StartTimeProperty = ATPropertyInfo.Create<XPMeetingEntry>(c => c.StartTime);
        public static readonly ATPropertyInfo IsActiveProperty = ATPropertyInfo.Create<XPMeetingEntry>(c => c.IsActive);

        private readonly XPhoneClient m_root;

        /// <summary>A scheduled meeting.</summary>
        internal XPMeetingEntry(ATTSetupConference a_conference, XPhoneClient a_root)
        {
            m_root = a_root;
            Group = MeetingGroup.Scheduled;
            SetupConference = a_conference ?? throw new ArgumentNullException(nameof(a_conference));
            RefreshStartEndTime();
        }

        /// <summary>A past meeting of the journal.</summary>
        internal XPMeetingEntry(XPJournalEntry a_journalEntry, XPhoneClient a_root)
        {
            m_root = a_root;
            Group = MeetingGroup.Past;
            JournalEntry = a_journalEntry ?? throw new ArgumentNullException(nameof(a_journalEntry));
            RefreshStartEndTime();
        }

        /// <summary>A running meeting.</summary>
        internal XPMeetingEntry(XPConversation a_conversation, XPhoneClient a_root)
        {
            m_root = a_root;
            Group = MeetingGroup.Active;
            Conversation = a_conversation ?? throw new ArgumentNullException(nameof(a_conversation));
            RefreshStartEndTime();
        }

        public MeetingGroup Group { get; }

        [ATSupportPropertyChanged(true)]
        public ATTSetupConference SetupConference { get => AutoGet<ATTSetupConference>(); private set => AutoSet(value); }

        public XPConversation Conversation { get; }

        public XPJournalEntry JournalEntry { get; }

        /// <summary>The entry id of the groupware item the meeting was set up from, or null.</summary>
        public string OriginItemId => SetupConference?.EntryID;

        /// <summary>The conference names no groupware: an entry id is taken as an Outlook item (Notes items are not told apart).</summary>
        public XPAppointmentType OriginItemSource => string.IsNullOrEmpty(OriginItemId) ? XPAppointmentType.None : XPAppointmentType.Outlook;

        /// <summary>The id of the meeting: the conference, the conversation or the journal entry.</summary>
        public Guid Id
        {
            get
            {
                if (SetupConference != null)
                    return SetupConference.DBGuid.Guid;
                if (Conversation?.MeetingInfo?.Setup != null)
                    return Conversation.MeetingInfo.Setup.DBGuid.Guid;
                if (Conversation != null)
                    return Conversation.MeetingGuid.Guid;
                return JournalEntry?.BaseEntry.Guid ?? Guid.Empty;
            }
        }

        /// <summary>Start of the meeting (local time of the model).</summary>
        [ATSupportPropertyChanged(true)]
        public DateTime StartTime { get => AutoGet(DateTime.MinValue); private set => AutoSet(value); }

        /// <summary>True for a running meeting and for a scheduled one that has started.</summary>
        [ATSupportPropertyChanged(true)]
        public bool IsActive { get => AutoGet(false); private set => AutoSet(value); }

        /// <summary>Takes start time and state again from the conference, the conversation or the journal entry.</summary>
        public void RefreshStartEndTime()
        {
            DateTime start;
            if (SetupConference != null)
                start = SetupConference.StartTime;
            else if (Conversation != null)
                start = Conversation.Activated;
            else
                start = JournalEntry.BaseEntry.TimeStarted;
            if (start.Kind == DateTimeKind.Utc && m_root != null)
                start = TimeZoneInfo.ConvertTimeFromUtc(start, m_root.LocalTimeZone);

            using (SuspendPropertyChanged())
            {
                StartTime = start;
                IsActive = Group == MeetingGroup.Active || (SetupConference != null && (SetupConference.IsActive || SetupConference.Started));
            }
        }

        /// <summary>Takes the conference of another entry of the same meeting.</summary>
        internal void UpdateData(XPMeetingEntry a_other)
        {
            if (a_other?.SetupConference == null || ReferenceEquals(a_other, this))
                return;
            SetupConference = a_other.SetupConference;
            RefreshStartEndTime();
        }

        public override bool Equals(object a_obj)
        {
            if (!(a_obj is XPMeetingEntry other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return Group == other.Group && Id == other.Id && Id != Guid.Empty;
        }

        public override int GetHashCode()
        {
            return Group.GetHashCode() ^ Id.GetHashCode();
        }

        public override string ToString()
        {
            return $"XPMeetingEntry({Group}, {Id}, {StartTime})";
        }
    }
}
