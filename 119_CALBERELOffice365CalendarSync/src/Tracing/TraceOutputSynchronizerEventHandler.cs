/*
 * Feeds appointment data into a lazily opened TraceOutputClient and closes that client again after
 * a period without data. OnSendData records the time of each call and, under m_lock, creates the
 * client on first use with the default trace directory, then writes outside the lock.
 * OnTimeoutNotification disposes the client once the last data is older than SendDataTimeout, and
 * the next OnSendData opens a new one. After Dispose or Close, both entry points return false.
 */
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Office365.CalendarSync.Tracing {
    // internal: Simply wraps and maps the API. Logging API made visible.
    // OnSendData: To be called upon each single appointment data.

    internal class TraceOutputSynchronizerEventHandler {
        public TraceOutputSynchronizerEventHandler(IATLog a_log = null) {
            m_logger = a_log;
            if (null == m_logger) {
                m_logger = Log.Office365CalendarSync;
            }

            // Starting the clock here makes the idle timeout count from construction until the
            // first data arrives.
            m_dtLastSend = DateTime.UtcNow;
        }

        public void Dispose() {
            m_isActive = false;
            closeClientSafe(ref m_client);
        }

        public void Close() {
            Dispose();
        }

        // This will be called with the collected appointment data
        public bool OnSendData(CalendarAppointmentListData a_appointmentList) {
            if (!m_isActive)
                return false;

            var a = a_appointmentList;
            if (null == a) {
                // fix potential lack of activity record
                lock (m_lock) {
                    m_dtLastSend = DateTime.UtcNow;
                }

                // skip empty/null user data for now
                return true;
            }

            TraceOutputClient client;
            lock (m_lock) {
                m_dtLastSend = DateTime.UtcNow;
                client = createClientIfNecessary();
            }

            if (null == client) {
                return false;
            }

            var bSuccess = false;
            try {
                // The write runs outside the lock so slow disk access does not hold up timeout
                // checks; only an exception marks the call as failed.
                client.UpdateAppointments(a);
                bSuccess = true;
            }
            catch (Exception ex) {
                Logger.ERROR(ex);
                // Dropping the client after an exception makes the next call open a fresh one.
                closeClientSynced();
            }

            return bSuccess;
        }

        public bool OnTimeoutNotification(object objArg) {
            if (!m_isActive) {
                return false;
            }

            lock (m_lock) {
                if (null == m_client)
                    return true;
                // Example: with the last data at 10:00:00 and the four-minute timeout, a
                // notification at 10:04:01 closes the client, while one at 10:03:59 keeps it.
                if (hasSendDataTimedOutUtc(SendDataTimeout)) {
                    closeClientSafe(ref m_client);
                }
            }

            return true;
        }

        private void closeClientSynced() {
            lock (m_lock) {
                if (null == m_client)
                    return;

                closeClientSafe(ref m_client);
            }
        }

        private TraceOutputClient createClientIfNecessary() {
            try {
                if (null != m_client) return m_client;

                var c = createClient(Logger);
                if (null == c) {
                    return null;
                }

                m_client = c;
                return m_client;
            }
            catch (Exception ex) {
                Logger.ERROR(ex);
            }

            return null;
        }

        private static TraceOutputClient createClient(IATLog a_logger) {
            var wrapper = new TraceOutputClient(a_logger);
            // A client whose directory cannot be found or created is discarded, so nothing is
            // cached and the next call tries again.
            if (!wrapper.Open()) {
                wrapper.Dispose();
                return null;
            }

            return wrapper;
        }

        private static void closeClientSafe(ref TraceOutputClient a_client) {
            var c = a_client;
            // Clearing the field before disposal drops the handler's reference even if Dispose
            // throws, and any such error is swallowed.
            a_client = null;

            try {
                if (null != c) {
                    c.Dispose();
                }
            }
            catch {
            }
        }

        private bool hasSendDataTimedOutUtc(TimeSpan a_span) {
            var nowUtc = DateTime.UtcNow;
            var timeoutUtc = m_dtLastSend + a_span;
            if (nowUtc > timeoutUtc) {
                return true;
            }

            return false;
        }

        private IATLog Logger => m_logger ?? Log.Office365CalendarSync;

        public readonly TimeSpan SendDataTimeout = new TimeSpan(0, minutes: 4, 0);

        private readonly IATLog m_logger;
        private readonly object m_lock = new object();
        private TraceOutputClient m_client;
        private DateTime m_dtLastSend;
        private bool m_isActive = true;
    }
}
