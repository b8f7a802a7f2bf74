/*
 * Connects to the server with single sign-on and pushes a calendar appointment list to the user
 * presence service through a short-lived contract wrapper, timing the transfer. The connector is
 * opened in the constructor and is shared by each push until Dispose.
 */
using System;
using System.Diagnostics;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace XpClientSyncOutlook
{
    internal class UserPresenceClient : IAUPClientCallbackContract, IDisposable
    {
        internal ATClientConnector m_connector;

        public ATGuid UserGuid => m_connector.ConnectionStateInfo.UserInfo.Guid;

        /// <summary>
        /// Construction opens the connection immediately; there is no separate open call.
        /// </summary>
        public UserPresenceClient()
        {
            Log.WriteLine("Create connection to XPhone Server");
            m_connector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithNoParent());

            Log.WriteLine("Open connection to XPhone Server");
            m_connector.OpenInstantly(true, true);
        }

        public void PushAppointmentData(CalendarAppointmentListData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            var sw = Stopwatch.StartNew();
            Log.WriteLine("Connect to UserPresence Module");
            using (var wrapper = ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract>.Create(m_connector.Unity, this))
            {
                Log.WriteLine(string.Format("Push appointment data to UserPresence Module ({0} ComplexAppointments, SyncStartTime {1}, SyncDays {2})",
                        a_data.ComplexAppointments.Count,
                        a_data.SyncStartTime,
                        a_data.SyncDays
                        )
                    );
                // Attach must come before UpdateAppointments2 and Detach after it. If either
                // earlier call throws, Detach is skipped, but the using block still disposes the
                // wrapper.
                wrapper.Interface.Attach();

                wrapper.Interface.UpdateAppointments2(a_data);

                wrapper.Interface.Detach();
            }
            sw.Stop();
            Log.WriteLine(string.Format("Transfer completed in {0}ms", sw.ElapsedMilliseconds));
        }

        void IAUPClientCallbackContract.OnConfigChanged()
        {
        }

        void IAUPClientCallbackContract.OnStatusChanged()
        {
        }

        /// <summary>
        /// After this the connector is null, so UserGuid and PushAppointmentData can no longer be
        /// used.
        /// </summary>
        public void Dispose()
        {
            m_connector.SafeDispose();
            m_connector = null;
        }
    }
}
