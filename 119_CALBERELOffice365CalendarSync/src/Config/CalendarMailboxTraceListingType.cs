using System.Collections.Generic;

namespace CALBEREL.Office365.CalendarSync.Config
{
    /// <summary>
    /// CalendarMailboxTraceListingType defines the output mode of subscribed mailboxes
    /// </summary>
    public enum CalendarMailboxTraceListingType
    {
        /// <summary>
        /// First member, value 0, so it is the default of an unset field.
        /// </summary>
        None,

        All,

        List
    }
}
