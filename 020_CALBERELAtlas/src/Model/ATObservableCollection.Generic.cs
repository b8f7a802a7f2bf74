/*
 * Wraps a thread-safe list and overrides its protected mutation hooks so that every successful
 * change raises property and collection notifications while the base SyncRoot is held in
 * upgradeable read mode. Each notification first goes through RecordPendingChanges: while a
 * suspension from SuspendChanges is active, it is merged into one pending collection change and a
 * de-duplicated property list instead of being raised. RaisePendingChanges is handed to
 * ATAutoSuspendChanges; called with a_completed false, it snapshots and clears the pending state,
 * and called with true, it replays a given snapshot. A static helper mirrors a source's change
 * events into a target collection. A second class completes a task once a condition holds on an
 * observed property source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Model
{
    [Serializable]
    public class ATObservableCollection<T> : ATThreadSafeList<T>, IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged, INotifyCollectionChangedEx, INotifyPropertiesChanged, ICloneable
    {
        #region fields

        /// <summary>
        /// Property descriptors built from the same names that RaisePropertyChanged uses for Count
        /// and the indexer.
        /// </summary>
        public static readonly ATPropertyInfo CountProperty = ATPropertyInfo.Create<ATObservableCollection<T>>(CountString, false, false);
        public static readonly ATPropertyInfo ItemProperty = ATPropertyInfo.Create<ATObservableCollection<T>>(IndexerName, false, false);
        private const string CountString = "Count";
        /// <summary>
        /// "Item[]" is the conventional property name for change notification on an indexer, which
        /// data binding listens for.
        /// </summary>
        private const string IndexerName = "Item[]";
        /// <summary>
        /// Built with RaisePendingChanges and the base SyncRoot; its own SyncRoot guards
        /// _pendingChanges and _pendingPropertyChanges.
        /// </summary>
        [NonSerialized] private readonly ATAutoSuspendChanges _autoSuspend;
        [NonSerialized] private readonly SimpleMonitor _monitor = new SimpleMonitor();
        /// <summary>
        /// Merged collection change held while changes are suspended; null means nothing is
        /// pending.
        /// </summary>
        [NonSerialized] private NotifyCollectionChangedEventArgs _pendingChanges;
        [NonSerialized] private List<PropertyChangedEventArgs> _pendingPropertyChanges;

        /// <summary>
        /// Default converter for HandleCollectionSync, a plain cast; a source object that is not a
        /// T throws, which makes the sync return false.
        /// </summary>
        private static readonly Func<object, T> m_noconvert = (x) => (T)x;

        #region subclas

        /// <summary>
        /// Counter-based busy flag: Enter and Dispose use Interlocked, so nested or concurrent
        /// holders are counted, and Busy stays true until each has disposed.
        /// </summary>
        private class SimpleMonitor : IDisposable
        {
            #region fields

            private int _busyCount;

            #endregion

            #region meths

            public void Enter()
            {
                Interlocked.Increment(ref _busyCount);
            }

            public void Dispose()
            {
                Interlocked.Decrement(ref _busyCount);
            }

            #endregion

            #region props

            public bool Busy { get { return _busyCount > 0; } }

            #endregion
        }

        #endregion

        #endregion

        #region constructors

        public ATObservableCollection(Boolean a_enableAutoDispatcher = true)
        {
            // The suspension helper shares the base SyncRoot and gets RaisePendingChanges as its
            // flush callback.
            _autoSuspend = new ATAutoSuspendChanges(RaisePendingChanges, SyncRoot);
            AutoDispatcherEnabled = a_enableAutoDispatcher;
        }

        public ATObservableCollection(IEnumerable<T> collection, Boolean a_enableAutoDispatcher = true)
        {
            _autoSuspend = new ATAutoSuspendChanges(RaisePendingChanges, SyncRoot);
            AutoDispatcherEnabled = a_enableAutoDispatcher;
            // Items are added one at a time through Add, so each goes through the notifying insert
            // path.
            CopyFrom(collection);
        }

        private void CopyFrom(IEnumerable<T> collection)
        {
            // A null collection leaves the new collection empty instead of throwing.
            if(collection != null) {
                using(IEnumerator<T> enumerator = collection.GetEnumerator()) {
                    while(enumerator.MoveNext()) {
                        Add(enumerator.Current);
                    }
                }
            }
        }

        #endregion

        #region props

        public Boolean AutoDispatcherEnabled { get; private set; }

        [ATSupportPropertyChanged(true)]
        public new T this[Int32 index] { get { return base[index]; } set { base[index] = value; } }

        [ATSupportPropertyChanged(true)]
        public new int Count { get { return base.Count; } }

        #endregion

        #region meths

        /// <summary>
        /// Changes raised before the returned object is disposed are recorded and merged rather
        /// than raised one by one.
        /// </summary>
        public IDisposable SuspendChanges()
        {
            return _autoSuspend.Suspend();
        }

        /// <summary>
        /// Raises Count, indexer and a reset without changing any items, so listeners rescan the
        /// current content.
        /// </summary>
        public void RaiseObserverReset()
        {
            CheckReentrancy();
            SyncRoot.EnterUpgradeableReadLock();
            try {
                RaisePropertyChanged(CountString, IndexerName);
                RaiseCollectionReset();
            }
            finally {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }

        #region events

        [field: NonSerialized] public virtual event PropertyChangedEventHandler PropertyChanged;
        [field: NonSerialized] public virtual event EventHandler<PropertiesChangedEventArgs> PropertiesChanged;
        [field: NonSerialized] public virtual event NotifyCollectionChangedEventHandler CollectionChangedEx;
        [field: NonSerialized] public virtual event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region ICloneable

        /// <summary>
        /// The clone gets the same elements through the copying constructor; the elements
        /// themselves are not cloned.
        /// </summary>
        public ATObservableCollection<T> Clone()
        {
            return new ATObservableCollection<T>(this, AutoDispatcherEnabled);
        }

        object ICloneable.Clone()
        {
            return new ATObservableCollection<T>(this, AutoDispatcherEnabled);
        }

        #endregion

        #region override

        /// <summary>
        /// Every override follows the same order: CheckReentrancy, then the upgradeable read lock
        /// around the base change and its notifications. Events are raised only when the base
        /// reports a change. Clear raises a reset, not a Remove per item.
        /// </summary>
        protected override Boolean ClearItems()
        {
            CheckReentrancy();
            SyncRoot.EnterUpgradeableReadLock();
            try {
                Boolean t_return = base.ClearItems();
                if(t_return) {
                    RaisePropertyChanged(CountString, IndexerName);
                    RaiseCollectionReset();
                }
                return t_return;
            }
            finally {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// index and item are ref, so the base reports the position and element actually removed,
        /// and the Remove args use them.
        /// </summary>
        protected override Boolean RemoveItem(ref Int32 index, ref T item)
        {
            CheckReentrancy();
            SyncRoot.EnterUpgradeableReadLock();
            try {
                Boolean t_return = base.RemoveItem(ref index, ref item);
                if(t_return) {
                    RaisePropertyChanged(CountString, IndexerName);
                    RaiseCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
                }
                return t_return;
            }
            finally {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }

        protected override Boolean InsertItem(ref Int32 index, T item, Boolean tryinsert, Boolean tryindex = false)
        {
            CheckReentrancy();
            SyncRoot.EnterUpgradeableReadLock();
            try {
                if(!base.InsertItem(ref index, item, tryinsert, tryindex))
                    return false;

                RaisePropertyChanged(CountString, IndexerName);
                RaiseCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
                return true;
            }
            finally {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Replace leaves Count unchanged, so only the indexer name is raised.
        /// </summary>
        protected override Boolean ReplaceItem(ref Int32 index, T newItem, ref T oldItem)
        {
            CheckReentrancy();
            SyncRoot.EnterUpgradeableReadLock();
            try {
                Boolean t_return = base.ReplaceItem(ref index, newItem, ref oldItem);
                if(t_return) {
                    RaisePropertyChanged(IndexerName);
                    RaiseCollectionChanged(NotifyCollectionChangedAction.Replace, oldItem, newItem, index);
                }
                return t_return;
            }
            finally {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// A move keeps Count, so only the indexer changes; the Move args carry the new index first
        /// and the old index second.
        /// </summary>
        protected override Boolean MoveItem(ref Int32 oldIndex, Int32 newIndex, ref T item)
        {
            CheckReentrancy();
            SyncRoot.EnterUpgradeableReadLock();
            try {
                Boolean t_return = base.MoveItem(ref oldIndex, newIndex, ref item);
                if(t_return) {
                    RaisePropertyChanged(IndexerName);
                    RaiseCollectionChanged(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex);
                }
                return t_return;
            }
            finally {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// The list from the base is compared with the new Count. If the sizes are equal, only the
        /// indexer is raised, and nothing at all when both are zero. Otherwise Count is raised too.
        /// For example, 3 entries returned against 5 now held raises Count and Item[]. Any raise
        /// ends with a reset.
        /// </summary>
        protected override List<T> SwapItems(IEnumerable<T> items)
        {
            CheckReentrancy();
            SyncRoot.EnterUpgradeableReadLock();
            try {
                List<T> t_return = base.SwapItems(items);
                if(t_return.Count == Count) {
                    if(t_return.Count == 0) return t_return;

                    RaisePropertyChanged(IndexerName);
                    RaiseCollectionReset();
                }
                else {

                    RaisePropertyChanged(CountString, IndexerName);
                    RaiseCollectionReset();
                }
                return t_return;
            }
            finally {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// The Add args carry a fresh list built from items, and the index as adjusted by the base,
        /// so one event covers the whole range.
        /// </summary>
        protected override Boolean InsertItems(ref Int32 index, IEnumerable<T> items, Boolean tryinsert, Boolean tryindex = false)
        {
            CheckReentrancy();
            SyncRoot.EnterUpgradeableReadLock();
            try {
                Boolean t_return = base.InsertItems(ref index, items, tryinsert, tryindex);
                if(!t_return)
                    return t_return;

                RaisePropertyChanged(CountString, IndexerName);
                List<T> t_list = new List<T>(items);
                NotifyCollectionChangedEventArgs t_args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, t_list, index);
                RaiseCollectionChanged(t_args);
                return t_return;
            }
            finally {
                SyncRoot.ExitUpgradeableReadLock();
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Disposing the returned monitor decrements its count, so a using block marks exactly the
        /// span of the handler calls.
        /// </summary>
        protected IDisposable BlockReentrancy()
        {
            _monitor.Enter();
            return _monitor;
        }

        protected void CheckReentrancy()
        {
            // Busy is set only while CollectionChangedEx handlers run, but the handler count
            // tested is that of CollectionChanged. With one or no CollectionChanged subscriber, a
            // handler may still modify the collection.
            if(_monitor.Busy && CollectionChanged != null && CollectionChanged.GetInvocationList().Length > 1)
                throw new InvalidOperationException("ATObservableCollection: reentrancy not allowed");
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            ATCSServices.SaveInvoke(PropertyChanged, this, e);
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            ATCSServices.SaveInvoke(CollectionChanged, this, e);
        }

        #endregion

        #region raise events

        private void RaisePropertyChanged(params string[] a_propertyNames)
        {
            if(a_propertyNames == null || a_propertyNames.Length == 0)
                return;

            // The Lazy builds the argument list only when a consumer asks for it. The first name
            // is always included; later blank names are skipped. For example, ("Count", "",
            // "Item[]") yields two args.
            Lazy<List<PropertyChangedEventArgs>> t_changes = new Lazy<List<PropertyChangedEventArgs>>(() => {
                List<PropertyChangedEventArgs> t_list = new List<PropertyChangedEventArgs> { new PropertyChangedEventArgs(a_propertyNames[0]) };
                for(int i = 1; i < a_propertyNames.Length; i++) {
                    if(String.IsNullOrWhiteSpace(a_propertyNames[i]))
                        continue;

                    t_list.Add(new PropertyChangedEventArgs(a_propertyNames[i]));
                }
                return t_list;
            });
            RaisePropertyChanged(t_changes);
        }

        private void RaisePropertyChanged(Lazy<List<PropertyChangedEventArgs>> a_changes)
        {
            // While suspended, the batch is merged into the pending list and nothing is raised
            // here.
            if(RecordPendingChanges(a_changes))
                return;

            // PropertiesChanged receives the whole batch synchronously. PropertyChanged fires once
            // per name, either posted to the dispatcher's sync context or raised inline.
            PropertiesChangedEventArgs t_args = new PropertiesChangedEventArgs(a_changes.Value);
            ATCSServices.SaveInvoke(PropertiesChanged, this, t_args);

            if(AutoDispatcherEnabled && ATModelServices.UseDispatcher<T>(out var t_syncContext)) {
                t_syncContext.Post(x => a_changes.Value.ForEach(p => OnPropertyChanged(p)), null);
            } else {
                a_changes.Value.ForEach(p => OnPropertyChanged(p));
            }
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // e is passed by ref because a failed merge clears the pending state and replaces e
            // with a reset; the method then returns false, so that reset is raised at once.
            if(RecordPendingChanges(ref e))
                return;

            // Detailed args always reach CollectionChangedEx synchronously, inside
            // BlockReentrancy, which is what sets the Busy flag checked by CheckReentrancy.
            if(CollectionChangedEx != null) {
                using(BlockReentrancy()) {
                    ATCSServices.SaveInvoke(CollectionChangedEx, this, e);
                }
            }

            // When the dispatcher is used, CollectionChanged handlers always receive a reset,
            // whatever the actual action was, and receive it through the sync context.
            if(AutoDispatcherEnabled && ATModelServices.UseDispatcher<T>(out var t_syncContext)) {
                e = ATObservableCollection.CollectionReset;
                t_syncContext.Post(x => OnCollectionChanged(e), null);
            } else {
                OnCollectionChanged(e);
            }
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
        {
            NotifyCollectionChangedEventArgs t_args = new NotifyCollectionChangedEventArgs(action, item, index);
            RaiseCollectionChanged(t_args);
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedAction action, object item, int index, int oldIndex)
        {
            NotifyCollectionChangedEventArgs t_args = new NotifyCollectionChangedEventArgs(action, item, index, oldIndex);
            RaiseCollectionChanged(t_args);
        }

        /// <summary>
        /// The helper takes old then new, but the NotifyCollectionChangedEventArgs constructor
        /// expects new then old, hence the swapped order here.
        /// </summary>
        private void RaiseCollectionChanged(NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
        {
            NotifyCollectionChangedEventArgs t_args = new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index);
            RaiseCollectionChanged(t_args);
        }

        private void RaiseCollectionReset()
        {
            RaiseCollectionChanged(ATObservableCollection.CollectionReset);
        }

        /// <summary>
        /// Merge rules while suspended. The first change is stored as is. A different action, or
        /// any Move or Replace, turns the pending change into a reset, and a reset absorbs
        /// everything after it. Adds merge when contiguous: pending Add at 2 with 3 items plus Add
        /// at 5 gives Add at 2 with 4 items. An Add at the same start goes in front of the pending
        /// items. Removes merge at the same start, or when the new range ends at the pending start:
        /// pending Remove at 4 with 1 item plus Remove at 3 with 1 item gives Remove at 3 with 2
        /// items. Any other position becomes a reset.
        /// </summary>
        private Boolean RecordPendingChanges(ref NotifyCollectionChangedEventArgs e)
        {
            _autoSuspend.SyncRoot.EnterWriteLock();
            try {
                if(_autoSuspend.IsSuspendChangesActive) {
                    try {
                        if(_pendingChanges == null) {
                            _pendingChanges = e;
                        }
                        else if(_pendingChanges.Action != e.Action || e.Action == NotifyCollectionChangedAction.Move || e.Action == NotifyCollectionChangedAction.Replace) {
                            if(_pendingChanges.Action != NotifyCollectionChangedAction.Reset)
                                _pendingChanges = ATObservableCollection.CollectionReset;
                        }
                        else if(_pendingChanges.Action == NotifyCollectionChangedAction.Add) {
                            if(_pendingChanges.NewStartingIndex + _pendingChanges.NewItems.Count == e.NewStartingIndex) {
                                ArrayList t_list = new ArrayList(_pendingChanges.NewItems);
                                t_list.AddRange(e.NewItems);
                                _pendingChanges = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, t_list, _pendingChanges.NewStartingIndex);
                            }
                            else if(_pendingChanges.NewStartingIndex == e.NewStartingIndex) {
                                ArrayList t_list = new ArrayList(e.NewItems);
                                t_list.AddRange(_pendingChanges.NewItems);
                                _pendingChanges = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, t_list, _pendingChanges.NewStartingIndex);
                            }
                            else
                                _pendingChanges = ATObservableCollection.CollectionReset;
                        }
                        else if(_pendingChanges.Action == NotifyCollectionChangedAction.Remove) {
                            if(_pendingChanges.OldStartingIndex == e.OldStartingIndex) {
                                ArrayList t_list = new ArrayList(_pendingChanges.OldItems);
                                t_list.AddRange(e.OldItems);
                                _pendingChanges = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, t_list, _pendingChanges.OldStartingIndex);
                            }
                            else if(e.OldStartingIndex + e.OldItems.Count == _pendingChanges.OldStartingIndex) {
                                ArrayList t_list = new ArrayList(e.OldItems);
                                t_list.AddRange(_pendingChanges.OldItems);
                                _pendingChanges = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, t_list, e.OldStartingIndex);
                            }
                            else
                                _pendingChanges = ATObservableCollection.CollectionReset;
                        }
                        // Returning true tells the caller the change was absorbed and must not be
                        // raised now.
                        return true;
                    }
                    catch(Exception) {
                        _pendingChanges = null;
                        e = ATObservableCollection.CollectionReset;
                    }
                }
                return false;
            }
            finally {
                _autoSuspend.SyncRoot.ExitWriteLock();
            }
        }

        /// <summary>
        /// The first batch's list is kept by reference. Later batches add only names not yet
        /// present, using ordinal comparison, so each property is raised once on flush.
        /// </summary>
        private Boolean RecordPendingChanges(Lazy<List<PropertyChangedEventArgs>> a_changes)
        {
            _autoSuspend.SyncRoot.EnterWriteLock();
            try {
                if(_autoSuspend.IsSuspendChangesActive) {
                    if(_pendingPropertyChanges == null) {
                        _pendingPropertyChanges = a_changes.Value;
                    }
                    else {
                        foreach(var p in a_changes.Value) {
                            //only new names wll add
                            if(!_pendingPropertyChanges.Any(x => String.Equals(x.PropertyName, p.PropertyName)))
                                _pendingPropertyChanges.Add(p);
                        }
                    }
                    return true;
                }
                return false;
            }
            finally {
                _autoSuspend.SyncRoot.ExitWriteLock();
            }
        }

        /// <summary>
        /// Two-phase flush: without a_completed it returns a snapshot tuple of the pending property
        /// list and collection change; with a_completed it raises a snapshot passed back in.
        /// Returns null for a missing snapshot or after raising.
        /// </summary>
        private Object RaisePendingChanges(Boolean a_completed, Object a_data)
        {
            Tuple<List<PropertyChangedEventArgs>, NotifyCollectionChangedEventArgs> t_pending = null;

            if(a_completed) {
                t_pending = a_data as Tuple<List<PropertyChangedEventArgs>, NotifyCollectionChangedEventArgs>;
                if (t_pending == null) return null;

                // Replay goes back through the normal raise methods. These check
                // IsSuspendChangesActive again, so changes replayed while a suspension is still
                // active are recorded anew.
                if(t_pending.Item1 != null)
                    RaisePropertyChanged(new Lazy<List<PropertyChangedEventArgs>>(() => t_pending.Item1));

                if(t_pending.Item2 != null)
                    RaiseCollectionChanged(t_pending.Item2);

                return null;
            }

            //snapshot last chanes...
            _autoSuspend.SyncRoot.EnterWriteLock();
            try {
                t_pending = Tuple.Create(_pendingPropertyChanges, _pendingChanges);
                _pendingPropertyChanges = null;
                _pendingChanges = null;
            }
            finally {
                _autoSuspend.SyncRoot.ExitWriteLock();
            }

            return t_pending;
        }

        #endregion

        #endregion

        #region static helpers

        /// <summary>
        /// Applies one change from a source to the target; a null change is treated as a reset.
        /// Reset, and a Move of more than one item, convert the whole source and swap it in. Any
        /// exception yields false, with the steps done so far kept.
        /// </summary>
        public static Boolean HandleCollectionSync(IEnumerable a_source, ATObservableCollection<T> a_target, NotifyCollectionChangedEventArgs a_changed = null, Func<Object, T> a_convert = null)
        {
            if(a_source == null) throw new ArgumentNullException("a_source");
            if(a_target == null) throw new ArgumentNullException("a_target");
            if(a_changed == null) a_changed = ATObservableCollection.CollectionReset;
            if(a_convert == null) a_convert = m_noconvert;

            try {
                switch(a_changed.Action) {
                    case NotifyCollectionChangedAction.Add:
                        var tt = a_changed.NewItems.Cast<Object>().Select(c => { var ss = a_convert.Invoke(c); return ss; }).ToList();
                        // New items are converted before insertion, and InsertRange places them at
                        // the source's starting index.
                        a_target.InsertRange(a_changed.NewStartingIndex, tt);
                        break;

                    case NotifyCollectionChangedAction.Move:
                        if(a_changed.NewItems.Count == 1)
                            a_target.Move(a_changed.OldStartingIndex, a_changed.NewStartingIndex);
                        else
                            a_target.Swap(a_source.Cast<Object>().Select(c => a_convert.Invoke(c)).ToList());

                        break;

                    case NotifyCollectionChangedAction.Remove:
                        // Removing at the same start index OldItems.Count times takes out a
                        // contiguous range, because each removal shifts later items down. Under
                        // suspension these merge into one event: removing 3 at index 2 gives a
                        // single Remove at 2 with 3 items.
                        using(a_target.SuspendChanges())
                        for( int i = 0; i < a_changed.OldItems.Count; i++ ) {
                            a_target.RemoveAt(a_changed.OldStartingIndex);
                        }

                        break;

                    case NotifyCollectionChangedAction.Replace:
                        // Each replacement is assigned in place. One Replace stays a Replace when
                        // flushed, but two or more merge into a reset under the rules of
                        // RecordPendingChanges.
                        using(a_target.SuspendChanges())
                        for( int i = 0; i < a_changed.NewItems.Count; i++ ) {
                            a_target[a_changed.OldStartingIndex + i] = a_convert.Invoke(a_changed.NewItems[i]);
                        }

                        break;

                    case NotifyCollectionChangedAction.Reset:
                        a_target.Swap(a_source.Cast<Object>().Select(c => a_convert.Invoke(c)).ToList());

                        break;
                }
            }
            catch(Exception) {

                return false;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// A task source that completes with the first source for which the condition returns true. The
    /// observer is created with weak source references and is disposed once the task is completed,
    /// canceled or faulted.
    /// </summary>
    public class ATPropertyAwaiter<TPropertySource> : TaskCompletionSource<TPropertySource> where TPropertySource : class, INotifyPropertyChanged
    {
        private readonly ATWeakFunc<TPropertySource, Boolean> m_condition;
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);

        private ATPropertyAwaiter(Func<TPropertySource, Boolean> a_condition, TaskCreationOptions a_options, params ATPropertyInfo[] a_property) : base(a_options)
        {
            m_condition = new ATWeakFunc<TPropertySource, Boolean>(a_condition, false);

            // With no properties given, any property change on a source triggers a check;
            // otherwise only changes to the listed properties do.
            if(a_property == null || a_property.Length == 0) {
                m_observer.RegisterPropertiesHandler<TPropertySource>((s, p) => CheckCondition(s));
            }
            else foreach(var t_property in a_property) {
                    m_observer.RegisterHandler<TPropertySource>(t_property, (s, p) => CheckCondition(s));
                }
        }

        public static ATPropertyAwaiter<TPropertySource> Create(Func<TPropertySource, Boolean> a_condition, params ATPropertyInfo[] a_property)
        {
            return new ATPropertyAwaiter<TPropertySource>(a_condition, TaskCreationOptions.None, a_property);
        }

        public static ATPropertyAwaiter<TPropertySource> Create(Func<TPropertySource, Boolean> a_condition, TaskCreationOptions a_options, params ATPropertyInfo[] a_property)
        {
            return new ATPropertyAwaiter<TPropertySource>(a_condition, a_options, a_property);
        }

        public ATPropertyAwaiter<TPropertySource> AddSource(Object a_source)
        {
            // Objects of the wrong type are ignored silently, and this is returned so calls can be
            // chained.
            if(!(a_source is TPropertySource t_source))
                return this;

            m_observer.AddSource<TPropertySource>(t_source, ATPropertyObserver.SourceReference.Default);
            // The condition is checked at once, so a source that already satisfies it completes
            // the task without waiting for a change.
            CheckCondition(t_source);

            return this;
        }

        /// <summary>
        /// Returns true once the task has been completed, canceled or faulted and the observer
        /// disposed. Returns false when the condition fails or the result was already set. A
        /// TaskCanceledException cancels the task; any other exception faults it.
        /// </summary>
        private Boolean CheckCondition(TPropertySource a_source)
        {
            try {
                if(!m_condition.Execute(a_source))
                    return false;

                if(!this.TrySetResult(a_source))
                    return false;
            }
            catch(TaskCanceledException) {
                this.TrySetCanceled();

            }
            catch(Exception t_ex) {
                this.TrySetException(t_ex);
            }
            m_observer.SmartDispose();
            return true;
        }
    }
}
