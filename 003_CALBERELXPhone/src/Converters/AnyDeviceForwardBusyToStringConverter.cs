/*
 * Turns an AnyDeviceBusyTarget into its localized Resource text and back, using the same Resource
 * entries as the softphone variant but only for Abweisen, Rufnummer and Voicemail. Convert maps
 * the value through ProcessAnyDeviceBusyTarget, and ConvertBack matches the string against those
 * three entries, falling back to Abweisen.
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
    /// Converts the <see cref="AnyDeviceBusyTarget"/> to its string representation.
    /// </summary>
    public sealed class AnyDeviceForwardBusyToStringConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // In a designer the fixed text "Deactivated" replaces the Resource lookup.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return "Deactivated";
            }

            if (a_value is AnyDeviceBusyTarget)
            {
                var busy = ((AnyDeviceBusyTarget)a_value);
                return ProcessAnyDeviceBusyTarget(busy);
            }

            // Non-enum input, null included, is returned unchanged.
            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // There is no Anklopfen case here, so that Resource text, null, or any other unknown
            // string falls through to Abweisen.
            switch (a_value as string)
            {
                case string value when value == Resource.ConfigurationDevices_ExtendedAbweisen:
                    {
                        return AnyDeviceBusyTarget.Abweisen;
                    }
                case string value when value == Resource.ConfigurationDevices_ExtendedRufnummer:
                    {
                        return AnyDeviceBusyTarget.Rufnummer;
                    }
                case string value when value == Resource.ConfigurationDevices_ExtendedVoicemail:
                    {
                        return AnyDeviceBusyTarget.Voicemail;
                    }

            }

            return AnyDeviceBusyTarget.Abweisen;
        }

        private static object ProcessAnyDeviceBusyTarget(AnyDeviceBusyTarget a_value)
        {
            switch (a_value)
            {
                case AnyDeviceBusyTarget.Abweisen:
                    {
                        return Resource.ConfigurationDevices_ExtendedAbweisen;
                    }
                case AnyDeviceBusyTarget.Rufnummer:
                    {
                        return Resource.ConfigurationDevices_ExtendedRufnummer;
                    }
                case AnyDeviceBusyTarget.Voicemail:
                    {
                        return Resource.ConfigurationDevices_ExtendedVoicemail;
                    }
            }

            // An undefined enum value, for example a cast integer, is displayed as Abweisen.
            return Resource.ConfigurationDevices_ExtendedAbweisen;
        }
    }
}
