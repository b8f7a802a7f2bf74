/*
 * Builds the display text for a conversation media, a media party or a member, steered by a
 * combinable set of Parameter flags. Convert runs up to three stages in order: media, then media
 * party, then member. An earlier stage can hand off to a later one by replacing value with the
 * owning member, and the text built so far in result is carried forward. The member stage can fill
 * that text in from partner-number data or call history, or append to it. Skip and type-filter
 * flags can stop any stage early with UnsetValue. A null result at the end also becomes
 * UnsetValue, while an empty string is returned as it is. The static helpers normalize
 * descriptions and reasons, and the toast converter reuses them.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Model.Converter
{
    /// <summary>XPC member media to string converter.
    /// converts an XPC media, media party or member instance to the display string taken from
    /// its description, e.g. the device description of a CTI call of a cti member.
    /// if the value cannot be evaluated, DependencyProperty.UnsetValue is returned.</summary>
    public sealed class XPCMediaToStringConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Shared instance; other converters call its typed Convert overload directly.
        /// </summary>
        public static readonly XPCMediaToStringConverter Instance = new XPCMediaToStringConverter();
        /// <summary>
        /// Each member is a distinct bit, so a binding can combine several, e.g. Native | OptMedia.
        /// </summary>
        [Flags]
        public enum Parameter
        {
            Default = 0,
            Native = 1,
            Toast = 2,
            Cti = 4,
            Conference = 8,
            Number = 16,
            Xmpp = 32,

            /// <summary>optional media, the description text is only returned
            /// if it is different from the member description text
            /// </summary>
            OptMedia = 64,

            /// <summary>optional member, the description text is only returned
            /// if it is different from the member description text
            /// </summary>
            OptMember = 128,
            /// <summary>
            /// PartnerNumber stops the media stage from using Description and routes the member
            /// stage to the partner-number description; PartnerNumberHistory adds the call-history
            /// text.
            /// </summary>
            PartnerNumber = 256,
            PartnerNumberHistory = 512,
            WithUserPresence = 1024,
            HistoryWithUserPresence = 2048,

            /// <summary>this flag will skips the media so that media
            /// with parent member.isSelf = true will be skipped.
            /// </summary>
            SkipSelfMember = 4096,

            /// <summary>this flag will skip media or member which is within a conference Conversation.
            /// media with Parent Conversation.IsConference = true will be skipped.
            /// </summary>
            SkipConferenceConversation = 8192,

            /// <summary>this flag will ignore e.g. member.IsSelf or media.Type.IsRefer, to do so.
            /// media with parent member.isSelf = false and media not of type refer will be printed.
            /// </summary>
            IgnoreReferent = 16384,

            /// <summary>this flag will prepend the member XPCMediaParty.PartyReason and XPCMediaParty.NativePartyReason
            /// as text.<para/>
            /// for example: [Incoming|Forwarded|Picked Up] call from [number name]
            /// </summary>
            WithReason = 32768,
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The untyped binding parameter is converted to Parameter flags, with Default passed
            // as the fallback argument.
            return Convert(value, XPConverterHelpers.ConvertParameter(parameter, Parameter.Default));
        }
        /// <summary>
        /// Also called directly with typed flags, e.g. by the toast converter.
        /// </summary>
        public object Convert(object value, Parameter p = Parameter.Default)
        {
            string result = null;

            if (value is XPCMedia mediaValue)
            {
                // Skip checks reach through Member and its Conversation, so a media needs both set
                // for these flags to be evaluated.
                if (p.HasFlag(Parameter.SkipSelfMember) && mediaValue.Member.IsSelf) { return DependencyProperty.UnsetValue; }
                if (p.HasFlag(Parameter.SkipConferenceConversation) && mediaValue.Member.Conversation.IsConference) { return DependencyProperty.UnsetValue; }

                // The toast branch ignores every other formatting flag and returns at once:
                // conference media get the conference caption, desktop sharing gets the
                // presentation caption, and any other type gets UnsetValue.
                if (p.HasFlag(Parameter.Toast))
                {
                    switch (mediaValue.Type)
                    {
                        case XPCMediaType.Conference: return ResX.Ids_Conference_Media;
                        case XPCMediaType.DesktopSharing:
                            // In a conference the presentation caption names the referent member,
                            // with the pending text when that member has no description;
                            // IgnoreReferent drops the name.
                            if (mediaValue.Member.Conversation.IsConference && !p.HasFlag(Parameter.IgnoreReferent))
                            {
                                return $"{ResX.Ids_Screensharing_Presentation} - {ResX.Ids_Screensharing_Referent} {GetMemberDescription(mediaValue.Member, XPCMember.DescriptionPending)}";
                            }
                            else
                            {
                                return ResX.Ids_Screensharing_Presentation;
                            }
                        default: return DependencyProperty.UnsetValue;
                    }
                }
                else
                {
                    // Only the first set flag in the order Cti, Conference, Number, Xmpp is
                    // tested, e.g. Cti | Xmpp accepts a CTI media and never applies the Xmpp
                    // check.
                    if (p.HasFlag(Parameter.Cti) && mediaValue.Type != XPCMediaType.CTI)
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    else if (p.HasFlag(Parameter.Conference) && mediaValue.Type != XPCMediaType.Conference)
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    else if (p.HasFlag(Parameter.Number) && mediaValue.Type != XPCMediaType.Conference && mediaValue.Type != XPCMediaType.CTI)
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    else if (p.HasFlag(Parameter.Xmpp) && mediaValue.Type != XPCMediaType.Chat)
                    {
                        return DependencyProperty.UnsetValue;
                    }

                    // Native uses the native description; OptMedia then clears it when it matches
                    // the plain description, so only a differing native text is shown.
                    if (p.HasFlag(Parameter.Native))
                    {
                        result = XPCMediaToStringConverter.GetDescription(mediaValue.NativeDescription, result);
                        if (!string.IsNullOrEmpty(result) && p.HasFlag(Parameter.OptMedia) &&
                            string.Equals(XPCMediaToStringConverter.GetDescription(mediaValue.Description, null), result))
                        {
                            result = null;
                        }
                    }
                    else if (!p.HasFlag(Parameter.PartnerNumber))
                    {
                        // With PartnerNumber set and Native not set, result stays null here and
                        // the member stage supplies the text.
                        result = XPCMediaToStringConverter.GetDescription(mediaValue.Description, result);
                    }
                    // OptMember clears a media text equal to the member's own description,
                    // whatever branch produced it.
                    if (!string.IsNullOrEmpty(result) && p.HasFlag(Parameter.OptMember) &&
                        string.Equals(XPCMediaToStringConverter.GetDescription(mediaValue.Member.Description, null), result))
                    {
                        result = null;
                    }

                    // Handing the member on lets the member stage below add partner-number or
                    // history text to the media text kept in result.
                    if ((p & (Parameter.PartnerNumber | Parameter.PartnerNumberHistory)) != 0)
                    {
                        value = mediaValue.Member;
                    }
                }
            }

            // parameter: XPCMediaParty
            if (value is XPCMediaParty mediaPartyValue)
            {
                XPCMediaParty media = mediaPartyValue;

                // A party description is either a plain value or a three-item tuple: a main text
                // plus two optional secondary texts.
                object memberDescription = media.Description;

                // Skip checks are repeated here because a party can arrive directly as value.
                if (p.HasFlag(Parameter.SkipSelfMember) && media.Member.IsSelf) { return DependencyProperty.UnsetValue; }
                if (p.HasFlag(Parameter.SkipConferenceConversation) && media.Member.Conversation.IsConference) { return DependencyProperty.UnsetValue; }

                string memberDescriptionValue = null;
                if (memberDescription is Tuple<object, object, object>)
                {
                    var memberDescriptionTuple = memberDescription as Tuple<object, object, object>;
                    // Example: the tuple ("A","B","C") gives "A - C" with WithUserPresence and "A
                    // - B" without it; if both secondary items are empty it gives just "A".
                    if (p.HasFlag(Parameter.WithUserPresence) && !string.IsNullOrEmpty(memberDescriptionTuple.Item3 as string))
                    {
                        result = $"{memberDescriptionTuple.Item1} - {memberDescriptionTuple.Item3}";
                    }
                    else if (!string.IsNullOrEmpty(memberDescriptionTuple.Item2 as string))
                    {
                        result = $"{memberDescriptionTuple.Item1} - {memberDescriptionTuple.Item2}";
                    }
                    else
                    {
                        result = GetDescription(memberDescriptionTuple.Item1);
                    }
                    // Only the main item is kept for the OptMember comparison, so a match clears
                    // the whole combined text, suffix included.
                    memberDescriptionValue = GetDescription(memberDescriptionTuple.Item1);
                }
                else
                {
                    result = GetDescription(memberDescription);
                    memberDescriptionValue = result;
                }

                if (!string.IsNullOrEmpty(memberDescriptionValue) && p.HasFlag(Parameter.OptMember) &&
                       string.Equals(GetDescription(media.Member.Description), memberDescriptionValue))
                {
                    result = null;
                }

                // The reason is prefixed with a single space, e.g. "<reason> A - B"; it is added
                // only when some text already exists.
                if (!string.IsNullOrEmpty(result) && p.HasFlag(Parameter.WithReason))
                {
                    var reason = GetReasonDescription(media.Reason, media.NativeReason);
                    if (!string.IsNullOrEmpty(reason))
                    {
                        result = $"{reason} {result}";
                    }
                }

                // Only a partner party with no text is handed to the member stage, and only when a
                // partner-number flag is set.
                if (string.IsNullOrEmpty(result) && media.Reason == XPCMediaParty.PartyReason.Partner && (p & (Parameter.PartnerNumber | Parameter.PartnerNumberHistory)) != 0)
                {
                    value = media.Member;
                }
            }

            // parameter: XPCMember
            if (value is XPCMember memberValue)
            {
                XPCMember member = memberValue;
                // The cast yields null when the partner-number description is not a two-item
                // tuple; the branches below depend on that.
                Tuple<object, object> partnerNumberDescription = member.PartnerNumberDescription as Tuple<object, object>;

                if (p.HasFlag(Parameter.SkipSelfMember) && member.IsSelf) { return DependencyProperty.UnsetValue; }
                if (p.HasFlag(Parameter.SkipConferenceConversation) && member.Conversation.IsConference) { return DependencyProperty.UnsetValue; }

                // Runs only when no earlier stage produced text, so a media or party text takes
                // precedence over the partner number.
                if (string.IsNullOrEmpty(result) && p.HasFlag(Parameter.PartnerNumber))
                {
                    if (partnerNumberDescription == null)
                    {
                        // The caller location is used only when one is found and the member has no
                        // contact; otherwise the raw description is normalized.
                        var locationResult = GetUnknownCallerCallLocation(member);
                        if (!Equals(locationResult, DependencyProperty.UnsetValue) && member.Contact is null)
                        {
                            result = locationResult.ToString();
                        }
                        else
                        {
                            result = GetDescription(member.PartnerNumberDescription);
                        }
                    }
                    else
                    {
                        // For a tuple, the first item is the partner-number text and the second
                        // feeds the call-history converter below.
                        result = GetDescription(partnerNumberDescription.Item1);
                    }

                    if (!string.IsNullOrEmpty(result) && p.HasFlag(Parameter.OptMember) &&
                           string.Equals(GetDescription(member.Description), result))
                    {
                        result = null;
                    }
                }

                // History runs even when result already holds text, and is joined to it with " -
                // ".
                if ((p & Parameter.PartnerNumberHistory) != 0 && partnerNumberDescription != null)
                {
                    string callhistoryResult = XPCallHistoryToStringConverter.Instance.Convert(
                      partnerNumberDescription.Item2,
                      p.HasFlag(Parameter.HistoryWithUserPresence) ? XPCallHistoryToStringConverter.Parameter.WithUserPresence : 0) as string;

                    if (!string.IsNullOrEmpty(callhistoryResult))
                    {
                        result = string.IsNullOrEmpty(result) ? callhistoryResult : result + " - " + callhistoryResult;
                    }
                }

                // The plain member description is the fallback only when neither partner-number
                // flag is set; with those flags an empty result stays empty or null.
                if (string.IsNullOrEmpty(result) && ((p & (Parameter.PartnerNumber | Parameter.PartnerNumberHistory)) == 0))
                {
                    result = GetMemberDescription(member);
                }
            }

            // Null becomes UnsetValue so the binding can use its fallback, while string.Empty is
            // returned as a real value.
            if (result == null)
            {
                return DependencyProperty.UnsetValue;
            }
            else
            {
                return result;
            }
        }

        /// <summary>get media or member string for display.</summary>
        /// <param name="a_description">description of media XPCMedia, XPCMediaParty or XPCMember</param>
        /// <param name="a_default">replaces description value if null or empty</param>
        /// <returns>media string for display</returns>
        internal static string GetDescription(object a_description, string a_default = null)
        {
            if (a_description != null)
            {
                // Resource objects are rendered through ToString before the string check.
                if (a_description is Atlas.Resource.ATFormatString resObj)
                {
                    return resObj.ToString();
                }

                string descriptionString = a_description as string;
                if (!string.IsNullOrEmpty(descriptionString))
                {
                    // A whitespace-only string trims to string.Empty and is returned as it is, not
                    // replaced by the default.
                    return descriptionString.Trim();
                }
            }

            return a_default;
        } // method: GetDescription

        /// <summary>get member string for display.</summary>
        /// <param name="a_member">XPCMember</param>
        /// <param name="a_default">replaces default value the member name is null or empty.</param>
        /// <returns>member string for display</returns>
        internal static string GetMemberDescription(XPCMember a_member, object a_default = null)
        {
            // A null member skips straight to the default.
            if (a_member != null)
            {
                string descriptionString = GetDescription(a_member.Description);
                if (!string.IsNullOrEmpty(descriptionString))
                {
                    return descriptionString.Trim();
                }
            }

            // The string.Empty fallback means this method never returns null, e.g. a null member
            // with no default yields string.Empty.
            return GetDescription(a_default, string.Empty);

        } // method: GetMemberDescription

        /// <summary>get XPCMediaParty.PartyReason as string for display or null</summary>
        /// <param name="a_reason">XPCMediaParty.PartyReason</param>
        /// <param name="a_nativeReason">XPCMediaParty.NativePartyReason</param>
        /// <returns>party string for display or null</returns>
        internal static string GetReasonDescription(XPCMediaParty.PartyReason a_reason, Atlas.Telephony.enumCallStateFlags a_nativeReason)
        {
            string result = null;
            // PartnerCall wins regardless of the native flags.
            if (a_reason == XPCMediaParty.PartyReason.PartnerCall)
            {
                result = ResX.Ids_CallReason_PartnerCalls;
            }
            else if ((a_nativeReason & CALBEREL.Atlas.Telephony.enumCallStateFlags.CSA_INCALL) != 0)
            {
                // A redirecting pickup reads as picked up from; any other reason reads as from.
                result = a_reason == XPCMediaParty.PartyReason.RedirectingPickup ? ResX.Ids_Journal_CallStatePickupFrom : ResX.Ids_Journal_CallStateFrom;
            }
            else if ((a_nativeReason & CALBEREL.Atlas.Telephony.enumCallStateFlags.CSA_OUTCALL) != 0)
            {
                result = ResX.Ids_Journal_CallStateForwardTo;
            }
            // Null when no rule matches, which leaves the caller's text without a prefix.
            return result;
        }

        /// <summary>get unknown caller call location from call feedback object.</summary>
        /// <param name="a_member">XPCMember</param>
        /// <returns>member string for display or dependency property unset</returns>
        private static object GetUnknownCallerCallLocation(XPCMember a_member)
        {
            // Any null link in the chain, or a third location item that is not a non-empty string,
            // falls through to UnsetValue.
            if (a_member?.Conversation?.PrimaryMember?.FindMediaSource<XPCall>(null)?.GetDialedOrPartnerNumber(true)?.LocationInfo?.Item3 is string locationString &&
                !string.IsNullOrEmpty(locationString))
            {
                return locationString;
            }

            // UnsetValue rather than null, so the caller tells "no location" apart with Equals.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the first bound value is converted; any further values are ignored.
            if (values == null || values.Length == 0){ return DependencyProperty.UnsetValue; }

            return Convert(values[0], targetType, parameter, culture);
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns one UnsetValue regardless of how many target types are requested.
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
