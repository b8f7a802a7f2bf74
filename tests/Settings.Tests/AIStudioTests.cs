/*
 * Checks the JSON round trip of TranscriptionResult and its text, HTML and error renderings. The
 * speaker labels and messages come from resources and appear here as their ids.
 */
using System.Collections.Generic;
using CALBEREL.Atlas.AIStudio;
using Xunit;

namespace Settings.Tests
{
    public class AIStudioTests
    {
        [Fact]
        public void TranscriptionSurvivesJsonAndRendersSpeakerLabelsFromTheResources()
        {
            var result = new TranscriptionResult
            {
                Success = true,
                Phrases = new List<TranscriptionPhrase>
                {
                    new TranscriptionPhrase { Text = "a", Speaker = 1 },
                    new TranscriptionPhrase { Text = "b", Speaker = 1 },
                    new TranscriptionPhrase { Text = "c", Speaker = 2 },
                    new TranscriptionPhrase { Text = "d", Speaker = 3 }
                }
            };

            var back = TranscriptionResult.FromJson(result.ToJson());

            // Consecutive phrases by one speaker share one label line. Speaker 1 gets the agent
            // label, 2 the caller label, and any other number the plain "Speaker N" form, with a
            // blank line between blocks. The line breaks are normalized so the check does not
            // depend on the platform's newline.
            Assert.Equal("ids_TranscriptionSpeaker_Agent:\na\nb\n\nids_TranscriptionSpeaker_Caller:\nc\n\nSpeaker 3:\nd",
                back.GetFormattedText("en").Replace("\r\n", "\n"));
            // Only the first two phrases are used, both by speaker 1: one coloured bold label,
            // then each phrase followed by a line break.
            Assert.Equal("<strong style=\"color:#216683\">ids_TranscriptionSpeaker_Agent:</strong><br/>a<br/>b<br/>",
                TranscriptionResult.FromJson(new TranscriptionResult { Success = true, Phrases = back.Phrases.GetRange(0, 2) }.ToJson()).GetFormattedHtml());
            // A successful result without phrases renders the no-message text.
            Assert.Equal("ids_Transcription_NoMessage", new TranscriptionResult { Success = true }.GetFormattedText());
            // A failed result renders nothing, even when text is set.
            Assert.Equal("", new TranscriptionResult { Success = false, TranscribedText = "x" }.GetFormattedText());
        }

        [Fact]
        public void ErrorMessageUsesTheCustomTextOnlyForFailedTranscriptions()
        {
            var failed = TranscriptionResult.FromJson(new TranscriptionResult { ErrorCode = TranscriptionErrorCode.TranscriptionFailed, ErrorMessage = "boom" }.ToJson());
            var noAudio = new TranscriptionResult { ErrorCode = TranscriptionErrorCode.InvalidAudioData, ErrorMessage = "boom" };

            // Only TranscriptionFailed passes the custom message through. InvalidAudioData uses
            // its own resource text whatever ErrorMessage holds, and an unknown code falls back to
            // the failure text.
            Assert.Equal("ids_TranscriptionError_Prefix - boom", failed.GetErrorMessage());
            Assert.Equal("ids_TranscriptionError_Prefix - ids_TranscriptionError_NoAudio", noAudio.GetErrorMessage("de-DE"));
            Assert.Equal("ids_TranscriptionError_Prefix - ids_TranscriptionError_Failed", new TranscriptionResult { ErrorCode = (TranscriptionErrorCode)99 }.GetErrorMessage());
        }
    }
}
