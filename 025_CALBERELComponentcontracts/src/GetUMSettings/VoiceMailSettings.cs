/*
 * Holds the voice-mail domain and port, both strings that default to empty, and prints them as one
 * quoted log line.
 */
namespace CALBEREL.Component.contracts.GetUMSettings
{
    public class VoiceMailSettings
    {
        public string VoiceDomain { get; set; }
        public string VoicePort { get; set; }

        public VoiceMailSettings()
        {
            VoiceDomain = string.Empty;
            VoicePort = string.Empty;
        }

        public override string ToString()
        {
            return string.Format("VoiceDomain: '{0}' VoicePort: '{1}'", VoiceDomain, VoicePort);
        }
    }
}
