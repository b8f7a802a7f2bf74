using System;
using System.Threading;

namespace CALBEREL.Atlas.Model
{
    /// <summary>
    /// Automatischer Synchro-Blocktyp für mehrfach akkumulierte Änderungsanzeigen/meldungen
    /// zwischen Upgradable und Write-Lock-Typ.
    /// </summary>
    public sealed class ATAutoSuspendChanges
        : IDisposable
    {
        #region Stored and Private Data

        /// <summary>
        /// Count of active Suspend calls; a value above zero means the upgradeable read lock is
        /// held and change notices are being held back.
        /// </summary>
        private int m_suspendChanges;
        private static readonly NoSuspend m_noSuspend =
            new NoSuspend();

        /// <summary>
        /// Short timeout so that Suspend never blocks for long; if the lock cannot be taken within
        /// 10 ms, no suspension happens.
        /// </summary>
        private static readonly TimeSpan m_suspendTimeout =
            TimeSpan.FromMilliseconds(10);

        #endregion

        #region Construction

        public ATAutoSuspendChanges(
            Func<bool, object, object> a_raiseChanges,
            ReaderWriterLockSlim a_sync)
        {
            m_raiseChanges = a_raiseChanges;
            SyncRoot = a_sync;

            // schauen, ob wir auf ein gültiges sync. objekt zugreifen
            if (SyncRoot == null) {
                // Recursive policy lets the same thread call Suspend again while it already holds
                // the upgradeable read lock.
                SyncRoot = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            }

            // schauen, ob wir auf gültige Änderungsbenachrichtigung zugreifen
            if (m_raiseChanges == null) {
                // Substitute a no-op handler so Dispose can call m_raiseChanges without a null
                // check.
                m_raiseChanges = EmptyHandler;
            }
        }

        private static object EmptyHandler(
            bool a_completed,
            object a_data)
        {
            // nichts
            return null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True, wenn wir eine "Miteinander" Blocksperre auferlegt haben.
        /// Damit kann auf der Seite der Read-Lock-Typen entsprechend geprüft werden,
        /// ob eine automatische Änderungsmeldung erfolgen soll.
        /// </summary>
        public bool IsSuspendChangesActive
        {
            get
            {
                // atomarer Zugriff auf einen 32-Bit Integerwert
                return Interlocked.CompareExchange(ref m_suspendChanges, 0, 0) > 0;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a handle whose Dispose ends this suspension. If the lock is not acquired, the
        /// shared no-op handle is returned and the counter stays untouched, so disposing it
        /// releases nothing.
        /// </summary>
        public IDisposable Suspend()
        {
            // Upgradeable-Read-Lock nur mit kurzem Timeout anfordern (verklemmungsfreier Zugriff!)
            if (!SyncRoot.TryEnterUpgradeableReadLock(m_suspendTimeout))
            {
                // Datenzugriffs-Sperrung nicht möglich
                return m_noSuspend;
            }

            // Increment only after the lock is held, so the counter never runs ahead of the lock's
            // own recursion count.
            Interlocked.Increment(ref m_suspendChanges);

            return new ATDisposeOnce(this, null);
        }

        public void Dispose()
        {
            // Tracks whether the finally block still has to release the lock. Each Dispose call
            // during an active suspension releases exactly one lock entry, matching one successful Suspend.
            bool t_exit = IsSuspendChangesActive;

            try
            {
                // When no suspension is active, nothing is decremented and the finally block
                // does not exit the lock.
                if (t_exit)
                {
                    // Only the outermost release (counter back to zero) raises notices. For
                    // example, after two nested Suspend calls the first Dispose goes from 2 to 1
                    // and just exits the lock.
                    if (Interlocked.Decrement(ref m_suspendChanges) == 0)
                    {
                        // Vor-Aktivitäten vor dem Beenden der Blocksperre...
                        object t_outData = m_raiseChanges(false, null);

                        // Blocksperre ordentlich beenden
                        SyncRoot.ExitUpgradeableReadLock();
                        // The lock was already exited above. Clearing the flag keeps finally from
                        // exiting it a second time, including when the post-release handler
                        // throws.
                        t_exit = false;

                        // Nach-Aktivitäten bei Beendigung einer Blocksperre...
                        m_raiseChanges(true, t_outData);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (t_exit)
                {
                    SyncRoot.ExitUpgradeableReadLock();
                }
            }
        }

        #endregion

        #region NoSuspend (IDisposable)

        /// <summary>
        /// Returned when the lock could not be taken; its Dispose does nothing, so callers can
        /// always dispose the result of Suspend.
        /// </summary>
        private sealed class NoSuspend
            : IDisposable
        {
            public void Dispose() { }
        }

        #endregion

        public readonly System.Threading.ReaderWriterLockSlim SyncRoot;
        private readonly Func<bool, object, object> m_raiseChanges;
    }
}
