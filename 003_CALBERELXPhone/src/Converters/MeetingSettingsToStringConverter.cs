using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
	/// <summary>
	/// Sprach-Enumeration (DE/FR/IT).
	/// </summary>
	public sealed class MeetingSettingsToStringConverter : IValueConverter
	{
		/// <summary>
		/// Converts the Sprach-Enumeration (DE/FR/IT) to the corresponding string for the individual local user language.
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
		/// A It, im einem individuellen lokal Benutzer Sprache.
		/// </returns>
		public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			// In the designer a fixed placeholder text is shown instead of real settings.
			if (ViewModelBase.IsInDesignModeStatic) return "German";

			// Only ATCMeetingSettings goes through ProcessSettings; any other value, including
			// null, passes through unchanged.
			ATCMeetingSettings settingsValue = a_value as ATCMeetingSettings;
			if (settingsValue != null)
			{
				return ProcessSettings(settingsValue);
			}

			return a_value;
		}

		/// <summary>
		/// Converts the local formatted string back to Sprach-Enumeration (DE/FR/IT).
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
		/// A Language.
		/// </returns>
		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			// Each meeting option text is compared case-sensitively with the current UI language's
			// resource and mapped to a Languages member.
			string formatedValue = a_value as string;
			if (formatedValue != null)
			{
				if (formatedValue == Resource.MeetingOptionsAllMembers)
				{
					return Languages.English;
				}
				if (formatedValue == Resource.MeetingOptionsModeratorsOnly)
				{
					return Languages.German;
				}
				if (formatedValue == Resource.MeetingOptionsInternalMembersOnly)
				{
					return Languages.French;
				}
				if (formatedValue == Resource.MeetingOptionsInternalMembers)
				{
					return Languages.Italian;
				}
			}

			// Null, non-string or unmatched text yields English.
			return Languages.English;
		}

		/// <summary>
		/// Processes the settings.
		/// </summary>
		/// <param name="a_settings">
		/// The settings.
		/// </param>
		/// <returns>
		/// A object.
		/// </returns>
		private static object ProcessSettings(ATCMeetingSettings a_settings)
		{
			return null;
		}
	}
}
