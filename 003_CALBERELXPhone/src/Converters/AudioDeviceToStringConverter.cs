using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Properties;

using System;
using System.Globalization;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public class AudioDeviceToStringConverter : IValueConverter, IMultiValueConverter 
    {
        #region Implementation of IValueConverter
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is ATTAudioDeviceConfig adc)
            {
                return ExtractDisplayNameForCtrlAudioDialog(adc, a_parameter);
            }

            if (!(a_value is ConsolidatedDevice consolidatedDevice))
                return string.Empty;

            // A null parameter becomes an empty string here, so no null check is needed before
            // Equals.
            if (System.Convert.ToString(a_parameter).Equals("ToolTip", StringComparison.OrdinalIgnoreCase))
            {
                // Means its to:show in ctrlDeviceSelector miniaturized phone to cbb possible contact call device options. 
                // Character max making user custom device names whole or in part inaccessible through the shortened text.
                return ExtractDisplayNameForCtrlDeviceSelector(consolidatedDevice, 10000);
            }

            return ExtractDisplayNameForCtrlDeviceSelector(consolidatedDevice);
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return null;
        }
        #endregion

        #region Implementation of IMultiValueConverter
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_values == null || a_values.Length == 0)
            {
                return string.Empty;
            }

            return Convert(a_values[0], a_targetType, a_parameter, a_culture);
        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Only for D&Device dialog
        /// Extracts display name for consolidated device.
        /// </summary>
        /// <param name="a_adc">Represents the compare object which one is show in display</param>
        /// <param name="a_parameter">it uses for select user designated source from adc</param>
        /// <returns>A display name string for this device that is suitable for presenting to the user.</returns>
        private string ExtractDisplayNameForCtrlAudioDialog(ATTAudioDeviceConfig a_adc, object a_parameter)
        {
            // Unknown parameters are returned as the text itself.
            var localParameter = System.Convert.ToString(a_parameter);
            switch (localParameter)
            {
                case "Title":
                    {
                        // Devices that are neither custom nor default templates are labelled
                        // generically by form factor, and their own name goes into the subtitle.
                        if (!(a_adc.IsCustom || a_adc.IsDefaultTemplate))
                            return a_adc.FormFactor == ATTAudioDeviceInfo.DeviceFormFactor.Headset ? Resource.ConfigurationAudio_Headset : Resource.ConfigurationAudio_OtherDevice;
                        return a_adc.DisplayName;
                    }
                case "Subtitle":
                    {
                        return a_adc.IsCustom ? Resource.ConfigurationAudio_ManualConfig :
                             a_adc.IsDefaultTemplate ? string.Empty : a_adc.DisplayName;
                    }
                case "SubtitleDeviceSelection":
                    {
                        return a_adc.IsCustom ? Resource.ConfigurationAudio_ManualConfigDeviceSelection :
                            a_adc.IsDefaultTemplate ? string.Empty : a_adc.DisplayName;
                    }

                case "ScreenReader":
                    return GetScreenReaderText(a_adc);

                default:
                    return localParameter;
            }
        }

        /// <summary>
        /// Only for D&Device dialog
        /// Method for getting text for screenreader
        /// </summary>
        /// <param name="a_adc">Input for screenreader text</param>
        /// <returns>The String which has the text for screenreader</returns>
        private string GetScreenReaderText(ATTAudioDeviceConfig a_adc)
        {
            // Joins the title and subtitle texts, for example "Headset, <device name>"; an empty
            // subtitle leaves only the title.
            string itemText = a_adc.IsCustom || a_adc.IsDefaultTemplate ? a_adc.DisplayName : a_adc.FormFactor == ATTAudioDeviceInfo.DeviceFormFactor.Headset ? Resource.ConfigurationAudio_Headset : Resource.ConfigurationAudio_OtherDevice;
            string itemValue = a_adc.IsCustom ? Resource.ConfigurationAudio_ManualConfig : a_adc.IsDefaultTemplate ? string.Empty : a_adc.DisplayName;

            return string.IsNullOrEmpty(itemValue) ? itemText : itemText + ", " + itemValue;
        }

        /// <summary>
        /// Only for ctrlDeviceSelector
        /// Extracts display name for consolidated device with an customizable length.
        /// </summary>
        /// <param name="a_consolidatedDevice">The device whose display name should be fetched.</param>
        /// <param name="a_stringMaxLength">The display name, which says that how many character of the extracted display name is allowed.</param>
        /// <returns>A display name string for this device that is suitable for presenting to the user.</returns>
        private string ExtractDisplayNameForCtrlDeviceSelector(ConsolidatedDevice a_consolidatedDevice, int a_stringMaxLength = 12)
        {
            if (a_consolidatedDevice.AudioDevice == null)
            {
                return string.Empty;
            }

            // Custom devices show speaker and mic names; a missing one is replaced by a "no
            // speaker" or "no mic" text.
            if (a_consolidatedDevice.AudioDevice.IsCustom)
            {
                // Manually configured value displaying names
                var micDevice = a_consolidatedDevice.CustomMicDevice;
                var speakerDevice = a_consolidatedDevice.CustomSpeakerDevice;

                var speakerValue = (speakerDevice != null) ? speakerDevice.DisplayName : Resource.DeviceSelector_NoSpeaker;
                var micValue = (micDevice != null) ? micDevice.DisplayName : Resource.DeviceSelector_NoMic;

                return GetDisplayname(speakerValue, micValue, a_stringMaxLength);
            }

            return a_consolidatedDevice.AudioDevice.DisplayName;
        }

        /// <summary>
        /// Returns the final display name that will be displayed in ctrlDeviceSelector
        /// </summary>
        /// <param name="a_speakerDeivceName">Name of the audio device</param>
        /// <param name="a_micDeviceName">Name of the mic device</param>
        /// <param name="a_stringMaxLength">Length of the output</param>
        private string GetDisplayname(string a_speakerDeivceName, string a_micDeviceName, int a_stringMaxLength)
        {
            string displayNameValue;

            // Equal names (ignoring case) are shown once with double the limit, for example 24
            // characters instead of 12; different names are each cut to the limit and joined with
            // "/".
            if (string.Compare(a_speakerDeivceName, a_micDeviceName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                displayNameValue = TrimDisplayname(a_speakerDeivceName, a_stringMaxLength * 2);
            }
            else
            {
                displayNameValue = string.Format("{0}/{1}", TrimDisplayname(a_speakerDeivceName, a_stringMaxLength), TrimDisplayname(a_micDeviceName, a_stringMaxLength));
            }

            return displayNameValue;
        }

        /// <summary>
        /// Method to trim actual display name with ellipses to adjust max length.
        /// </summary>
        /// <param name="a_value">Actual displayname string</param>
        /// <param name="a_maxlength">allowed maximum length of string</param>
        private string TrimDisplayname(string a_value, int a_maxlength)
        {
            if (string.IsNullOrEmpty(a_value))
            {
                return string.Empty;
            }

            // A name longer than the limit is cut and two dots appended, so the result can be up
            // to two characters over, for example 12 characters become 14.
            if (a_value.Length > a_maxlength)
            {
                a_value = a_value.Substring(0, a_maxlength) + "..";
            }

            return a_value;
        }
    }
}
