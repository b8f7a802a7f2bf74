/*
 * Turns an AnyDeviceBusySoftphoneTarget into its localized Resource text for display and turns
 * that text back into the enum. Convert hands the value to ProcessAnyDeviceBusySoftphoneTarget,
 * and ConvertBack compares the incoming string with the same four Resource entries, so a round
 * trip keeps its value only while both switches list the same member and text pairs.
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
    /// Converts the <see cref="AnyDeviceBusySoftphoneTarget"/> to its string representation.
    /// </summary>
    public sealed class AnyDeviceForwardBusySoftphoneToStringConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // In a designer the fixed text "Deactivated" is shown, whatever the bound value is.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return "Deactivated";
            }

            if (a_value is AnyDeviceBusySoftphoneTarget)
            {
                var busy = ((AnyDeviceBusySoftphoneTarget)a_value);
                return ProcessAnyDeviceBusySoftphoneTarget(busy);
            }

            // Input that is not this enum, null included, is passed through unchanged.
            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // A null or non-string value matches no case, because a type pattern never matches
            // null. If two Resource entries held equal text, the case listed first would win.
            switch (a_value as string)
            {
                case string value when value == Resource.ConfigurationDevices_ExtendedAbweisen:
                    {
                        return AnyDeviceBusySoftphoneTarget.Abweisen;
                    }
                case string value when value == Resource.ConfigurationDevices_ExtendedAnklopfen:
                    {
                        return AnyDeviceBusySoftphoneTarget.Anklopfen;
                    }
                case string value when value == Resource.ConfigurationDevices_ExtendedRufnummer:
                    {
                        return AnyDeviceBusySoftphoneTarget.Rufnummer;
                    }
                case string value when value == Resource.ConfigurationDevices_ExtendedVoicemail:
                    {
                        return AnyDeviceBusySoftphoneTarget.Voicemail;
                    }

            }

            // Any text that is not one of the four entries becomes Abweisen.
            return AnyDeviceBusySoftphoneTarget.Abweisen;
        }

        private static object ProcessAnyDeviceBusySoftphoneTarget(AnyDeviceBusySoftphoneTarget a_value)
        {
            switch (a_value)
            {
                case AnyDeviceBusySoftphoneTarget.Abweisen:
                    {
                        return Resource.ConfigurationDevices_ExtendedAbweisen;
                    }
                case AnyDeviceBusySoftphoneTarget.Anklopfen:
                    {
                        return Resource.ConfigurationDevices_ExtendedAnklopfen;
                    }
                case AnyDeviceBusySoftphoneTarget.Rufnummer:
                    {
                        return Resource.ConfigurationDevices_ExtendedRufnummer;
                    }
                case AnyDeviceBusySoftphoneTarget.Voicemail:
                    {
                        return Resource.ConfigurationDevices_ExtendedVoicemail;
                    }
            }

            // Reached only for a value outside the four listed members, such as an integer cast to
            // the enum, which is then shown with the Abweisen text.
            return Resource.ConfigurationDevices_ExtendedAbweisen;
        }
    }
}
