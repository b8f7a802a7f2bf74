using System;
using System.Globalization;
using GalaSoft.MvvmLight;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert eine Instanz der Enum "BusylightUsage" in einen lesbaren String.
    /// </summary>
    public sealed class BusylightUsageToStringConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Eine Instanz der Enum "BusylightUsage".</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Einen entsprechenden String.</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // In the designer a fixed placeholder text is shown instead of the resource strings.
            if (ViewModelBase.IsInDesignModeStatic) return "Deactivated";

            // Any value that is not this enum, including null, passes through unchanged.
            if (a_value is BusylightUsage)
            {
                var value = (BusylightUsage)a_value;
                return ProcessBusylightUsage(value);
            }
           
            return a_value;
        }

        /// <summary>
        /// Konvertiert Wert von WPF-Target bis Source zurück
        /// </summary>
        /// <param name="a_value">Ein String welcher konvertiert werden soll, von Eigenschaft an WPF-Target</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Eine Instanz der Enum "BusylightUsage"</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var str = a_value as string;

            if (str != null)
            {
                // These comparisons must use the same resource strings as ProcessBusylightUsage,
                // or a selected text cannot be mapped back to its enum value.
                if (str == Resource.ConfigurationGeneral_ExtendedBusylightDeactivated)
                    return BusylightUsage.Deactivated;
                if (str == Resource.ConfigurationGeneral_ExtendedBusylightPhoneAndPresence)
                    return BusylightUsage.PhoneAndPresence;
                if (str == Resource.ConfigurationGeneral_ExtendedBusylightPhone)
                    return BusylightUsage.Phone;
            }
            // Null, non-string or unknown text falls back to Deactivated.
            return BusylightUsage.Deactivated;
        }

        /// <summary>
        /// Bestimmte Text für gegebene Enum erhalten
        /// </summary>
        /// <param name="a_value">Instanz der Enum "BusylightUsage"</param>
        /// <returns>Entsprechender String für gegebene Enum.</returns>
        private static object ProcessBusylightUsage(BusylightUsage a_value)
        {
            switch (a_value)
            {
                case BusylightUsage.Deactivated:
                    return Resource.ConfigurationGeneral_ExtendedBusylightDeactivated;
                case BusylightUsage.PhoneAndPresence:
                    return Resource.ConfigurationGeneral_ExtendedBusylightPhoneAndPresence;
                case BusylightUsage.Phone:
                    return Resource.ConfigurationGeneral_ExtendedBusylightPhone;
            }
            // Enum values without a case here are shown as Deactivated.
            return Resource.ConfigurationGeneral_ExtendedBusylightDeactivated;
        }
    }
}
