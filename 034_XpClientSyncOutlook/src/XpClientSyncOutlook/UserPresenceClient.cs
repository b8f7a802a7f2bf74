/*
 * Holds a connection to the server and pushes synced appointment lists to its UserPresence module.
 * Constructing the object opens the connection with single sign-on. PushAppointmentData opens a
 * short-lived contract wrapper on that connection for each push. Dispose releases the connector.
 */
using System;
using System.Diagnostics;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using static CALBEREL.Atlas.Connection.ConnectionDialogHandler;

namespace XpClientSyncOutlook
{
    // Stellt die Verbindung zu C4BCOServer + UserPresenceDatenbank her!

    internal class UserPresenceClient : IAUPClientCallbackContract, IDisposable
    {
        internal ATClientConnector m_connector = null;

        /// <summary>
        /// Reads through the live connection, so it works only between construction and Dispose;
        /// after Dispose the connector is null.
        /// </summary>
        public ATGuid UserGuid
        {
            get { return m_connector.ConnectionStateInfo.UserInfo.Guid; }
        }

        public UserPresenceClient()
        {
            Log.WriteLine($@"Create connection to XPhone Server");
            m_connector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(CreateWithNoParent(), true);
            
            Log.WriteLine($@"Open connection to XPhone Server");
            m_connector.OpenInstantly(true, true);
        }

        public void PushAppointmentData(CalendarAppointmentListData a_data)
        {
            // A null list is rejected before any connection work or timing starts.
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            Stopwatch sw = Stopwatch.StartNew();

            Log.WriteLine($@"Connect to UserPresence Module");
            // The wrapper is created and disposed for each push and registers this object as the
            // callback target.
            using (ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract> wrapper = ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract>.Create(m_connector.Unity, this))
            {
                Log.WriteLine($@"Push appointment data to UserPresence Module ({a_data.ComplexAppointments.Count} ComplexAppointments, SyncStartTime {a_data.SyncStartTime}, SyncDays {a_data.SyncDays})");

                // ggf. XP-Attachment setzen, sonst hängt UP bei unvollständigem XP-Login!
                wrapper.Interface.Attach(null, false, false);
                // If the update throws, Detach is skipped, but the using block still disposes the
                // wrapper.
                wrapper.Interface.UpdateAppointments2(a_data);
                wrapper.Interface.Detach();
            }

            sw.Stop();

            Log.WriteLine($@"Transfer completed in {sw.ElapsedMilliseconds}ms");
        }

        // Network Notifications
        void IAUPClientCallbackContract.OnConfigChanged()
        {
        }

        // Network Notifications
        void IAUPClientCallbackContract.OnStatusChanged()
        {
        }

        public void Dispose()
        {
            ATCSServices.SafeDispose(m_connector);
            m_connector = null;
        }
    }
}
