using System;
using System.Globalization;
using GalaSoft.MvvmLight;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert eine Instanz der Enum "AnyDeviceUnavailableTarget" in einen lesbaren String.
    /// </summary>
    public sealed class AnyDeviceNotAvailableTargetToStringConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Eine Instanz der Enum "AnyDeviceUnavailableTarget".</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Einen entsprechenden String.</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            // In the designer the resource strings are not used; a fixed placeholder text is shown
            // instead.
            if (ViewModelBase.IsInDesignModeStatic) return "Deactivated";

            // Any value that is not this enum, including null, passes through unchanged.
            if (a_value is AnyDeviceUnavailableTarget)
            {
                var value = (AnyDeviceUnavailableTarget)a_value;
                return ProcessAnyDeviceNotAvailableTarget(value);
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
        /// <returns>Eine Instanz der Enum "AnyDeviceUnavailableTarget"</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            var str = a_value as string;
            if (str != null)
            {
                // The reverse mapping compares against the same resource strings the forward
                // mapping returns, so both must stay in step when a resource text changes.
                if (str == Resource.ConfigurationDevices_ExtendedAbweisen)
                    return AnyDeviceUnavailableTarget.Abweisen;
                if (str == Resource.ConfigurationDevices_ExtendedVoicemail)
                    return AnyDeviceUnavailableTarget.Voicemail;
                if (str == Resource.ConfigurationDevices_ExtendedRufnummer)
                    return AnyDeviceUnavailableTarget.Rufnummer;
            }
            // Null, non-string or unknown text falls back to Abweisen, so ConvertBack never fails.
            return AnyDeviceUnavailableTarget.Abweisen;
        }

        /// <summary>
        /// Bestimmte Text für gegebene Enum erhalten
        /// </summary>
        /// <param name="a_value">Instanz der Enum "AnyDeviceUnavailableTarget"</param>
        /// <returns>Entsprechender String für gegebene Enum.</returns>
        private static object ProcessAnyDeviceNotAvailableTarget(AnyDeviceUnavailableTarget a_value)
        {
            switch (a_value)
            {
                case AnyDeviceUnavailableTarget.Abweisen:
                    return Resource.ConfigurationDevices_ExtendedAbweisen;
                case AnyDeviceUnavailableTarget.Voicemail:
                    return Resource.ConfigurationDevices_ExtendedVoicemail;
                case AnyDeviceUnavailableTarget.Rufnummer:
                    return Resource.ConfigurationDevices_ExtendedRufnummer;
            }
            // Enum values without a case here are shown with the Abweisen text, the same default
            // that ConvertBack uses.
            return Resource.ConfigurationDevices_ExtendedAbweisen;
        }
    }
}
