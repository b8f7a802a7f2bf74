/*
 * Tracks the directory searches in flight for one client, each keyed by its request id and backed
 * by a VDSSearchRequestData. A request must be registered with CreateRequest before dispatchers
 * are attached, or the indexer throws. CreateCompletedSignal then installs the task that waiters
 * await. ProcessReceivedContacts streams result batches into the request until a completion item
 * or Cancel signals it. The CreateResponse methods read what was collected, and RemoveRequest
 * forgets the id. Only the dictionary is guarded by _sync; the request data objects are changed
 * outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  internal class VDSSearchClientSession
  {
    /// <summary>
    /// Every read and write of this map happens under _sync.
    /// </summary>
    private readonly Dictionary<ATGuid, VDSSearchRequestData> _searchRequests;
    private readonly VDSSearchClient _searchClient;
    private readonly VDSAdapterCache _adapterCache;
    private readonly object _sync = new object();


    public VDSSearchClientSession(VDSSearchClient a_searchClient, VDSAdapterCache a_adapterCache)
    {
      _searchClient = a_searchClient;
      _adapterCache = a_adapterCache;
      _searchRequests = new Dictionary<ATGuid, VDSSearchRequestData>();
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the same id is registered twice.
    /// </summary>
    public void CreateRequest(ATGuid a_requestId, CancellationToken? a_cancellationToken)
    {
      lock (_sync)
      {
        _searchRequests.Add(a_requestId, new VDSSearchRequestData(a_cancellationToken));
      }
    }

    /// <summary>
    /// Throws KeyNotFoundException when the id was never created or has already been removed.
    /// </summary>
    public void AddProgressDispatcher(ATGuid a_requestId, IProgress<List<VDCContact>> a_progress)
    {
      lock (_sync)
      {
        _searchRequests[a_requestId].AddProgressDispatcher(a_progress);
      }
    }

    public void AddActionDispatcher(ATGuid a_requestId, Action<List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>>> a_action)
    {
      lock (_sync)
      {
        _searchRequests[a_requestId].AddActionDispatcher(a_action);
      }
    }

    /// <summary>
    /// Removing an unknown id does nothing. Results that arrive later for it are ignored by
    /// ProcessReceivedContacts.
    /// </summary>
    public void RemoveRequest(ATGuid a_requestId)
    {
      lock (_sync)
      {
        _searchRequests.Remove(a_requestId);
      }
    }

    /// <summary>
    /// Marks the request as cancelled and releases anyone awaiting its completed signal. It returns
    /// false when the id is unknown.
    /// </summary>
    public bool Cancel(ATGuid a_requestId)
    {
      lock (_sync)
      {
        VDSSearchRequestData requestData = null;
        if (_searchRequests.TryGetValue(a_requestId, out requestData))
        {
          requestData.SearchState = VDCSearchState.Cancel;
          requestData.NotifyCompleted();

          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Only a Success state maps to Success. Pending, Cancel or an unknown id all become Error, and
    /// no contacts are attached.
    /// </summary>
    public VDSSearchResponse CreateResponse(ATGuid a_requestId)
    {
      VDSSearchRequestData requestData = null;

      lock (_sync)
      {
        _searchRequests.TryGetValue(a_requestId, out requestData);
      }

      VDCSearchState searchState = GetSearchState(requestData);

      IReadOnlyDictionary<VDCProvider, IReadOnlyList<string>> messageClass = GetProviderMessages(requestData);

      if (searchState == VDCSearchState.Success)
      {
        return new VDSSearchResponse(a_requestId, VDCSearchState.Success, null, messageClass, null);
      }

      return new VDSSearchResponse(a_requestId, VDCSearchState.Error, null, messageClass, null);
    }

    /// <summary>
    /// Returns the stored state with a copy of the contacts collected so far. Only Error drops the
    /// contacts, so Pending and Cancel still return whatever was collected. An unknown id reads as
    /// Error.
    /// </summary>
    public VDCSearchResponse CreateResponseWithContacts(ATGuid a_requestId)
    {
      VDSSearchRequestData requestData = null;

      lock (_sync)
      {
        _searchRequests.TryGetValue(a_requestId, out requestData);
      }
      
      VDCSearchState searchState = GetSearchState(requestData);

      var messageClass = GetProviderMessages(requestData);

      if (VDCSearchState.Error == searchState)
      {
        return new VDCSearchResponse(searchState, null, messageClass, null);
      }

      List<VDCContact> contacts = GetContacts(requestData);

      return new VDCSearchResponse(searchState, contacts, messageClass, null);
    }

    /// <summary>
    /// The caller's state is used instead of the stored one. An unknown id with a non-Error state
    /// gives an empty contact list.
    /// </summary>
    public VDCSearchResponse CreateResponseWithContacts(ATGuid a_requestId, VDCSearchState a_searchState)
    {
      VDSSearchRequestData requestData = null;

      lock (_sync)
      {
        _searchRequests.TryGetValue(a_requestId, out requestData);
      }

      var messageClass = GetProviderMessages(requestData);

      if (VDCSearchState.Error == a_searchState)
      {
        return new VDCSearchResponse(a_searchState, null, messageClass, null);
      }

      List<VDCContact> contacts = GetContacts(requestData);

      return new VDCSearchResponse(a_searchState, contacts, messageClass, null);
    }

    private VDCSearchState GetSearchState(VDSSearchRequestData a_requestData)
    {
      if (a_requestData == null)
      {
        return VDCSearchState.Error;
      }

      return a_requestData.SearchState;
    }

    /// <summary>
    /// Messages are all filed under the VDir provider. Null is returned instead of an empty
    /// dictionary when there are none.
    /// </summary>
    private IReadOnlyDictionary<VDCProvider, IReadOnlyList<string>> GetProviderMessages(VDSSearchRequestData a_requestData)
    {
      if (a_requestData!= null && a_requestData.ProviderMessages != null && a_requestData.ProviderMessages.Count > 0)
      {
        return new Dictionary<VDCProvider, IReadOnlyList<string>>() { { VDCProvider.VDir, a_requestData.ProviderMessages } };
      }

      return null;
    }

    /// <summary>
    /// A new list is returned, so later PersistContacts calls do not change what the caller already
    /// holds.
    /// </summary>
    private List<VDCContact> GetContacts(VDSSearchRequestData a_requestData)
    {
      if (a_requestData == null)
      {
        return new List<VDCContact>();
      }

      List<VDCContact> contactList = new List<VDCContact>();
      contactList.AddRange(a_requestData.PersistedContacts);

      return contactList;
    }

    /// <summary>
    /// Items that are null, or whose request is unknown, are dropped. A completion item copies its
    /// state and messages and fires the completed signal. Any other item is a contact batch that is
    /// built, stored and then dispatched.
    /// </summary>
    public void ProcessReceivedContacts(ReceivedResultItem resultItem)
    {
      if (resultItem == null)
      {
        return;
      }

      VDSSearchRequestData requestData = null;

      lock (_sync)
      {
        if (!_searchRequests.TryGetValue(resultItem.RequestId, out requestData))
        {
          return;
        }
      }

      // A completion item carries no contacts to build, so the method ends after signalling.
      if (resultItem.IsSearchCompleted())
      {
        requestData.SearchState = resultItem.SearchState;
        requestData.AddProviderMessages(resultItem.GetProviderMessages());
        requestData.NotifyCompleted();
        return;
      }

      var contacts = VDSContactBuilder.Build(_searchClient, resultItem.Contacts, _adapterCache);

      DirectorySearchLog.CltLog.TRACE(() => $"RequestId '{resultItem.RequestId}' - contacts received: '{contacts.Count}'");

      // Each ToList makes a separate list, so the stored contacts and the reported batch are
      // different list objects.
      requestData.PersistContacts(contacts.ToList());

      requestData.NotifyProgressDispatcher(contacts.ToList());

      // The action dispatcher gets the raw received tuples, not the built contacts.
      requestData.NotifyActionDispatcher(resultItem.Contacts.ToList());
    }

    /// <summary>
    /// Replaces the request's default signal with a new one. When a_request.TimeOut is positive,
    /// for example 5 seconds, the timer cancels the task after that time unless a result was set
    /// first; TrySet lets whichever comes first win. With no positive timeout the local source is
    /// never cancelled. The caller receives the registration to dispose.
    /// </summary>
    public TaskCompletionSource<bool> CreateCompletedSignal(ATGuid a_requestId, VDCRequest a_request, out CancellationTokenRegistration a_cancellationTokenRegistration)
    {
      TaskCompletionSource<bool> completedSignal = new TaskCompletionSource<bool>();

      var oldSource = a_request.TimeOut > TimeSpan.Zero
        ? new CancellationTokenSource(a_request.TimeOut)
        : new CancellationTokenSource();

      a_cancellationTokenRegistration = oldSource.Token.Register(() => { completedSignal.TrySetCanceled(); });

      lock (_sync)
      {
        VDSSearchRequestData requestData = null;
        // For an unknown id the signal is still returned but attached to nothing, so only the
        // timeout can complete it.
        if (_searchRequests.TryGetValue(a_requestId, out requestData))
        {
          requestData.CompletedSignal = completedSignal;
        }
      }

      return completedSignal;
    }

  }
}
