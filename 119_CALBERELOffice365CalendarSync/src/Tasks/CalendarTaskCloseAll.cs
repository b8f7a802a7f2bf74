/*
 * Runs the same fetch and delete of Graph subscriptions as unsubscribing all. Afterwards it
 * empties the whole subscription collection instead of releasing only its subscriptions, and it
 * reports the CloseAll task type.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;
using Microsoft.Graph;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    internal class CalendarTaskCloseAll : CalendarTaskUnsubscribeAll
    {
        public override GraphTaskType TaskType
        {
            get
            {
                return GraphTaskType.CloseAll;
            }
        }

        public CalendarTaskCloseAll(IGraphServiceClientFactory a_serviceClientFactory, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        { }

        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_calendarService, ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            SetServiceClientFactory(a_serviceClientFactory);

            System.Threading.CancellationToken cancelToken = CancelToken;

            // fetch
            IGraphServiceSubscriptionsCollectionPage subscriptions = getGraphSubscriptionPage(cancelToken);
            // Without a fetched page nothing is deleted or released and the finish event is not
            // set, so a WaitForFinish caller waits until its timeout.
            if (subscriptions == null)
            {
                return false;
            }

            // delete
            bool deleteResult = deleteGraphSubscriptions(subscriptions, cancelToken);

            // Release collection
            releaseCollections(a_calendarService, false);

            // The finish event is set whatever the delete and release returned; only the delete
            // result reaches the caller.
            signalFinishSafe();

            return deleteResult;
        }
    }
}
