/*
 * Wraps the release handle of a media lock and traces how long the wait took and, on disposal, how
 * long the lock was held before release.
 */
using System;
using CALBEREL.Atlas.Log;
using System.Diagnostics;

namespace CALBEREL.XPhone.Model
{
    internal class MediaLockObject : IDisposable
    {
        private readonly IDisposable m_unlock = null;
        private readonly string m_logContext = null;
        private readonly Stopwatch m_timer = null;

        public MediaLockObject(IDisposable a_unlock, bool a_locked, Stopwatch a_timer, string a_logContext = null)
        {
            m_unlock = a_unlock ?? throw new ArgumentNullException(nameof(a_unlock));
            m_logContext = a_logContext;
            // Without a stopwatch, a new one is started here, so the logged times count from
            // construction.
            m_timer = a_timer ?? Stopwatch.StartNew();

            // a_locked only selects the trace text. Disposing still calls the release handle in
            // both cases.
            if (a_locked)
                XPLog.Conversation.TRACE(() => string.Format("MediaLock({0}) locked after {1} ms", a_logContext, m_timer.ElapsedMilliseconds));
            else
                XPLog.Conversation.TRACE(() => string.Format("MediaLock({0}) timeout after {1} ms", a_logContext, m_timer.ElapsedMilliseconds));
        }

        public void Dispose()
        {
            m_unlock.Dispose();

            XPLog.Conversation.TRACE(() => string.Format("MediaLock({0}) released after {1} ms", m_logContext, m_timer.ElapsedMilliseconds));
            // The timer is stopped only after the release and its trace.
            m_timer.Stop();
        }
    }
}
