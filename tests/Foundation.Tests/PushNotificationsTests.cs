/*
 * Checks the string extensions that read push-notification call data. One reads a JSON call
 * announcement with trimmed text and empty defaults and decides whether its name counts as
 * resolved. The other splits a phone-number list into the earlier numbers and the last one.
 */
using CALBEREL.Atlas.PushNotifications.Client;
using CALBEREL.Atlas.PushNotifications.Dto;
using Xunit;

namespace Foundation.Tests
{
    public class PushNotificationsTests
    {
        [Fact]
        public void Call_announcement_is_read_from_json_trimmed_and_resolved_only_for_a_name()
        {
            // The surrounding spaces of Company are trimmed, the absent Department comes back as
            // an empty string, and a Name that is a phone number counts as unresolved.
            var ann = "{\"CallType\":96,\"Company\":\" ACME \",\"Name\":\"+49 (0) 123\"}".GetCallAnnouncement();
            Assert.Equal(PNCallTypes.External | PNCallTypes.Incoming, ann.CallType);
            Assert.Equal("ACME", ann.Company);
            Assert.Equal("", ann.Department);
            Assert.False(ann.IsResolved());
            // "Anonymous" also counts as unresolved, while an ordinary name counts as resolved.
            Assert.False(new PNCallAnnouncement(PNCallTypes.Incoming, null, null, null, "Anonymous").IsResolved());
            Assert.True(new PNCallAnnouncement(PNCallTypes.Incoming, null, null, null, "Anna").IsResolved());
            // Unparseable JSON yields null rather than an exception.
            Assert.Null("{not json".GetCallAnnouncement());
        }

        [Fact]
        public void Phone_numbers_split_into_preceding_ones_and_the_last_to_call()
        {
            // Semicolons, commas and newlines all separate entries; the non-numeric "x" becomes 0
            // in its place, and the last entry is returned apart as Item2.
            var numbers = "123;x,456\n789".GetCallAnnouncementPhoneNumbers();
            Assert.Equal(new long[] { 123, 0, 456 }, numbers.Item1);
            Assert.Equal(789, numbers.Item2);

            // An empty string gives no preceding numbers and 0 as the last one.
            var none = "".GetCallAnnouncementPhoneNumbers();
            Assert.Empty(none.Item1);
            Assert.Equal(0, none.Item2);
        }
    }
}
