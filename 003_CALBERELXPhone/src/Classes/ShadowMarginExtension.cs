/*
 * Two XAML markup extensions supplying shadow margins. In any of the three remote desktop session
 * types they return a zero margin and set their static TopBottomMargin to 16; otherwise they
 * return Value or a default of 8 and set it to 0. Each class has its own TopBottomMargin, holding
 * the result of that class's most recent ProvideValue call.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Classes
{
	[MarkupExtensionReturnType(typeof(Thickness))]
	public class ShadowMarginExtension : MarkupExtension
	{
		private const double Top = 8;

		private const double Bottom = 8;

		public Thickness? Value { get; set; }

		public static double TopBottomMargin { get; private set; }

		public override object ProvideValue(IServiceProvider a_serviceProvider)
		{
			var session = ApplicationSessionInfo.SessionType;
			if (session == AppSession.RemoteDesktop0 || session == AppSession.RemoteDesktop1 || session == AppSession.RemoteDesktopSpecial)
			{
				TopBottomMargin = 16;
				return new Thickness { Left = 0, Top = 0, Right = 0, Bottom = 0 };
			}
			TopBottomMargin = 0;
			// Thickness takes left, top, right and bottom, so the default is 8 on all four sides.
			return Value ?? new Thickness(Top, Top, Bottom, Bottom);
		}
	}

	[MarkupExtensionReturnType(typeof(Thickness))]
	public class ShadowMarginWithoutLeftShadowExtension : MarkupExtension
	{
		private const double Top = 8;

		private const double Bottom = 8;

		public Thickness? Value { get; set; }

		public static double TopBottomMargin { get; private set; }

		public override object ProvideValue(IServiceProvider a_serviceProvider)
		{
			var session = ApplicationSessionInfo.SessionType;
			if (session == AppSession.RemoteDesktop0 || session == AppSession.RemoteDesktop1 || session == AppSession.RemoteDesktopSpecial)
			{
				TopBottomMargin = 16;
				return new Thickness { Left = 0, Top = 0, Right = 0, Bottom = 0 };
			}
			TopBottomMargin = 0;
			// Same as above but with a left margin of 0.
			return Value ?? new Thickness(0, Top, Bottom, Bottom);
		}
	}
}
