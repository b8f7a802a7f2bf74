/*
 * Chains the listed converters in list order, feeding each one's output to the next. A
 * pipe-delimited string parameter is split so each converter gets its own part. The multi-value
 * form passes the whole values array in as the first input. Both back conversions return
 * UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
	public sealed class ConverterGroupConverter : List<IValueConverter>, IValueConverter, IMultiValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string[] parameters = null;
			string parameterAsString = parameter as string;
			// Without a '|', every converter receives the original parameter unchanged.
			if (parameterAsString != null && parameterAsString.IndexOf('|') >= 0)
			{
				parameters = parameterAsString.Split('|');
			}

			for (int i = 0; i < Count; i++)
			{
				object converterParameter = parameter;
				if (parameters != null)
				{
					// With "a|b" and three converters, the third one gets null because the split
					// has only two parts.
					converterParameter = null;
					if (parameters.Length > i)
					{
						converterParameter = parameters[i];
					}
				}
				value = this[i].Convert(value, targetType, converterParameter, culture);
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			return Convert((object)values, targetType, parameter, culture);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return new object[] { DependencyProperty.UnsetValue };
		}
	}
}
