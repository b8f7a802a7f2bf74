using CALBEREL.Atlas.UserPresence.CalendarSync;
using Microsoft.Graph;
using System;


namespace CALBEREL.Office365.CalendarSync.Graph
{
    /// <summary>
    /// Functionality for converting and building single value properties for Graph appointments.
    /// </summary>
    internal static class GraphAppointmentSingleValuePropertyConverter
    {
        #region Member Variables

        // single value property filter
        private static readonly string s_conferenceId = GenerateSingleValuePropertyFilterId("String", CalendarSyncProperties.NamedTagsCALBERELConferenceGuid, "Name", "x-c4bconferenceguid");
        private static readonly string s_conferenceOwnerId = GenerateSingleValuePropertyFilterId("String", CalendarSyncProperties.NamedTagsCALBERELConferenceGuid, "Name", "x-c4bconferenceownerguid");
        /// <summary>
        /// Static initialisers run in textual order, so the two ids above must stay declared before
        /// this filter.
        /// </summary>
        private static readonly string s_filterConferenceQuery = BuildSingleValuePropertyExpansionFilter(new[] { s_conferenceId, s_conferenceOwnerId });
        /// <summary>
        /// Wraps the OR filter in an expand clause so Graph returns only these two extended
        /// properties with each event.
        /// </summary>
        private static readonly string s_filterSingleValueExtendedProperty = "singleValueExtendedProperties($filter=" + s_filterConferenceQuery + ")";

        #endregion // Member Variables

        #region Public

        public static string ConferenceFilter => s_filterSingleValueExtendedProperty;
        public static string PropertyNameConferenceId => s_conferenceId;
        public static string PropertyNameConferenceOwnerGuid => s_conferenceOwnerId;

        /// <summary>
        /// Build an OR expanded filter to search for a single value property with a specified list of id values.
        /// </summary>
        /// <param name="a_values">The id values to find in a single value property.</param>
        /// <returns>Queryable filter.</returns>
        public static string BuildSingleValuePropertyExpansionFilter(params string[] a_values)
        {
            // Returned unchanged when no values are given, so callers receive an empty filter
            // rather than null.
            string result = "";
            if(a_values != null && a_values.Length > 0)
            {
                for(int i=0; i<a_values.Length; ++i)
                {
                    // Values are inserted between single quotes without escaping, so an id
                    // containing a quote would end the literal early.
                    result += "id eq '" + a_values[i] + "'";
                    // Adds " or " only between entries; two ids give "id eq 'A' or id eq 'B'".
                    if (i + 1 < a_values.Length)
                        result += " or ";
                }
                return result;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Builds a string for the filter expansion using the following syntax:
        /// PropertyType {PropertyID} NameType PropertyName
        /// For example:
        /// String {76392035-94ee-49b3-b2f4-0c5f257a2b9b} Name PropertyName
        /// </summary>
        /// <param name="a_propertyType">Must an element of the enumeration SinglePropertyTypes.</param>
        /// <param name="a_guid">Guid to assign to the property.</param>
        /// <param name="a_nameType">Name type can be ONE OF Id or Name.</param>
        /// <param name="a_name">Name of the property to find. For example: PropertyName.</param>
        public static string GenerateSingleValuePropertyFilterId(string a_propertyType, Guid a_guid, string a_nameType, string a_name)
        {
            // Guid.ToString() gives the default "D" format without braces, so the braces are added
            // here; e.g. "String {guid} Name x-c4bconferenceguid".
            return a_propertyType
                + " {" + a_guid.ToString() + "} "
                + a_nameType + " "
                + a_name;
        }

        /// <summary>
        /// Returns the string value of a single value property found by it's id in Microsoft.Graph.Event.
        /// Note that this function uses linear searching on a list of SingleValueLegacyExtendedProperty objects.
        /// </summary>
        /// <param name="a_appointment">The Graph Event holding the single value property we're searching for.</param>
        /// <param name="a_id">The single value property id we're searching for.</param>
        /// <returns>The single value property's string value if found. Empty string otherwise.</returns>
        public static string GetEventSingleValueProperty(Event a_appointment, string a_id)
        {
            // A missing or empty property list counts as not found and yields the empty string; a
            // null event is not checked and would throw.
            if(a_appointment.SingleValueExtendedProperties != null && a_appointment.SingleValueExtendedProperties.Count > 0)
            {
                foreach(var property in a_appointment.SingleValueExtendedProperties)
                {
                    // Ordinal, case-sensitive comparison, so the id must match the generated form
                    // exactly, including guid casing.
                    if(property.Id == a_id)
                    {
                        // The first match wins; a found property whose value is null returns null,
                        // not the empty string.
                        return property.Value;
                    }
                }
            }
            return "";
        }

        #endregion // Public
    }
}
