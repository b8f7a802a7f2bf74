/*
 * Wraps System.Threading.Timer so that due times of int.MaxValue milliseconds or more can be
 * scheduled. Such a due time is consumed in chunks of a configurable delay by an inner timer whose
 * callback, OnTimerElapsedCallback, re-arms itself until the remainder fits and then runs the user
 * callback. Every constructor records callback, state, due time and period in a TimerArgs backup
 * and then picks the direct or chunked mode with ExceedsMaxValueSafe. The Change overloads update
 * that backup and rebuild or re-arm the timer under m_lock, the same lock the chunked callback
 * holds while it runs.
 */
using System;
using System.Threading;

using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Threading
{
    /// <summary>
    /// A wrapper around <see cref="System.Threading.Timer"/> that also accepts due times exceeding <see cref="int.MaxValue"/> milliseconds.<br/>
    /// Such due times are split into several shorter intervals; the callbacks of the wrapped-up timer are synchronized.
    /// </summary>
    public class ATTimer:
        IDisposable
    {
        #region Definitions

        /// <summary>
        /// Guards m_timer and m_timerArgs. It is held by every Change overload and by
        /// OnTimerElapsedCallback, including while the user callback runs in chunked mode, so a
        /// Change waits for that callback to finish.
        /// </summary>
        private readonly object m_lock = new object();


        /// <summary>
        /// The default time in hours that the <see cref="System.Threading.Timer"/> pauses between callbacks in hours. <br/>
        /// The default value is <see cref="DefaultDelayInHours"/>
        /// </summary>
        public const int DefaultDelayInHours = 24;

        /// <summary>
        /// The time in hours that the <see cref="System.Threading.Timer"/> pauses between callbacks in hours. <br/>
        /// The default value is 24 hours and must be between 4 and 148 hours (6 days 4 hours == <see cref="MaxDelayInHours"/>).
        /// </summary>
        private readonly int m_delayInHours = DefaultDelayInHours;


        /// <summary>
        /// The maximum delay in hours that the <see cref="System.Threading.Timer" /> pauses between callbacks in hours. <br/>
        /// This value is 6 days and 4 hours (148h)
        /// </summary>
        public const int MaxDelayInHours = 148;

        /// <summary>
        /// The minimum delay in hours that the <see cref="System.Threading.Timer" /> pauses between callbacks in hours. <br/>
        /// This value is 4 hours
        /// </summary>
        private const int MinDelayInHours = 4;


        /// <summary>
        /// The time in milliseconds that the <see cref="System.Threading.Timer"/> pauses between callbacks. <br/>
        /// The default value is 24 hours and must be between 4 and 148 hours (6 days 4 hours == <see cref="MaxDelayInHours"/>). 
        /// </summary>
        private readonly long m_delayInMillisecs = 86400000L;


        /// <summary>
        /// The minimum value of the <see cref="ChangeTimerCallbackArgs.DueTimeLeft"/> to stop the internal <see cref="System.Threading.Timer"/>. <see cref="System.Threading.Timer.Change(long, long)"/> does not accepts negative values.
        /// </summary>
        private const long MinMilliseconds = 1000;

        private const int MaxValue = int.MaxValue;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ATTimer"/> class.
        /// </summary>
        public ATTimer(TimerCallback a_callback, IATLog a_log = null)
        {
            this.Log = a_log.Verify();

            // The backup records -1/-1, and Timer(callback) starts disarmed, so nothing fires
            // until Change is called. changeTimer then finds m_timerArgs null and m_timer set, and
            // re-arms this same Timer.
            m_timerConstructorArgs = createBackup(a_callback, null, -1, -1);
            m_timer = new Timer(a_callback);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ATTimer"/> class.
        /// </summary>
        public ATTimer(TimerCallback a_callback, Object a_state, int a_dueTime, int a_period, IATLog a_log = null, int? a_delayInHours = null):
            this(a_callback, a_state, (long)a_dueTime, (long)a_period, a_log, a_delayInHours)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ATTimer"/> class.
        /// <para>The dueTime and period parameter are specified as long integer value in milliseconds.</para>
        /// </summary>
        public ATTimer(TimerCallback a_callback, Object a_state, long a_dueTime, long a_period, IATLog a_log = null, int? a_delayInHours = null)
        {
            this.Log = a_log.Verify();

            // Out-of-range delays fall back to 24 hours. The delay is fixed for the life of the
            // instance because both fields are readonly.
            m_delayInHours = getDelayInHours(a_delayInHours);
            m_delayInMillisecs = getDelayInMillisecs(m_delayInHours);

            m_timerConstructorArgs = createBackup(a_callback, a_state, a_dueTime, a_period);

            // Due times of int.MaxValue ms (about 24.8 days) or more take the chunked path.
            // Shorter ones get a plain Timer and leave m_timerArgs null, which changeTimer later
            // uses to tell the two modes apart.
            if (ExceedsMaxValueSafe(a_dueTime))
            {
                setWrappedUpTimer(a_callback, a_state, a_dueTime, a_period);
                return;
            }

            m_timer = new Timer(a_callback, a_state, a_dueTime, a_period);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ATTimer"/> class.
        /// </summary>
        public ATTimer(TimerCallback a_callback, Object a_state, TimeSpan a_dueTime, TimeSpan a_period, IATLog a_log = null, int? a_delayInHours = null)
        {
            this.Log = a_log.Verify();

            m_delayInHours = getDelayInHours(a_delayInHours);
            m_delayInMillisecs = getDelayInMillisecs(m_delayInHours);
            
            // The TimeSpans are reduced to whole milliseconds for the backup and the mode check,
            // while the direct Timer still receives the original TimeSpans.
            var ms_dueTime = getTotalMilliseconds(a_dueTime);
            var ms_period = getTotalMilliseconds(a_period);

            m_timerConstructorArgs = createBackup(a_callback, a_state, ms_dueTime, ms_period);

            if (ExceedsMaxValueSafe(ms_dueTime))
            {
                setWrappedUpTimer(a_callback, a_state, ms_dueTime, ms_period);
                return;
            }

            m_timer = new Timer(a_callback, a_state, a_dueTime, a_period);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ATTimer"/> class.
        /// </summary>
        public ATTimer(TimerCallback a_callback, Object a_state, uint a_dueTime, uint a_period, IATLog a_log = null, int? a_delayInHours = null)
        {
            this.Log = a_log.Verify();

            m_delayInHours = getDelayInHours(a_delayInHours);
            m_delayInMillisecs = getDelayInMillisecs(m_delayInHours);

            // The uint values widen to long without loss and go through the same int.MaxValue
            // check as the other overloads.
            m_timerConstructorArgs = createBackup(a_callback, a_state, a_dueTime, a_period);

            if (ExceedsMaxValueSafe(a_dueTime))
            {
                setWrappedUpTimer(a_callback, a_state, a_dueTime, a_period);
                return;
            }

            m_timer = new Timer(a_callback, a_state, a_dueTime, a_period);
        }

        #endregion


        #region Properties

        /// <summary>
        /// The log instance working for this <see cref="ATTimer"/>
        /// </summary>
        private readonly IATLog Log;


        /// <summary>
        /// Holds the latest requested callback, state, due time and period. It is created once and
        /// overwritten in place by every Change.
        /// </summary>
        private readonly TimerArgs m_timerConstructorArgs;
        /// <summary>
        /// Set only while chunked mode is active. It is also the state object of the inner timer
        /// and carries the part of the due time not yet scheduled.
        /// </summary>
        private ChangeTimerCallbackArgs m_timerArgs;
        /// <summary>
        /// The single live inner Timer. changeTimer and setWrappedUpTimer replace it, and Dispose
        /// clears it.
        /// </summary>
        private Timer m_timer;

        #endregion


        #region Methods

        /// <summary>
        /// All Change overloads share this shape. changeTimer runs under m_lock, and any exception
        /// it caught is rethrown only after the lock is released. False is returned only when
        /// re-arming the existing direct Timer reported false.
        /// </summary>
        public bool Change(int dueTime, int a_period)
        {
            Exception exToThrow = null;

            lock (m_lock)
            {
                var resultChangeTimer = changeTimer(dueTime, a_period);
                if (resultChangeTimer.success)
                    return true;

                exToThrow = resultChangeTimer.ex;
            }

            if (exToThrow != null)
                throw exToThrow;

            return false;
        }


        public bool Change(TimeSpan a_dueTime, TimeSpan a_period)
        {
            // Fractional milliseconds are truncated here, as in the TimeSpan constructor.
            var ms_dueTime = getTotalMilliseconds(a_dueTime);
            var ms_period = getTotalMilliseconds(a_period);

            Exception exToThrow = null;

            lock (m_lock)
            {
                var resultChangeTimer = changeTimer(ms_dueTime, ms_period);
                if (resultChangeTimer.success)
                    return true;

                exToThrow = resultChangeTimer.ex;
            }

            if (exToThrow != null)
                throw exToThrow;

            return false;
        }


        public bool Change(long dueTime, long a_period)
        {
            Exception exToThrow = null;

            lock (m_lock)
            {
                var resultChangeTimer = changeTimer(dueTime, a_period);
                if (resultChangeTimer.success)
                    return true;

                exToThrow = resultChangeTimer.ex;
            }

            if (exToThrow != null)
                throw exToThrow;

            return false;
        }


        public bool Change(uint dueTime, uint a_period)
        {
            Exception exToThrow = null;

            lock (m_lock)
            {
                var resultChangeTimer = changeTimer(dueTime, a_period);
                if (resultChangeTimer.success)
                    return true;

                exToThrow = resultChangeTimer.ex;
            }

            if (exToThrow != null)
                throw exToThrow;

            return false;
        }


        /// <summary>
        /// Releases all resources used by this <see cref="ATTimer"/>.
        /// </summary>
        public void Dispose()
        {
            // The field is nulled before disposal, so a second Dispose does nothing. A later
            // Change finds m_timer null and builds a new Timer.
            disposeSafe(ref m_timer);
        }


        /// <summary>
        /// Method that is called by the internal <see cref="System.Threading.Timer"/> to reset the timer for a new interval.
        /// </summary>
        private void OnTimerElapsedCallback(Object a_object)
        {
            ChangeTimerCallbackArgs args = null;

            lock (m_lock)
            {
                try
                {
                    // setWrappedUpTimer creates the inner timer with m_timerArgs as its state; any
                    // other state ends the tick without calling anything.
                    args = a_object as ChangeTimerCallbackArgs;
                    if (args == null)
                        return;

                    // IsValid is false once DueTimeLeft has been cleared, meaning the final chunk
                    // was already scheduled; the user callback then runs at once. Example with the
                    // 24 h delay and a due time of 3,000,000,000 ms: setWrappedUpTimer schedules
                    // 86,400,000 ms and leaves 2,913,600,000. Each tick takes another 86,400,000
                    // off until the remainder is 2,136,000,000, below int.MaxValue. That remainder
                    // is scheduled whole and cleared, so the following tick calls the user
                    // callback.
                    if (args.IsValid())
                    {
                        long period = args.Period;
                        var nextDueTimeInMillisecs = args.GetNextDueTime(m_delayInMillisecs);

                        // A next step above 1000 ms re-arms the inner timer and returns without
                        // calling the user callback.
                        if (nextDueTimeInMillisecs > MinMilliseconds)
                        {
                            Log.TRACE(() =>
                            {
                                var tsNext = convertMillisecondsSafe(nextDueTimeInMillisecs);
                                return "EvtOnChangeStateTimerElapsed() tsNext(" + tsNext.ToString("d\\.hh\\:mm\\:ss") + ") exceeds int.MaxValue";
                            }, ATLogEventType.Auto, ATLogLevel.Debug, "OnTimerElapsedCallback");

                            m_timer.Change(nextDueTimeInMillisecs, period);
                            return;
                        }

                        // A remainder of 1 to 1000 ms is waited out with Thread.Sleep while m_lock
                        // is held, and the user callback then runs in the same tick.
                        if (nextDueTimeInMillisecs > 0)
                            Thread.Sleep((int)nextDueTimeInMillisecs);
                    }
                }
                catch (Exception ex)
                {
                    // If computing the next step fails, the error is logged and the user callback
                    // is skipped for this tick.
                    Log.ERROR(() => ex, ATLogLevel.Error, "OnTimerElapsedCallback");
                    return;
                }

                try
                {
                    // This runs when args is not valid or the remainder was at most 1000 ms. The
                    // user callback gets the original state while m_lock is held, and its
                    // exceptions are logged rather than passed to the thread pool.
                    object callbackArgs = args.CallbackArgs;
                    args.Callback(callbackArgs);
                }
                catch (Exception ex)
                {
                    Log.ERROR(() => ex, ATLogLevel.Error, "OnTimerElapsedCallback");
                }
            }
        }


        /// <summary>
        /// The boundary is inclusive: exactly int.MaxValue (2,147,483,647 ms) counts as exceeding
        /// and goes to the chunked path. Negative values such as -1 do not.
        /// </summary>
        protected bool ExceedsMaxValueSafe(long a_tsInTotalMilliseconds)
        {
            try
            {
                var ms = a_tsInTotalMilliseconds;
                if (ms >= int.MaxValue)
                    return true;
            }
            catch (Exception ex)
            {
                Log.WARNING(() => ex);
            }

            return false;
        }

        /// <summary>
        /// Null args count as not exceeding, so the direct path is taken.
        /// </summary>
        private bool ExceedsMaxValueSafe(TimerArgs a_args)
        {
            if (a_args == null)
                return false;

            var ts = a_args.DueTime;
            return ExceedsMaxValueSafe(ts);
        }


        /// <summary>
        /// The field is set to null before Dispose is tried, so no reference stays behind even if
        /// Dispose throws. The method returns false only in that case, and true for a field that
        /// was already null.
        /// </summary>
        private static bool disposeSafe(ref Timer a_timer)
        {
            var timer = a_timer;
            a_timer = null;

            if (timer == null)
                return true;

            try
            {
                timer.Dispose();
                return true;
            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// Values outside 4 to 148 are not clamped but replaced by the default; for example, both 2
        /// and 200 give 24.
        /// </summary>
        private static int getDelayInHours(int? a_delayInHours)
        {
            if (!a_delayInHours.HasValue)
                return DefaultDelayInHours;

            try
            {
                int value = a_delayInHours.Value;
                if (value >= MinDelayInHours && value <= MaxDelayInHours)
                    return value;
            }
            catch
            {
                //Do not throw here
            }

            return DefaultDelayInHours;
        }


        /// <summary>
        /// The value is computed in int arithmetic before widening. The largest accepted value, 148
        /// h, gives 532,800,000 ms, which is within int range and below int.MaxValue, so every
        /// chunk fits a single Timer interval. Values under 4 give 14,400,000.
        /// </summary>
        private static long getDelayInMillisecs(int a_delayInHours)
        {
            if (a_delayInHours < MinDelayInHours)
                return MinDelayInHours * 60 * 60 * 1000;

            long tsMilliseconds = a_delayInHours * 60 * 60 * 1000;
            return tsMilliseconds;
        }


        /// <summary>
        /// The cast truncates toward zero: 1.9 ms becomes 1, and -1 ms (Timeout.InfiniteTimeSpan)
        /// stays -1.
        /// </summary>
        private static long getTotalMilliseconds(TimeSpan a_timeSpan)
        {
            var tsMilliseconds = a_timeSpan.TotalMilliseconds;
            long ms = (long) tsMilliseconds;

            return ms;
        }


        /// <summary>
        /// Used only to format the trace message. An out-of-range value shows as 1 ms instead of
        /// throwing inside the log delegate.
        /// </summary>
        private static TimeSpan convertMillisecondsSafe(long a_milliseconds)
        {
            try
            {
                return TimeSpan.FromMilliseconds(a_milliseconds);
            }
            catch
            {
            }

            return new TimeSpan(0, 0, 0, 0, 1);
        }


        private static TimerArgs createBackup(TimerCallback a_callback, object a_state, long a_dueTime, long a_period)
        {
            return new TimerArgs(a_callback, a_state, a_dueTime, a_period);
        }


        /// <summary>
        /// Disposes the current inner timer and drops the chunk state before setWrappedUpTimer
        /// builds new ones.
        /// </summary>
        private void clear()
        {
            disposeSafe(ref m_timer);
            m_timerArgs = null;
        }


        /// <summary>
        /// Returns true only in direct mode with a live Timer, which changeTimer then re-arms with
        /// Timer.Change. In chunked mode this disposes the inner timer and clears m_timerArgs, and
        /// with no timer at all it returns false. In both of those cases a new Timer is built.
        /// </summary>
        private bool clearTimerIfNecessary()
        {
            bool mustBeCreated = false;

            if (m_timerArgs == null)
            {
                if (m_timer != null)
                    mustBeCreated = true;
            }
            else
            {
                disposeSafe(ref m_timer);
                m_timerArgs = null;
            }

            return mustBeCreated;
        }


        /// <summary>
        /// m_timerArgs is both stored and passed as the timer state, so OnTimerElapsedCallback
        /// updates this same object. The first GetNextDueTime call here already takes the first
        /// chunk off DueTimeLeft.
        /// </summary>
        private void setWrappedUpTimer(TimerCallback a_callback, object a_state, long a_dueTime, long a_period)
        {
            m_timerArgs = new ChangeTimerCallbackArgs(a_callback, a_state, a_dueTime, a_period);

            var nextDueTimeInMillisecs = m_timerArgs.GetNextDueTime(m_delayInMillisecs);
            m_timer = new Timer(OnTimerElapsedCallback, m_timerArgs, nextDueTimeInMillisecs, a_period);
        }


        /// <summary>
        /// The backup is changed first and stays changed even if building the timer throws. A due
        /// time of int.MaxValue or more always rebuilds in chunked mode. Otherwise the live direct
        /// Timer is re-armed, or a new direct Timer is created. Exceptions are logged and returned
        /// so that Change can throw them outside the lock.
        /// </summary>
        private (bool success, Exception ex) changeTimer(long a_dueTime, long a_period)
        {
            try
            {
                m_timerConstructorArgs.Change(a_dueTime, a_period);
                var newArgs = m_timerConstructorArgs;
                if (ExceedsMaxValueSafe(newArgs))
                {
                    clear();
                    setWrappedUpTimer(newArgs.Callback, newArgs.CallbackArgs, newArgs.DueTime, newArgs.Period);
                }
                else
                {
                    var mustBeCreated = clearTimerIfNecessary();
                    if (mustBeCreated)
                    {
                        var result = m_timer.Change(newArgs.DueTime, newArgs.Period);
                        return (result, null);
                    }

                    m_timer = new Timer(newArgs.Callback, newArgs.CallbackArgs, newArgs.DueTime, newArgs.Period);
                }

                return (true, null);
            }
            catch (Exception ex)
            {
                Log.ERROR(() => ex);
                return (false, ex);
            }
        }

        #endregion
        
        
        #region Embedded: class ChangeTimerCallbackArgs

        /// <summary>
        /// Holds the per-schedule state for chunked mode: the requested values plus DueTimeLeft,
        /// the part of the due time not yet handed to the inner timer.
        /// </summary>
        private class ChangeTimerCallbackArgs
        {
            public const int MaxValue = int.MaxValue;


            public ChangeTimerCallbackArgs(TimerCallback a_callback, object a_callbackArgs, long a_dueTime, long a_period)
            {
                Callback = a_callback;
                CallbackArgs = a_callbackArgs;
                DueTime = a_dueTime;
                Period = a_period;

                DueTimeLeft = a_dueTime;
            }


            public ChangeTimerCallbackArgs(TimerArgs a_args)
            {
                Callback = a_args.Callback;
                CallbackArgs = a_args.CallbackArgs;
                DueTime = a_args.DueTime;
                Period = a_args.Period;

                DueTimeLeft = DueTime;
            }


            /// <summary>
            /// The copy starts again with DueTimeLeft at the full DueTime and LastCheckUTC unset.
            /// </summary>
            public ChangeTimerCallbackArgs Clone()
            {
                return new ChangeTimerCallbackArgs(Callback, CallbackArgs, DueTime, Period);
            }
            

            public long DueTime { get; }
            public long Period { get; }

            public TimerCallback Callback { get; }
            public object CallbackArgs { get; private set; }


            /// <summary>
            /// Null once the final chunk has been scheduled. IsValid and GetNextDueTime read null
            /// as nothing left to wait for.
            /// </summary>
            public long? DueTimeLeft { get; private set; }
            public DateTime? LastCheckUTC { get; set; }
            

            public void Clear()
            {
                DueTimeLeft = null;
                LastCheckUTC = null;
            }


            /// <summary>
            /// True only while more than 1000 ms remain; for example, 1000 gives false and 1001
            /// gives true.
            /// </summary>
            public bool IsValid()
            {
                if (!DueTimeLeft.HasValue)
                    return false;

                var ms = DueTimeLeft.Value;
                if (ms <= ATTimer.MinMilliseconds)
                    return false;

                return true;
            }


            public long GetNextDueTime(long a_delayInMilliseconds)
            {
                return GetNextDueTime(a_delayInMilliseconds, true);
            }


            /// <summary>
            /// Cases, using the 24 h delay of 86,400,000 ms. No remainder, or one of 0 or less,
            /// returns 0 and clears it. A remainder no larger than the delay, such as 50,000,000,
            /// is returned whole and cleared. A remainder of int.MaxValue or more returns the delay
            /// and, when a_reduceDueTimeLeft is set, keeps the remainder minus the delay; otherwise
            /// DueTimeLeft is left unchanged. Any other remainder, such as 1,000,000,000, is
            /// returned whole and cleared.
            /// </summary>
            public long GetNextDueTime(long a_delayInMilliseconds, bool a_reduceDueTimeLeft)
            {
                try
                {
                    long past = 0;

                    if (!DueTimeLeft.HasValue)
                        return 0;

                    past = DueTimeLeft.Value;
                    if (past <= 0)
                    {
                        DueTimeLeft = null;
                        return 0;
                    }

                    if (a_delayInMilliseconds >= past)
                    {
                        DueTimeLeft = null;
                        return past;
                    }

                    if (ExceedsMaxValueSafe(past))
                    {
                        if (a_reduceDueTimeLeft)
                        {
                            past = past - a_delayInMilliseconds;
                            DueTimeLeft = past;
                        }

                        return a_delayInMilliseconds;
                    }

                    DueTimeLeft = null;
                    return past;
                }
                catch
                {
                    // ignored
                }

                // An exception gives 0, which OnTimerElapsedCallback treats as nothing to wait
                // for, so it runs the user callback.
                return 0;
            }
            

            /// <summary>
            /// Uses the same inclusive int.MaxValue test as the outer method. It is static so the
            /// nested class can call it without an ATTimer instance.
            /// </summary>
            public static bool ExceedsMaxValueSafe(long a_tsInTotalMilliseconds)
            {
                try
                {
                    var ms = a_tsInTotalMilliseconds;
                    if (ms >= int.MaxValue)
                        return true;
                }
                catch (Exception)
                {
                }

                return false;
            }
        }

        #endregion


        #region Embedded: class TimerArgs

        /// <summary>
        /// A mutable record of the latest requested schedule. Change overwrites DueTime and Period,
        /// while Callback and state stay as they were set at construction.
        /// </summary>
        private class TimerArgs
        {
            public TimerArgs(TimerCallback a_callback, Object a_state, long a_dueTime, long a_period)
            {
                Callback = a_callback;
                CallbackArgs = a_state;
                DueTime = a_dueTime;
                Period = a_period;
            }


            public long DueTime { get; private set; }


            public long Period { get; private set; }


            public TimerCallback Callback { get; }


            public object CallbackArgs { get; }
            

            public void Change(long a_dueTime, long a_period)
            {
                DueTime = a_dueTime;
                Period = a_period;
            }

            
            public TimerArgs Clone()
            {
                return new TimerArgs(Callback, CallbackArgs, DueTime, Period);
            }
        }

        #endregion
    }
}
