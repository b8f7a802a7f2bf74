/*
 * Closes a mailbox's subscription. Execute asks the inherited tryReleaseMailbox to release the
 * mailbox from the subscription collection, then deletes the Graph subscription. When no mailbox
 * is found, the task's own SubscriptionId is deleted; otherwise the released mailbox's id is used.
 * The delete result is logged at Information level and returned.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    internal class CalendarTaskCloseMailbox : CalendarTaskUnsubscribeMailbox
    {
        public CalendarTaskCloseMailbox(IGraphServiceClientFactory a_serviceClientFactory, ATGuid a_userGuid, IATLog a_log = null)
            : base(a_serviceClientFactory, a_userGuid, a_log)
        {
        }

        public CalendarTaskCloseMailbox(
            IGraphServiceClientFactory a_serviceClientFactory,
            string a_subscriptionId, IATLog a_log = null)
            : base(a_serviceClientFactory, a_subscriptionId, a_log)
        {
        }

        public override GraphTaskType TaskType => GraphTaskType.CloseMailbox;

        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory,
            CalendarSubscriptionCollection a_calendarService,
            ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            SetServiceClientFactory(a_serviceClientFactory);

            var mbox = tryReleaseMailbox(a_calendarService);
            if (mbox == null)
            {
                // A null or empty SubscriptionId makes the helper return true without a Graph
                // call.
                var lret = deleteGraphSubscriptionIfNecessary(SubscriptionId);
                // The message is built in a function, so the text, with its fallback for a null
                // id, is only formatted if the logger evaluates it.
                Logger.INFO(()=>
                {
                    var subscriptionId = SubscriptionId ?? "subscriptionId == null";
                    return $"{nameof(CalendarTaskCloseMailbox)} Mailbox({subscriptionId}) not found. graph delete result: {lret}.";
                }, ATLogLevel.Information);
                return lret;
            }

            var mboxId = mbox.GetSubscriptionId();
            var lret2= deleteGraphSubscriptionIfNecessary(mboxId);
            Logger.INFO(()=>
            {
                var subscriptionId = mboxId ?? "subscriptionId == null";
                return $"{nameof(CalendarTaskCloseMailbox)} Mailbox({subscriptionId}) found and released. graph delete result: {lret2}.";
            }, ATLogLevel.Information);
            return lret2;
        }

        /// <summary>
        /// Treats a missing id as nothing to delete, and so as success.
        /// </summary>
        protected bool deleteGraphSubscriptionIfNecessary(string a_subscriptionId)
        {
            if (string.IsNullOrEmpty(a_subscriptionId))
            {
                return true;
            }

            return deleteGraphSubscription(a_subscriptionId);
        }
    }
}
