/*
 * Decides whether parts of a contact's team info should be shown, by whether the value is non-null
 * and which part the parameter names.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Model.Converter
{
	public sealed class XPContactTeamInfoToBooleanConverter : IValueConverter
	{
		public static readonly XPContactTeamInfoToBooleanConverter Instance = new XPContactTeamInfoToBooleanConverter();

		public enum Parameter
		{
			Valid = 0,
			ShowACDInfo = 1,
			ShowForwardInfo = 2,
		}

		/// <summary>
		/// When this flag is false on both this instance and the shared Instance, forwarding in the
		/// ForwardFollowMe state is hidden.
		/// </summary>
		public bool ShowForwardInfoWithFollowMe { get; set; }

		public bool Convert(XPContactTeamInfo a_info, Parameter a_parameter = Parameter.Valid)
		{
			if (a_info == null)
				return false;
			switch (a_parameter)
			{
				case Parameter.ShowACDInfo:
					return !string.IsNullOrEmpty(a_info.ACDInfo) && a_info.ShowACDInfo;

				case Parameter.ShowForwardInfo:
					var tempShowForward = a_info.ForwardStateIcon != XPContactTeamState.None &&
						(this.ShowForwardInfoWithFollowMe || Instance.ShowForwardInfoWithFollowMe || a_info.ForwardStateIcon != XPContactTeamState.ForwardFollowMe);
					// The non-short-circuit & evaluates both sides, but the result matches &&.
					return !string.IsNullOrEmpty(a_info.ForwardInfo) & tempShowForward;
			}
			// Valid, and any undefined parameter value, is true for any non-null info.
			return true;
		}

		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Convert(value as XPContactTeamInfo, XPConverterHelpers.ConvertParameter(parameter, Parameter.Valid));
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
