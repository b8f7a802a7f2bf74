/*
 * Chooses the resource key of a navigation drawing brush from an icon type, a selected flag and
 * media flags. Only the Call icon gets a key, picked by selection and by whether the internet
 * phone flag is set. Any other icon or a mismatched type gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
	public sealed class NavigationItemStateToIconConverter : IMultiValueConverter
	{
		public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			// Only the length of the first element is checked. Once it is an XPCIcon, elements 1
			// and 2 are indexed directly, so three values are required.
			if (a_values == null || a_values.Length < 1)
			{
				return DependencyProperty.UnsetValue;
			}

			var type = a_values[0];
			bool isSelected;
			XPCMediaFlags flags;

			if (type is XPCIcon)
			{
				XPCIcon icon = (XPCIcon)type;

				var selected = a_values[1];
				if (selected is bool)
				{
					isSelected = (bool)selected;

					var mediaFlags = a_values[2];
					if (mediaFlags is XPCMediaFlags)
					{
						flags = (XPCMediaFlags)mediaFlags;

						if (icon == XPCIcon.Call)
						{
							if (isSelected) return GetSpeechIconsSelected(flags);
							else return GetSpeechIconsUnselected(flags);
						}
					}
				}
			}

			return "";
		}

		private string GetSpeechIconsSelected(XPCMediaFlags a_mediaFlags)
		{
			// HasFlag is true whenever the internet phone bit is set, even alongside other flags.
			if (a_mediaFlags.HasFlag(XPCMediaFlags.core_Phone_Internet)) //Internet Telefon
			{
				return "NavPhoneGreySelectedDrawingBrush";
			}
			
			return "NavCallActiveSelectedDrawingBrush";
		}

		private string GetSpeechIconsUnselected(XPCMediaFlags a_mediaFlags)
		{
			if (a_mediaFlags.HasFlag(XPCMediaFlags.core_Phone_Internet))
			{
				return "NavPhoneDrawingBrush";
			}
			return "NavCallActiveDrawingBrush";
		}

		public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
		{
			return new object[] { DependencyProperty.UnsetValue };
		}
	}
}
