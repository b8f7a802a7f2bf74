/*
 * Runs a contact search and streams its results to InterimResult subscribers in batches, followed
 * by one finished-notification batch. Each result entry is mapped through the endpoint, turned
 * into an attribute dictionary tagged with its adapter's id and priority, and queued. A batch goes
 * out when the queue reaches CountToWaitBeforeInterimResultIsSend, or when a six-second timer
 * started in OnExecuteStart fires first. OnAdapterListFilled first keeps only the simulation
 * adapter for stress tests, or drops it otherwise, and builds the adapter-name map used for
 * tagging. On completion, time limit or size limit, DoJobDone flushes the queue under _sync, sends
 * the finished state and removes the job from its container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.VDSearchService
{
    internal class SearchJobContact : VDJobSearch, ISearchJobContact
    {
        /// <summary>
        /// Stress-test parameters that choose the adapter filter, the simulation outcome and the
        /// finished state reported to the client.
        /// </summary>
        private readonly StressTestData _stressTestData;
        /// <summary>
        /// Set in OnAdapterListFilled to the simulation message or the error text, and sent as the
        /// provider message in the finished notification. It is reset to empty on each adapter
        /// fill.
        /// </summary>
        private string _stressTestProviderErrorMessage;

        private const string LogSource = "SearchJobContact";
        private readonly ResultToDictionaryTransferer _resultToDictionaryTransferer;
        private readonly Mapping.VDEndpointSearchResultTransferer _transferer;
        /// <summary>
        /// Lock shared by OnNewResult, the fallback timer continuation and DoJobDone, so the queue
        /// is never drained by two of them at once.
        /// </summary>
        private readonly object _sync;
        private readonly List<string> _originalRequestedAttributes;
        private readonly ATUri.UriKind _uriKind;
        /// <summary>
        /// Maps an adapter name, taken as the first RDN value of the adapter DN, to adapter info.
        /// It supplies the id and priority attached to each contact.
        /// </summary>
        private readonly Dictionary<string, IVDCAdapter> _adapterNameToAdapterInfo;
        private readonly List<string> _xpsUserAdapterNames;
        /// <summary>
        /// Pending contacts, each holding an attribute dictionary, an empty second dictionary, the
        /// adapter id and the adapter priority. Only touched under _sync.
        /// </summary>
        internal List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> _contactsToSend;
        /// <summary>
        /// Running total of contacts queued over the job's life, used for logging only and not
        /// reduced when batches are sent.
        /// </summary>
        private int _countReceivedContacts;
        private readonly IJobContainer _jobContainer;

        /// <summary>
        /// Priority and adapter id placed in the finished-notification tuple, which belongs to no
        /// adapter.
        /// </summary>
        private const int NotRequiredAdapterPrio = 0;
        private static readonly ATGuid NotRequiredAdapterId = ATGuid.Empty;
        private readonly VDCMatchMode _matchMode;
        private readonly string _originalRequestForLogging;
        private CancellationTokenSource _cancellationTokenSource;

        public ATGuid RequestId { get; private set; }

        /// <summary>
        /// Raised with each contact batch and with the final notification, together with RequestId.
        /// Handler exceptions are logged in SendInterimResult and not rethrown.
        /// </summary>
        public event Action<List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>, ATGuid> InterimResult;

        public bool IsStressTest => _stressTestData.IsStressTest;
        public StressTestData.SimulIdentifiers? StressSimulIdentifier => _stressTestData.SimulIdentifier;

        /// <summary>
        /// Batch size. It stays zero when no endpoint is given, and zero or less sends each contact
        /// on its own, because the threshold check then never holds a contact back.
        /// </summary>
        internal int CountToWaitBeforeInterimResultIsSend { get; set; }

        internal SearchJobContact(IVDVirtualDirectory vdir, RfcSearchRequest request) :
            base(vdir, request)
        {
        }
        
        public SearchJobContact(IVDVirtualDirectory a_vdir, RfcSearchRequest a_request,
                                Endpoint.VDEndpointBase a_endpoint, List<string> a_originalRequestedAttributes,
                                ATGuid a_requestId, List<string> a_xpUserAdapterNames,
                                ATUri.UriKind a_uriKind, IJobContainer a_jobContainer,
                                StressTestData a_stressTestData, VDCMatchMode a_matchMode, string a_originalRequestForLogging) :
            base(a_vdir, a_request, a_endpoint)
        {
            _originalRequestedAttributes = a_originalRequestedAttributes;
            _uriKind = a_uriKind;
            RequestId = a_requestId;
            _xpsUserAdapterNames = a_xpUserAdapterNames;
            _jobContainer = a_jobContainer;
            _stressTestData = a_stressTestData;
            _matchMode = a_matchMode;
            _originalRequestForLogging = a_originalRequestForLogging;

            _sync = new object();
            _transferer = new Mapping.VDEndpointSearchResultTransferer(new Mapping.VDDefaultTransferStrategyFactory(), a_endpoint);
            _resultToDictionaryTransferer = new ResultToDictionaryTransferer();
            _adapterNameToAdapterInfo = new Dictionary<string, IVDCAdapter>();
            _contactsToSend = new List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>();

            if (a_endpoint != null)
            {
                // The batch size comes from the commander endpoint's settings.
                CountToWaitBeforeInterimResultIsSend = VDirModeServices.GetEndpointServices().GetCountToWaitFromCommanderEndpoint(a_endpoint);
            }
        }

        /// <summary>
        /// Two jobs match only when both are stress tests with an identifier set and the
        /// identifiers are equal, so a regular job compares as different even to itself.
        /// </summary>
        public bool IsSameStressTest(ISearchJobContact a_jobToCompare)
        {
            if (IsStressTest
                && a_jobToCompare.IsStressTest
                && StressSimulIdentifier.HasValue
                && a_jobToCompare.StressSimulIdentifier.HasValue)
            {
                return StressSimulIdentifier == a_jobToCompare.StressSimulIdentifier;
            }
            return false;
        }

        protected override bool OnAdapterListFilled(ref List<Adapter.VDAdapterBase> a_adapterList)
        {
            _adapterNameToAdapterInfo.Clear();
            _stressTestProviderErrorMessage = string.Empty;

            // Stress tests run against ADSIMUL adapters only, and regular searches never see those
            // adapters.
            a_adapterList = _stressTestData.IsStressTest 
                            ? RemoveAllAdaptersExcludingSimulAdapter(a_adapterList) 
                            : RemoveSimulAdapter(a_adapterList);

            AdapterInfoBuilder.Build(a_adapterList, VDCProvider.VDir)
                              .ForEach(
                                  adapterInfoDto =>
                                  {
                                      //parse adapterName from adapter dn: CN=searchbase_<adaptername>,OU=<something>
                                      string adapterName =
                                          new RfcLdapDN(adapterInfoDto.AdapterDN).GetRDNList()[0].Value;
                                      // With duplicate names the first adapter info is kept and
                                      // later ones are ignored; Add alone would throw on the
                                      // duplicate key.
                                      if (!_adapterNameToAdapterInfo.ContainsKey(adapterName))
                                      {
                                          _adapterNameToAdapterInfo.Add(adapterName, adapterInfoDto);
                                      }
                                  });

            // Regular searches leave the decision to the base class, and the checks below apply to
            // stress tests only.
            if (!_stressTestData.IsStressTest)
            {
                return base.OnAdapterListFilled(ref a_adapterList);
            }

            // After trimming, an empty list means no ADSIMUL adapter was configured. The message
            // is stored before throwing so that the finished notification can still carry it.
            if (IsSimulAdapterMissingIn(a_adapterList))
            {
                string message =
                    $"Stresstest identified but Simuladapter is missing. Parsed searchValue: {_stressTestData.SearchValue}";
                _stressTestProviderErrorMessage = message;
                throw new InvalidOperationException(message);
            }

            if (_stressTestData.SimulIdentifier == StressTestData.SimulIdentifiers.Unknown)
            {
                string message =
                    $"Stresstest identified but unknown simulation. Original searchValue: {_stressTestData.OriginalValue}";
                _stressTestProviderErrorMessage = message;
                throw new InvalidOperationException(message);
            }

            // A valid simulation reports its own message to the client as the provider message.
            _stressTestProviderErrorMessage = _stressTestData.GetSimulationMessage();

            if (_stressTestData.IsSimulationThatSendsNoResults())
            {
                return false;
            }

            return true;
        }


        internal List<Adapter.VDAdapterBase> RemoveAllAdaptersExcludingSimulAdapter(List<Adapter.VDAdapterBase> a_adapterList)
        {
            return TrimAdapterList(a_adapterList, adapter => 
                adapter.GetAdapterType() == "ADSIMUL");
        }

        /// <summary>
        /// Returns a new list holding the adapters that satisfy a_addAdapter, in their original
        /// order, and leaves the input list unchanged.
        /// </summary>
        private List<Adapter.VDAdapterBase> TrimAdapterList(List<Adapter.VDAdapterBase> a_adapterList, Predicate<Adapter.VDAdapterBase> a_addAdapter)
        {
            var trimmed = new List<Adapter.VDAdapterBase>();
            a_adapterList.ForEach(
                adapter =>
                    {
                        if (a_addAdapter(adapter))
                        {
                            trimmed.Add(adapter);
                        }
                    });
            return trimmed;
        }

        internal List<Adapter.VDAdapterBase> RemoveSimulAdapter(List<Adapter.VDAdapterBase> a_adapterList)
        {
            return TrimAdapterList(a_adapterList, 
                adapter => adapter.GetAdapterType() != "ADSIMUL");
        }

        /// <summary>
        /// Meaningful only after RemoveAllAdaptersExcludingSimulAdapter: the list then holds
        /// ADSIMUL adapters alone, so an empty list means the simulation adapter is missing.
        /// </summary>
        private static bool IsSimulAdapterMissingIn(IEnumerable<Adapter.VDAdapterBase> a_adapterList)
        {
            return !a_adapterList.Any();
        }

        protected override void OnExecuteStart()
        {
            LogDebugHigh(() => $"OnExecuteStart RequestId: {RequestId}");
            // Starts the fallback timer that flushes queued contacts when the batch threshold is
            // not reached in time.
            EnsureToSendReceivedContacts();
        }

        private void EnsureToSendReceivedContacts()
        {
            // A new token source is created per start. Cancelling it from CollectAndSendContacts
            // or DoJobDone stops the fallback send.
            _cancellationTokenSource = new CancellationTokenSource();
            Task.Delay(TimeSpan.FromSeconds(6), _cancellationTokenSource.Token).ContinueWith(
                t =>
                    {
                        // A cancelled delay ends as Canceled, so the continuation only acts when
                        // six seconds pass with no batch sent and the job not yet done.
                        if (t.Status != TaskStatus.RanToCompletion)
                        {
                            return;
                        }
                        try
                        {
                            lock (_sync)
                            {
                                Log.Common.INFO(() => $"Finished notifcation missing. {Environment.NewLine}{GetSearchWorkerStatesMessage()}");
                                // Sends the queued contacts without a finished notification, so
                                // the job stays open.
                                CollectAndSendContacts();
                            }
                        }
                        catch (Exception)
                        {
                            /* if a finished worker reports a result while in the main thread CollectAndSendContacts() is running, an ObjectDisposedException is thrown */
                        }
                        finally
                        {
                            try
                            {
                                if (_cancellationTokenSource != null)
                                {
                                    // The source is disposed once the timer has run, so later
                                    // cancel calls may hit a disposed source, which
                                    // DoCancelCancellationTokenSource tolerates.
                                    _cancellationTokenSource.Dispose();
                                }
                            }
                            catch (Exception)
                            {
                                /* ignore if cancellation has already been disposed */
                            }
                        }
                    });
        }

        protected override void OnNewResult(RfcSearchResultEntry resultEntry)
        {
            lock (_sync)
            {
                // Fuzzy matches are dropped before mapping when the match mode says to ignore
                // them.
                if (SearchJobServices.IsIgnoreFuzzyContacts(_matchMode) && SearchJobServices.IsFuzzyContact(resultEntry))
                {
                    return;
                }

                var transferOperation = SearchJobServices.TransferUsingEndpointMapping(Endpoint, _transferer, resultEntry);
                // A failed mapping drops the whole entry after logging, and the search continues.
                if (transferOperation.Failed)
                {
                    Log.Common.ERROR(transferOperation.GetConcatenatedMessages());
                    return;
                }

                // One entry may map to several records, and each record becomes its own contact.
                transferOperation.Data.ForEach(AddContact);

                LogDebugHigh(() => $"OnNewResult RequestId: {RequestId}");
            }
        }

        /// <summary>
        /// Converts the record's attributes into a dictionary through the commander mapping,
        /// passing along the originally requested attributes, URI kind and user adapter names, then
        /// queues it with the adapter's id and priority. Contacts whose adapter cannot be resolved
        /// are logged and dropped. Called under _sync from OnNewResult.
        /// </summary>
        private void AddContact(Mapping.IVDRecord rfcResult)
        {
            var dictionary = _resultToDictionaryTransferer.Transfer(((RfcSearchResultEntry)rfcResult).attributes,
                                                                    Endpoint.Mapping[VDirModeServices
                                                                                        .GetEndpointServices()
                                                                                        .CommanderMappingKey], _originalRequestedAttributes, _uriKind, _xpsUserAdapterNames);

            var vdcAdapterOperationResult = SearchJobServices.GetVdcAdapter((RfcSearchResultEntry)rfcResult, _adapterNameToAdapterInfo);
            if (vdcAdapterOperationResult.Failed)
            {
                Log.Common.ERROR(vdcAdapterOperationResult.GetConcatenatedMessages);
                return;
            }
            var tuple = new Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>(dictionary, new Dictionary<string, object>(),
                                                                                                       vdcAdapterOperationResult.Data.Id,
                                                                                                       vdcAdapterOperationResult.Data.Priority);
            _contactsToSend.Add(tuple);
            _countReceivedContacts++;
            // With a batch size of 3, the first two contacts wait and the third triggers a send of
            // all three, so after each call the queue stays below the batch size.
            if (CountToSendInterimResultNotAchieved(_contactsToSend))
            {
                return;
            }

            CollectAndSendContacts();
        }

        private bool CountToSendInterimResultNotAchieved(List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> contacts)
        {
            return contacts.Count < CountToWaitBeforeInterimResultIsSend;
        }

        /// <summary>
        /// An empty queue leaves the timer running. Otherwise the timer is cancelled before
        /// sending, so once any batch has gone out the six-second fallback no longer fires and
        /// later contacts wait for the threshold or for DoJobDone.
        /// </summary>
        private void CollectAndSendContacts()
        {
            var result = ExtractDataToSendFromReceived();
            if (result.Count <= 0)
            {
                return;
            }

            DoCancelCancellationTokenSource();
            SendInterimResult(result);
        }

        internal List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> ExtractDataToSendFromReceived()
        {
            var result = new List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>();

            var receivedContacts = _contactsToSend.ToList();
            // Takes at most CountToWaitBeforeInterimResultIsSend contacts from the front, e.g.
            // with 10 queued and a count of 4, items 0 to 3 are returned and 6 stay queued.
            // A count of zero or less takes every queued contact.
            // Indexing the snapshot by i matches the front of the live list only because exactly
            // one item is removed from the front per step.
            int countToTake = CountToWaitBeforeInterimResultIsSend > 0 ? CountToWaitBeforeInterimResultIsSend : receivedContacts.Count;
            for (int i = 0; i < countToTake; i++)
            {
                if (_contactsToSend.Count == 0)
                {
                    break;
                }
                result.Add(receivedContacts[i]);
                _contactsToSend.RemoveAt(0);
            }
            return result;
        }

        private void DoCancelCancellationTokenSource()
        {
            try
            {
                // Cancellation is requested at most once per token source.
                if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                }
            }
            catch (Exception)
            {
                /* ignore if cancellation has already been disposed */
            }
        }

        /// <summary>
        /// Nothing is sent for an empty batch or when no handler is attached. Such a batch is not
        /// kept, because it has already left the queue.
        /// </summary>
        private void SendInterimResult(List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> result)
        {
            try
            {
                if (result.Count > 0 && InterimResult != null)
                {
                    // The log text lists each contact's non-null attributes and is built only when
                    // DebugHigh logging is on.
                    LogDebugHigh(() =>
                    {
                        var msg = new StringBuilder("Send data to client:");
                        msg.AppendLine()
                            .AppendFormat("Original request: '{0}'", _originalRequestForLogging).AppendLine();
                        msg.AppendFormat("RequestId: '{0}'", RequestId).AppendLine();
                        msg.AppendFormat("-- {0} Contacts found: --", result.Count);
                        int counter = 1;
                        result.ForEach(d =>
                            {
                                msg.AppendLine("----------------------------");
                                msg.AppendFormat("{0}. Contact:", counter++);
                                msg.AppendLine();
                                d.Item1.ForEach(attributeToValue =>
                                    {
                                        if (attributeToValue.Value == null)
                                        {
                                            return;
                                        }
                                        msg.AppendFormat("-> {0}: {1}", attributeToValue.Key, attributeToValue.Value);
                                        msg.AppendLine();
                                    });
                                msg.AppendLine();
                            });
                        return msg.ToString();
                    });
                    InterimResult(result, RequestId);
                }
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        /// <summary>
        /// Time and size limits end the job the same way as normal completion, after the base
        /// handling and a log of the worker states.
        /// </summary>
        protected override void OnTimeLimitExceeded()
        {
            base.OnTimeLimitExceeded();

            LogDebugHigh(() => $"OnTimeLimitExceeded RequestId: {RequestId}{Environment.NewLine}{GetSearchWorkerStatesMessage()}");
            DoJobDone();
        }

        protected override void OnSizeLimitExceeded()
        {
            base.OnSizeLimitExceeded();

            LogDebugHigh(() => $"OnSizeLimitExceeded RequestId: {RequestId}{Environment.NewLine}{GetSearchWorkerStatesMessage()}");
            DoJobDone();
        }

        protected override void OnExecuteDone()
        {
            DoJobDone();
        }

        private void DoJobDone()
        {
            try
            {
                // Cancelling before taking the lock stops a timer that has not fired yet. A
                // continuation already past its delay finds the queue drained once it gets the
                // lock.
                DoCancelCancellationTokenSource();

                lock (_sync)
                {
                    CollectAndSendContacts();
                    // The finished notification follows the last contacts inside the same lock, so
                    // the timer cannot slip a batch between them.
                    SendFinishedNotification();
                }
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
            finally
            {
                // Runs even when sending fails, so the job container always drops this job.
                _jobContainer.RemoveJob(this);
            }
        }

        private void SendFinishedNotification()
        {
            // Stress tests report the state chosen by the simulation, and regular searches map the
            // LDAP result code to a search state.
            var searchState = _stressTestData.IsStressTest
                                  ? _stressTestData.SearchResultState
                                  : SearchJobServices.GetVdcSearchStateByResultCode(ResultCode);

            var finishedNotificationMessage = CreateFinishedNotificationMessage(searchState, _stressTestProviderErrorMessage);
            LogDebugHigh(() => $"SendFinishedNotification - Original request: '{_originalRequestForLogging}' RequestId: '{RequestId}' , CountReceivedContacts: '{_countReceivedContacts}', State: '{searchState}', SizeLimit: '{Request.sizeLimit}'");
            SendInterimResult(finishedNotificationMessage);
        }

        /// <summary>
        /// Builds a one-item batch in which the first dictionary holds VDSSearchResponseState with
        /// the state's name and the second holds ResponseProviderMessages, or is empty for a null
        /// or empty message. The adapter id is empty and the priority is 0; for example, a null
        /// message gives ({VDSSearchResponseState: state}, {}, Empty, 0).
        /// </summary>
        public static List<Tuple<Dictionary<string, object>, Dictionary<string,object>, ATGuid, int>> CreateFinishedNotificationMessage(VDCSearchState a_resultState, string a_providerMessage = null)
        {
            var finishedNotificationMessage = new List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>();
            var finishedNotificationState = GetFinishedNotificationState(a_resultState);
            var providerMessage = string.IsNullOrEmpty(a_providerMessage) ? GetEmptyProviderMessage() : GetProviderMessage(a_providerMessage);
            Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int> finishedNotification = new Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>(finishedNotificationState, providerMessage, NotRequiredAdapterId, NotRequiredAdapterPrio);
            finishedNotificationMessage.Add(finishedNotification);
            return finishedNotificationMessage;
        }

        private static Dictionary<string, object> GetFinishedNotificationState(VDCSearchState a_resultState)
        {
            return new Dictionary<string, object> { { "VDSSearchResponseState", a_resultState.ToString() } };
        }

        private static Dictionary<string, object> GetEmptyProviderMessage()
        {
            return new Dictionary<string, object>();
        }

        private static Dictionary<string, object> GetProviderMessage(string a_providerMessage)
        {
            return new Dictionary<string, object> { { "ResponseProviderMessages", a_providerMessage } };
        }

        /// <summary>
        /// Takes a delegate so the message, which may format every contact, is built only when
        /// DebugHigh is enabled. Each line gets the local time and the request filter.
        /// </summary>
        private void LogDebugHigh(Func<string> a_message)
        {
            if (Log.Common.IsLogEnabled(ATLogLevel.DebugHigh))
            {
                Log.Common.LOG_DEBUGHIGH(LogSource, $"{GetCurrentTime()} - {a_message()} - Filter: {Request.filter.filterToString()}");
            }
        }

        /// <summary>
        /// The fields are not zero-padded, so 9:05:07.042 is written as 9:5:7:42.
        /// </summary>
        private string GetCurrentTime()
        {
            var dt = DateTime.Now;
            return $"{dt.Hour}:{dt.Minute}:{dt.Second}:{dt.Millisecond}";
        }
    }
}
