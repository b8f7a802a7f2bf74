using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    /// <summary>
    /// Holds receivers weakly so registration alone does not keep them alive; the reference is
    /// dropped once the target is collected.
    /// </summary>
    class VDStopReceiverWeakReference
    {
        WeakReference<IVDStopNotifierEntry> m_reference;

        public VDStopReceiverWeakReference(IVDStopNotifierEntry receiver)
        {
            m_reference = new WeakReference<IVDStopNotifierEntry>(receiver);
        }

        /// <returns>Try to Notify. If the reference is invalid return false. Otherwise return true</returns>
        public bool Notify()
        {
            IVDStopNotifierEntry entry;
            if (m_reference == null || !m_reference.TryGetTarget(out entry))
            {
                m_reference = null;
                return false;
            }

            try
            {
                entry.OnVDirStopping();
            }
            catch { }

            return true;
        }


        public bool IsNullReference()
        {
            if (m_reference == null)
            {
                return true;
            }

            IVDStopNotifierEntry entry;
            var isNull = !m_reference.TryGetTarget(out entry);
            if (isNull)
            {
                m_reference = null;
            }
            return isNull;
        }

        public bool IsSameRef(IVDStopNotifierEntry otherNotifier)
        {
            if (m_reference == null)
            {
                return false;
            }

            IVDStopNotifierEntry entry;
            return m_reference.TryGetTarget(out entry) && entry == otherNotifier;
        }
    }

    public static class VDStopNotifier
    {
        /// <summary>
        /// Each call adds a new entry, so registering the same receiver twice notifies it twice
        /// until Unregister removes all matching entries.
        /// </summary>
        public static void Register(IVDStopNotifierEntry notifier)
        {
            var reference = new VDStopReceiverWeakReference(notifier);
            lock (m_sync)
            {
                m_references.Add(reference);
            }

            RemoveNullReferences();
        }

        static void RemoveNullReferences()
        {
            lock (m_sync)
            {
                m_references.RemoveAll(r => r.IsNullReference());
            }
        }

        public static void Unregister(IVDStopNotifierEntry notifier)
        {
            lock (m_sync)
            {
                m_references.RemoveAll( r => r.IsSameRef(notifier) );
            }

            RemoveNullReferences();
        }

        public static void RaiseCloseEvent()
        {
            List<VDStopReceiverWeakReference> copy;
            lock (m_sync)
            {
                copy = m_references.ToList(); // make a copy in order to not block within the receivers code while we are holding the lock
            }
            // as we do not know how long the callbacks will block while holding the lock we make a copy of the list and perform the notifications without blocking
            copy.ForEach(r => r.Notify());

            RemoveNullReferences();
        }

        private static readonly object m_sync = new object();
        private static readonly List<VDStopReceiverWeakReference> m_references = new List<VDStopReceiverWeakReference>();
    }
}
