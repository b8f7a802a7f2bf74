/*
 * Turns an AnyDeviceForwardTarget into localized Resource text and back. Rufnummer, Voicemail and
 * Aus are mapped, with Aus shown as the FeatureOff entry. Convert goes through
 * ProcessAnyDeviceForwardTarget. ConvertBack matches the string against the same three entries.
 * Both directions fall back to Rufnummer, not to a switched-off state, when nothing matches.
 */
using CALBEREL.XPhone.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

using GalaSoft.MvvmLight;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Converts the <see cref="AnyDeviceForwardTarget"/> to its string representation.
    /// </summary>
    public sealed class AnyDeviceForwardTargetToStringConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // In a designer the fixed text "Deactivated" is shown instead.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return "Deactivated";
            }

            if (a_value is AnyDeviceForwardTarget)
            {
                var busy = ((AnyDeviceForwardTarget)a_value);
                return ProcessAnyDeviceForwardTarget(busy);
            }

            // Input that is not this enum, null included, is returned as it came.
            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // Null or non-string input matches no case, since a type pattern never matches null,
            // and ends at the Rufnummer fallback below.
            switch (a_value as string)
            {
                case string value when value == Resource.ConfigurationDevices_ExtendedRufnummer:
                    {
                        return AnyDeviceForwardTarget.Rufnummer;
                    }
                case string value when value == Resource.ConfigurationDevices_ExtendedVoicemail:
                    {
                        return AnyDeviceForwardTarget.Voicemail;
                    }
                case string value when value == Resource.ConfigurationDevices_ExtendedFeatureOff:
                    {
                        return AnyDeviceForwardTarget.Aus;
                    }
            }

            // Unknown text becomes Rufnummer.
            return AnyDeviceForwardTarget.Rufnummer;
        }

        private static object ProcessAnyDeviceForwardTarget(AnyDeviceForwardTarget a_value)
        {
            switch (a_value)
            {
                case AnyDeviceForwardTarget.Rufnummer:
                    {
                        return Resource.ConfigurationDevices_ExtendedRufnummer;
                    }
                case AnyDeviceForwardTarget.Voicemail:
                    {
                        return Resource.ConfigurationDevices_ExtendedVoicemail;
                    }
                case AnyDeviceForwardTarget.Aus:
                    {
                        return Resource.ConfigurationDevices_ExtendedFeatureOff;
                    }
                // An undefined enum value, such as a cast integer, is displayed as the Rufnummer
                // text.
                default:
                    {
                        return Resource.ConfigurationDevices_ExtendedRufnummer;
                    }
            }
        }
    }
}
