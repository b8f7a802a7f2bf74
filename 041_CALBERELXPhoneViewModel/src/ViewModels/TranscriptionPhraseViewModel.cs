/*
 * Turns a transcription JSON result into a list of speaker turns, each holding a speaker number,
 * its joined text and a label taken from the agent or caller label. Without diarization, the whole
 * formatted text becomes one turn for speaker 0 with no label. Otherwise, consecutive phrases from
 * the same speaker are merged into one turn, one line per phrase, and a new turn starts whenever a
 * different known speaker appears.
 */
namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Atlas.AIStudio;

    #endregion

    public class TranscriptionPhraseViewModel
    {
        public int Speaker { get; set; }
        public string Text { get; set; }
        public string SpeakerLabel { get; set; }

        public static List<TranscriptionPhraseViewModel> FromTranscriptionResultJson(string json, string agentLabel, string callerLabel)
        {
            var result = TranscriptionResult.FromJson(json);
            
            return FromTranscriptionResult(result, agentLabel, callerLabel);
        }

        private static List<TranscriptionPhraseViewModel> FromTranscriptionResult(TranscriptionResult result, string agentLabel, string callerLabel)
        {
            var phraselist = new List<TranscriptionPhraseViewModel>();

            if (!result.HasDiarization)
            {
                // A single phrase, there is no speaker recognition
                phraselist.Add(new TranscriptionPhraseViewModel
                {
                    Speaker = 0, 
                    Text = result.GetFormattedText(null), 
                    SpeakerLabel = string.Empty
                });

                return phraselist;
            }

            // A phrase with no speaker is appended to the running turn. Text before the first
            // known speaker is folded into that speaker's first turn, and if no phrase has a
            // speaker the list stays empty. For example, speakers 1, 1, 2, none, 1 give three
            // turns: speaker 1 with two lines, speaker 2 with two lines, then speaker 1 with one
            // line.
            int? lastSpeaker = null;
            var phrasesInSameSpeaker = new StringBuilder();

            foreach (var phrase in result.Phrases)
            {
                if (phrase.Speaker != null && phrase.Speaker != lastSpeaker)
                {
                    if ((phrasesInSameSpeaker.Length > 0) && lastSpeaker != null)
                    {
                        phraselist.Add(CreatePhrase(lastSpeaker.Value, phrasesInSameSpeaker.ToString().Trim(), agentLabel, callerLabel));
                        phrasesInSameSpeaker.Clear();
                    }
  
                    lastSpeaker = phrase.Speaker;
                }

                if (phrasesInSameSpeaker.Length > 0)
                {
                    phrasesInSameSpeaker.AppendLine();
                }

                phrasesInSameSpeaker.Append(phrase.Text);
            }

            if ((phrasesInSameSpeaker.Length > 0) && lastSpeaker != null)
            {
                phraselist.Add(CreatePhrase(lastSpeaker.Value, phrasesInSameSpeaker.ToString().Trim(), agentLabel, callerLabel));
            }

            return phraselist;
        }

        /// <summary>
        /// Speaker 1 takes the agent label, speaker 2 the caller label, and any other number an
        /// empty label.
        /// </summary>
        private static TranscriptionPhraseViewModel CreatePhrase(int speaker, string text, string agentLabel, string callerLabel)
        {
            return new TranscriptionPhraseViewModel
            {
                Speaker = speaker, 
                Text = text,
                SpeakerLabel = speaker == 1 ? agentLabel :
                    speaker == 2 ? callerLabel :
                    string.Empty
            };
        }
               
    }
}
