using System;
using System.Threading;

namespace CALBEREL.Atlas.VDir.Extensions
{
    internal static class Extensions4ReaderWriterLockSlim
    {
        /// <summary>
        /// Enter in write-lock, process argument action
        /// within write-protection and exit write-lock
        /// afterwards.
        /// </summary>
        /// <param name="a_lock"></param>
        /// <param name="a_process"></param>
        public static void ProcessInWriteLock(this ReaderWriterLockSlim a_lock, Action a_process)
        {
            // The lock is taken outside the try, so a failing EnterWriteLock never leads to an
            // ExitWriteLock that was not matched.
            a_lock.EnterWriteLock();

            try
            {
                a_process.Invoke();
            }
            finally
            {
                a_lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Enter in write-lock, process argument action which returns
        /// a result
        /// within write-protection and exit write-lock
        /// afterwards.
        /// </summary>
        /// <param name="a_lock"></param>
        /// <param name="a_process"></param>
        public static T ProcessInWriteLock<T>(this ReaderWriterLockSlim a_lock, Func<T> a_process)
        {
            a_lock.EnterWriteLock();

            try
            {
                // The value is returned only after finally has released the lock.
                return a_process.Invoke();
            }
            finally
            {
                a_lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Enter in read-lock, process argument action
        /// and exit read-lock afterwards.
        /// </summary>
        /// <param name="a_lock"></param>
        /// <param name="a_process"></param>
        public static void ProcessInReadLock(this ReaderWriterLockSlim a_lock, Action a_process)
        {
            // Recursive entry from the same thread throws unless the lock was created with
            // recursion support.
            a_lock.EnterReadLock();

            try
            {
                a_process.Invoke();
            }
            finally
            {
                a_lock.ExitReadLock();
            }
        }
    }
}
