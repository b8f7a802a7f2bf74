using System;
using System.Threading;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Takes a lock for the lifetime of a using block. A ReaderWriterLockSlim is entered in the given
    /// mode; any other object is locked with Monitor (every mode is then exclusive).
    /// </summary>
    public sealed class ATAutoLock : IDisposable
    {
        public enum LockMode
        {
            Read,
            ReadLock,
            Write,
            WriteLock,
            UpgradableRead,
            UpdateOrCreate,
            ReadWriteSuspendEvent,
        }

        private readonly object m_lock;
        private readonly ReaderWriterLockSlim m_rwLock;
        private bool m_read;
        private bool m_upgradeable;
        private bool m_write;
        private bool m_monitor;

        public ATAutoLock(object a_lock)
            : this(a_lock, LockMode.Write)
        {
        }

        /// <summary>
        /// With a_nested, a ReaderWriterLockSlim that this thread already holds for writing (or
        /// upgradeable) is not entered again.
        /// </summary>
        public ATAutoLock(object a_lock, LockMode a_mode, bool a_nested = false)
        {
            if (a_lock == null)
                throw new ArgumentNullException(nameof(a_lock));
            m_lock = a_lock;
            m_rwLock = a_lock as ReaderWriterLockSlim;
            if (m_rwLock == null)
            {
                Monitor.Enter(m_lock);
                m_monitor = true;
                return;
            }
            if (a_nested && (m_rwLock.IsWriteLockHeld || (m_rwLock.IsUpgradeableReadLockHeld && a_mode != LockMode.Write && a_mode != LockMode.WriteLock && a_mode != LockMode.ReadWriteSuspendEvent)))
                return;
            switch (a_mode)
            {
                case LockMode.Read:
                case LockMode.ReadLock:
                    m_rwLock.EnterReadLock();
                    m_read = true;
                    break;
                case LockMode.UpgradableRead:
                case LockMode.UpdateOrCreate:
                    m_rwLock.EnterUpgradeableReadLock();
                    m_upgradeable = true;
                    break;
                default:
                    m_rwLock.EnterWriteLock();
                    m_write = true;
                    break;
            }
        }

        /// <summary>
        /// Upgrades an upgradeable read lock to the write lock; released with the guard.
        /// </summary>
        public void EnterWrite()
        {
            if (m_rwLock == null || m_write || m_rwLock.IsWriteLockHeld)
                return;
            m_rwLock.EnterWriteLock();
            m_write = true;
        }

        public void Dispose()
        {
            if (m_monitor)
            {
                m_monitor = false;
                Monitor.Exit(m_lock);
                return;
            }
            if (m_write)
            {
                m_write = false;
                m_rwLock.ExitWriteLock();
            }
            if (m_upgradeable)
            {
                m_upgradeable = false;
                m_rwLock.ExitUpgradeableReadLock();
            }
            if (m_read)
            {
                m_read = false;
                m_rwLock.ExitReadLock();
            }
        }
    }
}
