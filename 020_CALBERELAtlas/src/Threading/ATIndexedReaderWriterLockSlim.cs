/*
 * Gives each string key its own ReaderWriterLockSlim, created on first use and dropped from the
 * dictionary once no caller holds or waits on it. Enter and Leave keep a per-key caller count
 * under a brief lock on the dictionary, and the public methods bracket the reader or writer lock
 * and the delegate between those two calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace CALBEREL.Atlas.Threading
{
    /// <summary>
    /// Provides indexing for <see cref="ReaderWriterLockSlim"/> reader/writer locks per specific lock key.
    /// If some locking key is not used, the lock is destroyed, so there is additional overhead compared to a single shared lock.
    /// </summary>
    public class ATIndexedReaderWriterLockSlim
    {
        /// <summary>
        /// Counting the caller before it blocks keeps the entry alive while it waits, so concurrent
        /// callers on one key share one lock: two threads on key A get counts 1 and 2, the first
        /// Leave lowers it to 1 and the second removes the entry.
        /// </summary>
        private Tuple<ReaderWriterLockSlim, int> Enter(string a_lockKey)
        {
            Tuple<ReaderWriterLockSlim, int> result;
            lock (m_lockDictionary)
            {
                if (!m_lockDictionary.TryGetValue(a_lockKey, out result))
                {
                    result = new Tuple<ReaderWriterLockSlim, int>(new ReaderWriterLockSlim(), 1);
                    m_lockDictionary.Add(a_lockKey, result);
                }
                else
                {
                    // Tuples are immutable, so a new one with the same lock and the count plus one
                    // replaces the old.
                    m_lockDictionary[a_lockKey] = new Tuple<ReaderWriterLockSlim, int>(result.Item1, result.Item2 + 1);
                }
            }
            return result;
        }

        private void Leave(string a_lockKey)
        {
            lock (m_lockDictionary)
            {
                if (!m_lockDictionary.TryGetValue(a_lockKey, out var result))
                    return;
                // The last caller removes the entry, so a later Enter for the key creates a fresh
                // lock; an unknown key is ignored.
                if (result.Item2 <= 1)
                {
                    m_lockDictionary.Remove(a_lockKey);
                    return;
                }
                m_lockDictionary[a_lockKey] = new Tuple<ReaderWriterLockSlim, int>(result.Item1, result.Item2 - 1);
            }
        }

        public void ExecuteInReaderLock(string a_lockKey, Action a_action)
        {
            var slim = Enter(a_lockKey);
            // Locks use the default no-recursion policy, so calling back into the same key on the
            // same thread from inside the delegate throws LockRecursionException.
            slim.Item1.EnterReadLock();
            try
            {
                a_action();
            }
            finally
            {
                slim.Item1.ExitReadLock();
                // Leave follows the release, also when the delegate throws.
                Leave(a_lockKey);
            }
        }

        public T ExecuteInReaderLock<T>(string a_lockKey, Func<T> a_func)
        {
            var slim = Enter(a_lockKey);
            slim.Item1.EnterReadLock();
            try
            {
                return a_func();
            }
            finally
            {
                slim.Item1.ExitReadLock();
                Leave(a_lockKey);
            }
        }

        public void ExecuteInWriterLock(string a_lockKey, Action a_action)
        {
            var slim = Enter(a_lockKey);
            slim.Item1.EnterWriteLock();
            try
            {
                a_action();
            }
            finally
            {
                slim.Item1.ExitWriteLock();
                Leave(a_lockKey);
            }
        }

        public T ExecuteInWriterLock<T>(string a_lockKey, Func<T> a_func)
        {
            var slim = Enter(a_lockKey);
            slim.Item1.EnterWriteLock();
            try
            {
                return a_func();
            }
            finally
            {
                slim.Item1.ExitWriteLock();
                Leave(a_lockKey);
            }
        }

        private readonly Dictionary<string, Tuple<ReaderWriterLockSlim, int>> m_lockDictionary = new Dictionary<string, Tuple<ReaderWriterLockSlim, int>>();
    }
}
