/*
 * Wraps Microsoft Graph change-notification subscriptions in blocking static helpers that create,
 * renew, look up, list and delete them. It also reconciles Graph's answers with a local
 * IGraphSubscriptionCollection of mailboxes. Each Graph request is built from the
 * GraphServiceClient and then waited on, either with the caller's cancellation token or with one
 * of the class's timeouts given in seconds. Failures are logged and come back as null, false or
 * (false, null), so callers test return values instead of catching exceptions.
 * UpdateOrCreateGraphSubscription chains an existence check, a renewal and a create.
 * RemoveInvalidSubscriptions lists Graph's subscriptions, compares them with the locally stored
 * ids and releases the ones Graph did not report.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Threading;

namespace CALBEREL.XPGraphAPILibrary.Subscriptions
{
    /// <summary>
    /// Holds no instance state. Every member is static, and the only shared state is the four
    /// public timeout fields, so changing one affects every later request from any caller.
    /// </summary>
    public class GraphSubscriptionFunctions : GraphHelperFunctions
    {
        /// <summary>
        /// These timeouts are in seconds and are multiplied by 1000 because Task.Wait takes
        /// milliseconds, so 30 becomes a 30000 ms wait. They are used only on the path where no
        /// cancellation token is used.
        /// </summary>
        public static int MaxWaitDeleteSubscriptionInSeconds = 30;
        public static int MaxWaitUpdateSubscriptionInSeconds = 30;
        public static int MaxWaitAddSubscriptionInSeconds = 30;
        /// <summary>
        /// Listing gets a longer default, 40 s (40000 ms), than the add, update and delete waits
        /// for a single subscription.
        /// </summary>
        public static int MaxWaitGetSubscriptionsInSeconds = 40;

        /// <summary>
        /// Takes an expiration time and subtracts 70.5 hours (4230 minutes, the lifetime set on
        /// create and renew) to get the moment it was last set. It returns true once the time since
        /// then reaches GraphResourceDefines.SubscriptionUpdateIntervall. Example: for an
        /// expiration 60 hours from now, that moment lies 10.5 hours back, so the result is true
        /// only if the interval is at most 10.5 hours. The input is compared with DateTime.UtcNow,
        /// so a local-time value shifts the result by the UTC offset.
        /// </summary>
        public static bool IsUpdateRequired(DateTime a_dateTime)
        {
            return (((DateTime.UtcNow - a_dateTime.AddMinutes(-70.5 * 60.0))
                >= GraphResourceDefines.SubscriptionUpdateIntervall)
                    ? true : false);
        }

        /// <summary>
        /// Keeps only the flag from ExistsGraphSubscriptionEx. A null client, a null reply and a
        /// failed request all read as false.
        /// </summary>
        protected static bool ExistsGraphSubscription(GraphServiceClient a_graphClient,
            string a_subscriptionId, IATLog a_log)
        {
            return ExistsGraphSubscriptionEx(a_graphClient, a_subscriptionId, a_log).Item1;
        }

        /// <summary>
        /// Fetches one subscription by id with a blocking GetAsync().Result and pairs the outcome
        /// with the object. No timeout or token applies here, so the call waits as long as the
        /// request takes. The pair is (true, subscription) only when Graph returned a non-null
        /// object. Any exception, such as a failed request for an id Graph does not know, is logged
        /// as an error and gives (false, null).
        /// </summary>
        protected static (bool, Subscription) ExistsGraphSubscriptionEx(GraphServiceClient a_graphClient,
            string a_subscriptionId, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    string subscriptionId = a_subscriptionId ?? "null";

                    return $"ExistsGraphSubscriptionEx for id({subscriptionId}) failed. " +
                        $"argument(graphClient) == null.";
                });

                return (false, null);
            }

            Subscription subscription = null;

            try
            {
                subscription = graphClient.Subscriptions[a_subscriptionId].Request().GetAsync().Result;
                if (subscription == null)
                {
                    return (false, null);
                }
                return (true, subscription);
            }
            catch (Exception ex)
            {
                subscription = null;
                log.ERROR(ex);
            }

            return (false, null);
        }

        /// <summary>
        /// Creates a subscription for one mailbox address and returns Graph's created object. It
        /// returns null when the address is null or empty, the client is null, Graph replies with
        /// null or the request throws. The address is put into the SubscriptionResource format
        /// string, so the resource path follows that template.
        /// </summary>
        protected static Subscription CreateGraphSubscription(GraphServiceClient a_graphClient,
            string a_mailAddr, CancellationToken? a_cancelToken, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            string mailAddr = a_mailAddr;
            if (string.IsNullOrEmpty(mailAddr))
            {
                log.WARNING(() =>
                {
                    string mailAddrText = mailAddr ?? "null";

                    return $"CreateGraphSubscription failed. " +
                        $"argument(mailAddr) == null.";
                });

                return null;
            }

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    string mailAddrText = mailAddr ?? "null";

                    return $"CreateGraphSubscription for mail({mailAddrText}) failed. " +
                        $"argument(graphClient) == null.";
                });

                return null;
            }

            bool useCancelToken = UseCancelToken(a_cancelToken);

            try
            {
                var graphRequest = graphClient.Subscriptions.Request();
                // Expiration is set 70.5 hours ahead of now in UTC, the same figure
                // IsUpdateRequired subtracts. ClientState carries
                // GraphResourceDefines.SubscriptionIdentifier as text; Graph echoes it in each
                // notification sent to NotificationUrl, where the receiver can compare it.
                Subscription subscription2Create = 
                    new Subscription
                    {
                        ChangeType = SubscriptionChangeType,
                        NotificationUrl = GraphResourceDefines.NotificationUrl,
                        Resource = string.Format(SubscriptionResource, mailAddr),
                        ExpirationDateTime = DateTimeOffset.UtcNow.AddMinutes(70.5 * 60.0),
                        ClientState = GraphResourceDefines.SubscriptionIdentifier.ToString(),
                    };

                Subscription subscriptionCreated = null;
                // UseCancelToken picks the wait path. With a token, cancellation makes Wait throw
                // OperationCanceledException, which is caught, logged and gives null. Without one,
                // the wait is bounded by MaxWaitAddSubscriptionInSeconds.
                if (useCancelToken)
                {
                    CancellationToken cancelToken = a_cancelToken.Value;
                    var task = graphRequest.AddAsync(subscription2Create, cancelToken);
                    task.Wait(cancelToken);
                    subscriptionCreated = task.Result;
                }
                else
                {
                    var task = graphRequest.AddAsync(subscription2Create);
                    task.Wait(MaxWaitAddSubscriptionInSeconds * 1000);
                    subscriptionCreated = task.Result;
                }
                // A null reply is logged as a warning and then returned, so the caller gets null
                // here just as after an exception.
                if (subscriptionCreated == null)
                {
                    log.WARNING(() => 
                    {
                        string mailAddrText = a_mailAddr ?? "null";

                        return $"CreateGraphSubscription for mail({mailAddrText}) failed. " +
                            $"subscription == null.";
                    });
                }

                return subscriptionCreated;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Renews a subscription by id. The request body holds only ExpirationDateTime, so the
        /// PATCH sent by UpdateAsync changes only the expiration, moving it to 70.5 hours from now.
        /// It returns Graph's updated subscription, or null on a null client, a null reply or any
        /// exception, including one for an unknown id.
        /// </summary>
        protected static Subscription UpdateGraphSubscription(GraphServiceClient a_graphClient,
            string a_subscriptionId, CancellationToken? a_cancelToken, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    string subscriptionId = a_subscriptionId ?? "null";

                    return $"UpdateGraphSubscription for id({subscriptionId}) failed. " +
                        $"argument(graphClient) == null.";
                });

                return null;
            }

            bool useCancelToken = UseCancelToken(a_cancelToken);
            try
            {
                var graphRequest = graphClient.Subscriptions[a_subscriptionId].Request();
                Subscription subscription2Update =
                    new Subscription
                    {
                        ExpirationDateTime = DateTimeOffset.UtcNow.AddMinutes(70.5 * 60.0),
                    };

                Subscription subscriptionUpdated = null;
                if (useCancelToken)
                {
                    CancellationToken cancelToken = a_cancelToken.Value;
                    var task = graphRequest.UpdateAsync(subscription2Update, cancelToken);
                    task.Wait(cancelToken);
                    subscriptionUpdated = task.Result;
                }
                else
                {
                    var task = graphRequest.UpdateAsync(subscription2Update);
                    task.Wait(MaxWaitUpdateSubscriptionInSeconds * 1000);
                    subscriptionUpdated = task.Result;
                }
                if (subscriptionUpdated == null)
                {
                    log.WARNING(() =>
                    {
                        string subscriptionId = a_subscriptionId ?? "null";

                        return $"UpdateGraphSubscription for id({subscriptionId}) failed. " +
                            $"subscription == null.";
                    });
                }

                return subscriptionUpdated;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Renews a subscription held by the caller instead of one named by id. Its Id selects the
        /// target, and the whole object, not a new one, is sent as the update body. The caller's
        /// object is changed in place: its ExpirationDateTime is overwritten before sending, so it
        /// keeps the new time even when the call fails.
        /// </summary>
        protected static Subscription UpdateGraphSubscription(GraphServiceClient a_graphClient, 
            Subscription a_subscription2Update, CancellationToken? a_cancelToken, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            Subscription subscription2Update = a_subscription2Update;
            if (subscription2Update == null)
            {
                log.WARNING(() =>
                {
                    return $"UpdateGraphSubscription failed. " +
                        $"argument(subscription2Update) == null.";
                });

                return null;
            }

            string subscriptionId;
            // Any exception while reading Id is logged and ends the call with null before the
            // client is checked.
            try
            {
                subscriptionId = subscription2Update.Id;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);

                return null;
            }

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    string subscriptionIdText = subscriptionId ?? "null";

                    return $"UpdateGraphSubscription for id({subscriptionIdText}) failed. " +
                        $"argument(graphClient) == null.";
                });

                return null;
            }

            bool useCancelToken = UseCancelToken(a_cancelToken);
            try
            {
                var graphRequest = graphClient.Subscriptions[subscriptionId].Request();
                a_subscription2Update.ExpirationDateTime = DateTimeOffset.UtcNow.AddMinutes(70.5 * 60.0);

                Subscription subscriptionUpdated = null;
                if (useCancelToken)
                {
                    CancellationToken cancelToken = a_cancelToken.Value;
                    var task = graphRequest.UpdateAsync(a_subscription2Update, cancelToken);
                    task.Wait(cancelToken);
                    subscriptionUpdated = task.Result;
                }
                else
                {
                    var task = graphRequest.UpdateAsync(a_subscription2Update);
                    task.Wait(MaxWaitUpdateSubscriptionInSeconds * 1000);
                    subscriptionUpdated = task.Result;
                }
                if (subscriptionUpdated == null)
                {
                    log.WARNING(() =>
                    {
                        string subscriptionIdText = subscriptionId ?? "null";

                        return $"UpdateGraphSubscription for id({subscriptionIdText}) failed. " +
                            $"subscription == null.";
                    });
                }

                return subscriptionUpdated;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Reads the current subscription first and reuses it as the update body. If that read
        /// throws or returns null, it sends a new Subscription holding only the expiration instead.
        /// Both cases go through UpdateAsync on the same id with the usual token-or-timeout wait
        /// and the same null-on-failure result.
        /// </summary>
        protected static Subscription TryUpdateExistingFirstOrCreateGraphSubscription(
            GraphServiceClient a_graphClient, string a_subscriptionId, CancellationToken? a_cancelToken, 
            IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    string subscriptionId = a_subscriptionId ?? "null";

                    return $"TryUpdateExistingFirstOrCreateGraphSubscription for id({subscriptionId}) failed. " +
                        $"argument(graphClient) == null.";
                });

                return null;
            }

            bool useCancelToken = UseCancelToken(a_cancelToken);
            Subscription subscription2Update = null;

            try
            {
                // This read has no timeout or token, and every exception from it is discarded
                // without logging, leaving subscription2Update null for the next step.
                subscription2Update = graphClient.Subscriptions[a_subscriptionId].Request().GetAsync().Result;
            }
            catch 
            {
                subscription2Update = null;
            }

            try
            {
                var graphRequest = graphClient.Subscriptions[a_subscriptionId].Request();
                if (subscription2Update == null)
                {
                    subscription2Update = new Subscription();
                }
                // When the fetched object is reused, all its properties go into the update body
                // along with the new expiration.
                subscription2Update.ExpirationDateTime = DateTimeOffset.UtcNow.AddMinutes(70.5 * 60.0);
                
                Subscription subscriptionUpdated = null;
                if (useCancelToken)
                {
                    CancellationToken cancelToken = a_cancelToken.Value;
                    var task = graphRequest.UpdateAsync(subscription2Update, cancelToken);
                    task.Wait(cancelToken);
                    subscriptionUpdated = task.Result;
                }
                else
                {
                    var task = graphRequest.UpdateAsync(subscription2Update);
                    task.Wait(MaxWaitUpdateSubscriptionInSeconds * 1000);
                    subscriptionUpdated = task.Result;
                }
                if (subscriptionUpdated == null)
                {
                    log.WARNING(() =>
                    {
                        string subscriptionId = a_subscriptionId ?? "null";

                        return $"TryUpdateExistingFirstOrCreateGraphSubscription for id({subscriptionId}) failed. " +
                            $"subscription == null.";
                    });
                }

                return subscriptionUpdated;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Deletes one subscription by id and returns true once the wait returns without an
        /// exception. A null or empty id counts as nothing to delete and returns true without a
        /// request. With a null client, building the request throws, and that exception is logged
        /// and gives false.
        /// </summary>
        protected static bool DeleteGraphSubscription(GraphServiceClient a_graphClient,
            string a_subscriptionId, CancellationToken? a_cancelToken, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            string subscriptionId = a_subscriptionId;
            if (string.IsNullOrEmpty(subscriptionId))
            {
                return true;
            }

            GraphServiceClient graphClient = a_graphClient;

            bool useCancelToken = UseCancelToken(a_cancelToken);

            try
            {
                var graphRequest = graphClient.Subscriptions[subscriptionId].Request();
                if (useCancelToken)
                {
                    CancellationToken cancelToken = a_cancelToken.Value;
                    var task = graphRequest.DeleteAsync(cancelToken);
                    task.Wait(cancelToken);
                }
                else
                {
                    var task = graphRequest.DeleteAsync();
                    task.Wait(MaxWaitDeleteSubscriptionInSeconds * 1000);
                }

                return true;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Calls DeleteGraphSubscription for each non-empty id in list order, and each failed
        /// delete is logged there. The per-id results are not collected, so true means the loop ran
        /// to the end, not that every delete succeeded. A null or empty list returns true without
        /// any request.
        /// </summary>
        protected static bool DeleteGraphSubscriptions(GraphServiceClient a_graphClient, 
            List<string> a_subscriptionIds, CancellationToken? a_cancelToken, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            List<string> subscriptionIds = a_subscriptionIds;
            if (subscriptionIds == null)
            {
                return true;
            }

            if (subscriptionIds.Count < 1)
            {
                return true;
            }

            GraphServiceClient graphClient = a_graphClient;
            try
            {
                foreach (string subscriptionId in subscriptionIds)
                {
                    if (string.IsNullOrEmpty(subscriptionId))
                    {
                        continue;
                    }

                    DeleteGraphSubscription(graphClient, subscriptionId, a_cancelToken, a_log);
                }

                return true;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Deletes every entry on one listing page that is non-null and has a non-empty Id. It then
        /// calls Clear on the page viewed as ICollection&lt;Subscription&gt;. A null page returns
        /// true at once, and a null client logs a warning and returns false before any request.
        /// </summary>
        protected static bool DeleteGraphSubscriptions(GraphServiceClient a_graphClient,
            IGraphServiceSubscriptionsCollectionPage subscriptions, CancellationToken? a_cancelToken, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            if (subscriptions == null)
            {
                return true;
            }

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    return $"DeleteGraphSubscriptions failed. " +
                        $"GraphServiceClient == null.";
                });

                return false;
            }

            try
            {
                foreach (Subscription subscription in subscriptions)
                {
                    if (subscription == null)
                    {
                        continue;
                    }
                    string subscriptionId = subscription.Id;
                    if (string.IsNullOrEmpty(subscriptionId))
                    {
                        continue;
                    }
                    DeleteGraphSubscription(graphClient, subscriptionId, a_cancelToken, log);
                }

                (subscriptions as ICollection<Subscription>).Clear();
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Fetches the page of subscriptions that one GetAsync on the subscriptions collection
        /// returns. The wait uses either the token or MaxWaitGetSubscriptionsInSeconds (40000 ms by
        /// default). The page is returned as is, or null after a warning about a null client or
        /// after a logged exception.
        /// </summary>
        protected static IGraphServiceSubscriptionsCollectionPage GetGraphSubscriptionPage(
            GraphServiceClient a_graphClient, CancellationToken? a_cancelToken, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    return $"GetGraphSubscriptions failed. " +
                        $"GraphServiceClient == null.";
                });

                return null;
            }

            bool useCancelToken = UseCancelToken(a_cancelToken);

            try
            {
                var graphRequest = graphClient.Subscriptions.Request();
                if (useCancelToken)
                {
                    CancellationToken cancelToken = a_cancelToken.Value;
                    var task = graphRequest.GetAsync(cancelToken);
                    task.Wait(cancelToken);
                    return task.Result;
                }
                else
                {
                    var task = graphRequest.GetAsync();
                    task.Wait(MaxWaitGetSubscriptionsInSeconds * 1000);
                    return task.Result;
                }
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Turns the page from GetGraphSubscriptionPage into a map keyed by subscription id,
        /// skipping null entries and ids that are null, empty or whitespace. Only the items of that
        /// one page are read. Null means the client was null, the listing failed or building the
        /// map threw. An empty map instead means Graph returned no usable ids, and callers treat
        /// the two differently.
        /// </summary>
        protected static Dictionary<string, Subscription> GetGraphSubscriptions(
            GraphServiceClient a_graphClient, CancellationToken? a_cancelToken, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    return $"GetGraphSubscriptions failed. " +
                        $"GraphServiceClient == null.";
                });

                return null;
            }

            IGraphServiceSubscriptionsCollectionPage upnSubscription
                = GetGraphSubscriptionPage(a_graphClient, a_cancelToken, log);

            if (upnSubscription == null)
            {
                return null;
            }

            try
            {
                var subscriptionDict = new Dictionary<string, Subscription>();

                foreach (Subscription subscription in upnSubscription)
                {
                    if (subscription == null)
                    {
                        continue;
                    }

                    string subscriptionId = subscription.Id;
                    if (string.IsNullOrWhiteSpace(subscriptionId))
                    {
                        continue;
                    }
                    // For a duplicate id the last entry wins. The indexer overwrites, whereas a
                    // second Add with the same key would throw ArgumentException and turn the
                    // whole result into null.
                    if (subscriptionDict.ContainsKey(subscriptionId))
                    {
                        subscriptionDict[subscriptionId] = subscription;
                    }
                    else
                    {
                        subscriptionDict.Add(subscriptionId, subscription);
                    }
                }

                return subscriptionDict;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Walks the local collection and collects each stored subscription id that is missing from
        /// the dictionary of ids Graph reported. Mailboxes that are null or have an empty id are
        /// skipped. If two mailboxes hold the same missing id, it is added twice. A null argument
        /// or an exception during the walk gives null.
        /// </summary>
        protected static List<string> GetInvalidSubscriptionIds(IGraphSubscriptionCollection a_subscriptionCollection,
            Dictionary<string, Subscription> a_validSubscriptionDict, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            IGraphSubscriptionCollection subscriptionCollection = a_subscriptionCollection;
            if (subscriptionCollection == null)
            {
                return null;
            }

            Dictionary<string, Subscription> validSubscriptionDict = a_validSubscriptionDict;
            if (validSubscriptionDict == null)
            {
                return null;
            }

            try
            {
                var invalidSubscriptionIds = new List<string>();
                // Every path of the callback returns true, and the list it fills is captured by
                // the lambda and returned after ForEachSubscription finishes.
                subscriptionCollection.ForEachSubscription((GraphMailbox mbox) =>
                {
                    if (mbox == null)
                    {
                        return true;
                    }

                    string subscriptionId = mbox.GetSubscriptionId();
                    if (string.IsNullOrEmpty(subscriptionId))
                    {
                        return true;
                    }
                    if (validSubscriptionDict.ContainsKey(subscriptionId))
                    {
                        return true;
                    }

                    invalidSubscriptionIds.Add(subscriptionId);
                    return true;
                });

                return invalidSubscriptionIds;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Releases each listed id from the local collection with ReleaseSubscription and passes
        /// each Subscription it gets back to the optional handler. A null or empty id and a null
        /// release result skip that entry. A null collection gives false, and a null or empty list
        /// gives true with nothing released.
        /// </summary>
        protected static bool RemoveInvalidSubscriptionIds(IGraphSubscriptionCollection a_subscriptionCollection, 
            List<string> a_invalidSubscriptionList, Func<Subscription, bool> a_fnSubscriptionHandler, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            IGraphSubscriptionCollection subscriptionCollection = a_subscriptionCollection;
            if (subscriptionCollection == null)
            {
                return false;
            }

            List<string> invalidSubscriptionList = a_invalidSubscriptionList;
            if (invalidSubscriptionList == null)
            {
                return true;
            }

            if (invalidSubscriptionList.Count < 1)
            {
                return true;
            }

            // A null handler is allowed; ids are still released and only the callback step is
            // skipped.
            Func<Subscription, bool> fnSubscriptionHandler = a_fnSubscriptionHandler;

            try
            {
                foreach (string subscriptionId in invalidSubscriptionList)
                {
                    if (string.IsNullOrEmpty(subscriptionId))
                    {
                        continue;
                    }

                    Subscription removedSubscription
                        = subscriptionCollection.ReleaseSubscription(subscriptionId);
                    if (removedSubscription == null)
                    {
                        continue;
                    }
                    if (fnSubscriptionHandler == null)
                    {
                        continue;
                    }
                    // A handler returning false stops the loop, and the method still returns true.
                    // A handler that throws is ignored without logging, and the loop goes on with
                    // the next id.
                    try
                    {
                        if (fnSubscriptionHandler(removedSubscription) == false)
                        {
                            break;
                        }
                    }
                    catch { }
                }

                return true;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Reconciles the local collection with Graph in three steps: list Graph's subscriptions,
        /// find stored ids missing from that list, and release them through
        /// RemoveInvalidSubscriptionIds, which also calls the handler. A null client or collection
        /// gives false before any request.
        /// </summary>
        protected static bool RemoveInvalidSubscriptions(GraphServiceClient a_graphClient, 
            CancellationToken? a_cancelToken, object a_lockObject, 
            IGraphSubscriptionCollection a_subscriptionCollection, 
            Func<Subscription, bool> a_fnSubscriptionHandler, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    return $"RemoveInvalidSubscriptions failed. " +
                        $"GraphServiceClient == null.";
                });

                return false;
            }

            if (a_subscriptionCollection == null)
            {
                return false;
            }

            object lockObject = a_lockObject;

            try
            {
                List<string> invalidSubscriptionList = null;

                // The Graph listing runs before any lock is taken. Only null stops here; an empty
                // dictionary is a valid reply. Example: Graph lists zero subscriptions while three
                // mailboxes hold ids, so all three ids count as invalid and are released.
                var subscriptionDict = GetGraphSubscriptions(graphClient, a_cancelToken, log);
                if (subscriptionDict == null)
                {
                    return false;
                }

                // The lock on a_lockObject covers only the comparison, not the release that
                // follows it. With a null lock object the comparison runs unlocked.
                if (lockObject != null)
                {
                    lock (lockObject)
                    {
                        invalidSubscriptionList = GetInvalidSubscriptionIds(
                            a_subscriptionCollection, subscriptionDict, log);
                    }
                }
                else
                {
                    invalidSubscriptionList = GetInvalidSubscriptionIds(
                        a_subscriptionCollection, subscriptionDict, log);
                }

                // Null here also covers an exception inside GetInvalidSubscriptionIds, and that
                // case is reported as success with nothing removed.
                if (invalidSubscriptionList == null)
                {
                    return true;
                }

                if (invalidSubscriptionList.Count < 1)
                {
                    return true;
                }
                
                return RemoveInvalidSubscriptionIds(a_subscriptionCollection, 
                    invalidSubscriptionList, a_fnSubscriptionHandler, log);
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Builds a map from user guid to mail address for each mailbox that has no Subscription
        /// object. Null mailboxes, the empty guid and empty mail are skipped. A guid seen twice
        /// keeps the last mail address. Null means a null collection or an exception during the
        /// walk.
        /// </summary>
        protected static Dictionary<ATGuid, string> GetUnsubscribedUsers(
            IGraphSubscriptionCollection a_subscriptionCollection, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            IGraphSubscriptionCollection subscriptionCollection = a_subscriptionCollection;
            if (subscriptionCollection == null)
            {
                return null;
            }

            try
            {
                var unsubscribedUserDict = new Dictionary<ATGuid, string>();
                subscriptionCollection.ForEachMailbox(
                    (GraphMailbox mbox) =>
                    {
                        if (mbox == null)
                        {
                            return true;
                        }

                        if (mbox.Subscription != null)
                        {
                            return true;
                        }
                        ATGuid userGuid = mbox.UserGuid;
                        string mail = mbox.Mail;
                        if (ATGuid.EmptyGuid() == userGuid)
                        {
                            return true;
                        }
                        if (string.IsNullOrEmpty(mail))
                        {
                            return true;
                        }
                        if (unsubscribedUserDict.ContainsKey(userGuid))
                        {
                            unsubscribedUserDict[userGuid] = mail;
                        }
                        else
                        {
                            unsubscribedUserDict.Add(userGuid, mail);
                        }

                        return true;
                    });

                return unsubscribedUserDict;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Creates a Graph subscription for the mailbox's mail address, stores it under the
        /// mailbox's UserGuid and returns what SetSubscription returns. A null client, collection
        /// or mailbox, or empty mail, gives false before any request. A failed create gives false
        /// without touching the collection.
        /// </summary>
        protected static bool CreateSubscription(GraphServiceClient a_graphClient,
            CancellationToken? a_cancelToken,
            IGraphSubscriptionCollection a_subscriptionCollection, GraphMailbox a_mbox, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    return $"CreateSubscription failed. " +
                        $"GraphServiceClient == null.";
                });

                return false;
            }

            IGraphSubscriptionCollection subscriptionCollection = a_subscriptionCollection;
            if (subscriptionCollection == null)
            {
                return false;
            }

            GraphMailbox mbox = a_mbox;
            if (mbox == null)
            {
                return false;
            }

            try
            {
                ATGuid userGuid = mbox.UserGuid;
                string mail = mbox.Mail;
                if (string.IsNullOrEmpty(mail))
                {
                    return false;
                }

                Subscription subscription =
                    CreateGraphSubscription(graphClient, mail, a_cancelToken, log);

                if (subscription == null)
                {
                    return false;
                }

                return subscriptionCollection.SetSubscription(userGuid, subscription);
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Renews the subscription whose id the mailbox reports through GetSubscriptionId, then
        /// stores Graph's returned object under the mailbox's UserGuid and returns what
        /// SetSubscription returns. The mail check only gates the call; the address is not part of
        /// the request. A null input, empty mail or a failed renewal gives false.
        /// </summary>
        protected static bool UpdateSubscription(GraphServiceClient a_graphClient,
            CancellationToken? a_cancelToken,
            IGraphSubscriptionCollection a_subscriptionCollection, GraphMailbox a_mbox, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            GraphServiceClient graphClient = a_graphClient;
            if (graphClient == null)
            {
                log.WARNING(() =>
                {
                    return $"UpdateSubscription failed. " +
                        $"GraphServiceClient == null.";
                });

                return false;
            }

            IGraphSubscriptionCollection subscriptionCollection = a_subscriptionCollection;
            if (subscriptionCollection == null)
            {
                return false;
            }

            GraphMailbox mbox = a_mbox;
            if (mbox == null)
            {
                return false;
            }

            try
            {
                ATGuid userGuid = mbox.UserGuid;
                string mail = mbox.Mail;
                if (string.IsNullOrEmpty(mail))
                {
                    return false;
                }

                Subscription subscription = UpdateGraphSubscription(graphClient, mbox.GetSubscriptionId(), a_cancelToken, log);

                if (subscription == null)
                {
                    return false;
                }

                return subscriptionCollection.SetSubscription(userGuid, subscription);
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Chooses in a fixed order. With no local Subscription it creates. If Graph does not
        /// return the local subscription's id it creates. Otherwise it renews, and it creates if
        /// the renewal fails. The client and collection are checked only by the called methods: a
        /// null client makes ExistsGraphSubscriptionEx give false, and the CreateSubscription that
        /// follows also returns false.
        /// </summary>
        protected static bool UpdateOrCreateGraphSubscription(GraphServiceClient a_graphClient, 
            CancellationToken? a_cancelToken,
            IGraphSubscriptionCollection a_subscriptionCollection, GraphMailbox a_mbox, IATLog a_log)
        {
            var log = ATLogVerifier.Verify(a_log);

            if (a_mbox == null)
            {
                return false;
            }

            Subscription subscription = a_mbox.Subscription;
            if (subscription == null)
            {
                return CreateSubscription(
                    a_graphClient, a_cancelToken, a_subscriptionCollection, a_mbox, log);
            }

            // The existence check uses Id from the mailbox's Subscription object. The renewal
            // below targets whatever id mbox.GetSubscriptionId() reports.
            if (ExistsGraphSubscriptionEx(a_graphClient, subscription.Id, log).Item1 == false)
            {
                return CreateSubscription(
                    a_graphClient, a_cancelToken, a_subscriptionCollection, a_mbox, log);
            }

            if (true == UpdateSubscription(
                a_graphClient, a_cancelToken, a_subscriptionCollection, a_mbox, log))
            {
                return true;
            }

            // A failed renewal falls back to creating a new subscription, which CreateSubscription
            // stores for the same UserGuid through SetSubscription.
            return CreateSubscription(
                 a_graphClient, a_cancelToken, a_subscriptionCollection, a_mbox, log);
        }
    }
}
