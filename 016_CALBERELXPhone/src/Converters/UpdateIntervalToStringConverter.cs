/*
 * Converts the address-book update interval between the enum and its localized label, in both
 * directions. Convert maps each interval to a resource string. ConvertBack compares the selected
 * string against the same resources to get the enum back. It takes the first match in the order
 * H1, H2, H4, Daily, Weekly, Manually, so the labels must be distinct for the round trip to hold.
 */
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class UpdateIntervalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The designer shows the fixed literal "Deactivated" instead of a resource lookup.
            if (ViewModelBase.IsInDesignModeStatic)
                return "Deactivated";
            if (value is VDClientUpdateInterval)
                return ProcessVDClientUpdateInterval((VDClientUpdateInterval)value);
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matching is exact and case-sensitive against the current resource strings, so a
            // label from any other text falls through to the default.
            var stringval = value as string;
            if (stringval != null)
            {
                if (stringval == Resource.ConfigurationAdressbooks_GeneralSettingsIntervallH1)
                {
                    return VDClientUpdateInterval.H1;
                }
                else if (stringval == Resource.ConfigurationAdressbooks_GeneralSettingsIntervallH2)
                {
                    return VDClientUpdateInterval.H2;
                }
                else if (stringval == Resource.ConfigurationAdressbooks_GeneralSettingsIntervallH4)
                {
                    return VDClientUpdateInterval.H4;
                }
                else if (stringval == Resource.ConfigurationAdressbooks_GeneralSettingsIntervallDaily)
                {
                    return VDClientUpdateInterval.Daily;
                }
                else if (stringval == Resource.ConfigurationAdressbooks_GeneralSettingsIntervallWeekly)
                {
                    return VDClientUpdateInterval.Weekly;
                }
                else if (stringval == Resource.ConfigurationAdressbooks_GeneralSettingsIntervallManually)
                {
                    return VDClientUpdateInterval.Manually;
                }
                
            }
            // A value that is not a string, or a label that matches nothing, falls back to Daily.
            return VDClientUpdateInterval.Daily;
        }



        private static object ProcessVDClientUpdateInterval(VDClientUpdateInterval value)
        {
            switch (value)
            {
                case VDClientUpdateInterval.H1:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsIntervallH1;
                case VDClientUpdateInterval.H2:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsIntervallH2;
                case VDClientUpdateInterval.H4:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsIntervallH4;
                case VDClientUpdateInterval.Daily:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsIntervallDaily;
                case VDClientUpdateInterval.Weekly:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsIntervallWeekly;
                case VDClientUpdateInterval.Manually:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsIntervallManually;
                default:
                    // Unlisted intervals show the one-hour label, so a round trip through
                    // ConvertBack turns them into H1.
                    return Resource.ConfigurationAdressbooks_GeneralSettingsIntervallH1;
            }
        }
    }
}
