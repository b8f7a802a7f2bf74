/*
 * Maps a calling-number source enum to its localized display text and back, so a list of those
 * texts can be bound to the setting. Convert passes non-enum values through unchanged and, in the
 * designer, returns a fixed sample text instead.
 */
using System;
using System.Windows.Data;

using CALBEREL.Atlas.User;
using CALBEREL.XPhone.Properties;

using GalaSoft.MvvmLight;

// ReSharper disable once CheckNamespace
namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert die <see cref="ATUserUmsCallingNumberSource"/> zu einem korrespondierenden string
    /// </summary>
    public sealed class CallingNumberSourceToStringConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            if (ViewModelBase.IsInDesignModeStatic)
                return "Stammdaten Mobilfunknummer";

            if (a_value is ATUserUmsCallingNumberSource)
            {
                var val = (ATUserUmsCallingNumberSource)a_value;
                return ProcessCallingNumberSource(val);
            }

            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
        {
            var val = a_value as string;
            // Matching is by exact text against the resource string for Other, so the list must
            // show those same resource strings; any other text, or null, falls back to
            // UserMasterData.
            if (val != null && val == Resource.ConfigurationSms_OtherNumbersource)
                return ATUserUmsCallingNumberSource.Other;

            return ATUserUmsCallingNumberSource.UserMasterData;
        }

        private static object ProcessCallingNumberSource(ATUserUmsCallingNumberSource a_value)
        {
            switch (a_value)
            {
                case ATUserUmsCallingNumberSource.UserMasterData:
                    return Resource.ConfigurationSms_UserMasterDataNumberSource;
                case ATUserUmsCallingNumberSource.Other:
                    return Resource.ConfigurationSms_OtherNumbersource;
                default:
                    // Enum values without a text here display as an empty string.
                    return string.Empty;
            }
        }
    }
}
