/*
 * Shows a fax cover page by its Name. Any other value, including null, passes through unchanged,
 * and converting back yields UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.UMS;

namespace CALBEREL.XPhone.Converters
{
	public sealed class UMSFaxCoverPageConverter : IValueConverter
	{
		public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			UMSFaxCoverPage value = a_value as UMSFaxCoverPage;
			if (value != null)
			{
				return value.Name;
			}

			return a_value;
		}

		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
