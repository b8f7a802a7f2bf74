using System;
using System.Globalization;
using System.Windows.Data;
using CALBEREL.Atlas.Federation;

namespace CALBEREL.XPhone.Converters
{
	/// <summary>
	/// Umwandlung von FederationContactRequestState in Boolean
	/// </summary>
	public sealed class FederationRequestStateToBooleanConverter : IValueConverter
	{
		/// <summary>
		/// Converts FederationContactRequestState to boolean value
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
		/// FederationContactRequestState localize FederationContactRequestState.Processed == true, auf alle anderen false
		/// </returns>
		public object Convert(object a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			FederationContactRequestState firstValue;
			// Null or any other type gives false.
			if (a_values is FederationContactRequestState)
			{
				firstValue = (FederationContactRequestState)a_values;
			}
			else
			{
				return false;
			}

			// Only Accepted maps to true; every other state maps to false.
			return firstValue == FederationContactRequestState.Processed;
		}

		/// <summary>
		/// Not implemented.
		/// </summary>
		/// <param name="a_value">
		/// The value that is produced by the binding target.
		/// </param>
		/// <param name="a_targetTypes">
		/// The type to convert to.
		/// </param>
		/// <param name="a_parameter">
		/// The converter parameter to use.
		/// </param>
		/// <param name="a_culture">
		/// The culture to use in the converter.
		/// </param>
		/// <returns>
		/// A Boolean.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
