/*
 * Maps an address-book adapter state to one of four localized status labels: active, error,
 * deactivated or initializing. Several states share a label, and unlisted states fall back to
 * deactivated. Values that are not states pass through unchanged.
 */
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public sealed class AdapterStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The designer shows the fixed literal "Deactivated" instead of a resource lookup.
            if (ViewModelBase.IsInDesignModeStatic)
                return "Deactivated";
            if (value is VDAdapterState)
                return ProcessVDAdapterState((VDAdapterState)value);
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new object[] { parameter };
        }


        private static object ProcessVDAdapterState(VDAdapterState value)
        {
            // Error, no-internet and suspended all show the error label, and a running net check
            // shows the deactivated label. The user therefore sees only four labels, whatever the
            // finer state is.
            switch (value)
            {
                case VDAdapterState.Active:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsStatusActive;
                case VDAdapterState.Error:
                case VDAdapterState.TempDeactivatedNoInternet:
                case VDAdapterState.Suspended:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsStatusError;
                case VDAdapterState.Deactivated:
                case VDAdapterState.NetCheck:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsStatusDeactivated;
                case VDAdapterState.Initializing:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsStatusInitializing;
                default:
                    return Resource.ConfigurationAdressbooks_GeneralSettingsStatusDeactivated;
            }
        }
    }
}
