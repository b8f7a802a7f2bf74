/*
 * Keeps at most one GraphMailbox in a single slot, m_user, and lets callers read, replace, detach
 * or update it from several threads. Each public method takes m_lock and then either reads the
 * slot directly or calls a lowercase helper that assumes the lock is already held. Most methods
 * accept an optional predicate (a_cmpFunc) that must accept the stored mailbox before anything is
 * returned or changed; a null predicate means no filter. The release methods detach either the
 * whole mailbox or only its Subscription. The MakeMailboxCall and Set…State methods act only when
 * the stored mailbox's UserGuid equals the guid passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Microsoft.Graph;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Delta;



namespace CALBEREL.XPGraphAPILibrary.Subscriptions {
    /// <summary>
    /// Every public member locks m_lock, while the lowercase helpers lock nothing, so a helper may
    /// only be called from code that already holds m_lock.
    /// </summary>
    public class GraphMeSubscription {
        /// <summary>
        /// Null means the slot is empty. addMailbox and addUser replace it, releaseMailbox sets it
        /// back to null, and all other access happens under m_lock.
        /// </summary>
        GraphMailbox m_user;

        /// <summary>
        /// A private lock object, so only this class's own members contend for it, and every read
        /// or write of m_user is serialized through it.
        /// </summary>
        private readonly object
            m_lock = new object();

        /// <summary>
        /// GraphMeSubscription constructor.
        /// </summary>
        public GraphMeSubscription() {
        }

        /// <summary>
        /// Returns true if userGuid is equal to the user guid.
        /// </summary>
        /// <param name="a_userGuid"></param>
        /// <returns></returns>
        public bool HasAccount(
            ATGuid       a_userGuid,
            IATLog a_log = null) {
            // The slot is read under the lock, so a concurrent release cannot null it between the
            // check and the HasUserGuid call.
            lock (m_lock) {
                GraphMailbox user = m_user;
                if (user == null) {
                    return false;
                }
                if (user.HasUserGuid(a_userGuid)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if subscriptionId equals the subscription id.
        /// </summary>
        /// <param name="a_subscriptionId"></param>
        /// <returns></returns>
        public bool HasAccount(
            string       a_subscriptionId,
            IATLog a_log = null) {
            // The result depends entirely on HasSubscriptionId. A null or empty id is passed
            // straight through to it, unlike HasSubscriptionId(string) below, which rejects such
            // ids first.
            lock (m_lock) {
                GraphMailbox user = m_user;
                if (user == null) {
                    return false;
                }
                if (user.HasSubscriptionId(a_subscriptionId)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Try to get the account values.
        /// </summary>
        public (ATGuid user_guid, string email, string subscription_id)? TryGetAccountValues(
            IATLog a_log = null) {
            // A null predicate means no filter, so the overload below returns the account values
            // of whatever mailbox is stored.
            Func<GraphMailbox,bool>   cmpFunc = null;
            return TryGetAccountValues(cmpFunc, a_log);
        }

        /// <summary>
        /// Try to get the account values, if the function call condition
        /// is met.
        /// </summary>
        /// <param name="a_cmpFunc"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public (ATGuid user_guid, string email, string subscription_id)? TryGetAccountValues(
            Func<GraphMailbox,bool>
                         a_cmpFunc,
            IATLog a_log = null) {
            Func<GraphMailbox,bool>    cmpFunc;
            GraphMailbox user;
            // The predicate runs while m_lock is held, so a slow predicate stalls every other
            // caller of this instance.
            lock (m_lock) {
                cmpFunc = a_cmpFunc;
                user = m_user;
                if (user == null) {
                    return null;
                }
                if (cmpFunc == null) {
                    return user.GetAccountValues();
                }
                // If the predicate throws, the exception is swallowed and treated as a non-match,
                // so the caller gets null instead of an exception.
                try {
                    if (cmpFunc(user)) {
                        return user.GetAccountValues();
                    }
                } catch {
                }
            }
            // Reached when the predicate returned false or threw. A null result therefore does not
            // by itself mean the slot is empty.
            return null;
        }

        /// <summary>
        /// Same gating as TryGetAccountValues, but the tuple also carries the Subscription, taken
        /// from GetAccountValuesEx.
        /// </summary>
        public (ATGuid user_guid, string email, string subscription_id, Subscription subscription)? TryGetAccountValuesEx(
            IATLog a_log = null) {
            Func<GraphMailbox,bool>   cmpFunc = null;
            return TryGetAccountValuesEx(cmpFunc, a_log);
        }

        public (ATGuid user_guid, string email, string subscription_id, Subscription subscription)? TryGetAccountValuesEx(
            Func<GraphMailbox,bool>
                         a_cmpFunc,
            IATLog a_log = null) {
            Func<GraphMailbox,bool>    cmpFunc;
            GraphMailbox user;
            // Mirrors TryGetAccountValues: empty slot gives null, no predicate gives the values,
            // and a false or throwing predicate gives null.
            lock (m_lock) {
                cmpFunc = a_cmpFunc;
                user = m_user;
                if (user == null) {
                    return null;
                }
                if (cmpFunc == null) {
                    return user.GetAccountValuesEx();
                }
                try {
                    if (cmpFunc(user)) {
                        return user.GetAccountValuesEx();
                    }
                } catch {
                }
            }
            return null;
        }

        /// <summary>
        /// Convert the mailbox with a conversion function.
        /// </summary>
        /// <param name="a_fnConvert"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public object GetMailboxObject(
            Func<object,object>
                            a_fnConvert,
            IATLog a_log = null) {
            // With no predicate, the converter is applied to any stored mailbox.
            Func<GraphMailbox,bool>   cmpFunc = null;
            return GetMailboxObject(cmpFunc, a_fnConvert, a_log);
        }

        public object GetMailboxObject(
            Func<GraphMailbox,bool>
                            a_cmpFunc,
            Func<object,object>
                            a_fnConvert,
            IATLog a_log = null) {
            // The log is resolved before taking the lock and receives any exception the converter
            // throws.
            IATLog log = ATLogVerifier.Verify(a_log);
            lock (m_lock) {
                Func<GraphMailbox,bool>   cmpFunc = a_cmpFunc;
                GraphMailbox user = m_user;
                if (user == null) {
                    return null;
                }
                // Unlike the other getters, a throwing predicate does not block the call. The
                // exception is swallowed and execution falls through to the conversion, so only a
                // predicate that returns false yields null.
                if (cmpFunc != null) {
                    try {
                        if (!cmpFunc(user)) {
                            return null;
                        }
                    }
                    catch {
                    }
                }
                // A null converter yields null even when a mailbox is stored, so a null return is
                // ambiguous.
                if (a_fnConvert == null) {
                    return null;
                }
                try {
                    // The converter receives the stored mailbox reference itself, not the result
                    // of Clone, and runs inside the lock. A failure is logged and yields null.
                    return a_fnConvert(user);
                }
                catch (Exception err) {
                    log.ERROR(err);
                }
            }
            return null;
        }

        /// <summary>
        /// With no predicate, any stored mailbox is returned through Clone.
        /// </summary>
        public GraphMailbox GetMailbox(
                        IATLog a_log = null) {
            Func<GraphMailbox,bool>   cmpFunc = null;
            return GetMailbox(cmpFunc, a_log);
        }

        /// <summary>
        /// Return the mailbox object.
        /// </summary>
        /// <param name="a_cmpFunc"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public GraphMailbox GetMailbox(
            Func<GraphMailbox,bool>
                        a_cmpFunc,
            IATLog a_log = null) {
            lock (m_lock) {
                Func<GraphMailbox,bool>   cmpFunc = a_cmpFunc;
                GraphMailbox user = m_user;
                if (user == null) {
                    return null;
                }
                if (cmpFunc == null) {
                    // The caller gets what Clone produces rather than the reference held in
                    // m_user.
                    return user.Clone();
                }
                try {
                    if (cmpFunc(user)) {
                        return user.Clone();
                    }
                } catch {
                }
            }
            return null;
        }

        /// <summary>
        /// A null result means the slot is empty or the predicate rejected or threw. A stored
        /// mailbox always yields a value.
        /// </summary>
        public ATGuid? GetUserGuid(
            IATLog a_log = null) { 
            Func<GraphMailbox,bool>   cmpFunc = null;
            return GetUserGuid(cmpFunc, a_log);
        }

        public ATGuid? GetUserGuid(
            Func<GraphMailbox,bool>
                        a_cmpFunc,
            IATLog a_log = null) {
            Func<GraphMailbox,bool>   cmpFunc;
            GraphMailbox user;
            lock (m_lock) {
                cmpFunc = a_cmpFunc;
                user = m_user;
                if (user == null) {
                    return null;
                }
                if (cmpFunc == null) {
                    return user.UserGuid;
                }
                try {
                    if (cmpFunc(user)) {
                        return user.UserGuid;
                    }
                } catch {
                }
            }
            return null;
        }

        /// <summary>
        /// With no predicate, the Mail of any stored mailbox is returned.
        /// </summary>
        public string GetEmail(
            IATLog a_log = null) {
            Func<GraphMailbox,bool>   cmpFunc = null;
            return GetEmail(cmpFunc, a_log);
        }

        public string GetEmail(
            Func<GraphMailbox,bool>
                        a_cmpFunc,
            IATLog a_log = null) {
            lock (m_lock) {
                Func<GraphMailbox,bool>   cmpFunc = a_cmpFunc;
                GraphMailbox user = m_user;
                if (user == null) {
                    return null;
                }
                if (cmpFunc == null) {
                    // Mail itself may be null, so a null result cannot tell an empty slot apart
                    // from a mailbox without an address.
                    return user.Mail;
                }
                try {
                    if (cmpFunc(user)) {
                        return user.Mail;
                    }
                } catch {
                }
            }
            return null;
        }

        /// <summary>
        /// Return the user email and the subscription id.
        /// </summary>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public Tuple<string /* user email */,
                     string /* subscription id */
                    >
            GetUserEmailAndSubscriptionId(
                IATLog a_log = null) {
            // There is no predicate here. The tuple is null only when the slot is empty, and
            // either of its items may still be null.
            lock (m_lock) {
                GraphMailbox user = m_user; 
                if (user != null) {
                    string email = user.Mail;
                    string sid   = user.GetSubscriptionId();
                    return new Tuple<string,string>(email,sid);
                }
            }
            return null;
        }

        /// <summary>
        /// Adding a subscription for a mailbox. It is required
        /// that the mailbox object has a valid subscription.
        /// </summary>
        /// <param name="a_addSub"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public bool AddMailbox(
            GraphMailbox
                        a_addSub,
            IATLog a_log = null) {
            // The bool comes from addMailbox. False means a mailbox is already stored that reports
            // HasOffice365Subscription, or that check threw.
            bool result;
            lock (m_lock) {
                result = addMailbox(a_addSub, a_log);
            }
            return result;
        }

        /// <summary>
        /// Adding a user for a mailbox. It is required
        /// that the mailbox object has a valid subscription.
        /// </summary>
        /// <param name="a_addSub"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public bool AddUser(
            GraphMailbox
                        a_addSub,
            out GraphMailbox
                        a_currentSub,
            IATLog a_log = null) {
            // An out parameter must be assigned on every path before use, so it is cleared here
            // and assigned again by addUser.
            a_currentSub = null;
            bool result;
            lock (m_lock) {
                // addUser replaces the slot unconditionally. The displaced mailbox, if any, is
                // returned through a_currentSub.
                result = addUser(a_addSub, out a_currentSub, a_log);
            }
            return result;
        }

        /// <summary>
        ///         Release the mailbox object.
        /// </summary>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public GraphMailbox ReleaseMailbox(
                IATLog a_log = null) {
            // With no predicate, any stored mailbox is detached.
            Func<GraphMailbox,bool>    cmpFunc = null;
            return ReleaseMailbox(cmpFunc, a_log);
        }

        /// <summary>
        /// Release the mailbox object, if the comparison function
        /// returns true.
        /// </summary>
        /// <param name="a_cmpFunc"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public GraphMailbox ReleaseMailbox(
            Func<GraphMailbox,bool>
                        a_cmpFunc,
            IATLog a_log = null) {
            GraphMailbox result = null;
            // The verified log is discarded here. The helper verifies a_log again itself.
            _ = ATLogVerifier.Verify(a_log);
            lock (m_lock) {
                // Because result is declared as GraphMailbox, this resolves to the helper overload
                // that hands back the mailbox itself. After this call the slot is empty.
                releaseMailbox(a_cmpFunc, out result, a_log);
                return result;
            }
        }

        public bool DeleteMailbox(
            Func<GraphMailbox,bool>   
                            a_fnDeleteSubscription,
            IATLog a_log = null) { 
            // With no predicate, whatever mailbox is stored is detached and handed to the delete
            // callback.
            Func<GraphMailbox,bool>   cmpFunc = null;
            return DeleteMailbox(cmpFunc, a_fnDeleteSubscription, a_log);
        }

        public bool DeleteMailbox(
            Func<GraphMailbox,bool>   
                            a_cmpFunc,
            Func<GraphMailbox,bool>   
                            a_fnDeleteSubscription,
            IATLog a_log = null) {
            var log     = ATLogVerifier.Verify(a_log);
            var result  = false;
            GraphMailbox mailbox  = null;
            lock (m_lock) {
                // The mailbox is detached first, so it has left the slot even if the callback
                // below throws.
                result = releaseMailbox(a_cmpFunc, 
                                        out mailbox, 
                                        a_log);
                // When nothing was detached (empty slot, predicate false or threw), the helper's
                // false is returned without calling the callback.
                if (mailbox == null) {
                    return result;
                }
                try {
                    // The callback's bool is not inspected. True is returned once it finishes
                    // without throwing, and a null callback also counts as success.
                    if (a_fnDeleteSubscription != null) {
                        a_fnDeleteSubscription(mailbox);
                    }
                    return true;
                }
                catch (Exception err) {
                    // A callback exception is logged and yields false. The mailbox stays detached
                    // either way.
                    log.ERROR(err);
                }
            }
            return false;
        }

        /// <summary>
        /// Check if a subscription with the given id exists.
        /// </summary>
        /// <param name="a_subscriptionId"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public bool ContainsSubscription(
            string       a_subscriptionId,
            IATLog a_log = null) {
            // Same test as HasAccount(string), with no empty-string guard and no logging.
            lock (m_lock) {
                GraphMailbox user = m_user;
                if (user == null) {
                    return false;
                }
                if (user.HasSubscriptionId(a_subscriptionId)) {
                    return true;
                }
            }
            return false;
        }

        public Subscription GetSubscription(
            IATLog a_log = null) {
            lock (m_lock) {
                // There is no predicate. The null-conditional yields null for an empty slot,
                // otherwise the mailbox's Subscription property. The mailbox keeps it.
                return m_user?.Subscription;
            }
        }

        /// <summary>
        /// Check if the collection contains a subscription with the given id.
        /// </summary>
        /// <param name="a_subscriptionId"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public bool HasSubscriptionId(
            string       a_subscriptionId,
            IATLog a_log = null) {
            // Null or empty ids return false immediately, without taking the lock or logging.
            if (string.IsNullOrEmpty(a_subscriptionId)) {
                return false;
            }
            IATLog log = ATLogVerifier.Verify(a_log);
            lock (m_lock) {
                bool result = false;               
                GraphMailbox user = m_user;
                if (user != null) {
                    result = user.HasSubscriptionId(a_subscriptionId);
                }
                // The message is passed as a lambda that captures result, so the logged value
                // matches the returned one. For example, id "abc" with an empty slot logs
                // "MeUser.HasSubscriptionId(abc) result(False)."
                log.INFO(() => {
                    return string.Format("MeUser.HasSubscriptionId({0}) result({1}).", 
                                         a_subscriptionId,
                                         result);
                });
                return result;
            }
        }

        /// <summary>
        /// Adding or update a graph subscription for a mailbox. It is required
        /// that the mailbox object has a valid subscription.
        /// </summary>
        /// <param name="a_addSub"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public bool AddUpdateOrClearSubscription(
            Subscription
                        a_addSub,
            IATLog a_log = null) {
            // With no predicate, the subscription of any stored mailbox is set, replaced or
            // cleared.
            Func<GraphMailbox, bool>   cmpFunc = null;
            return AddUpdateOrClearSubscription(cmpFunc, a_addSub, a_log);
        }

        public bool AddUpdateOrClearSubscription(
            Func<GraphMailbox, bool>
                        a_cmpFunc,
            Subscription
                        a_addSub,
            IATLog a_log = null) {
            var log = ATLogVerifier.Verify(a_log);
            // A null subscription is allowed. It is only logged here, then stored, which clears
            // the mailbox's Subscription.
            if (a_addSub == null) {
                log.INFO(() => {
                    return "AddUpdateOrClearSubscription()  Subscription == null. will delete subscription...";
                });
            }
            bool result;
            Subscription currentSub = null;
            lock (m_lock) {
                // Returns false when the slot is empty or the predicate rejects or throws.
                // Otherwise the property is overwritten.
                result = addUpdateOrClearSubscription(a_cmpFunc, 
                                                      a_addSub, 
                                                      out currentSub, 
                                                      a_log);
                // The previous subscription handed back by the helper is not passed on to the
                // caller.
                _ = currentSub;
                return result;
            }
        }

        /// <summary>
        ///  Release and return the subscription of the mailbox.
        /// </summary>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public Subscription ReleaseSubscription(
            IATLog a_log = null) {
            // With no predicate, the subscription of any stored mailbox is released.
            Func<GraphMailbox,bool>   cmpFunc = null;
            return ReleaseSubscription(cmpFunc, a_log);
        }

        public Subscription ReleaseSubscription(
            Func<GraphMailbox,bool>
                        a_cmpFunc,
            IATLog a_log = null) {
            Subscription result = null;
            _ = ATLogVerifier.Verify(a_log);
            lock (m_lock) {
                // Resolves to the Subscription overload, which builds a one-entry dictionary
                // internally and returns its value. The mailbox itself stays in the slot.
                releaseSubscription(a_cmpFunc, out result, a_log);
                return result;
            }
        }

        public Dictionary<string,
                          Subscription> ReleaseSubscriptions(
            IATLog a_log = null) {
            // With no predicate, any stored mailbox's subscription is released.
            Func<GraphMailbox,bool>   cmpFunc = null;
            return ReleaseSubscriptions(cmpFunc, a_log);
        }

        public Dictionary<string,
                          Subscription> ReleaseSubscriptions(
            Func<GraphMailbox,bool>
                        a_cmpFunc,
            IATLog a_log = null) {
            Dictionary<string,
                       Subscription> result = null;
            _ = ATLogVerifier.Verify(a_log);
            lock (m_lock) {
                // The dictionary has exactly one entry keyed by the subscription id, or is null
                // when the slot is empty or the predicate rejected or threw.
                releaseSubscription(a_cmpFunc, out result, a_log);
                return result;
            }
        }

        public bool DeleteSubscription(
            Func<Subscription,bool> 
                            a_fnDeleteSubscription,
            IATLog a_log = null) {
            var log = ATLogVerifier.Verify(a_log);
            Subscription subscription = null;
            var fnDeleteSubscription = a_fnDeleteSubscription;
            lock (m_lock) {
                // A null predicate means the subscription of whatever mailbox is stored is
                // released. The mailbox remains in the slot.
                releaseSubscription(null, out subscription, a_log);
                // An empty slot, or a mailbox whose ReleaseSubscription yielded null, counts as
                // nothing left to delete and reports success.
                if (subscription == null) {
                    return true;
                }
                if (fnDeleteSubscription == null) {
                    return true;
                }
                try {
                    // Unlike DeleteMailbox, the callback's own bool becomes the result. An
                    // exception is logged and yields false.
                    return fnDeleteSubscription(subscription);
                }
                catch (Exception err) {
                    log.ERROR(err);
                }
            }
            return false;
        }

        public Dictionary<string,
                          Subscription> Clear(IATLog a_log = null) {
            Dictionary<string,
                       Subscription> result = null;
            _ = ATLogVerifier.Verify(a_log);
            lock (m_lock) {
                // Empties the slot entirely and returns the detached mailbox's subscription keyed
                // by its id. The mailbox object itself is not returned.
                releaseMailbox(null, out result, a_log);
            }
            return result;
        }

        public bool Clear(
                Func<Subscription,bool>
                    a_fnDeleteSubscription,
                IATLog a_log = null) { 
            var log = ATLogVerifier.Verify(a_log);
            Subscription subscription = null;
            var fnDeleteSubscription = a_fnDeleteSubscription;
            lock (m_lock) {
                // Unlike DeleteSubscription, this detaches the whole mailbox before releasing its
                // subscription, so the slot is empty afterwards whatever the callback does.
                releaseMailbox(null, out subscription, a_log);
                if (subscription == null) {
                    return true;
                }
                if (fnDeleteSubscription == null) {
                    return true;
                }
                try {
                    return fnDeleteSubscription(subscription);
                }
                catch (Exception err) {
                    log.ERROR(err);
                }
            }
            return false;
        }

        /// <summary>
        /// Iterate over the mailbox object.
        /// </summary>
        /// <param name="a_log"></param>
        /// <param name="a_handlerFunc"></param>
        public bool ForEachMailbox(
            Func<GraphMailbox, bool> 
                            a_handlerFunc,
                IATLog a_log = null) {
            lock (m_lock) {
                // The slot holds at most one mailbox, so the handler runs once or not at all,
                // under the lock.
                return forEachMailbox(a_handlerFunc, a_log);
            }
        }

        /// <summary>
        /// Iterate over the subscription in the collection.
        /// </summary>
        /// <param name="a_log"></param>
        /// <param name="a_handlerFunc"></param>
        public bool ForEachSubscription(
                Func<GraphMailbox, bool>
                    a_handlerFunc,
                IATLog a_log = null) {
            lock (m_lock) {
                // forEachSubscription forwards to forEachMailbox, so this visits the same single
                // mailbox as ForEachMailbox.
                return forEachSubscription(a_handlerFunc, a_log);
            }
        }

        public bool MakeMailboxCall(
            ATGuid                      a_userGuid,
            Func<GraphMailbox , bool>   a_handlerFunc,
            IATLog                a_log) {
            var log  = ATLogVerifier.Verify(a_log);
            lock (m_lock) { 
                var fn   = a_handlerFunc;
                // A null handler returns false before the slot is even examined.
                if (fn == null) {
                    return false;
                }
                var user = m_user;
                if (user == null) {
                    return false;
                }
                // The handler runs only for the mailbox whose UserGuid equals a_userGuid, compared
                // with ATGuid's != operator. An empty slot or a mismatch gives false.
                if (user.UserGuid != a_userGuid) {
                    return false;
                }
                try {
                    // The handler's bool is returned as is. An exception is logged and gives
                    // false.
                    return fn(user);
                }
                catch (Exception err) {
                    log.ERROR(err);
                }
            }
            return false;
        }

        public bool SetDeltaQueryState(
            ATGuid                      a_userGuid,
            GraphDeltaQueryState        a_state,
            IATLog                a_log) {
            var log  = ATLogVerifier.Verify(a_log);
            lock (m_lock) {
                var user = m_user;
                if (user == null) {
                    return false;
                }
                // The state is written only when the guid matches, and true means
                // SetDeltaQueryState returned without throwing.
                if (user.UserGuid != a_userGuid) {
                    return false;
                }
                try {
                    user.SetDeltaQueryState(a_state);
                    return true;
                }
                catch (Exception err) {
                    log.ERROR(err);
                }
            }
            return false;
        }

        public void SetDeltaState(
            ATGuid                                      a_userGuid,
            Func<GraphDeltaState,
                 GraphDeltaState>                       a_handlerFunc,
                IATLog                                  a_log) {
            var log  = ATLogVerifier.Verify(a_log);
            // This is a read-modify-write under one lock, so concurrent updates for the same
            // mailbox are applied one after another.
            lock (m_lock) {
                var fn   = a_handlerFunc;
                if (fn == null) {
                    return;
                }
                var user = m_user;
                if (user == null) {
                    return;
                }
                if (user.UserGuid != a_userGuid) {
                    return;
                }
                try {
                    // The new value is computed before the assignment. If the handler throws,
                    // DeltaState is left as it was. The method returns void, so the caller cannot
                    // tell whether the update was applied.
                    var newDeltaState = fn(user.DeltaState);
                    user.DeltaState = newDeltaState;
                }
                catch (Exception err) {
                    log.ERROR(err);
                }
            }
        }

        /// <summary>
        /// Adding a subscription for a mailbox. It is required
        /// that the mailbox object has a valid subscription.
        /// This method does not lock.
        /// </summary>
        /// <param name="a_addSub"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        bool addMailbox(
            GraphMailbox
                        a_addSub,
            IATLog a_log) {
            var log = ATLogVerifier.Verify(a_log);
            try {
                // An existing mailbox blocks replacement only while HasOffice365Subscription
                // returns true for it. For example, if the slot holds such a mailbox, false is
                // returned and m_user is unchanged.
                if ((m_user != null) &&
                    m_user.HasOffice365Subscription()) {
                    return false;
                }
                // a_addSub is not checked, so passing null empties the slot and still reports
                // true.
                m_user = a_addSub;
                return true;
            }
            catch (Exception err) {
                log.ERROR(err);
            }
            return false;
        }

        /// <summary>
        /// Adding a user for a mailbox. It is required
        /// that the mailbox object has a valid subscription.
        /// This method does not lock.
        /// </summary>
        /// <param name="a_addUser"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        bool addUser(
            GraphMailbox
                        a_addUser,
            out GraphMailbox
                        a_currentSub,
            IATLog a_log) {
            a_currentSub = null;
            var log = ATLogVerifier.Verify(a_log);
            try {
                // The previous occupant is captured before the overwrite, so the caller receives
                // exactly the mailbox that was displaced. A null a_addUser empties the slot.
                GraphMailbox currentUser = m_user;
                m_user = a_addUser;
                if (currentUser != null) {
                    a_currentSub = currentUser;
                }
                return true;
            }
            catch (Exception err) {
                log.ERROR(err);
            }
            return false;
        }

        /// <summary>
        /// Release the mailbox object.
        ///  This method does not lock.
        /// </summary>
        /// <param name="a_subs"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        bool releaseMailbox(
            Func<GraphMailbox,bool> 
                            a_cmpFunc,
            out Subscription
                            a_subs,
            IATLog a_log) {
            a_subs = null;
            var log = ATLogVerifier.Verify(a_log);
            try {
                // The mailbox is detached through the GraphMailbox overload first, then its
                // subscription is released. True is returned whenever a mailbox was detached, even
                // if that subscription is null.
                releaseMailbox(a_cmpFunc, out GraphMailbox mailbox, a_log);
                if (mailbox != null) {
                    a_subs = mailbox.ReleaseSubscription();
                    return true;
                }
            }
            catch (Exception err) {
                log.ERROR(err);
            }
            return false;
        }

        bool releaseMailbox(
                Func<GraphMailbox,bool>   
                                a_cmpFunc,
                out Dictionary<string, 
                               Subscription>
                                a_subs,
                IATLog a_log) {
            a_subs = null;
            var log = ATLogVerifier.Verify(a_log);
            try {
                releaseMailbox(a_cmpFunc, out GraphMailbox mailbox, a_log);
                if (mailbox != null) {
                    // The id is read before ReleaseSubscription is called, so the key reflects the
                    // mailbox as it was before release.
                    var subid = mailbox.GetSubscriptionId();
                    var subbs = mailbox.ReleaseSubscription();
                    a_subs = new Dictionary<string,Subscription>();
                    // Dictionary.Add throws on a null key. The outer catch logs that and returns
                    // false.
                    a_subs.Add(subid, subbs);
                    return true;
                }
            }
            catch (Exception err) {
                log.ERROR(err);
            }
            return false;
        }

        /// <summary>
        /// This is the core detach shared by every mailbox release path. It clears m_user and hands
        /// the former occupant to the caller.
        /// </summary>
        bool releaseMailbox(
            Func<GraphMailbox,bool> 
                            a_cmpFunc,
            out GraphMailbox
                            a_mbox,
            IATLog a_log) {
            a_mbox = null;
            var log = ATLogVerifier.Verify(a_log);
            try {
                GraphMailbox user = m_user;
                if (user == null) {
                    return false;
                }
                Func<GraphMailbox,bool> cmpFunc = a_cmpFunc;
                if (cmpFunc == null) {
                    a_mbox = m_user;
                    m_user = null;
                    return true;
                }
                // A predicate exception is swallowed and treated as a non-match, so the slot keeps
                // its mailbox and false is returned.
                try {
                    if (cmpFunc(user)) {
                        a_mbox = m_user;
                        m_user = null;
                        return true;
                    }
                }
                catch {
                }
            }
            catch (Exception err) {
                log.ERROR(err);
            }
            return false;
        }

        bool releaseSubscription(
            Func<GraphMailbox,bool> 
                                a_cmpFunc,
            out Subscription
                                a_subscription,
            IATLog a_log) {
            a_subscription = null;
            var log = ATLogVerifier.Verify(a_log);
            try {
                // Delegates to the dictionary overload, then takes its single entry via
                // ElementAt(0). The bool returned is that overload's result.
                bool result = releaseSubscription(a_cmpFunc, 
                                                  out Dictionary<string, Subscription> subscriptions, 
                                                  a_log);
                if (subscriptions != null &&
                    subscriptions.Count > 0) {
                    var kv = subscriptions.ElementAt(0);
                    a_subscription = kv.Value;
                }
                return result;
            }
            catch (Exception err) {
                log.ERROR(err);
            }
            return false;
        }

        bool releaseSubscription(
            Func<GraphMailbox,bool> 
                                a_cmpFunc,
            out Dictionary<string, 
                           Subscription>
                                a_subscription,
            IATLog a_log) {
            a_subscription = null;
            var log = ATLogVerifier.Verify(a_log);
            try {
                // The mailbox stays in the slot. Only its subscription is released through
                // ReleaseSubscription.
                GraphMailbox user = m_user;
                if (user == null) {
                    return false;
                }
                string subid = null;
                Subscription subbs = null;
                Func<GraphMailbox,bool> cmpFunc = a_cmpFunc;
                if (cmpFunc == null) {
                    // The id is read before ReleaseSubscription is called, so the key is the id
                    // the mailbox reported before release.
                    subid = user.GetSubscriptionId();
                    subbs = user.ReleaseSubscription();
                    a_subscription = new Dictionary<string,Subscription>();
                    a_subscription.Add(subid, subbs);
                    return true;
                }
                // A predicate exception is swallowed here. a_subscription stays null and false is
                // returned.
                try {
                    if (cmpFunc(user)) {
                        subid = user.GetSubscriptionId();
                        subbs = user.ReleaseSubscription();
                        a_subscription = new Dictionary<string,Subscription>();
                        a_subscription.Add(subid, subbs);
                        return true;
                    }
                }
                catch {
                }
            }
            catch (Exception err) {
                log.ERROR(err);
            }
            return false;
        }

        bool addUpdateOrClearSubscription(
            Func<GraphMailbox, bool> 
                        a_cmpFunc,
            Subscription
                        a_addSubs,
            out Subscription
                        a_currentSubs,
            IATLog a_log) {
            a_currentSubs = null;
            var log = ATLogVerifier.Verify(a_log);
            try {
                GraphMailbox user = m_user;
                if (user == null) {
                    return false;
                }
                Func<GraphMailbox, bool> cmpFunc = a_cmpFunc;
                if (cmpFunc == null) {
                    // The previous subscription is captured before the overwrite and handed back
                    // through the out parameter. A null a_addSubs clears the property.
                    a_currentSubs = user.Subscription;
                    user.Subscription = a_addSubs;
                    return true;
                }
                try {
                    // With a predicate, the swap happens only if it returns true. A false or
                    // throwing predicate leaves the subscription untouched and returns false.
                    if (cmpFunc(user)) {
                        a_currentSubs = user.Subscription;
                        user.Subscription = a_addSubs;
                        return true;
                    }
                }
                catch {
                }
            }
            catch (Exception err) {
                log.ERROR(err);
            }
            return false;
        }

        /// <summary>
        /// Iterate over the mailbox object.
        /// </summary>
        /// <param name="a_log"></param>
        /// <param name="a_handlerFunc"></param>
        protected bool forEachMailbox(
                Func<GraphMailbox, bool> 
                    a_handlerFunc,
                IATLog a_log) {
            // A null handler yields false. The caller must already hold m_lock, since m_user is
            // read without locking here.
            var fn = a_handlerFunc;
            if (fn == null) {
                return false;
            }
            var log = ATLogVerifier.Verify(a_log);
            try {
                var mailbox = m_user;
                // An empty slot counts as success, with nothing to visit. Otherwise the handler's
                // bool is returned, and an exception is logged and yields false.
                if (mailbox == null) {
                    return true;
                }
                return fn(mailbox);
            }
            catch (Exception err) {
                log.ERROR(err);
            }
            return false;
        }

        /// <summary>
        /// Iterate over the subscription in the collection.
        /// </summary>
        /// <param name="a_log"></param>
        /// <param name="a_handlerFunc"></param>
        protected bool forEachSubscription(
                Func<GraphMailbox, bool> 
                    a_handlerFunc,
                IATLog a_log) {
            // There is one mailbox with one subscription, so iterating subscriptions is the same
            // as iterating the mailbox.
            return forEachMailbox(a_handlerFunc, a_log);
        }
    }
}
