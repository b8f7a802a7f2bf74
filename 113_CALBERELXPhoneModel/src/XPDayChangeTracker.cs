/*
 * Raises DayChanged once per UTC day, about 30 seconds after each UTC midnight, from a
 * long-running background task. Start creates a cancellation source and launches the loop. Each
 * pass waits until the next midnight, raises the event unless cancelled, then calls itself again
 * for the following day. Stop and Dispose cancel the shared source, which ends the pending delay
 * and the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XPhone.Model
{
    internal sealed class XPDayChangeTracker : IDisposable
    {
        #region Fields

        CancellationTokenSource m_cancelTokenSource;
        /// <summary>
        /// The token is kept in its own field so the loop can still read the cancelled state after
        /// CancelTask has disposed and cleared the source.
        /// </summary>
        CancellationToken m_cancelToken;

        #endregion Fields

        #region CALBEREL.XPhone.Model.XPDayChangeTracker Members

        internal event EventHandler DayChanged;

        #endregion CALBEREL.XPhone.Model.XPDayChangeTracker Members

        #region Methods

        public void Start()
        {
            CreateAndStartTask();
        }

        public void Stop()
        {
            CancelTask();
        }

        #region Private

        private void CreateAndStartTask()
        {
            try
            {
                m_cancelTokenSource = new CancellationTokenSource();
                m_cancelToken = m_cancelTokenSource.Token;

                // If cancellation comes before the task is scheduled, the token keeps it from
                // running. The returned task is not awaited, so the loop catches and logs its own
                // exceptions.
                Task.Factory.StartNew(a_param => DoMidnightRefreshAsync(), null, m_cancelToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
            catch (Exception e)
            {
                XPLog.Journal.TRACE(e);
                // Ignore..
            }
        }

        private void CancelTask()
        {
            if (m_cancelTokenSource == null)
                return;

            m_cancelTokenSource.Cancel();
            m_cancelTokenSource.Dispose();
            m_cancelTokenSource = null;
        }

        private async Task DoMidnightRefreshAsync()
        {
            try
            {
                await Task.Delay(GetTimeToMidnight(), m_cancelTokenSource.Token).ContinueWithThreadPool(false);

                if (m_cancelToken.IsCancellationRequested == false)
                    DayChanged.SaveInvoke(this, EventArgs.Empty);
            }
            catch (TaskCanceledException)
            {
                XPLog.Journal.TRACE("XPDayChangeTracker was canceled!");
                // Ignore...
            }
            catch (Exception e)
            {
                XPLog.Journal.TRACE(e);
                // Ignore..
            }

            if (m_cancelToken.IsCancellationRequested == false)
                await DoMidnightRefreshAsync().ContinueWithThreadPool(false);
        }

        private TimeSpan GetTimeToMidnight()
        {
            var midnight = DateTime.UtcNow.Date.AddDays(1);
            var timeToMidnight = midnight - DateTime.UtcNow;

            // Example: at 23:59:00 UTC the gap is 60 s, and adding 30 s gives a 90 s wait. The
            // event therefore fires at 00:00:30 of the new UTC date rather than at the boundary
            // itself.
            timeToMidnight = timeToMidnight.Add(TimeSpan.FromSeconds(30));

            return timeToMidnight;
        }
        #endregion Private
        #endregion Methods

        #region System.IDisposable Impl.

        public void Dispose()
        {
            CancelTask();
        }
        #endregion System.IDisposable Impl.
    }
}
