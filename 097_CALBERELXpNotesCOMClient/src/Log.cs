/*
 * Shared named loggers from ATLogFactory, one per area, each created with level category Disabled;
 * the other classes pass them to their trace and exception-logging calls.
 */
using CALBEREL.Atlas.Log;

namespace CALBEREL.XpNotesCOMClient
{
    internal class Log
    {
        public static readonly IATLog Common = ATLogFactory.GetOrCreateClientLog( "XpNotesCOMClient.Common", ATLogLevelCategory.Disabled);
        public static readonly IATLog Cti = ATLogFactory.GetOrCreateClientLog("XpNotesCOMClient.CTI", ATLogLevelCategory.Disabled);
        public static readonly IATLog Um = ATLogFactory.GetOrCreateClientLog("XpNotesCOMClient.UM", ATLogLevelCategory.Disabled);
        
        public static readonly IATLog Conference = ATLogFactory.GetOrCreateClientLog( "XpNotesCOMClient.Conference", ATLogLevelCategory.Disabled);
    }
}
