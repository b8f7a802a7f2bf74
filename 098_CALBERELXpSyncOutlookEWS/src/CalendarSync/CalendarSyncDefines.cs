/*
 * Declares an empty internal class whose only member is a parameterless constructor.
 */
using CALBEREL.Atlas.EWS.CalendarSync;
using CALBEREL.Atlas.Log;
using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.XpSyncOutlookEWS.CalendarSync
{
    internal class CalendarSyncDefines
    {
        public CalendarSyncDefines()
        {
        }
    }
}
