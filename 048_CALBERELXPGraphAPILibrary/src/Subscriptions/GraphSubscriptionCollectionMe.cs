/*
 * Keeps the Graph subscriptions and mailbox state of the application user in one
 * GraphMeSubscription instance and exposes lookups, updates and removals on it through
 * IGraphSubscriptionCollection. Most public methods turn their key, a user guid or a Graph
 * subscription id, into a predicate on GraphMailbox (HasUserGuid or HasSubscriptionId) and hand it
 * with Logger to m_subscription, so the matching itself happens in GraphMeSubscription. Only
 * Unsubscribe and the protected Safe helpers talk to Graph: Unsubscribe first obtains the
 * subscription through ReleaseSubscription and then deletes it remotely with the client from
 * GetServiceClient.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Authorization;
using CALBEREL.XPGraphAPILibrary.Delta;
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;

namespace CALBEREL.XPGraphAPILibrary.Subscriptions
{
    /// <summary>
    /// Collection of all connected mailboxes/Graph subscriptions of the
    /// application user.
    /// The collection is implemented with search and list functions
    /// and implements IGraphSubscriptionCollection for client applications.
    /// </summary>
    public class GraphSubscriptionCollectionMe : GraphSubscriptionFunctions, IGraphSubscriptionCollection
    {
        public GraphSubscriptionCollectionMe(IATLog a_logger = null)
        {
            // A null logger falls back to Log.GraphAPI, so Logger below normally returns m_logger.
            m_logger = a_logger;
            if (m_logger == null)
                m_logger = Log.GraphAPI;
        }

        public bool IsMeAccount(ATGuid a_userGuid)
        {
            // Both IsMeAccount overloads pass the key itself to m_subscription instead of building
            // a predicate.
            return m_subscription.HasAccount(a_userGuid, Logger);
        }

        public bool IsMeAccount(string a_subscriptionId)
        {
            return m_subscription.HasAccount(a_subscriptionId, Logger);
        }

        public GraphMailbox FindMeMailbox()
        {
            return m_subscription.GetMailbox(Logger);
        }

        public (ATGuid userGuid, string email, string pid)? FindMeAccount()
        {
            return m_subscription.TryGetAccountValues(Logger);
        }

        public (ATGuid userGuid, string email, string pid, Subscription subscription)? FindMeAccountEx()
        {
            return m_subscription.TryGetAccountValuesEx(Logger);
        }

        public GraphMailbox FindFirstMailbox(Func<GraphMailbox, bool> a_fnSearchCriteria)
        {
            return m_subscription.GetMailbox(a_fnSearchCriteria, Logger);
        }

        public object FindMailboxObject(ATGuid a_guid, Func<object, object> a_fnConvert, IATLog a_log = null)
        {
            // Matches by user guid; the object returned and its conversion come from
            // GetMailboxObject and a_fnConvert. The log passed is the caller's a_log, which may be
            // null, not Logger.
            return m_subscription.GetMailboxObject
                (mbox => mbox.HasUserGuid(a_guid),
                a_fnConvert,
                a_log
                );
        }

        public (ATGuid userGuid, string email, string pid)? FindAccount(ATGuid a_userGuid)
        {
            // Same lookups as FindMeAccount and FindMailbox but filtered by the given key; the Ex
            // variants also return the stored Subscription.
            return m_subscription.TryGetAccountValues(mbox => mbox.HasUserGuid(a_userGuid), Logger);
        }

        public (ATGuid userGuid, string email, string pid)? FindAccount(string a_subscriptionId)
        {
            return m_subscription.TryGetAccountValues(mbox => mbox.HasSubscriptionId(a_subscriptionId), Logger);
        }

        public (ATGuid userGuid, string email, string pid, Subscription subscription)? FindAccountEx(ATGuid a_userGuid)
        {
            return m_subscription.TryGetAccountValuesEx(mbox => mbox.HasUserGuid(a_userGuid), Logger);
        }

        public (ATGuid userGuid, string email, string pid, Subscription subscription)? FindAccountEx(string a_subscriptionId)
        {
            return m_subscription.TryGetAccountValuesEx(mbox => mbox.HasSubscriptionId(a_subscriptionId), Logger);
        }

        public GraphMailbox FindMailbox(ATGuid a_guid)
        {
            return m_subscription.GetMailbox(mbox => mbox.HasUserGuid(a_guid), Logger);
        }

        public GraphMailbox FindMailbox(string a_subscriptionId)
        {
            return m_subscription.GetMailbox(mbox => mbox.HasSubscriptionId(a_subscriptionId), Logger);
        }

        public ATGuid? FindUser(string a_subscriptionId)
        {
            return m_subscription.GetUserGuid(mbox => mbox.HasSubscriptionId(a_subscriptionId), Logger);
        }

        public string FindEmail(ATGuid a_guid)
        {
            return m_subscription.GetEmail(mbox => mbox.HasUserGuid(a_guid), Logger);
        }

        public GraphMailbox ReleaseMailbox(ATGuid a_userGuid)
        {
            return m_subscription.ReleaseMailbox(mbox => mbox.HasUserGuid(a_userGuid), Logger);
        }

        public GraphMailbox ReleaseMailbox(string a_subscriptionId)
        {
            return m_subscription.ReleaseMailbox(mbox => mbox.HasSubscriptionId(a_subscriptionId), Logger);
        }

        /// <summary>
        /// Closing (removes) a mailbox from the list.
        /// </summary>
        /// <param name="a_userGuid">the user guid (user of local phone account)</param>
        /// <param name="a_fnDeleteSubscription">an optional delegate which deletes the subscription at Graph</param>
        /// <returns>success or fail</returns>
        public bool CloseMailbox(ATGuid a_userGuid, Func<GraphMailbox, bool> a_fnDeleteSubscription)
        {
            // The optional delegate is passed unchanged to GraphMeSubscription.DeleteMailbox
            // together with the guid predicate.
            return m_subscription.DeleteMailbox(mbox => mbox.HasUserGuid(a_userGuid), a_fnDeleteSubscription, Logger);
        }

        public bool CloseMailbox(string a_subscriptionId, Func<GraphMailbox, bool> a_fnDeleteSubscription)
        {
            return m_subscription.DeleteMailbox(mbox => mbox.HasSubscriptionId(a_subscriptionId), a_fnDeleteSubscription, Logger);
        }

        /// <summary>
        /// Updates an existing mailbox in the collection. The specified mailbox information is updated.
        /// </summary>
        /// <param name="a_userGuid"> the user guid (user of local phone account) </param>
        /// <param name="a_subscription"> the (graph connection) subscription </param>
        /// <param name="a_allowClear"> false -> do not allow subscription==null </param>
        /// <returns>success or fail</returns>
        public bool UpdateMailbox(ATGuid a_userGuid, Subscription a_subscription, bool a_allowClear)
        {
            // With a_allowClear false a null subscription is refused here, before m_subscription
            // is touched; with true, null is passed on unchanged to AddUpdateOrClearSubscription.
            if (!a_allowClear && a_subscription == null)
                return false;

            return m_subscription.AddUpdateOrClearSubscription
                (mbox => mbox.HasUserGuid(a_userGuid),
                 a_subscription,
                 Logger
                );
        }

        public bool UpdateMailbox(ATGuid a_userGuid, Subscription a_subscription)
        {
            // This overload and SetSubscription both pass true, so they let a null subscription
            // through.
            return UpdateMailbox(a_userGuid, a_subscription, true);
        }

        public bool Unsubscribe(ATGuid a_userGuid, CancellationToken? a_cancelToken)
        {
            try
            {
                // The subscription is released locally before the Graph call, so a later Graph
                // failure returns false after the release has already happened. A null release
                // result means there is nothing to delete at Graph and counts as success.
                Subscription subscription = ReleaseSubscription(a_userGuid);
                if (subscription == null)
                    return true;

                return DeleteGraphSubscriptionSafe(subscription, a_cancelToken);
            }
            catch (Exception ex)
            {
                // Exceptions from the release are logged and reported as false;
                // DeleteGraphSubscriptionSafe catches its own.
                Logger.ERROR(ex);
            }

            return false;
        }

        public bool Unsubscribe(string a_subscriptionId, CancellationToken? a_cancelToken)
        {
            try
            {
                Subscription subscription = ReleaseSubscription(a_subscriptionId);
                if (subscription == null)
                    return true;

                return DeleteGraphSubscriptionSafe(subscription, a_cancelToken);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return false;
        }

        public bool ForEachMailbox(Func<GraphMailbox, bool> a_handlerFunc)
        {
            Func<GraphMailbox, bool> fnHandler = a_handlerFunc;
            // A null handler returns false without visiting any mailbox.
            if (fnHandler == null)
                return false;

            return m_subscription.ForEachMailbox(fnHandler, Logger);
        }

        public bool ForEachSubscription(Func<GraphMailbox, bool> a_handlerFunc)
        {
            Func<GraphMailbox, bool> fnHandler = a_handlerFunc;
            if (fnHandler == null)
                return false;

            return m_subscription.ForEachSubscription(fnHandler, Logger);
        }

        public bool ContainsSubscription(string a_subscriptionId)
        {
            return m_subscription.ContainsSubscription(a_subscriptionId, Logger);
        }

        public bool SetSubscription(ATGuid a_userGuid, Subscription subs)
        {
            return UpdateMailbox(a_userGuid, subs, true);
        }

        public void SetDeltaQueryState(ATGuid a_userGuid, GraphDeltaQueryState a_state)
        {
            m_subscription.SetDeltaQueryState(a_userGuid, a_state, Logger);
        }

        public bool MakeMailboxCall(ATGuid a_userGuid, Func<GraphMailbox, bool> a_handlerFunc)
        {
            return m_subscription.MakeMailboxCall(a_userGuid, a_handlerFunc, Logger);
        }

        public void SetDeltaState(ATGuid a_userGuid, Func<GraphDeltaState, GraphDeltaState> a_handlerFunc)
        {
            m_subscription.SetDeltaState(a_userGuid, a_handlerFunc, Logger);
        }

        // ----------------------------------------------------------------------

        public Subscription ReleaseSubscription(ATGuid a_userGuid)
        {
            return m_subscription.ReleaseSubscription(mbox => mbox.HasUserGuid(a_userGuid), Logger);
        }

        public Subscription ReleaseSubscription(string a_subscriptionId)
        {
            return m_subscription.ReleaseSubscription(mbox => mbox.HasSubscriptionId(a_subscriptionId), Logger);
        }

        public Dictionary<string, Subscription> ReleaseSubscriptions()
        {
            return m_subscription.ReleaseSubscriptions(Logger);
        }

        public Dictionary<string, Subscription> Clear()
        {
            return m_subscription.Clear(Logger);
        }

        // ----------------------------------------------------------------------
        protected virtual GraphMeSubscription getSubscriptions()
        {
            // Overridable accessor for the GraphMeSubscription store held by this collection.
            return m_subscription;
        }

        protected virtual GraphServiceClient GetServiceClient()
        {
            // The Safe helpers take their client from here, so a subclass can override it to
            // supply a different GraphServiceClient.
            return GraphClientManager.ServiceClient;
        }

        protected bool DeleteGraphSubscriptionSafe(Subscription a_subs, CancellationToken? a_cancelToken)
        {
            // A null subscription has nothing to delete and counts as success, matching
            // Unsubscribe's handling of a null release.
            if (a_subs == null)
                return true;

            try
            {
                string subsId = a_subs.Id;
                // Only the subscription id is sent; the cancel token and Logger are passed
                // through, and any exception, including one from GetServiceClient, is logged and
                // gives false.
                return DeleteGraphSubscription(GetServiceClient(), subsId, a_cancelToken, Logger);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return false;
        }

        protected Subscription UpdateGraphSubscriptionSafe(Subscription a_subs, CancellationToken? a_cancelToken)
        {
            // In both update overloads null means either missing input or a failure that was
            // logged.
            if (a_subs == null)
                return null;

            try
            {
                return UpdateGraphSubscription(GetServiceClient(), a_subs, a_cancelToken, Logger);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return null;
        }

        protected Subscription UpdateGraphSubscriptionSafe(string a_subsId, CancellationToken? a_cancelToken)
        {
            if (string.IsNullOrEmpty(a_subsId))
                return null;

            try
            {
                return UpdateGraphSubscription(GetServiceClient(), a_subsId, a_cancelToken, Logger);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return null;
        }

        protected IATLog Logger
        {
            get { return m_logger ?? Log.GraphAPI; }
        }

        // ----------------------------------------------------------------------
        private readonly IATLog m_logger;
        protected readonly object m_lock = new object();
        /// <summary>
        /// Readonly, so the same store is shared by every call on this collection for its whole
        /// lifetime.
        /// </summary>
        protected readonly GraphMeSubscription m_subscription = new GraphMeSubscription();
    }
}
