using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.Atlas.Federation;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
	/// <summary>
	/// Umwandlung in Text falls die gewählte FederationContactRequests-group Gruppe leer ist.
	/// </summary>
	public sealed class FederationRequestGroupToEmptyGroupTextConverter : IValueConverter
	{
		/// <summary>
		/// Converts the FederationContactRequest state to the corresponding string for the individual local user language.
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
		/// FederationContactRequestState localize das Tupel, anhand lokal Benutzer Sprache.
		/// </returns>
		public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			// Non-group values, including null, give null, so no empty-group text is shown.
			XPFederationGroup group;
			if (a_value is XPFederationGroup)
			{
				group = (XPFederationGroup)a_value;
			}
			else
			{
				return null;
			}

			// Every group except the unprocessed-requests group gets the processed-requests text.
			if (group != Model.XPFederationGroup.Unprocessed)
			{
				return Properties.Resource.Principal_ProccessedFederationContactRequestsEmptyGroupInfo;
			}

			return Properties.Resource.Principal_UnProccessedFederationContactRequestsEmptyGroupInfo;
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
		/// A FederationContactRequestState.
		/// </returns>
		public object ConvertBack(object a_value, Type a_targetTypes, object a_parameter, CultureInfo a_culture)
		{
			return null;
		}
	}
}
