/*
 * Turns a badge count into a flag that is true only when the value's text parses as an int above
 * zero.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
	public sealed class BadgeToBooleanConverter : IValueConverter
	{
		public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			int count;

			// Null becomes a null string, which TryParse rejects. So null, "abc", "0" and "-3" all
			// give false, and "5" gives true.
			if (int.TryParse(a_value?.ToString(), out count) && count > 0)
			{
				return true;
			}

			return false;
		}

		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
