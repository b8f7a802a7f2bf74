namespace CALBEREL.Office365.CalendarSync.Graph
{
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.UserPresence.CalendarSync;
    using Microsoft.Graph;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Converts the given information into a SingleValue extended property.
    /// </summary>
    internal static class GraphCalendarSingleValuePropertyConverter
    {
        /// <summary>
        /// Property name that the web add-in uses for its custom-property blob. It is combined with
        /// the same GUID as the conference properties.
        /// </summary>
        private const string WebAddinCustomPropsName = "cecp-a1b2c3d4-e5f6-7890-abcd-ef1234567890";

        /// <summary>
        /// These ids are built once in static initializers. The combined filter below depends on
        /// them, so all three must be declared before s_filterConferenceQuery, because static
        /// fields initialize in textual order.
        /// </summary>
        private static readonly string s_conferenceId = GenerateSingleValuePropertyFilterId(
            "String",
            CalendarSyncProperties.NamedTagsCALBERELConferenceGuid, // x-c4bconferenceguid
            "Name",
            "x-c4bconferenceguid");

        private static readonly string s_conferenceOwnerId = GenerateSingleValuePropertyFilterId(
            "String",
            CalendarSyncProperties.NamedTagsCALBERELConferenceGuid, // x-c4bconferenceguid
            "Name",
            "x-c4bconferenceownerguid");

        private static readonly string s_webAddinCustomPropsId = GenerateSingleValuePropertyFilterId(
            "String",
            CalendarSyncProperties.NamedTagsCALBERELConferenceGuid, // x-c4bconferenceguid (same GUID guid, different name)
            "Name",
            WebAddinCustomPropsName);

        /// <summary>
        /// Joins the three ids with "or" so that a single request returns all of them.
        /// </summary>
        private static readonly string s_filterConferenceQuery = BuildSingleValuePropertyExpansionFilter(
                s_conferenceId,
                s_conferenceOwnerId,
                s_webAddinCustomPropsId);

        /// <summary>
        /// The resulting value has the form singleValueExtendedProperties($filter=id eq '...' or id
        /// eq '...' or id eq '...').
        /// </summary>
        private static readonly string s_filterSingleValueExtendedProperty = "singleValueExtendedProperties($filter=" + s_filterConferenceQuery + ")";

        public static string ConferenceFilter
        {
            get
            {
            return s_filterSingleValueExtendedProperty;
            }
        }
        public static string PropertyNameConferenceId
        {
            get
            {
                return s_conferenceId;
            }
        }

        public static string PropertyNameConferenceOwnerGuid
        {
            get
            {
                return s_conferenceOwnerId;
            }
        }

        public static string PropertyNameWebAddinCustomProps
        {
            get
            {
                return s_webAddinCustomPropsId;
            }
        }

        /// <summary>
        /// Returns "" for a null or empty array. The values are placed between single quotes
        /// without escaping, so any value containing a quote alters the filter.
        /// </summary>
        public static string BuildSingleValuePropertyExpansionFilter(
            params string[] a_values)
        {
            string filter = "";
            if (null != a_values && 0 != a_values.Length)
            {
                for (int i = 0; i < a_values.Length; i++)
                {
                    // Building this with string += is quadratic in the number of values, which is
                    // acceptable for the small counts used here.
                    filter += $"id eq '{a_values[i]}'";
                    // The separator goes only between items, e.g. for values a and b the result is
                    // "id eq 'a' or id eq 'b'".
                    if (i + 1 < a_values.Length)
                    {
                        filter += " or ";
                    }
                }
                return filter;
            }
            return "";
        }

        /// <summary>
        /// Generates a filtering ID for the calendar single value property
        /// example format of a filter:
        /// singleValueExtendedProperties($filter=id eq 'String {66f5a359-4659-4830-9070-00040ec6ac6e} Name x-c4bconferenceguid' OR id eq 'String {66f5a359-4659-4830-9070-00040ec6ac6e} Name x-c4bconferenceownerguid')
        /// </summary>
        /// <param name="a_propertyType">the property type for which a ID shall be generated</param>
        /// <param name="a_guid">the GUID of the extended calendar information</param>
        /// <param name="a_nameType">the filter property name "Id" or "Name"</param>
        /// <param name="a_name">the name of the information e.g. x-c4bconferenceid</param>
        public static string GenerateSingleValuePropertyFilterId(
            string a_propertyType,
            Guid a_guid,
            string a_nameType,
            string a_name,
            IATLog a_log = null)
        {
            // The resulting id has the form "<type> {<guid>} <nameType> <name>". Because
            // Guid.ToString() gives lowercase "D" format, comparisons against ids returned by the
            // service depend on that casing.
            var log = ATLogVerifier.Verify(a_log);
            try
            {
                // Mixed type filter and resulting string
                return a_propertyType + " {" + a_guid.ToString() + "} " + a_nameType + " " + a_name;
            }
            catch (System.Exception exc)
            {
                log.ERROR(exc);
            }
            return "";
        }

        /// <summary>
        /// Returns the value of the single value extended property with the given id
        /// </summary>
        /// <param name="a_appointment">The O365 API appointment</param>
        /// <param name="a_id">The id of the extended property</param>
        /// <returns>Returns the value e.g. if the filter is set for the confermence GUID the resulting GUID string can be returned</returns>
        public static string GetSingleValueProperty(
            Event a_appointment,
            string a_id,
            IATLog a_log = null)
        {
            // Returns "" both when the property is not found and when an error occurs, so callers
            // cannot tell the two cases apart.
            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                if (
                    a_appointment.SingleValueExtendedProperties != null &&
                    a_appointment.SingleValueExtendedProperties.Count != 0)
                {
                    foreach (var property in a_appointment.SingleValueExtendedProperties)
                    {
                        // The id match is ordinal and case-sensitive, so the id text must exactly
                        // match the form GenerateSingleValuePropertyFilterId produces.
                        if (property.Id == a_id)
                        {
                            return property.Value;
                        }
                    }
                }
                return "";
            }
            catch (Exception exc)
            {
                log.WARNING(exc);
            }
            return "";
        }

        /// <summary>
        /// Extracts a named property from the WebAddinCustomProps JSON blob
        /// set by the web add-in.
        /// Returns the empty string if the appointment has no such blob or
        /// does not contain the requested property.
        /// </summary>
        public static string GetWebAddinCustomProperty(
            Event a_appointment,
            string a_propertyName,
            IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                // An appointment without the blob, or with an empty one, gives "" without
                // attempting to parse.
                string json = GetSingleValueProperty(a_appointment, s_webAddinCustomPropsId, a_log);
                if (string.IsNullOrEmpty(json))
                {
                    return "";
                }
                // The blob is prefixed with non-JSON metadata - find '{'
                int start = json.IndexOf('{');
                if (start < 0)
                {
                    return "";
                }
                // The values must all be strings; a nested object or array makes deserialization
                // throw, which is logged and gives "".
                var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(json.Substring(start));
                if (null != dict && dict.TryGetValue(a_propertyName, out var value))
                {
                    // A key whose value is a JSON null gives "", the same result as a missing key.
                    return value ?? "";
                }
            }
            catch (Exception exc)
            {
                log.WARNING(exc);
            }
            return "";
        }
    }
}
