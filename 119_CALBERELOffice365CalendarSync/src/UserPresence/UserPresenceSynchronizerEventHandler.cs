/*
 * Keeps at most one UserPresenceClient, created on demand, and decides when it is opened and
 * dropped. OnSendData records the UTC time of each call and gets or creates the client under
 * m_lock. It then sends the appointment list outside the lock and closes the client after a failed
 * send, so the next call reconnects. OnTimeoutNotification disposes the client once no send has
 * arrived within SendDataTimeout. After Dispose both entry points return false.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;


namespace CALBEREL.Office365.CalendarSync.UserPresence
{
    internal class UserPresenceSynchronizerEventHandler
    {
        private readonly IATLog m_logger;
        private UserPresenceClient m_client;
        /// <summary>
        /// UTC time of the latest OnSendData call, null payloads included. Because it starts at
        /// construction time, the idle timeout counts from creation.
        /// </summary>
        private DateTime m_dtLastSend;

        public readonly TimeSpan SendDataTimeout = new TimeSpan(0, 4, 0);
        private readonly object m_lock = new object();
        private bool m_isActive = true;

        public UserPresenceSynchronizerEventHandler(IATLog a_log = null)
        {
            m_logger = a_log;
            if (m_logger == null) { m_logger = Log.Office365CalendarSync; }
            m_dtLastSend = DateTime.UtcNow;
        }

        public void Dispose()
        {
            m_isActive = false;
            closeClientSafe(ref m_client);
        }

        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// A null list only refreshes the last-send time and returns true without connecting, so it
        /// keeps an open client alive.
        /// </summary>
        public bool OnSendData(CalendarAppointmentListData a_appointmentList)
        {
            if (!m_isActive) { return false; }

            if (a_appointmentList == null)
            {
                lock (m_lock)
                {
                    this.m_dtLastSend = DateTime.UtcNow;
                }
                return true;
            }

            UserPresenceClient client;
            lock (m_lock)
            {
                this.m_dtLastSend = DateTime.UtcNow;
                // Creating inside the lock means two concurrent senders share one client instead
                // of each opening a connection.
                client = createClientIfNecessary();
            }
            if (client == null) { return false; }

            var succeeded = false;
            try
            {
                // UpdateAppointments returns false on its own errors; that value or an exception
                // closes the client.
                succeeded = client.UpdateAppointments(a_appointmentList);
            }
            catch (Exception eX)
            {
                Logger.ERROR(eX);
            }
            if (!succeeded)
            {
                // The client is dropped after a failure so the next send reconnects.
                closeClientSynced();
                return false;
            }

            return succeeded;
        }

        public bool OnTimeoutNotification(object objArg)
        {
            if (!m_isActive) { return false; }

            lock (m_lock)
            {
                if (m_client == null) { return true; }
                // The comparison is strict. With the last send at 10:00:00 and the four-minute
                // timeout, a check at 10:04:00 keeps the client and one at 10:04:01 closes it.
                if (hasSendDataTimedOutUtc(SendDataTimeout))
                {
                    closeClientSafe(ref m_client);
                }
            }
            return true;
        }

        private void closeClientSynced()
        {
            lock (m_lock)
            {
                if (m_client == null) { return; }
                closeClientSafe(ref m_client);
            }
        }

        /// <summary>
        /// Expects the caller to hold m_lock. Returns the existing client, a newly opened one, or
        /// null when opening failed or threw.
        /// </summary>
        private UserPresenceClient createClientIfNecessary()
        {
            try
            {
                if (m_client != null) { return m_client; }

                var oNewClient = createClient(Logger);
                if (oNewClient == null)
                {
                    return null;
                }

                m_client = oNewClient;
                return m_client;
            }
            catch (Exception eX)
            {
                Logger.ERROR(eX);
            }
            return null;
        }

        private static UserPresenceClient createClient(IATLog a_logger)
        {
            var newClient = new UserPresenceClient(a_logger);
            // A client that fails to open is disposed here, so createClientIfNecessary never
            // stores an unopened client.
            if (!newClient.Open())
            {
                newClient.Dispose();
                return null;
            }
            return newClient;
        }

        private static void closeClientSafe(ref UserPresenceClient a_client)
        {
            var client = a_client;
            a_client = null;
            try
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }
            catch { }
        }

        private bool hasSendDataTimedOutUtc(TimeSpan a_span)
        {
            DateTime dtNow = DateTime.UtcNow;
            DateTime dtMax = this.m_dtLastSend + a_span;
            if (dtNow > dtMax) { return true; }

            return false;
        }

        private IATLog Logger { get { return m_logger ?? Log.Office365CalendarSync; } }
    }
}
