/*
 * Maps a HorizontalAlignment to a column span: Center and Right give 100, while Left and Stretch
 * give 1. Converting back yields UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Converters
{
	public sealed class AlignmentToColSpanConverter : IValueConverter
	{
		public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			HorizontalAlignment alignment;

			if (a_value is HorizontalAlignment)
			{
				alignment = (HorizontalAlignment)a_value;
			}
			else
			{
				// Null or any non-alignment value falls back to a span of 1, the same as Left.
				return 1;
			}

			switch (alignment)
			{
				case HorizontalAlignment.Left:
					return 1;
				case HorizontalAlignment.Center:
				case HorizontalAlignment.Right:
					return 100;
				case HorizontalAlignment.Stretch:
				default:
					return 1;
			}
		}

		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
