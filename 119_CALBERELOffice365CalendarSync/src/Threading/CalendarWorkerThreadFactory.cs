/*
 * Creates a CalendarWorkerThread from the Graph client factory, callback, configuration and log,
 * turning any constructor exception into a null result that callers must check.
 */
using CALBEREL.Atlas.Log;

using CALBEREL.XPGraphAPILibrary.Graph;

using Microsoft.Graph;

using CALBEREL.Office365.CalendarSync.Config;
using CALBEREL.Office365.CalendarSync.Tasks;
using System.Collections.Concurrent;

namespace CALBEREL.Office365.CalendarSync.Threading
{
    internal class CalendarWorkerThreadFactory
    {
        public static CalendarWorkerThread CreateWorker(IGraphServiceClientFactory a_serviceClientFactory, ICalendarSynchronizerCallback a_callback, CalendarSyncConfig a_calendarConfig, IATLog a_log)
        {
            try
            {
                return new CalendarWorkerThread(a_serviceClientFactory, a_callback, a_calendarConfig, a_log);
            }
            catch { }

            return null;
        }
    }
}
