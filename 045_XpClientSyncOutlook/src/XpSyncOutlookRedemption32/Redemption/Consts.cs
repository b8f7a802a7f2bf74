/*
 * String constants: custom x-c4b property names, and DASL property paths that AppointmentLoader
 * puts into its Find filter.
 */
namespace XpSyncOutlookRedemption32.Redemption
{
    static class Consts
    {
        // Properties
        internal const string IsConferenceProperty = "x-c4bisconference";
        internal const string ConferenceGuidProperty = "x-c4bconferenceguid";
        internal const string ConferenceOwnerGuidProperty = "x-c4bconferenceownerguid";
        internal const string ConferenceOriginalEntryIdProperty = "x-c4boriginalentryid";
        internal const string ConferenceTextLanguageProperty =  "x-c4bconferencetextlanguage";

        // DASL constants for appointments: We have valid DASL equivalents for the MAPIDefs.
        // Details see https://msdn.microsoft.com/en-us/library/ee329232.aspx
        public const string DASL_PidLidAppointmentStartWhole =  "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/820D0040";
        /// <summary>
        /// Compared against the sync start, so that appointments ending before the window do not
        /// match the filter.
        /// </summary>
        public const string DASL_PidLidAppointmentEndWhole =    "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/820E0040";
        /// <summary>
        /// The filter matches this boolean against 1, so it selects every recurring item, whatever
        /// its dates.
        /// </summary>
        public const string DASL_PidLidRecurring =              "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8223000B";
    }
}
