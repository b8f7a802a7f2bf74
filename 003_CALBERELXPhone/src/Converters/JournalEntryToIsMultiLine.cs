namespace CALBEREL.XPhone.Converters
{
    using CALBEREL.Atlas.Journal;
    using CALBEREL.XPhone.Extensions;
    using CALBEREL.XPhone.Model;
    using CALBEREL.XPhone.Properties;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Represents JournalEntryToIsMultiLine
    /// </summary>
    public sealed class JournalEntryToIsMultiLine : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value produced by the binding source.</param>
        /// <param name="a_targetType">The type of the binding target property.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>  
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {

            // A value that is not an XPJournalEntry also yields true.
            XPJournalEntry journalEntry = a_value as XPJournalEntry;
            if (journalEntry != null)
            {
                // Every branch of this switch returns true, so the result is true for every
                // ComState.
                switch (journalEntry.BaseEntry.ComState)
                {
                    case ATComStateEnum.Incall_NoConnect:
                    case ATComStateEnum.Incall_NoConnect_RedirectTo_Missed:
                        return true;
                    default:
                        return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="a_value">The value that is produced by the binding target.</param>
        /// <param name="a_targetType">The type to convert to.</param>
        /// <param name="a_parameter">The converter parameter to use.</param>
        /// <param name="a_culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
