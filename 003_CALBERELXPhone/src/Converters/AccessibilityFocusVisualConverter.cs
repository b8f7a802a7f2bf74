/*
 * Returns the first style of a Tuple<Style, Style> parameter when the bound value is true, and the
 * second for false or any non-bool value.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace CALBEREL.XPhone.Converters
{
	public class AccessibilityFocusVisualConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (parameter is Tuple<Style, Style> styles)
			{
				var accessibilityStyle = styles.Item1;
				var elsewhereStyle = styles.Item2;

				if ((value is bool isKeyboardFocused) && isKeyboardFocused)
				{
					return accessibilityStyle;
				}

				return elsewhereStyle;
			}

			// A parameter of any other shape yields null, so no style is applied.
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
