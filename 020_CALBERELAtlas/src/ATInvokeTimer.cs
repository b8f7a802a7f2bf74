using System;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Misst die Zeit bis zum Dispose und übergibt sich danach an die Aktion a_afterInvoke
    /// </summary>
    public sealed class ATInvokeTimer : IDisposable
    {
        readonly System.Diagnostics.Stopwatch m_watch;
        readonly Action<ATInvokeTimer> m_afterInvoke;
        /// <summary>
        /// This is in milliseconds and is compared against ElapsedMilliseconds. A value of 0 or
        /// less means the callback always runs.
        /// </summary>
        readonly Int64 m_afterInvokeMinTime;

        /// <summary>
        /// Neuen InvokeTimer errichten
        /// </summary>
        /// <param name="a_afterInvoke">Zeitmesungsergebnisse verwenden um z.B. ins ebenfalls mithin übergebende Log zu schreiben</param>
        /// <param name="a_afterInvokeMinTime">Nur weitergeben, sofern die Gesamtinvokezeiten eine Mindestzeit überschreitet. Dann wird für alle Prozesse, die dieses minimum nicht überschreiten keine weiteres Aktion abgesetzt</param>
        public ATInvokeTimer(Action<ATInvokeTimer> a_afterInvoke = null, Int64 a_afterInvokeMinTime = 0) {
            // Timing starts at construction and ends at Dispose.
            this.m_watch = System.Diagnostics.Stopwatch.StartNew();
            this.m_afterInvoke = a_afterInvoke;
            this.m_afterInvokeMinTime = a_afterInvokeMinTime;
        }

        /// <summary>
        /// Neuen InvokeTimer errichten
        /// </summary>
        /// <param name="a_afterInvoke">Zeitmesungsergebnisse verwenden um z.B. ins ebenfalls mithin übergebende Log zu schreiben</param>
        /// <param name="a_afterInvokeMinTime">Nur weitergeben, sofern die Gesamtinvokezeiten eine Mindestzeit überschreitet. Dann wird für alle Prozesse, die dieses minimum nicht überschreiten keine weiteres Aktion abgesetzt</param>
        public ATInvokeTimer(Action<ATInvokeTimer> a_afterInvoke, TimeSpan a_afterInvokeMinTime) {
            this.m_watch = System.Diagnostics.Stopwatch.StartNew();
            this.m_afterInvoke = a_afterInvoke;
            // TotalMilliseconds is truncated, e.g. 1.9 ms becomes 1.
            this.m_afterInvokeMinTime = (long)a_afterInvokeMinTime.TotalMilliseconds;
        }

        /// <summary>
        /// Blick auf die vergangene Zeit
        /// </summary>
        public TimeSpan Elapsed { get { return this.m_watch.Elapsed; } }

        /// <summary>
        /// Blick auf die vergangene Zeit in Millisekunden
        /// </summary>
        public Int64 ElapsedMilliseconds { get { return this.m_watch.ElapsedMilliseconds; } }

        /// <summary>Dispose</summary>
        public void Dispose() {
            // Stopped before the callback, so the callback reads a fixed elapsed time that
            // excludes its own run.
            this.m_watch.Stop();
            // e.g. with a minimum of 100 and 99 ms elapsed, there is no callback. Callback
            // exceptions are swallowed, and a second Dispose runs the callback again.
            try { if (this.m_afterInvokeMinTime <= 0 || this.ElapsedMilliseconds >= this.m_afterInvokeMinTime) { if (this.m_afterInvoke != null) { this.m_afterInvoke(this); } } } catch { }
        }
    }
}
