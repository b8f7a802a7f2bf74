/*
 * Keeps an observable collection filled from a data-source delegate and reloads it when a
 * registered trigger observer reports a change. AddDataTrigger configures an observer, routes its
 * change handler to RefreshData and stores it in a lazily created dictionary under a unique key.
 * RefreshData re-reads the delegate and passes the result to the base Swap.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace CALBEREL.Atlas.Model
{
    public class ATDataTriggerCollection<T>:
        ATObservableCollection<T>
    {
        #region ...ctor()

        public ATDataTriggerCollection(Func<IEnumerable<T>> a_getData, bool a_enableAutoDispatcher = true):
            base(a_enableAutoDispatcher)
        {
            if (a_getData == null)
                throw new ArgumentNullException("a_getData");

            this.m_getData = a_getData;
        }

        #endregion

        #region Fields

        private readonly Func<IEnumerable<T>> m_getData;

        private ConcurrentDictionary<string, ATPropertyObserver> m_observer;
        private long m_triggerObserverKey;

        #endregion

        public void RefreshData()
        {
            var newItems = m_getData();

            Swap(newItems);
        }


        public void AddDataTrigger(Action<ATPropertyObserver> a_initObserver, string a_uniqueKey = null)
        {
            if (a_initObserver == null)
                throw new ArgumentNullException("a_initObserver");
            else if (m_observer == null)
            {
                // CompareExchange lets concurrent first calls agree on one dictionary; only the
                // first instance installed is kept.
                Interlocked.CompareExchange(ref m_observer, new ConcurrentDictionary<string, ATPropertyObserver>(), null);

                if (m_observer == null)
                    throw new InvalidOperationException();
            }

            if (string.IsNullOrEmpty(a_uniqueKey))
                a_uniqueKey = "ATDataTriggerCollection_" + Interlocked.Increment(ref m_triggerObserverKey);

            // A key that is already present returns without calling a_initObserver.
            if (m_observer.ContainsKey(a_uniqueKey))
                return;

            var observer = ATPropertyObserver.CreateWeak();
            a_initObserver.Invoke(observer);
            observer.RegisterAnyChangeHandler(RefreshData);

            // If another thread added the same key in the meantime, the new observer is disposed
            // instead of stored.
            if (!m_observer.TryAdd(a_uniqueKey, observer))
                ATCSServices.SafeDispose(observer);
        }
    }
}
