using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
	/// <summary>
	/// Umwandlung ob das Commando ein Checkmark haben soll.
	/// </summary>
	public sealed class CommandCheckmarkConverter : IValueConverter
	{
		/// <summary>
		/// Converts the Umwandlung ob das Commando ein Checkmark haben soll to the corresponding string for the individual local user language.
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
			// Decides the visibility of a menu item's checkmark. Only a checked, non-separator
			// command shows it.
			XPCommand value = a_value as XPCommand;
			if (value != null)
			{
				// Separators are collapsed before IsChecked is read, so a separator never shows a
				// mark even when it is flagged as checked.
				if (value.CommandId == ATCommandId.Separator)
				{
					return Visibility.Collapsed;
				}
				else if (value.IsChecked)
				{
					return Visibility.Visible;
				}
			}
			// Null or non-command values also hide the mark.
			return Visibility.Collapsed;
		}

		/// <summary>
		/// Converts the local formatted string back to Umwandlung ob das Commando ein Checkmark haben soll.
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
		/// A IsChecked.
		/// </returns>
		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
