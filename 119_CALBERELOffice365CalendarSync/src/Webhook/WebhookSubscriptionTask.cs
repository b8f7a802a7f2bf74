/*
 * Defines three Graph tasks. SubscriptionTask creates or renews a change-notification subscription
 * on one user's events, SubscriptionTaskCleanup deletes the subscriptions returned by a listing
 * request, and SubscriptionTaskDelete deletes one given subscription. SubscriptionTask first
 * checks a shared table of saved subscriptions keyed by user GUID, then its own last Result, and
 * stores the outcome in a shared dictionary keyed by subscription id. Every request is waited on
 * synchronously with the task's cancel token, so exceptions and cancellation surface in Execute.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;
using Microsoft.Graph;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace CALBEREL.Office365.CalendarSync.Webhook
{
    internal class SubscriptionTask : CalendarTaskBase
    {
        private readonly ConcurrentDictionary<string, SubscriptionResult> m_subscriptions;
        /// <summary>
        /// Maps a user GUID to a saved subscription id and expiry time. Entries are removed when
        /// read, so each one is used at most once.
        /// </summary>
        private readonly ConcurrentDictionary<Atlas.ATGuid, Tuple<string, DateTime>> m_subscriptionSave;

        public override GraphTaskType TaskType => GraphTaskType.Subscribe;

        private SubscriptionResult Result { get; set; }

        internal SubscriptionTask(IGraphServiceClientFactory a_serviceClientFactory, GraphUser a_userData,
            ConcurrentDictionary<string, SubscriptionResult> a_subscriptions,
            ConcurrentDictionary<Atlas.ATGuid, Tuple<string, DateTime>> a_subscriptionSave) : base(a_serviceClientFactory, a_userData)
        {
            m_subscriptions = a_subscriptions;
            m_subscriptionSave = a_subscriptionSave;
        }

        /// <summary>
        /// The saved entry wins when it leads to a successful renewal; otherwise
        /// AddOrUpdateSubscription creates, renews or keeps Result. A null Result is not stored,
        /// and the method returns true either way.
        /// </summary>
        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_calendarService, ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            if (!UpdateWithSubscriptionSave())
            {
                AddOrUpdateSubscription();
            }

            AddSubscriptionResultToCollection(Result);

            return true;
        }

        /// <summary>
        /// Returns true only when a saved entry for this user exists, needs renewal, and the
        /// renewal returned a subscription. Errors are logged and reported as false, which sends
        /// Execute down the fallback path. A renewal that returned null has already cleared Result,
        /// so the fallback then subscribes anew.
        /// </summary>
        private bool UpdateWithSubscriptionSave()
        {
            try
            {
                if (m_subscriptionSave.Count == 0)
                {
                    return false;
                }

                if (!m_subscriptionSave.TryRemove(UserData.UserGuid, out Tuple<string, DateTime> oData))
                {
                    return false;
                }

                if (IsUpdateRequired(oData.Item2))
                {
                    Result = UpdateSubscription(oData.Item1);
                    if (Result != null)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Office365CalendarSync.ERROR(e);
            }

            return false;
        }

        /// <summary>
        /// Leaves Result unchanged when it has not expired and no renewal is due yet, or when it
        /// carries no expiry time.
        /// </summary>
        private void AddOrUpdateSubscription()
        {
            if (Result == null)
            {
                Result = SubscribeToCalendar();
                return;
            }

            // Only a subscription that has not expired yet can be renewed by id; an expired one
            // is recreated below.
            if (Result.Subscription.ExpirationDateTime != null &&
                Result.Subscription.ExpirationDateTime.Value.DateTime > DateTime.UtcNow &&
                IsUpdateRequired(Result.Subscription.ExpirationDateTime.Value.DateTime))
            {
                Result = UpdateSubscription(Result.Subscription.Id);
                return;
            }

            if (Result.Subscription.ExpirationDateTime != null &&
                Result.Subscription.ExpirationDateTime.Value.DateTime <= DateTime.UtcNow)
            {
                Result = SubscribeToCalendar();
            }
        }

        private SubscriptionResult SubscribeToCalendar()
        {
            // 4230 minutes is the lifetime requested for each subscription. IsUpdateRequired uses
            // the same figure to work back from the expiry to the time the subscription was set.
            var a_timespanMinutes = 4230;

            SubscriptionResult subscriptionResult = null;

            var asyncResult = GetServiceClient().Subscriptions.Request().AddAsync(new Subscription
            {
                ChangeType = "created,updated,deleted",
                NotificationUrl = SubscriptionDefines.NotificationUrl,
                Resource = $"/users/{UserData.Mail}/events",
                ExpirationDateTime = DateTimeOffset.UtcNow.AddMinutes(a_timespanMinutes),
                ClientState = SubscriptionDefines.SubscriptionIdentifier.ToString()
            }, CancelToken);

            // Wait blocks until the request completes. A cancelled token or a failed request
            // throws here, and on this path nothing in this class catches it.
            asyncResult.Wait(CancelToken);

            var subscription = asyncResult.Result;
            if (subscription != null)
            {
                subscriptionResult = new SubscriptionResult(subscription, UserData);
            }

            return subscriptionResult;
        }

        private SubscriptionResult UpdateSubscription(string a_subscriptionId)
        {
            var a_timespanMinutes = 4230;

            SubscriptionResult subscriptionResult = null;

            // Only a new expiry, 4230 minutes from now, is sent, so the renewed subscription keeps
            // its other settings.
            var asyncResult = GetServiceClient()
                .Subscriptions[a_subscriptionId]
                .Request()
                .UpdateAsync(new Subscription
                {
                   ExpirationDateTime = DateTimeOffset.UtcNow.AddMinutes(a_timespanMinutes)
                }, CancelToken);

            asyncResult.Wait(CancelToken);

            var subscription = asyncResult.Result;
            if (subscription != null)
            {
                subscriptionResult = new SubscriptionResult(subscription, UserData);
            }
            return subscriptionResult;
        }

        private void AddSubscriptionResultToCollection(SubscriptionResult a_subscriptionResult)
        {
            try
            {
                if (a_subscriptionResult != null)
                {
                    // Indexer assignment overwrites any earlier result with the same id, so a
                    // renewal replaces the stored entry instead of adding a second one.
                    m_subscriptions[a_subscriptionResult.Subscription.Id] = a_subscriptionResult;
                }
            }
            catch (Exception e)
            {
                Log.Office365CalendarSync.ERROR(e);
            }
        }

        /// <summary>
        /// Takes an expiry time, subtracts the 4230-minute lifetime to get when the subscription
        /// was set, and compares the elapsed time with SubscriptionUpdateIntervall. Example: an
        /// expiry 4170 minutes from now gives a set time 60 minutes ago, so renewal is due once the
        /// interval is 60 minutes or less.
        /// </summary>
        private bool IsUpdateRequired(DateTime a_dateTime)
        {
            return DateTime.UtcNow - a_dateTime.AddMinutes(-4230) >= SubscriptionDefines.SubscriptionUpdateIntervall;
        }

        /// <summary>
        /// Clearing Result makes the next Execute create a new subscription unless a saved entry is
        /// renewed.
        /// </summary>
        internal void ClearResult()
        {
            Result = null;
        }
    }
    internal class SubscriptionTaskCleanup : CalendarTaskBase
    {
        private IGraphServiceSubscriptionsCollectionPage SubscriptionsPage { get; set; }

        public SubscriptionTaskCleanup(IGraphServiceClientFactory a_serviceClientFactory) : base(a_serviceClientFactory)
        {
        }

        public override GraphTaskType TaskType => GraphTaskType.UnsubscribeAll;

        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_calendarService, ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            SubscriptionsPage = GetSubscriptions();

            if (SubscriptionsPage != null && SubscriptionsPage.Any())
            {
                DeleteAllSubscriptions();
            }

            return true;
        }

        private IGraphServiceSubscriptionsCollectionPage GetSubscriptions()
        {
            var asyncResult = GetServiceClient().Subscriptions.Request().GetAsync(CancelToken);
            asyncResult.Wait(CancelToken);
            return asyncResult.Result;
        }

        /// <summary>
        /// Deletes the subscriptions one by one in the listed order. A failing or cancelled delete
        /// throws out of Wait and stops the loop, leaving the rest in place. The page is cleared
        /// afterwards.
        /// </summary>
        private void DeleteAllSubscriptions()
        {
            foreach (var subscription in SubscriptionsPage)
            {
                GetServiceClient()
                    .Subscriptions[subscription.Id]
                    .Request()
                    .DeleteAsync(CancelToken).Wait(CancelToken);
            }

            SubscriptionsPage.Clear();
        }
    }
    internal class SubscriptionTaskDelete : CalendarTaskBase
    {
        private Subscription SubscriptionToDelete { get; set; }

        public override GraphTaskType TaskType => GraphTaskType.UnsubscribeMailbox;

        public SubscriptionTaskDelete(IGraphServiceClientFactory a_serviceClientFactory, GraphUser a_userData,
            Subscription a_subscriptionToDelete) : base(a_serviceClientFactory, a_userData)
        {
            SubscriptionToDelete = a_subscriptionToDelete;
        }

        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_calendarService, ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            DeleteSubscription();
            return true;
        }

        /// <summary>
        /// A null subscription makes the task do nothing, and Execute still reports success.
        /// </summary>
        private void DeleteSubscription()
        {
            if (SubscriptionToDelete == null)
            {
                return;
            }

            GetServiceClient()
                .Subscriptions[SubscriptionToDelete.Id]
                .Request()
                .DeleteAsync(CancelToken).Wait(CancelToken);
        }
    }
}
