/*
 * Two XAML markup extensions that adapt layout to the session type. In any of the three remote
 * desktop session types the grid length shrinks to 0.1 and controls become Hidden; otherwise Value
 * (or 6 if unset) is used and controls stay Visible.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Classes
{
	[MarkupExtensionReturnType(typeof(GridLength))]
	public class GridLengthExtension : MarkupExtension
	{
		public GridLength? Value { get; set; }

		public override object ProvideValue(IServiceProvider a_serviceProvider)
		{
			var session = ApplicationSessionInfo.SessionType;
			if (session == AppSession.RemoteDesktop0 || session == AppSession.RemoteDesktop1 || session == AppSession.RemoteDesktopSpecial)
			{
				return new GridLength(0.1);
			}
			return Value ?? new GridLength(6);
		}
	}

	[MarkupExtensionReturnType(typeof(Visibility))]
	public class ControlVisibilityExtension : MarkupExtension
	{
		public override object ProvideValue(IServiceProvider a_serviceProvider)
		{
			var session = ApplicationSessionInfo.SessionType;
			// Hidden still keeps the control's layout space.
			return session == AppSession.RemoteDesktop0 || session == AppSession.RemoteDesktop1 || session == AppSession.RemoteDesktopSpecial ? Visibility.Hidden : Visibility.Visible;
		}
	}
}
