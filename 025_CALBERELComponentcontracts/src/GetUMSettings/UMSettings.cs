/*
 * Bundles the separate fax, SMS, general, personal and voice-mail settings, plus the sequence of
 * fax cover pages, into one read-only aggregate. The constructor assigns each part once, and
 * ToString concatenates each part's own ToString into a multi-line block for logs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.Component.contracts.GetUMSettings
{
    public class UMSettings
    {
        public IEnumerable<FAXCoverPage> FaxCoverPages { get; private set; }
        public FAXSettings FaxSettings { get; private set; }
        public SMSSettings SmsSettings { get; private set; }
        public GeneralSettings GeneralSettings { get; private set; }
        public PersonalSettings PersonalSettings { get; private set; }
        public VoiceMailSettings VoiceMailSettings { get; private set; }

        /// <summary>
        /// Each argument is stored as given, without copying or checks. Because ToString
        /// dereferences all six, every one must be non-null before the object is logged.
        /// </summary>
        public UMSettings(IEnumerable<FAXCoverPage> a_faxCoverPages
            , FAXSettings a_faxSettings
            , SMSSettings a_smsSettings
            , GeneralSettings a_generalSettings
            , PersonalSettings a_personalSettings
            , VoiceMailSettings a_voiceMailSettings
            )
        {
            this.FaxCoverPages = a_faxCoverPages;
            this.GeneralSettings = a_generalSettings;
            this.PersonalSettings = a_personalSettings;
            this.FaxSettings = a_faxSettings;
            this.SmsSettings = a_smsSettings;
            this.VoiceMailSettings = a_voiceMailSettings;
        }

        public override string ToString()
        {
            StringBuilder info = new StringBuilder();

            info.AppendLine();
            info.AppendLine("############");
            info.AppendLine("FAXSettings:");
            info.AppendLine(FaxSettings.ToString());
            info.AppendLine("############");
            info.AppendLine("SMSSettings:");
            info.AppendLine(SmsSettings.ToString());
            info.AppendLine("############");
            info.AppendLine("GeneralSettings:");
            info.AppendLine(GeneralSettings.ToString());
            info.AppendLine("#################");
            info.AppendLine("PersonalSettings:");
            info.AppendLine(PersonalSettings.ToString());
            info.AppendLine("##################");
            info.AppendLine("VoiceMailSettings:");
            info.AppendLine(VoiceMailSettings.ToString());
            info.AppendLine("##################");
            info.AppendLine("FAXCoverPages:");
            // Any() enumerates FaxCoverPages once and ToList() enumerates it again below, so a
            // lazy sequence is evaluated twice.
            if (!FaxCoverPages.Any()) { info.AppendLine("No CoverPages"); }
            else
            {
                // Numbering starts at 1, so two cover pages produce lines prefixed Nr '1': and Nr
                // '2':.
                int counter = 1;
                // ToList() copies the sequence so that List.ForEach can be used; the lambda
                // increments the captured counter after each use.
                FaxCoverPages.ToList().ForEach(cvp =>
                {
                    info.AppendFormat("Nr '{0}': ", counter++);
                    info.AppendLine(cvp.ToString());
                });
            }
            info.AppendLine("##############");

            return info.ToString();
        }

    }
}
