/*
 * Connects to the XPhone server with single sign-on and pushes calendar appointment lists to the
 * UserPresence module. The constructor opens the connection at once, and each push builds a
 * short-lived contract proxy on that connection that attaches, sends the data and detaches. The
 * callback contract is implemented with empty handlers, and Dispose releases the connector.
 */
using System;
using System.Diagnostics;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Connection;

using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    class UserPresenceClient : IAUPClientCallbackContract, IDisposable
    {
        internal ATClientConnector m_connector;

        private readonly IATLog _logger;

        public ATGuid UserGuid
        {
            get
            {
                // Read through the live connector, so it is valid only between construction and
                // Dispose.
                return m_connector.ConnectionStateInfo.UserInfo.Guid;
            }
        }

        /// <summary>
        /// A null logger falls back to Log.Write. The connection is opened here, so a connection
        /// failure surfaces from the constructor.
        /// </summary>
        public UserPresenceClient(IATLog a_logger)
        {
            _logger = a_logger;
            if (_logger == null)
            {
                _logger = Log.Write;
            }

            Logger.TRACE("Create connection to XPhone Server");
            m_connector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(
                ConnectionDialogHandler.CreateWithNoParent(), true);
            Logger.TRACE("Open connection to XPhone Server");
            m_connector.OpenInstantly(true, true);
        }

        /// <summary>
        /// Throws ArgumentNullException for null data. Each call creates and disposes its own proxy
        /// and logs how long the transfer took in milliseconds.
        /// </summary>
        public void PushAppointmentData(CalendarAppointmentListData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException("a_data");
            }

            Stopwatch stpw = Stopwatch.StartNew();
            Logger.INFO("Connect to UserPresence Module");

            using (var proxy = ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract>.Create(
                m_connector.Unity, this))
            {
                Logger.INFO(String.Format("Push appointment data to UserPresence Module ({0} ComplexAppointments, SyncStartTime {1}, SyncDays {2})",
                    a_data.ComplexAppointments.Count, a_data.SyncStartTime, a_data.SyncDays));
                // Attach, update and detach run in this order on the same proxy, and the data is
                // sent only while attached.
                proxy.Interface.Attach(null, false, false);
                proxy.Interface.UpdateAppointments2(a_data);
                proxy.Interface.Detach();
            }

            stpw.Stop();
            Logger.INFO(String.Format("Transfer completed in {0}ms", stpw.ElapsedMilliseconds));
        }

        /// <summary>
        /// Server notifications are accepted and ignored.
        /// </summary>
        void IAUPClientCallbackContract.OnConfigChanged()
        {
        }

        void IAUPClientCallbackContract.OnStatusChanged()
        {
        }

        /// <summary>
        /// Sets the connector to null after disposing it, so UserGuid and PushAppointmentData
        /// cannot be used afterwards.
        /// </summary>
        public void Dispose()
        {
            m_connector.SafeDispose();
            m_connector = null;
        }

        protected IATLog Logger
        {
            get
            {
                return _logger;
            }
        }
    }
}
