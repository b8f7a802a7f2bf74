/*
 * Ends one mailbox's calendar subscription, named either by user GUID or by subscription id.
 * Execute first tries to release the matching subscription from the shared collection, then
 * deletes that subscription from Graph by its id. If nothing is released, it still deletes from
 * Graph using the task's SubscriptionId and logs the result.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    internal class CalendarTaskUnsubscribeMailbox : CalendarTaskBaseSubscription
    {
        public CalendarTaskUnsubscribeMailbox(IGraphServiceClientFactory a_serviceClientFactory, ATGuid a_userGuid, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        {
            m_userGuid = a_userGuid;
        }
        
        public CalendarTaskUnsubscribeMailbox(IGraphServiceClientFactory a_serviceClientFactory, string a_subscriptionId, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        {
            m_subscriptionId = a_subscriptionId;
        }
        
        public override GraphTaskType TaskType
        {
            get
            {
                return GraphTaskType.UnsubscribeMailbox;
            }
        }

        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_calendarService, ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            bool result;
            SetServiceClientFactory(a_serviceClientFactory);

            // remove from collection
            Microsoft.Graph.Subscription releasedSubscription = tryReleaseSubscription(a_calendarService);
            // When nothing is released, the delete uses SubscriptionId; the log shows
            // "subscriptionId == null" when it is unset.
            if (releasedSubscription == null)
            {
                // delete from graph anyway!!
                result = deleteGraphSubscription(SubscriptionId);
                Logger.INFO(() => { return string.Format("CalendarTaskUnsubscribeMailbox Mailbox({0}) not found. graph delete result: {1}.", SubscriptionId ?? "subscriptionId == null", result); });
                return result;
            }

            // Uses the released subscription's own id, so a task built only from a user GUID still
            // has an id to delete.
            string subsId = releasedSubscription.Id;
            result = deleteGraphSubscription(subsId);
            Logger.INFO(() => { return string.Format("CalendarTaskUnsubscribeMailbox Mailbox({0}) found and released. graph delete result: {1}.", subsId ?? "subscriptionId == null", result); });
            return result;
        }
    }
}
