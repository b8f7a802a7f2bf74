/*
 * Maps an address-book adapter health state to a localized error message for display. Ok, unlisted
 * states and the designer all give empty text, and values of other types are returned unchanged.
 */
using CALBEREL.Atlas.VDir;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class AdapterHealthStateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No real state is bound in the designer, so an empty string keeps the preview blank.
            if (ViewModelBase.IsInDesignModeStatic)
                return "";
            if (value is VDHealthState)
                return ProcessVDHealthState((VDHealthState)value);
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new object[] { parameter };
        }


        private static object ProcessVDHealthState(VDHealthState value)
        {
            // Only the two error states produce text, so a healthy adapter shows no message.
            switch (value)
            {
                case VDHealthState.Ok:
                    return "";
                case VDHealthState.ErrorConfig:
                    return Resource.ConfigurationAdressbooks_ErrorConfig;
                case VDHealthState.ErrorOutlookMissing:
                    return Resource.ConfigurationAdressbooks_ErrorOutlookNotInstalled;
                default:
                    return "";
            }
        }
    }
}
