/*
 * Filter codes are grouped by tens: voice filters use 1 to 15, message filters 20 to 23 and fax
 * filters 30 to 34, with None as zero.
 */
namespace CALBEREL.Atlas.Journal
{
    public enum JournalFilterType
    {
        None = 0,
        GroupVoice = 1,
        VoiceMissedWithVoiceMail = 2,
        VoiceMissed = 3,
        VoiceIncommingSuccess = 4,
        VoiceOutgoingSuccess = 5,
        Voicemail = 6,
        Conference = 7,
        VoiceUnread = 8,
        VoiceOutgoingWithConference = 9,
        VoiceCtiAndSoftphone = 10,
        XPhoneConference = 11,
        CallCenter = 12,
        CallCenterMissed = 13,
        CallCenterSuccess = 14,
        CallCenterMissedWithoutCallback = 15,
        /// <summary>
        /// Each Group member starts its block, and narrower filters for that block follow it.
        /// </summary>
        GroupMessage = 20,
        Chat = 21,
        Sms = 22,
        MessageUnread = 23,
        GroupFax = 30,
        FaxIncoming = 31,
        FaxOutgoing = 32,
        FaxError = 33,
        FaxUnread = 34,
    }
}
