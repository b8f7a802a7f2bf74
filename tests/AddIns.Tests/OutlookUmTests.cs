/*
 * Tests three unified-messaging pieces in-process: the UTC string round trip of the DateTime
 * extensions, a ProcessDelayed timer tick arriving after CloseAsync, and
 * UpdateItemWithResolvedSender rewriting a message body. Private instance members are reached
 * through reflection using the Private binding flags.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using AddInOutlookApp.UM.Extensions;
using AddInOutlookApp.UM.ProcessDelayed;
using AddInOutlookApp.UM.ProcessExplorerEvents.ModifyMessage;
using CALBEREL.Component.contracts.ControlCTI.ResolveSender;
using Xunit;

namespace AddIns.Tests
{
    /// <summary>Parts of the Outlook add-in's unified messaging that run without Outlook.</summary>
    public class OutlookUmTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        [Fact]
        public void Folder_access_time_reads_back_as_stored()
        {
            // DateTime equality compares ticks only, so the stored value, given in whole minutes,
            // must come back exactly to the tick.
            var stored = new DateTime(2024, 2, 13, 14, 5, 0, DateTimeKind.Utc);
            DateTime read = DateTime.MinValue;
            Assert.True(stored.Try_ParseFromUTCFormated(stored.GetUTCFormated(), x => read = x, x => { }));
            Assert.Equal(stored, read);
        }

        [Fact]
        public async Task Delayed_processing_tick_running_while_the_add_in_closes_ends_quietly()
        {
            var delayed = new ProcessDelayed();
            // Closing first and then invoking the timer callback with a null state replays a tick
            // that overlaps the close. The test passes as long as Invoke throws nothing.
            await delayed.CloseAsync();
            // The tick began before the close; it ends by restarting the timer.
            typeof(ProcessDelayed).GetMethod("TimerProc", Private).Invoke(delayed, new object[] { null });
        }

        /// <summary>A message as Redemption hands it out: its body is a property.</summary>
        public class Message
        {
            public string Body { get; set; }
        }

        [Fact]
        public void Resolved_sender_keeps_a_body_of_several_paragraphs()
        {
            var update = new UpdateItemWithResolvedSender { ResolvedCnt = new ResolvedContact { Body = "Anna Berg" } };
            var message = new Message { Body = "Voicemail\r\n\r\nFrom +49 30 1234\r\n\r\nLength 0:12\r\n\r\nPlease call back" };

            // Update_Body swaps the second paragraph, the From line, for the resolved contact's
            // Body, keeping the blank lines between the paragraphs.
            typeof(UpdateItemWithResolvedSender).GetMethod("Update_Body", Private).Invoke(update, new object[] { message });

            Assert.Equal("Voicemail\r\n\r\nAnna Berg\r\n\r\nLength 0:12\r\n\r\nPlease call back", message.Body);
        }
    }
}
