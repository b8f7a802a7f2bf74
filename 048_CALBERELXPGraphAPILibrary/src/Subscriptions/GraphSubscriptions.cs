/*
 * Keeps an in-memory registry of Graph mailboxes under two indexes that share the same
 * GraphMailbox instances. One maps user guid to mailbox; the other maps subscription id to the
 * mailbox that holds that subscription. A mailbox enters the guid index through AddMailbox and
 * only enters the id index once AddOrUpdateSubscription attaches a Subscription, so that call
 * fails for users not added first. Every public member takes m_lock and then calls a lowercase
 * helper that does not lock itself. Most failures are logged and returned as false or null rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Delta;
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;


namespace CALBEREL.XPGraphAPILibrary.Subscriptions
{
    /// <summary>
    /// The lowercase helpers read and write m_users and m_subscriptions without locking, so they
    /// must only run while the caller holds m_lock. The public wrappers guarantee this.
    /// </summary>
    public class GraphSubscriptions
    {

        /// <summary>
        /// Looks the user up in the guid index. The result is false for an empty guid, for a guid
        /// that is not registered, and for a registered mailbox whose IsMeUser is false.
        /// </summary>
        public bool HasMeAccount(ATGuid a_guid, IATLog a_log = null)
        {
            lock (m_lock)
            {
                var mbox = findMailbox(a_guid, a_log);
                if (null != mbox) { return mbox.IsMeUser; }
            }

            return false;
        }

        /// <summary>
        /// Looks up the subscription id index, so a mailbox that was added but has no subscription
        /// attached yet is not found and yields false.
        /// </summary>
        public bool HasMeAccount(string a_subscriptionId, IATLog a_log = null)
        {
            lock (m_lock)
            {
                GraphMailbox mbox = null;
                mbox = findSubscription(a_subscriptionId, a_log);
                if (null != mbox) { return mbox.IsMeUser; }
            }

            return false;
        }


        /// <summary>
        /// findMeMailbox returns the first IsMeUser mailbox that Dictionary enumeration yields, so
        /// if several are registered, which one answers is not fixed. The values are read inside
        /// the lock, and null means no such mailbox exists.
        /// </summary>
        public (ATGuid guid, string mail, string empl)? TryGetMeAccountValues(IATLog a_log = null)
        {
            lock (m_lock)
            {
                var mbox = findMeMailbox(a_log);
                if (null != mbox) { return mbox.GetAccountValues(); }
            }

            return (null);
        }

        /// <summary>
        /// Same scan as TryGetMeAccountValues, but also returns the mailbox's Subscription as
        /// produced by GetAccountValuesEx.
        /// </summary>
        public (ATGuid guid, string mail, string empl, Subscription sub)? TryGetMeAccountValuesEx(IATLog a_log = null)
        {
            lock (m_lock)
            {
                GraphMailbox mbox = null;
                mbox = findMeMailbox(a_log);
                if (null != mbox) { return mbox.GetAccountValuesEx(); }
            }

            return (null);
        }


        /// <summary>
        /// Guid lookup through m_users. Null covers an empty guid, an unknown user and a lookup
        /// that threw.
        /// </summary>
        public (ATGuid guid, string mail, string empl, Subscription sub)? TryGetAccountValuesEx(ATGuid a_guid, IATLog a_log = null)
        {
            lock (m_lock)
            {
                var mbox = findMailbox(a_guid, a_log);
                if (null != mbox) { return mbox.GetAccountValuesEx(); }
            }

            return (null);
        }

        /// <summary>
        /// Subscription id lookup through m_subscriptions. Null or empty ids return null without
        /// touching the dictionary.
        /// </summary>
        public (ATGuid guid, string mail, string empl, Subscription sub)? TryGetAccountValuesEx(string a_subscriptionId, IATLog a_log = null)
        {
            lock (m_lock)
            {
                GraphMailbox mbox = null;
                mbox = findSubscription(a_subscriptionId, a_log);
                if (null != mbox) { return mbox.GetAccountValuesEx(); }
            }

            return (null);
        }

        /// <summary>
        /// Guid-keyed variant that returns only the three account values, with no Subscription.
        /// </summary>
        public (ATGuid guid, string mail, string empl)? TryGetAccountValues(ATGuid a_guid, IATLog a_log = null)
        {
            lock (m_lock)
            {
                var mbox = findMailbox(a_guid, a_log);
                if (null != mbox) { return mbox.GetAccountValues(); }
            }

            return (null);
        }

        /// <summary>
        /// Id-keyed variant that returns only the three account values. It finds only mailboxes
        /// whose subscription is indexed.
        /// </summary>
        public (ATGuid guid, string mail, string empl)? TryGetAccountValues(string a_subscriptionId, IATLog a_log = null)
        {
            lock (m_lock)
            {
                GraphMailbox mbox = null;
                mbox = findSubscription(a_subscriptionId, a_log);
                if (null != mbox) { return mbox.GetAccountValues(); }
            }

            return (null);
        }

        /// <summary>
        /// The predicate is evaluated against the stored mailboxes in m_users while the lock is
        /// held. The caller receives the result of Clone, not the stored reference. A null
        /// predicate, no match, or a predicate that throws (logged by findFirstMailbox) all give
        /// null.
        /// </summary>
        public GraphMailbox FindFirstMailbox(Func<GraphMailbox, bool> a_searchCriteriaFunc, IATLog a_log = null)
        {
            lock (m_lock)
            {
                var mbox = findFirstMailbox(a_searchCriteriaFunc, a_log);
                if (null != mbox) { return mbox.Clone(); }
            }

            return (null);
        }

        /// <summary>
        /// Returns Clone of the first IsMeUser mailbox, or null when none is registered.
        /// </summary>
        public GraphMailbox FindMeMailbox(IATLog a_log = null)
        {
            lock (m_lock)
            {
                var mbox = findMeMailbox(a_log);
                if (null != mbox) { return mbox.Clone(); }
            }

            return (null);
        }

        /// <summary>
        /// Returns Clone of the mailbox registered under the guid, or null for an empty or unknown
        /// guid.
        /// </summary>
        public GraphMailbox FindMailbox(ATGuid a_guid, IATLog a_log = null)
        {
            lock (m_lock)
            {
                var mbox = findMailbox(a_guid, a_log);
                if (null != mbox) { return mbox.Clone(); }
            }

            return (null);
        }

        /// <summary>
        /// This overload resolves through the subscription id index, so it behaves like
        /// FindSubscription and not like the guid lookup.
        /// </summary>
        public GraphMailbox FindMailbox(string a_subscriptionId, IATLog a_log = null)
        {
            lock (m_lock)
            {
                var mbox = findMailbox(a_subscriptionId, a_log);
                if (null != mbox) { return mbox.Clone(); }
            }

            return (null);
        }

        /// <summary>
        /// A null converter returns null before any lookup. Otherwise the converter always runs,
        /// even when no mailbox matched, in which case it receives null. It gets the stored mailbox
        /// rather than a Clone, and it runs while m_lock is held. An exception from it is logged
        /// and turns into null.
        /// </summary>
        public object FindMailboxObject(ATGuid a_guid, Func<object, object> a_fnConvert, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);
            lock (m_lock)
            {
                
                if (null == a_fnConvert) { return null; }
                
                GraphMailbox mbox = findMailbox(a_guid, a_log);
                try
                {
                    return a_fnConvert(mbox);
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }
            
            return null;
        }

        /// <summary>
        /// Maps a subscription id back to its user. An empty guid on the found mailbox is reported
        /// as null, the same as a missing subscription.
        /// </summary>
        public ATGuid? FindUser(string a_subscriptionId, IATLog a_log = null)
        {
            lock (m_lock)
            {
                GraphMailbox mbox = null;
                mbox = findSubscription(a_subscriptionId, a_log);
                if (null != mbox) { var guid = mbox.UserGuid; return (ATGuid.EmptyGuid() == guid) ? null : (ATGuid?)guid; }
            }

            return (null);
        }

        /// <summary>
        /// Returns the Mail of the mailbox registered under the guid, or null when the guid is
        /// empty or unknown.
        /// </summary>
        public string FindUserEmail(ATGuid a_userGuid, IATLog a_log = null)
        {
            lock (m_lock)
            {
                GraphMailbox mbox = null;
                mbox = findMailbox(a_userGuid, a_log);
                if (null != mbox) { return mbox.Mail; }
            }

            return null;
        }

        /// <summary>
        /// Both values are read from the same mailbox under one lock, so the pair is consistent.
        /// The id comes from GetSubscriptionId even when no subscription is attached.
        /// </summary>
        public Tuple<string, string> FindUserEmailAndSubscriptionId(ATGuid a_userGuid, IATLog a_log = null)
        {
            lock (m_lock)
            {
                GraphMailbox mbox = null;
                mbox = findMailbox(a_userGuid, a_log);
                if (null != mbox) 
                {
                    var mail = mbox.Mail;
                    var id = mbox.GetSubscriptionId();

                    return new Tuple<string, string>(mail, id);
                }
            }

            return null;
        }

        #nullable enable
        /// <summary>
        /// Registers the mailbox only in the guid index. Its subscription is not indexed here, so
        /// it becomes reachable by id only after AddOrUpdateSubscription. A null argument, an empty
        /// UserGuid, or a guid that is already present all return false.
        /// </summary>
        public bool AddMailbox(GraphMailbox? a_subscription, IATLog? a_log = null)
        {
            if (null == a_subscription) { return false; }
            IATLog log = ATLogVerifier.Verify(a_log);
            
            lock (m_lock)
            {
                try
                {
                    return addMailbox(a_subscription, log);
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }
            return false;
        }
        #nullable disable


        /// <summary>
        /// Removes the mailbox from both indexes before the callback runs, and runs the callback
        /// while the lock is held. The callback's own bool result is ignored. True means the
        /// removal happened and the callback did not throw. If the callback throws, the mailbox
        /// stays removed and false is returned. When nothing was found, the removal result is
        /// returned unchanged.
        /// </summary>
        public bool DeleteMailbox(ATGuid a_userGuid, Func<GraphMailbox, bool> a_fnDeleteSubscription, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            lock (m_lock)
            {
                var removed = releaseMailbox(a_userGuid, out var release, a_log);
                if (null == release) { return removed; } ;
                
                try
                {
                    a_fnDeleteSubscription?.Invoke(release);
                    return true;
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }
            return false;
        }

        /// <summary>
        /// releaseMailbox returns true with a null mailbox for a null or empty id. In that case
        /// this method returns true without calling the callback, while an unknown id returns
        /// false.
        /// </summary>
        public bool DeleteMailbox(string a_subscriptionId, Func<GraphMailbox, bool> a_fnDeleteSubscription, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            
            lock (m_lock)
            {
                var removed = releaseMailbox(a_subscriptionId, out var release, a_log);
                if (null == release) { return removed; } ;
                
                try
                {
                    a_fnDeleteSubscription?.Invoke(release);
                    return true;
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }
            return false;
        }

        /// <summary>
        /// Unregisters the mailbox from both indexes and returns the instance that was stored. The
        /// result is null when the guid is empty or unknown.
        /// </summary>
        public GraphMailbox ReleaseMailbox(ATGuid a_userGuid, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            lock (m_lock)
            {
                releaseMailbox(a_userGuid, out var mbox, a_log);
                return mbox;
            }
        }

        /// <summary>
        /// Same as the guid overload, but keyed by subscription id, so only mailboxes with an
        /// indexed subscription can be released this way.
        /// </summary>
        public GraphMailbox ReleaseMailbox(string a_subscriptionId, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            lock (m_lock)
            {
                releaseMailbox(a_subscriptionId, out var mbox, a_log);
                return mbox;
            }
        }

        #nullable enable
        /// <summary>
        /// Returns the Subscription held by the mailbox indexed under the id, or null when the id
        /// is empty or unknown.
        /// </summary>
        public Subscription? FindSubscription(string a_id, IATLog? a_log = null)
        {
            lock (m_lock)
            {
                GraphMailbox? mbox = null;
                mbox = findSubscription(a_id, a_log);
                if (null != mbox) { return mbox.Subscription; }
            }
            return (null);
        }
        /// <summary>
        /// Only the argument's SubscriptionId is used. The Subscription returned is the one on the
        /// stored mailbox, which may differ from the argument's own.
        /// </summary>
        public Subscription? FindSubscription(GraphMailbox? a_subs, IATLog? a_log = null)
        {
            if (null == a_subs) { return null; }
            string id = a_subs.SubscriptionId;
            
            lock (m_lock)
            {
                GraphMailbox? mbox = null;
                mbox = findSubscription(id, a_log);
                if (null != mbox) { return mbox.Subscription; }
            }
            return (null);
        }
        #nullable disable


        /// <summary>
        /// Requires both an index entry for the id and a non-null Subscription on that mailbox, so
        /// an entry whose subscription was detached counts as absent.
        /// </summary>
        public bool ContainsSubscription(string a_subscriptionId, IATLog a_log = null)
        {
            lock (m_lock)
            {
                GraphMailbox mbox = null;
                mbox = findSubscription(a_subscriptionId, a_log);
                if (null == mbox) { return (false); }
                if (null == mbox.Subscription) { return (false); }
                return (true);
            }
        }



        /// <summary>
        /// A null subscription is only logged at this point. addOrUpdateSubscription rejects it
        /// again, so the result is false.
        /// </summary>
        public bool AddOrUpdateSubscription(ATGuid a_userGuid, Subscription a_sub, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);

            var sub = a_sub;
            if (null == sub) { log.WARNING(() => "AddOrUpdateSubscription()  invalid arg(Subscription == null)"); }
            
            lock (m_lock)
            {
                return addOrUpdateSubscription(a_userGuid, sub, a_log);
            }
        }



        /// <summary>
        /// A null subscription detaches the user's current one through releaseSubscription(guid)
        /// and discards it. Any other value goes through the normal add-or-update path.
        /// </summary>
        public bool AddUpdateOrClearSubscription(ATGuid a_userGuid, Subscription a_sub, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            
            var sub = a_sub;
            if (null == sub) { log.INFO(() => "AddUpdateOrClearSubscription()  Subscription == null. will delete subscription..."); }
            
            lock (m_lock)
            {
                // The released Subscription is dropped here. Callers that need it should use
                // ReleaseSubscription instead.
                if (null == sub) { return releaseSubscription(a_userGuid, out var release, a_log); }
                return addOrUpdateSubscription(a_userGuid, sub, a_log);
            }
        }


        #nullable enable
        /// <summary>
        /// The id's subscription is detached and unindexed first, and then the callback is invoked
        /// with it while the lock is held. For an unknown or empty id the callback receives null.
        /// The method returns true whenever the callback does not throw, whatever its own result is
        /// and whether or not the id was found.
        /// </summary>
        public bool DeleteSubscription(string a_id, Func<Subscription, bool>? a_fnDeleteSubscription, IATLog? a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);

            lock (m_lock)
            {
                releaseSubscription(a_id, out var release, a_log);
                try
                {
                    a_fnDeleteSubscription?.Invoke(release);
                    return true;
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }
            return false;
        }
        /// <summary>
        /// A null mailbox counts as success without invoking the callback. Otherwise only its
        /// SubscriptionId is used to delete.
        /// </summary>
        public bool DeleteSubscription(GraphMailbox? a_subs, Func<Subscription, bool> a_fnDeleteSubscription, IATLog? a_log = null)
        {
            if (null == a_subs) { return true; }
            string id = a_subs.SubscriptionId;
            return DeleteSubscription(id, a_fnDeleteSubscription, a_log);
        }

        /// <summary>
        /// Detaches the subscription from its mailbox and removes the id entry, but leaves the
        /// mailbox in the guid index. Null is returned for an empty or unknown id.
        /// </summary>
        public Subscription? ReleaseSubscription(string a_subscriptionId, IATLog? a_log = null)
        {

            Subscription? subs = null;
            if(string.IsNullOrEmpty(a_subscriptionId)) { return null; }
            ATLogVerifier.Verify(a_log);
            
            lock (m_lock)
            {
                releaseSubscription(a_subscriptionId, out subs, a_log);
            }

            return subs;
        }

        /// <summary>
        /// Guid-keyed release. An empty guid returns null immediately, and a user with no
        /// subscription also yields null.
        /// </summary>
        public Subscription? ReleaseSubscription(ATGuid a_userGuid, IATLog? a_log = null)
        {
            Subscription? subs = null;
            if (ATGuid.EmptyGuid() == a_userGuid) { return null; }
            IATLog log = ATLogVerifier.Verify(a_log);
            lock (m_lock)
            {
                releaseSubscription(a_userGuid, out subs, log);
            }

            return subs;
        }

        #nullable disable

        /// <summary>
        /// Detaches the subscription from every mailbox in the id index and then empties that
        /// index, while m_users keeps all mailboxes. The result is keyed by subscription id. It is
        /// empty when nothing was indexed and null if the helper failed.
        /// </summary>
        public Dictionary<string, Subscription> ReleaseSubscriptions(IATLog? a_log = null)
        {
            Dictionary<string, Subscription> result = null;
            
            IATLog log = ATLogVerifier.Verify(a_log);
            lock (m_lock)
            {
                try
                {
                    result = releaseSubscriptions(m_subscriptions, log);
                    // Clear runs even if the helper returned null, so the index is always emptied
                    // once the lock is taken.
                    m_subscriptions.Clear();
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }

            return result;
        }


        /// <summary>
        /// Same release as the parameterless overload, but the collected subscriptions go to the
        /// delegate after m_lock is released, so other threads are not blocked while it runs. A
        /// null delegate returns false before anything is released.
        /// </summary>
        public bool ReleaseSubscriptions(Func<Dictionary<string, Subscription>, bool> a_fnDeleteSubscriptions, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            
            Dictionary<string, Subscription> subsList = null;
            var del = a_fnDeleteSubscriptions;
            if (null == del) { return false; }

            bool bRes = false;
            lock (m_lock)
            {
                try
                {
                    subsList = releaseSubscriptions(m_subscriptions, log);
                    m_subscriptions.Clear();
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }
            // subsList is null here if releasing failed, and the delegate must accept that case.
            // Its result becomes the method's result.
            try { bRes = del(subsList); } catch (Exception e) { log.ERROR(e); return false; }
            return bRes;
        }

        /// <summary>
        /// Like ReleaseSubscriptions(Func), but it also empties m_users, so afterwards no mailbox
        /// remains registered.
        /// </summary>
        public bool Clear(Func<Dictionary<string, Subscription>, bool> a_fnDeleteSubscriptions, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            
            Dictionary<string, Subscription> subsList = null;
            var del = a_fnDeleteSubscriptions;
            if (null == del) { return false; }

            bool bRes = false;
            lock (m_lock)
            {
                try
                {
                    subsList = releaseSubscriptions(m_subscriptions, log);
                    m_subscriptions.Clear();
                    m_users.Clear();
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }
            try { bRes = del(subsList); } catch (Exception e) { log.ERROR(e); return false; }
            return bRes;
        }


        /// <summary>
        /// Empties both indexes and returns the subscriptions detached from the indexed mailboxes.
        /// Mailboxes that had no indexed subscription are simply dropped.
        /// </summary>
        public Dictionary<string, Subscription> Clear(IATLog a_log = null)
        {
            Dictionary<string, Subscription> result = null;

            IATLog log = ATLogVerifier.Verify(a_log);

            lock (m_lock)
            {
                try
                {
                    result = releaseSubscriptions(m_subscriptions, log);
                    m_subscriptions.Clear();
                    m_users.Clear();
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }

            return result;
        }


        /// <summary>
        /// The handler receives the stored mailboxes while the lock is held. A false result stops
        /// the walk and returns false, and a thrown exception is logged and the walk continues.
        /// Because the lock is reentrant, a handler that adds or removes mailboxes through this
        /// instance changes m_users mid-enumeration. The enumerator then throws, the outer catch
        /// logs it, and the method returns false.
        /// </summary>
        public bool ForEachMailbox(Func<GraphMailbox, bool> a_handlerFunc, IATLog a_log = null)
        {
            lock (m_lock)
            {
                return forEachMailbox(a_handlerFunc, a_log);
            }
        }

        /// <summary>
        /// Walks the subscription id index instead, so mailboxes without an attached subscription
        /// are skipped. The stop and exception rules are the same as ForEachMailbox.
        /// </summary>
        public bool ForEachSubscription(Func<GraphMailbox, bool> a_handlerFunc, IATLog a_log = null)
        {
            lock (m_lock)
            {
                return forEachSubscription(a_handlerFunc, a_log);
            }
        }


        /// <summary>
        /// Gives the handler the stored mailbox, not a Clone, under the lock, so changes the
        /// handler makes persist. A null handler, an unknown user, or a thrown exception yields
        /// false. Otherwise the handler's own result is returned.
        /// </summary>
        public bool MakeMailboxCall(ATGuid a_userGuid, Func<GraphMailbox, bool> a_handlerFunc, IATLog a_log)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            lock (m_lock)
            {
                var func = a_handlerFunc;
                if (null == func) { return false; }

                var mbox = findMailbox(a_userGuid, a_log);
                if (null == mbox) { return false; }

                try
                {
                    return func(mbox);
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true once SetDeltaQueryState has run on the stored mailbox. The result is false
        /// when the user is unknown or the call throws.
        /// </summary>
        public bool SetDeltaQueryState(ATGuid a_userGuid, GraphDeltaQueryState a_state, IATLog a_log)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            lock (m_lock)
            {
                var mbox = findMailbox(a_userGuid, a_log);
                if (null == mbox) { return false; }

                try
                {
                    mbox.SetDeltaQueryState(a_state);
                    return true;
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }

            return false;
        }

        /// <summary>
        /// The read, the transform and the write-back all happen under the lock, so concurrent
        /// updates for the same user cannot interleave. The handler's return value replaces
        /// DeltaState. If the handler throws, the assignment is never reached and the old state
        /// stays.
        /// </summary>
        public void SetDeltaState(ATGuid a_userGuid, Func<GraphDeltaState, GraphDeltaState> a_handlerFunc, IATLog a_log)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            lock (m_lock)
            {
                var func = a_handlerFunc;
                if (null == func) { return; }

                var mbox = findMailbox(a_userGuid, a_log);
                if (null == mbox) { return; }

                try
                {
                    // The handler receives the current state and must return the full replacement,
                    // not a partial update.
                    var state = func(mbox.DeltaState);
                    mbox.DeltaState = state;
                }
                catch (Exception e)
                {
                    log.ERROR(e);
                }
            }
        }


        /// <summary>
        /// Guid index lookup. An empty guid short-circuits to null without a dictionary access.
        /// </summary>
        private GraphMailbox findMailbox(ATGuid a_guid, IATLog a_log)
        {
            if (ATGuid.EmptyGuid() == a_guid) { return null; }
            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                
                if (m_users.TryGetValue(a_guid, out var mbox))
                {
                    return mbox;
                }
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            
            return null;
        }

        /// <summary>
        /// Despite its name, this searches m_subscriptions by subscription id, exactly like
        /// findSubscription(string).
        /// </summary>
        private GraphMailbox findMailbox(string a_subscriptionId, IATLog a_log)
        {
            if (string.IsNullOrEmpty(a_subscriptionId)) { return null; }
            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                if (m_subscriptions.TryGetValue(a_subscriptionId, out var mbox))
                {
                    return mbox;
                }

                
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            
            return null;
        }


        /// <summary>
        /// Linear scan of m_users that returns the first stored mailbox the predicate accepts. The
        /// order follows Dictionary enumeration, and a throwing predicate ends the scan with null.
        /// </summary>
        private GraphMailbox findFirstMailbox(Func<GraphMailbox, bool> a_fnSearchCriteria, IATLog a_log)
        {
            var fnGetCriteriaFunc = a_fnSearchCriteria;
            if (null == fnGetCriteriaFunc) { return null; }

            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                foreach (var (_, mbox) in m_users)
                {
                    var mbox_ = mbox;
                    if (fnGetCriteriaFunc(mbox_)) { return mbox_; }
                }
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Linear scan for the first non-null mailbox with IsMeUser set. The result is null when
        /// there is none or the scan throws.
        /// </summary>
        private GraphMailbox findMeMailbox(IATLog a_log)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                foreach ((ATGuid guid, GraphMailbox mbox) in m_users)
                {
                    var mbox_ = mbox;
                    if ((null != mbox_) && (mbox_.IsMeUser)) { return mbox_; }
                }
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return null;
        }


        #nullable enable
        /// <summary>
        /// Adds only to the guid index. It refuses an empty UserGuid and a guid that is already
        /// present, so an existing registration is never overwritten.
        /// </summary>
        protected bool addMailbox(GraphMailbox? a_subscription, IATLog a_log)
        {
            if (null == a_subscription) { return false; }
            IATLog log = ATLogVerifier.Verify(a_log);
            var guid = a_subscription.UserGuid;
            
            if (ATGuid.EmptyGuid() == guid) 
            {
                log.WARNING(() => "addMailbox()  UserGuid == EmptyGuid. Unable to continue.");
                return false;
            }

            try
            {
                // Checking first turns a duplicate into a logged warning and false, instead of
                // relying on the ArgumentException that Dictionary.Add would throw.
                if (m_users.ContainsKey(guid)) 
                {
                    log.WARNING(() => $"addMailbox()  User({guid.ToString()}) already present. Unable to continue.");
                    return false; 
                }

                m_users.Add(guid, a_subscription);
                return true;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return false;
        }
        #nullable disable


        /// <summary>
        /// On success the out parameter holds the removed mailbox, and removeSafe has dropped both
        /// its guid entry and its subscription id entry. An empty or unknown guid returns false
        /// with a null mailbox.
        /// </summary>
        protected bool releaseMailbox(ATGuid a_userGuid, out GraphMailbox a_mbox, IATLog a_log)
        {
            a_mbox = null;
            IATLog log = ATLogVerifier.Verify(a_log);
            var guid = a_userGuid;
            if (ATGuid.EmptyGuid() == guid)
            {
                log.WARNING(() => "releaseMailbox()  UserGuid == EmptyGuid. Unable to continue.");
                return false;
            }

            try
            {
                if (!m_users.TryGetValue(guid, out var mbox))
                { 
                    log.INFO(() => $"releaseMailbox()  User({guid.ToString()}) not found. Unable to continue.");
                    return false;
                }

                // The out value is set before removal, so the caller receives the mailbox even if
                // removeSafe reports a partial failure. True is returned in either case.
                a_mbox = mbox;
                
                removeSafe(mbox, log);

                return true;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return false;
        }


        /// <summary>
        /// Null or empty ids count as success with nothing released. An unknown id returns false,
        /// and a found id removes the mailbox from both indexes.
        /// </summary>
        protected bool releaseMailbox(string a_id, out GraphMailbox a_mbox, IATLog a_log)
        {
            a_mbox = null;
            IATLog log = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_id)) { return true; }
            try
            {
                if (m_subscriptions.TryGetValue(a_id, out GraphMailbox mbox))
                {
                    a_mbox = mbox;
                    removeSafe(mbox, log);
                    return true;
                }
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return false;
        }            

        /// <summary>
        /// Validation runs in order: the guid must be non-empty, the subscription non-null with a
        /// non-empty Id, and the user already registered. A mailbox without a valid subscription id
        /// goes to addSubscription. A mailbox that already has one goes to updateSubscription,
        /// whether or not the ids match.
        /// </summary>
        protected bool addOrUpdateSubscription(ATGuid a_userGuid, Subscription a_subscription, IATLog a_log)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            var guid = a_userGuid;
            if (ATGuid.EmptyGuid() == a_userGuid)
            {
                log.WARNING(() => "addOrUpdateSubscription()  invalid arg(a_userGuid == EmptyGuid)");
                return false;
            }

            if (null == a_subscription)
            {
                log.WARNING(() => "addOrUpdateSubscription()  invalid arg(a_subscription == null)");
                return false;
            }

            var newId = a_subscription.Id;
            if (string.IsNullOrEmpty(newId))
            {
                log.WARNING(() => "addOrUpdateSubscription()  unable to set subscription because it has no valid id.");
                return false;
            }

            try
            {
                if (!m_users.TryGetValue(guid, out var mbox))
                {
                    log.WARNING(() => $"updateSubscription() GraphMailbox({guid.ToString()}) not found.");
                    return false;
                }

                // This is the first-time attach: the new id is indexed and the Subscription is set
                // on the mailbox.
                if (!mbox.IsSubscriptionIdValid()) { return addSubscription(mbox, a_subscription, log); }

                var currentId = mbox.GetSubscriptionId();
                // The comparison only picks the log message. Both branches replace the
                // subscription through updateSubscription.
                if ((string.Compare(currentId, newId)) == 0)
                {
                    log.INFO(() => $"addOrUpdateSubscription()  updateSubscription(currentId({currentId}) == newId({newId})).");
                }
                else
                {
                    log.INFO(() => $"addOrUpdateSubscription()  updateSubsctiption(currentId({currentId}) != newId({newId})).");
                }
                
                // True is returned once updateSubscription has been called, without checking its
                // result.
                updateSubscription(mbox, a_subscription, log);
                return true;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }

            return false;
        }


        /// <summary>
        /// Refuses mailboxes that already hold a valid subscription id. Otherwise it indexes the
        /// new id and then sets Subscription on the mailbox.
        /// </summary>
        private bool addSubscription(GraphMailbox a_mbox, Subscription a_sub, IATLog a_log)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                if (a_mbox.IsSubscriptionIdValid()) 
                {
                    log.WARNING(() =>
                    {
                        // The inner try keeps the log lambda from throwing while formatting the
                        // guid, falling back to a fixed message.
                        try { return $"addSubscription() error: user({a_mbox.UserGuid.ToString()}) already has a valid subscription."; } catch { }
                        return "addSubscription() error: subscription is already set.";
                    });
                    
                    return false; 
                }

                string subs_id = a_sub.Id;
                
                // Indexing runs before the assignment, so if the id is already indexed for another
                // mailbox, Add throws and the mailbox keeps no subscription.
                m_subscriptions.Add(subs_id, a_mbox);
                a_mbox.Subscription = a_sub;

                return true;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return false;
        }


        /// <summary>
        /// Replaces the mailbox's subscription by removing the old id entry, clearing Subscription,
        /// indexing the new id, and setting the new Subscription. Example: old id "A" and new id
        /// "A" removes "A" and re-adds it under the same key. If the new id is already indexed for
        /// another mailbox, Add throws, the error is logged and false is returned, and this mailbox
        /// is left with neither a subscription nor an index entry.
        /// </summary>
        private bool updateSubscription(GraphMailbox a_mbox, Subscription a_sub, IATLog a_log)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                var oldId = a_mbox.GetSubscriptionId();
                if (m_subscriptions.ContainsKey(oldId)) { m_subscriptions.Remove(oldId); }

                {
                    a_mbox.Subscription = null;
                    string newId = a_sub.Id;
                    
                    m_subscriptions.Add(newId, a_mbox);
                    a_mbox.Subscription = a_sub;
                }

                return true;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Detaches the subscription from the indexed mailbox through ReleaseSubscription and
        /// removes the id entry, but leaves the mailbox in m_users. An empty id returns true, an
        /// unknown id returns false, and the result otherwise comes from the index removal.
        /// </summary>
        protected bool releaseSubscription(string a_id, out Subscription a_subs, IATLog a_log)
        {
            a_subs = null;
            IATLog log = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_id)) { return true; }

            try
            {
                if (m_subscriptions.TryGetValue(a_id, out var mbox))
                {
                    a_subs = mbox.ReleaseSubscription();
                    return this.removeSubscriptionSafe(a_id, log);
                }
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return false;
        }


        /// <summary>
        /// The index entry is removed using the Id of the Subscription just released from the
        /// mailbox. A user with no subscription yields a null Subscription, and the removal then
        /// does nothing, yet true is still returned because the user exists.
        /// </summary>
        protected bool releaseSubscription(ATGuid a_userGuid, out Subscription a_subs, IATLog a_log)
        {
            a_subs = null;
            IATLog log = ATLogVerifier.Verify(a_log);
            var guid = a_userGuid;
            if (ATGuid.EmptyGuid() == guid)
            {
                log.WARNING(() => "releaseSubscription()  UserGuid == EmptyGuid. Unable to continue.");
                return false;
            }

            try
            {
                if (!m_users.TryGetValue(guid, out var mbox))
                {
                    log.INFO(() => $"releaseSubscription()  Mailbox({guid.ToString()}) not found. Unable to continue.");
                    return false;
                }

                a_subs = mbox.ReleaseSubscription();
                this.removeSubscriptionSafe(a_subs, log);

                return true;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return false;
        }


        /// <summary>
        /// For each non-null mailbox under a non-empty key, calls ReleaseSubscription and stores
        /// the result under the id GetSubscriptionId reports afterwards, keeping the first entry
        /// per id. The source dictionary itself is not modified, so callers clear it. A null source
        /// gives null, an empty source gives an empty dictionary, and an exception gives null.
        /// </summary>
        protected static Dictionary<string, Subscription> releaseSubscriptions(Dictionary<string, GraphMailbox> a_source, IATLog a_log)
        {
            if (null == a_source) { return null; }
            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                Dictionary<string, Subscription> subsList = new Dictionary<string, Subscription>();
                if (a_source.Count < 1) { return subsList; }

                foreach ((string id, GraphMailbox mbox) in a_source)
                {
                    if ((null != mbox) && (!string.IsNullOrEmpty(id)))
                    {
                        var release = mbox.ReleaseSubscription();
                        if (null != release) 
                        { 
                            var subs_id = mbox.GetSubscriptionId();
                            if (!string.IsNullOrEmpty(subs_id)) 
                            {
                                if (!subsList.ContainsKey(subs_id)) { subsList.Add(subs_id, release); }
                            } 
                        }
                    }
                }
                return subsList;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Releases through the subscription index first and then through every user mailbox,
        /// adding only ids not already collected. Entries from the first pass therefore take
        /// precedence. A null or empty user dictionary returns the first-pass result as is.
        /// </summary>
        protected static Dictionary<string, Subscription> releaseSubscriptions(Dictionary<string, GraphMailbox> a_source, Dictionary<ATGuid, GraphMailbox> a_users, IATLog a_log)
        {
            if (null == a_source) { return null; }
            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                var subsList = releaseSubscriptions(a_source, log);
                
                if (null == a_users) { return subsList; }
                if (a_users.Count < 1) { return subsList; }
                // The first pass returns null after a logged exception, so a fresh dictionary is
                // used to still collect the users' subscriptions.
                if (null == subsList) { subsList = new Dictionary<string, Subscription>(); }

                foreach ((ATGuid guid, GraphMailbox mbox) in a_users)
                {
                    if (null != mbox)
                    {
                        var release = mbox.ReleaseSubscription();
                        if (null != release) 
                        { 
                            var subs_id = mbox.GetSubscriptionId();
                            if (!string.IsNullOrEmpty(subs_id)) 
                            {
                                if (!subsList.ContainsKey(subs_id)) { subsList.Add(subs_id, release); }
                            } 
                        }
                    }
                }
                return subsList;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Builds a new dictionary with the same id-to-mailbox entries, skipping null mailboxes and
        /// empty ids. The source is left unchanged.
        /// </summary>
        protected static Dictionary<string, GraphMailbox> move(Dictionary<string, GraphMailbox> a_source, IATLog a_log)
        {
            if (null == a_source) { return null; }
            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                Dictionary<string, GraphMailbox> result = new Dictionary<string, GraphMailbox>();
                if (a_source.Count < 1) { return result; }

                foreach ((string id, GraphMailbox mbox) in a_source)
                {
                    if ((null != mbox) && (!string.IsNullOrEmpty(id)))
                    {
                        result.Add(id, mbox);
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Guid-keyed counterpart that skips null mailboxes and empty guids. Null source gives
        /// null, empty source gives an empty result, and an exception gives null.
        /// </summary>
        protected static Dictionary<ATGuid, GraphMailbox> move(Dictionary<ATGuid, GraphMailbox> a_source, IATLog a_log)
        {
            if (null == a_source) { return null; }
            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                Dictionary<ATGuid, GraphMailbox> result = new Dictionary<ATGuid, GraphMailbox>();
                if (a_source.Count < 1) { return result; }

                foreach ((ATGuid guid, GraphMailbox mbox) in a_source)
                {
                    if ((null != mbox) && (ATGuid.EmptyGuid() != guid))
                    {
                        result.Add(guid, mbox);
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Direct id lookup in m_subscriptions. Null or empty ids return null without a dictionary
        /// access.
        /// </summary>
        private GraphMailbox findSubscription(string a_id, IATLog a_log)
        {
            if (string.IsNullOrEmpty(a_id)) { return null; }
            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {

                if (m_subscriptions.TryGetValue(a_id, out var mbox))
                {
                    return mbox;
                }
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            
            return null;
        }

        #nullable enable
        /// <summary>
        /// Reverse lookup by scanning every subscription entry for a mailbox with the given
        /// UserGuid. Only mailboxes with an indexed subscription are found, and the cost grows with
        /// the index size.
        /// </summary>
        private GraphMailbox? findSubscription(ATGuid a_guid, IATLog a_log)
        {
            if (ATGuid.EmptyGuid() == a_guid) { return null; }
            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                foreach ((_, GraphMailbox? mbox) in m_subscriptions)
                {
                    if ((null != mbox) && (mbox.UserGuid == a_guid)) { return mbox; }
                }
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return null;
        }
        #nullable disable


        #nullable enable
        /// <summary>
        /// Rebuilds the subscription index from the users' own Subscription values and returns the
        /// subscriptions in the old index that no user holds. Example: users hold a mailbox with
        /// subscription "A", and the index has "A" and "B". The index becomes just "A", and "B" is
        /// returned. The mailbox behind "B" keeps its Subscription because it is only read.
        /// </summary>
        protected static Dictionary<string, Subscription>? validateSubscriptions(Dictionary<string, GraphMailbox> a_subscriptions, Dictionary<ATGuid, GraphMailbox> a_users, IATLog a_log)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                // With no users to check against, every indexed subscription is detached and
                // returned instead. a_subscriptions is not cleared on this path.
                if (null == a_users) { return releaseSubscriptions(a_subscriptions, log); }
                if (a_users.Count < 1) { return releaseSubscriptions(a_subscriptions, log); }

                var subsList = new Dictionary<string, Subscription>();
                var usersList = new Dictionary<string, GraphMailbox>();
            
                foreach ((_, GraphMailbox mbox) in a_users)
                {
                    if (null != mbox)
                    {
                        var subscription = mbox.Subscription;

                        if (null != subscription)
                        {
                            string id = subscription.Id;
                            // Only the first user mailbox seen for an id is kept, so duplicate ids
                            // across users map to one mailbox in the rebuilt index.
                            if ((!string.IsNullOrEmpty(id)) && !subsList.ContainsKey(id)) 
                            { 
                                subsList.Add(id, subscription);
                                usersList.Add(id, mbox);
                            } 
                        }
                    }
                }

                // No user holds a subscription with a usable id, so the old index is treated the
                // same as having no users.
                if (subsList.Count < 1) { return releaseSubscriptions(a_subscriptions, log); }

                var result = new Dictionary<string, Subscription>();
                
                foreach ((_, GraphMailbox mbox) in a_subscriptions)
                {
                    var subs = mbox?.Subscription;
                    if (null != subs)
                    {
                        string id = subs.Id;
                        // An id is reported only once and only when no user mailbox claims it.
                        if ((!string.IsNullOrEmpty(id)) && (!subsList.ContainsKey(id)) && (!result.ContainsKey(id))) { result.Add(id, subs); }
                    }
                }
                
                // The index is cleared and refilled, so the same dictionary instance the caller
                // passed in stays in use.
                a_subscriptions.Clear();
                append(a_subscriptions, usersList);
                
                return result;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return null;
        }
        #nullable disable

        /// <summary>
        /// Copies entries into a_target, skipping null mailboxes and ids already present, so
        /// existing target entries always win. Null targets or null or empty sources make this a
        /// no-op.
        /// </summary>
        protected static void append(Dictionary<string, GraphMailbox> a_target, Dictionary<string, GraphMailbox> a_add)
        {
            if (null == a_target) { return; }
            if (null == a_add) { return; }
            if (a_add.Count < 1) { return; }
            
            foreach ((string id, GraphMailbox mbox) in a_add)
            {
                if ((null != mbox) && (!a_target.ContainsKey(id)))
                {
                    a_target.Add(id, mbox);
                }
            }
        }

        /// <summary>
        /// Removes the mailbox's guid entry and then its subscription id entry. The result is false
        /// for a null mailbox or when the id removal throws. A missing id is skipped and is not an
        /// error.
        /// </summary>
        protected bool removeSafe(GraphMailbox a_mbox, IATLog a_log)
        {
            if (null == a_mbox) { return false; }
            IATLog log = ATLogVerifier.Verify(a_log);
            bool bRes = true;
            // bRes starts as true but is overwritten here, so only removeUserSafe's result and a
            // later exception decide the return value.
            bRes = removeUserSafe(a_mbox.UserGuid, log);
            try 
            { 
                var subs_id = a_mbox.GetSubscriptionId();
                if (!string.IsNullOrEmpty(subs_id)) { m_subscriptions.Remove(subs_id); }
            } 
            catch (Exception e) { log.ERROR(e); bRes = false; }

            return bRes;
        }

        /// <summary>
        /// Dictionary.Remove returns false for a missing key without throwing, so this reports true
        /// whether or not the guid was registered.
        /// </summary>
        protected bool removeUserSafe(ATGuid a_userGuid, IATLog a_log)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            try { m_users.Remove(a_userGuid); return true; } catch(Exception e) { log.ERROR(e); }
            return false;
        }

        /// <summary>
        /// Removes by the subscription's Id. A null subscription returns false, which callers such
        /// as releaseSubscription(guid) ignore.
        /// </summary>
        protected bool removeSubscriptionSafe(Subscription a_subs, IATLog a_log)
        {
            if (null == a_subs) { return false; }
            return this.removeSubscriptionSafe(a_subs.Id, a_log);
        }


        /// <summary>
        /// Instance convenience that applies the static removal to m_subscriptions.
        /// </summary>
        protected bool removeSubscriptionSafe(string a_id, IATLog a_log)
        {
            return removeSubscriptionSafe(m_subscriptions, a_id, a_log);
        }

        /// <summary>
        /// Null dictionaries and null or empty ids return false. Otherwise true is returned even
        /// when the id was not present, since Remove does not throw for missing keys.
        /// </summary>
        protected static bool removeSubscriptionSafe(Dictionary<string, GraphMailbox> a_subscriptions, string a_id, IATLog a_log)
        {
            if (null == a_subscriptions) { return false; }
            if (string.IsNullOrEmpty(a_id)) { return false; }
            IATLog log = ATLogVerifier.Verify(a_log);
            try { a_subscriptions.Remove(a_id);  return true; } catch (Exception e) { log.ERROR(e); }
            return false;
        }

        /// <summary>
        /// An empty registry counts as a completed walk and returns true. Null mailboxes are
        /// skipped without calling the handler.
        /// </summary>
        protected bool forEachMailbox(Func<GraphMailbox, bool> a_handlerFunc, IATLog a_log)
        {
            var fn = a_handlerFunc;
            if (null == fn) { return false; }

            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                if (m_users.Count < 1) { return true; }

                foreach ((ATGuid guid, GraphMailbox mbox) in m_users)
                {
                    if (null != mbox)
                    {
                        // A handler exception is logged and the walk continues. Only an explicit
                        // false from the handler stops it.
                        try { if (!fn(mbox)) { return false; } } catch (Exception e) { log.ERROR(e); }

                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Same contract as forEachMailbox, applied to m_subscriptions. A mailbox is visited once
        /// per id it is indexed under.
        /// </summary>
        protected bool forEachSubscription(Func<GraphMailbox, bool> a_handlerFunc, IATLog a_log)
        {
            var fn = a_handlerFunc;
            if (null == fn) { return false; }

            IATLog log = ATLogVerifier.Verify(a_log);
            try
            {
                if (m_subscriptions.Count < 1) { return true; }

                foreach ((string guid, GraphMailbox mbox) in m_subscriptions)
                {
                    if (null != mbox)
                    {
                        try { if (!fn(mbox)) { return false; } } catch (Exception e) { log.ERROR(e); }

                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }
            return false;
        }


        /// <summary>
        /// Guards both dictionaries. Monitor locks are reentrant, so handlers and callbacks run
        /// under the lock may call back into this instance on the same thread.
        /// </summary>
        private readonly object m_lock = new object();

        /** @brief guid2mailbox, grants a much faster(direct) access way. */
        private readonly Dictionary<ATGuid, GraphMailbox> m_users = new Dictionary<ATGuid, GraphMailbox>();

        /** @brief subscription_id2mailbox */
        private readonly Dictionary<string, GraphMailbox> m_subscriptions = new Dictionary<string, GraphMailbox>();
    }
}
