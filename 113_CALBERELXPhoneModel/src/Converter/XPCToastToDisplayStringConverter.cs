/*
 * Produces the title text for a toast or a conversation window. For a conversation, a MediaVideo
 * or MediaConference flag selects the kind of title. With ShowMedia it first looks for a matching
 * media in the conversation's manager and renders it through the shared media converter with Toast
 * flags. Otherwise, or on failure, it falls back to a fixed caption. For a toast, it optionally
 * tries the same media rendering, then picks a caption by media type, and finally uses the
 * member's description. An unsupported value, or a conversation with neither flag, gives
 * UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Model.Converter
{
    /// <summary>XPC toast to display string converter.
    /// converts a conversation or toast to a string for display e.g. in the title of a
    /// toast or conference window.
    /// </summary>
    public sealed class XPCToastToDisplayStringConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Shared instance for direct use from code.
        /// </summary>
        public static readonly XPCToastToDisplayStringConverter Instance = new XPCToastToDisplayStringConverter();

        /// <summary>
        /// Bit flags that can be combined; the Media* values pick the conversation title kind.
        /// </summary>
        [Flags]
        public enum Parameter
        {
            Default = 0,

            /// <summary>this flag will ignore the referent</summary>
            IgnoreReferent = 1,

            ShowMedia = 2,

            MediaChat = 256,

            MediaCTI = 512,

            MediaConference = 1024,

            MediaVideo = 2048,

            MediaDesktopSharing = 2048,
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The untyped binding parameter is converted to flags, with Default passed as the
            // fallback argument.
            Parameter p = XPConverterHelpers.ConvertParameter(parameter, Parameter.Default);

            // Toast is always set, so the media converter takes its short toast branch;
            // IgnoreReferent is passed on so it also drops the referent name there.
            XPCMediaToStringConverter.Parameter parameterMedia = XPCMediaToStringConverter.Parameter.Toast;
            if (p.HasFlag(Parameter.IgnoreReferent)) { parameterMedia |= XPCMediaToStringConverter.Parameter.IgnoreReferent; }

            object result = null;
            var conversation = value as XPConversation;
            if (conversation != null)
            {
                // This branch is tested first, so when both title flags are set it wins over
                // MediaConference.
                if (p.HasFlag(Parameter.MediaVideo))
                {
                    if (p.HasFlag(Parameter.ShowMedia))
                    {
                        // Looks for desktop-sharing members in this conversation whose
                        // desktop-sharing state is Connected; only the first match is rendered.
                        var videoMedia = conversation.Manager.FindMediaAll<CALBEREL.Atlas.IM.IMDesktopSharingMember>(null,
                                                                                                                c => (object)c == conversation,
                                                                                                                m => m.MediaStatusDesktopSharing.Item2 == XPCMediaState.Connected,
                                                                                                                false);
                        if (videoMedia != null && videoMedia.Count > 0)
                        {
                            result = XPCMediaToStringConverter.Instance.Convert(videoMedia[0], parameterMedia);
                        }
                    }

                    // A null result or UnsetValue from the media converter falls back to the fixed
                    // presentation caption.
                    if (result == null || result == DependencyProperty.UnsetValue)
                    {
                        result = ResX.Ids_Screensharing_Presentation;
                    }
                }
                else if (p.HasFlag(Parameter.MediaConference))
                {
                    if (p.HasFlag(Parameter.ShowMedia))
                    {
                        // Looks for moderator conference members of this conversation; the first
                        // one is rendered.
                        var conferenceMedia = conversation.Manager.FindMediaAll<CALBEREL.Atlas.Telephony.Conference.ATTConferenceMember>(m => m.IsModerator,
                                                                                                                                    c => (object)c == conversation,
                                                                                                                                    null, false);
                        if (conferenceMedia != null && conferenceMedia.Count > 0)
                        {
                            result = XPCMediaToStringConverter.Instance.Convert(conferenceMedia[0], parameterMedia);
                        }
                    }

                    if (result == null || result == DependencyProperty.UnsetValue)
                    {
                        result = ResX.Ids_Conference_Name;
                    }
                }

                // With neither title flag, result is still null and the conversation gives
                // UnsetValue.
                return result ?? DependencyProperty.UnsetValue;
            }

            var toast = value as XPCToast;
            // A toast needs a conversation and a media; without either there is nothing to title.
            if (toast == null || toast.Conversation == null || toast.Media == null) { return DependencyProperty.UnsetValue; }

            // toast has media?
            if (p.HasFlag(Parameter.ShowMedia))
            {
                // The media text is returned only when the converter yields a real value;
                // otherwise control falls through to the type-based captions.
                if ((result = XPCMediaToStringConverter.Instance.Convert(toast.Media, parameterMedia)) != null && result != DependencyProperty.UnsetValue)
                {
                    return result;
                }
            }

            switch (toast.Media.Type)
            {
                case XPCMediaType.Conference:
                    // By operator precedence this reads as (member is set and is self) or
                    // IgnoreReferent, so IgnoreReferent alone is enough for the conference name.
                    if (toast.Member != null && toast.Member.IsSelf || p.HasFlag(Parameter.IgnoreReferent))
                        return ResX.Ids_Conference_Name;
                    break;
                case XPCMediaType.DesktopSharing:
                    if (p.HasFlag(Parameter.IgnoreReferent))
                        return ResX.Ids_Screensharing_Presentation;
                    break;
            }

            // The fallback passes the pending description as default, so a member without a
            // description, or a missing member, shows the pending text.
            return XPCMediaToStringConverter.GetMemberDescription(toast.Member, XPCMember.DescriptionPending);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the first bound value is converted; any others are ignored.
            if (values == null || values.Length == 0) return DependencyProperty.UnsetValue;

            return Convert(values[0], targetType, parameter, culture);
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns one UnsetValue regardless of how many target types are requested.
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
