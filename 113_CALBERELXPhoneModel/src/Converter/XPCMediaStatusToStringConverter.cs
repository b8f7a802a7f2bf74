/*
 * Turns a media status into the localized text shown for one media channel. The converter
 * parameter picks the channel: either an XPCMediaType value or a case-insensitive name string. The
 * status comes from the bound value in one of three ways: a bare XPCMediaStatus, the first item of
 * a status/state tuple, or the member's own status for that channel. The channel then selects one
 * of four static lookup tables, which are built once and shared by all instances. A status with no
 * entry in that table gives string.Empty, and an unresolved channel gives UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.CallCenter;
using CALBEREL.Atlas.Resource;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Model.Converter
{
    /// <summary>XP media status to string converter.
    /// converts a media status to a localized media status string for display.
    /// </summary>
    public class XPCMediaStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A parameter that is neither an XPCMediaType nor a recognized name leaves Unknown,
            // which reaches the default case of the table switch and yields UnsetValue.
            XPCMediaType mediaType = XPCMediaType.Unknown;
            if (parameter is XPCMediaType)
            {
                mediaType = (XPCMediaType)parameter;
            }
            else if (parameter is string && !string.IsNullOrEmpty(parameter as string))
            {
                // parameter cannot be enumeration due to xaml gramma
                switch ((parameter as string).ToUpperInvariant())
                {
                    // Matching ignores case because the string is upper-cased first, e.g. "video"
                    // selects Video; any other name leaves Unknown.
                    case "CHAT": mediaType = XPCMediaType.Chat; break;
                    // "SPEECH" and "AUDIO" both select CTI.
                    case "SPEECH": mediaType = XPCMediaType.CTI; break;
                    case "DESKTOPSHARING": mediaType = XPCMediaType.DesktopSharing; break;
                    case "VIDEO": mediaType = XPCMediaType.Video; break;
                    case "CONFERENCE": mediaType = XPCMediaType.Conference; break;
                    case "AUDIO": mediaType = XPCMediaType.CTI; break;
                }
            }

            // Hidden is the fallback status and is a key in none of the four tables, so an
            // unrecognized value ends in string.Empty rather than UnsetValue.
            XPCMediaStatus mediaStatus = XPCMediaStatus.Hidden;
            if (value is XPCMediaStatus) { mediaStatus = (XPCMediaStatus)value; }
            else if (value is Tuple<XPCMediaStatus, XPCMediaState>) { mediaStatus = (value as Tuple<XPCMediaStatus, XPCMediaState>).Item1; }
            else if (value is XPCMember)
            {
                // For a member, the status is looked up for the channel chosen above; a null tuple
                // keeps Hidden.
                var mediaStatusTuple = (value as XPCMember).GetMediaStatus(mediaType);
                if (mediaStatusTuple != null) { mediaStatus = mediaStatusTuple.Item1; }
            }

            System.Collections.Generic.IReadOnlyDictionary<XPCMediaStatus, ATResourceString> resxValues = null;

            switch (mediaType)
            {
                case XPCMediaType.Chat: resxValues = m_resxChat; break;
                case XPCMediaType.CTI:
                // Conference shares the speech table with CTI.
                case XPCMediaType.Conference: resxValues = m_resxSpeech; break;
                case XPCMediaType.DesktopSharing: resxValues = m_resxDesktopSharing; break;
                case XPCMediaType.Video: resxValues = m_resxVideo; break;
                default: return DependencyProperty.UnsetValue;
            }

            ATResourceString resxString = null;
            // Example: parameter "audio" with value Muted picks CTI, then the speech table, then
            // the Muted entry's text; value Composing with "Video" finds no key and returns
            // string.Empty.
            if (resxValues.TryGetValue(mediaStatus, out resxString))
            {
                return ((ATFormatString)resxString).Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// One-way converter; nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        // cache resx strings
        private static readonly IReadOnlyDictionary<XPCMediaStatus, ATResourceString> m_resxChat = new Dictionary<XPCMediaStatus, ATResourceString>()
        {
            {XPCMediaStatus.Disabled, ResX.Ids_MediaStatus_Chat_DisabledObj}
            ,{XPCMediaStatus.Active, ResX.Ids_MediaStatus_Chat_ActiveObj}
            ,{XPCMediaStatus.Inactive, ResX.Ids_MediaStatus_Chat_InactiveObj}
            ,{XPCMediaStatus.Composing, ResX.Ids_MediaStatus_Chat_ComposingObj}
        };

        private static readonly IReadOnlyDictionary<XPCMediaStatus, ATResourceString> m_resxSpeech = new Dictionary<XPCMediaStatus, ATResourceString>()
        {
            {XPCMediaStatus.Disabled, ResX.Ids_MediaStatus_Speech_DisabledObj}
            ,{XPCMediaStatus.Active, ResX.Ids_MediaStatus_Speech_ActiveObj}
            ,{XPCMediaStatus.Inactive, ResX.Ids_MediaStatus_Speech_InactiveObj}
            ,{XPCMediaStatus.Speaking, ResX.Ids_MediaStatus_Speech_SpeakingObj}
            ,{XPCMediaStatus.Muted, ResX.Ids_MediaStatus_Speech_MutedObj}
        };

        /// <summary>
        /// Speaking maps to the InactiveCtrlLevel resource here; Muted and Composing have no entry
        /// and give string.Empty.
        /// </summary>
        private static readonly IReadOnlyDictionary<XPCMediaStatus, ATResourceString> m_resxDesktopSharing = new Dictionary<XPCMediaStatus, ATResourceString>()
        {
            {XPCMediaStatus.Disabled, ResX.Ids_MediaStatus_DesktopSharing_DisabledObj}
            ,{XPCMediaStatus.Active, ResX.Ids_MediaStatus_DesktopSharing_ActiveObj}
            ,{XPCMediaStatus.Inactive, ResX.Ids_MediaStatus_DesktopSharing_InactiveObj}
            ,{XPCMediaStatus.Speaking, ResX.Ids_MediaStatus_DesktopSharing_InactiveCtrlLevelObj}
        };

        /// <summary>
        /// Only Disabled, Active and Inactive have video texts; any other status gives
        /// string.Empty.
        /// </summary>
        private static readonly IReadOnlyDictionary<XPCMediaStatus, ATResourceString> m_resxVideo = new Dictionary<XPCMediaStatus, ATResourceString>()
        {
            {XPCMediaStatus.Disabled, ResX.Ids_MediaStatus_Video_DisabledObj}
            ,{XPCMediaStatus.Active, ResX.Ids_MediaStatus_Video_ActiveObj}
            ,{XPCMediaStatus.Inactive, ResX.Ids_MediaStatus_Video_InactiveObj}
        };
    }
}
