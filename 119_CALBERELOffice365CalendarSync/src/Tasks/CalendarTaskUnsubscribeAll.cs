/*
 * Removes the Graph subscriptions returned by a subscription page fetch. Execute fetches the page,
 * deletes the subscriptions it holds, releases the subscriptions in the shared collection, then
 * sets m_finishEvent. Another thread can block in WaitForFinish until that signal or a timeout.
 * The helpers log or swallow exceptions and turn them into null or false, and the CloseAll
 * subclass reuses them.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;
using Microsoft.Graph;
using System;
using System.Threading;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    internal class CalendarTaskUnsubscribeAll : CalendarTaskBaseSubscription
    {
        /// <summary>
        /// An AutoResetEvent: one Set releases one waiter and resets itself, so a second
        /// WaitForFinish after the signal was used blocks until the next signal or its timeout.
        /// </summary>
        protected readonly AutoResetEvent m_finishEvent = new AutoResetEvent(false);


        public CalendarTaskUnsubscribeAll(IGraphServiceClientFactory a_serviceClientFactory, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        {
        }
        
        public override GraphTaskType TaskType
        {
            get
            {
                return GraphTaskType.UnsubscribeAll;
            }
        }

        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_calendarService, ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            SetServiceClientFactory(a_serviceClientFactory);

            CancellationToken cancelToken = CancelToken;

            // fetch
            IGraphServiceSubscriptionsCollectionPage subscriptions = getGraphSubscriptionPage(cancelToken);
            // A failed fetch returns before the event is set, so waiters are released only by runs
            // that got past the fetch.
            if (subscriptions == null)
            {
                return false;
            }

            // delete
            bool deleteResult = deleteGraphSubscriptions(subscriptions, cancelToken);

            // Release collection
            releaseCollections(a_calendarService, true);

            // Set even when deletion or release failed; failure shows only in the return value.
            signalFinishSafe();

            return deleteResult;
        }

        /// <summary>
        /// True if the event is signalled within a_timeout; a timeout, or an exception such as a
        /// disposed event, gives false.
        /// </summary>
        public bool WaitForFinish(TimeSpan a_timeout)
        {
            try
            {
                return m_finishEvent.WaitOne(a_timeout);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex, null);
            }

            return false;
        }

        #region Helper methods
        
        protected IGraphServiceSubscriptionsCollectionPage getGraphSubscriptionPage(CancellationToken? a_cancelToken)
        {
            try
            {
                return CalendarTaskBaseSubscription.Subscriptions.GetSubscriptionPage(GetServiceClient(), a_cancelToken, Logger);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex, null);
            }

            return null;
        }

        protected bool deleteGraphSubscriptions(IGraphServiceSubscriptionsCollectionPage a_subscriptions, CancellationToken? a_cancelToken)
        {
            try
            {
                return CalendarTaskBaseSubscription.Subscriptions.Delete(GetServiceClient(), a_subscriptions, a_cancelToken, Logger);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex, null);
            }

            return false;
        }

        /// <summary>
        /// a_subscriptionsOnly picks ReleaseSubscriptions, used by this task, or Clear, used by
        /// CloseAll; a null collection is logged as a warning and returns false.
        /// </summary>
        protected bool releaseCollections(CalendarSubscriptionCollection a_mailboxCollection, bool a_subscriptionsOnly)
        {
            if (a_mailboxCollection == null)
            {
                Logger.WARNING(() => { return string.Format("releaseCollections({0}) failed: a_mailboxCollection == null.", a_subscriptionsOnly); });
                return false;
            }

            try
            {
                if (a_subscriptionsOnly)
                {
                    a_mailboxCollection.ReleaseSubscriptions();
                }
                else
                {
                    a_mailboxCollection.Clear();
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex, null);
            }

            return false;
        }

        /// <summary>
        /// Any exception from Set is swallowed, so Execute still returns its delete result.
        /// </summary>
        protected bool signalFinishSafe()
        {
            try
            {
                return m_finishEvent.Set();
            }
            catch
            { }

            return false;
        }
        #endregion Helper methods
    }
}
