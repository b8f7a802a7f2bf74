/*
 * Picks which state icon to show for a contact's team info. The short-info icon is the starting
 * point. Three static sets group the phone, ACD and forward states. Depending on the parameter,
 * the method replaces the icon with the ACD, phone or forward icon, or suppresses it. Forward
 * icons are shown only when forwarding is active and not ForwardFollowMe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Model.Converter
{
	public sealed class XPContactTeamInfoToIconConverter : IValueConverter
	{
		public static readonly XPContactTeamInfoToIconConverter Instance = new XPContactTeamInfoToIconConverter();

		private static readonly HashSet<XPContactTeamState> m_phoneIcons = new HashSet<XPContactTeamState>()
		{
			XPContactTeamState.Busy,
			XPContactTeamState.BusyExternal,
			XPContactTeamState.Ringing,
			XPContactTeamState.RingingExternal,
		};

		private static readonly HashSet<XPContactTeamState> m_acdIcons = new HashSet<XPContactTeamState>()
		{
			XPContactTeamState.ACDReady,
			XPContactTeamState.ACDBusy,
			XPContactTeamState.ACDNotReady,
			XPContactTeamState.ACDWorkingAfterCall,
		};

		private static readonly HashSet<XPContactTeamState> m_forwardIcons = new HashSet<XPContactTeamState>()
		{
			XPContactTeamState.Forward,
			XPContactTeamState.ForwardFollowMe,
		};

		[Flags]
		public enum Parameter
		{
			Default = 0,

			TeamDesk = 1 << 0,
		}

		public XPContactTeamState Convert(XPContactTeamInfo a_info, Parameter a_parameter = Parameter.Default)
		{
			if (a_info == null)
				return XPContactTeamState.None;

			var tempStateIcon = a_info.ShortInfoStateIcon;
			// ForwardFollowMe never counts as a visible forward.
			var showForward = a_info.ForwardStateIcon != XPContactTeamState.None && a_info.ForwardStateIcon != XPContactTeamState.ForwardFollowMe;

			// Although Parameter is a flags enum, the switch matches exact values. Any other
			// combination skips it and only gets the final forward check.
			switch (a_parameter)
			{
				case Parameter.Default:
					// For a phone icon, a visible ACD icon wins, then a visible forward icon. If
					// neither applies, the phone icon itself falls through.
					if (m_phoneIcons.Contains(tempStateIcon))
					{
						if (a_info.ShowACDInfo && a_info.ACDStateIcon != XPContactTeamState.None)
							return a_info.ACDStateIcon;
						else if (showForward)
							return a_info.ForwardStateIcon;
					}
					else if (m_acdIcons.Contains(tempStateIcon) && !a_info.ShowACDInfo)
					{
						if (a_info.PhoneStateIcon.Item1 != XPContactTeamState.None)
							return a_info.PhoneStateIcon.Item1;
						else if (showForward)
							return a_info.ForwardStateIcon;
						else
							return XPContactTeamState.None;
					}
					break;

				case Parameter.TeamDesk:
					// TeamDesk never shows phone or ACD icons and substitutes the forward icon or
					// None.
					if (m_phoneIcons.Contains(tempStateIcon) || m_acdIcons.Contains(tempStateIcon))
						return showForward ? a_info.ForwardStateIcon : XPContactTeamState.None;
					break;
			}

			// A forward short-info icon is dropped when forwarding is not shown, for example
			// ForwardFollowMe.
			if (m_forwardIcons.Contains(tempStateIcon) && !showForward)
				return XPContactTeamState.None;
			return tempStateIcon;
		}

		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Convert(value as XPContactTeamInfo, XPConverterHelpers.ConvertParameter(parameter, Parameter.Default));
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
