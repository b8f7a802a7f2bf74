using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Journal;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Converters
{
    /// <summary>
    /// Konvertiert eine Instanz der Enum "ATComType" in einen lesbaren String.
    /// </summary>
    public sealed class JournalComStateToToastMessageConverter : IValueConverter
    {
        /// <summary>
        /// Konvertiert Werte
        /// </summary>
        /// <param name="a_value">Eine Instanz der Enum "ATComType".</param>
        /// <param name="a_targetType"></param>
        /// <param name="a_parameter">Benutzerdefinierter Parameter.</param>
        /// <param name="a_culture"></param>
        /// <returns>Einen entsprechenden String.</returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is ATComType)
            {
                var value = (ATComType)a_value;
                switch (value)
                {
                    // Only voicemail and fax produce a toast text; every other type gives an empty
                    // string.
                    case ATComType.VoiceMail: return Resource.JournalToast_NewVoicemail;
                    case ATComType.Fax: return Resource.JournalToast_NewFax;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Nicht unterstützt
        /// </summary>
        /// <returns>UnsetValue</returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
