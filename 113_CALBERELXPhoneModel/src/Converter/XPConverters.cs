/*
 * Provides WPF binding converters that turn toast, conversation and call-history objects into
 * display values, plus a read-only contact record for the UI. Each converter takes its behaviour
 * from a flags parameter parsed by XPConverterHelpers.ConvertParameter, so XAML can pass names
 * like "Tuple2|String" or a number. XPConversationToDisplayConverter builds descriptions, initials
 * and icon or audio flags, alone or bundled in tuples. XPCallHistoryToStringConverter reduces a
 * journal entry or call serial to its most interesting call-history party and formats a header,
 * reason and party text. Every ConvertBack returns only DependencyProperty.UnsetValue, so these
 * bindings work one way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using System.ComponentModel;

using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.XPhone.Model.Converter
{
    /// <summary>
    /// True only when the toast's media source is a conference member that is both moderator and
    /// self, and the media's own member is also self; a missing toast, source or member gives false
    /// rather than an error.
    /// </summary>
    public sealed class XPCToastToIsSelfModeratorBooleanConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var l_toast = a_value as XPCToast;
            if (l_toast == null)
                return false;

            var l_confMember = l_toast.Media.GetSource<ATTConferenceMember>();
            if (l_confMember == null)
                return false;

            if (!l_confMember.IsModerator || !l_confMember.IsSelf)
                return false;

            var l_member = l_toast.Media.Member;
            if (l_member == null || !l_member.IsSelf)
                return false;

            return true;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }


    /// <summary>
    /// Values are set once through the internal constructor and the setters are private, so code
    /// outside this assembly can only read them.
    /// </summary>
    public sealed class XPContactUiData
    {
        internal XPContactUiData(string a_displayName, string a_info1, string a_info2, string a_belongingQueues, bool a_isSupervisor, string a_imAddress = "")
        {
            DisplayName = a_displayName;
            Info1 = a_info1;
            Info2 = a_info2;
            BelongingQueues = a_belongingQueues;
            IsSupervisor = a_isSupervisor;
            ImAddress = a_imAddress;
        }

        public string DisplayName { get; private set; }

        public string Info1 { get; private set; }

        public string Info2 { get; private set; }

        public string ImAddress { get; private set; }

        public string BelongingQueues { get; private set; }

        public bool IsSupervisor { get; private set; }

        /// <summary>
        /// Only the name and the two info lines appear, e.g. "A | B | C"; IM address, queues and
        /// supervisor flag are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} | {1} | {2}", DisplayName, Info1, Info2);
        }
    }


    public sealed class XPConversationToDisplayConverter : IMultiValueConverter
    {
        /// <summary>
        /// Description is 0, so it means no other bit is set; the Tuple bits choose a composite
        /// result, Initials, ActiveAudio and PreferIcon choose a single value, and ParticipantCount
        /// and String modify whichever is chosen.
        /// </summary>
        [Flags]
        public enum Parameter
        {
            Description = 0,
            Initials = 1,
            ActiveAudio = 2,
            PreferIcon = 4,
            Tuple1 = 8,
            Tuple2 = 16,          // mit ActiveAudio
            Tuple3 = 32,
            String = 64,          // aka .ToString
            ParticipantCount = 128,
        }

        public static readonly XPConversationToDisplayConverter Instance = new XPConversationToDisplayConverter();

        [Conditional("DEBUG")]
        static void ValidateParameter(Parameter parameter)
        {
            parameter &= ~Parameter.ParticipantCount;
            if ((parameter & (Parameter.Tuple1 | Parameter.Tuple2 | Parameter.Tuple3)) != 0x0)
                return;

            if (parameter == Parameter.Description)
                return;
            if (parameter == Parameter.Initials)
                return;
            if (parameter == Parameter.ActiveAudio)
                return;
            if (parameter == Parameter.PreferIcon)
                return;
        }

        /// <summary>
        /// Only values[0] is read; a change in any other bound value still makes WPF call Convert
        /// again and refresh the display. A missing or non-conversation first value goes on as
        /// null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            XPConversation l_converation = null;
            if (values != null && values.Length != 0)
                l_converation = values[0] as XPConversation;

            // Null or unparsable parameters fall back to Description, giving the plain description
            // text.
            var l_parameter = XPConverterHelpers.ConvertParameter<Parameter>(parameter, Parameter.Description);

            return Convert(l_converation, l_parameter);
        }

        /// <summary>
        /// Tuple flags are checked in the order Tuple1, Tuple2, Tuple3, so only the first one set
        /// counts. With ParticipantCount cleared the description runs in active mode: a paired
        /// description yields its second text, and conference initials count only connected
        /// members. Tuple3 always uses initials and adds the subject or participant list and
        /// whether the reason includes a call.
        /// </summary>
        public object Convert(object value, Parameter p = Parameter.Description)
        {
            XPConversation l_converation = value as XPConversation;

            object l_rslt = null;

            if ((p & Parameter.Tuple1) != 0)
                l_rslt = Tuple.Create(GetDescription(l_converation, (p & Parameter.Initials) != 0, (p & Parameter.ParticipantCount) == 0),
                                      GetActiveAudio(l_converation));

            else if ((p & Parameter.Tuple2) != 0)
                l_rslt = Tuple.Create(GetDescription(l_converation, (p & Parameter.Initials) != 0, (p & Parameter.ParticipantCount) == 0),
                                      GetActiveAudio(l_converation),
                                      GetPreferIcon(l_converation));

            else if ((p & Parameter.Tuple3) != 0)
                l_rslt = Tuple.Create(GetSubjectOrParticipants(l_converation),
                                      GetDescription(l_converation, true, (p & Parameter.ParticipantCount) == 0),
                                      GetActiveAudio(l_converation),
                                      GetPreferIcon(l_converation),
                                      l_converation?.Reason.HasFlag(XPCReason.Call) == true);   // v8.0

            if (l_rslt == null)
            {
                // Without a tuple flag the remaining bits must equal exactly one mode:
                // Initials|String (65) masks to 1 and yields initials, while Initials|ActiveAudio
                // (3) matches no case and leaves the result null.
                switch (p & ~(Parameter.ParticipantCount | Parameter.String))
                {
                    case Parameter.Description: l_rslt = GetDescription(l_converation, false, (p & Parameter.ParticipantCount) == 0); break;
                    case Parameter.Initials: l_rslt = GetDescription(l_converation, true, (p & Parameter.ParticipantCount) == 0); break;
                    case Parameter.ActiveAudio: l_rslt = GetActiveAudio(l_converation); break;
                    case Parameter.PreferIcon: l_rslt = GetPreferIcon(l_converation); break;
                }
            }

            // Null here means the parameter named no handled mode, so the binding uses its
            // fallback or default value instead.
            if (l_rslt == null)
                return DependencyProperty.UnsetValue;

            // String turns any result into text, e.g. ActiveAudio|String gives "True" or "False"
            // and a tuple gives its "(item1, item2)" form.
            if (p.HasFlag(Parameter.String))
                l_rslt = l_rslt.ToString();

            return l_rslt;
        }

        /// <summary>
        /// An icon is preferred for a null conversation, a conference, a missing description or a
        /// dial-in conference reason.
        /// </summary>
        static bool GetPreferIcon(XPConversation a_conversation)
        {
            if (a_conversation == null)
                return true;

            return a_conversation.IsConference || a_conversation.Description == null || (a_conversation.Reason & XPCReason.Conference_DialIn) != 0;
        }

        /// <summary>
        /// Only the SpeechAudioConnected bit of the media flags counts; a null conversation counts
        /// as no audio.
        /// </summary>
        static bool GetActiveAudio(XPConversation a_conversation)
        {
            if (a_conversation == null)
                return false;

            return (a_conversation.MediaFlags & XPCMediaFlags.SpeechAudioConnected) != 0x0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { DependencyProperty.UnsetValue };
        }

        /// <summary>
        /// Initials are handled first, so GetInitials deals with a null conversation itself.
        /// Otherwise the description may be an ATFormatString, a pair of texts from which
        /// showActive picks Item2 over Item1, or a plain string; any other type, or empty text,
        /// yields the pending-description text.
        /// </summary>
        static string GetDescription(XPConversation a_conversation, bool showInitials, bool showActive)
        {
            if (showInitials)
                return GetInitials(a_conversation, showActive);

            if (a_conversation == null)
                return XPConversation.DescriptionPending.ToString();

            var l_description = a_conversation.Description;

            if (l_description is ATFormatString)
                return l_description.ToString();

            string l_text = null;

            var l_tuple = l_description as Tuple<string, string>;
            if (l_tuple != null)
            {
                if (showActive)
                    l_text = l_tuple.Item2;
                else
                    l_text = l_tuple.Item1;
            }
            else
                l_text = l_description as string;

            if (string.IsNullOrEmpty(l_text))
                return XPConversation.DescriptionPending.ToString();

            return l_text;
        }

        /// <summary>
        /// A non-empty subject wins; otherwise member names are joined with ", ", skipping self
        /// unless it is the only member, e.g. self, X and Y give "X, Y". Members with neither
        /// contact nor string description are left out, and with no usable member the result is an
        /// empty string rather than the pending text.
        /// </summary>
        static string GetSubjectOrParticipants(XPConversation a_conversation)
        {
            if (a_conversation == null)
                return XPConversation.DescriptionPending.ToString();

            if (string.IsNullOrEmpty(a_conversation.Subject) == false)
                return a_conversation.Subject;

            var l_stringBuilder = new List<string>();
            foreach (var l_participant in a_conversation.Members)
            {
                if (a_conversation.Members.Count > 1 && l_participant.IsSelf)
                    continue;

                if (l_participant.Contact != null)
                {
                    l_stringBuilder.Add(l_participant.Contact.DisplayName);
                    continue;
                }

                var l_descriptionString = l_participant.Description as string;
                if (string.IsNullOrEmpty(l_descriptionString) == false)
                {
                    l_stringBuilder.Add(l_descriptionString);
                    continue;
                }
            }

            return string.Join(", ", l_stringBuilder.ToArray());
        }

        /// <summary>
        /// Sources are tried in order: pending marker, conference count, formatted description,
        /// then the chosen member's contact names, company, contact display name, self label, phone
        /// number and member description. Any exception is swallowed and, like every unmatched
        /// case, yields the first letter of the pending text.
        /// </summary>
        static string GetInitials(XPConversation a_conversation, bool showActive)
        {
            try
            {
                if (a_conversation == null)
                    return XPConversation.DescriptionPending.ToString().Substring(0, 1);

                object l_description = a_conversation.Description;
                // These are reference comparisons with XPConversation.DescriptionUnknown and
                // DescriptionPending, so an equal but distinct text does not match.
                if (l_description == XPConversation.DescriptionUnknown || l_description == XPConversation.DescriptionPending)
                    return XPConversation.DescriptionPending.ToString().Substring(0, 1);

                if (a_conversation.IsConference)
                {
                    // In active mode only members with a connected media type count. The result is
                    // the first letter of the empty-conference text followed by the count, e.g.
                    // that letter plus "3" for three members.
                    int l_count = showActive ? a_conversation.Members.Count(x => (x.MediaFlags & XPCMediaFlags.ConnectedTypeMask) != 0x0) : a_conversation.Members.Count;
                    return ResX.Ids_Conversation_ConferenceEmpty.Substring(0, 1) + l_count.ToString();
                }
                if (l_description is ATFormatString)
                    return StripInitials(l_description.ToString());

                // Primary member first, else the first member that is not self, else any first
                // member; with no members no initials come from this branch.
                XPCMember l_member = a_conversation.PrimaryMember ?? a_conversation.Members.FirstOrDefault(x => x.IsSelf == false) ?? a_conversation.Members.FirstOrDefault();
                if (l_member != null)
                {
                    string l_initials = string.Empty;

                    var l_contact = l_member.Contact;
                    if (l_contact != null)
                    {
                        // First letters of first name and last name are uppercased and joined,
                        // e.g. "alpha" and "beta" give "AB"; either part may be missing.
                        var fName = l_contact.BaseContact.FirstName.GetValueOrDefault();
                        if (string.IsNullOrEmpty(fName) == false)
                            l_initials += fName.Substring(0, 1).ToUpper();
                        fName = l_contact.BaseContact.Name.GetValueOrDefault();
                        if (string.IsNullOrEmpty(fName) == false)
                            l_initials += fName.Substring(0, 1).ToUpper();

                        // V2.1 it needs a fallback: "ma" for "Mainz"
                        if (string.IsNullOrWhiteSpace(l_initials) == false)
                            return l_initials;

                        l_initials = string.Empty;
                        fName = l_contact.BaseContact.Company.GetValueOrDefault();
                        if (string.IsNullOrEmpty(fName) == false)
                            l_initials += fName.Substring(0, 1).ToUpper();

                        // V2.1 it needs a fallback: "Mi" for "Michael"
                        if (string.IsNullOrWhiteSpace(l_initials) == false)
                            return l_initials;

                        l_initials = StripInitials(l_contact.BaseContact.DisplayName.GetValueOrDefault());
                        if (string.IsNullOrWhiteSpace(l_initials) == false)
                            return l_initials;
                    }
                    else if (l_member.IsSelf)
                        return ResX.Ids_Self;

                    // Reached when the contact gave no initials, or the member has no contact and
                    // is not self. A phone number longer than three characters is cut to two
                    // characters plus an ellipsis, e.g. "0611234" gives "06…".
                    var l_description2 = l_member.Description as string;

                    // can't strip TelNr
                    if (ATUri.IsValidTelephoneNumber(l_description2))
                        return l_description2.Length > 3 ? l_description2.Remove(2) + '…' : l_description2;

                    l_initials = StripInitials(l_description2);
                    if (string.IsNullOrWhiteSpace(l_initials) == false)
                        return l_initials;
                }
            }
            catch
            {
            }

            return XPConversation.DescriptionPending.ToString().Substring(0, 1);
        }

        /// <summary>
        /// Uppercased first letters of up to a_maxCount space-separated words, e.g. "new york city"
        /// gives "NY"; blank input gives an empty string. Empty entries from repeated spaces are
        /// dropped, so each word has a character for Substring.
        /// </summary>
        static string StripInitials(string a_displayName, int a_maxCount = 2)
        {
            if (string.IsNullOrWhiteSpace(a_displayName))
                return string.Empty;

            string l_initials = string.Empty;

            string[] parms = a_displayName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < a_maxCount && i < parms.Length; i++)
                l_initials += parms[i].Substring(0, 1).ToUpper();

            if (string.IsNullOrWhiteSpace(l_initials) == false)
                return l_initials;

            return string.Empty;
        }
    }


    /// <summary>
    /// Turns call-history data into text about a redirected party, or into a tuple of header,
    /// reason and party text.
    /// </summary>
    public sealed class XPCallHistoryToStringConverter : IValueConverter, IMultiValueConverter
    {
        [Flags]
        public enum Parameter
        {
            Default = 0,
            Structured = 0x01,
            OnlyMostWanted = 0x02,
            OnlyToastWanted = 0x04,
            WithUserPresence = 0x08,
            /// <summary>
            /// WithHeader and WithMultilineHeader share the value 0x10, so setting either has the
            /// same effect.
            /// </summary>
            WithHeader = 0x10,
            WithMultilineHeader = 0x10,
         }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, XPConverterHelpers.ConvertParameter<Parameter>(parameter, Parameter.Default));
        }

        /// <summary>
        /// Input is normalised in steps: a journal entry becomes its call serial, a call serial
        /// becomes a tuple built from its most interesting call history, and only such a tuple can
        /// produce output. l_isMostInteresting starts true, so every other input ends as
        /// UnsetValue.
        /// </summary>
        public object Convert(object value, Parameter p = Parameter.Default)
        {
            string l_header = null;
            string l_description = null;
            string l_internalNumber = null;
            bool l_isMostInteresting = true;

            bool l_isXPJournalEntry = false;
            // convert CallSerial if notwendig
            if (value is XPJournalEntry)
            {
                value = (value as XPJournalEntry).BaseEntry.CallSerial;
                l_isXPJournalEntry = true;
            }
            if (value is ATTCallSerial)
            {
                var l_res = ATTCltRoot.FindMostInterestingCallHistory(value as ATTCallSerial);
                if (l_res != null)
                {
                    string l_externalName = null;
                    // For journal entries with a number, the party text gets "number - external
                    // name", falling back to "number - name".
                    if (l_isXPJournalEntry && ATTCallNumber.IsNullOrEmpty(l_res.Item1.Number) == false)
                    {
                        if (string.IsNullOrEmpty(l_res.Item1.ExternalName) == false)
                            l_externalName = string.Format("{0} - {1}", l_res.Item1.Number.DisplayNumber, l_res.Item1.ExternalName);
                        else if (string.IsNullOrEmpty(l_res.Item1.Name) == false)
                            l_externalName = string.Format("{0} - {1}", l_res.Item1.Number.DisplayNumber, l_res.Item1.Name);
                    }
                    value = Tuple.Create(new XPCMediaParty(l_res.Item1, null, l_externalName), l_res.Item2, l_res.Item3, l_res.Item1);
                }
            }

            if (value is Tuple<XPCMediaParty, enumCallStateFlags, int, ATTCallParty>)
            {
                var tuple = value as Tuple<XPCMediaParty, enumCallStateFlags, int, ATTCallParty>;
                // OnlyMostWanted suppresses entries whose third item is above zero and
                // OnlyToastWanted suppresses entries not in call; with neither flag the entry is
                // shown.
                l_isMostInteresting = ((p.HasFlag(Parameter.OnlyMostWanted) && tuple.Item3 > 0) ||
                                        (p.HasFlag(Parameter.OnlyToastWanted) && tuple.Item2.HasFlag(enumCallStateFlags.CSA_INCALL) == false));
                if (l_isMostInteresting == false)
                {
                    var l_reason = XPCMediaParty.ConvertReason(tuple.Item2);
                    l_description = XPCMediaToStringConverter.GetReasonDescription(l_reason ?? XPCMediaParty.PartyReason.Unknown, tuple.Item2);
                    l_internalNumber = XPCMediaToStringConverter.Instance.Convert(tuple.Item1, p.HasFlag(Parameter.WithUserPresence) ? XPCMediaToStringConverter.Parameter.WithUserPresence : XPCMediaToStringConverter.Parameter.Default) as string;

                    // A header is set only when WithHeader is requested and the reason is one of
                    // the pickup, forward or transfer kinds.
                    if (l_reason != null && p.HasFlag(Parameter.WithHeader))
                    {
                        switch (l_reason)
                        {
                            case XPCMediaParty.PartyReason.RedirectingPickup:
                            case XPCMediaParty.PartyReason.RedirectionPickup:
                                l_header = ResX.Ids_CallHistory_Pickup;
                                break;
                            case XPCMediaParty.PartyReason.RedirectingForward:
                            case XPCMediaParty.PartyReason.RedirectionForward:
                                l_header = ResX.Ids_CallHistory_Forward;
                                break;
                            case XPCMediaParty.PartyReason.RedirectingTransfer:
                            case XPCMediaParty.PartyReason.RedirectionTransfer:
                                l_header = ResX.Ids_CallHistory_Transfer;
                                break;
                        }
                    }
                }
            }

            // Suppressed entries, unsupported inputs and an empty party text all give UnsetValue.
            if (l_isMostInteresting || string.IsNullOrEmpty(l_internalNumber))
                return DependencyProperty.UnsetValue;

            // In flat mode a header ends with a line break and the reason with a space, so the
            // text reads header line, then reason and party; structured mode keeps the three parts
            // apart, with empty strings for missing ones.
            if (l_header == null)
                l_header = string.Empty;
            else if (p.HasFlag(Parameter.Structured) == false)
            {
                if (p.HasFlag(Parameter.WithHeader))
                    l_header += Environment.NewLine;
                else
                    l_header += " - ";
            }

            if (l_description == null)
                l_description = string.Empty;
            else if (p.HasFlag(Parameter.Structured) == false)
                l_description += " ";

            if (l_internalNumber == null)
                l_internalNumber = string.Empty;

            return (p.HasFlag(Parameter.Structured) == false) ? l_header + l_description + l_internalNumber : Tuple.Create(l_header, l_description, l_internalNumber);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        public static readonly XPCallHistoryToStringConverter Instance = new XPCallHistoryToStringConverter();

        /// <summary>
        /// Only the first value is formatted; the others just make WPF call Convert again when they
        /// change.
        /// </summary>
        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
                return DependencyProperty.UnsetValue;

            return Convert(values[0], targetType, parameter, culture);
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
