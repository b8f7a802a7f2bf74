using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace CALBEREL.Atlas.Model
{
    /// <summary>This class provides a WeakReference based logic to observe a collection changes, and creates a collection changed sequence from the user perspective.</summary>
    /// <typeparam name="TCollection">Type of the collection.</typeparam>
    /// <typeparam name="TCollectionItem">Type of the collection item.</typeparam>
    public class ATCollectionObserver<TCollection, TCollectionItem> : IATSmartDisposable where TCollection : class, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /* Locals. */

        /// <summary>Collection snapshot.</summary>
        readonly ATThreadSafeList<ATAutoWeakReference> m_snapshot = new ATThreadSafeList<ATAutoWeakReference>();

        /// <summary>Collection reference.</summary>
        readonly ATAutoWeakReference m_collection;

        /// <summary>Property Observer which will handle mutations on the collection.</summary>
        readonly ATPropertyObserver m_observer;

        /// <summary>Dispatcher.</summary>
        readonly SynchronizationContext m_dispatcher;

        /// <summary>This notification gets fired when a specific collection item has been mutated - or if the entire collection mutated.</summary>
        public event EventHandler<ATCollectionObserverEventArgs<TCollection, TCollectionItem>> OnCollectionChanged;

        /// <summary>Default Constructor.</summary>
        /// <param name="a_collection">Collection.</param>
        /// <param name="a_createObserver">If true an observer is created and set to the specified collection.</param>
        /// <param name="a_weak">If true a weak collection reference is used. It's recommended to use a weak reference if possible in order to prevent memory leaks.</param>
        /// <param name="a_dispatcher">Arbitrary dispatcher object.</param>
        public ATCollectionObserver(TCollection a_collection, Boolean a_createObserver = true, Boolean a_weak = false, SynchronizationContext a_dispatcher = null)
        {
            // The cast doubles as the null check: a null collection fails it and throws here,
            // before any reference or observer is created.
            var collection = a_collection as IEnumerable;
            if (collection == null)
            {
                throw new ArgumentNullException("a_collection");
            }

            // The reference is strong unless a weak one was asked for. Snapshot entries copy that
            // strength through IsStrong, so in weak mode items never keep the collection's
            // elements alive.
            m_collection = new ATAutoWeakReference(a_collection, !a_weak);
            m_dispatcher = a_dispatcher;

            // Without an observer no change reaches this instance on its own. The owner must then
            // call FireOnCollectionChanged itself.
            if (a_createObserver)
            {
                // Create property observer.
                if (a_weak)
                {
                    m_observer = ATPropertyObserver.CreateWeak();
                }
                else
                {
                    m_observer = ATPropertyObserver.Create();
                }

                // Attach delegate to collection.
                m_observer.RegisterObservableCollectionHandler<TCollection, TCollectionItem>(null,
                    (c, o, a) => FireOnCollectionChanged(c, a),
                    ATPropertyObserver.SourceReference.Off);

                // Attach collection to observer.
                m_observer.AddCollectionSource(a_collection, ATPropertyObserver.SourceReference.Default);
            }

            // Create initial snapshot.
            foreach (var it in collection)
            {
                // The is-test drops nulls and items of other types. They are never tracked and
                // never reported.
                if (it is TCollectionItem)
                {
                    m_snapshot.Add(new ATAutoWeakReference(it, m_collection.IsStrong));
                }
            }
        }

        /// <summary>This method triggers event notifications even if <see cref="m_observer"/> is null. This can be the case if you want to create the observer externally.</summary>
        /// <param name="a_collection">Collection.</param>
        /// <param name="a_change">Data associated with a collection change.</param>
        public void FireOnCollectionChanged(object a_collection, NotifyCollectionChangedEventArgs a_change)
        {
            // This is a reference comparison. Events from other collections are ignored, and so is
            // every event once SmartDispose has cleared the target or the weak target has been
            // collected.
            if (a_collection == null || a_collection != m_collection.Target)
            {
                // Event has nothing to do with this observer.
                return;
            }

            // A Reset carries no item lists, so the current contents are diffed against the
            // snapshot to rebuild single Add and Remove notifications.
            if (a_change.Action == NotifyCollectionChangedAction.Reset)
            {
                // Prepare cleanup.
                var toRemove = m_snapshot.Select(x => x.Target).ToList();
                // The list is created lazily, so a Reset that adds nothing allocates no list.
                var toAdd = new Lazy<List<object>>();

                // Collect added or removed items.
                foreach (var it in ((IEnumerable)a_collection))
                {
                    if (it is TCollectionItem)
                    {
                        // Each current item cancels one snapshot match, so duplicates are paired
                        // one to one. For example, snapshot [A, A, B] and contents [A, C] leave
                        // toRemove [A, B] and toAdd [C].
                        var index = toRemove.FindIndex(x => Object.Equals(x, it));
                        if (index > -1)
                        {
                            toRemove.RemoveAt(index);
                        }
                        else
                        {
                            toAdd.Value.Add(it);
                        }
                    }
                }

                // First remove removed items - order in change args is not defined, so we have to assume that remove happens first.
                foreach (TCollectionItem it in toRemove)
                {
                    // A Remove event is raised only when a matching snapshot entry was actually
                    // removed, so an item is never reported twice.
                    if (m_snapshot.Remove(m_snapshot.FirstOrDefault(x => Object.Equals(x.Target, it))))
                    {
                        HandleCollectionChanged(a_collection, () =>
                                  new ATCollectionObserverEventArgs<TCollection, TCollectionItem>((TCollection)a_collection, it, NotifyCollectionChangedAction.Remove));
                    }
                }

                // Add added items.
                if (toAdd.IsValueCreated)
                {
                    foreach (TCollectionItem it in toAdd.Value)
                    {
                        // The snapshot is updated before the event is raised or posted. A handler
                        // called synchronously therefore sees the item as tracked.
                        m_snapshot.Add(new ATAutoWeakReference(it, m_collection.IsStrong));
                        HandleCollectionChanged(a_collection, () => new ATCollectionObserverEventArgs<TCollection, TCollectionItem>((TCollection)a_collection, it, NotifyCollectionChangedAction.Add));
                    }
                }

            }
            else if (a_change.Action != NotifyCollectionChangedAction.Move)
            {
                // Remove old items.
                if (a_change.OldItems != null)
                {
                    // OldItems entries that are not in the snapshot are skipped silently. A
                    // Replace comes out as the Remove of the old items followed by the Add of the
                    // new ones.
                    foreach (object it in a_change.OldItems)
                    {
                        if (m_snapshot.Remove(m_snapshot.FirstOrDefault(x => Object.Equals(x.Target, it))))
                        {
                            HandleCollectionChanged(a_collection, () =>
                                    new ATCollectionObserverEventArgs<TCollection, TCollectionItem>((TCollection)a_collection, (TCollectionItem)it, NotifyCollectionChangedAction.Remove));
                        }
                    }
                }

                // Add new items.
                if (a_change.NewItems != null)
                {
                    foreach (object it in a_change.NewItems)
                    {
                        // Like the initial snapshot, new items that are null or of another type
                        // are neither tracked nor reported.
                        if (it is TCollectionItem)
                        {
                            m_snapshot.Add(new ATAutoWeakReference(it, m_collection.IsStrong));
                            HandleCollectionChanged(a_collection, () => new ATCollectionObserverEventArgs<TCollection, TCollectionItem>((TCollection)a_collection, (TCollectionItem)it, NotifyCollectionChangedAction.Add));
                        }
                    }
                }
            }
        }

        /// <summary>Handles an occurred collection change.</summary>
        /// <param name="a_sender">Sender.</param>
        /// <param name="a_args">Lazy arguments.</param>
        void HandleCollectionChanged(Object a_sender, Func<ATCollectionObserverEventArgs<TCollection, TCollectionItem>> a_args)
        {
            // With a dispatcher, notifications are posted and arrive later on its thread. The
            // event arguments are built only when the invoke runs there, so by then the snapshot
            // may already reflect later changes.
            if (m_dispatcher != null)
            {
                m_dispatcher.Post((x) => ATCSServices.SaveInvoke(OnCollectionChanged, a_sender, a_args, true), null);
            }
            else
            {
                // Without a dispatcher, handlers run synchronously on the thread that raised the
                // collection change.
                ATCSServices.SaveInvoke(OnCollectionChanged, a_sender, a_args, true);
            }
        }

        #region IMDSmartDispose Implementation

        /// <summary>Smart disposal.</summary>
        public void SmartDispose()
        {
            // The target is cleared first so that the guard in FireOnCollectionChanged rejects any
            // event that still arrives during or after disposal.
            m_collection.Target = null;
            ATCSServices.SafeDispose(m_observer);
            m_snapshot.Clear();
        }

        #endregion
    }
}
