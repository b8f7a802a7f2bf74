// Stand-in for the IceLink core library (media engine, not served): futures and promises.
using System;
using System.Threading;

namespace VALMEBEX.IceLink
{
    public enum FutureState
    {
        Pending,
        Successful,
        Failure
    }

    /// <summary>
    /// A result that arrives later. Callbacks given to Then run once it is settled.
    /// </summary>
    public class Future<T>
    {
        private readonly object _Lock = new object();
        private Action1<T> _OnResolve;
        private Action1<Exception> _OnReject;

        public FutureState State { get; private set; }

        public T Result { get; private set; }

        public Exception Exception { get; private set; }

        public Future<T> Then(Action1<T> resolveCallback, Action1<Exception> rejectCallback)
        {
            lock (_Lock)
            {
                if (State == FutureState.Pending)
                {
                    _OnResolve += resolveCallback;
                    _OnReject += rejectCallback;
                    return this;
                }
            }
            if (State == FutureState.Successful)
            {
                resolveCallback?.Invoke(Result);
            }
            else
            {
                rejectCallback?.Invoke(Exception);
            }
            return this;
        }

        public Future<T> Then(Action1<T> resolveCallback)
        {
            return Then(resolveCallback, null);
        }

        /// <summary>
        /// Blocks until the future is settled; returns the result or throws the failure.
        /// </summary>
        public T WaitForPromise()
        {
            lock (_Lock)
            {
                while (State == FutureState.Pending)
                {
                    Monitor.Wait(_Lock);
                }
            }
            if (State == FutureState.Failure)
            {
                throw Exception;
            }
            return Result;
        }

        protected bool Settle(T result, Exception exception)
        {
            Action1<T> onResolve;
            Action1<Exception> onReject;
            lock (_Lock)
            {
                if (State != FutureState.Pending)
                {
                    return false;
                }
                Result = result;
                Exception = exception;
                State = exception == null ? FutureState.Successful : FutureState.Failure;
                onResolve = _OnResolve;
                onReject = _OnReject;
                _OnResolve = null;
                _OnReject = null;
                Monitor.PulseAll(_Lock);
            }
            if (exception == null)
            {
                onResolve?.Invoke(result);
            }
            else
            {
                onReject?.Invoke(exception);
            }
            return true;
        }
    }

    /// <summary>
    /// The settable side of a future.
    /// </summary>
    public class Promise<T> : Future<T>
    {
        public bool Resolve(T result)
        {
            return Settle(result, null);
        }

        public bool Reject(Exception exception)
        {
            return Settle(default(T), exception ?? new Exception("Promise rejected."));
        }

        /// <summary>
        /// Runs the callback now; the future resolves when it returns and rejects when it throws.
        /// </summary>
        public static Future<T> Wrap(Action0 callback)
        {
            var promise = new Promise<T>();
            try
            {
                callback();
                promise.Resolve(default(T));
            }
            catch (Exception ex)
            {
                promise.Reject(ex);
            }
            return promise;
        }

        public static Future<T> ResolveNow(T result)
        {
            var promise = new Promise<T>();
            promise.Resolve(result);
            return promise;
        }

        public static Future<T> RejectNow(Exception exception)
        {
            var promise = new Promise<T>();
            promise.Reject(exception);
            return promise;
        }

        /// <summary>
        /// Runs the callback on the thread pool; the future resolves when it returns and rejects when it throws.
        /// </summary>
        public static Future<T> WrapAsync(Action0 callback)
        {
            var promise = new Promise<T>();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    callback();
                    promise.Resolve(default(T));
                }
                catch (Exception ex)
                {
                    promise.Reject(ex);
                }
            });
            return promise;
        }
    }
}
