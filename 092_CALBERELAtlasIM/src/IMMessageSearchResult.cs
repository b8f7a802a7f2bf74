/*
 * Carries one message found by a message search: the message text and time, the chat it belongs
 * to, and the partner or group details. The constructor fills these into settable properties. Only
 * Partner has logic of its own, which normalizes the value it stores.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.IM
{
    public class IMMessageSearchResult
    {
        private ATUri m_partner;
        public Int64 MessageId { get; private set; }

        public ATUri Partner
        {
            get
            {
                return m_partner;
            }
            private set
            {
                // A null or empty URI is stored as ATUri.Empty. Any other value is stored as the
                // result of ToXMPPUser, not as given.
                m_partner = ATUri.IsUriNullOrEmpty(value) ? ATUri.Empty : value.ToXMPPUser();
            }
        }

        /// <summary>
        /// The constructor stores the list by reference, so later changes the caller makes to it
        /// show through here.
        /// </summary>
        public List<Guid> PartnerGuids { get; set; }
        public String PartnerUserGuid { get; set; }
        public String PartnerXmppAddress { get; set; }
        public String Message { get; set; }
        public String ChatId { get; set; }
        public DateTime Timestamp { get; set; }
        public Boolean IsGroupChatMessage { get; set; }
        public String ChatName { get; set; }
        public Int32 NumberOfParticipants { get; set; }
        public String JournalEntryGuid { get; set; }
        public Guid GroupChatInitiatorUserGuid { get; set; }
        public Boolean IsChatClosed { get; set; }
        public String MeetingRoomGuid { get; set; }

        /// <summary>
        /// Each argument is assigned as given with no null or range checks. MessageId can be set
        /// only here, and Partner is not among the arguments.
        /// </summary>
        public IMMessageSearchResult(Int64 a_messageId,
                                     String a_PartnerUserGuid,
                                     String a_partnerXmppAddress,
                                     String a_message,
                                     DateTime a_timeStamp,
                                     String a_chatId,
                                     String a_chatName,
                                     Int32 a_numberOfParticipants,
                                     List<Guid> a_partnerGuids,
                                     Boolean a_IsGroupChatMessage,
                                     String a_journalEntryGuid,
                                     Guid a_GroupChatInitiatorUserGuid,
                                     Boolean a_isChatClosed,
                                     String a_meetingRoomGuid)
        {
            MessageId = a_messageId;
            PartnerUserGuid = a_PartnerUserGuid;
            PartnerXmppAddress = a_partnerXmppAddress;
            Message = a_message;
            Timestamp = a_timeStamp;
            ChatId = a_chatId;
            ChatName = a_chatName;
            NumberOfParticipants = a_numberOfParticipants;
            PartnerGuids = a_partnerGuids;
            IsGroupChatMessage = a_IsGroupChatMessage;
            JournalEntryGuid = a_journalEntryGuid;
            GroupChatInitiatorUserGuid = a_GroupChatInitiatorUserGuid;
            IsChatClosed = a_isChatClosed;
            MeetingRoomGuid = a_meetingRoomGuid;
        }
    }
}
