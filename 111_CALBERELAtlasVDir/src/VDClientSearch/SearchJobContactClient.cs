/*
 * Runs one directory search and turns its result entries into VDContactClient objects. The
 * callbacks overridden from VDJobSearch share state. OnAdapterListFilled maps adapter names to
 * adapter descriptions. OnNewResult converts each entry under a lock, resolves its adapter through
 * that map, appends to FoundContacts and, when a progress sink exists, reports full batches.
 * OnExecuteDone reports the remaining batch, derives State from the result code, releases the
 * cancellation registration and signals FinishedEvent. Exceptions inside callbacks are logged and
 * collected for GetProviderMessages instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearch;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.VDSearchService;

namespace CALBEREL.Atlas.VDir.VDClientSearch
{
    internal class SearchJobContactClient : VDJobSearch
    {
        private readonly IVDContactDetailLoader _detailLoader;
        private readonly VDEndpointSearchResultTransferer _transferer;
        private readonly ResultToDictionaryTransferer _resultToDictionaryTransferer;
        private readonly ATUri.UriKind _uriKind;
        private readonly VDCMatchMode _matchMode;
        private readonly IProgress<IReadOnlyList<VDContactClient>> _progress;
        /// <summary>
        /// Batch size for interim reports, taken from the endpoint. A value of 0 or less makes
        /// every result entry's contacts go out at once as one report.
        /// </summary>
        private readonly int _countToWaitUntilInterimResultIsSend;
        /// <summary>
        /// Not readonly because OnExecuteDone disposes it. Without a token it stays default, and
        /// disposing the default registration does nothing.
        /// </summary>
        private CancellationTokenRegistration _cancellationTokenRegistration;
        /// <summary>
        /// Serializes OnNewResult so the contact lists and the pending batch are changed by one
        /// result at a time.
        /// </summary>
        private readonly object _sync = new object();
        private readonly Dictionary<string, IVDCAdapter> _adapterRdnNameToAdapterInfo;
        /// <summary>
        /// Contacts that have been created but not yet passed to _progress. They are removed from
        /// the front as batches are sent.
        /// </summary>
        private readonly List<VDContactClient> _sendInterimContacts;
        private readonly List<string> _errorMessages;
        public VDCSearchState State { get; private set; }
        public AutoResetEvent FinishedEvent { get; private set; }
        /// <summary>
        /// Receives every accepted contact, whether or not a progress sink is set.
        /// </summary>
        public List<VDContactClient> FoundContacts { get; private set; }

        private SearchJobContactClient(IVDVirtualDirectory a_vdir, RfcSearchRequest a_request) : base(a_vdir, a_request)
        { }

        public SearchJobContactClient(IVDContactDetailLoader a_detailLoader,
                                   IVDVirtualDirectory a_vdir,
                                   RfcSearchRequest a_request,
                                   VDEndpointBase a_endpoint,
                                   ATUri.UriKind a_uriKind,
                                   VDCMatchMode a_matchMode,
                                   CancellationToken? a_cancellationToken = null,
                                   IProgress<IReadOnlyList<VDContactClient>> a_progress = null) : base(a_vdir, a_request, a_endpoint)
        {
            _detailLoader = a_detailLoader;
            _uriKind = a_uriKind;
            _matchMode = a_matchMode;
            _progress = a_progress;
            _countToWaitUntilInterimResultIsSend = VDirModeServices.GetEndpointServices().GetCountToWaitFromCommanderEndpoint(a_endpoint);
            _transferer = new VDEndpointSearchResultTransferer(new VDDefaultTransferStrategyFactory(), a_endpoint);

            // The callback only queues Cancel on the thread pool, so the code that cancels the
            // token does not run the job's cancellation inline.
            _cancellationTokenRegistration = a_cancellationToken?.Register(() =>
            {
                Task.Run(() => Cancel());
            }) ?? default;

            _adapterRdnNameToAdapterInfo = new Dictionary<string, IVDCAdapter>();
            _resultToDictionaryTransferer = new ResultToDictionaryTransferer();
            FoundContacts = new List<VDContactClient>();
            _sendInterimContacts = new List<VDContactClient>();
            FinishedEvent = new AutoResetEvent(false);
            _errorMessages = new List<string>();
        }

        protected override void OnExecuteStart()
        {
        }

        /// <summary>
        /// Rebuilds the adapter-name map on each call. Only adapters whose Id matches a listed
        /// adapter get an entry, and the first entry for a name wins. On failure the error is
        /// recorded, and the base method is still called with the list.
        /// </summary>
        protected override bool OnAdapterListFilled(ref List<VDAdapterBase> a_adapterList)
        {
            try
            {
                _adapterRdnNameToAdapterInfo.Clear();
                Dictionary<ATGuid, string> adapterIdToAdapterRdnName = CreateAdapterIdToAdapterRdnName(a_adapterList);

                List<IVDCAdapter> adapterInfos = AdapterInfoBuilder.Build(a_adapterList, VDCProvider.VDir);
                foreach (IVDCAdapter adapterInfo in adapterInfos)
                {
                    string rdnName = string.Empty;
                    if ((adapterIdToAdapterRdnName.TryGetValue(adapterInfo.Id, out rdnName)) &&
                        (!_adapterRdnNameToAdapterInfo.ContainsKey(rdnName)))
                    {
                        _adapterRdnNameToAdapterInfo.Add(rdnName, adapterInfo);
                    }
                }
            }
            catch (Exception e)
            {
                _errorMessages.Add(string.Format("Exception in OnAdapterListFilled: {0}", e.Message));
                Log.Common.ERROR(e);
            }

            return base.OnAdapterListFilled(ref a_adapterList);
        }

        private Dictionary<ATGuid, string> CreateAdapterIdToAdapterRdnName(List<VDAdapterBase> a_adapterList)
        {
            var adapterIdToName = new Dictionary<ATGuid, string>();
            // Add throws on a repeated Guid. The caller then records the error with the map
            // already cleared, so later results cannot resolve an adapter.
            a_adapterList.ForEach(a => adapterIdToName.Add(a.Guid, a.Name));
            return adapterIdToName;
        }

        /// <summary>
        /// The order matters: the last batch is reported before State is set. The finally block
        /// releases waiters on FinishedEvent even when something above throws.
        /// </summary>
        protected override void OnExecuteDone()
        {
            try
            {
                SendRemainingContacts();
                State = SearchJobServices.GetVdcSearchStateByResultCode(ResultCode);

                _cancellationTokenRegistration.Dispose();
            }
            catch (Exception exc)
            {
                _errorMessages.Add(string.Format("Exception in OnExecuteDone: {0}", exc.Message));
                Log.Common.ERROR(exc);
            }
            finally
            {
                FinishedEvent.Set();
            }
        }

        /// <summary>
        /// A single batch is taken here. After OnNewResult, fewer than the batch size remain
        /// pending, so this one take empties the list.
        /// </summary>
        private void SendRemainingContacts()
        {
            if (DoNotSendInterimResult())
            {
                return;
            }

            List<VDContactClient> contacts = GetContactsToSendInterimResult();
            if (contacts.Count == 0)
            {
                return;
            }

            _progress.Report(contacts);
        }

        /// <summary>
        /// Runs once per directory entry. Fuzzy entries can be dropped depending on the match mode.
        /// One entry may turn into several results after endpoint mapping, and all of them share
        /// the adapter resolved from that entry.
        /// </summary>
        protected override void OnNewResult(RfcSearchResultEntry a_resultEntry)
        {
            ATOperationResult<IVDCAdapter> getAdapterResult;

            try
            {
                lock (_sync)
                {
                    if (SearchJobServices.IsIgnoreFuzzyContacts(_matchMode) && SearchJobServices.IsFuzzyContact(a_resultEntry))
                    {
                        return;
                    }

                    var resultTransformationResult = SearchJobServices.TransferUsingEndpointMapping(Endpoint, _transferer, a_resultEntry);

                    if (resultTransformationResult.Failed)
                    {
                        Log.Common.ERROR(resultTransformationResult.GetConcatenatedMessages);
                        return;
                    }

                    getAdapterResult = SearchJobServices.GetVdcAdapter(a_resultEntry, _adapterRdnNameToAdapterInfo);
                    if (getAdapterResult.Failed)
                    {
                        Log.Common.ERROR(getAdapterResult.GetConcatenatedMessages);
                        return;
                    }

                    resultTransformationResult.Data.ForEach(rfcResult =>
                    {
                        // Attributes are mapped with the endpoint mapping stored under
                        // CommanderMappingKey, limited to the attributes requested in the search.
                        Dictionary<string, object> contactData = _resultToDictionaryTransferer.Transfer(((RfcSearchResultEntry)rfcResult).attributes, Endpoint.Mapping[VDirModeServices.GetEndpointServices().CommanderMappingKey], Request.attributesArray, _uriKind, new List<string>());

                        VDSContactBuilder.BuildPicture(contactData, false, true);

                        CopySalutationToTitle(contactData);

                        var result = new VDContactClient(_detailLoader, getAdapterResult.Data, contactData);
                        FoundContacts.Add(result);
                        _sendInterimContacts.Add(result);
                    });

                    if (DoNotSendInterimResult())
                    {
                        return;
                    }

                    // Batches are reported while the pending count reaches the batch size; the
                    // rest waits for later results or for OnExecuteDone.
                    while (!IsCountToSendInterimResultNotAchieved(_sendInterimContacts))
                    {
                        List<VDContactClient> contacts = GetContactsToSendInterimResult();
                        _progress.Report(contacts);
                        // With a batch size of 0 or less the loop condition stays true even on an
                        // empty list, so this break ends the loop after the single take-everything
                        // batch.
                        if (_sendInterimContacts.Count == 0)
                        {
                            break;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                _errorMessages.Add(string.Format("Exception in OnNewResult: {0}", e.Message));
                Log.Common.ERROR(e);
            }
        }

        /// <summary>
        /// Overwrites the title with the salutation, but only when both keys already exist. Without
        /// a title key nothing is added.
        /// </summary>
        private static void CopySalutationToTitle(Dictionary<string, object> contactData)
        {
            object salutation;
            bool salutationContainsKey = contactData.TryGetValue(nameof(salutation), out salutation);
            bool titleContainsKey = contactData.ContainsKey("title");
            if (salutationContainsKey && titleContainsKey)
            {
                contactData["title"] = salutation;
            }
        }

        private bool DoNotSendInterimResult()
        {
            return (_progress == null);
        }

        private bool IsCountToSendInterimResultNotAchieved(List<VDContactClient> contacts)
        {
            return contacts.Count < _countToWaitUntilInterimResultIsSend;
        }

        /// <summary>
        /// Takes up to one batch from the front, in arrival order. The snapshot keeps the indexes
        /// stable while RemoveAt(0) shifts the live list. For example, with 7 pending and a batch
        /// size of 3, the first 3 are returned and 4 stay pending.
        /// </summary>
        private List<VDContactClient> GetContactsToSendInterimResult()
        {
            var result = new List<VDContactClient>();

            var tempContactList = _sendInterimContacts.ToList();
            int countToTake = _countToWaitUntilInterimResultIsSend > 0 ? _countToWaitUntilInterimResultIsSend : tempContactList.Count;
            for (int i = 0; i < countToTake; i++)
            {
                if (_sendInterimContacts.Count == 0)
                {
                    break;
                }

                result.Add(tempContactList[i]);
                _sendInterimContacts.RemoveAt(0);
            }

            return result;
        }

        /// <summary>
        /// Returns the job's own error list rather than a copy, keyed by VDir, or an empty
        /// dictionary when nothing failed.
        /// </summary>
        public Dictionary<VDCProvider, List<string>> GetProviderMessages()
        {
            if (_errorMessages.Count == 0)
            {
                return new Dictionary<VDCProvider, List<string>>();
            }

            return new Dictionary<VDCProvider, List<string>>() { { VDCProvider.VDir, _errorMessages } };
        }
    }
}
