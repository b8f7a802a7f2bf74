/*
 * Builds a conference invitation as RTF text and writes it into an Outlook appointment's location
 * and RTF body. SetLocationAndBody loads a language-specific XML template, looking in the user
 * template folder first and then in its System subfolder. It fills the location only when the
 * appointment has none. It then picks one of three body builders: template-driven, built-in web
 * meeting text, or built-in audio meeting text. Each builder frames its RTF between two
 * BodyDelimeter fragments, then either splices it into the existing RTF body in place of the last
 * delimited block or puts it before the plain-text body. Afterwards every "tel:" dial-in string in
 * the body is turned into an RTF HYPERLINK field.
 */
using static CALBEREL.ClientSDK.Model.MeetingServiceShared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using AddinOutlookApp;
using AddinOutlookApp.Conference;
using AddInOutlookApp.Common.Extensions;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.Conference
{
    using ResX = AddinOutlookApp.Conference.ResX;

    /// <summary>
    /// Stateless static helper; its only shared state is the read-only token-to-language dictionary
    /// filled once by the static constructor.
    /// </summary>
    internal static class ConferenceContentHelper
    {
        #region Constants

        /// <summary>
        /// Row of dots that FillTemplate writes between consecutive children of an Invitations
        /// element, never after the last one.
        /// </summary>
        private const string InvitationDelimeter = @"..........................................................................................................................................................................................................";

        /// <summary>
        /// RTF fragment that starts a new paragraph with a bottom border, drawing a rule. Every
        /// builder writes it once before and once after the invitation.
        /// ReplaceOldCALBERELTextInBody finds earlier invitations by searching for its exact bytes,
        /// so changing it leaves blocks written with the old value unrecognised. The opening copy
        /// is written with AppendLine, but the search pattern has no newline and still matches its
        /// leading bytes.
        /// </summary>
        private const string BodyDelimeter = @"\pard \brdrb \brdrs\brdrw10\brsp20 {\fs4\~}\par \pard ";

        /// <summary>
        /// Prefixed to NumberToDial both when dial-in tokens are filled and when
        /// ReplaceTextWithHyperlink builds its search keys; the two must agree or no link is
        /// created.
        /// </summary>
        private const string TelPrefix = "tel:";

        /// <summary>
        /// Code page used for every conversion between RTF bytes and strings here; characters it
        /// cannot represent are replaced by the encoding's fallback when bytes are produced.
        /// </summary>
        private const string TextEncoding = "ISO-8859-2";

        /// <summary>
        /// Placeholder tokens searched for literally in the filled template text and replaced by
        /// ReplaceKeyTags.
        /// </summary>
        private const string WebMeetingUrlVariable = "%webmeetingurl%";

        private const string MeetingIdVariable = "%meetingid%";

        private const string PreMeetingActivationVariable = "%premeetingactivation%";

        /// <summary>
        /// Per-language dial-in tokens; s_phoneDialInVariables pairs each with the language code
        /// matched against ConferenceDialInNumber.Language.
        /// </summary>
        private const string PhoneDialInDeVariable = "%dialin_de%";

        private const string PhoneDialInEnVariable = "%dialin_en%";

        private const string PhoneDialInFrVariable = "%dialin_fr%";

        private const string PhoneDialInItVariable = "%dialin_it%";


        /// <summary>
        /// Token-to-language map read by FillDialInData, to decide whether a dial-in line can be
        /// filled, and by ReplaceKeyTags, to substitute the numbers.
        /// </summary>
        private static readonly Dictionary<string, string> s_phoneDialInVariables;

        #endregion

        static ConferenceContentHelper()
        {
            s_phoneDialInVariables = new Dictionary<string, string>
            {
                {PhoneDialInDeVariable, "de"},
                {PhoneDialInEnVariable, "en"},
                {PhoneDialInFrVariable, "fr"},
                {PhoneDialInItVariable, "it"}
            };
        }

        /// <summary>
        /// Entry point. Any exception is logged and swallowed, so the caller gets no error, and the
        /// appointment can be left half updated, for example with the location set but the body
        /// unchanged.
        /// </summary>
        internal static void SetLocationAndBody(ConferenceMeetingData a_conferenceMeetingData, AppointmentItem a_olAppointmentItem)
        {
            try
            {
                // Null when no template file exists in either folder; SetLocation and SetBody both
                // handle a null template.
                XDocument template = LoadMeetingXmlTemplate(a_conferenceMeetingData.Language);

                // The location argument passed here is not read by GetLocation; the result comes
                // from the template or the resource string.
                SetLocation(template, "", a_olAppointmentItem);
                SetBody(template, a_conferenceMeetingData, a_olAppointmentItem);
            }
            catch (System.Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"Conference.{nameof(SetLocationAndBody)} {e}", a_memberName: nameof(SetLocationAndBody));
            }
        }

        /// <summary>
        /// For language "de" the file XphoneOutlookMeetingTemplate_de.xml is looked for in
        /// MailTemplates, then in MailTemplates\System. A file that exists but holds malformed XML
        /// makes XDocument.Load throw, and SetLocationAndBody's catch handles it.
        /// </summary>
        private static XDocument LoadMeetingXmlTemplate(string a_language)
        {
            string templateFileName = $"XphoneOutlookMeetingTemplate_{a_language}.xml";

            string templateFile = Path.Combine(GetUserTemplateDirectory(), templateFileName);

            if (!File.Exists(templateFile))
            {
                templateFile = Path.Combine(GetSystemTemplateDirectory(), templateFileName);
            }

            return File.Exists(templateFile) ? XDocument.Load(templateFile) : null;
        }

        /// <summary>
        /// Both the user setting and a non-empty meeting URL are required; either one alone counts
        /// as an audio-only meeting.
        /// </summary>
        private static bool IsWebMeetingEnabled(ConferenceMeetingData a_conferenceMeetingData)
        {
            string meetingUrl = a_conferenceMeetingData.MeetingUrl;

            return AddinModule.CurrentInstance.UserUMSettings.GeneralSettings.WebMeetingEnabled && !string.IsNullOrEmpty(meetingUrl);
        }

        /// <summary>
        /// The System folder sits inside the user folder, so user templates with the same file name
        /// take precedence.
        /// </summary>
        private static string GetSystemTemplateDirectory()
        {
            return Path.Combine(GetUserTemplateDirectory(), "System");
        }

        /// <summary>
        /// Relative to the application base directory of the current AppDomain, not to the user
        /// profile.
        /// </summary>
        private static string GetUserTemplateDirectory()
        {
            return Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "MailTemplates");
        }

        private static void SetLocation(XDocument a_template, string a_location, AppointmentItem a_olAppointmentItem)
        {

            // A location already entered on the appointment is never overwritten.
            if (!string.IsNullOrEmpty(a_olAppointmentItem.Location))
            {
                return;
            }

            a_olAppointmentItem.Location = GetLocation(a_template, a_location);
        }

        /// <summary>
        /// Returns the text of the root's Location element; a missing template, a missing element
        /// or an empty value all fall back to the localized web meeting location.
        /// </summary>
        private static string GetLocation(XDocument a_template, string a_location)
        {
            if (a_template != null)
            {
                string location = a_template.Root?.Element("Location")?.Value;

                if (!string.IsNullOrEmpty(location))
                {
                    return location;
                }
            }

            return ResX.ConferenceLocationWebMeeting;
        }

        /// <summary>
        /// A template always wins, whether or not web meeting is enabled; the web meeting check
        /// only chooses between the two built-in layouts.
        /// </summary>
        private static void SetBody(XDocument a_template, ConferenceMeetingData a_conferenceMeetingData, AppointmentItem a_olAppointmentItem)
        {
            if (a_template != null)
            {
                SetBodyFromTemplate(a_template, a_conferenceMeetingData, a_olAppointmentItem);
            }
            else if (IsWebMeetingEnabled(a_conferenceMeetingData))
            {
                SetBodyForWebMeeting(a_conferenceMeetingData, a_olAppointmentItem);
            }
            else
            {
                SetBodyForAudioMeeting(a_conferenceMeetingData, a_olAppointmentItem);
            }
        }

        private static void SetBodyFromTemplate(XDocument a_template, ConferenceMeetingData a_conferenceMeetingData, AppointmentItem a_olAppointmentItem)
        {
            string invitation = FillTemplate(a_template, a_conferenceMeetingData);

            // The cast yields null when Outlook returns no byte array, which then takes the else
            // branch.
            byte[] olBody = a_olAppointmentItem.RTFBody as byte[];

            // With an existing RTF body the invitation replaces the last delimited block or is
            // inserted before the final closing brace. Otherwise it is put in front of the
            // plain-text Body.
            if (olBody?.Length > 0)
            {
                a_olAppointmentItem.RTFBody = Encoding.GetEncoding(TextEncoding).GetBytes(ReplaceOldCALBERELTextInBody(olBody, invitation));
            }
            else
            {
                a_olAppointmentItem.RTFBody = Encoding.GetEncoding(TextEncoding).GetBytes(invitation + a_olAppointmentItem.Body);
            }

            // Must run after RTFBody is written, because it reads the body back to insert the
            // links.
            ReplaceTextWithHyperlink(a_conferenceMeetingData.DialInNumbers, a_olAppointmentItem);
        }

        /// <summary>
        /// Writes the opening paragraph formatting and delimiter, then each child of every
        /// Invitations element in template order, then the closing delimiter, and finally resolves
        /// placeholders. For an Invitations element with three children, the dotted separator
        /// follows the first and second only.
        /// </summary>
        private static string FillTemplate(XDocument a_template, ConferenceMeetingData a_conferenceMeetingData)
        {
            bool isWebMeetingEnabled = IsWebMeetingEnabled(a_conferenceMeetingData);
            StringBuilder invitation = new StringBuilder();

            invitation.Append(@"\par ");
            invitation.Append(@"\pard\widctlpar\sl360\slmult1\fs22");
            invitation.AppendLine(BodyDelimeter);
            invitation.Append(@"\par ");

            // Null only when the document has no root; an existing root with no Invitations
            // element gives an empty sequence, and the result is just the two delimiters.
            IEnumerable<XElement> invitations = a_template.Root?.Elements("Invitations");

            if (invitations == null)
            {
                return null;
            }

            foreach (XElement invitationHeader in invitations)
            {
                List<XElement> invitationSubItems = invitationHeader.Elements().ToList();
                // Starts at 1 so the check below is true for every child except the last.
                int invitationSubItemCounter = 1;

                foreach (XElement subItem in invitationSubItems)
                {
                    // A child not named Invitation writes nothing, but it still counts, so a
                    // separator may stand next to it.
                    FillInvitation(subItem, invitation, isWebMeetingEnabled, a_conferenceMeetingData);
                    if (invitationSubItemCounter < invitationSubItems.Count)
                    {
                        invitation.AppendLine(InvitationDelimeter);
                        invitation.Append(@"\par ");
                        invitation.Append(@"\par ");
                    }

                    invitationSubItemCounter++;
                }
            }

            invitation.Append(BodyDelimeter);
            invitation.Append(@"\par ");

            // Placeholders are resolved once over the whole assembled text, so tokens in any
            // template element are replaced.
            return ReplaceKeyTags(invitation.ToString(), a_conferenceMeetingData);
        }

        /// <summary>
        /// Only Intro, Conference and Webmeeting children are written, in template order.
        /// Webmeeting is skipped when web meeting is disabled, and other names are ignored.
        /// </summary>
        private static void FillInvitation(XElement a_invitation, StringBuilder a_stringBuilder, bool a_isWebMeetingEnabled, ConferenceMeetingData a_conferenceMeetingData)
        {
            if (a_invitation?.Name != "Invitation")
            {
                return;
            }

            foreach (XElement invitation in a_invitation.Elements().ToList())
            {
                if (invitation.Name == "Intro")
                {
                    FillIntro(invitation, a_stringBuilder);
                }
                else if (invitation.Name == "Conference")
                {
                    FillConferenceData(invitation, a_stringBuilder, a_conferenceMeetingData);
                }
                else if (invitation.Name == "Webmeeting" && a_isWebMeetingEnabled)
                {
                    FillWebMeetingData(invitation, a_stringBuilder);
                }
            }
        }

        /// <summary>
        /// The paragraph formatting is written even when the element is empty; only the text and
        /// its two paragraph breaks depend on HasValue.
        /// </summary>
        private static void FillIntro(XElement a_element, StringBuilder a_stringBuilder)
        {
            a_stringBuilder.Append(@"\pard\widctlpar\sl276\slmult1");

            if (a_element.HasValue())
            {
                a_stringBuilder.Append(a_element.Value);
                a_stringBuilder.Append(@"\par ");
                a_stringBuilder.Append(@"\par ");
            }
        }

        /// <summary>
        /// Each child is checked against six names, so the output follows the template's element
        /// order, while the step numbers 1 to 3 are fixed by name. PhoneStep3 writes no paragraph
        /// break of its own; the two appended after the loop end it.
        /// </summary>
        private static void FillConferenceData(XElement a_element, StringBuilder a_stringBuilder, ConferenceMeetingData a_conferenceMeetingData)
        {
            IEnumerable<XElement> content = a_element?.Elements();

            if (content == null)
            {
                return;
            }

            foreach (XElement contentElement in content)
            {
                if (contentElement.HasValue() && contentElement.Name == "PhoneHeader")
                {
                    a_stringBuilder.Append(@"\ul\b ");
                    a_stringBuilder.Append(contentElement.Value);
                    a_stringBuilder.Append(@"\ulnone\b0 ");
                    a_stringBuilder.Append(@"\par ");
                    a_stringBuilder.Append(@"\par ");
                }

                if (contentElement.HasValue() && contentElement.Name == "PhoneIntro")
                {
                    a_stringBuilder.Append(contentElement.Value);
                    a_stringBuilder.Append(@"\par ");
                    a_stringBuilder.Append(@"\par ");
                }

                if (contentElement.HasValue() && contentElement.Name == "PhoneStep1")
                {
                    a_stringBuilder.Append(@"\tab ");
                    a_stringBuilder.Append("1.");
                    a_stringBuilder.Append(@"\tab ");
                    a_stringBuilder.Append(contentElement.Value);
                    a_stringBuilder.Append(@"\par ");
                }

                if (contentElement.HasValue() && contentElement.Name == "PhoneDialIn")
                {
                    // Every PhoneDialIn child gives its own line, so a template can list one line
                    // per language.
                    FillDialInData(contentElement, a_stringBuilder, a_conferenceMeetingData);
                }

                if (contentElement.HasValue() && contentElement.Name == "PhoneStep2")
                {
                    a_stringBuilder.Append(@"\tab ");
                    a_stringBuilder.Append("2.");
                    a_stringBuilder.Append(@"\tab ");
                    a_stringBuilder.Append(contentElement.Value);
                    a_stringBuilder.Append(@"\par ");
                }

                if (contentElement.HasValue() && contentElement.Name == "PhoneStep3")
                {
                    a_stringBuilder.Append(@"\tab ");
                    a_stringBuilder.Append("3.");
                    a_stringBuilder.Append(@"\tab ");
                    a_stringBuilder.Append(contentElement.Value);
                }
            }

            a_stringBuilder.Append(@"\par ");
            a_stringBuilder.Append(@"\par ");
        }

        /// <summary>
        /// Drops the whole line when it names any dial-in token whose language has no number in the
        /// meeting data. A value containing "%dialin_fr%" with no "fr" entry writes nothing. A
        /// value with no token is always written. When a token is present, DialInNumbers must not
        /// be null, because GetDialinDataEntry enumerates it.
        /// </summary>
        private static void FillDialInData(XElement a_element, StringBuilder a_stringBuilder, ConferenceMeetingData a_conferenceMeetingData)
        {
            foreach (KeyValuePair<string, string> dictionaryItem in s_phoneDialInVariables)
            {
                if (a_element.Value.Contains(dictionaryItem.Key) && GetDialinDataEntry(a_conferenceMeetingData, dictionaryItem.Value) == null)
                {
                    return;
                }
            }

            // Three tabs indent the number under step 1, matching the built-in layouts.
            a_stringBuilder.Append(@"\tab ");
            a_stringBuilder.Append(@"\tab ");
            a_stringBuilder.Append(@"\tab ");
            // The template text is appended as it is, so braces in it stay literal RTF text.
            a_stringBuilder.Append(a_element.Value);
            a_stringBuilder.Append(@"\par ");
        }

        /// <summary>
        /// Writes a WebHeader as an underlined bold heading. It numbers the non-empty children of
        /// WebSteps in sequence, so the children A, empty, B become steps 1 and 2. The WebSteps
        /// element itself must pass HasValue before its children are read.
        /// </summary>
        private static void FillWebMeetingData(XElement a_element, StringBuilder a_stringBuilder)
        {
            IEnumerable<XElement> webmeeting = a_element?.Elements();

            if (webmeeting == null)
            {
                return;
            }

            foreach (XElement webmeetingElement in webmeeting)
            {
                if (webmeetingElement.HasValue() && webmeetingElement.Name == "WebHeader")
                {
                    a_stringBuilder.Append(@"\ul\b ");
                    a_stringBuilder.Append(webmeetingElement.Value);
                    a_stringBuilder.Append(@"\ulnone\b0 ");
                    a_stringBuilder.Append(@"\par ");
                    a_stringBuilder.Append(@"\par ");
                }

                if (webmeetingElement.HasValue() && webmeetingElement.Name == "WebSteps")
                {
                    IEnumerable<XElement> webSteps = webmeetingElement.Elements();

                    int webStepCounter = 1;

                    foreach (XElement webStep in webSteps)
                    {
                        if (webStep.HasValue())
                        {
                            a_stringBuilder.Append(@"\tab ");
                            a_stringBuilder.Append(webStepCounter);
                            a_stringBuilder.Append(".");
                            a_stringBuilder.Append(@"\tab ");
                            a_stringBuilder.Append(webStep.Value);
                            a_stringBuilder.Append(@"\par ");
                            webStepCounter++;
                        }
                    }
                }
            }

            // A single trailing paragraph break here, unlike the two after the conference section.
            a_stringBuilder.Append(@"\par ");
        }

        /// <summary>
        /// Built-in layout used without a template. It has a browser section with three steps and a
        /// phone section whose step 1 lists every dial-in number. It uses the same framing,
        /// replacement and hyperlink steps as the template path.
        /// </summary>
        private static void SetBodyForWebMeeting(ConferenceMeetingData a_conferenceMeetingData, AppointmentItem a_olAppointmentItem)
        {
            string meetingUrl = a_conferenceMeetingData.MeetingUrl;

            byte[] olBody = a_olAppointmentItem.RTFBody as byte[];

            StringBuilder invitation = new StringBuilder();

            invitation.Append(@"\par ");
            invitation.Append(@"\pard\widctlpar\sl360\slmult1\fs22");
            invitation.AppendLine(BodyDelimeter);
            invitation.Append(@"\par ");
            invitation.Append(@"\pard\widctlpar\sl276\slmult1");
            // The resource strings are used as composite format strings, so {0} receives the
            // minutes; a resource with an invalid placeholder makes AppendFormat throw a
            // FormatException.
            invitation.AppendFormat(ResX.BodyWebInvitation, a_conferenceMeetingData.NumberMinutesBeforeStartTime);
            invitation.Append(@"\par ");
            invitation.Append(@"\par ");
            invitation.Append(@"\ul\b ");
            invitation.Append(ResX.BodyWebParticipationBrowser);
            invitation.Append(@"\ulnone\b0 ");
            invitation.Append(@"\par ");
            invitation.Append(@"\par ");
            invitation.Append(@"\tab ");
            invitation.Append("1.");
            invitation.Append(@"\tab ");
            invitation.AppendFormat(ResX.BodyWebParticipationBrowserStep1, meetingUrl);
            invitation.Append(@"\par ");
            invitation.Append(@"\tab ");
            invitation.Append("2.");
            invitation.Append(@"\tab ");
            invitation.Append(ResX.BodyWebParticipationBrowserStep2);
            invitation.Append(@"\par ");
            invitation.Append(@"\tab ");
            invitation.Append("3.");
            invitation.Append(@"\tab ");
            invitation.Append(ResX.BodyWebParticipationBrowserStep3);
            invitation.Append(@"\par ");
            invitation.Append(@"\par ");
            invitation.Append(@"\ul\b ");
            invitation.Append(ResX.BodyWebParticipationPhone);
            invitation.Append(@"\ulnone\b0 ");
            invitation.Append(@"\par ");
            invitation.Append(@"\par ");
            invitation.Append(ResX.BodyWebParticipationPhoneDesc);
            invitation.Append(@"\par ");
            invitation.Append(@"\par ");
            invitation.Append(@"\tab ");
            invitation.Append("1.");
            invitation.Append(@"\tab ");
            invitation.Append(ResX.BodyWebParticipationPhoneStep1);
            invitation.Append(@"\par ");

            // With no numbers, phone step 1 is directly followed by step 2.
            if (a_conferenceMeetingData.DialInNumbers != null && a_conferenceMeetingData.DialInNumbers.Length != 0)
            {
                foreach (ConferenceDialInNumber dialInData in a_conferenceMeetingData.DialInNumbers)
                {
                    string format;

                    // Only "de", "fr" and "it" get their own format; any other code, null
                    // included, uses the English one.
                    switch (dialInData.Language)
                    {
                        case "de":
                            format = ResX.ConferenceGerman;
                            break;
                        case "fr":
                            format = ResX.ConferenceFrench;
                            break;
                        case "it":
                            format = ResX.ConferenceItalian;
                            break;
                        default:
                            format = ResX.ConferenceEnglish;
                            break;
                    }

                    invitation.Append(@"\tab ");
                    invitation.Append(@"\tab ");
                    invitation.Append(@"\tab ");
                    // A link is added later only if this formatted text contains "tel:" followed
                    // by the number, which depends on the resource string.
                    invitation.AppendFormat(format, dialInData.NumberToDial);
                    invitation.Append(@"\par ");
                }
            }

            invitation.Append(@"\tab ");
            invitation.Append("2.");
            invitation.Append(@"\tab ");
            // MeetingId is inserted as it is here, whereas the template token %meetingid% also
            // appends '#'.
            invitation.AppendFormat(ResX.BodyWebParticipationPhoneStep2, a_conferenceMeetingData.MeetingId);
            invitation.Append(@"\par ");
            invitation.Append(@"\tab ");
            invitation.Append("3.");
            invitation.Append(@"\tab ");
            invitation.AppendFormat(ResX.BodyWebParticipationPhoneStep3, a_conferenceMeetingData.NumberMinutesBeforeStartTime);
            invitation.Append(@"\par ");
            invitation.Append(BodyDelimeter);
            invitation.Append(@"\par ");

            if (olBody?.Length > 0)
            {
                // Same replacement rule as in SetBodyFromTemplate. Here the delimiter closes the
                // text, but ReplaceOldCALBERELTextInBody searches for the delimiter pair by byte
                // pattern.
                a_olAppointmentItem.RTFBody = Encoding.GetEncoding(TextEncoding).GetBytes(ReplaceOldCALBERELTextInBody(olBody, invitation.ToString()));
            }
            else
            {
                a_olAppointmentItem.RTFBody = Encoding.GetEncoding(TextEncoding).GetBytes(invitation + a_olAppointmentItem.Body);
            }

            // Reads back the RTFBody just written, so it must stay after the assignment above.
            ReplaceTextWithHyperlink(a_conferenceMeetingData.DialInNumbers, a_olAppointmentItem);
        }

        /// <summary>
        /// Built-in audio-only layout: the phone steps of the web layout without the browser
        /// section, with the same framing, number list, replacement and hyperlink steps.
        /// </summary>
        private static void SetBodyForAudioMeeting(ConferenceMeetingData a_conferenceMeetingData, AppointmentItem a_olAppointmentItem)
        {
            byte[] olBody = a_olAppointmentItem.RTFBody as byte[];

            StringBuilder invitation = new StringBuilder();

            invitation.Append(@"\par ");
            invitation.Append(@"\pard\widctlpar\sl360\slmult1\fs22");
            invitation.AppendLine(BodyDelimeter);
            invitation.Append(@"\par ");
            invitation.Append(@"\pard\widctlpar\sl276\slmult1");
            invitation.Append(ResX.BodyAudioMeetingInvitation);
            invitation.Append(@"\par ");
            invitation.Append(@"\par ");
            invitation.AppendFormat(ResX.BodyAudioMeetingInvitation2, a_conferenceMeetingData.NumberMinutesBeforeStartTime);
            invitation.Append(@"\par ");
            invitation.Append(@"\par ");
            invitation.Append(@"\tab ");
            invitation.Append("1.");
            invitation.Append(@"\tab ");
            invitation.Append(ResX.BodyAudioMeetingParticipationStep1);
            invitation.Append(@"\par ");

            // Same language-to-format selection as in SetBodyForWebMeeting; both lists must be
            // changed together to stay consistent.
            if (a_conferenceMeetingData.DialInNumbers != null && a_conferenceMeetingData.DialInNumbers.Length != 0)
            {
                foreach (ConferenceDialInNumber dialInData in a_conferenceMeetingData.DialInNumbers)
                {
                    string format;

                    switch (dialInData.Language)
                    {
                        case "de":
                            format = ResX.ConferenceGerman;
                            break;
                        case "fr":
                            format = ResX.ConferenceFrench;
                            break;
                        case "it":
                            format = ResX.ConferenceItalian;
                            break;
                        default:
                            format = ResX.ConferenceEnglish;
                            break;
                    }

                    invitation.Append(@"\tab ");
                    invitation.Append(@"\tab ");
                    invitation.Append(@"\tab ");
                    invitation.AppendFormat(format, dialInData.NumberToDial);
                    invitation.Append(@"\par ");
                }
            }

            invitation.Append(@"\tab ");
            invitation.Append("2.");
            invitation.Append(@"\tab ");
            invitation.AppendFormat(ResX.BodyAudioMeetingParticipationStep2, a_conferenceMeetingData.MeetingId);
            invitation.Append(@"\par ");
            invitation.Append(@"\tab ");
            invitation.Append("3.");
            invitation.Append(@"\tab ");
            invitation.AppendFormat(ResX.BodyAudioMeetingParticipationStep3, a_conferenceMeetingData.NumberMinutesBeforeStartTime);
            invitation.Append(@"\par ");
            invitation.Append(BodyDelimeter);
            invitation.Append(@"\par ");

            if (olBody?.Length > 0)
            {
                // The closing BodyDelimeter lets a later call find and replace this block.
                a_olAppointmentItem.RTFBody = Encoding.GetEncoding(TextEncoding).GetBytes(ReplaceOldCALBERELTextInBody(olBody, invitation.ToString()));
            }
            else
            {
                a_olAppointmentItem.RTFBody = Encoding.GetEncoding(TextEncoding).GetBytes(invitation + a_olAppointmentItem.Body);
            }

            // Runs after the body write because it edits the stored RTF bytes.
            ReplaceTextWithHyperlink(a_conferenceMeetingData.DialInNumbers, a_olAppointmentItem);
        }

        /// <summary>
        /// Remove the old invitation text in the Outlook appointment body.
        /// The old invitation text is not present in the body again
        /// if the Appointment has already an invitation inside a meetingtemplate.
        /// </summary>
        /// <param name="a_originalText">Byte array of the old Outlook appointment body.</param>
        /// <param name="a_newText">String in which is placed the text what is to  replace.</param>
        private static string ReplaceOldCALBERELTextInBody(byte[] a_originalText, string a_newText)
        {
            // Finds every BodyDelimeter in the old bytes. With two or more, it replaces the span
            // from the second-to-last match through the end of the last one. With delimiters at
            // 100 and 900 and pattern length L, bytes 0 to 99 are kept, the new text follows, then
            // the bytes from 900 + L on.
            try
            {
                byte[] bodyDelimeterBytes = Encoding.GetEncoding(TextEncoding).GetBytes(BodyDelimeter);
                List<int> positions = SearchBytePattern(bodyDelimeterBytes, a_originalText);

                // With no delimiter, or only one, nothing is removed; the new text goes in before
                // the last '}', the end of the RTF document group.
                if (positions.Count <= 1)
                {
                    int splitIndex = Array.LastIndexOf(a_originalText, Convert.ToByte('}'));
                    byte[] firstSecondPart = a_originalText.Take(splitIndex).ToArray();
                    byte[] lasSecondPart = a_originalText.Skip(splitIndex).ToArray();

                    return GetEncodedText(firstSecondPart, lasSecondPart, a_newText);
                }

                // Only the last pair is replaced, so any earlier delimited blocks stay in the
                // body.
                int startIndex = positions[positions.Count - 2];
                int length = positions[positions.Count - 1] - startIndex + bodyDelimeterBytes.Length;

                byte[] firstPart = a_originalText.Take(startIndex).ToArray();
                byte[] secondPart = a_originalText.Skip(startIndex + length).ToArray();

                return GetEncodedText(firstPart, secondPart, a_newText);
            }
            catch (System.Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"Conference.{nameof(ReplaceOldCALBERELTextInBody)} {e}", a_memberName: nameof(ReplaceOldCALBERELTextInBody));
            }

            // After a logged exception the same brace rule applies. If no '}' exists, LastIndexOf
            // gives -1, Take(-1) is empty and Skip(-1) keeps everything, so the new text comes
            // first.
            int fallbackIndex = Array.LastIndexOf(a_originalText, Convert.ToByte('}'));
            byte[] firstPartDefaultLocation = a_originalText.Take(fallbackIndex).ToArray();
            byte[] secondPartDefaultLocation = a_originalText.Skip(fallbackIndex).ToArray();
            return GetEncodedText(firstPartDefaultLocation, secondPartDefaultLocation, a_newText);
        }

        /// <summary>
        /// Returns text with additional text.
        /// </summary>
        /// <param name="a_firstPart">Byte array for the first part.</param>
        /// <param name="a_secondPart">Byte array for the second part.</param>
        /// <param name="a_newText">The new text.</param>
        private static string GetEncodedText(byte[] a_firstPart, byte[] a_secondPart, string a_newText)
        {
            // Joins the raw bytes with the encoded new text and decodes the result into one
            // string; the callers encode it again with the same code page.
            List<byte> bytes = new List<byte>();
            bytes.AddRange(a_firstPart);
            bytes.AddRange(Encoding.GetEncoding(TextEncoding).GetBytes(a_newText));
            bytes.AddRange(a_secondPart);
            return Encoding.GetEncoding(TextEncoding).GetString(bytes.ToArray());
        }

        /// <summary>
        /// Maps "tel:" plus NumberToDial to a field that shows NumberToDisplay. When two entries
        /// share a NumberToDial, the indexer keeps the later one. A null array leaves the body
        /// unchanged, and any failure is logged and swallowed.
        /// </summary>
        private static void ReplaceTextWithHyperlink(ConferenceDialInNumber[] a_dialInData, AppointmentItem a_olAppointmentItem)
        {
            try
            {
                if (a_dialInData == null)
                {
                    return;
                }

                Dictionary<string, string> replaceItems = new Dictionary<string, string>();

                foreach (ConferenceDialInNumber item in a_dialInData)
                {
                    string telLink = $"{TelPrefix}{item.NumberToDial}";
                    string hyperlink = GetHyperlink(telLink, item.NumberToDisplay);
                    replaceItems[telLink] = hyperlink;
                }

                FindAndReplaceSearchPattern(replaceItems, a_olAppointmentItem);
            }
            catch (System.Exception e)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"Conference.{nameof(ReplaceTextWithHyperlink)} {e}", a_memberName: nameof(ReplaceTextWithHyperlink));
            }
        }

        /// <summary>
        /// Decodes the whole RTF body, applies an ordinal string Replace for each key, replacing
        /// every occurrence, and writes the bytes back. A null RTFBody is treated as empty, so the
        /// body is then set to an empty byte array.
        /// </summary>
        private static void FindAndReplaceSearchPattern(Dictionary<string, string> a_replaceItems, AppointmentItem a_olAppointmentItem)
        {
            Encoding encoding = Encoding.GetEncoding(TextEncoding);

            string bodyText = encoding.GetString(a_olAppointmentItem.RTFBody as byte[] ?? new byte[0]);

            foreach (KeyValuePair<string, string> replaceItem in a_replaceItems)
            {
                bodyText = bodyText.Replace(replaceItem.Key, replaceItem.Value);
            }

            a_olAppointmentItem.RTFBody = encoding.GetBytes(bodyText);
        }

        /// <summary>
        /// Builds an RTF HYPERLINK field: fldinst holds the target and fldrslt the underlined text
        /// in colour 1 of the color table written just before it.
        /// </summary>
        private static string GetHyperlink(string a_link, string a_linkText)
        {
            //Set fixed Hypertext color to blue, because the used Outlook font color of the clicked Hypertext could be overwritten when the Outlook invitation becomes focus.
            return @"{\colortbl ;\red0\green0\blue238;}" + @"{\field{\*\fldinst HYPERLINK """ + a_link + @"""}{\fldrslt{\ul\cf1 " + a_linkText + @"}}}";
        }

        /// <summary>
        /// Plain left-to-right scan that returns the start index of each non-overlapping match in
        /// ascending order; the pattern "aa" in "aaaa" gives 0 and 2. The pattern must not be
        /// empty, since its first byte is read.
        /// </summary>
        private static List<int> SearchBytePattern(byte[] a_pattern, byte[] a_bytes, int a_startIndex = 0)
        {
            List<int> positions = new List<int>();
            int patternLength = a_pattern.Length;
            int totalLength = a_bytes.Length;
            byte firstMatchByte = a_pattern[0];

            for (int i = a_startIndex; i < totalLength; i++)
            {
                // Checking the remaining length first keeps Array.Copy within the array near its
                // end.
                if (firstMatchByte == a_bytes[i] && totalLength - i >= patternLength)
                {
                    byte[] match = new byte[patternLength];

                    Array.Copy(a_bytes, i, match, 0, patternLength);

                    if (match.SequenceEqual(a_pattern))
                    {
                        positions.Add(i);
                        // Together with the loop's own increment, this moves past the whole match,
                        // which prevents overlapping hits.
                        i += (patternLength - 1);
                    }
                }
            }

            return positions;
        }

        /// <summary>
        /// Returns an empty string for empty text or missing meeting data. Otherwise it replaces
        /// the dial-in tokens first, then the URL, the meeting ID and the minutes, each only when
        /// its token is present.
        /// </summary>
        private static string ReplaceKeyTags(string a_text, ConferenceMeetingData a_conferenceMeetingData)
        {
            if (string.IsNullOrEmpty(a_text))
            {
                return string.Empty;
            }

            if (a_conferenceMeetingData == null)
            {
                return string.Empty;
            }

            foreach (KeyValuePair<string, string> dictionaryItem in s_phoneDialInVariables)
            {
                a_text = ReplaceDialInData(a_text, a_conferenceMeetingData, dictionaryItem.Key, dictionaryItem.Value);
            }

            if (a_text.Contains(WebMeetingUrlVariable))
            {
                // MeetingUrl must be non-null when the template uses this token.
                a_text = a_text.Replace(WebMeetingUrlVariable, a_conferenceMeetingData.MeetingUrl.ToString());
            }

            if (a_text.Contains(MeetingIdVariable))
            {
                // A meeting ID of 4711 becomes "4711#".
                a_text = a_text.Replace(MeetingIdVariable, $"{a_conferenceMeetingData.MeetingId}#");
            }

            if (a_text.Contains(PreMeetingActivationVariable))
            {
                // Filled with the number of minutes before the start time, written as text.
                a_text = a_text.Replace(PreMeetingActivationVariable, a_conferenceMeetingData.NumberMinutesBeforeStartTime.ToString());
            }

            return a_text;
        }

        /// <summary>
        /// Leaves the token unchanged when the meeting has no dial-in numbers or none for this
        /// language; otherwise it replaces every occurrence with "tel:" plus the first matching
        /// number.
        /// </summary>
        private static string ReplaceDialInData(string a_text, ConferenceMeetingData a_conferenceMeetingData, string a_langVariable, string a_language)
        {
            if (!a_text.Contains(a_langVariable))
            {
                return a_text;
            }
            if (a_conferenceMeetingData.DialInNumbers == null || a_conferenceMeetingData.DialInNumbers.Length == 0)
            {
                return a_text;
            }

            ConferenceDialInNumber localDialInData = GetDialinDataEntry(a_conferenceMeetingData, a_language);

            if (localDialInData != null)
            {
                return a_text.Replace(a_langVariable, $"{TelPrefix}{localDialInData.NumberToDial}");
            }

            return a_text;
        }

        /// <summary>
        /// Returns the first entry whose Language equals the code by ordinal, case-sensitive
        /// comparison, or null if none matches; DialInNumbers must not be null.
        /// </summary>
        private static ConferenceDialInNumber GetDialinDataEntry(ConferenceMeetingData a_conferenceMeetingData, string a_language)
        {
            return a_conferenceMeetingData.DialInNumbers.FirstOrDefault((a_n) => { return string.Equals(a_n.Language, a_language); });
        }
    }
}
