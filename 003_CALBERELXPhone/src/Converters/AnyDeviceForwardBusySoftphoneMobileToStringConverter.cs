using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
	/// <summary>
	/// Behaviour during remote destination (softphone or mobile device) busy -> anydevice action after remote destination busy timeout
	/// </summary>
	public sealed class AnyDeviceForwardBusySoftphoneMobileToStringConverter : IValueConverter
	{
		/// <summary>
		/// Converts the behaviour during remote destination (softphone or mobile device) busy -> anydevice action after remote destination busy timeout to the corresponding string for the individual local user language.
		/// </summary>
		/// <param name="a_value">
		/// The value produced by the binding source.
		/// </param>
		/// <param name="a_targetType">
		/// The type of the binding target property.
		/// </param>
		/// <param name="a_parameter">
		/// The converter parameter to use.
		/// </param>
		/// <param name="a_culture">
		/// The culture to use in the converter.
		/// </param>
		/// <returns>
		/// AHerechent To String, im einem individuellen lokal Benutzer Sprache.
		/// </returns>
		public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			// In the designer the converter returns a fixed placeholder text, so no resource
			// lookup or enum value is needed to render the preview.
			if (ViewModelBase.IsInDesignModeStatic) return "Deactivated";

			// Only the enum is translated; any other value, including null, is passed through
			// unchanged to the binding target.
			if (a_value is AnyDeviceBusySoftphoneMobileTarget)
			{
				AnyDeviceBusySoftphoneMobileTarget target = (AnyDeviceBusySoftphoneMobileTarget) a_value;
				return ProcessAnyDeviceBusySoftphoneTarget(target);
			}

			return a_value;
		}

		/// <summary>
		/// Converts the local formatted string back to behaviour during remote destination (softphone or mobile device) busy -> anydevice action after remote destination busy timeout.
		/// </summary>
		/// <param name="a_value">
		/// The value that is produced by the binding target.
		/// </param>
		/// <param name="a_targetType">
		/// The type to convert to.
		/// </param>
		/// <param name="a_parameter">
		/// The converter parameter to use.
		/// </param>
		/// <param name="a_culture">
		/// The culture to use in the converter.
		/// </param>
		/// <returns>
		/// A AnyDeviceBusySoftphoneMobileTarget.
		/// </returns>
		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			// Matching is by exact, case-sensitive comparison with the localized resource texts,
			// so it depends on the current UI language being the one used by Convert.
			string formatedTarget = a_value as string;
			if (formatedTarget != null)
			{
				if (formatedTarget == Resource.ConfigurationDevices_ExtendedAbweisen)
				{
					return AnyDeviceBusySoftphoneMobileTarget.Abweisen;
				}
					if (formatedTarget == Resource.ConfigurationDevices_ExtendedRufnummer)
					{
						return AnyDeviceBusySoftphoneMobileTarget.Rufnummer;
					}
						if (formatedTarget == Resource.ConfigurationDevices_ExtendedVoicemail)
						{
							return AnyDeviceBusySoftphoneMobileTarget.Voicemail;
						}
			}

			// Null, non-string or unmatched text falls back to Abweisen, the same value Convert
			// uses as its default.
			return AnyDeviceBusySoftphoneMobileTarget.Abweisen;
		}

		/// <summary>
		/// Processes the anydevice busy target.
		/// </summary>
		/// <param name="a_value">
		/// The value.
		/// </param>
		/// <returns>
		/// A object.
		/// </returns>
		private static object ProcessAnyDeviceBusySoftphoneTarget(AnyDeviceBusySoftphoneMobileTarget a_value)
		{
			// Each enum member maps to its own resource text; unknown numeric values display as
			// Abweisen, so the round trip always yields a valid member.
			switch (a_value)
			{
				case AnyDeviceBusySoftphoneMobileTarget.Abweisen:
					return Resource.ConfigurationDevices_ExtendedAbweisen;
				case AnyDeviceBusySoftphoneMobileTarget.Rufnummer:
					return Resource.ConfigurationDevices_ExtendedRufnummer;
				case AnyDeviceBusySoftphoneMobileTarget.Voicemail:
					return Resource.ConfigurationDevices_ExtendedVoicemail;
				default:
					return Resource.ConfigurationDevices_ExtendedAbweisen;
			}
		}
	}
}
