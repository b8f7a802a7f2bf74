/*
 * Hands out a single exclusive lock backed by a one-slot semaphore and tags each holder with an
 * integer id. A caller takes the lock with WaitForFreeLock, keeps the id it gets back, and later
 * passes that id to ReleaseLock. Other code can check an id with CheckIdAndThrowException or ask
 * IsLocked.
 */
using System;
using System.ServiceModel;
using System.Threading;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection.SingleSignOn
{
    internal class SsoLock
    {
        #region Fields

        private readonly object m_sync = new object();
        /// <summary>
        /// The initial and maximum count are both 1, so at most one caller holds the lock between
        /// WaitForFreeLock and ReleaseLock.
        /// </summary>
        private readonly Semaphore m_lockSemaphore = new Semaphore(1, 1);
        /// <summary>
        /// Id of the current holder. 0 means there is no holder; IsLocked relies on this.
        /// </summary>
        private int m_currentId;
        private int m_lastId;

        #endregion

        #region Public methods and Properties

        public int WaitForFreeLock(CancellationToken a_cancellationToken)
        {
            Guid guid = Guid.NewGuid();
            Log.Connection.TRACE("WaitForFreeLock: Vorgang: {0}. Begin", guid);

            bool lockFree = false;

            while (!lockFree)
            {
                // Waiting in 300 ms slices lets the loop notice cancellation. The token is checked
                // only after a timeout, so a free lock is still taken even if cancellation was
                // already requested.
                if (m_lockSemaphore.WaitOne(TimeSpan.FromMilliseconds(300)))
                {
                    lockFree = true;
                    break;
                }
                else
                {
                    if (a_cancellationToken.IsCancellationRequested)
                    {
                        // CreateAndStoreId never produces 0, so a return of 0 tells the caller the
                        // wait was cancelled and no lock is held.
                        return 0;
                    }
                }
            }

            var createdId = CreateAndStoreId();
            Log.Connection.TRACE("WaitForFreeLock: Vorgang: {0}. End LockId: {1}", guid, createdId);
            return createdId;
        }

        public void ReleaseLock(int a_id)
        {
            // A wrong id throws a WCF fault before anything is released. A matching id resets
            // m_currentId to 0 and frees the semaphore for the next waiter.
            CheckIdAndThrowException(a_id);
            Log.Connection.TRACE("ReleaseLock: {0}", a_id);
            lock (m_sync)
            {
                if (m_currentId == a_id)
                {
                    m_currentId = 0;
                    m_lockSemaphore.Release();
                }
            }
        }

        public void CheckIdAndThrowException(int a_idToCheck)
        {
            if (a_idToCheck != m_currentId)
            {
                var wrongIdException = new ATUcSingleSignOnWrongIdException();
                throw new FaultException<ATWcfFaultContract>(new ATWcfFaultContract(wrongIdException));
            }
        }

        private int CreateAndStoreId()
        {
            // Ids wrap so they stay in the range 1..Int32.MaxValue; after Int32.MaxValue the next
            // id is 1.
            if (m_lastId == Int32.MaxValue)
            {
                m_lastId = 0;
            }

            m_currentId = m_lastId + 1;
            m_lastId = m_currentId;
            return m_currentId;
        }

        public bool IsLocked { 
            get { return m_currentId != 0; } 
        }
        #endregion
    }
}
