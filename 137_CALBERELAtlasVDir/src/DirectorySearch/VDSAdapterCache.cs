/*
 * Keeps the directory adapters known to the client, keyed by id, plus a second list in which the
 * XPSUSER adapter is represented by the single well-known XPhone server adapter. Init fills both
 * collections. GetAdapter answers from the cache and, on a miss, reloads the adapter list from the
 * loader, merges new adapters and priority changes, and then calls AdaptersChanged. The URI
 * rewrite methods map well-known-adapter and user-guid URIs onto the DN of the cached XPSUSER
 * adapter. All shared state is read and changed through the ReaderWriterLockSlim helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.ExtensionMethods;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  internal class VDSAdapterCache : IAdapterCache, IDisposable
  {
    private readonly IAdapterLoader _adapterLoader;
    /// <summary>
    /// Keyed by adapter Id, with entries stored as loaded, XPSUSER ones included; Init refills it
    /// and GetAdapter adds entries fetched from the loader.
    /// </summary>
    internal readonly Dictionary<ATGuid, IVDCAdapter> AdapterIdToOriginalVdcAdapter;
    /// <summary>
    /// Id of the first XPSUSER adapter passed to Init; when there is none it stays empty, and the
    /// URI rewrites then return their input unchanged.
    /// </summary>
    private ATGuid _xpsUserId;
    /// <summary>
    /// Holds the same adapters, except that the first XPSUSER adapter is swapped for
    /// WellKnownXpsUserAdapter and any further XPSUSER adapters are left out.
    /// </summary>
    private readonly List<IVDCAdapter> _adaptersWithWellKnownXpsUser;
    private readonly ReaderWriterLockSlim _lock;
    internal static readonly IVDCAdapter WellKnownXpsUserAdapter = VDCAdapter.WellKnownXPhoneServer;

    public VDSAdapterCache(IAdapterLoader a_adapterLoader)
    {
      _adapterLoader = a_adapterLoader;
      AdapterIdToOriginalVdcAdapter = new Dictionary<ATGuid, IVDCAdapter>();
      _adaptersWithWellKnownXpsUser = new List<IVDCAdapter>();
      _lock = new ReaderWriterLockSlim();
    }

    public void Init(List<IVDCAdapter> a_adapters)
    {
      _lock.ProcessInWriteLock(() =>
      {
        // Reset first so that a list without an XPSUSER adapter leaves the id empty; Add throws on
        // a duplicate Id.
        _xpsUserId = ATGuid.EmptyGuid();
        AdapterIdToOriginalVdcAdapter.Clear();
        a_adapters.ForEach(adapter =>
        {
          AdapterIdToOriginalVdcAdapter.Add(adapter.Id, adapter);
          if (adapter.AdapterType == "XPSUSER")
            if (_xpsUserId.IsEmptyGuid)
              _xpsUserId = adapter.Id;
        });
        _adaptersWithWellKnownXpsUser.Clear();
        _adaptersWithWellKnownXpsUser.AddRange(ReplaceXpsUserAdapterWithWellknownAdapter(a_adapters));
      });
    }

    /// <summary>
    /// Example: [A (LDAP), X1 (XPSUSER, priority 5), X2 (XPSUSER)] gives the well-known adapter
    /// priority 5, becomes [A, well-known, X2], and the filter then keeps [A, well-known].
    /// </summary>
    internal IEnumerable<IVDCAdapter> ReplaceXpsUserAdapterWithWellknownAdapter(List<IVDCAdapter> a_adapters)
    {
      var arr = new List<IVDCAdapter>(a_adapters);
      int pos = -1;
      int priority = 0;

      for (var i = 0; i < arr.Count; i++)
        if (arr[i].AdapterType == "XPSUSER")
        {
          pos = i;
          priority = arr[i].Priority;
          break;
        }

      if (pos != -1)
      {
        VDCAdapter.SetWellKnownXPhoneServerPriority(priority);
        arr[pos] = WellKnownXpsUserAdapter;
      }

      // The filter is deferred; Init enumerates it at once through AddRange.
      return arr.Where(adapter => (adapter.Id == WellKnownXpsUserAdapter.Id) || (adapter.AdapterType != "XPSUSER"));
    }

    public IEnumerable<IVDCAdapter> GetAdaptersWithXpsUserAdapter()
    {
      return _lock.ProcessInReadLock(() => AdapterIdToOriginalVdcAdapter.Values.ToList());
    }

    public List<IVDCAdapter> GetAdaptersWithWellknownXpsUserAdapter()
    {
      // Hands out a copy taken under the read lock; later additions are not seen by callers.
      return _lock.ProcessInReadLock(() => _adaptersWithWellKnownXpsUser.ToList());
    }

    public async Task<IVDCAdapter> GetAdapter(ATGuid a_adapterId)
    {
      IVDCAdapter adapter = _lock.ProcessInReadLock(delegate
      {
        if (AdapterIdToOriginalVdcAdapter.TryGetValue(a_adapterId, out var loadedAdapter))
          return loadedAdapter;
        return default;
      });

      // A cached XPSUSER entry is answered with the well-known adapter, not with the entry itself.
      if (adapter != null)
        return (adapter.AdapterType == "XPSUSER") ? WellKnownXpsUserAdapter : adapter;

      // On a miss the whole list is fetched again; any failure is swallowed and leaves
      // currentAdapters null, so the cache stays as it was.
      List<IVDCAdapter> currentAdapters = null;
      try
      {
        var adapters = await _adapterLoader.GetAdaptersFromServerAsync().ContinueWithThreadPool(false);
        currentAdapters = adapters;
      }
      catch (Exception)
      {
      }

      // Update Adapter cache
      bool isAnyPriorityChanged = false;
      bool existsNewAdapter = false;
      if (currentAdapters != null)
      {
        _lock.ProcessInWriteLock(() =>
        {
          // Known entries only get a new priority, and only when they are VDSAdapterInfo. Unknown
          // entries go into both collections, with XPSUSER ones folded into one well-known entry.
          // A new XPSUSER adapter here does not set _xpsUserId.
          foreach (var currentAdapter in currentAdapters)
          {
            if (AdapterIdToOriginalVdcAdapter.TryGetValue(currentAdapter.Id, out var loadedAdapter))
            {
              if (loadedAdapter is VDSAdapterInfo adapterInfo)
              {
                if (adapterInfo.Priority != currentAdapter.Priority)
                  isAnyPriorityChanged = true;
                adapterInfo.Priority = currentAdapter.Priority;
              }
            }
            else
            {
              existsNewAdapter = true;
              AdapterIdToOriginalVdcAdapter.Add(currentAdapter.Id, currentAdapter);
              if (currentAdapter.AdapterType == "XPSUSER")
              {
                if (!_adaptersWithWellKnownXpsUser.Contains(WellKnownXpsUserAdapter))
                  _adaptersWithWellKnownXpsUser.Add(
                    WellKnownXpsUserAdapter);
              }
              else
              {
                _adaptersWithWellKnownXpsUser.Add(currentAdapter);
              }
            }
          }
        });
      }
      // The loader is notified after the write lock has been left, so its handler runs without
      // holding the lock.
      if (isAnyPriorityChanged || existsNewAdapter)
        _adapterLoader.AdaptersChanged();

      // Returns the stored entry itself, or VDCAdapter.Unknown when the reloaded list did not
      // contain the id either.
      return _lock.ProcessInReadLock(() => AdapterIdToOriginalVdcAdapter.TryGetValue(a_adapterId, out adapter) ? adapter : VDCAdapter.Unknown);
    }

    /// <summary>
    /// A null list gives null, and a list with no XPSUSER adapter comes back as a copy. Otherwise
    /// the result is every cached adapter that was requested or has type XPSUSER, in the
    /// dictionary's order, so one well-known entry expands to the cached XPSUSER adapters.
    /// </summary>
    public List<IVDCAdapter> ReplaceWellKnownXpsUserAdapter(IReadOnlyList<IVDCAdapter> a_adapters)
    {
      if (a_adapters == null)
        return null;

      var requestedAdapters = new List<IVDCAdapter>(a_adapters);
      if (IsMissingWellKnownXpsUserAdapter(requestedAdapters))
        return requestedAdapters;

      var adapters = _lock.ProcessInReadLock(() => AdapterIdToOriginalVdcAdapter.Values.ToArray());
      return adapters.Where(adapter => (requestedAdapters.Contains(adapter) || (adapter.AdapterType == "XPSUSER"))).ToList();
    }

    private static bool IsMissingWellKnownXpsUserAdapter(IEnumerable<IVDCAdapter> a_adapters)
    {
      return a_adapters?.All(adapter => adapter.AdapterType != "XPSUSER") ?? true;
    }

    /// <summary>
    /// Both rewrites keep the entry part and attach the DN of the adapter stored under _xpsUserId.
    /// 'vdir:cn=a,&lt;well-known DN&gt;' becomes 'cn=a,&lt;that DN&gt;', and 'atguid:g' becomes
    /// 'entryID=g,&lt;that DN&gt;'. Any other URI, or a missing adapter for _xpsUserId, is returned
    /// unchanged.
    /// </summary>
    public ATUri ReplaceWellknownXpsUserAdapter(ATUri a_uri)
    {
      if (IsNoXPhoneServerUserCached())
      {
        // User has no XPhone server and this function doesn't need to be called
        return a_uri;
      }
      if (IsVDirUriFromXPhoneServerUser(a_uri))
      {
        return _lock.ProcessInReadLock(() =>
        {
          if (AdapterIdToOriginalVdcAdapter.TryGetValue(_xpsUserId, out var adapter))
          {
            string[] components = a_uri.OriginalString.Split(',');
            string vdirName = components[0].Replace("vdir:", "");
            return new ATUri(vdirName + "," + adapter.AdapterDN, ATUri.UriKind.VDir);
          }

          return a_uri;
        });
      }
      if (IsXPhoneServerUserId(a_uri))
      {
        return _lock.ProcessInReadLock(() =>
        {
          if (!AdapterIdToOriginalVdcAdapter.TryGetValue(_xpsUserId, out var adapter))
            return a_uri;
          string guidWithPrefix = a_uri.OriginalString.Replace("atguid:", "");
          return new ATUri($"entryID={guidWithPrefix}" + "," + adapter.AdapterDN, ATUri.UriKind.VDir);
        });
      }
      return a_uri;
    }

    private bool IsNoXPhoneServerUserCached()
    {
      return _lock.ProcessInReadLock(() =>
      {
        return _xpsUserId.IsEmptyGuid;
      });
    }
    private bool IsVDirUriFromXPhoneServerUser(ATUri a_uri)
    {
      // Matches the well-known DN as a substring anywhere in the URI text.
      return (a_uri.Kind == ATUri.UriKind.VDir) && (a_uri.OriginalString.Contains(VDCAdapter.WellKnownXPhoneServer.AdapterDN));
    }

    private bool IsXPhoneServerUserId(ATUri a_uri)
    {
      return (a_uri.Kind == ATUri.UriKind.UserGuid);
    }

    /// <summary>
    /// An XPSUSER entry changes the well-known adapter's priority rather than its own, and
    /// VDSAdapterInfo entries are updated directly. Unknown ids and other adapter types are
    /// ignored.
    /// </summary>
    public void SetAdapterPrio(ATGuid a_adapterId, int a_currentAdapterPrio)
    {
      // Set inside the lock and read in finally, so the loader is notified once the lock is
      // released, even if the update threw after a change was seen.
      bool changed = false;
      try
      {
        _lock.ProcessInWriteLock(() =>
        {
          if (!AdapterIdToOriginalVdcAdapter.TryGetValue(a_adapterId, out var loadedAdapter))
            return;

          if (loadedAdapter.AdapterType == "XPSUSER")
          {
            if (WellKnownXpsUserAdapter.Priority != a_currentAdapterPrio)
              changed = true;
            VDCAdapter.SetWellKnownXPhoneServerPriority(a_currentAdapterPrio);
          }
          else if (loadedAdapter is VDSAdapterInfo adapterInfo)
          {
            if (adapterInfo.Priority != a_currentAdapterPrio)
              changed = true;
            adapterInfo.Priority = a_currentAdapterPrio;
          }
        });
      }
      finally
      {
        // Runs after the write lock is released, like GetAdapter.
        if (changed)
          _adapterLoader.AdaptersChanged();
      }
    }

    public bool ContainsAnyAdapter()
    {
      return _lock.ProcessInReadLock(() => AdapterIdToOriginalVdcAdapter.Count > 0);
    }

    #region IDisposable Support

    public void Dispose()
    {
      Dispose(true);
    }

    private void Dispose(bool a_disposing)
    {
      _lock.SafeDispose(a_disposing);
    }

    #endregion
  }
}
