/*
 * Runs contact searches against a contact set and shows the results as an observable collection of
 * XPContact wrappers. Each search entry point first cancels the running search and then waits on
 * an async lock, so one search runs at a time. It then publishes a fresh cancellation source,
 * picks adapters by AutoAdapterMode and runs the contact set search. A single-URI search that
 * finds nothing falls back to a well-known lookup. Clear and AutoClear share the m_autoClear flag,
 * so a clear asked for during a pending search happens once that search ends. The observer keeps
 * IsStarted in step with the component state and, while AutoMonitor is on, mirrors Contacts
 * changes into an extension set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.ContactList;
using System.ComponentModel;

namespace CALBEREL.XPhone.Model
{
    public partial class XPContactSearch : ATPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Chooses which of Component.Adapters a search uses when the caller passes none.
        /// AutoInitAdapters filters by category only for Private, Public, Common and
        /// PrivateAndCommon. SearchString and ForceSearchString first read a '!' or '.' prefix, and
        /// the remaining values leave the adapter list null.
        /// </summary>
        public enum AdapterMode
        {
            Default = 0,
            Private,
            Common,
            Public,
            PrivateAndCommon,
            SearchString,
            ForceSearchString,
            /// <summary>
            /// Named by other client versions (the team panel sets Action | Pattern); no adapter
            /// choice of their own, so adapters are chosen as for Default.
            /// </summary>
            Action,
            Pattern,
            /// <summary>
            /// Roster first, then a delayed name search (named by other client versions; the next
            /// free value). Like Default, it restricts no adapters.
            /// </summary>
            RosterFastAndDelayedNamesearch,
        }

        /// <summary>
        /// Bit flags for a search; AutoInitFlags strips the Default bits from them when a search
        /// string carries the fulltext prefix.
        /// </summary>
        [Flags]
        public enum SearchFlags
        {
            Empty = 0,
            /// <summary>
            /// Default is the union of the two lowest bits, TryCreateTemporaryContacts (1) |
            /// EnableMultiUriSearch (2) = 3. Clearing Default therefore clears both and leaves
            /// higher bits such as QueryInAdapters (8) untouched.
            /// </summary>
            Default = 3,
            TryCreateTemporaryContacts = 1 << 0,
            EnableMultiUriSearch = 1 << 1,
            /// <summary>
            /// Named by other client versions (the team panel's filter search); the next free bits.
            /// Neither creates temporary contacts.
            /// </summary>
            WildcardsInPatterns = 1 << 2,
            QueryInAdapters = 1 << 3,
        }

        /// <summary>
        /// Shared counter behind Id; Interlocked.Increment in the constructor gives each instance a
        /// distinct Id, the first being 1.
        /// </summary>
        private static long m_nextId;
        public long Id { get; private set; }
        /// <summary>
        /// Free text added to the reason passed to the contact set; null becomes an empty string so
        /// GetReason can test it.
        /// </summary>
        public string Reason { get; private set; }

        /// <summary>
        /// Live read-only view of the contact set's contacts, each item wrapped as an XPContact by
        /// the factory given in the constructor.
        /// </summary>
        public ATReadOnlyObservableCollection<XPContact> Contacts { get; private set; }

        /// <summary>
        /// Built once in the static constructor with no size limit and used only by
        /// LoadRosterAsync.
        /// </summary>
        private static readonly SearchRequest m_loadRosterRequest;

        /// <summary>
        /// Set by Cancel and reset at the start of each search; changes are raised through AutoSet.
        /// </summary>
        [ATSupportPropertyChanged]
        public bool IsCanceled { get { return AutoGet<bool>(false); } private set { AutoSet(value); } }
        public static readonly ATPropertyInfo IsCanceledProperty = ATPropertyInfo.Create<XPContactSearch>(c => c.IsCanceled, true);
        /// <summary>
        /// Template for every SearchAsync call: it is converted per search and given the caller's
        /// filter. LoadRosterAsync does not use it.
        /// </summary>
        public SearchRequest Request { get; private set; }
        public ContactExtensionSet BaseContactSet => m_contactSet;

        /// <summary>
        /// Read by AutoInitAdapters when a search gets no adapters, or when a prefix is found in
        /// ForceSearchString mode.
        /// </summary>
        public AdapterMode AutoAdapterMode { get; set; }

        /// <summary>
        /// Non-null exactly while AutoMonitor is on; the collection handler writes Contacts changes
        /// into it.
        /// </summary>
        private XPContactExtensionSet m_autoMonitor;

        /// <summary>
        /// True while the component is Running; set in the constructor and updated by the state
        /// handler.
        /// </summary>
        [ATSupportPropertyChanged]
        public bool IsStarted { get { return AutoGet<bool>(false); } private set { AutoSet(value); } }
        public static readonly ATPropertyInfo IsStartedProperty = ATPropertyInfo.Create<XPContactSearch>(c => c.IsStarted, true);
        internal readonly XPComponentContacts Component;

        /// <summary>
        /// Turning it on creates an extension set and registers Contacts with the observer, so its
        /// changes reach the collection handler. Turning it off unregisters Contacts and disposes
        /// the set. Setting true twice keeps the existing set.
        /// </summary>
        public bool AutoMonitor
        {
            get { return m_autoMonitor != null; }

            set
            {
                if (value)
                {
                    if (m_autoMonitor != null)
                        return;

                    m_autoMonitor = Component.CreateExtensionSet(XPContactExtensions.Disabled, true);
                    m_observer.TryAddCollectionSource(Contacts);
                }
                else
                {
                    m_observer.RemoveCollectionSource(Contacts);
                    m_autoMonitor.SafeDispose();
                    m_autoMonitor = null;
                }
            }
        }

        /// <summary>
        /// Serialises the three search methods: each cancels the previous search and then waits
        /// here, so at most one contact set search runs per instance.
        /// </summary>
        private readonly ATAsyncLock m_lockSearch = new ATAsyncLock();
        /// <summary>
        /// Cancellation source of the search that last took the lock; Cancel fires it and Dispose
        /// disposes it.
        /// </summary>
        private CancellationTokenSource m_cancel;
        /// <summary>
        /// Set by Clear; AutoClear then clears the set once no search is pending and resets the
        /// flag. Each search resets it at its start.
        /// </summary>
        private bool m_autoClear;
        private readonly ContactSet m_contactSet;
        /// <summary>
        /// Set by Dispose; searches then return Canceled, and exceptions caught after disposal
        /// become Canceled instead of being rethrown.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Watches the component's State and, while AutoMonitor is on, the Contacts collection.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Default);

        /// <summary>
        /// When no request is given, builds a default Request: all lookup fields, medium priority,
        /// exact value match, optimized mode and at most 100 results. a_component must not be null.
        /// </summary>
        internal XPContactSearch(XPComponentContacts a_component, ContactSet a_contactSet, SearchRequest a_searchRequest = null, string a_reason = null)
        {
            if (a_component == null)
                throw new ArgumentNullException(nameof(a_component));

            Id = Interlocked.Increment(ref m_nextId);
            Reason = a_reason ?? String.Empty;
            Component = a_component;
            m_contactSet = a_contactSet;
            // Each VDCContact in the contact set appears in Contacts as the XPContact made by this
            // factory.
            Contacts = new ATReadOnlyObservableCollection<XPContact>(m_contactSet.Contacts, false, c => XPContact.Create(Component.Root, (VDCContact)c, false));
            IsCanceled = false;

            Request = a_searchRequest;
            if (Request == null)
            {
                Request = new SearchRequest();
                Request.SpecificFields = VDCFields.Lookup.Keys.ToList();
                Request.SchedulerPrio = SearchSchedulerPrio.Medium;
                Request.MatchMode = VDCMatchMode.EqualsValue;
                Request.RequestMode = VDCRequestMode.Optimized;
                Request.SizeLimit = 100;
            }

            // Keeps IsStarted in step with the component's State; the constructor also sets the
            // starting value itself at its end.
            m_observer.RegisterHandler<XPComponent>(XPComponent.StateProperty, (s, c) => { IsStarted = s.State == XPComponentState.Running; });
            // Mirrors Add, Remove, Replace and Reset of Contacts into m_autoMonitor; Move changes
            // nothing. Any exception from the monitor is swallowed so it cannot break the
            // collection notification.
            m_observer.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<XPContact>, XPContact>(null, (s, c, e) =>
            {
                try
                {
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            foreach (XPContact i in e.NewItems)
                                m_autoMonitor.AddContact(i, XPContactExtensionSet.UpdateMonitor.Optimized);
                            break;

                        case NotifyCollectionChangedAction.Remove:
                            foreach (XPContact i in e.OldItems)
                                m_autoMonitor.RemoveContact(i);
                            break;

                        case NotifyCollectionChangedAction.Replace:
                            foreach (XPContact o in e.OldItems)
                                m_autoMonitor.RemoveContact(o);
                            foreach (XPContact n in e.NewItems)
                                m_autoMonitor.AddContact(n, XPContactExtensionSet.UpdateMonitor.Optimized);
                            break;

                        case NotifyCollectionChangedAction.Reset:
                            // Reset carries no item lists, so the monitor is swapped to the whole
                            // current collection.
                            m_autoMonitor.Swap(s, XPContactExtensionSet.UpdateMonitor.Optimized);
                            break;
                    }
                }
                catch
                {
                    // ignored
                }
            });
            m_observer.AddSource(a_component);
            IsStarted = a_component.State == XPComponentState.Running;
        }

        /// <summary>
        /// Throws XPException for an empty or invalid URI, or when the component is not Running,
        /// and returns Canceled after disposal. Otherwise it cancels any running search and waits
        /// for the lock. It then searches with AppendSearch off and wraps the response together
        /// with this search.
        /// </summary>
        public async Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, IEnumerable<IVDCAdapter> a_adapters = null, CancellationToken? a_cancellationToken = null, Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_searchFilter = null)
        {
            if (!ATUri.IsUriValidAndNotEmpty(a_searchValue, default(ATUri.UriKind), true))
                throw new XPException(ResX.Ids_MissingSearchString);
            
            Component.ThrowState(XPComponentState.Running);

            if (m_disposed)
                return VDCSearchResponse.Canceled;

            // Cancels the search currently holding the lock so this call need not wait for it to
            // finish. This also sets IsCanceled, which is reset right after.
            Cancel();

            IsCanceled = false;
            m_autoClear = false;

            // A caller token is linked, so either the caller or a later Cancel stops this search;
            // a missing or None token gets a standalone source.
            CancellationTokenSource cancel = a_cancellationToken.HasValue && a_cancellationToken.Value != CancellationToken.None
                                           ? CancellationTokenSource.CreateLinkedTokenSource(a_cancellationToken.Value)
                                           : new CancellationTokenSource();
            // Until this search publishes its own source, finally disposes that source; after the
            // exchange below it disposes the previous search's source instead.
            CancellationTokenSource unusedcancel = cancel;

            // Item2 tells whether the lock was taken; Item1 is the lock handle, released in
            // finally.
            var lck = await m_lockSearch.LockAsync(cancel.Token).ContinueWithThreadPool();
            try
            {
                // Lock not taken, or the caller's token fired while waiting: nothing is searched.
                if (!lck.Item2 || cancel.IsCancellationRequested)
                    return VDCSearchResponse.Canceled;

                // Publishes this search's source so later Cancel calls reach it, and keeps the
                // previous source for disposal in finally.
                unusedcancel = Interlocked.CompareExchange(ref m_cancel, cancel, m_cancel);
                m_contactSet.IsObservable = true;
                m_contactSet.AppendSearch = false;

                if (a_searchValue.Kind == ATUri.UriKind.UserGuid && a_searchValue.ToUserGuid() == ATGuid.Empty) // If we are searching for the own user guid (SIP connect self) return just the own user contact
                {
                    m_contactSet.Clear();

                    // Without a self contact the result is Success with an empty set.
                    XPContact selfContact = Component.Self;
                    if (selfContact != null)
                    {
                        VDCContact contactClone = selfContact.BaseContact.Clone(null);
                        m_contactSet.AddContact(contactClone);
                    }

                    AutoClear();
                    return XPContactSearchResponse.Create(new VDCSearchResponse(VDCSearchState.Success, m_contactSet.Contacts), this);
                }

                // Returns Empty when the adapter category chosen by AutoAdapterMode matches no
                // adapter; Item2 is not read here.
                if (AutoInitAdapters(ref a_searchValue, ref a_adapters).Item1 == false)
                    return XPContactSearchResponse.Create(VDCSearchResponse.Empty, this);

                // Request is converted for this search, and the caller's filter is set on the
                // converted request.
                var request = SearchRequest.Convert<SearchRequest>((VDCRequest)Request, true);
                request.SearchFilter = a_searchFilter;
                VDCSearchResponse response = await m_contactSet.SearchAsync(a_searchValue, request, a_adapters, cancel.Token, null, GetReason()).ContinueWithThreadPool();
                // The adapters found nothing. Unless cancelled, the component's well-known search
                // is tried and its contacts are added, and its response replaces the adapter
                // response.
                if (m_contactSet.Count == 0)
                {
                    if (cancel.IsCancellationRequested)
                        return VDCSearchResponse.Canceled;

                    response = await Component.SearchWellknownAsync(a_searchValue, cancel.Token).ContinueWithThreadPool();
                    if (response != null && response.Contacts.Count > 0)
                    {
                        m_contactSet.AddContacts(response.Contacts);
                    }
                }

                XPLog.Contacts.TRACE("Searching '{0}' returns: {1}, count={2}", a_searchValue, response, m_contactSet.Count);
                return XPContactSearchResponse.Create(response, this);
            }
            catch (Exception e)
            {
                XPLog.Contacts.WARNING("Searching '{0}' returns: {1}", a_searchValue, e); // ex mussen wir hier 'loggen'
                // After Dispose, any failure is reported as Canceled.
                if (m_disposed)
                    return VDCSearchResponse.Canceled;

                throw;
            }
            finally
            {
                // Runs a Clear that arrived while the search was pending. Then it releases the
                // lock for the next waiting search and disposes the source kept in unusedcancel.
                AutoClear();
                lck.Item1.SafeDispose();
                unusedcancel.SafeDispose();
            }
        }

        /// <summary>
        /// Same flow as the single-URI search, for several URIs. Every element must be valid, and
        /// there is neither a self-contact case nor the well-known fallback.
        /// </summary>
        public async Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, IEnumerable<IVDCAdapter> a_adapters = null, CancellationToken? a_cancellationToken = null, Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_searchFilter = null)
        {
            if (a_searchValue == null || a_searchValue.Length == 0 || a_searchValue.Any(x => !ATUri.IsUriValidAndNotEmpty(x, default(ATUri.UriKind), true)))
                throw new XPException(ResX.Ids_MissingSearchString);

            Component.ThrowState(XPComponentState.Running);

            if (m_disposed)
                return VDCSearchResponse.Canceled;

            Cancel();

            IsCanceled = false;
            m_autoClear = false;

            CancellationTokenSource cancel = a_cancellationToken.HasValue && a_cancellationToken.Value != CancellationToken.None
                                           ? CancellationTokenSource.CreateLinkedTokenSource(a_cancellationToken.Value)
                                           : new CancellationTokenSource();
            CancellationTokenSource unusedcancel = cancel;

            var lck = await m_lockSearch.LockAsync(cancel.Token).ContinueWithThreadPool();
            try
            {
                if (!lck.Item2 || cancel.IsCancellationRequested)
                    return VDCSearchResponse.Canceled;

                unusedcancel = Interlocked.CompareExchange(ref m_cancel, cancel, m_cancel);
                m_contactSet.IsObservable = true;
                m_contactSet.AppendSearch = false;

                if (AutoInitAdapters(ref a_searchValue, ref a_adapters).Item1 == false)
                    return XPContactSearchResponse.Create(VDCSearchResponse.Empty, this);

                var request = SearchRequest.Convert<SearchRequest>((VDCRequest)Request, true);
                request.SearchFilter = a_searchFilter;
 
                VDCSearchResponse response = await m_contactSet.SearchAsync(a_searchValue, request, a_adapters, cancel.Token, null, GetReason()).ContinueWithThreadPool();

                XPLog.Contacts.TRACE("Searching '{0}' returns: {1}, count={2}", new ATUriTrace(a_searchValue, false), response, m_contactSet.Count);

                return XPContactSearchResponse.Create(response, this);
            }
            catch (Exception e)
            {
                XPLog.Contacts.WARNING("Searching '{0}' returns: {1}", a_searchValue, e); // ex mussen wir hier 'loggen'
                if (m_disposed)
                    return VDCSearchResponse.Canceled;

                throw;
            }
            finally
            {
                AutoClear();
                lck.Item1.SafeDispose();
                unusedcancel.SafeDispose();
            }
        }

        /// <summary>
        /// Loads the whole roster from CLSAdapter alone, with an empty URI and the unlimited roster
        /// request; Request and AutoAdapterMode play no part. Unlike the searches, it checks for
        /// disposal before the component state, and it takes no caller token.
        /// </summary>
        public async Task<VDCSearchResponse> LoadRosterAsync()
        {
            if (m_disposed)
                return VDCSearchResponse.Canceled;

            Component.ThrowState(XPComponentState.Running);
 
            Cancel();

            IsCanceled = false;
            m_autoClear = false;

            CancellationTokenSource cancel = new CancellationTokenSource();
            CancellationTokenSource unusedcancel = cancel;

            var lck = await m_lockSearch.LockAsync(cancel.Token).ContinueWithThreadPool();
            try
            {
                if (!lck.Item2 || cancel.IsCancellationRequested)
                    return VDCSearchResponse.Canceled;

                unusedcancel = Interlocked.CompareExchange(ref m_cancel, cancel, m_cancel);
                m_contactSet.IsObservable = true;
                m_contactSet.AppendSearch = false;

                VDCSearchResponse response = await m_contactSet.SearchAsync(ATUri.Empty, m_loadRosterRequest, new List<IVDCAdapter> { CLSAdapter.Instance }, cancel.Token, null, GetReason() ).ContinueWithThreadPool();
                return XPContactSearchResponse.Create(response, this);
            }
            catch (Exception e)
            {
                XPLog.Contacts.WARNING(e);
                if (m_disposed)
                    return VDCSearchResponse.Canceled;

                throw;
            }
            finally
            {
                AutoClear();
                lck.Item1.SafeDispose();
                unusedcancel.SafeDispose();
            }
        }

        /// <summary>
        /// Signals only the latest published source; a search still waiting for the lock is not
        /// reached through it. IsCanceled is set even if that source's search has already finished.
        /// </summary>
        public void Cancel()
        {
            if (m_disposed)
                return;

            CancellationTokenSource cancel = m_cancel;
            if (cancel != null)
            {
                cancel.Cancel();
                IsCanceled = true;
            }
        }

        /// <summary>
        /// With no search pending, the set is cleared now; otherwise the flag makes AutoClear clear
        /// it when the search ends.
        /// </summary>
        public void Clear()
        {
            m_autoClear = true;
            if (!m_contactSet.IsSearchPending)
                m_contactSet.Clear();
        }

        /// <summary>
        /// Static caches shared by all instances and keyed by the raw pattern text: a scheme list
        /// held as a lower-case set, and a compiled case-insensitive regex.
        /// </summary>
        private static readonly ConcurrentDictionary<string, HashSet<string>> m_uriKindCache = new ConcurrentDictionary<string, HashSet<string>>();
        private static readonly ConcurrentDictionary<string, Regex> m_regExpCache = new ConcurrentDictionary<string, Regex>();

        /// <summary>
        /// Builds the roster request, which matches the default instance Request except for its
        /// size limit.
        /// </summary>
        static XPContactSearch()
        {
            m_loadRosterRequest = new SearchRequest();
            m_loadRosterRequest.SpecificFields = VDCFields.Lookup.Keys.ToList();
            m_loadRosterRequest.SchedulerPrio = SearchSchedulerPrio.Medium;
            m_loadRosterRequest.MatchMode = VDCMatchMode.EqualsValue; 
            m_loadRosterRequest.RequestMode = VDCRequestMode.Optimized;
            m_loadRosterRequest.SizeLimit = 0; // No Limit
        }

        internal ContactSet ContactSet => m_contactSet;

        /// <summary>
        /// Clears only when a Clear was requested and no search is pending, then resets the flag;
        /// otherwise the request waits for the next call.
        /// </summary>
        private void AutoClear()
        {
            if (!m_autoClear || m_contactSet.IsSearchPending)
                return;

            m_contactSet.Clear();
            m_autoClear = false;
        }

        /// <summary>
        /// Detects the forced fulltext prefix, which is ':' unless another is given. Example: ":
        /// Smith" becomes "Smith", and flags 11 (Default | QueryInAdapters) become 8. Returns false
        /// and changes nothing for an empty value, an empty prefix or a value without the prefix.
        /// </summary>
        private bool AutoInitFlags(ref string a_searchValue, ref SearchFlags a_flags, string a_forceFulltextSearchPrefix = null)
        {
            string text = a_searchValue;
            if (string.IsNullOrEmpty(text))
                return false;

            string prefix = a_forceFulltextSearchPrefix ?? ":";
            if (string.IsNullOrEmpty(prefix))
                return false;

            if (text.StartsWith(prefix))
            {
                text = text.Substring(prefix.Length).TrimStart();
                a_searchValue = text;
                a_flags = a_flags & ~SearchFlags.Default;

                SearchFlags flags = a_flags;
                // The flags are read into a local because the log lambda cannot capture a ref
                // parameter.
                XPLog.Contacts.INFO(() => $"SearchPrefix '{prefix}': forcing fulltext-search for '{text}' (flags={flags})");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns (proceed, contact-group adapters only) and may rewrite the value and the
        /// adapters. The prefix step runs only for string values in SearchString or
        /// ForceSearchString mode. "!Smith" searches "Smith" in Private adapters, ".Smith" searches
        /// it in Public ones, and any other text uses Private and Common ones. A bare "!" or "."
        /// returns false and keeps the value. ForceSearchString drops the caller's adapters after a
        /// prefix, so the prefix mode decides.
        /// </summary>
        private Tuple<bool, bool> AutoInitAdapters<T>(ref T a_searchValue, ref IEnumerable<IVDCAdapter> a_adapters) where T : class
        {
            AdapterMode? searchMode = null;
            bool contactGroupAdaptersOnly = false;

            if ((AutoAdapterMode == AdapterMode.SearchString || AutoAdapterMode == AdapterMode.ForceSearchString) && typeof(T) == typeof(string))
            {
                searchMode = AdapterMode.PrivateAndCommon;
                var text = a_searchValue as string;
                if (!string.IsNullOrEmpty(text))
                {
                    switch (text[0])
                    {
                        case '!':
                            searchMode = AdapterMode.Private;
                            contactGroupAdaptersOnly = true;

                            text = text.Substring(1).TrimStart();
                            if (text.Length == 0)
                                return Tuple.Create(false, contactGroupAdaptersOnly); // keep the '!'

                            a_searchValue = (T)(object)text;
                            if (AutoAdapterMode == AdapterMode.ForceSearchString)
                                a_adapters = null;
                                
                            XPLog.Contacts.INFO(() => $"SearchPrefix '!': searchMode={searchMode} for '{text}' (AutoAdapterMode={AutoAdapterMode})");
                            break;

                        case '.':
                            searchMode = AdapterMode.Public;
                            contactGroupAdaptersOnly = true;

                            text = text.Substring(1).TrimStart();
                            if (text.Length == 0)
                                return Tuple.Create(false, contactGroupAdaptersOnly); // keep the '.'

                            a_searchValue = (T)(object)text;
                            if (AutoAdapterMode == AdapterMode.ForceSearchString)
                                a_adapters = null;

                            XPLog.Contacts.INFO(() => $"SearchPrefix '.': searchMode={searchMode} for '{text}' (AutoAdapterMode={AutoAdapterMode})");
                            break;
                    }
                }
            }

            // Adapters given by the caller are kept as they are; a list is built only when there
            // are none. Modes without a case below leave it null, and null is passed on.
            if (a_adapters == null)
            {
                var mode = searchMode ?? AutoAdapterMode;
                List<IVDCAdapter> adapters = null;

                switch (mode)
                {
                    case AdapterMode.Private:
                        adapters = Component.Adapters.Where(a => a.Category.HasFlag(VDCCategory.Private)).ToList();
                        break;

                    case AdapterMode.Public:
                        adapters = Component.Adapters.Where(a => a.Category.HasFlag(VDCCategory.Public)).ToList();
                        break;

                    case AdapterMode.Common:
                        adapters = Component.Adapters.Where(a => a.Category.HasFlag(VDCCategory.Common)).ToList();
                        break;

                    case AdapterMode.PrivateAndCommon:
                        adapters = Component.Adapters.Where(a => a.Category.HasFlag(VDCCategory.Private) || a.Category.HasFlag(VDCCategory.Common)).ToList();
                        break;
                }

                // An empty filtered list means no adapter of that category exists, so the search
                // is skipped by returning false.
                if (adapters != null && adapters.Count == 0)
                    return Tuple.Create(false, contactGroupAdaptersOnly);

                a_adapters = adapters;
            }

            return Tuple.Create(true, contactGroupAdaptersOnly);
        }

        /// <summary>
        /// CallerMemberName fills in the calling method. Example: Id 7 with an empty Reason, called
        /// from SearchAsync, gives "7-SearchAsync". With Reason "team" and a_reason "x" it gives
        /// "7-team-SearchAsync-x".
        /// </summary>
        private string GetReason(string a_reason = null, [CallerMemberName] string a_memberName = "")
        {
            string reason = String.IsNullOrWhiteSpace(Reason) ? $"{Id}-{a_memberName}"
                          : $"{Id}-{Reason}-{a_memberName}";

            if (!String.IsNullOrWhiteSpace(a_reason))
            {
                reason += "-";
                reason += a_reason;
            }

            return reason;
        }

        /// <summary>
        /// Tests whether a URI kind's scheme is listed in a_match. A blank value gives the default,
        /// "*" gives true, and "true" or "false" in any case give that value. Otherwise the list is
        /// split at ',' or ';' and checked: "SIP;Tel" is cached as {"sip","tel"}. The fallback
        /// after a cache error compares case-insensitively.
        /// </summary>
        private bool IsUriKindMatch(ATUri.UriKind a_kind, string a_match, bool a_defaultReturnValue = false)
        {
            if (String.IsNullOrWhiteSpace(a_match))
                return a_defaultReturnValue;

            if (a_match == "*")
                return true;

            bool isBooleanText;
            if (Boolean.TryParse(a_match, out isBooleanText)) // True / False
                return isBooleanText;

            string kind = ATUri.ToScheme(a_kind, false);
            try
            {
                // Key Lookup
                return m_uriKindCache.GetOrAdd(a_match, match => new HashSet<string>(match.ToLower().Split(',', ';'))).Contains(kind);
            }
            catch (Exception e)
            {
                XPLog.Contacts.ERROR(e);
            }
            return a_match.Split(',', ';').Any(x => String.Equals(x, kind, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// An empty pattern or empty text gives the default; an invalid pattern logs the error and
        /// also gives the default. Each pattern is compiled once and cached.
        /// </summary>
        private bool IsRegExpMatch(string a_match, string a_regExp, bool a_defaultReturnValue = false)
        {
            if (String.IsNullOrEmpty(a_regExp))
                return a_defaultReturnValue;

            if (String.IsNullOrEmpty(a_match))
                return a_defaultReturnValue;

            try
            {
                // Key Lookup
                return m_regExpCache.GetOrAdd(a_regExp, regExp => new Regex(regExp, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant)).IsMatch(a_match);
            }
            catch (Exception e)
            {
                XPLog.Contacts.ERROR(e);
            }
            return a_defaultReturnValue;
        }

        /// <summary>
        /// Wraps every match of the pattern in single quotes and returns true; with pattern "\d+",
        /// "room 12 a" becomes "room '12' a". No match, empty input or a bad pattern leaves a_match
        /// unchanged and returns false.
        /// </summary>
        private bool AutoQuoteFulltextSearch(ref string a_match, string a_regExp)
        {
            if (String.IsNullOrEmpty(a_regExp))
                return false;

            if (String.IsNullOrEmpty(a_match))
                return false;

            try
            {
                // Key Lookup
                var RegExp = m_regExpCache.GetOrAdd(a_regExp, regExp => new Regex(regExp, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant));
                if (RegExp.IsMatch(a_match))
                {
                    a_match = RegExp.Replace(a_match, "'$0'");
                    return true;
                }
            }
            catch (Exception e)
            {
                XPLog.Contacts.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Finalizer path; disposal runs with a_disposing false.
        /// </summary>
        ~XPContactSearch()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cancel runs first because it returns early once m_disposed is set; the running search
        /// then sees its token fire and reports Canceled. After that come the set, source, lock,
        /// observer and monitor. A second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                try
                {
                    Cancel();
                }
                catch
                {
                    // ignored
                }
                m_disposed = true;
                m_contactSet.SafeDispose(a_disposing);
                m_cancel.SafeDispose(a_disposing);
                m_lockSearch.SafeDispose(a_disposing);
                m_observer.SafeDispose(a_disposing);
                m_autoMonitor.SafeDispose(a_disposing);
            }
        }
    }
}// namespace CALBEREL.XPhone.Model
