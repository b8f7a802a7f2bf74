/*
 * Runs directory queries on a fixed number of background workers and reports the outcome through
 * callbacks. Enqueue stores each job twice: in a blocking collection that the workers take from in
 * order, and in a dictionary keyed by query key that rejects duplicate keys and lets Cancel find
 * the job. When a worker takes a job, it removes the key from the dictionary. It then skips the
 * job if it is canceled, reports a timeout if the time limit has passed since the job was
 * enqueued, or otherwise runs the job's function and, for jobs with one finished callback, passes
 * the result to it. Dispose stops new additions, and the workers exit once the collection is
 * empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.Query;

namespace CALBEREL.Atlas.VDir
{
    public class QueryJobQueue : IDisposable
    {
        /// <summary>
        /// The types of query jobs
        /// </summary>
        public enum QueryJobType
        {
            WithOneFinishedDelegate, // one query finished callback with status and results
            WithTwoDelegates         // contacts found callback and search finished callback with reason
        }

        #region QueryJob class

        /// <summary>
        /// One queued query: its key, its query, the function to run and the callbacks for its
        /// JobType. Each constructor sets only the callbacks for its own job type, so the others
        /// stay null.
        /// </summary>
        class QueryJob
        {
            public readonly QueryJobType JobType;
            public readonly ATGuid QueryKey;
            public readonly ATQuery Query;
            public readonly Func<ATQuery, Tuple<int, List<VDRecord>>> Function;

            /// <summary>
            /// Cancel or CancelAll set this while the job waits in the collection. The worker reads
            /// it only once, when it takes the job, so setting it after the function has started
            /// has no effect.
            /// </summary>
            public bool Canceled;
            /// <summary>
            /// Taken at construction, so the time limit also counts the time the job spends waiting
            /// in the collection.
            /// </summary>
            public DateTime TimeStamp;

            public readonly VDQueryFinishedDelegate QueryFinishedCallback;

            public readonly VDServices.VDContactsFoundDelegate ContactsFoundCallback;
            public readonly VDServices.VDSearchFinishedDelegate SearchFinishedCallback;

            /// <summary>
            /// Create a new query job with one finished callback
            /// </summary>
            public QueryJob(ATGuid a_queryKey, ATQuery a_query, Func<ATQuery, Tuple<int, List<VDRecord>>> a_function, VDQueryFinishedDelegate a_finishedCallback, bool a_canceled)
            {
                this.QueryKey = a_queryKey;
                JobType = QueryJobType.WithOneFinishedDelegate;
                QueryFinishedCallback = a_finishedCallback;
                Query = a_query;
                Function = a_function;
                Canceled = a_canceled;
                TimeStamp = DateTime.UtcNow;
            }

            /// <summary>
            /// Create a new query job with two delegates - contacts found callback and search finished callback with reason
            /// </summary>
            public QueryJob(ATGuid a_queryKey, ATQuery a_query, Func<ATQuery, Tuple<int, List<VDRecord>>> a_function, 
                VDServices.VDContactsFoundDelegate a_contactsFoundCallback, VDServices.VDSearchFinishedDelegate a_searchFinishedCallback, bool a_canceled)
            {
                this.QueryKey = a_queryKey;
                JobType = QueryJobType.WithTwoDelegates;
                ContactsFoundCallback = a_contactsFoundCallback;
                SearchFinishedCallback = a_searchFinishedCallback;
                Query = a_query;
                Function = a_function;
                Canceled = a_canceled;
                TimeStamp = DateTime.UtcNow;
            }

            /// <summary>
            /// Example: with Query.TimeLimit 240 and a job created at 10:00:00 UTC, a worker taking
            /// it at 10:04:01 finds 10:04:00 earlier than now and treats the job as timed out. A
            /// TimeLimit of 0 or less times out any job that waited at all.
            /// </summary>
            public bool IsTimedOut()
            {
                return TimeStamp.AddSeconds(Query.TimeLimit) < DateTime.UtcNow;
            }
        }

        #endregion

        /// <summary>
        /// Shared by all worker tasks. It also holds canceled jobs until a worker takes them and
        /// drops them.
        /// </summary>
        readonly BlockingCollection<QueryJob> m_jobs =
             new BlockingCollection<QueryJob>();
        /// <summary>
        /// Holds only the jobs that no worker has taken yet. It is used to reject duplicate keys
        /// and to find jobs for Cancel.
        /// </summary>
        readonly ConcurrentDictionary<ATGuid, QueryJob> m_jobLookup =
            new ConcurrentDictionary<ATGuid, QueryJob>();

        /// <summary>
        /// Starts a_workerCount long-running tasks that all take from the same collection. With
        /// zero or a negative count, no task starts and queued jobs are never processed.
        /// </summary>
        public QueryJobQueue(int a_workerCount)
        {
            for (var i = 0; i < a_workerCount; i++)
            {
                Log.Common.TRACE("Starting QueryJobQueue task");
                System.Threading.Tasks.Task.Factory.StartNew(StartQuery, System.Threading.Tasks.TaskCreationOptions.LongRunning);
            }
        }

        public void Dispose()
        {
            Log.Common.TRACE("Stopping QueryJobQueue task");
            // After CompleteAdding, further Add calls throw, and each worker's consuming loop ends
            // once the remaining jobs have been taken. This call does not wait for the workers.
            m_jobs.CompleteAdding();
        }

        /// <summary>
        /// Queue a new query task with one finished callback
        /// </summary>
        /// <returns>false if the query is already in the queue</returns>
        public bool Enqueue(ATGuid a_queryKey, Func<ATQuery, Tuple<int, List<VDRecord>>> a_func, ATQuery a_query,
            VDQueryFinishedDelegate a_finishedCallback)
        {
            if (a_queryKey.IsEmptyGuid)
                return false;

            QueryJob job = new QueryJob(a_queryKey, a_query, a_func, a_finishedCallback, false);

            // TryAdd fails while a job with the same key is still waiting. Once a worker takes a
            // job, its key is free again, so the same key can be queued while the earlier job is
            // running.
            if (m_jobLookup.TryAdd(a_queryKey, job))
            {
                Log.Common.TRACE(() => $"Queueing new query '{a_queryKey}' of type '{job.JobType}': {a_query}");

                // The lookup entry must exist before the job enters the collection. Otherwise a
                // worker could take the job and run its TryRemove first, leaving a stale entry
                // that blocks the key from ever being queued again.
                m_jobs.Add(job);
                return true;
            }
            else
            {
                Log.Common.TRACE(() => $"Query '{a_queryKey}' is not queued because already in the queue: {a_query}");
                return false;
            }
        }

        /// <summary>
        /// Queue a new query task with two delegates - contacts found callback and search finished callback with reason
        /// </summary>
        /// <returns>false if the query is already in the queue</returns>
        public bool Enqueue(ATGuid a_queryKey, Func<ATQuery, Tuple<int, List<VDRecord>>> a_func, ATQuery a_query, 
            VDServices.VDContactsFoundDelegate a_contactsFoundCallback, VDServices.VDSearchFinishedDelegate a_searchFinishedCallback)
        {
            if (a_queryKey.IsEmptyGuid)
                return false;

            QueryJob job = new QueryJob(a_queryKey, a_query, a_func, a_contactsFoundCallback, a_searchFinishedCallback, false);

            // The duplicate-key and ordering rules are the same as in the single-callback
            // overload; only the stored callbacks differ.
            if (m_jobLookup.TryAdd(a_queryKey, job))
            {
                Log.Common.TRACE(() => $"Queueing new query '{a_queryKey}' of type '{job.JobType}': {a_query}");

                m_jobs.Add(job);
                return true;
            }
            else
            {
                Log.Common.TRACE(() => $"Query '{a_queryKey}' is not queued because already in the queue: {a_query}");
                return false;
            }
        }

        /// <summary>
        /// Cancel a query
        /// </summary>
        public void Cancel(ATGuid a_queryKey)
        {
            Log.Common.TRACE(() => $"Canceling query: {a_queryKey}");

            QueryJob job;
            // Removing the entry frees the key for a new Enqueue at once. The flagged job stays in
            // the collection and is skipped when taken. A job already taken by a worker is not in
            // the lookup, so Cancel does not affect it.
            if (m_jobLookup.TryRemove(a_queryKey, out job))
            {
                Log.Common.TRACE(() => $"Query canceled: {a_queryKey}");
                job.Canceled = true;
            }
        }

        /// <summary>
        /// Cancel all query tasks in the queue
        /// </summary>
        public void CancelAll()
        {
            Log.Common.TRACE(() => $"Canceling all queries in der queue: {m_jobLookup.Count} queries");

            // Every waiting job is flagged, then the lookup is emptied so that all those keys can
            // be queued again.
            foreach (var kvp in m_jobLookup)
            {
                Log.Common.TRACE(() => $"Query canceled: {kvp.Key}");
                kvp.Value.Canceled = true;
            }
            m_jobLookup.Clear();
        }

        void StartQuery()
        {
            Log.Common.TRACE("QueryJobQueue task started");
            foreach (QueryJob queryJob in m_jobs.GetConsumingEnumerable())
            {
                QueryJob queryJobTmp;
                // The result of TryRemove is ignored, because Cancel or CancelAll may already have
                // removed the entry.
                m_jobLookup.TryRemove(queryJob.QueryKey, out queryJobTmp); // entry is removed before the callback is called so that new queries can be started.

                if (!queryJob.Canceled)
                {
                    if (!queryJob.IsTimedOut())
                    {
                        Tuple<int, List<VDRecord>> response;
                        try
                        {
                            Log.Common.TRACE(() => $"Starting query '{queryJob.QueryKey}' '{queryJob.JobType}': {queryJob.Query}");

                            response = queryJob.Function(queryJob.Query); // this calls the query function

                            Log.Common.TRACE(() => $"Query '{queryJob.QueryKey}' / '{queryJob.JobType}' finished: {queryJob.Query}");
                        }
                        catch (Exception exc)
                        {
                            // A function that throws is reported as status 1 with a null record
                            // list, and the worker goes on to the next job.
                            response = new Tuple<int, List<VDRecord>>(1, null);
                            Log.Common.ERROR(() => $"Exception processing query '{queryJob.QueryKey}' / '{queryJob.JobType}'\r\nException: {exc}");
                        }

                        // Callback exceptions are logged and swallowed here. An escaping exception
                        // would end this worker's loop, leaving fewer workers for the remaining
                        // jobs.
                        try
                        {
                            if (queryJob.JobType != QueryJobType.WithTwoDelegates)
                            {
                                // WithOneFinishedDelegate
                                queryJob.QueryFinishedCallback(queryJob.QueryKey, response.Item1, response.Item2); // this return the results after the query
                            }
                        }
                        catch (Exception exc)
                        {
                            Console.WriteLine(exc);
                            Log.Common.ERROR(() => $"Exception in finish callback '{queryJob.QueryKey}' / '{queryJob.JobType}'\r\nException: {exc}");
                        }
                    }
                    else // timed out, WithOneFinishedDelegate or WithTwoDelegates
                    {
                        Log.Common.TRACE(() => $"Skipping timed out query '{queryJob.QueryKey}' / '{queryJob.JobType}': {queryJob.Query}");

                        try
                        {
                            // Timed-out jobs are reported without running the function.
                            // Two-delegate jobs get TimeLimitExceeded with 0 as the last argument,
                            // and single-callback jobs get status 3 with no records.
                            if (queryJob.JobType == QueryJobType.WithTwoDelegates)
                            {
                                // WithTwoDelegates
                                queryJob.SearchFinishedCallback(queryJob.QueryKey, VDServices.VDCSearchFinishedReason.TimeLimitExceeded, 0); // all results are canceled
                            }
                            else
                            {
                                // WithOneFinishedDelegate
                                queryJob.QueryFinishedCallback(queryJob.QueryKey, 3, null);
                            }

                        }
                        catch (Exception exc)
                        {
                            Console.WriteLine(exc);
                            Log.Common.ERROR(() => $"Exception in timeout finish callback '{queryJob.QueryKey}' / '{queryJob.JobType}'\r\nException: {exc}");
                        }
                    }
                }
                else
                {
                    // Canceled jobs are dropped, and no callback of either kind is called.
                    Log.Common.TRACE(() => $"Skipping canceled query '{queryJob.QueryKey}' / '{queryJob.JobType}': {queryJob.Query}");
                }
            }
            Log.Common.TRACE("QueryJobQueue task stopped");
        }
    }
}
