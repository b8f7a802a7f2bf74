using System;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.TPL
{
    /// <summary>
    /// Asynchronous locking mechanism.
    /// </summary>
    public sealed class ATAsyncLock : IDisposable
    {
        /// <summary>
        /// The semaphore used to protect the lock.
        /// </summary>
        private readonly SemaphoreSlim m_semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// The task used to return the lock releaser for the try catch free scenario.
        /// </summary>
        private readonly Lazy<Task<IDisposable>> m_releaser;

        /// <summary>
        /// The task used to return the lock releaser (and availability flag) for the scenario that may require a try catch block.
        /// </summary>
        private readonly Lazy<Task<System.Tuple<System.IDisposable, bool>>> m_releaserTrue;

        /// <summary>
        /// Constructs a new <see cref="ATAsyncLock"/>.
        /// </summary>
        public ATAsyncLock()
        {
            // PublicationOnly may build more than one Releaser under a race, but each one releases
            // this same semaphore, so whichever instance is published is equivalent.
            m_releaser = new Lazy<Task<IDisposable>>(() => Task.FromResult((IDisposable)new Releaser(this)), System.Threading.LazyThreadSafetyMode.PublicationOnly);

            m_releaserTrue = new Lazy<Task<Tuple<IDisposable, Boolean>>>(() => Task.FromResult(System.Tuple.Create((IDisposable)new Releaser(this), true)), System.Threading.LazyThreadSafetyMode.PublicationOnly);
        }


        /// <summary>
        /// Asynchronously acquires the lock. Returns a disposable that releases the lock when disposed.
        /// </summary>
        /// <returns>A task that returns a releaser that may release the lock when disposed.</returns>
        public Task<Tuple<IDisposable, bool>> LockAsync(TimeSpan timeout, CancellationToken cancellationToken)
        {
            // The semaphore has one slot, so the lock is held by at most one caller at a time. A
            // timed wait can complete with false when the timeout expires, which is why the result
            // is checked as well as completion.
            var wait = m_semaphore.WaitAsync(timeout, cancellationToken);
            // Fast path: the lock was taken synchronously, so the cached completed task is
            // returned and no continuation is allocated.
            if (wait.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && wait.Result) {
                return m_releaserTrue.Value;
            }

            // The cached releaser is passed in as state, so the continuation itself captures
            // nothing. Timeout, cancellation and fault all produce the shared releaser that
            // carries false. Its Dispose does nothing because its target is null, so disposing it
            // never frees a slot the caller does not hold.
            return wait.ContinueWith((t, state) => (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && t.Result) ? (Tuple<IDisposable, bool>)state : m_dummyReleaserFalse.Result,
                m_releaserTrue.Value.Result, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// Asynchronously acquires the lock. Returns a disposable that releases the lock when disposed.
        /// </summary>
        /// <returns>A task that returns a releaser that may release the lock when disposed.</returns>
        public Task<Tuple<IDisposable, bool>> LockAsync(TimeSpan timeout)
        {
            return LockAsync(timeout, CancellationToken.None);
        }

        /// <summary>
        /// Asynchronously acquires the lock. Returns a disposable that releases the lock when disposed.
        /// </summary>
        /// <returns>A task that returns a releaser that may release the lock when disposed.</returns>
        public Task<Tuple<IDisposable, bool>> LockAsync(CancellationToken cancellationToken)
        {
            // Without a timeout, a completed wait means the slot was taken, except when the token
            // is already cancelled and the task completes as Canceled.
            var wait = m_semaphore.WaitAsync(cancellationToken);
            if (wait.Status == System.Threading.Tasks.TaskStatus.RanToCompletion) {
                return m_releaserTrue.Value;
            }

            // ExecuteSynchronously runs this mapping inline as the wait completes. Any status
            // other than RanToCompletion yields the non-owning releaser with false.
            return wait.ContinueWith((t, state) => t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? (Tuple<IDisposable, bool>)state : m_dummyReleaserFalse.Result,
                m_releaserTrue.Value.Result, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// Asynchronously acquires the lock. Returns a disposable that releases the lock when disposed.
        /// </summary>
        /// <returns>A task that returns a releaser that may release the lock when disposed.</returns>
        public Task<IDisposable> LockAsync()
        {
            // This wait cannot time out or be cancelled, so the caller gets a plain IDisposable
            // and no success flag.
            var wait = m_semaphore.WaitAsync();
            if (wait.IsCompleted) {
                return m_releaser.Value;
            }

            return wait.ContinueWith((t, state) => t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? (IDisposable)state : m_dummyReleaser.Result,
                m_releaser.Value.Result, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// Dummy return IDisposable for the false case.
        /// </summary>
        private static readonly Task<IDisposable> m_dummyReleaser = Task.FromResult((IDisposable)new Releaser(null));
        /// <summary>
        /// Dummy return IDisposable for the false case.
        /// </summary>
        private static readonly Task<Tuple<IDisposable, bool>> m_dummyReleaserFalse = Task.FromResult(Tuple.Create((IDisposable)new Releaser(null), false));


        /// <summary>
        /// The releaser.
        /// </summary>
        private sealed class Releaser : IDisposable
        {
            /// <summary>
            /// The instance to release. For <see cref="ATAsyncLock.m_dummyReleaser"/>, this will be <c>null</c>.
            /// </summary>
            private readonly ATAsyncLock m_toRelease;

            /// <summary>
            /// Creates the instance of the <see cref="Releaser"/>.
            /// </summary>
            /// <param name="toRelease">The instance to release</param>
            internal Releaser(ATAsyncLock toRelease)
            {
                m_toRelease = toRelease;
            }

            /// <summary>
            /// Releases a task on an instance of <see cref="ATAsyncLock"/>.
            /// </summary>
            public void Dispose()
            {
                try {
                    // Once the lock is disposed, Release is skipped, so a releaser disposed late
                    // does not touch a disposed semaphore. Any exception from Release is
                    // swallowed.
                    if (m_toRelease != null && !m_toRelease.m_disposed) {
                        m_toRelease.m_semaphore.Release();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// dispose flag
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// <see cref="IDisposable.Dispose"/>
        /// </summary>
        public void Dispose()
        {
            if (m_disposed) {
                return;
            }

            // The flag is set before the semaphore is disposed, so releasers that run afterwards
            // see it and skip Release.
            m_disposed = true;

            m_semaphore.SafeDispose();
        }

    }
}
