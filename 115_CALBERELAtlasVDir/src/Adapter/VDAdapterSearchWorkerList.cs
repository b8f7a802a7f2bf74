/*
 * Keeps the set of active search workers and drops each one once it reports a final state. Add
 * subscribes to the worker's OnStateChange, and the handler removes the worker on Completed,
 * Canceled or Failed. ClearList and CancelAndRemoveAllWorkers empty the set; the latter asks each
 * worker to cancel first. Every access to the set takes m_lock.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.VDir.Adapter
{
    /// <summary>
    /// Collection von Workern
    /// </summary>
    public class VDAdapterSearchWorkerList
    {
        private object m_lock = new object();
        private HashSet<IVDSearchWorker> m_workerSet = new HashSet<IVDSearchWorker>();

        public void Add(IVDSearchWorker a_searchworker)
        {
            lock (m_lock)
            {
                // Unsubscribing first means a worker added twice does not call the handler twice,
                // and the set ignores the duplicate entry.
                a_searchworker.OnStateChange -= a_searchworker_OnStateChange;
                a_searchworker.OnStateChange += a_searchworker_OnStateChange;
                m_workerSet.Add(a_searchworker);
            }
        }

        private void Remove(IVDSearchWorker a_searchworker)
        {
            // The lock is re-entrant, so ClearAll can call Remove while already holding it.
            lock (m_lock)
            {
                try
                {
                    a_searchworker.OnStateChange -= a_searchworker_OnStateChange;
                    m_workerSet.Remove(a_searchworker);
                }
                catch
                {
                }
            }
        }

        void a_searchworker_OnStateChange(IVDSearchWorker a_worker, VDSearchWorker_State a_state)
        {
            try
            {
                // Any other state leaves the worker in the set.
                switch (a_state)
                {
                    case VDSearchWorker_State.Completed:
                    case VDSearchWorker_State.Canceled:
                    case VDSearchWorker_State.Failed:
                        Remove(a_worker);
                        break;
                }
            }
            catch
            {
            }
        }

        private void ClearAll(bool a_cancelOperation)
        {
            lock (m_lock)
            {
                try
                {
                    foreach (var worker in m_workerSet.ToArray()) // only clone to enable delete while enumerating
                    {
                        try
                        {
                            if (a_cancelOperation)
                            {
                                // A failing CancelOperation is ignored, and the worker is still
                                // unsubscribed and removed.
                                worker.CancelOperation();
                            }
                        }
                        catch { }

                        try
                        {
                            this.Remove(worker);
                        }
                        catch { }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Removes and unsubscribes every worker without cancelling any of them.
        /// </summary>
        public void ClearList()
        {
            ClearAll(false);
        }

        public void CancelAndRemoveAllWorkers()
        {
            ClearAll(true);
        }
    }
}
