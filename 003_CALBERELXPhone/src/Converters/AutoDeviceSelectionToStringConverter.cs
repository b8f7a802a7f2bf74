using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Converters
{
	/// <summary>
	/// Automatische Geräteauswahl.
	/// </summary>
	public sealed class AutoDeviceSelectionToStringConverter : IValueConverter
	{
		/// <summary>
		/// Converts the automatic device selection to the corresponding string for the individual local user language.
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
		/// A Convert, im einem individuellen lokal Benutzer Sprache.
		/// </returns>
		public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			// Only the four known selections are translated. Any other value, including an
			// undefined enum number, is passed through unchanged.
			if (a_value is ATTFmcAutoDeviceSelection)
			{
				switch ((ATTFmcAutoDeviceSelection)a_value)
				{
					case ATTFmcAutoDeviceSelection.SoftphoneDesktopToMobile:
						return Resource.ConfigurationDevices_SoftphoneDesktopToMobileText;
					case ATTFmcAutoDeviceSelection.SoftphoneMobileToDesktop:
						return Resource.ConfigurationDevices_SoftphoneMobileToDesktopText;
					case ATTFmcAutoDeviceSelection.Off:
						return Resource.ConfigurationDevices_AutoDeviceSelectionOffText;
					case ATTFmcAutoDeviceSelection.SoftphoneDialed:
						return Resource.ConfigurationDevices_SoftphoneDialedText;
					default:
						break;
				}
			}

			return a_value;
		}

		/// <summary>
		/// Converts the local formatted string back to the automatic device selection.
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
		/// A AutoDeviceSelection.
		/// </returns>
		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			// Unlike the other ConvertBack methods here, this comparison ignores case. It is still
			// bound to the current UI language's resource texts.
			var formatedValue = a_value as String;
			if (formatedValue != null)
			{
				if (formatedValue.Equals(Resource.ConfigurationDevices_SoftphoneDesktopToMobileText, StringComparison.OrdinalIgnoreCase))
				{
					return ATTFmcAutoDeviceSelection.SoftphoneDesktopToMobile;
				}

				if (formatedValue.Equals(Resource.ConfigurationDevices_SoftphoneMobileToDesktopText, StringComparison.OrdinalIgnoreCase))
				{
					return ATTFmcAutoDeviceSelection.SoftphoneMobileToDesktop;
				}

				if (formatedValue.Equals(Resource.ConfigurationDevices_AutoDeviceSelectionOffText, StringComparison.OrdinalIgnoreCase))
				{
					return ATTFmcAutoDeviceSelection.Off;
				}

				if (formatedValue.Equals(Resource.ConfigurationDevices_SoftphoneDialedText, StringComparison.OrdinalIgnoreCase))
				{
					return ATTFmcAutoDeviceSelection.SoftphoneDialed;
				}
			}

			// Null, non-string or unrecognised text falls back to Off, so the setting never
			// receives an invalid value.
			return ATTFmcAutoDeviceSelection.Off;
		}
	}
}
