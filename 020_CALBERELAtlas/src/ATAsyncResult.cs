/*
 * Implements IAsyncResult for an operation that finishes after a countdown of completion calls,
 * and the subclass adds a typed result. Each SetAsCompleted call decrements a counter. A call that
 * leaves it at or below zero, or any call that passes an exception, moves the state from pending
 * through completing to completed. That call then stores the exception, runs OnCompleted, signals
 * the lazily created wait handle and invokes the callback. EndInvoke blocks on that handle, closes
 * it and rethrows any stored exception, and the generic subclass then returns its stored value.
 * StartAsync and StartTimer start a task and an optional delay, and when the delay expires the
 * virtual HandleTimeout completes the operation with a timeout error.
 */
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas
{
    //------------------------ ATAsyncResult<TResult> -------------------------------------------------
    public class ATAsyncResult<TResult> : ATAsyncResultVoid
    {
        /// <summary>
        /// SetAsCompleted writes this before the base completes the operation, and EndInvoke reads
        /// it after completion; both take the same lock.
        /// </summary>
        private TResult m_result = default(TResult);

        //--- Constructor ----------------------------------
        public ATAsyncResult(string a_function, AsyncCallback a_asyncCallback, object a_state)
            : base(a_function, a_asyncCallback, a_state)
        {
        }

        //--- ValidateEndFunction ---------------------------
        public new static ATAsyncResult<TResult> ValidateEndFunction(string a_function, IAsyncResult a_result)
        {
            // The base checks the type and the Function name; this cast then throws
            // InvalidCastException if the handle is a plain ATAsyncResultVoid or was built with
            // another TResult.
            return (ATAsyncResult<TResult>)ATAsyncResultVoid.ValidateEndFunction(a_function, a_result);
        }

        //--- SetAsCompleted ----------------------------------------
        public bool SetAsCompleted(Exception a_exception, TResult a_result, bool a_completedSynchronously, bool a_throw = true)
        {
            // Forwards with the timeout flag off.
            return SetAsCompleted(a_exception, a_result, a_completedSynchronously, false, a_throw);
        }

        //--- SetAsCompleted ----------------------------------------
        public bool SetAsCompleted(Exception a_exception, TResult a_result, bool a_completedSynchronously, bool a_completedWithTimeout, bool a_throw = true)
        {
            lock (this)
            {
                // The value is stored before the base decides whether this call completes the
                // operation, so a call that returns false (parts still pending, or a repeated
                // completion) still replaces it.
                m_result = a_result;
            }
            return base.SetAsCompleted(a_exception, a_completedSynchronously, a_completedWithTimeout, a_throw);
        }

        //-------- EndInvoke  ------------------------
        public new TResult EndInvoke()
        {
            // Waits for completion and rethrows a stored exception, in which case no result is
            // returned.
            base.EndInvoke();
            lock (this)
            {
                return m_result;
            }
        }
    }

    //----------------------- ATAsyncResult -------------------------------------------------
    public class ATAsyncResultVoid : IAsyncResult
    {
        private readonly AsyncCallback m_AsyncCallback;
        private readonly Object m_AsyncState;
        /// <summary>
        /// Lifecycle: pending, then completing while one caller publishes the outcome, then one of
        /// the two completed states.
        /// </summary>
        private const int c_StatePending = 0;
        private const int c_StateCompletedSynchronously = 1;
        private const int c_StateCompletedAsynchronously = 2;
        private const int c_StateCompleting = 3;
        private int m_CompletedState = c_StatePending;
        private ManualResetEvent m_AsyncWaitHandle;
        private Exception m_exception = null;

        /// <summary>
        /// Remaining completion calls; decremented on every SetAsCompleted and can go below zero
        /// once the operation is done.
        /// </summary>
        private int    m_asyncCount = 1;
        private int    m_tickCountStarted = 0;
        /// <summary>
        /// Timeout in milliseconds, zero while no timer has been started; StartTimer uses it as a
        /// once-only guard and HandleTimeout puts it in the message.
        /// </summary>
        private double m_timeout = 0;

        public readonly string Function;

        //-------- ATAsyncResultNoResult  ------------------------
        public ATAsyncResultVoid(string a_function, AsyncCallback a_asyncCallback, object a_state)
            : this(a_function, a_asyncCallback, a_state, 1)
        {
        }

        //-------- ATAsyncResultNoResult  ------------------------
        public ATAsyncResultVoid(string a_function, AsyncCallback a_asyncCallback, object a_state, int a_asyncCount)
        {
            // Zero is accepted and completes the operation at once; only negative counts are
            // rejected.
            if (a_asyncCount < 0)
            {
                throw new ArgumentOutOfRangeException("ATAsyncResultNoResult: Count should be >= 1", "a_asyncCount");
            }
            Function = a_function;
            m_AsyncCallback = a_asyncCallback;
            m_AsyncState = a_state;

            m_asyncCount = a_asyncCount;
            // AsyncCount keeps the initial count, while m_asyncCount is the one that counts down.
            AsyncCount = m_asyncCount;
            CompletedWithTimeout = false;
            if (AsyncCount == 0)
            {
                // With nothing to wait for, the operation completes synchronously here, so
                // IsCompleted and CompletedSynchronously are true right after construction.
                SetAsCompleted(null, true, false);
            }
        }

        public static ATAsyncResultVoid ValidateEndFunction(string a_function, IAsyncResult a_result)
        {
            // Rejects handles of another type, or handles begun for another function name;
            // String.Equals compares the names ordinally and case-sensitively.
            if (!(a_result is ATAsyncResultVoid) || !String.Equals(a_function, ((ATAsyncResultVoid)a_result).Function))
            {
                throw new ArgumentException("ATAsyncResultNoResult: Invalid IAsyncResult for this function", "a_result");
            }
            return (ATAsyncResultVoid)a_result;
        }
        //-------- AsyncCount ------------------------
        public int AsyncCount { get; private set; }
        
        public bool CompletedWithTimeout { get; private set; }

        public bool CompletedWithError { get { return m_exception != null; } }

        //-------- SetAsCompleted  ------------------------
        public bool SetAsCompleted(Exception a_exception, bool a_completedSynchronously,  bool a_throw = true )
        {
            // True maps to a count of one and marks the completion as synchronous; false maps to
            // zero.
            return SetAsCompleted(a_exception, a_completedSynchronously ? 1 : 0, false, a_throw);
        }

        //-------- SetAsCompleted  ------------------------
        public bool SetAsCompleted(Exception a_exception, bool a_completedSynchronously,  bool a_completedWithTimeout, bool a_throw = true)
        {
            return SetAsCompleted(a_exception, a_completedSynchronously ? 1 : 0 ,a_completedWithTimeout, a_throw);
        }

        //-------- SetAsCompleted  ------------------------
        public bool SetAsCompleted(Exception a_exception, int a_completedSynchronouslyCount, bool a_completedWithTimeout, bool a_throw = true)
        {
            try
            {
                // Example: with AsyncCount 3 and one call per part, the first two calls leave the
                // counter at 2 and 1 and return false; the third brings it to 0 and completes.
                int remaining = a_completedSynchronouslyCount;
                do
                {
                    // The do-while decrements at least once, even for a count of zero, and returns
                    // false as soon as the counter stays above zero with no error; a non-null
                    // exception completes at once.
                    if (Interlocked.Decrement(ref m_asyncCount) > 0 && a_exception == null)
                    {
                        return false;
                    }
                    remaining--;
                } while (remaining > 0);

                // Only the first caller to get here moves the state from pending to completing;
                // every later caller sees another state.
                int prevState = Interlocked.CompareExchange(ref m_CompletedState, c_StateCompleting, c_StatePending);
                if (prevState != c_StatePending)
                {
                    // With several parts, more than one caller can reach this point (e.g. after an
                    // early error), so the extra completions return false without throwing.
                    if (AsyncCount > 1)
                    {
                        return false;
                    }
                    if (a_throw)
                    {
                        // The outer catch catches this and rethrows it, because a_throw is true.
                        throw new InvalidOperationException("ATAsyncResultNoResult: You can set a result only once");
                    }
                    return false;
                }

                // Set the event completion state.
                ResetTimer();
                // The exception is stored before the final state is published, so a thread that
                // sees IsCompleted as true also sees it.
                m_exception = a_exception;
                // The timeout flag is kept only when there is an error.
                CompletedWithTimeout = a_completedWithTimeout && m_exception != null;
                // A count of zero, as HandleTimeout and StartAsync failures pass, marks the
                // completion as asynchronous.
                Interlocked.Exchange(ref m_CompletedState, a_completedSynchronouslyCount > 0 ? c_StateCompletedSynchronously : c_StateCompletedAsynchronously);

                // Subclass hook, run before waiters are released and before the callback.
                OnCompleted();

                // If the event exists, set it.
                if (m_AsyncWaitHandle != null)
                {
                    // The handle may still be null here; the AsyncWaitHandle getter handles that
                    // case by checking IsCompleted again after it publishes a new event.
                    m_AsyncWaitHandle.Set();
                }

                // If a callback method was provided, call it.
                try
                {
                    if (m_AsyncCallback != null)
                    {
                        // Exceptions from the callback are swallowed so they can't turn a finished
                        // completion into a failure.
                        m_AsyncCallback(this);
                    }
                }
                catch
                {
                    // we ignore all exceptions from callback
                }
                return true;
            }
            catch
            {
                // With a_throw false, any failure, including the duplicate-completion error,
                // yields false.
                if (a_throw)
                {
                    throw;
                }
            }
            return false;
        }

        //-------- EndInvoke  ------------------------
        public void EndInvoke()
        {
            // If this thread created an operation, wait for it to complete.
            if (!IsCompleted)
            {
                // The getter creates the event on demand, so a waiter that arrives early still
                // blocks until SetAsCompleted sets it.
                AsyncWaitHandle.WaitOne();
            }
            // Operation is done: reset the wait handle.
            ResetWait();

            if (m_exception != null)
            {
                // A stored exception is thrown again on each EndInvoke call.
                throw m_exception;
            }
        }

        //-------- StartAsync  ------------------------
        public async void StartAsync( Task a_task, Action a_actionFailed, TimeSpan? a_timeout = null)
        {
            try
            {
                m_tickCountStarted = Environment.TickCount;
                if (a_timeout != null)
                {
                    // The timer starts before the task, so the timeout also covers starting it.
                    StartTimer(a_timeout.Value);
                }

                // The task must not have been started yet; Task.Start throws otherwise, and the
                // catch below turns that into a failed completion.
                a_task.Start();
                // Success does not complete the operation here; this method completes it only when
                // an exception reaches it.
                await a_task.ContinueWithThreadPool(false);
            }
            catch (Exception e)
            {
                // a_throw is false, so an operation that is already complete causes no exception
                // to escape this async void method.
                SetAsCompleted(e, false, false);
                if (a_actionFailed != null)
                {
                    try
                    {
                        // Failures in the caller's handler are ignored.
                        a_actionFailed();
                    }
                    catch
                    {
                    }
                }
            }
        }

        //--- StartTimer ------------------------------------
        public void StartTimer(TimeSpan a_timeout)
        {
            // An operation that is already complete starts no timer.
            if (!IsCompleted)
            {
                // A zero timeout leaves m_timeout at 0 and so does not block a later call; any
                // other value makes a second call throw.
                if (Interlocked.CompareExchange(ref m_timeout, a_timeout.TotalMilliseconds, 0) != 0)
                {
                    throw new InvalidOperationException("ATAsyncResultNoResult: You can start timer only once");
                }

                // When the delay ends, DoTimeout checks for completion before timing out.
                Task.Delay(a_timeout).ContinueWith(DoTimeout);
            }
        }

        //----- HandleTimeout ------------------------
        public virtual void HandleTimeout()
        {
            // Because an exception is passed, count zero does not wait on the countdown; a_throw
            // false makes this return false if another caller has already completed the operation.
            SetAsCompleted(new ApplicationException(string.Format("ATAsyncResultNoResult: Timeout after {0} ms while calling function '{1}'", m_timeout, Function ?? "?")), 0, true, false);
        }

        //--- DoTimeout ---------------------------------
        private void DoTimeout(Task a_task)
        {
            try
            {
                // If the operation finished first, the timeout is skipped; a completion racing
                // with this check is settled by the state exchange in SetAsCompleted.
                if (!IsCompleted)
                {
                    HandleTimeout();
                }
            }
            catch
            {
                // we ignore all exceptions
            }
        }

        //--------------------------------------------------
        protected void ResetTimer()
        {
        }

        protected void ResetWait()
        {
            // We're done with the wait handle.  If it has been allocated, 
            // close it, and sets the reference to null.
            try
            {
                if (m_AsyncWaitHandle != null)
                {
                    m_AsyncWaitHandle.Close();
                    m_AsyncWaitHandle = null;
                }
            }
            catch
            {
                // we ignore all exceptions
            }
        }

        //---------------------------------------------------------
        protected virtual void OnCompleted()
        {

        }

        //---------------------------------------------------------
        public override string ToString()
        {
            return String.Format("ATAsyncResult({0})", Function);
        }

        //---------------------------------------------------------
        #region Implementation of IAsyncResult

        public object AsyncState { get { return m_AsyncState; } }

        /// <summary>
        /// True only after a completion with a non-zero count, e.g. the constructor with count zero
        /// or SetAsCompleted with the synchronous flag.
        /// </summary>
        public bool CompletedSynchronously { get { return Thread.VolatileRead(ref m_CompletedState) == c_StateCompletedSynchronously; } }

        public WaitHandle AsyncWaitHandle
        {
            // The event is created lazily, and the compare-exchange below makes every caller get
            // one shared instance.
            get
            {
                // If the event doesn't exist, create it.
                if (m_AsyncWaitHandle == null)
                {
                    // Find out if the operation is done.
                    Boolean done = IsCompleted;

                    // Create the event, in the unsignaled state.
                    ManualResetEvent mr = new ManualResetEvent(done);

                    // If another thread created the event, dispose of the one 
                    // created by this thread. Otherwise check whether the
                    // operation is done and, if it is, set the event.
                    if (Interlocked.CompareExchange(ref m_AsyncWaitHandle, mr, null) != null)
                    {
                        // Another thread created this object's event; dispose 
                        // the event we just created.
                        mr.Close();
                    }
                    else
                    {
                        if (!done && IsCompleted)
                        {
                            // If the operation wasn't done when we created
                            // the event but now it is done, set the event.
                            m_AsyncWaitHandle.Set();
                        }
                    }
                }
                // Return the event to the caller.
                return m_AsyncWaitHandle;
            }
        }

        /// <summary>
        /// The completing state counts as not done, so waiters don't proceed before the exception
        /// and final state are published.
        /// </summary>
        public Boolean IsCompleted { get { int state = Thread.VolatileRead(ref m_CompletedState); return state != c_StatePending && state != c_StateCompleting; } }
        #endregion // Implementation of IAsyncResult
    }
}
