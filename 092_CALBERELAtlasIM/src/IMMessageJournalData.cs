/*
 * Holds one chat journal entry (subject, participant count, identifiers, group-chat initiator and
 * member roles) as plain settable properties with no validation.
 */
using System;

namespace CALBEREL.Atlas.IM
{
    public class IMMessageJournalData
    {
        public String Subject { get; set; }
        public Int32 NumberOfParticipants { get; set; }
        public Guid JournalEntryGuid { get; set; }
        public Guid UserGuid { get; set; }

        public Guid GroupChatInitiatorUserGuid { get; set; }
        public Int32 MemberRoles { get; set; }
        public DateTime ChatSessionId { get; set; }
        public String ConferenceDbGuid { get; set; }

            /// <summary>
            /// The parameter order differs from the property order. a_chatInitiatorUserGuid fills
            /// GroupChatInitiatorUserGuid, and the chat session id is a DateTime.
            /// </summary>
            public IMMessageJournalData(String a_subject, Guid a_journalEntryGuid, Guid a_userGuid, DateTime a_chatSessionId, Int32 a_numberOfParticipants, Guid a_chatInitiatorUserGuid, Int32 a_memberRoles, String a_conferenceDbGuid)
        {
            Subject = a_subject;
            JournalEntryGuid = a_journalEntryGuid;
            UserGuid = a_userGuid;
            ChatSessionId = a_chatSessionId;
            NumberOfParticipants = a_numberOfParticipants;
            GroupChatInitiatorUserGuid = a_chatInitiatorUserGuid;
            MemberRoles = a_memberRoles;
            ConferenceDbGuid = a_conferenceDbGuid;
        }
    }
}
