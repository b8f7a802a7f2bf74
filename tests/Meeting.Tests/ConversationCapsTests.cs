/*
 * Checks three conference-library value types on their own, with no server: which feature flags
 * ATCConversationCaps sets per client version, how ATCMeetingDataResult classifies a failure, and
 * that ATCMeeting.AddMember drops a null argument.
 */
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.Connection;
using Xunit;

namespace Meeting.Tests
{
    public class ConversationCapsTests
    {
        [Fact]
        public void MemberRemovalComesWithTheLaterClientRelease()
        {
            // The base set both client versions share; the later version adds only the
            // member-removal flag.
            var flags = ATCConversationCaps.FeatureFlags.Func_CloseConversation | ATCConversationCaps.FeatureFlags.Func_ShowConversation
                        | ATCConversationCaps.FeatureFlags.Func_SetConversationMemberRole;

            // The parameterless constructor is expected to set no feature at all.
            Assert.Equal(ATCConversationCaps.FeatureFlags.Empty, new ATCConversationCaps().Features);
            Assert.Equal(flags, new ATCConversationCaps(ATClientVersionInfo.XPhone7_1).Features);
            Assert.Equal(flags | ATCConversationCaps.FeatureFlags.Func_RemoveConversationMember, new ATCConversationCaps(ATClientVersionInfo.XPhone7_5).Features);
        }

        [Fact]
        public void AFailedMeetingResultIsNeitherSuccessNorDeleted()
        {
            // Both results come from static members, so no state is built here.
            ATCMeetingDataResult failed = ATCMeetingDataResult.Failed, deleted = ATCMeetingDataResult.Deleted;

            Assert.Equal(ATCMeetingDataResultState.Failed, failed.State);
            Assert.False(failed.IsSuccessOrDeleted);
            Assert.True(deleted.IsSuccessOrDeleted);
        }

        [Fact]
        public void AddMemberSkipsANullEntry()
        {
            var meeting = new ATCMeeting();
            var member = new ATCMeetingMember();
            // The second argument is null; the meeting is expected to keep only the real member.
            meeting.AddMember(member, null);
            Assert.Same(member, Assert.Single(meeting.Members));
        }
    }
}
