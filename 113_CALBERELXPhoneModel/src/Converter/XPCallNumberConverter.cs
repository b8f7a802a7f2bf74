/*
 * Converts between a call number object and its text both ways: forward yields DisplayNumber, and
 * back wraps a string in a new number of type Any with the default display format. Values of other
 * types pass through unchanged either way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.XPhone.Model.Converter
{
    public sealed class XPCallNumberConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance for use from code without creating a new converter.
        /// </summary>
        public static readonly XPCallNumberConverter Instance = new XPCallNumberConverter();

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var callNumber = value as XPCallNumber;

            return callNumber == null ? value : callNumber.DisplayNumber;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var displayNumber = value as string;

            return displayNumber == null ? value : new XPCallNumber(displayNumber, XPCallNumberType.Any, XPCallNumberDisplayFormat.Default, null, (ATTCallNumber) null);
        }

        #endregion
    }
}
