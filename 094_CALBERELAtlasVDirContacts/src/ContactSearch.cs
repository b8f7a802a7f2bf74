using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Common;
using Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;

// ReSharper disable once CheckNamespace
namespace CALBEREL.Atlas.VDir.Contacts
{
    /// <summary>
    /// Suche in anbgebundenen VDirs
    /// </summary>
    public sealed class ContactSearch : IDisposable
    {
        /// <summary>
        /// Static, so search ids are unique across all instances and only serve to match log lines.
        /// </summary>
        private static long m_searchId;

        [ImportMany()]
        private List<Lazy<IVDCFactory, IVDCFactoryInfo>> VDCFactories;

        internal readonly IATLog Log;
        private IUnityContainer m_unity;
        /// <summary>
        /// Held as DateTime.ToBinary and decoded by LastConfigChangeUtc. It reads as
        /// DateTime.MinValue before the first Init.
        /// </summary>
        private long m_lastConfigChangeUtc;

        /// <summary>
        /// Liste aller im Zugriff befindlichen Adressbücher, gruppiert nach Such-Schnittstelle
        /// </summary>
        private Task<IReadOnlyDictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>>> m_adapterCache;

        /// <summary>
        /// Scheduler, der Suche prioritätsbasiert ausführt (Muss von Task1 kommen, damit Subtasks mit "PreferFairness" keine "Starvation" auslösen -> https://stackoverflow.com/questions/13021212/queuedtaskscheduler-how-does-preferfairness-affect-scheduling)
        /// </summary>
        private QueuedTaskScheduler m_prioritySearch;
        private readonly List<Tuple<IVDCSearch, VDCConfig>> m_search = new List<Tuple<IVDCSearch, VDCConfig>>();
        private readonly Dictionary<VDCConfig, Exception> m_initErrors = new Dictionary<VDCConfig, Exception>();
        /// <summary>
        /// Recursion is allowed so the same thread can take the lock again.
        /// GetAdaptersInternalAsync takes it for writing while it already holds the upgradeable
        /// read lock.
        /// </summary>
        private readonly ReaderWriterLockSlim m_cacheLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private TaskScheduler m_prioritySearchLowScheduler;
        private TaskScheduler m_prioritySearchMediumScheduler;
        private TaskFactory m_prioritySearchLowFactory;
        private TaskFactory m_prioritySearchMediumFactory;

        /// <summary>
        /// Event wird aufgerufen, sobald sich die Liste der Such-Schnittstellen geändert hat
        /// </summary>
        public event EventHandler<EventArgs> OnAdaptersChanged;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="a_log">Logschnittstelle</param>
        public ContactSearch(IATLog a_log = null)
        {
            Log = ATLogVerifier.Verify(a_log);
        }

        /// <summary>
        /// Initialisiert die Suche
        /// </summary>
        /// <param name="a_config">Adreßsbuchkonfiguration</param>
        /// <param name="a_unity">Unity-Container</param>
        /// <param name="a_existingFactories">Zusätzliche Factories</param>
        /// <returns>Suche erfolgreich gestartet? False wird auch bei erfolgreicher Initialisierung einzelner Adapter zurückgegeben, wenn es mind. ein nicht initialisierbaren Adapter gibt.</returns>
        public bool Init(List<VDCConfig> a_config, IUnityContainer a_unity, IEnumerable<IVDCFactory> a_existingFactories = null)
        {
            // Disposes earlier adapters and clears old errors, so Init may be called repeatedly.
            // An early return below leaves the object deinitialized.
            Deinit();

            // With no configuration nothing is composed and IsInitialized stays false.
            if (a_config == null || a_config.Count == 0)
            {
                Log.ERROR("Empty configuration");
                return false;
            }

            CompositionContainer container = new CompositionContainer(new AggregateCatalog
                {
                    Catalogs =
                        {
                            new DirectoryCatalog(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "VDirServerSearch.dll"),
                            new DirectoryCatalog(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "VDirClientSearch.dll"),
                        }
                });

            try
            {
                container.ComposeParts(this);
            }
            catch (ReflectionTypeLoadException ex)
            {
                // The first loader exception is thrown in place of the ReflectionTypeLoadException
                // that wraps it.
                if (ex.LoaderExceptions?.Length > 0)
                {
                    throw ex.LoaderExceptions[0];
                }

                throw;
            }

            if (a_existingFactories != null)
            {
                // Reversing and then inserting each item at index 0 keeps the given order and puts
                // all supplied factories ahead of the discovered ones. For example, supplied [A,B]
                // and discovered [X] give [A,B,X]. OrderBy is stable, so on equal Priority a
                // supplied factory wins. Each factory also serves as its own metadata.
                a_existingFactories.Select(f => new Lazy<IVDCFactory, IVDCFactoryInfo>(() => f, f)).Reverse().ForEach(x => VDCFactories.Insert(0, x));
            }

            List<Tuple<IVDCSearch, IVDCFactoryInfo, VDCConfig>> adapters = new List<Tuple<IVDCSearch, IVDCFactoryInfo, VDCConfig>>();

            foreach (var cfg in a_config)
            {
                // Lowest Priority value first. Equal priorities keep list order.
                var factories = VDCFactories.Where(x => x.Metadata.Provider == cfg.Provider).OrderBy(x => x.Metadata.Priority);

                if (factories.Count() == 0)
                {
                    m_initErrors[cfg] = new ApplicationException($"No adapter for provider {cfg.Provider} installed");
                    continue;
                }

                try
                {
                    // Only the first factory is used. If it fails, the other factories for this
                    // provider are not tried. Value creates the export lazily and may throw, which
                    // is handled by the catch below.
                    IVDCFactory factory = factories.ElementAt(0).Value;

                    if (factory == null)
                    {
                        m_initErrors[cfg] = new ApplicationException($"Creating factory for provider {cfg.Provider} failed");
                        continue;
                    }

                    IVDCSearch adapter = factory.CreateSearch(cfg, a_unity);

                    if (adapter == null)
                    {
                        m_initErrors[cfg] = new ApplicationException($"Creating adapter for provider {cfg.Provider} failed");
                        continue;
                    }

                    adapters.Add(Tuple.Create(adapter, (IVDCFactoryInfo)factory, cfg));
                }
                catch (Exception ex)
                {
                    // Any failure is recorded against this configuration only. The remaining
                    // configurations are still processed.
                    m_initErrors[cfg] = new ApplicationException($"Creating adapter for provider {cfg.Provider} failed", ex);
                    this.Log.ERROR("Creating adapter for provider {0} failed: {1}", new object[] { cfg.Provider, ex });
                }
            }

            // m_search is ordered by ascending factory priority. This order is used when a search
            // names no adapters.
            m_search.AddRange(adapters
                .OrderBy(x => x.Item2.Priority)
                .Select(x => Tuple.Create(x.Item1, x.Item3)));

            // Task1, damit Subtasks mit "PreferFairness" keine "Starvation" auslösen -> https://stackoverflow.com/questions/13021212/queuedtaskscheduler-how-does-preferfairness-affect-scheduling
            m_prioritySearch = new QueuedTaskScheduler(TaskScheduler.Default, 2);
            // Queue 0 (Medium) is drained before queue 1 (Low), and the scheduler runs at most two
            // of these tasks at once. Picture loads use the Low queue, so they wait behind queued
            // Medium searches.
            m_prioritySearchMediumScheduler = m_prioritySearch.ActivateNewQueue(0);
            m_prioritySearchLowScheduler = m_prioritySearch.ActivateNewQueue(1);
            // HideScheduler makes the work started inside a queued search see
            // TaskScheduler.Default as current. Nested tasks and continuations then do not compete
            // for the two priority slots, which the blocking SearchTask already occupies.
            m_prioritySearchMediumFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.HideScheduler, TaskContinuationOptions.HideScheduler, m_prioritySearchMediumScheduler);
            m_prioritySearchLowFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.HideScheduler, TaskContinuationOptions.HideScheduler, m_prioritySearchLowScheduler);

            m_search.ForEach(s => s.Item1.OnAdaptersChanged += EvtOnAdaptersChanged);

            m_lastConfigChangeUtc = DateTime.UtcNow.ToBinary();
            Log.INFO("Initialized {0} providers from config {1} with {2} errors", m_search.Count, a_config.Count, m_initErrors.Count);
            // AsReadOnly wraps m_search rather than copying it. A caller holding this reference
            // sees the list emptied by a later Deinit.
            ConfigurationState = m_search.AsReadOnly();

            IsInitialized = true;
            m_unity = a_unity;

            // Returns false when any configuration failed, even though the working ones are
            // initialized and usable.
            return m_initErrors.Count <= 0;
        }

        /// <summary>
        /// Deinitialisiert die Suche
        /// </summary>
        public void Deinit()
        {
            // Factories are cleared first, so QueueLoadPicture falls back to loading directly from
            // now on.
            m_prioritySearchLowFactory = null;
            m_prioritySearchLowScheduler = null;
            m_prioritySearchMediumFactory = null;
            m_prioritySearchMediumScheduler = null;
            ATCSServices.SafeDispose(m_prioritySearch);
            m_prioritySearch = null;

            m_unity = null;
            ConfigurationState = m_emptyConfigurationState;

            IsInitialized = false;
            // Cleared so the next Init composes the imports again.
            VDCFactories = null;
            m_adapterCache = null;

            foreach (var s in m_search)
            {
                ATCSServices.SafeDispose(s.Item1);
                s.Item1.OnAdaptersChanged -= EvtOnAdaptersChanged;
            }

            m_search.Clear();
            m_initErrors.Clear();
        }

        /// <summary>
        /// Aufgerufen, wenn sich die Liste der Such-Schnittstellen geändert hat
        /// </summary>
        /// <param name="sender">Aufrufer</param>
        /// <param name="e">Event-Args</param>
        void EvtOnAdaptersChanged(object sender, EventArgs e)
        {
            Log.INFO("Received event AdaptersChanged from: {0}, cache exists={1}", sender, m_adapterCache != null);

            // LastConfigChangeUtc is only updated when a cache existed. Change events before the
            // first adapter query leave it unchanged.
            using (new ATAutoLock(m_cacheLock))
            {
                if (m_adapterCache != null)
                {
                    m_lastConfigChangeUtc = DateTime.UtcNow.ToBinary();
                    m_adapterCache = null;
                }
            }

            // Raised even when no cache existed.
            ATCSServices.SaveInvoke(OnAdaptersChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Dtor
        /// </summary>
        ~ContactSearch()
        {
            // The finalizer skips Deinit, so adapters are not disposed from this path.
            Dispose(false);
        }

        /// <summary>
        /// Dispose-Implementation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// lokales privates Dispose
        /// </summary>
        /// <param name="a_disposing">komplettes Dispose?</param>
        private void Dispose(bool a_disposing)
        {
            if (m_disposed)
                return;

            m_disposed = true;

            if (a_disposing)
            {
                Deinit();
            }

            // On the finalizer path Deinit has not run, so the scheduler is disposed here.
            ATCSServices.SafeDispose(m_prioritySearch);
            ATCSServices.SafeDispose(m_interruptSearch, a_disposing);
            ATCSServices.SafeDispose(m_cacheLock, a_disposing);
        }

        private bool m_disposed = false;

        /// <summary>
        /// Liste der installierten + konfigurierten Suche-Schnittstellen
        /// </summary>
        public IReadOnlyList<Tuple<IVDCSearch, VDCConfig>> ConfigurationState { get; private set; } = m_emptyConfigurationState;

        #region Status

        /// <summary>
        /// Ist die Suche initialisiert?
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Interrupt-Gate für hohe Priorität
        /// </summary>
        private readonly ManualResetEventSlim m_interruptSearch = new ManualResetEventSlim(true);

        /// <summary>
        /// Menge der Interrupts
        /// </summary>
        private readonly HashSet<object> m_interrupts = new HashSet<object>();

        #endregion

        #region GetAdapters

        /// <summary>
        /// Ermittelt alle verfügbaren Search-Adapters (Adressbücher)
        /// </summary>
        /// <param name="a_editCaps">Benötigte Schreibberichtigungen</param>
        /// <param name="a_resetCache">Cache leeren?</param>
        /// <returns>Liste der Adapters</returns>
        public async Task<List<IVDCAdapter>> GetAdaptersAsync(VDCEditCaps a_editCaps = VDCEditCaps.Empty, bool a_resetCache = false)
        {
            if (a_resetCache)
            {
                using (new ATAutoLock(m_cacheLock))
                {
                    m_adapterCache = null;
                }
            }

            return (await GetAdaptersInternalAsync(a_editCaps, false).ContinueWithThreadPool()).SelectMany(x => x.Value).ToList();
        }

        /// <summary>
        /// Filtert ggfs. noetigte Adapter aus.
        /// </summary>
        /// <param name="a_task">Aufgabe</param>
        /// <param name="a_editCaps">Benötigte Schreibberechtigungen</param>
        /// <returns>Result</returns>
        private static IReadOnlyDictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>> FilterAdapters(Task<IReadOnlyDictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>>> a_task, VDCEditCaps a_editCaps)
        {
            // A faulted or cancelled cache task yields the shared empty dictionary rather than an
            // exception.
            if (a_task.Status != TaskStatus.RanToCompletion)
            {
                return m_emptyAdapters;
            }

            // Every requested capability bit must be present. A search offering only some of them
            // is dropped together with all of its adapters.
            if (a_editCaps != VDCEditCaps.Empty)
            {
                return a_task.Result
                    .Where(x => (x.Key.EditCapabilities & a_editCaps) == a_editCaps)
                    .ToDictionary(x => x.Key, x => x.Value);
            }

            // Returns the cached dictionary itself, which is shared by all callers.
            return a_task.Result;
        }

        /// <summary>
        /// Führt die eigentliche Ideentifikation der verfügbaren Adapters (Adressbücher) aus.
        /// </summary>
        /// <returns>Ergebnis (Ergebnisobjekt, Konfigurationsänderung, die mit diesem Ergebnisobjekt einher ging)</returns>
        private async Task<Tuple<IReadOnlyDictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>>, bool>> ExecuteGetAdaptersInternalAsync()
        {
            if (!IsInitialized)
            {
                return Tuple.Create(m_emptyAdapters, false);
            }

            Dictionary<IVDCSearch, Task<List<IVDCAdapter>>> tasks = new Dictionary<IVDCSearch, Task<List<IVDCAdapter>>>();

            m_search.Where(s => s.Item1.IsInService).ForEach(p => tasks.Add(p.Item1, p.Item1.GetAdaptersAsync()));
            try
            {
                // The exception from WhenAll is only logged. Each task's status is checked below,
                // so one failing search does not drop the answers of the others.
                await Task.WhenAll(tasks.Values).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }

            // Item2 is true only when every configured search was in service and every adapter
            // query completed successfully. Only such a result stays cached, and any shortfall
            // counts as a configuration change.
            bool configChanged = tasks.Count < m_search.Count;
            Dictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>> tasksResult = new Dictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>>();

            foreach (var t in tasks)
            {
                if (t.Value.Status == TaskStatus.RanToCompletion)
                {
                    List<IVDCAdapter> res = t.Value.Result;

                    // Sorts the list returned by the search interface in place: higher Priority
                    // first, then by Name.
                    res.Sort(m_sortAdapters);

                    tasksResult.Add(t.Key, res);
                    res.ForEach(a => VDCAdapter.UpdateCache(a));

                    // With several VDir searches, the one enumerated last sets the value.
                    if (res.Count > 0 && res[0].Provider == VDCProvider.VDir)
                    {
                        this.AutoSortVDirPriority = res[0].Priority;
                    }
                }
                else
                {
                    configChanged = true;
                }
            }

            return Tuple.Create((IReadOnlyDictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>>)tasksResult, !configChanged);
        }

        /// <summary>
        /// Ermittelt alle verfügbaren Search-Adapters (Adressbücher)
        /// </summary>
        /// <param name="a_editCaps">Benötigte Schreibberechtigungen</param>
        /// <param name="a_withoutCache">Caching verhindern</param>
        /// <returns>Aufgabe</returns>
        internal Task<IReadOnlyDictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>>> GetAdaptersInternalAsync(VDCEditCaps a_editCaps = VDCEditCaps.Empty, bool a_withoutCache = false)
        {
            if (!IsInitialized || m_disposed)
            {
                return Task.FromResult(m_emptyAdapters);
            }

            Task<IReadOnlyDictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>>> task = null;

            // Only one thread at a time can hold the upgradeable read lock. Two first callers
            // therefore never both start a build: the second waits here and then finds the task
            // the first one stored.
            m_cacheLock.EnterUpgradeableReadLock();
            try
            {
                task = m_adapterCache;

                if (task == null)
                {
                    task = ExecuteGetAdaptersInternalAsync().ContinueWith(t =>
                    {
                        Log.INFO("Caching adapters: res={0}, task active={1}, status={2}", t.Status == TaskStatus.RanToCompletion && t.Result.Item2, m_adapterCache == task, t.Status);

                        using (new ATAutoLock(m_cacheLock))
                        {
                            // Acts only if the cache still holds this task. A reset or a newer
                            // build in the meantime is left alone.
                            if (m_adapterCache == task)
                            {
                                if (t.Status == TaskStatus.RanToCompletion && t.Result.Item2)
                                {
                                    // Kein Abbruch, daher Cache OK
                                    m_lastConfigChangeUtc = DateTime.UtcNow.ToBinary();
                                }
                                else
                                {
                                    // Fehler, daher Cache löschen
                                    m_adapterCache = null;
                                }
                            }
                        }

                        if (t.Status == TaskStatus.RanToCompletion)
                        {
                            return t.Result.Item1;
                        }

                        return m_emptyAdapters;
                    });

                    // The continuation below takes the cache lock for writing, which cannot happen
                    // while this thread still holds the upgradeable read lock. The continuation
                    // therefore only compares m_adapterCache with task after the task has been
                    // stored here, so a fast build cannot miss its own cache entry.
                    using (var l = new ATAutoLock(m_cacheLock))
                    {
                        m_adapterCache = task;
                    }
                }
            }
            finally
            {
                m_cacheLock.ExitUpgradeableReadLock();
            }

            // A completed cache is filtered synchronously without scheduling a continuation.
            if (task.Status == TaskStatus.RanToCompletion)
            {
                return Task.FromResult(FilterAdapters(task, a_editCaps));
            }

            // If the cache task does not run to completion, the returned task is cancelled instead
            // of filtered.
            return task.ContinueWith(t => FilterAdapters(t, a_editCaps), TaskContinuationOptions.OnlyOnRanToCompletion);
        }
        #endregion

        #region Find

        /// <summary>
        /// Ermittelt die zu einem Adapter gehörenden Search-Schnittstelle
        /// </summary>
        /// <param name="a_adapter">Adapter</param>
        /// <returns>Such-Schnittstelle</returns>
        internal async Task<IVDCSearch> FindSearch(IVDCAdapter a_adapter)
        {
            // Linear scan by Id over the cached adapters. Returns null when no current search
            // knows the adapter.
            foreach (var s in await GetAdaptersInternalAsync().ContinueWithThreadPool())
            {
                if (s.Value == null) { continue; }
                if (s.Value.FirstOrDefault(x => x.Id == a_adapter.Id) != null) { return s.Key; }
            }

            return null;
        }

        /// <summary>
        /// Sortier-Anker für VDir Prios
        /// </summary>
        internal int AutoSortVDirPriority { get; private set; }

        /// <summary>
        /// Zeitpunkt der letzten Konfigurationsänderung
        /// </summary>
        public DateTime LastConfigChangeUtc => DateTime.FromBinary(m_lastConfigChangeUtc);

        /// <summary>
        /// gibt man die Init-Fehler preis für Offline Suche
        /// </summary>
        public IReadOnlyDictionary<VDCConfig, Exception> InitErrors => m_initErrors;
        #endregion

        #region Search

        /// <summary>
        /// Adressobjeke vor Publizieren an Aufrufer watchen
        /// </summary>
        /// <param name="a_contacts">Liste aler Kontakte</param>
        private void PrePublishContact(IReadOnlyList<VDCContact> a_contacts)
        {
            if (a_contacts == null)
            {
                return;
            }

            foreach (VDCContact c in a_contacts)
            {
                PrePublishContact(c);
            }
        }

        /// <summary>
        /// Adressobjeke vor Publizieren an Aufrufer watchen
        /// </summary>
        /// <param name="a_contact">Kontakt</param>
        private void PrePublishContact(VDCContact a_contact)
        {
        }

        /// <summary>
        /// Fuehrt eine Suche aus.
        /// </summary>
        /// <param name="a_searchValue">Suchwert</param>
        /// <param name="a_request">Auftrag</param>
        /// <param name="a_adaptersToSearch">Liste der Adapters, in denen gesucht werden soll (Null/Empty => Alle)</param>
        /// <param name="a_cancellationToken">Abbruch der Suche</param>
        /// <param name="a_progress">Callback, der beim Eintreffen von Ergebnissen aufgerufen wird (Das eigentl. Result wird später im Rückgabewert als Completed-Task zurückgegeben)</param>
        /// <param name="a_reason">Grund der Suche (für Log)</param>
        /// <returns>Asynchrone eigentliche Ausführung des Auftrags</returns>
        public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, SearchRequest a_request = null, IEnumerable<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null, string a_reason = null)
        {
            // All public overloads enter Search unqueued. Prioritizing and the fallback are
            // applied there.
            return Search(a_searchValue, a_request, a_adaptersToSearch, null, a_cancellationToken, a_progress, a_reason);
        }

        /// <summary>
        /// Fuehrt eine Suche aus.
        /// </summary>
        /// <param name="a_searchValue">Suchwert</param>
        /// <param name="a_category">Anzugebende Kategorie</param>
        /// <param name="a_cancellationToken">Abbruch der Suche</param>
        /// <param name="a_progress">Callback, der beim Eintreffen von Ergebnissen aufgerufen wird (Das eigentl. Result wird später im Rückgabewert als Completed-Task zurückgegeben)</param>
        /// <param name="a_request">Auftrag</param>
        /// <param name="a_reason">Grund der Suche (für Log)</param>
        /// <returns>Asynchrone eigentliche Ausführung des Auftrags</returns>
        public Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, SearchRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null, string a_reason = null)
        {
            // With a category, no adapter selection is passed, so all in-service searches are
            // used.
            return Search(a_searchValue, a_request, null, a_category, a_cancellationToken, a_progress, a_reason);
        }

        /// <summary>
        /// Fuehrt eine Suche aus.
        /// </summary>
        /// <param name="a_searchValue">Suchwert</param>
        /// <param name="a_request">Auftrag</param>
        /// <param name="a_adaptersToSearch">Liste der Adapters, in denen gesucht werden soll (Null/Empty => Alle)</param>
        /// <param name="a_cancellationToken">Abbruch der Suche</param>
        /// <param name="a_progress">Callback, der beim Eintreffen von Ergebnissen aufgerufen wird (Das eigentl. Result wird später im Rückgabewert als Completed-Task zurückgegeben)</param>
        /// <param name="a_reason">Grund der Suche (für Log)</param>
        /// <returns>Asynchrone eigentliche Ausführung des Auftrags</returns>
        public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, SearchRequest a_request = null, IEnumerable<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null, string a_reason = null)
        {
            return Search(a_searchValue, a_request, a_adaptersToSearch, null, a_cancellationToken, a_progress, a_reason);
        }

        /// <summary>
        /// Fuehrt eine Suche aus.
        /// </summary>
        /// <param name="a_searchValue">Suchwert</param>
        /// <param name="a_category">Anzugebende Kategorie</param>
        /// <param name="a_cancellationToken">Abbruch der Suche</param>
        /// <param name="a_progress">Callback, der beim Eintreffen von Ergebnissen aufgerufen wird (Das eigentl. Result wird später im Rückgabewert als Completed-Task zurückgegeben)</param>
        /// <param name="a_request">Auftrag</param>
        /// <param name="a_reason">Grund der Suche (für Log)</param>
        /// <returns>Asynchrone eigentliche Ausführung des Auftrags</returns>
        public Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, SearchRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null, string a_reason = null)
        {
            return Search(a_searchValue, a_request, null, a_category, a_cancellationToken, a_progress, a_reason);
        }

        /// <summary>
        /// Fuehrt eine Volltextsuche aus.
        /// </summary>
        /// <param name="a_text">Suchwert</param>
        /// <param name="a_request">Auftrag</param>
        /// <param name="a_adaptersToSearch">Liste der Adapters, in denen gesucht werden soll (Null/Empty => Alle)</param>
        /// <param name="a_cancellationToken">Abbruch der Suche</param>
        /// <param name="a_progress">Callback, der beim Eintreffen von Ergebnissen aufgerufen wird (Das eigentl. Result wird später im Rückgabewert als Completed-Task zurückgegeben)</param>
        /// <param name="a_reason">Grund der Suche (für Log)</param>
        /// <returns>Asynchrone eigentliche Ausführung des Auftrags</returns>
        public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, SearchRequest a_request = null, IEnumerable<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null, string a_reason = null)
        {
            return Search(a_text, a_request, a_adaptersToSearch, null, a_cancellationToken, a_progress, a_reason);
        }

        /// <summary>
        /// Fuehrt eine Volltextsuche aus.
        /// </summary>
        /// <param name="a_text">Suchwert</param>
        /// <param name="a_category">Anzugebende Kategorie</param>
        /// <param name="a_cancellationToken">Abbruch der Suche</param>
        /// <param name="a_progress">Callback, der beim Eintreffen von Ergebnissen aufgerufen wird (Das eigentl. Result wird später im Rückgabewert als Completed-Task zurückgegeben)</param>
        /// <param name="a_request">Auftrag</param>
        /// <param name="a_reason">Grund der Suche (für Log)</param>
        /// <returns>Asynchrone eigentliche Ausführung des Auftrags</returns>
        public Task<VDCSearchResponse> SearchFulltextAsync(string a_text, SearchRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null, string a_reason = null)
        {
            return Search(a_text, a_request, null, a_category, a_cancellationToken, a_progress, a_reason);
        }

        /// <summary>
        /// Such-Konfiguration Read-lock only
        /// </summary>
        private class SearchScript
        {
            /// <summary>
            /// Such-Zuordnung ohne Ordnung
            /// </summary>
            public readonly Dictionary<IVDCSearch, List<IVDCAdapter>> Grouped = new Dictionary<IVDCSearch, List<IVDCAdapter>>();

            /// <summary>
            /// Such-Zuordnung mit Ordnung
            /// </summary>
            public readonly List<KeyValuePair<IVDCSearch, List<IVDCAdapter>>> Ordered = new List<KeyValuePair<IVDCSearch, List<IVDCAdapter>>>();
        }

        /// <summary>
        /// Aufbau eines Such/Adapter-Skripts
        /// </summary>
        /// <param name="a_adaptersToSearch">Auszuwählende Adapter</param>
        /// <returns>Liste der ausgewählten Adapter (Null, wenn alle zu verwenden sind)</returns>
        private async Task<SearchScript> BuildSearch(IEnumerable<IVDCAdapter> a_adaptersToSearch)
        {
            // A null selection means every in-service search with a null adapter list, which
            // stands for all of its adapters. Ordered then follows the order of m_search.
            SearchScript ret = new SearchScript();

            // Nur Itinialisierten Übertragen + jede Suchschnittstelle hat exakt einen dafür passenden Provider
            if (a_adaptersToSearch == null)
            {
                foreach (var p in m_search.Where(x => x.Item1.IsInService))
                {
                    ret.Grouped.Add(p.Item1, null);
                    ret.Ordered.Add(new KeyValuePair<IVDCSearch, List<IVDCAdapter>>(p.Item1, null));
                }

                return ret;
            }

            var c = await GetAdaptersInternalAsync().ContinueWithThreadPool();

            foreach (var g in c)
            {
                if (g.Value == null)
                    continue;

                // Matching is by Id only. Intersect yields the cached adapter instances, not the
                // caller's, and drops duplicate Ids.
                List<IVDCAdapter> adapters = new List<IVDCAdapter>(g.Value.Intersect(a_adaptersToSearch, m_compareAdapter));

                if (adapters.Count > 0)
                {
                    ret.Grouped.Add(g.Key, adapters);
                }
            }

            // Ordered keeps the caller's adapter order and merges runs of adapters that belong to
            // the same search. For example, A1(S1), A2(S1), B1(S2), A3(S1) gives [S1:{A1,A2}],
            // [S2:{B1}], [S1:{A3}]. Adapters that no search knows are skipped.
            foreach (var a in a_adaptersToSearch)
            {
                var search = c.Where(e => e.Value.Contains(a, m_compareAdapter)).Select(k => k.Key).FirstOrDefault();

                if (search == null)
                    continue;

                // On an empty list this is a default pair with a null Key, which never equals
                // search, so a new entry is started.
                var last = ret.Ordered.LastOrDefault();

                if (last.Key == search)
                {
                    // KeyValuePair is a struct, but Value refers to the stored list, so this Add
                    // extends the entry that is already in Ordered.
                    last.Value.Add(a);
                }
                else
                {
                    ret.Ordered.Add(new KeyValuePair<IVDCSearch, List<IVDCAdapter>>(search, new List<IVDCAdapter>() { a }));
                }
            }

            return ret;
        }

        /// <summary>
        /// Suchergebnis, wenn Task ohne Exception aber mit Abbruch endet
        /// </summary>
        private static readonly VDCSearchResponse ResponseErrorTaskFailed = new VDCSearchResponse(VDCSearchState.Error, null, "Scheduled task failed").AsReadOnly();

        /// <summary>
        /// Suchergebnis, wenn keine Adapter angegeben/ausgewählt wurden
        /// </summary>
        private static readonly VDCSearchResponse ResponseErrorNoAdaptersSelected = new VDCSearchResponse(VDCSearchState.Error, null, "No adapters selected").AsReadOnly();

        /// <summary>
        /// Suchergebnis, wenn keine Adapter zur Verfügung standen
        /// </summary>
        private static readonly VDCSearchResponse ResponseErrorNoAdaptersRunning = new VDCSearchResponse(VDCSearchState.Error, null, "No adapters running").AsReadOnly();

        /// <summary>
        /// Liste der Adapter nummerisch + lexikalisch sortieren
        /// </summary>
        private static readonly Comparison<IVDCAdapter> m_sortAdapters = (a, b) =>
        {
            // Nulls sort last. For example, priorities 2 and 5 give 5 - 2 = 3, so the adapter with
            // 5 comes first. Equal priorities fall back to a culture-sensitive name comparison.
            if (a == null)
            {
                return 1;
            }
            if (b == null)
            {
                return -1;
            }

            if (a.Priority != b.Priority)
            {
                return b.Priority - a.Priority;
            }

            return string.Compare(a.Name, b.Name);
        };

        /// <summary>
        /// leere Adapterliste
        /// </summary>
        private static readonly IReadOnlyDictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>> m_emptyAdapters = new Dictionary<IVDCSearch, IReadOnlyList<IVDCAdapter>>();

        /// <summary>
        /// Leere Konfiguraitonsliste
        /// </summary>
        private static readonly IReadOnlyList<Tuple<IVDCSearch, VDCConfig>> m_emptyConfigurationState = new List<Tuple<IVDCSearch, VDCConfig>>().AsReadOnly();

        /// <summary>
        /// Adapter Vergleich (Genau die gleiche Referenz ist gültig + nur ID Vergleich)
        /// </summary>
        private static readonly IEqualityComparer<IVDCAdapter> m_compareAdapter = new LambdaEqualityComparer2<IVDCAdapter>((x, y) => y.Id == x.Id);

        /// <summary>
        /// Zulässige Adapterless-Fälle für Guessable Adressen-Matching
        /// </summary>
        private static readonly IReadOnlyList<ATUri.UriKind> m_kindsForMatchModesIMAddress = new List<ATUri.UriKind> { ATUri.UriKind.Sip, ATUri.UriKind.Sip_Secure, ATUri.UriKind.XMPP }.AsReadOnly();

        /// <summary>
        /// Beschleunigtes Suche (die Task muss in scheduled "SearchTask"-threads laufen)
        /// </summary>
        /// <param name="a_searchValue">Suchwert</param>
        /// <param name="a_request">Auftrag</param>
        /// <param name="a_adaptersToSearch">Liste der Adapters, in denen gesucht werden soll (Null/Empty => Alle)</param>
        /// <param name="a_category">Anzugebende Kategorie</param>
        /// <param name="a_cancellationToken">Abbruch der Suche</param>
        /// <param name="a_progress">Callback, der beim Eintreffen von Ergebnissen aufgerufen wird (Das eigentl. Result wird später im Rückgabewert als Completed-Task zurückgegeben)</param>
        /// <param name="a_reason">Grund der Suche (für Log)</param>
        /// <returns>Asynchrone eigentliche Ausführung des Auftrags</returns>
        private VDCSearchResponse SearchTask(object a_searchValue, SearchRequest a_request, IEnumerable<IVDCAdapter> a_adaptersToSearch, VDCCategory? a_category, CancellationToken? a_cancellationToken, IProgress<IReadOnlyList<VDCContact>> a_progress, string a_reason)
        {
            // Runs on a thread of the priority scheduler and blocks that thread until the whole
            // inner search is done. This holds one of the scheduler's two slots for the entire
            // search, and that limit is what queues Medium and Low searches behind each other.
            VDCSearchResponse ret = null;
            var w = Search(a_searchValue, a_request, a_adaptersToSearch, a_category, a_cancellationToken, a_progress, a_reason, true);

            try
            {
                w.Wait(a_cancellationToken.ToToken());
                ret = w.Result;
            }
            catch { }

            // Any exception, and also a wait cancelled through the token, ends here as
            // ResponseErrorTaskFailed rather than Canceled.
            if (ret == null)
            {
                ret = ResponseErrorTaskFailed;
            }

            return ret;
        }

        /// <summary>
        /// Basisinterrupt aktivieren
        /// </summary>
        private void InterruptSearch()
        {
            m_interruptSearch.Wait();
        }

        /// <summary>
        /// Interrupt-Modus einleiten (nachträgliches Eintragen des Interrupt-Cookies ist erlaubt)
        /// </summary>
        /// <returns>Interrupt-Cookie</returns>
        private object InterruptEnter()
        {
            // The gate is reset inside the same lock that guards the cookie set, so it cannot be
            // opened between the reset and the Add.
            lock (m_interrupts)
            {
                var ret = new object();

                m_interruptSearch.Reset();
                m_interrupts.Add(ret);

                return ret;
            }
        }

        /// <summary>
        /// Interrupt-Modus vartalen
        /// </summary>
        /// <param name="a_cookie">Cookie</param>
        private void InterruptExit(object a_cookie)
        {
            if (a_cookie == null)
            {
                return;
            }

            lock (m_interrupts)
            {
                // The gate reopens only when the last cookie is removed. An unknown cookie changes
                // nothing.
                if (m_interrupts.Remove(a_cookie) && m_interrupts.Count == 0)
                {
                    m_interruptSearch.Set();
                }
            }
        }

        /// <summary>
        /// Führt eine Suche aus.
        /// </summary>
        /// <param name="a_searchValue">Suchwert</param>
        /// <param name="a_request">Auftrag</param>
        /// <param name="a_adaptersToSearch">Liste der Adapters, in denen gesucht werden soll (Null/Empty => Alle)</param>
        /// <param name="a_category">Anzugebende Kategorie</param>
        /// <param name="a_cancellationToken">Abbruch der Suche</param>
        /// <param name="a_progress">Callback, der beim Eintreffen von Ergebnissen aufgerufen wird (Das eigentl. Result wird später im Rückgabewert als Completed-Task zurückgegeben)</param>
        /// <param name="a_reason">Grund der Suche (für Log)</param>
        /// <param name="a_queued">In Low/Medium Priorität einreihen + sprungweise IM-Adresse ausführen?</param>
        /// <returns>Asynchrone eigentliche Ausführung des Auftrags</returns>
        private async Task<VDCSearchResponse> Search(object a_searchValue, SearchRequest a_request, IEnumerable<IVDCAdapter> a_adaptersToSearch, VDCCategory? a_category, CancellationToken? a_cancellationToken, IProgress<IReadOnlyList<VDCContact>> a_progress, string a_reason, bool a_queued = false)
        {
            // A null value gives an empty response, not an error.
            if (a_searchValue == null)
            {
                return VDCSearchResponse.Empty;
            }
            // An empty selection is an error, while null means all adapters.
            if (a_adaptersToSearch != null && a_adaptersToSearch.Count() == 0)
            {
                return ResponseErrorNoAdaptersSelected;
            }
            if (!IsInitialized || m_disposed)
            {
                return ResponseErrorNoAdaptersRunning;
            }

            if (a_queued == false)
            {

                // Cloned because MatchMode is changed below and during the fallback. The caller's
                // request object is never modified.
                a_request = a_request?.Clone() ?? new SearchRequest();

                if (!a_request.ValidateMatchMode(a_searchValue))
                {
                    return VDCSearchResponse.ErrorInvalidMatchMode;
                }

                if (!a_request.ValidateSchedulerMatchMode(a_searchValue))
                {
                    return VDCSearchResponse.ErrorInvalidMatchMode;
                }

                // Optimistic phone-number matching is switched on only for the address kinds in
                // m_kindsForMatchModesIMAddress and is cleared for all others, whatever the caller
                // set.
                if ((a_request.SchedulerMatchMode & (SearchSchedulerMatchMode.IMAddressAuto | SearchSchedulerMatchMode.IMAddressAutoWithFallback)) != SearchSchedulerMatchMode.Default)
                {
                    a_request.MatchMode &= ~VDCMatchMode.UsePhoneNumbersOptimistic;
                    ATUri uri = (ATUri)a_searchValue;

                    if (m_kindsForMatchModesIMAddress.Contains(uri.Kind))
                    {
                        a_request.MatchMode |= VDCMatchMode.UsePhoneNumbersOptimistic;
                    }
                }

                try
                {
                    TaskFactory factory = null;

                    // Any priority other than Medium or Low leaves factory null. The search then
                    // runs directly below instead of being queued.
                    switch (a_request.SchedulerPrio)
                    {
                        case SearchSchedulerPrio.Medium:
                            factory = m_prioritySearchMediumFactory;
                            break;

                        case SearchSchedulerPrio.Low:
                            factory = m_prioritySearchLowFactory;
                            break;
                    }

                    if (factory != null)
                    {
                        var ret = await factory
                            .StartNew(() => SearchTask(a_searchValue, a_request, a_adaptersToSearch, a_category, a_cancellationToken, a_progress, a_reason), a_cancellationToken.ToToken())
                            .ContinueWithThreadPool();

                        // Fallback: if the optimistic phone-number search succeeded but found
                        // nothing, and IMAddressAutoWithFallback is set, the search runs once more
                        // without optimistic matching. The request is the clone made above, so the
                        // flag change does not reach the caller.
                        if (ret.State == VDCSearchState.Success && ret.Contacts.Count == 0 && (a_request.MatchMode & VDCMatchMode.UsePhoneNumbersOptimistic) != VDCMatchMode.Default && (a_request.SchedulerMatchMode & SearchSchedulerMatchMode.IMAddressAutoWithFallback) != SearchSchedulerMatchMode.Default)
                        {
                            a_request.MatchMode &= ~VDCMatchMode.UsePhoneNumbersOptimistic;
                            ret = await factory
                                .StartNew(() => SearchTask(a_searchValue, a_request, a_adaptersToSearch, a_category, a_cancellationToken, a_progress, a_reason), a_cancellationToken.ToToken())
                                .ContinueWithThreadPool();
                        }

                        return ret;
                    }

                    var ret2 = await Search(a_searchValue, a_request, a_adaptersToSearch, a_category, a_cancellationToken, a_progress, a_reason, true).ContinueWithThreadPool();

                    if (ret2.State == VDCSearchState.Success && ret2.Contacts.Count == 0 && (a_request.MatchMode & VDCMatchMode.UsePhoneNumbersOptimistic) != VDCMatchMode.Default && (a_request.SchedulerMatchMode & SearchSchedulerMatchMode.IMAddressAutoWithFallback) != SearchSchedulerMatchMode.Default)
                    {
                        a_request.MatchMode &= ~VDCMatchMode.UsePhoneNumbersOptimistic;
                        ret2 = await Search(a_searchValue, a_request, a_adaptersToSearch, a_category, a_cancellationToken, a_progress, a_reason, true).ContinueWithThreadPool();
                    }

                    return ret2;
                }
                catch (OperationCanceledException) { return VDCSearchResponse.Canceled; }
            }

            long id = Interlocked.Increment(ref m_searchId);
            long? setId = ContactExtensionSet.TryGetSetId(a_progress);
            var watch = System.Diagnostics.Stopwatch.StartNew();

            if (a_adaptersToSearch == null)
            {
                Log.INFO("SEARCH({5}/{8}) for '{0}': adapters=null, prio={1}, limit={2}, mode={3}, category={4}, initialized={6}, reason={7}", a_searchValue, a_request.SchedulerPrio, a_request.SizeLimit, a_request.RequestMode, a_category, id, IsInitialized, a_reason, setId);
            }
            else
            {
                Log.INFO("SEARCH({5}/{9}) for '{0}': adapters={7}, prio={1}, limit={2}, mode={3}, category={4}, initialized={6}, reason={8}", a_searchValue, a_request.SchedulerPrio, a_request.SizeLimit, a_request.RequestMode, a_category, id, IsInitialized, a_adaptersToSearch.Count(), a_reason, setId);
            }

            SearchScript sb = null;

            try
            {
                sb = await BuildSearch(a_adaptersToSearch).WithCancellation(a_cancellationToken).ContinueWithThreadPool();
                if (a_cancellationToken.IsCancellationRequested())
                {
                    watch.Stop();
                    Log.WARNING("SEARCH({0}/{2}) canceled after {1}ms", id, watch.ElapsedMilliseconds, setId);
                    return VDCSearchResponse.Canceled;
                }

                // Only searches that are in service, or that own a selected adapter, count.
                if (sb.Grouped.Count == 0)
                {
                    watch.Stop();
                    Log.WARNING("SEARCH({0}/{2}) failed after {1}ms: no running adapters", id, watch.ElapsedMilliseconds, setId);
                    return ResponseErrorNoAdaptersRunning;
                }
            }
            catch (OperationCanceledException) { return VDCSearchResponse.Canceled; }

            object interrupt = null;

            // Searches at High priority or higher register an interrupt cookie. This closes the
            // gate that Medium and Low searches wait on, so the higher-priority search runs first.
            if (a_request.SchedulerPrio <= SearchSchedulerPrio.High)
            {
                interrupt = InterruptEnter();
            }

            try
            {
                // Medium and Low searches block here until no higher-priority search holds a
                // cookie. They wait again before each search interface below, so a high-priority
                // search that arrives mid-loop pauses the rest of the dispatch.
                if (a_request.SchedulerPrio >= SearchSchedulerPrio.Medium)
                {
                    InterruptSearch();
                }

                VDCRequest r = SearchRequest.Convert<VDCRequest>(a_request);
                List<KeyValuePair<IVDCSearch, Task<VDCSearchResponse>>> tasks = new List<KeyValuePair<IVDCSearch, Task<VDCSearchResponse>>>();
                List<Task> tasksProgressFinished = new List<Task>();

                // Progress?
                IProgress<IReadOnlyList<VDCContact>> progress = null;

                if (a_progress != null)
                {
                    // Wrapped so reporting can be switched off once the final result is returned
                    // or the token is cancelled.
                    progress = new ProgressWrapper(this, a_progress, a_cancellationToken);
                }

                // Schnittstellen aufrufen (Sortierung bereits vorgenommen)
                foreach (var t in sb.Grouped)
                {
                    if (a_request.SchedulerPrio >= SearchSchedulerPrio.Medium)
                    {
                        InterruptSearch();
                    }

                    Task<VDCSearchResponse> task = null;
                    Task progressFinished = null;

                    if (a_searchValue is ATUri v1)
                    {
                        if (a_category.HasValue)
                        {
                            // The delay candidates are the tasks of the searches started earlier
                            // in this loop. AutoCreate copies them at call time. This search's
                            // progress reports are held back until all earlier searches have
                            // finished, so partial results arrive in start order. The first search
                            // has no earlier tasks and reports directly.
                            task = t.Key.SearchAsync(v1, r, a_category.Value, a_cancellationToken, ProgressDelay.AutoCreate(a_request, tasks.Select(x => x.Value), progress, out progressFinished));
                        }
                        else
                        {
                            task = t.Key.SearchAsync(v1, r, t.Value, a_cancellationToken, ProgressDelay.AutoCreate(a_request, tasks.Select(x => x.Value), progress, out progressFinished));
                        }
                    }
                    else if (a_searchValue is ATUri[] v2)
                    {
                        if (a_category.HasValue)
                        {
                            task = t.Key.SearchAsync(v2, r, a_category.Value, a_cancellationToken, ProgressDelay.AutoCreate(a_request, tasks.Select(x => x.Value), progress, out progressFinished));
                        }
                        else
                        {
                            task = t.Key.SearchAsync(v2, r, t.Value, a_cancellationToken, ProgressDelay.AutoCreate(a_request, tasks.Select(x => x.Value), progress, out progressFinished));
                        }
                    }
                    else
                    {
                        if (a_category.HasValue)
                        {
                            task = t.Key.SearchFulltextAsync(a_searchValue as string, r, a_category.Value, a_cancellationToken, ProgressDelay.AutoCreate(a_request, tasks.Select(x => x.Value), progress, out progressFinished));
                        }
                        else
                        {
                            task = t.Key.SearchFulltextAsync(a_searchValue as string, r, t.Value, a_cancellationToken, ProgressDelay.AutoCreate(a_request, tasks.Select(x => x.Value), progress, out progressFinished));
                        }
                    }

                    if (task != null)
                    {
                        tasks.Add(new KeyValuePair<IVDCSearch, Task<VDCSearchResponse>>(t.Key, task));
                    }

                    if (progressFinished != null)
                    {
                        tasksProgressFinished.Add(progressFinished);
                    }
                }

                try
                {
                    var ret = await WaitSearchWithAwait(sb, a_request, tasks, a_cancellationToken).ContinueWithThreadPool();

                    // Waits until the delayed progress reports have been delivered, so the caller
                    // gets partial results before the final result. This is skipped when the
                    // search was cancelled.
                    if (a_cancellationToken?.IsCancellationRequested != true)
                    {
                        await Task.WhenAll(tasksProgressFinished).ContinueWithThreadPool();
                    }

                    watch.Stop();
                    Log.INFO("SEARCH({0}/{3}) finished after {2}ms: {1}", id, ret, watch.ElapsedMilliseconds, setId);

                    return ret;
                }
                catch (Exception ex)
                {
                    watch.Stop();
                    Log.WARNING("SEARCH({0}/{3}) failed after {2}ms: {1}", id, ex, watch.ElapsedMilliseconds, setId);
                    throw;
                }
                finally
                {
                    // After the final result or a failure, any late progress report is dropped.
                    ProgressWrapper.Cancel(progress);
                }
            }
            finally
            {
                watch.Stop();
                // Runs on every path. interrupt is null for searches below High, and InterruptExit
                // ignores null.
                InterruptExit(interrupt);
            }
        }

        /// <summary>
        /// Wartet auf Suchergebnisse von mehreren Providern
        /// </summary>
        /// <param name="a_search">Such-Vorlage</param>
        /// <param name="a_request">Such-Request</param>
        /// <param name="a_tasks">Tasks der Provider</param>
        /// <param name="a_cancellationToken">Zu beachtende Unterbrechung</param>
        /// <returns>Result</returns>
        private async Task<VDCSearchResponse> WaitSearchWithAwait(SearchScript a_search, SearchRequest a_request, List<KeyValuePair<IVDCSearch, Task<VDCSearchResponse>>> a_tasks, CancellationToken? a_cancellationToken)
        {
            var state = VDCSearchState.Error;
            
            try
            {
                await Task.WhenAll(a_tasks.Select(x => x.Value)).WithCancellation(a_cancellationToken).ContinueWithThreadPool();
            }
            catch (OperationCanceledException) { state = VDCSearchState.Cancel; }

            List<VDCContact> contacts = new List<VDCContact>();
            Dictionary<IVDCAdapter, IReadOnlyList<string>> adapterMessages = new Dictionary<IVDCAdapter, IReadOnlyList<string>>();
            Dictionary<VDCProvider, IReadOnlyList<string>> providerMessage = new Dictionary<VDCProvider, IReadOnlyList<string>>();

            foreach (var a in a_tasks)
            {
                // A later search overwrites provider and adapter messages with the same key.
                if (a.Value.Result != null)
                {
                    state = VDCSearchResponse.CombineStates(state, a.Value.Result.State);

                    if (a.Value.Result.ProviderMessages != null)
                    {
                        foreach (var m in a.Value.Result.ProviderMessages)
                        {
                            providerMessage[m.Key] = m.Value;
                        }
                    }
                    if (a.Value.Result.AdapterMessages != null)
                    {
                        foreach (var m in a.Value.Result.AdapterMessages)
                        {
                            adapterMessages[m.Key] = m.Value;
                        }
                    }
                }
            }

            // Results are merged in Ordered order, not in the order the searches were started. The
            // task is found by Provider, so it matches the first started search of that provider.
            foreach (var o in a_search.Ordered)
            {
                var task = a_tasks.FirstOrDefault(t => t.Key.Provider == o.Key.Provider);

                if (task.Key != null)
                {
                    // For full-text searches the task stays in the list, and each Ordered entry
                    // takes only the contacts of its own adapters. For example, with [S1:{A1,A2}],
                    // [S2:{B1}], [S1:{A3}] the result is the S1 contacts of A1 and A2, then B1,
                    // then the S1 contacts of A3. A null list (no selection) takes all contacts below.
                    if ((a_request.MatchMode & VDCMatchMode.SearchFulltext) != VDCMatchMode.Default && o.Value != null)
                    {
                        // Providermatching (hier ist kein Serverseitige umsetzung möglich ohne aufwendige Filter)
                        var adapterids = o.Value.Select(a => a.Id);

                        contacts.AddRange(task.Value.Result.Contacts.Where(c => adapterids.Contains(c.AdapterRef.Id)));
                    }
                    else
                    {
                        contacts.AddRange(task.Value.Result.Contacts);
                        // Outside full-text searches, or without an adapter selection, all contacts
                        // of a search are added at its first entry. The task is then removed, so a
                        // later entry for the same provider does not add them a second time.
                        a_tasks.Remove(task);
                    }
                }
            }

            PrePublishContact(contacts);

            // An error state with no messages at all gets a generic text.
            if (state == VDCSearchState.Error && providerMessage.Count == 0 && adapterMessages.Count == 0)
            {
                return new VDCSearchResponse(state, contacts, null, "Unknown Error");
            }

            return new VDCSearchResponse(state, contacts, providerMessage, adapterMessages);
        }

        /// <summary>
        /// Wrapper zum Abschalten der Async-Bilder beim finalen Ergebnis
        /// </summary>
        private class ProgressWrapper : IProgress<IReadOnlyList<VDCContact>>
        {
            /// <summary>
            /// Wrapperziel
            /// </summary>
            private readonly ContactSearch Root;

            /// <summary>
            /// Wrapperziel
            /// </summary>
            private readonly IProgress<IReadOnlyList<VDCContact>> Target;

            /// <summary>
            /// Abbruchcookie
            /// </summary>
            private readonly CancellationToken? Cancellation;

            /// <summary>
            /// Abbruchcookie
            /// </summary>
            private bool m_canceled;

            /// <summary>
            /// Ctor
            /// </summary>
            /// <param name="a_root">vorbereitende Klasse</param>
            /// <param name="a_target">Ziel zum Weiterleiten</param>
            /// <param name="a_cancellationToken">Abbruchcookie</param>
            public ProgressWrapper(ContactSearch a_root, IProgress<IReadOnlyList<VDCContact>> a_target, CancellationToken? a_cancellationToken)
            {
                Root = a_root;
                Target = a_target;
                Cancellation = a_cancellationToken;
            }

            /// <summary>
            /// Behandelt ggfs. diesen Typ Instanz
            /// </summary>
            /// <param name="a_progress">Instanz</param>
            public static void Cancel(IProgress<IReadOnlyList<VDCContact>> a_progress)
            {
                if (a_progress is ProgressWrapper p)
                {
                    p.Cancel();
                }
            }

            /// <summary>
            /// weitergabemodus abgeschaltet
            /// </summary>
            public void Cancel()
            {
                m_canceled = true;
            }

            /// <summary>
            /// Abgeschaltet?
            /// </summary>
            public bool IsCanceled
            {
                get
                {
                    if (m_canceled)
                        return true;

                    // Also reports as switched off once the token is cancelled, even without
                    // Cancel.
                    return Cancellation?.IsCancellationRequested == true;
                }
            }

            /// <summary>
            /// Daten melden
            /// </summary>
            /// <param name="value">Inhalt</param>
            public void Report(IReadOnlyList<VDCContact> value)
            {
                if (IsCanceled)
                    return;

                Root.PrePublishContact(value);

                if (Target != null)
                {
                    Target.Report(value);
                }
            }
        }

        /// <summary>
        /// Verzögert Rückmeldungen, bis die vorherigen Suchen beendet sind
        /// </summary>
        private class ProgressDelay : IProgress<IReadOnlyList<VDCContact>>
        {
            private readonly IProgress<IReadOnlyList<VDCContact>> Target;
            private readonly List<Task> Delay;
            private readonly TaskCompletionSource<bool> Finished = new TaskCompletionSource<bool>();
            private bool m_reportPending;

            /// <summary>
            /// Ctor
            /// </summary>
            /// <param name="a_delay">Verzögerungs Aufgabe</param>
            /// <param name="a_target">Zielprogress</param>
            private ProgressDelay(IEnumerable<Task> a_delay, IProgress<IReadOnlyList<VDCContact>> a_target)
            {
                Delay = new List<Task>(a_delay);
                Target = a_target;
                // Once all earlier searches have finished without a report pending, Finished
                // completes with false. A search that never reports therefore does not hold up the
                // final wait in Search.
                Task.WhenAll(Delay).ContinueWith(t =>
               {
                   try
                   {
                       if (!m_reportPending)
                       {
                           Finished.TrySetResult(false);
                       }
                   }
                   catch { Finished.TrySetResult(false); }
               });
            }

            /// <summary>
            /// Erzeugt wenn nötig eine Verzögerung in der Rückmeldung
            /// </summary>
            /// <param name="a_request">Request</param>
            /// <param name="a_delay">Delay kandidaten</param>
            /// <param name="a_target">Zielprogress</param>
            /// <param name="a_finished">Aufgabe für das Ende an den Aufrufer</param>
            /// <returns>Progress, der verwendet werden sollte</returns>
            public static IProgress<IReadOnlyList<VDCContact>> AutoCreate(VDCRequest a_request, IEnumerable<Task> a_delay, IProgress<IReadOnlyList<VDCContact>> a_target, out Task a_finished)
            {
                a_finished = Task.FromResult(true);

                // ImmediateProgress bypasses ordering, and reports are forwarded as they come.
                if (a_request != null && (a_request.MatchMode & VDCMatchMode.ImmediateProgress) != VDCMatchMode.Default)
                {
                    return a_target;
                }

                // No earlier searches or no target means no wrapper is needed, and the finished
                // task is already completed.
                if (a_delay == null || a_delay.Count() == 0 || a_target == null)
                {
                    return a_target;
                }

                var ret = new ProgressDelay(a_delay, a_target);
                a_finished = ret.Finished.Task;

                return ret;
            }

            /// <summary>
            /// Daten melden
            /// </summary>
            /// <param name="value">Inhalt</param>
            public async void Report(IReadOnlyList<VDCContact> value)
            {
                try
                {
                    // Marked before awaiting, so the constructor's continuation does not complete
                    // Finished before this report has been forwarded.
                    m_reportPending = true;
                    await Task.WhenAll(Delay).ContinueWithThreadPool();
                    Target.Report(value);
                    // Completes on the first forwarded report. Later reports are still forwarded,
                    // but Search no longer waits for them.
                    Finished.TrySetResult(true);
                }
                catch { Finished.TrySetResult(false); }
            }
        }
        #endregion

        #region thumbnails
 
        /// <summary>
        /// Thumbnail synchron laden
        /// </summary>
        /// <param name="a_contact">kontakt</param>
        /// <param name="a_cancellationToken">unterbrechungsoption</param>
        /// <returns>result</returns>
        private VDCFieldPicture LoadPictureTask(VDCContact a_contact, CancellationToken? a_cancellationToken = null)
        {
            // A picture that is already loaded is returned without queueing.
            var ret = a_contact.Picture;

            if (ret != null && ret.Value != null)
            {
                return ret;
            }

            ret = null;

            var w = a_contact.LoadPictureAsync(a_cancellationToken);

            // Blocks a Low-queue thread while loading. Failure or cancellation returns null.
            try
            {
                w.Wait(a_cancellationToken.ToToken());
                ret = w.Result;
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// Bild eines Kontakts mit niedriger Priorität laden
        /// </summary>
        /// <param name="a_contact">Quellkontakt</param>
        /// <param name="a_cancellationToken">Abbruch</param>
        /// <returns>neues Bild</returns>
        internal async Task<VDCFieldPicture> QueueLoadPicture(VDCContact a_contact, CancellationToken? a_cancellationToken = null)
        {
            // Before Init or after Deinit there is no queue, so the picture is loaded directly.
            if (m_prioritySearchLowFactory == null)
            {
                return await a_contact.LoadPictureAsync(a_cancellationToken).ContinueWithThreadPool();
            }

            return await m_prioritySearchLowFactory.StartNew(() => LoadPictureTask(a_contact, a_cancellationToken), a_cancellationToken.ToToken()).ContinueWithThreadPool();
        }
        #endregion

        #region wrappers

        /// <summary>
        /// Mini Catalog ohne Exception bei Assembly-Load
        /// </summary>
        private class SafeDirectoryCatalog : ComposablePartCatalog
        {
            /// <summary>
            /// zu ladende assemblies
            /// </summary>
            private readonly AggregateCatalog m_catalog;

            /// <summary>
            /// Ctor
            /// </summary>
            /// <param name="directory">zu durchsuchender folder</param>
            public SafeDirectoryCatalog(string directory)
            {
                // Includes all subdirectories.
                IEnumerable<string> dlls = Directory.EnumerateFiles(directory, "*.dll", SearchOption.AllDirectories);
                m_catalog = new AggregateCatalog();

                foreach (string dll in dlls)
                {
                    try
                    {
                        AssemblyCatalog ass = new AssemblyCatalog(dll);

                        // ToList forces part discovery inside the try, so type load errors are
                        // caught here and the assembly is left out.
                        if (ass.Parts.ToList().Count > 0)
                        {
                            m_catalog.Catalogs.Add(ass);
                        }
                    }
                    catch (ReflectionTypeLoadException)
                    { }
                    catch (BadImageFormatException)
                    { }
                    catch (FileNotFoundException)
                    { }
                    catch (FileLoadException)
                    { }
                }
            }

            /// <summary>
            /// Zugriff auf alle Parts
            /// </summary>
            public override IQueryable<ComposablePartDefinition> Parts => m_catalog.Parts;
        }
        #endregion
    }
}
