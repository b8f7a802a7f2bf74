using System;

namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
    public class CalendarSyncProperties
    {

        /// <summary>
        /// The mapi property set where private properties are kept; All outlook properties must exist in this namespace (Categories)
        /// </summary>
        public static readonly Guid NamedTagsCategoryGuid = new Guid("00020329-0000-0000-C000-000000000046");

        /// <summary>
        /// The mapi property set where private custom properties are kept; all the Appointment Data needed is kept in this property set.
        /// </summary>
        public static readonly Guid NamedTagsCALBERELConferenceGuid = new Guid("00020329-0000-0000-C000-000000000046");

        public static class NamedTagsIDs
        {
            /// <summary>
            /// Named property strings stored in the custom property set; changing them orphans data
            /// already written.
            /// </summary>
            public const string CALBERELConferenceGuid = "x-c4bconferenceguid";
            public const string CALBERELConferenceOwnerGuid = "x-c4bconferenceownerguid";
        }
    }

    public class CalendarNotesDefines
    {
        /// <summary>
        /// Names used as calendar source origins.
        /// </summary>
        public const string OriginName = "Notes";
    }

    public class CalendarOffice365Defines
    {
        public const string OriginName = "Office365";
    }
}
