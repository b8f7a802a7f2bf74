/*
 * Reports whether the bound string array holds an element equal to the converter parameter. Null
 * elements never match, and a value that is not a string array yields null instead of a boolean.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
	public sealed class ExistInListToBooleanConverter : IValueConverter
	{
		public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
            return (a_value as string[])?.Any(x => x?.Equals(a_parameter) == true);
        }

		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
