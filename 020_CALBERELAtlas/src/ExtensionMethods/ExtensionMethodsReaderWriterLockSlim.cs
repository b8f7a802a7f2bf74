/*
 * Runs a delegate while holding a ReaderWriterLockSlim in write or read mode, and releases the
 * lock in a finally block even when the delegate throws. The generic forms return the delegate's
 * result; if the delegate throws, the exception propagates and no value is returned. Enter is
 * called before the try, so if entering fails there is nothing to release.
 */
using System;
using System.Threading;

namespace CALBEREL.Atlas.ExtensionMethods
{
    public static class ExtensionMethodsReaderWriterLockSlim
    {
        public static void ProcessInWriteLock(this ReaderWriterLockSlim readerWriterLock, Action process)
        {
            readerWriterLock.EnterWriteLock();
            try
            {
                process();
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }
        }

        public static T ProcessInWriteLock<T>(this ReaderWriterLockSlim readerWriterLock, Func<T> process)
        {
            readerWriterLock.EnterWriteLock();
            T ret = default(T);
            try
            {
                ret = process();
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }
            return ret;
        }



        public static void ProcessInReadLock(this ReaderWriterLockSlim readerWriterLock, Action process)
        {
            readerWriterLock.EnterReadLock();
            try
            {
                process();
            }
            finally
            {
                readerWriterLock.ExitReadLock();
            }
        }


        public static T ProcessInReadLock<T>(this ReaderWriterLockSlim readerWriterLock, Func<T> process)
        {
            readerWriterLock.EnterReadLock();
            T ret = default(T);
            try
            {
                ret = process();
            }
            finally
            {
                readerWriterLock.ExitReadLock();
            }
            return ret;
        }
    }
}
