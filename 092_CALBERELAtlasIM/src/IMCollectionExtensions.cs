using System;
using System.Collections;
using System.Threading;

namespace CALBEREL.Atlas.IM
{
    internal static class IMCollectionExtensions
    {
        /// <summary>
        /// Holds the reader-writer lock of the list (write or read) until disposed, so that a sequence of calls
        /// on the list is atomic. The lock is recursive: the list's own calls inside take it again.
        /// </summary>
        public static IDisposable Lock<T>(this ATThreadSafeList<T> a_list, bool a_write)
        {
            var syncRoot = (ReaderWriterLockSlim)((ICollection)a_list).SyncRoot;
            if (a_write)
                syncRoot.EnterWriteLock();
            else
                syncRoot.EnterReadLock();
            return new Releaser(() =>
            {
                if (a_write)
                    syncRoot.ExitWriteLock();
                else
                    syncRoot.ExitReadLock();
            });
        }

        sealed class Releaser : IDisposable
        {
            Action m_release;
            public Releaser(Action a_release) { m_release = a_release; }
            public void Dispose() { Interlocked.Exchange(ref m_release, null)?.Invoke(); }
        }
    }
}
