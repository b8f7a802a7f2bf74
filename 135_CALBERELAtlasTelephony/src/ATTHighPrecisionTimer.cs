using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony
    {
    /// <summary>
	/// Notification Class for HighPrecisionTimer.
	/// </summary>
    public sealed class ATTHighPrecisionTimer : IDisposable
    {
        /// <summary>
        /// Event für den Tick des Timers
        /// </summary>
        public event EventHandler<TickEventArgs> Tick ;
        /// <summary>
        /// Intervall des Timers in Millisekunden.
        /// </summary>
        public int Interval { get; private set; }

        /// <summary>
        /// 0 means stopped, 1 running, and -1 disposed; Start only runs from 0, so a disposed timer
        /// cannot be restarted.
        /// </summary>
        private int m_started;

        /// <summary>
        /// Incremented on each Start; a loop runs only while it matches the value it was started with.
        /// </summary>
        private int m_generation;

        /// <summary>
        /// Gibt an, ob der Timer läuft.
        /// </summary>
        public bool IsStarted => m_started == 1;

        /// <summary>
        /// TickEventArgs
        /// </summary>
        public class TickEventArgs : EventArgs
        {
            /// <summary>
            /// Duration
            /// </summary>
            public TimeSpan Duration { get; private set; }
            /// <summary>
            /// TotalTicks
            /// </summary>
            public long TotalTicks { get; private set; }

            /// <summary>
            /// Initialisiert eine neue Instanz 
            /// </summary>
            public TickEventArgs(TimeSpan a_totalDuration, long a_totalTicks)
            {
                Duration = a_totalDuration;
                TotalTicks = a_totalTicks;
            }
        }

        /// <summary>
        /// Initialisiert eine neue Instanz 
        /// </summary>
        /// <param name="a_interval">Intervall in Millisekunden</param>
        public ATTHighPrecisionTimer(int a_interval)
        {
            if ( a_interval < 1 ) throw new ArgumentOutOfRangeException(nameof(a_interval));
            Interval = a_interval;
        }

        public void Stop()
        {
            // Only 1 becomes 0, so Stop after Dispose leaves the timer in the disposed state.
            Interlocked.CompareExchange(ref m_started, 0, 1);
        }

        public void Start()
        {
            // This atomic 0-to-1 switch makes a second Start call a no-op while the timer runs.
            if (Interlocked.CompareExchange(ref m_started, 1, 0) != 0) return;
            int generation = Interlocked.Increment(ref m_generation);

            var watch = Stopwatch.StartNew();                                                         
            long durationMs = 0;
            long totalTicks = 0;
            // The first tick is due at one interval after start. Later ticks are scheduled on
            // interval multiples of the same stopwatch, so they do not drift.
            long nextStop = Interval;
            long lastReport = 0;

            // LongRunning gives the loop its own thread, because the loop sleeps and spins for the
            // timer's whole lifetime.
            var task = new Task ( () =>
                {
                    try{
                        // The loop exits within about one 10 ms sleep after Stop or Dispose
                        // changes the flag.
                        while ( Volatile.Read(ref m_started) == 1 && Volatile.Read(ref m_generation) == generation ) {
                            // Next own tick?
                            long nextDelay = nextStop - watch.ElapsedMilliseconds;
                            if ( nextDelay <= 0 ) {
                                // WAKEUP now
                                durationMs  = watch.ElapsedMilliseconds;
                                // The count is derived from elapsed time rather than counted, so
                                // missed ticks show up as jumps. For example, 1005 ms at a 100 ms
                                // interval gives 10.
                                totalTicks  = durationMs / Interval;
                                // Report (alle sec!)
                                if ( (durationMs-lastReport) >= 1000) {
                                    // lastReport is tracked once per second, but nothing else uses
                                    // it.
                                    lastReport = durationMs;
                                }
                                // Event ---
                                ATCSServices.SaveInvoke ( Tick, this, new TickEventArgs(TimeSpan.FromMilliseconds(durationMs), totalTicks ));
                                // NEXT TICK ---
                                nextStop = Interval *  (watch.ElapsedMilliseconds/Interval + 1 );

                            } else if ( nextDelay < 16 ) {
                                // EXACT DELAY in BUSY LOOP
                                while ( watch.ElapsedMilliseconds < nextStop ) {
                                    // Below 16 ms the code spins, because a thread sleep is
                                    // assumed to be about 16 ms coarse and could overshoot the
                                    // deadline.
                                    Thread.SpinWait(1);
                                }
                                continue;
                            }
                                
                            // RELATIVE SLEEP
                            Thread.Sleep( 10 );
                        }
                    } catch {
                    
                    }
                }, TaskCreationOptions.LongRunning );

            task.Start();
        }
        
        public void Dispose()
        {
            // Sets the state to -1 so the loop exits; no resources are released beyond that.
            Interlocked.Exchange(ref m_started, -1);
        }

        /// <summary>
        ///     milliseconds to wait - NotLessThanExact
        /// </summary>
        /// <param name="a_milliseconds"></param>
        public static void Sleep ( int a_milliseconds )
        {
            // Zero or negative values return at once without waiting.
            if ( a_milliseconds <= 0 ) return;

            long currentTicks   = Stopwatch.GetTimestamp();
            // Milliseconds are converted to stopwatch ticks, multiplying before dividing to keep
            // the fractional part. For example, at a 10 MHz frequency, 50 ms is 500000 ticks.
            long endTicks       = currentTicks + Stopwatch.Frequency * a_milliseconds / 1000;
             
            // Formula info
            //       TIMESTAMP to TIME = (1.0 / Frequency)
            //       TIME      to TIMESTAMP = Frequency * TIME
            //
            // 16ms Granularity time for Threads

            // ----------------------------------------
            // 16MS + OPTIMIZE	
            while (a_milliseconds > 16)
            {
			    // Sleeps for all but the last 16 ms, then the spin below hits the exact end. The
			    // loop always breaks after one pass, so it acts as an if.
			    Thread.Sleep( a_milliseconds - 16 );    
                break;
            }

            // Spinning until the end timestamp means the call never returns early, even if the
            // sleep above woke up early.
            while ( Stopwatch.GetTimestamp() < endTicks )
            {
                Thread.SpinWait( 1 );
            }
        }
	}
}
