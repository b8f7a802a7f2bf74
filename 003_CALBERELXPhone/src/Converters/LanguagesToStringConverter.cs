/*
 * Converts between the Languages enum and its localized display name from the resources. In the
 * forward direction, the designer always sees "German", values that are not Languages pass through
 * unchanged, and unlisted enum members show the English name. In the backward direction, the
 * string is compared exactly with each localized name, and anything unmatched becomes English.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
    public sealed class LanguagesToStringConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (ViewModelBase.IsInDesignModeStatic)
                return "German";

            if (a_value is Languages)
            {
                var value = (Languages) a_value;
                return ProcessLanguage(value);
            }
            return a_value;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is string)
            {
                var value = (string) a_value;
                // The comparison is exact and uses the names from the current resource culture, so
                // a name in another UI language falls back to English.
                if (value == Resource.ConfigurationGeneral_LanguageEnglish)
                    return Languages.English;
                if (value == Resource.ConfigurationGeneral_LanguageGerman)
                    return Languages.German;
                if (value == Resource.ConfigurationGeneral_LanguageFrench)
                    return Languages.French;
                if (value == Resource.ConfigurationGeneral_LanguageItalian)
                    return Languages.Italian;
            }
            return Languages.English;
        }

        /// <summary>
        /// Used by Convert. Its default branch keeps English as the fallback, which matches
        /// ConvertBack.
        /// </summary>
        private static object ProcessLanguage(Languages a_value)
        {
            switch (a_value)
            {
                case Languages.German: return Resource.ConfigurationGeneral_LanguageGerman;
                case Languages.French: return Resource.ConfigurationGeneral_LanguageFrench;
                case Languages.Italian: return Resource.ConfigurationGeneral_LanguageItalian;
                default: return Resource.ConfigurationGeneral_LanguageEnglish;
            }
        }
    }
}
