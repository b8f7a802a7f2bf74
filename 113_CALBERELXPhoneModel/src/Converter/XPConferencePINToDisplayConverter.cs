/*
 * Formats a conference room's member PIN, moderator PIN or own dial-in id for display, or reports
 * whether it exists, as text, a bool or a Visibility. The flags parameter picks both the source
 * value and the result type. It also fixes the placeholder returned when the room or the value is
 * missing.
 */
using System;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.XPhone.Model.Converter
{
	public sealed class XPConferencePINToDisplayConverter : IValueConverter
	{
		public const string PINMissing = "----";
		public const string PINHidden = "****";

		[Flags]
		public enum Parameter
		{
			ReturnString = 0,
			ModeratorPIN = 1 << 0,
			DialInId = 1 << 1,
			InvalidToEmpty = 1 << 3,
			ReturnBoolean = 1 << 4,
			ReturnVisibility = 1 << 5,
			Dialable = 1 << 6,
		}

		public static readonly XPConferencePINToDisplayConverter Instance = new XPConferencePINToDisplayConverter();

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Convert(
			value as ATTConferenceRoom,
			XPConverterHelpers.ConvertParameter(
			parameter,
			Parameter.ReturnString));
		}

		public object Convert(
		ATTConferenceRoom a_room,
		Parameter a_parameter)
		{
			// Result-type flags are checked in priority order: ReturnBoolean, then
			// ReturnVisibility, then text. For example, Dialable alone gives "" and no flags give
			// "----".
			object invalidPinValue =
			(a_parameter & Parameter.ReturnBoolean) != 0
			? (object)false
			: (a_parameter & Parameter.ReturnVisibility) != 0
			? (object)Visibility.Collapsed
			: (a_parameter & (Parameter.InvalidToEmpty | Parameter.Dialable)) == 0
			? (object)PINMissing
			: (object)"";

			// This compares references. It is true only when the PINMissing constant itself was
			// chosen, so "****" replaces "----" and the other placeholders stay as they are.
			object hiddenPinValue = invalidPinValue == PINMissing
			? PINHidden
			: invalidPinValue;

			if (a_room == null)
				return invalidPinValue;

			string a_pin = null;
			// ModeratorPIN takes precedence over DialInId when both flags are set. A non-moderator
			// sees the hidden placeholder.
			if ((a_parameter & Parameter.ModeratorPIN) != 0)
			{
				if (!a_room.IsSelfModerator)
					return hiddenPinValue;
				a_pin = a_room.ModeratorPin;
			}
			else if ((a_parameter & Parameter.DialInId) != 0)
			{
				var tempMember = a_room.Self;
				if (tempMember == null)
					return invalidPinValue;
				a_pin = tempMember.DialInId;
			}
			else
				a_pin = a_room.MemberPin;

			// For example, PIN "1234" gives "1234#" with Dialable and "1234 #" otherwise.
			if (string.IsNullOrWhiteSpace(a_pin))
				return invalidPinValue;
			else if ((a_parameter & Parameter.ReturnBoolean) != 0)
				return true;
			else if ((a_parameter & Parameter.ReturnVisibility) != 0)
				return Visibility.Visible;
			else if ((a_parameter & Parameter.Dialable) != 0)
				return string.Format("{0}#", a_pin);
			else
				return string.Format("{0} #", a_pin);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
