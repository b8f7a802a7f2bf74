/*
 * Holds a settable collection of user identifiers as configuration data.
 */
namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
    public class CalendarSyncConfigData
    {
        public ATGuidCollection UserIdentifiers { get; set; }
    }
}
