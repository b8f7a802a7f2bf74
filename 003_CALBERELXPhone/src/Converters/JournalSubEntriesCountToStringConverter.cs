/*
 * Builds the suffix that shows how many sub-entries a journal entry groups. A count above one
 * gives a leading space and the count in parentheses, so 3 becomes " (3)". Zero, one or a non-int
 * value give an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
    public class JournalSubEntriesCountToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is int)
            {
                int subEntriesCount = (int)a_value;
                return subEntriesCount > 1? String.Format(" ({0})", subEntriesCount) : string.Empty;
            }
            return string.Empty;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
