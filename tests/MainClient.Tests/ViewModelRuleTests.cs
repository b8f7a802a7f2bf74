/*
 * Checks view-model rules without WPF. A transcription result is turned into per-speaker passages.
 * A do-not-disturb in-call presence transition maps to a status icon. A dial-hotkey selection
 * yields a number and an alternative text. A connection observer, reached through reflection,
 * handles a second observation of the same attendee.
 */
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.AIStudio;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.ViewModels;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// Rules of the view-model layer that run without WPF.
    /// </summary>
    public class ViewModelRuleTests
    {
        /// <summary>
        /// Builds one phrase; a null speaker stands for a phrase that has no recognised speaker.
        /// </summary>
        private static TranscriptionPhrase Phrase(int? a_speaker, string a_text) => new TranscriptionPhrase { Speaker = a_speaker, Text = a_text };

        [Fact]
        public void A_call_transcription_is_shown_as_passages_per_speaker_with_agent_and_caller_labels()
        {
            // Speakers in order are null, 2, 2, null, 1, 3. The leading "Hello." and the later
            // "Yes?" both end up in speaker 2's passage, so three passages remain.
            var result = new TranscriptionResult
            {
                Success = true,
                Phrases = new List<TranscriptionPhrase> { Phrase(null, "Hello."), Phrase(2, "Hi,"), Phrase(2, "it's Anna."), Phrase(null, "Yes?"), Phrase(1, "How can I help?"), Phrase(3, "Bye.") }
            };

            // The view model takes the result as JSON, so the object goes through ToJson first;
            // "Agent" and "Caller" are the two label texts.
            var passages = TranscriptionPhraseViewModel.FromTranscriptionResultJson(result.ToJson(), "Agent", "Caller");

            // Text before the first known speaker joins that speaker's passage; phrases without a speaker stay in the current one.
            Assert.Equal(new[] { 2, 1, 3 }, passages.Select(a_p => a_p.Speaker).ToArray());
            // Speaker 1 gets the first label and speaker 2 the second; any other speaker, here 3,
            // gets an empty label.
            Assert.Equal(new[] { "Caller", "Agent", "" }, passages.Select(a_p => a_p.SpeakerLabel).ToArray());
            // Phrases of one passage are joined by newlines; the expected text is normalised to
            // Environment.NewLine so the check holds on any platform.
            Assert.Equal("Hello.\r\nHi,\r\nit's Anna.\r\nYes?".Replace("\r\n", System.Environment.NewLine), passages[0].Text);

            // Without speaker recognition the whole text is one passage without label.
            var plain = TranscriptionPhraseViewModel.FromTranscriptionResultJson(new TranscriptionResult { Success = true, TranscribedText = "All in one." }.ToJson(), "Agent", "Caller");
            // Assert.Single checks that there is exactly one passage and returns it for the text
            // check.
            Assert.Equal("All in one.", Assert.Single(plain).Text);
            Assert.Equal(string.Empty, plain[0].SpeakerLabel);
        }

        [Fact]
        public void A_call_during_do_not_disturb_is_passed_to_the_other_chat_client_as_the_in_call_icon()
        {
            // The conversion reports success and returns a tuple whose first item is the icon
            // handed to the other client.
            Assert.True(TransitionStateConverter.TryConvertFromPresenceTransitionState(CALBEREL.Dashboard.SkypeClientSync.PresenceTransitionState.DND_InCall, out var status));
            Assert.Equal(CALBEREL.Atlas.UserPresence.AUPStatusIcon.InCall, status.Item1);
        }

        [Fact]
        public void The_dial_hotkey_takes_the_number_at_the_end_of_the_selected_text()
        {
            var found = HotkeyPhoneNumberConverter.TryGetPhoneNumber("Anna Meier\r\nTel. 089 / 123\u201345");
            Assert.Equal("08912345", found.Item1);
            // The alternative (searched for when there is no number) is the first line of the selection.
            Assert.Equal("Anna Meier", found.Item2);

            // With the extra argument 2, the single digit in "Room 7" yields no number, and the
            // whole text is still returned as the alternative.
            var tooShort = HotkeyPhoneNumberConverter.TryGetPhoneNumber("Room 7", 2);
            Assert.Null(tooShort.Item1);
            Assert.Equal("Room 7", tooShort.Item2);
            // A selection of only whitespace yields no number.
            Assert.Null(HotkeyPhoneNumberConverter.TryGetPhoneNumber("  ").Item1);
        }

        [Fact]
        public async System.Threading.Tasks.Task A_second_observation_of_an_attendee_leaves_the_first_waiting_for_the_connection()
        {
            // The observer type is not public, so it is looked up by name in the sharer's assembly
            // and created through its non-public constructor.
            var type = typeof(CALBEREL.XPhone.DesktopSharing.XPWdsSharer).Assembly.GetType("CALBEREL.XPhone.DesktopSharing.WdsSharerConnectionObserver");
            var observer = System.Activator.CreateInstance(type, true);
            var start = type.GetMethod("StartObservingAsync", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var attendee = new CALBEREL.Atlas.ATUri("xmpp:bob@example.test");

            // Both calls name the same attendee with a five-second timeout; only the second
            // completes at once.
            var first = (System.Threading.Tasks.Task<string>)start.Invoke(observer, new object[] { attendee, System.TimeSpan.FromSeconds(5) });
            var second = (System.Threading.Tasks.Task<string>)start.Invoke(observer, new object[] { attendee, System.TimeSpan.FromSeconds(5) });
            Assert.EndsWith("already observed", await second);

            // The attendee connects: the first observation gets the message instead of running into the timeout.
            type.GetMethod("StopObserving", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(observer, new object[] { attendee, "connected", false });
            // The first task completes with the message passed to StopObserving, well before its
            // five-second timeout.
            Assert.Equal("connected", await first);
        }
    }
}
