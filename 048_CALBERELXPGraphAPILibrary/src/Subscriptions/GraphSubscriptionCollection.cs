using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Authorization;
using CALBEREL.XPGraphAPILibrary.Delta;
using CALBEREL.XPGraphAPILibrary.Graph;
using static CALBEREL.XPGraphAPILibrary.Subscriptions.GraphSubscriptionFunctions;

namespace CALBEREL.XPGraphAPILibrary.Subscriptions
{
    /// <summary>
    /// Provides access to the XPGraphAPILibrary's subscription collection. If no log handler is provided
    /// in the named parameter 'a_logger' the class uses its own predefined logger Log.GraphAPI which logs
    /// to the default CALBEREL log file.
    /// Note that the class GraphSubscriptionCollection inherits also from GraphSubscriptionFunctions.
    /// </summary>

    public class GraphSubscriptionCollection : GraphSubscriptionFunctions, IGraphSubscriptionCollection
    {
        /// <summary>
        /// Always non-null after construction: the constructor substitutes Log.GraphAPI when no
        /// logger is passed, so every Logger call below has a target.
        /// </summary>
        private readonly IATLog m_logger;
        /// <summary>
        /// Not taken by any method shown here; each call is passed straight to m_subscriptions, so
        /// any locking across calls is left to GraphSubscriptions.
        /// </summary>
        protected readonly object m_lock = new object();
        /// <summary>
        /// The only store of mailboxes and subscriptions; every public method of this class
        /// forwards to it, passing Logger for its error reporting.
        /// </summary>
        protected readonly GraphSubscriptions m_subscriptions = new GraphSubscriptions();

        /// <summary>
        /// Prepares the XPGraphAPILibrary hosted mail subscription collection using the specified
        /// logger or the default XPGraphAPILibrary logger.
        /// </summary>
        /// <param name="a_logger">The logger instance to log all subscription operations with.</param>

        public GraphSubscriptionCollection(IATLog a_logger = null)
        {
            // Keeping a caller's logger here lets one collection write to a separate log while
            // other instances share Log.GraphAPI.
            m_logger = a_logger;
            if (m_logger == null)
                m_logger = Log.GraphAPI;
        }

        /// <summary>
        /// Returns TRUE if the subscription is for the 'me' MS Graph API user.
        /// </summary>
        /// <param name="a_userGuid">The xDbContext user guid instance.</param>

        public bool IsMeAccount(ATGuid a_userGuid)
        {
            return m_subscriptions.HasMeAccount(a_userGuid, Logger);
        }

        /// <summary>
        /// Returns TRUE if the subscription is for the 'me' MS Graph API user.
        /// </summary>
        /// <param name="a_subscriptionId">The MS Graph API subscription to check for.</param>

        public bool IsMeAccount(string a_subscriptionId)
        {
            return m_subscriptions.HasMeAccount(a_subscriptionId, Logger);
        }

        /// <summary>
        /// Returns the mailbox of the 'me' MS Graph API user. This means that this
        /// mailbox returns the MS Graph API address '/me'.
        /// </summary>

        public GraphMailbox FindMeMailbox()
        {
            return m_subscriptions.FindMeMailbox(Logger);
        }

        /// <summary>
        /// Tries to get the account values for the MS Graph API 'me' user. This means that this user's
        /// mailbox returns the MS Graph API address '/me'. The method returns in the named parameter
        /// 'a_userGuid' the internal xDbContext user guid instance, in 'a_email' the email address of
        /// this user and in 'a_subscriptionId' the graph subscription id.
        /// </summary>

        public (ATGuid a_userGuid,
                string a_email,
                string a_subscriptionId)? FindMeAccount()
        {
            return m_subscriptions.TryGetMeAccountValues(Logger);
        }

        /// <summary>
        /// Tries to get the account values for the MS Graph API 'me' user. This means that this user's
        /// mailbox returns the MS Graph API address '/me'. The method returns in the named parameter
        /// 'a_userGuid' the internal xDbContext user guid instance, in 'a_email' the email address of
        /// this user, in 'a_subscriptionId' the graph subscription id and in 'subs' the subscription.
        /// </summary>

        public (ATGuid a_userGuid,
                string a_email,
                string a_subscriptionId,
                Subscription subs)? FindMeAccountEx()
        {
            return m_subscriptions.TryGetMeAccountValuesEx(Logger);
        }

        /// <summary>
        /// Locates the FIRST mailbox (and the subscription) in this ordered collection which meets
        /// the named parameter 'a_fnSearchCriteria'.
        /// </summary>
        /// <param name="a_fnSearchCriteria">The callback function which checks if the function parameter
        /// is the requested subscription or not.</param>

        public GraphMailbox FindFirstMailbox(Func<GraphMailbox, bool> a_fnSearchCriteria)
        {
            return m_subscriptions.FindFirstMailbox(a_fnSearchCriteria, Logger);
        }

        /// <summary>
        /// Converts the filter query for the specified mailbox and invokes the 'a_fnConvert'
        /// function to convert this query to another database object type.
        /// Note that the object type depends on the 'a_fnConvert' callback function.
        /// </summary>
        /// <param name="a_guid">The xDbContext user guid instance to locate the mailbox filter query.</param>
        /// <param name="a_log">The logger instance to trace internal code operations or NULL to
        /// trace to the standard calberel log file.</param>

        public object FindMailboxObject(ATGuid              a_guid,
                                        Func<object, object> a_fnConvert,
                                        IATLog              a_log = null)
        {
            // Passes the caller's a_log through unchanged, so when it is null the instance logger
            // is not used as a fallback.
            return m_subscriptions.FindMailboxObject(a_guid, a_fnConvert, a_log);
        }

        /// <summary>
        /// Locates the Atlas account values from the MS Graph API subscription collection which are:
        /// 'a_userGuid': the xDbContext user guid to returns the email address of the found user access
        /// with,
        /// 'a_email': the email address of the subscription, and
        /// 'a_subscriptionId': the MS Graph API subscription id of the subscription.
        /// </summary>
        /// <param name="a_userGuid">The xDbContext user guid.</param>

        public (ATGuid a_userGuid,
                string a_email,
                string a_subscriptionId)? FindAccount(ATGuid a_userGuid)
        {
            // Passes null instead of Logger, unlike the other lookups, so errors inside this
            // lookup are not written to this instance's logger.
            return m_subscriptions.TryGetAccountValues(a_userGuid, null);
        }

        /// <summary>
        /// Locates the Atlas account values from the MS Graph API subscription collection which are:
        /// 'a_userGuid': the xDbContext user guid to returns the email address of the found user access
        /// with,
        /// 'a_email': the email address of the subscription, and
        /// 'a_subscriptionId': the MS Graph API subscription id of the subscription.
        /// </summary>
        /// <param name="a_subscriptionId">The MS Graph API subscription id of the subscription.</param>

        public (ATGuid a_userGuid,
                string a_email,
                string a_subscriptionId)? FindAccount(string a_subscriptionId)
        {
            // Same null logger as the user guid overload, so failures here are also not sent to
            // this instance's logger.
            return m_subscriptions.TryGetAccountValues(a_subscriptionId, null);
        }

        /// <summary>
        /// Locates the Atlas account values from the MS Graph API subscription collection which are:
        /// 'a_userGuid': the xDbContext user guid to returns the email address of the found user access
        /// with,
        /// 'a_email': the email address of the subscription, and
        /// 'a_subscriptionId': the MS Graph API subscription id of the subscription.
        /// </summary>
        /// <param name="a_userGuid">The xDbContext user guid.</param>

        public (ATGuid a_userGuid,
                string a_email,
                string a_subscriptionId,
                Subscription subs)? FindAccountEx(ATGuid a_userGuid)
        {
            // Uses a null logger like FindAccount; the extra Subscription element lets callers
            // read expiry or resource without a second lookup.
            return m_subscriptions.TryGetAccountValuesEx(a_userGuid, null);
        }

        /// <summary>
        /// Locates the Atlas account values from the MS Graph API subscription collection which are:
        /// 'a_userGuid': the xDbContext user guid to returns the email address of the found user access
        /// with,
        /// 'a_email': the email address of the subscription, and
        /// 'a_subscriptionId': the MS Graph API subscription id of the subscription.
        /// </summary>
        /// <param name="a_subscriptionId">The MS Graph API subscription id of the subscription.</param>

        public (ATGuid a_userGuid,
                string a_email,
                string a_subscriptionId,
                Subscription subs)? FindAccountEx(string a_subscriptionId)
        {
            // Null logger as in the other FindAccount variants; a null result means the
            // subscription id is not registered.
            return m_subscriptions.TryGetAccountValuesEx(a_subscriptionId, null);
        }

        /// <summary>
        /// Locates a mailbox in this ordered collection by the specified mailbox guid. The function
        /// returns NULL if no matching mailbox can be found.
        /// </summary>
        /// <param name="a_guid">The ATGuid instance of the mailbox to locate.</param>

        public GraphMailbox FindMailbox(ATGuid a_guid)
        {
            return m_subscriptions.FindMailbox(a_guid, Logger);
        }

        /// <summary>
        /// Locates a mailbox in this ordered collection by the specified subscription id. The function
        /// returns NULL if no matching mailbox can be found.
        /// </summary>
        /// <param name="a_subscriptionId">The MS Graph API subscription id to locate the mailbox with.</param>

        public GraphMailbox FindMailbox(string a_subscriptionId)
        {
            return m_subscriptions.FindMailbox(a_subscriptionId, Logger);
        }

        /// <summary>
        /// Tries to locate the xDbContext user guid for the specified MS Graph API subscription id.
        /// </summary>
        /// <param name="a_subscriptionId">The MS Graph API subscription id to locate the mailbox with.</param>

        public ATGuid? FindUser(string a_subscriptionId)
        {
            return m_subscriptions.FindUser(a_subscriptionId, Logger);
        }

        /// <summary>
        /// Locates the e-Mail address of the specified user guid. The function returns NULL
        /// if no mailbox could be found for this user guid.
        /// </summary>
        /// <param name="a_guid">The ATGuid user guid to find the e-Mail address to.</param>

        public string FindEmail(ATGuid a_guid)
        {
            return m_subscriptions.FindUserEmail(a_guid, Logger);
        }

        /// <summary>
        /// Releases and returns the mailbox for the specified xDbContext user guid.
        /// </summary>
        /// <param name="a_userGuid">The xDbContext user guid instance.</param>

        public GraphMailbox ReleaseMailbox(ATGuid a_userGuid)
        {
            return m_subscriptions.ReleaseMailbox(a_userGuid, Logger);
        }

        /// <summary>
        /// Releases and returns the mailbox for the specified MS Graph API subscription id.
        /// </summary>
        /// <param name="a_subscriptionId">The MS Graph API subscription id instance.</param>

        public GraphMailbox ReleaseMailbox(string a_subscriptionId)
        {
            return m_subscriptions.ReleaseMailbox(a_subscriptionId, Logger);
        }

        /// <summary>
        /// Invokes the named function parameter 'a_fnDeleteSubscription' with the mailbox
        /// of the specified user to delete the subscription and the account reference.
        /// </summary>
        /// <param name="a_userGuid">The xDbContext user guid instance.</param>
        /// <param name="a_fnDeleteSubscription">The callback function to delete the subscription and
        /// deassign the mail account reference.</param>

        public bool CloseMailbox(ATGuid                       a_userGuid,
                                 Func<GraphMailbox, bool> a_fnDeleteSubscription)
        {
            return m_subscriptions.DeleteMailbox(a_userGuid, a_fnDeleteSubscription, Logger);
        }

        /// <summary>
        /// Invokes the named function parameter 'a_fnDeleteSubscription' with the mailbox
        /// of the specified subscription to delete the subscription and the account reference.
        /// </summary>
        /// <param name="a_subscriptionId">The MS Graph API subscription id instance.</param>
        /// <param name="a_fnDeleteSubscription">The callback function to delete the subscription and
        /// deassign the mail account reference.</param>

        public bool CloseMailbox(string                       a_subscriptionId,
                                 Func<GraphMailbox, bool> a_fnDeleteSubscription)
        {
            return m_subscriptions.DeleteMailbox(a_subscriptionId, a_fnDeleteSubscription, Logger);
        }

        /// <summary>
        /// Assigns the specified MS Graph API subscription to the account of the specified user guid
        /// in the subscription collection instance. If the named argument 'a_allowClear' is set to TRUE
        /// existing entries are cleared before, otherwise the subscription is added or updated.
        /// The function returns TRUE if the addition or update of subscription and account information
        /// was successful, otherwise the function returns FALSE.
        /// </summary>
        /// <param name="a_userGuid">The xDbContext guid instance of the user to assign the subscription
        /// to.</param>
        /// <param name="a_subscription">The MS Graph API subscription information to assign and access this
        /// user account mailbox with.</param>
        /// <param name="a_allowClear">If TRUE existing entries for this user account are cleared
        /// before the subscription is assigned.</param>

        public bool UpdateMailbox(ATGuid     a_userGuid,
                                  Subscription a_subscription,
                                  bool       a_allowClear)
        {
            // True goes through AddUpdateOrClearSubscription, which also clears the user's
            // existing entries; false only adds or updates them.
            if (a_allowClear) // delete existing entries first?
                return m_subscriptions.AddUpdateOrClearSubscription(a_userGuid, a_subscription, Logger);
            else
                return m_subscriptions.AddOrUpdateSubscription(a_userGuid, a_subscription, Logger);
        }

        /// <summary>
        /// Assigns the specified MS Graph API subscription to the account of the specified user guid
        /// in the subscription collection instance, clearing existing entries before. The function
        /// returns TRUE if the addition or update of subscription and account information was
        /// successful, otherwise the function returns FALSE.
        /// </summary>
        /// <param name="a_userGuid">The xDbContext guid instance of the user to assign the subscription
        /// to.</param>
        /// <param name="a_subscription">The MS Graph API subscription information to assign and access this
        /// user account mailbox with.</param>

        public bool UpdateMailbox(ATGuid     a_userGuid,
                                  Subscription a_subscription)
        {
            // The short overload always clears, so a user ends up with only the given subscription
            // and nothing left over.
            return UpdateMailbox(a_userGuid, a_subscription, true);
        }

        /// <summary>
        /// Deletes the MS Graph API subscription with the specified user guid instance from the Azure
        /// MS Graph API and releases the subscription from this collection. The function returns TRUE
        /// if no subscription is registered or if the API deletion was successful.
        /// This function uses the default MS Graph API service instance for the call.
        /// </summary>
        /// <param name="a_userGuid">The user guid instance to locate the subscription with.</param>
        /// <param name="a_cancelToken">The cancellation token for the MS Graph API call.</param>

        public bool Unsubscribe(ATGuid a_userGuid, CancellationToken? a_cancelToken)
        {
            // Any exception, including one thrown while releasing locally, is logged and reported
            // as false rather than passed to the caller.
            try
            {
                // The entry leaves the local collection before the Graph call, so if the delete
                // fails the subscription may still exist in the cloud with no local entry pointing
                // to it.
                var subsToRelease = ReleaseSubscription(a_userGuid);
                // Null means nothing is registered for the user, which counts as success because
                // there is nothing left to delete remotely.
                if (subsToRelease == null)
                    return true; // no subscription is registered for that user guid anymore!
                // Both the local release and the remote delete must succeed for true; a remote
                // failure returns false after the entry is already gone locally.
                return DeleteGraphSubscriptionSafe(subsToRelease, a_cancelToken);
            }
            catch(Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Deletes the MS Graph API subscription with the specified subscription id from the Azure
        /// MS Graph API and releases the subscription from this collection. The function returns TRUE
        /// if no subscription is registered or if the API deletion was successful.
        /// This function uses the default MS Graph API service instance for the call.
        /// </summary>
        /// <param name="a_subscriptionId">The MS Graph API subscription id to locate the subscription
        /// with.</param>
        /// <param name="a_cancelToken">The cancellation token for the MS Graph API call.</param>

        public bool Unsubscribe(string a_subscriptionId, CancellationToken? a_cancelToken)
        {
            // Same order as the user guid overload: release locally first, then delete in Graph,
            // with any exception logged and returned as false.
            try
            {
                // After this call the subscription id no longer resolves in this collection,
                // whether or not the Graph delete that follows works.
                var subsToRelease = ReleaseSubscription(a_subscriptionId);
                if (subsToRelease == null)
                    return true; // no subscription is registered for that subscription id anymore!
                return DeleteGraphSubscriptionSafe(subsToRelease, a_cancelToken);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Executes the specified callback function for each subscription (mail account) in this
        /// collection and passes this mail account to it. The function returns FALSE if the
        /// parameter value was not assigned.
        /// </summary>
        /// <param name="a_handlerFunc">The callback function to handle and access the mail account
        /// in this subscription queue.</param>

        public bool ForEachMailbox(Func<GraphMailbox, bool> a_handlerFunc)
        {
            // A null handler returns false without touching the collection, so false can mean
            // either a missing handler or a failure reported by the iteration.
            if (a_handlerFunc == null)
                return false;
            return m_subscriptions.ForEachMailbox(a_handlerFunc, Logger);
        }

        /// <summary>
        /// Executes the specified callback function for each subscription in this collection and
        /// passes its associated mailbox to it. The function returns FALSE if the parameter value
        /// was not assigned.
        /// </summary>
        /// <param name="a_handlerFunc">The callback function to handle and access the mail account
        /// in this subscription queue.</param>

        public bool ForEachSubscription(Func<GraphMailbox, bool> a_handlerFunc)
        {
            // Same null guard as ForEachMailbox; this one walks subscriptions instead of mailboxes
            // but hands each handler a GraphMailbox.
            if (a_handlerFunc == null)
                return false;
            return m_subscriptions.ForEachSubscription(a_handlerFunc, Logger);
        }

        /// <summary>
        /// Returns TRUE if the subscription with the named argument 'a_subscriptionId' exists in this
        /// ordered MS Graph API subscription account collection.
        /// </summary>
        /// <param name="a_subscriptionId">The MS Graph API subscription id instance.</param>

        public bool ContainsSubscription(string a_subscriptionId)
        {
            return m_subscriptions.ContainsSubscription(a_subscriptionId, Logger);
        }

        /// <summary>
        /// Adds the specified subscription instance to the collection of other subscription instances
        /// in this ordered collection. The function returns TRUE if the subscription was assigned.
        /// </summary>
        /// <param name="a_userGuid">The xDbContext user guid instance.</param>
        /// <param name="subs">The MS Graph API subscription instance to add.</param>

        public bool SetSubscription(ATGuid a_userGuid, Subscription subs)
        {
            // Always clears first, so this replaces every subscription held for the user instead
            // of adding to them.
            return UpdateMailbox(a_userGuid, subs, true);
        }

        /// <summary>
        /// Releases the specified subscription for the specified xDbContext user guid from this
        /// collection without deleting the subscription from MS Graph API.
        /// </summary>
        /// <param name="a_userGuid">The xDbContext user guid to locate the subscription to release
        /// for.</param>

        public Subscription ReleaseSubscription(ATGuid a_userGuid)
        {
            // Removes the entry locally only; the Graph subscription stays active until deleted
            // through Unsubscribe or DeleteGraphSubscriptionSafe.
            return m_subscriptions.ReleaseSubscription(a_userGuid, Logger);
        }

        /// <summary>
        /// Releases the specified subscription for the specified subscription id from this
        /// collection without deleting the subscription from MS Graph API.
        /// </summary>
        /// <param name="a_subscriptionId">The MS Graph API subscription id to locate the subscription
        /// to release for.</param>

        public Subscription ReleaseSubscription(string a_subscriptionId)
        {
            return m_subscriptions.ReleaseSubscription(a_subscriptionId, Logger);
        }

        /// <summary>
        /// Releases all subscription instances from the subscription collection and returns the
        /// collection of subscriptions to the caller of this function.
        /// </summary>
    
        public Dictionary<string, Subscription> ReleaseSubscriptions()
        {
            // Takes out every entry locally without deleting anything in Graph; the returned
            // dictionary is what callers can use to unsubscribe remotely.
            return m_subscriptions.ReleaseSubscriptions(Logger);
        }

        /// <summary>
        /// Clears the complete mail subscription collection and returns the subscription details
        /// in the returned dictionary to the caller.
        /// </summary>
    
        public Dictionary<string,Subscription> Clear()
        {
            return m_subscriptions.Clear(Logger);
        }

        /// <summary>
        /// Sets the delta query state for the specified xDbContext account.
        /// </summary>
        /// <param name="a_userGuid">User GUID to set the delta query state for.</param>
        /// <param name="a_state">The delta query state to set.</param>

        public void SetDeltaQueryState(ATGuid a_userGuid, GraphDeltaQueryState a_state)
        {
            m_subscriptions.SetDeltaQueryState(a_userGuid, a_state, Logger);
        }

        /// <summary>
        /// Sets the delta state for the specified xDbContext account through the specified
        /// handler function.
        /// </summary>
        /// <param name="a_userGuid">User GUID to set the delta state for.</param>
        /// <param name="a_handlerFunc">The function returning the delta state to set.</param>

        public void SetDeltaState(ATGuid a_userGuid, Func<GraphDeltaState, GraphDeltaState> a_handlerFunc)
        {
            m_subscriptions.SetDeltaState(a_userGuid, a_handlerFunc, Logger);
        }

        /// <summary>
        /// Invokes the specified handler function with the mailbox of the specified xDbContext
        /// user guid from this ordered subscription collection.
        /// </summary>

        public bool MakeMailboxCall(ATGuid a_userGuid, Func<GraphMailbox, bool> a_handlerFunc)
        {
            return m_subscriptions.MakeMailboxCall(a_userGuid, a_handlerFunc, Logger);
        }

        // ----------------------------------------------------------------------
        // private code section 
        // ----------------------------------------------------------------------

        protected GraphSubscriptions getSubscriptions()
        {
            return m_subscriptions;
        }

        /// <summary>
        /// Virtual so that a subclass can supply a different GraphServiceClient, for example one
        /// tied to another tenant or a test double, in place of the shared GraphClientManager
        /// client.
        /// </summary>
        protected virtual GraphServiceClient GetServiceClient()
        {
            return GraphClientManager.ServiceClient;
        }

        /// <summary>
        /// Returns true for a null subscription, matching Unsubscribe's rule that a missing
        /// subscription needs no remote delete.
        /// </summary>
        protected bool DeleteGraphSubscriptionSafe(Subscription        a_subs,
                                                   CancellationToken? a_cancelToken)
        {
           if (a_subs == null)
                return true;
            try
            {
                var subsId = a_subs.Id;
                // Errors are logged and turned into false, so callers never see an exception from
                // this Graph call.
                return DeleteGraphSubscription(GetServiceClient(), subsId, a_cancelToken, Logger);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Null input or any failure gives null, so a null result cannot tell "nothing to update"
        /// apart from a failed update.
        /// </summary>
        protected Subscription UpdateGraphSubscriptionSafe(Subscription      a_subs,
                                                           CancellationToken? a_cancelToken)
        {
            if (a_subs == null)
                return null;
            try
            {
                return UpdateGraphSubscription(GetServiceClient(), a_subs, a_cancelToken, Logger);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// An empty or null id returns null before any Graph call is made; exceptions are logged
        /// and also give null.
        /// </summary>
        protected Subscription UpdateGraphSubscriptionSafe(string             a_subsId,
                                                           CancellationToken? a_cancelToken)
        {
            if (string.IsNullOrEmpty(a_subsId))
                return null;
            try
            {
                return UpdateGraphSubscription(GetServiceClient(), a_subsId, a_cancelToken, Logger);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return null;
        }

        // ----------------------------------------------------------------------
        // private data section
        // ----------------------------------------------------------------------

        protected IATLog Logger
        {
            // The ?? fallback only matters if m_logger is somehow null, which the constructor does
            // not allow.
            get { return m_logger ?? Log.GraphAPI; }
        }
    }
}
