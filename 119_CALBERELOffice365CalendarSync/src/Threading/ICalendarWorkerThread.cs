using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Tracing;

namespace CALBEREL.Office365.CalendarSync.Threading
{
    /// <summary>
    /// Abstract Worker thread. Doing important stuff that can be written independt from the
    /// specifc implementation on outlook.
    /// </summary>
    public interface ICalendarWorkerThread
    {
        /// <summary>
        /// Adds a task to the worker list
        /// </summary>
        /// <param name="a_newMapiTask">new task</param>
        void AddTask(CalendarTaskBase a_newMapiTask);

        /// <summary>
        /// Finds the calendar user of a subscription.
        /// </summary>
        GraphUser FindCalendarUser(string a_subscriptionId);

        /// <summary>
        /// Same lookup as above, keyed by the user GUID instead of a subscription id.
        /// </summary>
        GraphUser FindCalendarUser(ATGuid a_userGuid);
        
        /// <param name="a_handlerFunc">handler function to handle GraphMailbox</param>
        /// <returns>true on success otherwise false</returns>
        bool ForEachMailbox(System.Func<GraphMailbox, bool> a_handlerFunc);
    }
}
