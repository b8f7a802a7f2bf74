/*
 * Serves one connected client's directory searches. SetConfigurationAsync checks the configuration
 * and picks the endpoint, which the adapter and search calls then read. Searches build a job
 * through the factory, cancel running jobs that are the same stress test, and register the job by
 * request id. They then subscribe its interim results and queue it on the virtual directory. Each
 * result batch has its xmpp fields swapped and is queued, and one chain of sender tasks passes it
 * to the callback's FoundContacts. Disconnecting cancels every running job and stops further
 * sending.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearch;
using CALBEREL.Atlas.VDir.DirectorySearchService;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.Connection;
using ILOG = CALBEREL.Atlas.Log.IATLog;
using Novell.Directory.Ldap;


namespace CALBEREL.Atlas.VDir.VDSearchService
{
    /// <summary>
    /// Registers these types with the data contract serializer, so WCF can send them where the
    /// contract declares only a base type or interface.
    /// </summary>
    [KnownType(typeof(IVDCAdapter))]
    [KnownType(typeof(VDSAdapterInfo))]
    [KnownType(typeof(ATOperationResult))]    
    internal class VDSearchServiceContractImpl : IVDSearchServiceContract, IATConnectionServerControlEvents, IJobContainer
    {
        /// <summary>
        /// VDirEngine access for VDS client
        /// </summary>
        private readonly VDEngineAccess _engineAccess;

        /// <summary>
        /// Built with this instance as its IJobContainer, so the jobs it creates can report back
        /// through RemoveJob.
        /// </summary>
        private readonly JobFactoryService _jobFactory;
        /// <summary>
        /// Running search jobs keyed by request id. BeginSearchCommon adds to it, RemoveJob removes
        /// from it, and CancelJob, the stress-test check and OnDispose read it.
        /// </summary>
        private readonly ConcurrentDictionary<ATGuid, ISearchJobContact> _runningJobs;

        /// <summary>
        /// Configuration
        /// </summary>
        private VDCConfig _config;

        /// <summary>
        /// Thread safe object
        /// </summary>
        private readonly object _sync;
        /// <summary>
        /// Selected endpoint information
        /// </summary>
        private VDSEndpointInfo _endpointInfo;
        /// <summary>
        /// Stored once so RemoveJob can unsubscribe the same delegate instance that
        /// BeginSearchCommon subscribed. A second lambda would not compare equal and would stay
        /// attached.
        /// </summary>
        private readonly Action<List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>, ATGuid> _sendResult;

        #region Connection server data

        private IATConnectionClientControl _clientControl;
        private readonly ATCallbackContractWrapper<IVDSearchServiceCallbackContract> _callback;
        /// <summary>
        /// Already-finished task that BeginSearchCommon returns on every path, because all its work
        /// runs synchronously before it returns.
        /// </summary>
        private readonly Task _completedTask;
        /// <summary>
        /// Set by OnDispose. SendResult checks it before each callback so no results are pushed to
        /// a client that has gone.
        /// </summary>
        private bool _stopSendResults;
        /// <summary>
        /// FIFO of (request id, result batch) pairs waiting for the sender task, so job threads
        /// never call the client directly.
        /// </summary>
        private readonly ConcurrentQueue<Tuple<ATGuid, List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>>> _resultQueue;
        /// <summary>
        /// Tail of the current sender chain. It is read and replaced only under
        /// _sendResultTaskSync.
        /// </summary>
        private Task _sendResultTask;
        private readonly object _sendResultTaskSync;

        #endregion

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="a_clientControl">Connected client</param>
        /// <param name="a_callback">Callback</param>
        public VDSearchServiceContractImpl(IATConnectionClientControl a_clientControl, ATCallbackContractWrapper<IVDSearchServiceCallbackContract> a_callback)
            : this(new VDEngineAccess(), a_clientControl, a_callback)
        {
        }

        /// <summary>
        /// Ctor with engine access parameter for testing.
        /// </summary>
        /// <param name="a_engineAccess">Engine access</param>
        /// <param name="a_clientControl">Connected client</param>
        /// <param name="a_callback">Callback</param>
        internal VDSearchServiceContractImpl(VDEngineAccess a_engineAccess, 
            IATConnectionClientControl a_clientControl, 
            ATCallbackContractWrapper<IVDSearchServiceCallbackContract> a_callback)
        {
            _engineAccess = a_engineAccess;
            _clientControl = a_clientControl;
            _callback = a_callback;

            // The factory gets a reference to this object while the constructor is still running,
            // so it must not depend on fields assigned after this line.
            _jobFactory = new JobFactoryService(this);
            _runningJobs = new ConcurrentDictionary<ATGuid, ISearchJobContact>();
            _sync = new object();
            // Jobs raise results as (result, requestId). This adapter reorders them to the
            // (requestId, result) order that SendInterimResult takes.
            _sendResult = (result, requestId) => SendInterimResult(requestId, result);
            // Completed task whose value is never used; it only lets BeginSearchCommon return a
            // Task without allocating.
            _completedTask = Task.FromResult(false);
            _stopSendResults = false;
            _resultQueue = new ConcurrentQueue<Tuple<ATGuid, List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>>>();
            _sendResultTask = null;
            _sendResultTaskSync = new object();
        }

        /// <inheritdoc />
        public Task<ATOperationResult> SetConfigurationAsync(VDCConfig a_config)
        {
            // Serializes concurrent configuration calls so _config and _endpointInfo are replaced
            // as a pair.
            lock (_sync)
            {
                if (a_config == null)
                    return Task.FromResult(
                        ATOperationResult.CreateFailed(VDirCltResX.Ids_VDSearchCommanderInitArgumentIsNull));

                if (a_config.Provider != VDCProvider.VDir)
                    return Task.FromResult(ATOperationResult.CreateFailed(
                        VDirCltResX.Ids_VDSearchCommanderInitArgumentInvalidProvider(a_config.Provider,
                            VDCProvider.VDir)));

                // The config is stored before the endpoint lookup. A failed lookup therefore still
                // keeps the new config and leaves the previous _endpointInfo in place.
                _config = a_config;

                var endpoints = _engineAccess.SearchEndpoints();
                if (endpoints == null || endpoints.Count == 0)
                    return Task.FromResult(
                        ATOperationResult.CreateFailed(VDirCltResX.Ids_VDSearchCommanderEndpointNotAvailable));

                // Only the first endpoint returned is used; any others are ignored.
                _endpointInfo = endpoints.First();
            
                return Task.FromResult(ATOperationResult.CreateSucceeded());
            }
        }

        /// <inheritdoc />
        public Task<List<IVDCAdapter>> AdaptersAsync()
        {
            List<IVDCAdapter> result = null;
            try
            {
                // Every exception thrown in this try, including the ones below, is caught by the
                // outer catch. The caller therefore always receives one wrapped exception built
                // from the inner message.
                var endpoint = _engineAccess.GetEndpoint(_endpointInfo);
                if (endpoint == null)
                {
                    LogDebugHigh(() => "AdaptersAsync - Endpoint not found");
                    throw new VDSSearchException(VDirCltResX.Ids_VDSearchCommanderEndpointNotAvailableObj);
                }

                if (endpoint.State != VDEndpointState.Active)
                {
                    LogDebugHigh(() => "AdaptersAsync - Endpoint not activated");
                    throw new VDSSearchException(VDirCltResX.Ids_VDSearchCommanderEndpointNotAvailableObj);
                }

                var vdir = _engineAccess.GetVDir(_endpointInfo.VDirId);
                if (vdir == null)
                {
                    LogDebugHigh(() => "AdaptersAsync - VDir not found");
                    throw new VDSSearchException(VDirCltResX.Ids_VDSearchVDirNotAvailableObj);
                }

                var adaptersJob = _jobFactory.CreateSearchAdapter(endpoint, vdir, VDCProvider.VDir);
                // The job is queued on the virtual directory and runs elsewhere. This thread then
                // blocks on the job's finished handle with no timeout.
                vdir.AddJob(adaptersJob);

                WaitTillFinished(adaptersJob.FinishedNotification);

                // Success is judged by the LDAP result code. Any other code becomes an exception
                // carrying its text form.
                if (adaptersJob.ResultCode == LdapException.SUCCESS)
                {
                    result = adaptersJob.Results;
                }
                else
                {
                    throw new VDSSearchException(
                        VDirCltResX.Ids_VDSearchAdaptersExceptionObj(LdapException.resultCodeToString(adaptersJob.ResultCode)));
                }
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
                throw new VDSSearchException(VDirCltResX.Ids_VDSearchAdaptersExceptionObj(ex.Message));
            }

            // Returns an already-completed task. All the work, including the blocking wait, has
            // happened on the caller's thread.
            return Task.FromResult(result);
        }

        private void WaitTillFinished(EventWaitHandle a_waitHandle)
        {
            // WaitAll over a single handle is the same as waiting on that one handle until it is
            // signalled.
            WaitHandle[] waitHandles = { a_waitHandle };
            WaitHandle.WaitAll(waitHandles);
        }

        private string GetCurrentTime()
        {
            // Parts are not zero-padded, so 09:05:03.007 prints as 9:5:3:7.
            var res = DateTime.Now;
            return $"{res.Hour}:{res.Minute}:{res.Second}:{res.Millisecond}";
        }

        /// <inheritdoc />
        public async Task BeginSearchAsync(ATUri a_uri, VDCRequest a_request, ATGuid a_requestId, VDCCategory? a_category, List<IVDCAdapter> a_adaptersToSearch)
        {
            // Wraps the single URI in a one-element array so the same factory method serves both
            // URI overloads.
            await BeginSearchCommon(a_request, a_requestId, ((request, requestId, endpoint, vdir, xpsUserAdapterNames, simulAdapterNames) =>
            {
                return _jobFactory.CreateSearchContact(new[] { a_uri }, request, requestId, a_category, a_adaptersToSearch, endpoint, vdir, xpsUserAdapterNames, simulAdapterNames);
            }));
        }
        /// <inheritdoc />
        public async Task BeginSearchAsync2(ATUri[] a_uri, VDCRequest a_request, ATGuid a_requestId, VDCCategory? a_category, List<IVDCAdapter> a_adaptersToSearch)
        {
            await BeginSearchCommon(a_request, a_requestId, ((request, requestId, endpoint, vdir, xpsUserAdapterNames, simulAdapterNames) =>
            {
                return _jobFactory.CreateSearchContact(a_uri, request, requestId, a_category, a_adaptersToSearch, endpoint, vdir, xpsUserAdapterNames, simulAdapterNames);
            }));
        }

        public async Task BeginSearchFulltextAsync(string a_text, VDCRequest a_request, ATGuid a_requestId, VDCCategory? a_category, List<IVDCAdapter> a_adaptersToSearch)
        {
            await BeginSearchCommon(a_request, a_requestId, ((request, requestId, endpoint, vdir, xpsUserAdapterNames, notUsedSimulAdapterNames) =>
            {
                // Full-text jobs take no simulator adapter names, so the list gathered in
                // BeginSearchCommon is dropped here.
                return _jobFactory.CreateSearchFulltext(a_text, request, requestId, a_category, a_adaptersToSearch, endpoint, vdir, xpsUserAdapterNames);
            }));
        }

        /// <summary>
        /// Failures are not thrown to the client. Each one is sent as a finished notification with
        /// Error state through the normal result path, and the method still returns the completed
        /// task.
        /// </summary>
        private Task BeginSearchCommon(VDCRequest a_request, ATGuid a_requestId, Func<VDCRequest, ATGuid, VDEndpointBase, IVDVirtualDirectory, List<string>, List<string>, CreateSearchJobResult<SearchJobContact>> a_createJob)
        {
            var endpoint = _engineAccess.GetEndpoint(_endpointInfo);
            if (endpoint == null)
            {
                LogDebugHigh(() => $"SearchCommon - Endpoint not found - return error");
                SendInterimResult(a_requestId, SearchJobContact.CreateFinishedNotificationMessage(VDCSearchState.Error, VDirCltResX.Ids_VDSearchCommanderEndpointNotAvailable));
                return _completedTask;
            }

            if (endpoint.State != VDEndpointState.Active)
            {
                LogDebugHigh(() => $"SearchCommon - Found Endpoint is not active - return error");
                SendInterimResult(a_requestId, SearchJobContact.CreateFinishedNotificationMessage(VDCSearchState.Error, VDirCltResX.Ids_VDSearchCommanderEndpointNotAvailable));
                return _completedTask;
            }

            var vdir = _engineAccess.GetVDir(_endpointInfo.VDirId);

            if (vdir == null)
            {
                LogDebugHigh(() => $"SearchCommon - VDir not found - return error");
                SendInterimResult(a_requestId, SearchJobContact.CreateFinishedNotificationMessage(VDCSearchState.Error, VDirCltResX.Ids_VDSearchVDirNotAvailable));
                return _completedTask;
            }

            try
            {
                // Adapter names are looked up by the type strings "XPSUSER" and "ADSIMUL" for this
                // virtual directory and handed to the job builder.
                List<string> xpsUserAdapterNames = _engineAccess.GetAdapterNamesByType(vdir.Guid, "XPSUSER");
                List<string> simulAdapterNames = _engineAccess.GetAdapterNamesByType(vdir.Guid, "ADSIMUL");


                var contactsJobResult = a_createJob(a_request, a_requestId, endpoint, vdir, xpsUserAdapterNames, simulAdapterNames);
                if (contactsJobResult.Failed)
                {
                    LogDebugHigh(() => $"SearchCommon - Create Job failed because of: '{contactsJobResult.ErrorMessage}' - return error");
                    SendInterimResult(a_requestId, SearchJobContact.CreateFinishedNotificationMessage(VDCSearchState.Error, contactsJobResult.ErrorMessage));
                    return _completedTask;
                }

                // The new job is not yet in _runningJobs, so it cannot match itself. Every running
                // job that IsSameStressTest pairs with it is cancelled first.
                var sameJobsRunningResult = AreSameStressJobsRunning(contactsJobResult.Job);
                if (sameJobsRunningResult.AreRunning)
                    sameJobsRunningResult.Ids.ForEach(CancelJob);

                // Subscribes before the job is queued, so results the job raises as soon as it
                // starts are not missed.
                contactsJobResult.Job.InterimResult += _sendResult;
                // GetOrAdd keeps an existing entry if this request id is already registered. The
                // new job is still subscribed and queued either way.
                _runningJobs.GetOrAdd(a_requestId, contactsJobResult.Job);

                vdir.AddJob(contactsJobResult.Job);
                LogDebugHigh(() => $"SearchCommon - Job added to VDirJobQueue RequestId: {a_requestId}");
            }
            catch (Exception e)
            {
                // Errors after the endpoint checks, such as from the name lookups, the factory or
                // AddJob, reach the client as an Error-state finished message.
                SendInterimResult(a_requestId, SearchJobContact.CreateFinishedNotificationMessage(VDCSearchState.Error, VDirCltResX.Ids_VDSearchException(e.Message)));
                Log.Common.ERROR(e);
            }

            return _completedTask;
        }

        /// <summary>
        /// Called by jobs through _sendResult and by the error paths. Any failure here cancels the
        /// job for that request id, and CommunicationException is cancelled without logging.
        /// </summary>
        private void SendInterimResult(ATGuid a_requestId, List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> a_result)
        {
            try
            {
                LogDebugHigh(() => $"SendInterimResult ID: {a_requestId}");
                // Changes the result dictionaries in place before they are queued, so the client
                // sees the swapped values.
                UpdateResults(a_result);
                _resultQueue.Enqueue(new Tuple<ATGuid, List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>>(a_requestId, a_result));
                StartSendResultTask();
            }
            catch (Exception ex)
            {
                CancelJob(a_requestId);
                if (!(ex is CommunicationException))
                {
                    Log.Common.ERROR("Cancel Job because of: {0}", new List<object> { ex });
                }
            }
        }

        /// <summary>
        /// Swaps xmppAccount into xmppAddress. Example: {xmppAccount:"a@x", xmppAddress:"b"}
        /// becomes {xmppAccount:"b", xmppAddress:"a@x"}. If xmppAddress is absent, xmppAccount
        /// becomes null. Rows with an empty or non-string xmppAccount are left unchanged.
        /// </summary>
        private void UpdateResults(List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> a_results)
        {
            if (a_results == null || a_results.Count == 0)
                return;

            try
            {
                foreach (Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int> tuple in a_results)
                {
                    Dictionary<string, object> item = tuple.Item1;
                    object obj;
                    if (item != null && item.TryGetValue("xmppAccount", out obj))
                    {
                        string newValue = obj as string;
                        if (string.IsNullOrEmpty(newValue))
                            continue;

                        object oldValue;
                        item.TryGetValue("xmppAddress", out oldValue);
                        item["xmppAccount"] = oldValue;
                        item["xmppAddress"] = newValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the batch is still queued with whatever rows
                // were already swapped.
                Log.Common.ERROR($"UpdateResult failed.\r\nException: {ex}");
            }
        }

        private void SendResult()
        {
            Tuple<ATGuid, List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>> queueResult;

            // Runs until the queue is empty. A failing callback is logged and the loop moves on to
            // the next batch.
            while (_resultQueue.TryDequeue(out queueResult))
            {
                // The batch already dequeued is dropped when stopping, and any later batches stay
                // in the queue unsent.
                if (_stopSendResults)
                    return;

                try
                {
                    _callback.Interface.FoundContacts(queueResult.Item1, queueResult.Item2);
                }
                catch (Exception e)
                {
                    Log.Common.ERROR("Error in SendResult: {0}", new List<object> { e });
                }
            }
           
        }

        private SameStressJobResult AreSameStressJobsRunning(SearchJobContact a_job)
        {

            // Collects the request ids of all registered jobs that report the same stress test as
            // the given job.
            var requestIdsToCancel = new List<ATGuid>();
            _runningJobs
                .Where(requestIdToJob => requestIdToJob.Value.IsSameStressTest(a_job))
                .ForEach(job => requestIdsToCancel.Add(job.Key));

            return new SameStressJobResult(requestIdsToCancel);
        }


        /// <summary>
        /// Cancels the search job with the given request id
        /// </summary>
        /// <param name="a_requestId">Request id of the search</param>
        /// <returns>Task</returns>        
        public async Task CancelAsync(ATGuid a_requestId)
        {
            // Runs the cancel on the thread pool. CancelJob logs its own errors, so the catch here
            // only sees failures of the task itself.
            var t = new Task(() => CancelJob(a_requestId));
            t.Start();

            try
            {
                await t.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        private void CancelJob(ATGuid a_requestId)
        {
            try
            {
                ISearchJobContact job;
                // An unknown request id does nothing. A cancelled job stays registered until
                // RemoveJob drops it.
                if (_runningJobs.TryGetValue(a_requestId, out job))
                    job.Cancel();
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        #region connection server implementation

        /// <summary>
        /// Replaces the client control given to the constructor with the one from connection
        /// initialisation.
        /// </summary>
        bool IATConnectionServerControlEvents.OnInit(IATConnectionClientControl a_client)
        {
            _clientControl = a_client;
            return true;
        }

        void IATConnectionServerControlEvents.OnDispose(IATConnectionClientControl a_client, ATClientDisconnectReason a_reason)
        {
            try
            {
                // Snapshots the dictionary with ToList before cancelling, so jobs removing
                // themselves meanwhile do not disturb the iteration.
                _runningJobs.ToList().ForEach(kvp => kvp.Value.Cancel());
                _stopSendResults = true;
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        #endregion

        private void LogDebugHigh(Func<string> a_message)
        {
            // The message delegate is only evaluated when DebugHigh is enabled, which avoids
            // building strings otherwise.
            if (Log.Common.IsLogEnabled(ATLogLevel.DebugHigh))
            {
                // The log source is fixed to the SendInterimResult name for every caller; the
                // caller is told apart only by the message text.
                Log.Common.LOG_DEBUGHIGH($"{nameof(VDSearchServiceContractImpl)}.{nameof(SendInterimResult)}", $"{GetCurrentTime()} - {a_message()}");
            }
        }

        void IJobContainer.RemoveJob(ISearchJobContact a_job)
        {
            // Unsubscribes first so that no more results from this job are queued once it is gone
            // from the dictionary.
            a_job.InterimResult -= _sendResult;
            ISearchJobContact tmp;
            // Removes by the job's own request id. If GetOrAdd kept a different job under that id,
            // that entry is removed instead.
            _runningJobs.TryRemove(a_job.RequestId, out tmp);
        }

        private void StartSendResultTask()
        {
            lock(_sendResultTaskSync)
            {
                // Only one sender task runs at a time. A result queued while the task is still
                // draining is picked up by a run chained after the current task. A result queued
                // after it finished starts a new task. This keeps FoundContacts calls from
                // overlapping per client.
                if (_sendResultTask == null || _sendResultTask.IsCompleted)
                {
                    _sendResultTask = Task.Factory.StartNew(SendResult);
                }
                else
                {
                    // ContinueWith without options runs after the previous task ends in any state.
                    // The stored task becomes the new tail, so the next result chains after this
                    // one.
                    _sendResultTask = _sendResultTask.ContinueWith(a_task => SendResult());
                }
            }
        }

        /// <summary>
        /// Holds the ids of matching stress-test jobs. AreRunning is true only when the list is
        /// non-null and non-empty.
        /// </summary>
        private sealed class SameStressJobResult
        {
            public bool AreRunning => Ids != null && Ids.Count > 0;
            public List<ATGuid> Ids { get; private set; }

            public SameStressJobResult(List<ATGuid> a_requestIdsToCancel)
            {
                Ids = a_requestIdsToCancel;
            }
        }
    }
}
