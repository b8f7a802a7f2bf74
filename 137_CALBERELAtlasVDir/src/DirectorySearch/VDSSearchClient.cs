/*
 * Searches contacts over a duplex service connection. Each search gets a fresh request id,
 * registered in the session before a begin call goes to the server. Results arrive later through
 * the FoundContacts callback, which the session routes to that request's dispatchers and
 * completion signal. The server configuration is sent lazily before the first adapter query or
 * search, and is sent again after any connect or disconnect, since both clear the configured flag.
 * Adapter lists from the server seed the adapter cache, which also rewrites the well-known user
 * adapter in URIs and adapter lists before they are sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearchService;
using Unity;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  /// <summary>
  /// Contact search in the XPhone server's VDir (IVDSearchServiceContract). A search is started on
  /// the server with a new request id; the server answers through FoundContacts, first with the
  /// contacts and then with the completion item carrying the search state.
  /// </summary>
  public class VDSSearchClient : IVDCSearch, IAdapterLoader, IVDSearchServiceCallbackContract
  {
    private readonly VDCConfig _config;
    private readonly ATContractWrapper<IVDSearchServiceContract, IVDSearchServiceCallbackContract> _service;
    private readonly VDSAdapterCache _adapterCache;
    private readonly VDSSearchClientSession _session;
    /// <summary>
    /// Set only after SetConfigurationAsync succeeds and cleared by the connect and disconnect
    /// handlers. It is volatile because those handlers and the thread-pool continuations may touch
    /// it from different threads.
    /// </summary>
    private volatile bool _configured;

    public VDSSearchClient(VDCConfig a_config, IUnityContainer a_unity)
    {
      _config = a_config;
      // The cache gets this instance as its IAdapterLoader, so it can fetch adapters from the
      // server itself.
      _adapterCache = new VDSAdapterCache(this);
      _session = new VDSSearchClientSession(this, _adapterCache);
      // This instance is passed as the callback object, so the server's FoundContacts calls land
      // in this class.
      _service = ATContractWrapper<IVDSearchServiceContract, IVDSearchServiceCallbackContract>.Create(a_unity, this);
      _service.OnConnected += Service_OnConnected;
      _service.OnDisconnected += Service_OnDisconnected;
    }

    /// <summary>
    /// After a (re)connect the server session knows no configuration and the adapters may differ.
    /// </summary>
    private void Service_OnConnected(object a_sender, ATEventArg<bool> a_args)
    {
      // The flag is cleared before listeners are told, so any adapter reload they start sends the
      // configuration again first.
      _configured = false;
      AdaptersChanged();
    }

    private void Service_OnDisconnected(object a_sender, ATEventArg<string> a_args)
    {
      _configured = false;
    }

    public event EventHandler<EventArgs> OnAdaptersChanged;

    public VDCProvider Provider => _config.Provider;

    public bool IsInService => _service.IsConnected;

    /// <summary>
    /// The server search does not edit contacts.
    /// </summary>
    public VDCEditCaps EditCapabilities => VDCEditCaps.Empty;

    public Task<IVDCEdit> CreateEditAsync()
    {
      return Task.FromResult<IVDCEdit>(null);
    }

    /// <summary>
    /// If the flag is already set, this returns without a server call.
    /// </summary>
    private async Task EnsureConfiguredAsync()
    {
      if (_configured)
        return;

      ATOperationResult result = await _service.Interface.SetConfigurationAsync(_config).ContinueWithThreadPool();
      // On failure the flag stays false, so the next search or adapter query tries the
      // configuration again.
      if (result.Failed)
        throw new VDSSearchException(new Resource.ATResourceString(result.GetConcatenatedMessages()));
      _configured = true;
    }

    #region IAdapterLoader

    /// <summary>
    /// Implemented explicitly, so it is reached only through the IAdapterLoader view, here from
    /// GetAdaptersAsync.
    /// </summary>
    async Task<List<IVDCAdapter>> IAdapterLoader.GetAdaptersFromServerAsync()
    {
      await EnsureConfiguredAsync().ContinueWithThreadPool();
      return await _service.Interface.AdaptersAsync().ContinueWithThreadPool();
    }

    public void AdaptersChanged()
    {
      ATCSServices.SaveInvoke(OnAdaptersChanged, this, EventArgs.Empty);
    }

    #endregion

    public async Task<List<IVDCAdapter>> GetAdaptersAsync()
    {
      List<IVDCAdapter> adapters = await ((IAdapterLoader)this).GetAdaptersFromServerAsync().ContinueWithThreadPool();
      // A null answer becomes an empty list, so the cache is always initialized after a successful
      // fetch.
      _adapterCache.Init(adapters ?? new List<IVDCAdapter>());
      // Returns a new list, so callers can change it without touching the cache's own collection.
      return new List<IVDCAdapter>(_adapterCache.GetAdaptersWithWellknownXpsUserAdapter());
    }

    #region Search

    public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
    {
      var uri = _adapterCache.ReplaceWellknownXpsUserAdapter(a_searchValue);
      // The category overloads send a null adapter list, and the adapter overloads send a null
      // category.
      return SearchCommonAsync(a_request, a_cancellationToken, a_progress, (id, request) => _service.Interface.BeginSearchAsync(uri, request, id, a_category, null));
    }

    public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
    {
      var uri = _adapterCache.ReplaceWellknownXpsUserAdapter(a_searchValue);
      var adapters = _adapterCache.ReplaceWellKnownXpsUserAdapter(a_adaptersToSearch);
      return SearchCommonAsync(a_request, a_cancellationToken, a_progress, (id, request) => _service.Interface.BeginSearchAsync(uri, request, id, null, adapters));
    }

    public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
    {
      // A null array stays null; otherwise each URI is rewritten by the cache.
      var uris = a_searchValue?.Select(_adapterCache.ReplaceWellknownXpsUserAdapter).ToArray();
      return SearchCommonAsync(a_request, a_cancellationToken, a_progress, (id, request) => _service.Interface.BeginSearchAsync2(uris, request, id, a_category, null));
    }

    public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
    {
      var uris = a_searchValue?.Select(_adapterCache.ReplaceWellknownXpsUserAdapter).ToArray();
      var adapters = _adapterCache.ReplaceWellKnownXpsUserAdapter(a_adaptersToSearch);
      return SearchCommonAsync(a_request, a_cancellationToken, a_progress, (id, request) => _service.Interface.BeginSearchAsync2(uris, request, id, null, adapters));
    }

    public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
    {
      var adapters = _adapterCache.ReplaceWellKnownXpsUserAdapter(a_adaptersToSearch);
      return SearchCommonAsync(a_request, a_cancellationToken, a_progress, (id, request) => _service.Interface.BeginSearchFulltextAsync(a_text, request, id, null, adapters));
    }

    public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
    {
      return SearchCommonAsync(a_request, a_cancellationToken, a_progress, (id, request) => _service.Interface.BeginSearchFulltextAsync(a_text, request, id, a_category, null));
    }

    /// <summary>
    /// Loads the requested fields of one entry. Item2 holds the attributes of the first contact
    /// found, or null.
    /// </summary>
    internal async Task<Tuple<VDSSearchResponse, Dictionary<string, object>>> SearchDetailsAsync(ATUri a_uri, VDCRequest a_request, CancellationToken? a_cancellationToken = null)
    {
      Dictionary<string, object> data = null;
      ATGuid requestId = ATGuid.NewGuid();
      // The request must be registered before the begin call, so contacts that arrive early have a
      // request to be routed to.
      _session.CreateRequest(requestId, a_cancellationToken);
      _session.AddActionDispatcher(requestId, contacts =>
      {
        // Only the first contact of the first non-empty batch is kept, because later batches see
        // data already set.
        if (data == null && contacts.Count > 0)
          data = contacts[0].Item1;
      });
      try
      {
        var uri = _adapterCache.ReplaceWellknownXpsUserAdapter(a_uri);
        await RunRequestAsync(requestId, a_request, a_cancellationToken, (id, request) => _service.Interface.BeginSearchAsync(uri, request, id, null, null)).ContinueWithThreadPool();
        // The response is built before the finally block removes the request from the session.
        return Tuple.Create(_session.CreateResponse(requestId), data);
      }
      catch (Exception ex)
      {
        DirectorySearchLog.CltLog.ERROR(ex);
        // On any error, the request id and the exception message go into an Error response, and
        // the attribute map is null.
        return Tuple.Create(new VDSSearchResponse(requestId, VDCSearchState.Error, null, VDCProvider.VDir, ex.Message), (Dictionary<string, object>)null);
      }
      finally
      {
        _session.RemoveRequest(requestId);
      }
    }

    private async Task<VDCSearchResponse> SearchCommonAsync(VDCRequest a_request, CancellationToken? a_cancellationToken, IProgress<IReadOnlyList<VDCContact>> a_progress, Func<ATGuid, VDCRequest, Task> a_beginSearch)
    {
      ATGuid requestId = ATGuid.NewGuid();
      // Every path out of the try ends in RemoveRequest, so the session never keeps a finished
      // request.
      _session.CreateRequest(requestId, a_cancellationToken);
      if (a_progress != null)
        _session.AddProgressDispatcher(requestId, new Progress(a_progress));
      try
      {
        // A null request is replaced by a default VDCRequest before the timeout signal is created
        // from it.
        bool completed = await RunRequestAsync(requestId, a_request ?? new VDCRequest(), a_cancellationToken, a_beginSearch).ContinueWithThreadPool();
        // Without the completion item the time limit of the request was reached: the contacts
        // received so far are handed out.
        return completed ? _session.CreateResponseWithContacts(requestId) : _session.CreateResponseWithContacts(requestId, VDCSearchState.Limit);
      }
      catch (Exception ex)
      {
        DirectorySearchLog.CltLog.ERROR(ex);
        return new VDCSearchResponse(VDCSearchState.Error, null, VDCProvider.VDir, ex.Message);
      }
      finally
      {
        _session.RemoveRequest(requestId);
      }
    }

    /// <summary>
    /// Starts the search on the server and waits for its completion, its cancellation or the
    /// request's timeout. Returns false on timeout.
    /// </summary>
    private async Task<bool> RunRequestAsync(ATGuid a_requestId, VDCRequest a_request, CancellationToken? a_cancellationToken, Func<ATGuid, VDCRequest, Task> a_beginSearch)
    {
      // Disposing the timeout registration and the token registration on exit stops late timeouts
      // or cancellations from touching a removed request.
      var completedSignal = _session.CreateCompletedSignal(a_requestId, a_request, out CancellationTokenRegistration timeoutRegistration);
      using (timeoutRegistration)
      using (a_cancellationToken.ToToken().Register(() => Cancel(a_requestId)))
      {
        await EnsureConfiguredAsync().ContinueWithThreadPool();
        await a_beginSearch(a_requestId, a_request).ContinueWithThreadPool();
        try
        {
          // An OperationCanceledException here comes from the timeout or from cancellation. Both
          // tell the server to stop and return false, and SearchCommonAsync then answers with
          // state Limit and the contacts received so far.
          await completedSignal.Task.ContinueWithThreadPool();
          return true;
        }
        catch (OperationCanceledException)
        {
          Cancel(a_requestId);
          return false;
        }
      }
    }

    private void Cancel(ATGuid a_requestId)
    {
      // The server is told only when the session's Cancel reports true. Errors are logged rather
      // than thrown, because this also runs inside a token callback.
      if (_session.Cancel(a_requestId))
      {
        try
        {
          _service.Interface.CancelAsync(a_requestId);
        }
        catch (Exception ex)
        {
          DirectorySearchLog.CltLog.ERROR(ex);
        }
      }
    }

    /// <summary>
    /// Hands the contacts of a result item on to the caller's progress.
    /// </summary>
    private sealed class Progress : IProgress<List<VDCContact>>
    {
      private readonly IProgress<IReadOnlyList<VDCContact>> _target;

      public Progress(IProgress<IReadOnlyList<VDCContact>> a_target)
      {
        _target = a_target;
      }

      public void Report(List<VDCContact> a_value)
      {
        _target.Report(a_value);
      }
    }

    #endregion

    void IVDSearchServiceCallbackContract.FoundContacts(ATGuid requestId, List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> contacts)
    {
      // The raw tuples are wrapped with their request id; the session matches them to the request
      // and signals completion.
      _session.ProcessReceivedContacts(new ReceivedResultItem(requestId, contacts));
    }

    public void Dispose()
    {
      // The handlers are detached before the wrapper is disposed, so connect or disconnect events
      // raised during disposal no longer reach this instance.
      _service.OnConnected -= Service_OnConnected;
      _service.OnDisconnected -= Service_OnDisconnected;
      ATCSServices.SafeDispose(_service);
      _adapterCache.Dispose();
    }
  }
}
