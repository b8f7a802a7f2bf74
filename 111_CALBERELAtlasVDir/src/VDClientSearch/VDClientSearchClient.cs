/*
 * Turns calls of the contact search interface into jobs on the client engine's virtual directory.
 * Each public search builds a parameters object and hands it to RunSearchAsync, which on a pool
 * thread finds the commander endpoint and directory through TryGetCommander, stores them on the
 * parameters, creates the job, queues it, blocks until the job signals, and turns state, contacts
 * and provider messages into a VDCSearchResponse. GetAdaptersAsync follows the same path with an
 * adapter job. The detail loader methods reuse SearchAsync with the contact URI as the search
 * value. The _disposed flag, set once by Dispose, makes IsInService false and searches through
 * RunSearchAsync return an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearch;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.VDSearchService;
using Novell.Directory.Ldap;

namespace CALBEREL.Atlas.VDir.VDClientSearch
{
    /// <summary>
    /// Search of the client engine. The constructor attaches to the engine through
    /// <see cref="VDClientVDirConfiguration.TryInit"/> (the first client builds it: directory
    /// "LOCAL", stored adapters, COMMANDER endpoint); <see cref="Dispose"/> detaches, and the last
    /// client shuts the engine down. Every search runs as a <see cref="SearchJobContactClient"/>
    /// on the active COMMANDER endpoint, so results pass through that endpoint's mapping. The
    /// search is also the detail loader of the contacts it returns.
    /// </summary>
    internal sealed class VDClientSearchClient : IVDCSearch, IVDContactDetailLoader
    {
        /// <summary>
        /// Supplies Provider, which is stamped on every response.
        /// </summary>
        private readonly VDClientConfig _config;
        /// <summary>
        /// The factory receives this instance when it is created.
        /// </summary>
        private readonly JobFactoryClient _jobFactory;
        /// <summary>
        /// Endpoints and directories are looked up again on every call; nothing is cached here.
        /// </summary>
        private readonly VDEngineAccess _engineAccess = new VDEngineAccess();
        /// <summary>
        /// 0 while in use, 1 after Dispose; an int so Interlocked and Volatile can work on it.
        /// </summary>
        private int _disposed;

        public event EventHandler<EventArgs> OnAdaptersChanged;

        public VDClientSearchClient(VDClientConfig a_config)
        {
            _config = a_config;
            _jobFactory = new JobFactoryClient(this);

            // Throwing before the subscription below means a failed construction leaves no handler
            // on the shared configuration.
            if (!VDClientVDirConfiguration.Instance.TryInit(a_config))
            {
                throw new InvalidOperationException("The client VDir engine could not be started (see log).");
            }

            // The shared configuration holds this handler, and through it this object, until
            // Dispose removes it.
            VDClientVDirConfiguration.Instance.OnAdaptersChanged += Configuration_OnAdaptersChanged;
        }

        public VDCProvider Provider => _config.Provider;

        /// <summary>
        /// In service while an active COMMANDER endpoint exists.
        /// </summary>
        public bool IsInService
        {
            get
            {
                try
                {
                    // Any exception from the endpoint lookup reads as out of service instead of
                    // escaping the getter.
                    return !IsDisposed && _engineAccess.SearchEndpoints().Count > 0;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// No edit support: no capabilities, and CreateEditAsync completes with null.
        /// </summary>
        public VDCEditCaps EditCapabilities => VDCEditCaps.Empty;

        public Task<IVDCEdit> CreateEditAsync()
        {
            return Task.FromResult<IVDCEdit>(null);
        }

        /// <summary>
        /// Volatile.Read sees the flag set by Dispose on another thread.
        /// </summary>
        private bool IsDisposed => Volatile.Read(ref _disposed) != 0;

        private void Configuration_OnAdaptersChanged(object a_sender, EventArgs a_e)
        {
            // The local copy keeps a concurrent unsubscribe from nulling the handler between the
            // check and the call; the event is raised again with this object as sender.
            var handler = OnAdaptersChanged;
            handler?.Invoke(this, a_e);
        }

        #region Adapters

        /// <summary>
        /// Lists the adapters the COMMANDER endpoint can search (empty list when the endpoint is
        /// not available).
        /// </summary>
        public Task<List<IVDCAdapter>> GetAdaptersAsync()
        {
            // Task.Run is used because WaitOne below blocks a thread until the job ends.
            return Task.Run(() =>
            {
                // Unlike RunSearchAsync, this path does not check IsDisposed.
                if (!TryGetCommander(out VDEndpointBase endpoint, out IVDVirtualDirectory vdir))
                {
                    return new List<IVDCAdapter>();
                }

                var job = _jobFactory.CreateSearchAdapter(endpoint, vdir, VDCProvider.VDirClient);
                vdir.AddJob(job);
                // Waits without a timeout and with no cancellation token.
                job.FinishedNotification.WaitOne();

                // The job reports an LDAP result code; any code other than success is logged as
                // text and, like a missing endpoint, gives an empty list, so callers cannot tell
                // the two apart.
                if (job.ResultCode != LdapException.SUCCESS)
                {
                    Log.Common.ERROR("GetAdaptersAsync failed: {0}", LdapException.resultCodeToString(job.ResultCode));
                    return new List<IVDCAdapter>();
                }

                return job.Results;
            });
        }

        #endregion

        #region Search

        public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            // A single search value is wrapped in a one-element array and handled by the array
            // overload.
            return SearchAsync(new[] { a_searchValue }, a_request, a_category, a_cancellationToken, a_progress);
        }

        public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            return SearchAsync(new[] { a_searchValue }, a_request, a_adaptersToSearch, a_cancellationToken, a_progress);
        }

        public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            // Category set and adapter list null; the adapter overloads do the reverse.
            var parameters = new SearchParametersContact(a_searchValue, a_request, a_category, null, a_cancellationToken, a_progress);
            // The job is built through a lambda so it runs only after RunSearchAsync has stored
            // Endpoint and VDir on this same parameters object.
            return RunSearchAsync(parameters, () => _jobFactory.CreateSearchContact(parameters));
        }

        public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            // A null adapter list is passed on unchanged; its meaning is left to the job.
            var parameters = new SearchParametersContact(a_searchValue, a_request, null, a_adaptersToSearch, a_cancellationToken, a_progress);
            return RunSearchAsync(parameters, () => _jobFactory.CreateSearchContact(parameters));
        }

        public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            var parameters = new SearchParametersFullText(a_text, a_request, null, a_adaptersToSearch, a_cancellationToken, a_progress);
            return RunSearchAsync(parameters, () => _jobFactory.CreateSearchFulltext(parameters));
        }

        public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null)
        {
            var parameters = new SearchParametersFullText(a_text, a_request, a_category, null, a_cancellationToken, a_progress);
            return RunSearchAsync(parameters, () => _jobFactory.CreateSearchFulltext(parameters));
        }

        /// <summary>
        /// Sets the endpoint and directory on the parameters, builds the job, queues it on the
        /// directory and waits for it. Failures come back as an error response, not as exceptions;
        /// a cancelled token gives <see cref="VDCSearchResponse.Canceled"/>.
        /// </summary>
        private Task<VDCSearchResponse> RunSearchAsync(SearchParametersBase a_parameters, Func<CreateSearchJobResult<SearchJobContactClient>> a_createJob)
        {
            return Task.Run(() =>
            {
                try
                {
                    // A disposed client reports the same message as a missing endpoint.
                    if (IsDisposed)
                    {
                        return Error(VDirCltResX.Ids_VDSearchCommanderEndpointNotAvailable);
                    }

                    if (!TryGetCommander(out VDEndpointBase endpoint, out IVDVirtualDirectory vdir))
                    {
                        return Error(VDirCltResX.Ids_VDSearchCommanderEndpointNotAvailable);
                    }

                    // Both must be set before a_createJob runs, since the job is built from these
                    // parameters.
                    a_parameters.Endpoint = endpoint;
                    a_parameters.VDir = vdir;

                    var jobResult = a_createJob();
                    if (jobResult.Failed)
                    {
                        // A creation failure while the token is cancelled is reported as Canceled,
                        // not as an error.
                        if (IsCancelled(a_parameters))
                        {
                            return VDCSearchResponse.Canceled;
                        }
                        return Error(jobResult.ErrorMessage);
                    }

                    var job = jobResult.Job;
                    vdir.AddJob(job);
                    // Blocks until the job signals; the token is checked only after this returns.
                    job.FinishedEvent.WaitOne();

                    // A job that finished while the token was cancelled returns Canceled and its
                    // contacts are dropped.
                    if (IsCancelled(a_parameters))
                    {
                        return VDCSearchResponse.Canceled;
                    }

                    string message = null;
                    var providerMessages = job.GetProviderMessages();
                    if (providerMessages.Count > 0)
                    {
                        // All providers' messages become one string, one per line; e.g. providers
                        // with messages "a" and "b","c" give "a", "b", "c" on three lines.
                        message = string.Join(Environment.NewLine, providerMessages.SelectMany(kvp => kvp.Value));
                    }

                    // A found item that is not a VDCContact makes Cast throw, which the catch
                    // below turns into an error response.
                    return new VDCSearchResponse(job.State, job.FoundContacts.Cast<VDCContact>().ToList(), Provider, message);
                }
                catch (Exception e)
                {
                    // Every exception is logged and converted, so the returned task does not fault
                    // from inside this body.
                    Log.Common.ERROR(e);
                    return Error(VDirCltResX.Ids_VDSearchException(e.Message));
                }
            });
        }

        private VDCSearchResponse Error(string a_message)
        {
            // Error responses carry null contacts, so callers must check State before reading
            // Contacts.
            return new VDCSearchResponse(VDCSearchState.Error, null, Provider, a_message);
        }

        private static bool IsCancelled(SearchParametersBase a_parameters)
        {
            // A null token means the search cannot be cancelled.
            return a_parameters.CancellationToken.HasValue && a_parameters.CancellationToken.Value.IsCancellationRequested;
        }

        /// <summary>
        /// The client engine has one directory with one COMMANDER endpoint; the first active one
        /// found is used.
        /// </summary>
        private bool TryGetCommander(out VDEndpointBase a_endpoint, out IVDVirtualDirectory a_vdir)
        {
            a_endpoint = null;
            a_vdir = null;

            // Only the first endpoint entry is used; any others are ignored.
            var endpointInfo = _engineAccess.SearchEndpoints().FirstOrDefault();
            if (endpointInfo == null)
            {
                return false;
            }

            a_endpoint = _engineAccess.GetEndpoint(endpointInfo);
            a_vdir = _engineAccess.GetVDir(endpointInfo.VDirId);
            // Both lookups must succeed; on false the out values may be partly set and callers
            // must not use them.
            return a_endpoint != null && a_vdir != null;
        }

        #endregion

        #region IVDContactDetailLoader

        /// <summary>
        /// Loads a contact's fields again by its distinguished name (a VDir URI).
        /// </summary>
        public async Task<ATOperationResult<List<VDCField>>> LoadDataAsync(ATUri a_uri, VDCRequest a_request, CancellationToken? a_cancellationToken = null)
        {
            // The cast selects the adapter-list overload with a null list.
            var response = await SearchAsync(a_uri, a_request, (IReadOnlyList<IVDCAdapter>)null, a_cancellationToken).ConfigureAwait(false);
            // Error, cancel and no hit all count as failure; the State checks come first because
            // error responses have null contacts. With several hits, the first contact's fields
            // are used.
            if (response.State == VDCSearchState.Error || response.State == VDCSearchState.Cancel || response.Contacts.Count == 0)
            {
                return ATOperationResult<List<VDCField>>.CreateFailed($"Contact '{a_uri}' not found ({response.State}).");
            }

            return ATOperationResult<List<VDCField>>.CreateSucceeded(response.Contacts[0].Data.ToList());
        }

        public async Task<ATOperationResult<VDCFieldPicture>> LoadPictureAsync(ATUri a_uri, VDCRequest a_request, CancellationToken? a_cancellationToken = null)
        {
            // The picture comes from the full field list, so a failed data load passes its
            // messages on.
            var dataResult = await LoadDataAsync(a_uri, a_request, a_cancellationToken).ConfigureAwait(false);
            if (dataResult.Failed)
            {
                return ATOperationResult<VDCFieldPicture>.CreateFailed(dataResult.GetConcatenatedMessages());
            }

            // Only the first picture field is returned.
            var picture = dataResult.Data.OfType<VDCFieldPicture>().FirstOrDefault();
            if (picture == null)
            {
                return ATOperationResult<VDCFieldPicture>.CreateFailed($"Contact '{a_uri}' has no picture.");
            }

            return ATOperationResult<VDCFieldPicture>.CreateSucceeded(picture);
        }

        #endregion

        /// <summary>
        /// Detaches from the engine once; the last client shuts it down.
        /// </summary>
        public void Dispose()
        {
            // Exchange returns the previous value, so only the first call goes on; repeated or
            // concurrent calls return at once.
            if (Interlocked.Exchange(ref _disposed, 1) != 0)
            {
                return;
            }

            // Unsubscribing first stops this client forwarding adapter changes while and after it
            // releases the engine.
            VDClientVDirConfiguration.Instance.OnAdaptersChanged -= Configuration_OnAdaptersChanged;
            // Balances the TryInit made by the constructor; the guard above makes it run at most
            // once per client.
            VDClientVDirConfiguration.Instance.ReleaseClient();
        }
    }
}
