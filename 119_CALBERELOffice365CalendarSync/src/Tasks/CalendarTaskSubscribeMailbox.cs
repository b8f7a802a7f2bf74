/*
 * Builds and runs tasks that create or renew Microsoft Graph change subscriptions for calendar
 * mailboxes and keep the local CalendarSubscriptionCollection in step. The static factories
 * validate their input, return null on bad input, and tag the task with a SubscribeType. Execute
 * installs the service client factory, takes the task's cancellation token and dispatches either
 * to an auto-select path or to one fixed operation in the abstract base. Each operation first
 * makes the Graph call through the nested Subscriptions wrapper, and changes the collection only
 * when Graph returned a subscription. Any exception is logged and turned into false.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Subscriptions;
using CALBEREL.XPGraphAPILibrary.Tasks;
using Microsoft.Graph;
using System.Threading;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    class CalendarTaskSubscribeMailbox : CalendarTaskBaseSubscription
    {
        /// <summary>
        /// Udef is the starting value, so a task built directly through a constructor, without a
        /// factory, takes the auto-select route in subscribeUser.
        /// </summary>
        private SubscribeMailboxType m_subscribeType = SubscribeMailboxType.Udef;

        /// <summary>
        /// Fills the user guid, the me-account flag and the mail address that the create-and-add
        /// path later reads.
        /// </summary>
        public CalendarTaskSubscribeMailbox(IGraphServiceClientFactory a_serviceClientFactory, ATGuid a_userGuid, bool isMeUser, string email, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        {
            m_userGuid = a_userGuid;
            m_isMeAccount = isMeUser;
            m_mailbox = email;
        }

        /// <summary>
        /// Sets only the user guid, which is enough for creating a subscription on a mailbox
        /// already in the collection.
        /// </summary>
        public CalendarTaskSubscribeMailbox(IGraphServiceClientFactory a_serviceClientFactory, ATGuid a_userGuid, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        {
            m_userGuid = a_userGuid;
        }

        /// <summary>
        /// Sets only the subscription id, which is enough for renewing an existing subscription.
        /// </summary>
        public CalendarTaskSubscribeMailbox(IGraphServiceClientFactory a_serviceClientFactory, string a_subscriptionId, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        {
            m_subscriptionId = a_subscriptionId;
        }

        /// <summary>
        /// Rejects a null, empty or whitespace id with a warning and a null result instead of an
        /// exception. The object initializer can set SubscribeType because the protected setter is
        /// reachable from inside this class.
        /// </summary>
        public static CalendarTaskSubscribeMailbox CreateUpdateSubscriptionTask(IGraphServiceClientFactory a_serviceClientFactory, string a_subscriptionId)
        {
            if (string.IsNullOrWhiteSpace(a_subscriptionId))
            {
                Log.Office365CalendarSync.WARNING(() => "Cannot create subscribe task for invalid subscriptionId(null or empty).");
                return null;
            }
            return new CalendarTaskSubscribeMailbox(a_serviceClientFactory, a_subscriptionId, Log.Office365CalendarSync) { SubscribeType = SubscribeMailboxType.UpdateSubscription };
        }


        public static CalendarTaskSubscribeMailbox CreateSubscribeMailboxTask(IGraphServiceClientFactory a_serviceClientFactory, ATGuid a_userGuid)
        {
            // The guid is compared with ATGuid.EmptyGuid() through ==, so only that exact empty
            // value is rejected here.
            if (ATGuid.EmptyGuid() == a_userGuid) // invalid user guid
            {
                Log.Office365CalendarSync.WARNING(() => $"Cannot create subscribe task for invalid user guid({a_userGuid})");
                return null;
            }
            return new CalendarTaskSubscribeMailbox(a_serviceClientFactory, a_userGuid, Log.Office365CalendarSync) { SubscribeType = SubscribeMailboxType.CreateSubscriptionForMailbox };
        }

        public static CalendarTaskSubscribeMailbox CreateAddMailboxAndSubscribeTask(IGraphServiceClientFactory a_serviceClientFactory, ATGuid a_userGuid, bool a_isMeUser, string a_email)
        {
            // The guid is checked before the email, so a task with both values bad logs only the
            // guid warning.
            if (ATGuid.EmptyGuid() == a_userGuid) // invalid user guid
            {
                Log.Office365CalendarSync.WARNING(() => $"Cannot create subscribe task for invalid user({a_userGuid})");
                return null;
            }
            if (string.IsNullOrWhiteSpace(a_email))
            {
                Log.Office365CalendarSync.WARNING(() => $"Cannot create subscribe task for user({a_userGuid}). email is null or empty.");
                return null;
            }
            return new CalendarTaskSubscribeMailbox(a_serviceClientFactory, a_userGuid, a_isMeUser, a_email, Log.Office365CalendarSync) { SubscribeType = SubscribeMailboxType.CreateSubscriptionAndAddMailbox };
        }
        public static CalendarTaskSubscribeMailbox CreateAddMailboxAndSubscribeTask(IGraphServiceClientFactory a_serviceClientFactory, GraphUser a_userData)
        {
            // A null user returns null without logging, unlike the checks in the overload it
            // forwards to.
            if (null == a_userData)
            {
                return null;
            }
            return CreateAddMailboxAndSubscribeTask(a_serviceClientFactory, a_userData.UserGuid, a_userData.IsMeUser, a_userData.Mail);
        }

        /// <summary>
        /// A public getter with a protected setter: outside code can read the operation but can set
        /// it only through a factory.
        /// </summary>
        public SubscribeMailboxType SubscribeType { get => m_subscribeType; protected set => m_subscribeType = value; }
        //---

        public static bool UpdateSubscription(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_subscriptionCollection, string a_subscriptionId)
        {
            // Builds an update task and runs it at once on the calling thread. An invalid id gives
            // false with no Graph call, and the null callback is fine because Execute does not use
            // it.
            CalendarTaskSubscribeMailbox task = CreateUpdateSubscriptionTask(a_serviceClientFactory, a_subscriptionId);
            if (null == task)
            {
                return false;
            }
            return task.Execute(a_serviceClientFactory, a_subscriptionCollection, null);
        }

        /// <summary>
        /// The parameter named a_calendarService is the subscription collection that the operations
        /// read and modify.
        /// </summary>
        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_calendarService, ICalendarSynchronizerCallback a_calendarSyncCallback)
        {
            SetServiceClientFactory(a_serviceClientFactory);
            // Reads the task's CancelToken once and passes it down, so every Graph call in this
            // run gets the same token.
            CancellationToken? cancelToken = CancelToken;
            return subscribeUser(a_calendarService, cancelToken);
        }

        bool subscribeUser(CalendarSubscriptionCollection a_subscriptionCollection, CancellationToken? a_cancelToken)
        {
            // Udef selects the operation from the data the task holds. Every other value is handed
            // to the fixed-type switch.
            switch(SubscribeType)
            {
                case SubscribeMailboxType.Udef: // auto select operation
                    return subscribeUserByAutoSelect(a_subscriptionCollection, a_cancelToken);
                default:
                    return subscribeUserBySubscribeType(a_subscriptionCollection, a_cancelToken, SubscribeType);
            }
        }
    }    
}
namespace CALBEREL.Office365.CalendarSync.Tasks
{
    /// <summary>
    /// base task to process graph subscription related tasks, eg, subscribe, update, unsubscribe
    /// </summary>
    public abstract class CalendarTaskBaseSubscription : CalendarTaskBase
    {
        /// <summary>
        /// The public constructor leaves the user guid and the subscription id for derived
        /// constructors to set.
        /// </summary>
        public CalendarTaskBaseSubscription(IGraphServiceClientFactory a_serviceClientFactory, IATLog a_log = null) : base(a_serviceClientFactory, a_log) { }
        /// <summary>
        /// Chains to the public constructor first, then stores the guid and the optional
        /// subscription id.
        /// </summary>
        protected CalendarTaskBaseSubscription(IGraphServiceClientFactory a_serviceClientFactory, ATGuid a_userGuid, string a_subscriptionId = null, IATLog a_log =null) : this(a_serviceClientFactory, a_log)
        {
            m_userGuid = a_userGuid;
            m_subscriptionId = a_subscriptionId;
        }

        /// <summary>
        /// CalendarTaskSubscribeMailbox does not override this, so it also reports Subscribe.
        /// </summary>
        public override GraphTaskType TaskType { get => GraphTaskType.Subscribe; }

        /// <summary>
        /// Picks the first operation that fits, in this order: a known subscription id leads to
        /// renewal, a user already in the collection gets a new subscription, and anything else
        /// gets a new subscription plus a new mailbox. Exceptions are logged and give false.
        /// </summary>
        protected bool subscribeUserByAutoSelect(CalendarSubscriptionCollection a_subscriptionCollection, CancellationToken? a_cancelToken)
        {
            Logger.INFO(() => $"no subscribe type provided. try to subscribe user by auto select...");
            //---
            try
            {
                //---
                // 1. updateSubscription : construct mailbox with valid subscriptionId
                if(TryGetSubscriptionId(out string subscriptionId))
                {
                    // FindCalendarUserEx returns a pair of user and subscription.
                    // updateSubscription refuses to proceed and returns false when either item is
                    // null.
                    var subscriptionUser = a_subscriptionCollection.FindCalendarUserEx(subscriptionId);
                    return updateSubscription(a_subscriptionCollection, a_cancelToken, subscriptionUser.Item1, subscriptionUser.Item2);
                }
                // Only the user item of the pair is used. A non-null user means the mailbox is
                // already in the collection, so only the Graph subscription has to be created.
                var userSubs = a_subscriptionCollection.FindCalendarUserEx(UserGuid);
                if(null != userSubs.Item1)
                {
                    return createSubscriptionForMailbox(a_subscriptionCollection, a_cancelToken, userSubs.Item1);
                }
                // Falls back to the fields from the constructor. With an empty guid or an empty
                // email, createSubscriptionAndAddMailbox returns false without calling Graph.
                return createSubscriptionAndAddMailbox(a_subscriptionCollection, a_cancelToken, IsMeAccount, UserGuid, Mailbox);
                //---
            }
            catch (Exception e)
            {

                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Runs exactly the requested operation. Udef, or any value not listed in the switch,
        /// leaves the switch and returns false.
        /// </summary>
        protected bool subscribeUserBySubscribeType(CalendarSubscriptionCollection a_subscriptionCollection, CancellationToken? a_cancelToken, SubscribeMailboxType subscribeType)
        {
            Logger.INFO(() => $"try to subscribe user with given subscribeType{subscribeType}");

            try
            {
                switch (subscribeType)
                {
                    case SubscribeMailboxType.CreateSubscriptionAndAddMailbox:
                        {
                            return createSubscriptionAndAddMailbox(a_subscriptionCollection, a_cancelToken, IsMeAccount, UserGuid, Mailbox);
                        }
                    case SubscribeMailboxType.CreateSubscriptionForMailbox:
                        { 
                            // 2. createSubscription : construct mailbox without subscriptionId provided
                            // 2.1 no existsing mail box
                            GraphUser userData = a_subscriptionCollection.FindCalendarUser(UserGuid);
                            // A user missing from the collection gives null here, which
                            // createSubscriptionForMailbox turns into false.
                            return createSubscriptionForMailbox(a_subscriptionCollection, a_cancelToken, userData);
                        }
                    case SubscribeMailboxType.UpdateSubscription:
                        {
                            var subscriptionUser = a_subscriptionCollection.FindCalendarUserEx(SubscriptionId);
                            // Uses the task's own subscription id to find both the user and the
                            // subscription to renew.
                            return updateSubscription(a_subscriptionCollection, a_cancelToken, subscriptionUser.Item1, subscriptionUser.Item2);
                        }

                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// update graph subscription and subscription collection
        /// </summary>
        /// <param name="a_subscriptionCollection"></param>
        /// <param name="a_cancelToken"></param>
        /// <param name="a_userData"></param>
        /// <param name="a_subs"></param>
        /// <returns></returns>
        protected bool updateSubscription(CalendarSubscriptionCollection a_subscriptionCollection, CancellationToken? a_cancelToken, GraphUser a_userData, Subscription a_subs)
        {
            // ---
            if (null == a_userData)
            {
                return false;
            }
            // Mailbox data that fails IsMailboxDataValid is refused before any Graph call.
            if (!a_userData.IsMailboxDataValid())
            {
                return false;
            }
            if(null == a_subs)
            {
                return false;
            }
            // ---
            string userUpn = a_userData.Account;
            string email = a_userData.Mail;
            ATGuid userGuid = a_userData.UserGuid;
            // The id comes from the subscription object passed in, not from the task's stored
            // subscription id.
            string subscriptionID = a_subs.Id;
            try
            {
                // Graph is called first, so the collection changes only after Graph has accepted
                // the renewal.
                Subscription retSubs = Subscriptions.Update(GetServiceClient(), subscriptionID, a_cancelToken, Logger);
                if (null == retSubs)
                {
                    Logger.WARNING(() => "updateSubscription() failed. Unable to update graph subscription for " + email);
                    return false;
                }
                else
                {
                    // Stores the subscription object that Graph returned, not a_subs, on the
                    // mailbox found by user guid.
                    var ret = a_subscriptionCollection.UpdateMailbox(userGuid, retSubs);
                    if (!ret)
                    {
                        Logger.WARNING(() => "updateSubscription() failed. Unable to update subscription collection for " + email + ".");
                    }
                    return ret;
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// create subscription by given mail box data.
        /// </summary>
        /// <param name="a_subscriptionCollection"></param>
        /// <param name="a_cancelToken"></param>
        /// <param name="a_userData"></param>
        /// <returns></returns>
        protected bool createSubscriptionForMailbox(CalendarSubscriptionCollection a_subscriptionCollection, CancellationToken? a_cancelToken,
            GraphUser a_userData)
        {
            // Works only on a user that is already in the collection; the collection entry is
            // updated, not added.
            if (null == a_userData)
            {
                return false;
            }
            if (!a_userData.IsMailboxDataValid())
            {
                return false;
            }
            string userUpn = a_userData.Account;
            string email = a_userData.Mail;
            ATGuid userGuid = a_userData.UserGuid;
            try
            {
                // Subscribes by the user's Account value, whereas createSubscriptionAndAddMailbox
                // subscribes by mail address.
                var retSubs = Subscriptions.Create(GetServiceClient(), userUpn, a_cancelToken, Logger);
                if (null == retSubs)
                {
                    Logger.WARNING(() => "createSubscriptionForMailbox() failed. Unable to create graph subscription for " + email);
                    return false;
                }
                else
                {
                    // UpdateMailbox attaches the new subscription to the existing mailbox entry
                    // for this guid. A false result is logged and returned as the task result.
                    var ret = a_subscriptionCollection.UpdateMailbox(userGuid, retSubs);
                    if (!ret)
                    {
                        Logger.WARNING(() => "createSubscriptionForMailbox() failed. Unable to update subscription for " + email + ".");
                    }
                    return ret;
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// create subscription and add it to subscribption collection
        /// </summary>
        /// <param name="a_subscriptionCollection"></param>
        /// <param name="a_cancelToken"></param>
        /// <param name="a_isMeAccount"></param>
        /// <param name="a_userGuid"></param>
        /// <param name="a_email"></param>
        /// <returns></returns>
        protected bool createSubscriptionAndAddMailbox(CalendarSubscriptionCollection a_subscriptionCollection, CancellationToken? a_cancelToken, 
            bool a_isMeAccount, ATGuid a_userGuid, string a_email)
        {
            // Uses IsNullOrEmpty, so a whitespace-only address passes this guard, though the
            // factory refuses such an address before it gets here.
            if (ATGuid.EmptyGuid() == a_userGuid)
            {
                return false;
            }
            if(string.IsNullOrEmpty(a_email))
            {
                return false;
            }
            try
            {
                Subscription retSubs = Subscriptions.Create(GetServiceClient(), a_email, a_cancelToken, Logger);
                if (null == retSubs)
                {
                    Logger.WARNING(() => "createSubscriptionAndAddMailbox() failed. Unable to create graph subscription for " + a_email);
                    return false;
                }
                else
                {
                    // The mailbox is built with its subscription already set, so the collection
                    // receives it complete in one AddMailbox call.
                    GraphMailbox mbox = new GraphMailbox(a_userGuid, a_isMeAccount)
                    {
                        Mail = a_email,
                        Subscription = retSubs
                    };
                    bool addSuccessful = a_subscriptionCollection.AddMailbox(mbox);
                    if (!addSuccessful)
                    {
                        Logger.WARNING(() => "createSubscriptionAndAddMailbox() failed. Unable to add " + a_email + " to mailbox list.");
                    }
                    return addSuccessful;
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Deletes the Graph subscription when one is given, then releases the user's mailbox from
        /// the collection. Returns true unless an exception is thrown.
        /// </summary>
        protected bool deleteSubscription(CalendarSubscriptionCollection a_subscriptionCollection, Subscription subs, ATGuid a_userGuid)
        {
            //---
            try
            {
                if (null != subs)
                {
                    // The boolean result of the delete is not checked, so the mailbox is released
                    // whether or not Graph reports success.
                    deleteGraphSubscription(subs.Id);
                }
                //---
                a_subscriptionCollection.ReleaseMailbox(a_userGuid);
                //---
                return true;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Unlike the operations above, these three helpers take the task's CancelToken property
        /// instead of a token parameter.
        /// </summary>
        protected Subscription createGraphSubscription(string a_emailOrAccount)
        {
            return Subscriptions.Create(GetServiceClient(), a_emailOrAccount, CancelToken, Logger);
        }

        protected Subscription updateGraphSubscription(string a_subscriptionId)
        {
            return Subscriptions.Update(GetServiceClient(), a_subscriptionId, CancelToken, Logger);
        }

        protected bool deleteGraphSubscription(string a_subscriptionId)
        {
            return Subscriptions.Delete(GetServiceClient(), a_subscriptionId, CancelToken, Logger);
        }

        /// <summary>
        /// Looks up by subscription id first, then by user guid when there is no id or the id
        /// matched nothing. Returns null on a null collection, on no match, or on a logged
        /// exception.
        /// </summary>
        protected GraphMailbox tryReleaseMailbox(CalendarSubscriptionCollection a_calendarSubscriptions)
        {
            var cal = a_calendarSubscriptions;
            if (null == cal)
            {
                return null;
            }
            //---
            try
            {
                GraphMailbox mbox = null;
                // 1.1 try get via subscription id
                if (TryGetSubscriptionId(out string subscriptionId))
                {
                    mbox = cal.ReleaseMailbox(subscriptionId);
                }
                if (null == mbox) // 1.2. try get via user guid
                {
                    mbox = cal.ReleaseMailbox(UserGuid);
                }
                return mbox;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Follows the same two-step lookup as tryReleaseMailbox, but releases the stored
        /// subscription instead of the whole mailbox.
        /// </summary>
        protected Subscription tryReleaseSubscription(CalendarSubscriptionCollection a_calendarSubscriptions)
        {
            var cal = a_calendarSubscriptions;
            if (null == cal)
            {
                return null;
            }
            //---
            try
            {
                Subscription subs = null;
                // 1.1 try get via subscription id
                if (TryGetSubscriptionId(out string subscriptionId))
                {
                    subs = cal.ReleaseSubscription(subscriptionId);
                }
                if (null == subs) // 1.2. try get via user guid
                {
                    subs = cal.ReleaseSubscription(UserGuid);
                }
                return subs;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Function class to create, update, and delete subscriptions
        /// </summary>
        public class Subscriptions : GraphSubscriptionFunctions
        {
            /// <summary>
            /// delete a graph service subscription
            /// </summary>
            /// <param name="a_subscriptionId"></param>
            /// <param name="a_cancelToken"></param>
            /// <returns>false if fails</returns>
            public static bool Delete(GraphServiceClient a_graphClient, string a_subscriptionId, CancellationToken? a_cancelToken, IATLog a_log = null)
            {
                // Each member passes its arguments unchanged to the inherited
                // GraphSubscriptionFunctions method, so callers can reach these calls through this
                // nested type.
                return DeleteGraphSubscription(a_graphClient, a_subscriptionId, a_cancelToken, a_log);
            }

            /// <summary>
            /// Batch form that deletes every id in the list through one call.
            /// </summary>
            public static bool Delete(GraphServiceClient a_graphClient, System.Collections.Generic.List<string> a_subscriptionIds, CancellationToken? a_cancelToken, IATLog a_log = null)
            {
                return DeleteGraphSubscriptions(a_graphClient, a_subscriptionIds, a_cancelToken, a_log);
            }


            /// <summary>
            /// Batch form that takes a page of subscriptions as returned by GetSubscriptionPage.
            /// </summary>
            public static bool Delete(GraphServiceClient a_graphClient, IGraphServiceSubscriptionsCollectionPage subscriptions, CancellationToken? a_cancelToken, IATLog a_log = null)
            {
                return DeleteGraphSubscriptions(a_graphClient, subscriptions, a_cancelToken, a_log);
            }

            //---

            public static IGraphServiceSubscriptionsCollectionPage GetSubscriptionPage(GraphServiceClient a_graphClient, CancellationToken? a_cancelToken, IATLog a_log = null)
            {
                // Returns one page of the subscriptions visible to the client; its result fits the
                // page-based Delete overload.
                return GetGraphSubscriptionPage(a_graphClient, a_cancelToken, a_log);
            }

            //---

            /// <summary>
            /// update a subscription and returns it with the new expiration date
            /// </summary>
            /// <param name="a_graphClient">client to update for</param>
            /// <param name="a_subscription2Update">subscription to update</param>
            /// <returns>updated subscription</returns>
            public static Subscription Update(GraphServiceClient a_graphClient, Subscription a_subscription2Update, CancellationToken? a_cancelToken, IATLog a_log = null)
            {
                // Takes a subscription object; the other overload takes only its id, which is the
                // one updateSubscription uses.
                return UpdateGraphSubscription(a_graphClient, a_subscription2Update, a_cancelToken, a_log);
            }

            /// <summary>
            /// update a subscription and returns it with the new expiration date
            /// </summary>
            /// <param name="a_graphClient">client to update for</param>
            /// <param name="a_subscriptionId">id of the subscription to update</param>
            /// <returns>updated subscription</returns>
            public static Subscription Update(GraphServiceClient a_graphClient, string a_subscriptionId, CancellationToken? a_cancelToken, IATLog a_log = null)
            {
                return UpdateGraphSubscription(a_graphClient, a_subscriptionId, a_cancelToken, a_log);
            }
            //---

            /// <summary>
            /// create a new subscription to listen for calendar changes (events) on the users calendar
            /// </summary>
            /// <param name="a_mailAddr">mail addr for which to subscribe</param>
            /// <returns></returns>
            public static Subscription Create(GraphServiceClient a_graphClient, string a_mailAddr, CancellationToken? a_cancelToken, IATLog a_log = null)
            {
                // Both create paths in this class go through here, with either an Account value or
                // a mail address as a_mailAddr.
                return CreateGraphSubscription(a_graphClient, a_mailAddr, a_cancelToken, a_log);
            }

            public static bool UpdateOrCreateSubscription(GraphServiceClient a_graphClient, CancellationToken? a_cancelToken, 
                IGraphSubscriptionCollection a_subscriptionCollection, GraphMailbox a_mbox, IATLog a_log = null)
            {
                // Forwards to the library routine that works on a generic
                // IGraphSubscriptionCollection and a mailbox, not on
                // CalendarSubscriptionCollection directly.
                return UpdateOrCreateGraphSubscription(a_graphClient, a_cancelToken, a_subscriptionCollection, a_mbox, a_log);
            }
        }
    }
}
