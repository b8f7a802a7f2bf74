/*
 * Turns a focus indicator color setting into a pair of a localized name and a brush. Each of the
 * four named colors looks up its own application resource key, and unknown enum values fall back
 * to blue. Non-enum input is returned unchanged, and converting back returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
	public sealed class FocusIndicatorColorToStringAndColorConverter : IValueConverter
	{
		public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			if (ViewModelBase.IsInDesignModeStatic)
			{
				// In design mode the brush is built from a literal hex color instead of a resource
				// lookup.
				return Tuple.Create(Resource.ConfigurationAccessibility_FocusIndicatorColorBlue, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#79D3FE")));
			}

			if (a_value is FocusIndicatorColor)
			{
				FocusIndicatorColor value = (FocusIndicatorColor)a_value;
				return ProcessFocusIndicatorColor(value);
			}
			else
			{
				return a_value;
			}
		}

		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			return null;
		}

		private static object ProcessFocusIndicatorColor(FocusIndicatorColor a_value)
		{
			switch (a_value)
			{
				case FocusIndicatorColor.Blue:
					return Tuple.Create(
						Resource.ConfigurationAccessibility_FocusIndicatorColorBlue,
						GetBrush("AccBlueColor"));
				case FocusIndicatorColor.Darkblue:
					return Tuple.Create(
						Resource.ConfigurationAccessibility_FocusIndicatorColorDarkBlue,
						GetBrush("AccDarkBlueColor"));
				case FocusIndicatorColor.Orange:
					return Tuple.Create(
						Resource.ConfigurationAccessibility_FocusIndicatorColorOrange,
						GetBrush("AccOrangeColor"));
				case FocusIndicatorColor.Pink:
					return Tuple.Create(
						Resource.ConfigurationAccessibility_FocusIndicatorColorPink,
						GetBrush("AccPinkColor"));
				// Values outside the four named colors reuse the blue text and the blue brush.
				default:
					return Tuple.Create(
						Resource.ConfigurationAccessibility_FocusIndicatorColorBlue,
						GetBrush("AccBlueColor"));
			}
		}

		private static SolidColorBrush GetBrush(string resourceKey)
		{
			// TryFindResource returns null for a missing key instead of throwing, so the fallbacks
			// below apply.
			object value = Application.Current.TryFindResource(resourceKey);

			// The resource may hold a brush or a bare Color. A Color is wrapped in a new brush,
			// and anything else, including a missing key, becomes transparent.
			if (value is SolidColorBrush solid)
			{
				return solid;
			}

			if (value is Color color)
			{
				return new SolidColorBrush(color);
			}

			return new SolidColorBrush(Colors.Transparent);
		}
	}
}
