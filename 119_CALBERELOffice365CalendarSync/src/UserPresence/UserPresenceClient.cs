/*
 * Keeps one client connection to the user-presence server and pushes calendar appointment lists to
 * it. Open creates the connector with single sign-on and reports failure as false.
 * UpdateAppointments opens a connection when none exists, then attaches a contract wrapper, sends
 * the list and detaches on every transfer. Dispose and Close both drop the connector through
 * closeConnectorSafe, so a later UpdateAppointments reconnects. Errors are logged and returned as
 * false or an empty GUID instead of being thrown.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;

namespace CALBEREL.Office365.CalendarSync.UserPresence
{
    internal class UserPresenceClient : IAUPClientCallbackContract, IDisposable
    {
        private readonly IATLog m_logger;
        private ATClientConnector m_connector = null;
        private readonly object m_lock = new object();

        #region === IDisposable implementation ==============================================================

        /// <summary>
        /// A null log falls back to the module's calendar-sync log, so m_logger is always set after
        /// construction.
        /// </summary>
        public UserPresenceClient(IATLog a_log=null)
        {
            m_logger = a_log;
            if (m_logger == null) { m_logger = Log.Office365CalendarSync; } 
        }

        public void Dispose()
        {
            closeConnectorSafe(ref m_connector);
        }

        public void Close() // Like Dispose
        {
            closeConnectorSafe(ref m_connector);
        }

        #endregion

        #region === public members ==========================================================================

        /// <summary>
        /// Returns true only when the opened connector reports a state other than NotConnected. Any
        /// exception while creating or opening is logged and yields false. With a_closeIfOpen the
        /// current connector is released first.
        /// </summary>
        public bool Open(bool a_closeIfOpen)
        {
            if (a_closeIfOpen) { closeConnectorSafe(ref m_connector); }
            try
            {
                Logger.INFO("About to create and open a connection to XPhone Server...");
                m_connector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(
                                                ConnectionDialogHandler.CreateWithNoParent(), true);
                var state = m_connector.OpenInstantly(true, true).State;
                if (state == ATConnectionState.NotConnected)
                {
                    Logger.WARNING($"Open connector {state}");
                    return false;
                }
                Logger.INFO($"Open connector {state}");
                return true;
            }
            catch (Exception eX)
            {
                Logger.ERROR(eX);
            }
            return false;
        }

        public bool Open() { return Open(false); }

        public ATGuid UserGuid
        {
            get
            {
                // The field is copied once so that a concurrent Close, which sets it to null,
                // cannot slip in between the null check and the lookup.
                var c = m_connector;
                if (c == null) { return ATGuid.EmptyGuid(); }

                try
                {
                    return c.ConnectionStateInfo.UserInfo.Guid;
                }
                catch(Exception e)
                {
                    Logger?.ERROR(e);
                }
                // Reached only when the lookup threw, so callers get the same empty GUID as when
                // there is no connector.
                return ATGuid.EmptyGuid();
            }
        }

        public bool UpdateAppointments(CALBEREL.Atlas.UserPresence.CalendarSync.CalendarAppointmentListData a_data)
        {
            if (a_data == null) { return false; }
            return updateAppointments(a_data);
        }

        #endregion

        #region === IAUPClientCallbackContract ==============================================================

        void IAUPClientCallbackContract.OnConfigChanged()
        {
        }

        void IAUPClientCallbackContract.OnStatusChanged()
        {
        }

        #endregion

        #region === private members =========================================================================

        /// <summary>
        /// Returns true only after the attach, update and detach sequence ran without an exception.
        /// A missing connector is opened first. A failed open is raised as an exception, so it is
        /// logged and reported as false like any other transfer error.
        /// </summary>
        private bool updateAppointments(CalendarAppointmentListData a_data)
        {
            if (a_data == null) { return false; }

            try
            {
                var sw = System.Diagnostics.Stopwatch.StartNew();
                Logger.INFO(() => $"About to update UserPresenceModule ({a_data.Appointments.Count} appointments, SyncStartTime {a_data.SyncStartTime}, SyncDays {a_data.SyncDays})");
                if (m_connector == null)
                {
                    if (!Open()) { throw new Exception("Failed to connect to XPhone server"); }
                }
                // The wrapper lives only for this one transfer and is disposed at the end of the
                // using block. This object is handed over as the callback side, and its callbacks
                // do nothing.
                using (var a = ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract>.Create(m_connector.Unity, this))
                {
                    a.Interface.Attach(null, false, false);
                    a.Interface.UpdateAppointments2(a_data);
                    a.Interface.Detach();
                }
                sw.Stop();
                Logger.INFO($"Transfer completed in {sw.ElapsedMilliseconds}ms");
                return true;
            }
            catch(Exception eX)
            {
                Logger.ERROR(eX);
            }
            return false;
        }

        private IATLog Logger { get { return m_logger ?? Log.Office365CalendarSync; } }

        /// <summary>
        /// The caller's field is cleared before disposal, so the instance no longer holds the
        /// connector even if disposal throws. A second call finds null and does nothing, and
        /// disposal errors are swallowed.
        /// </summary>
        private static void closeConnectorSafe(ref ATClientConnector a_connector)
        {
            var connector = a_connector;
            a_connector = null;
            try
            {
                if (connector != null)
                {
                    ATCSServices.SafeDispose(connector);
                    connector = null;
                }
            }
            catch { }
        }

        #endregion
    }
}
