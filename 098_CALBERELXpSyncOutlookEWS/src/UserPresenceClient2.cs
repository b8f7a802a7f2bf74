/*
 * Opens a single sign-on connection to the XPhone server when constructed and pushes appointment
 * batches to the UserPresence module through it. Each push wraps a contract client around the open
 * connection and then calls Attach, UpdateAppointments2 and Detach in that order. Dispose releases
 * the connection; the class also implements the callback contract with empty handlers, since it
 * only sends data.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.EWS;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Diagnostics;

namespace CALBEREL.XpSyncOutlookEWS
{
    class UserPresenceClient2 : IAUPClientCallbackContract, IDisposable
    {
        /// <summary>
        /// Reads the GUID through the connector on each access, so it throws once Dispose has set
        /// m_connector to null.
        /// </summary>
        public ATGuid UserGuid { get { return m_connector.ConnectionStateInfo.UserInfo.Guid; } }

        public UserPresenceClient2()
        {
            {
                Logger.INFO(@"Create connection to XPhone Server");

                // The connection is created with no parent window for any connection dialog.
                m_connector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithNoParent(), true);

                Logger.INFO(@"Open connection to XPhone Server");

                // The connection is opened inside the constructor, so a failure to connect
                // surfaces as an exception from new.
                m_connector.OpenInstantly(true, true);
            }
        }

        //-------------------------------------------------------------------------
        public void PushAppointmentData(CalendarAppointmentListData a_data)
        {
            // Null data throws instead of returning, unlike the null handling in
            // AppointmentDataOutputBase.
            if (a_data == null)
            {
                throw new ArgumentNullException(@"a_data");
            }
            var timer = Stopwatch.StartNew();
            {
                Logger.INFO(@"Connect to UserPresence Module");

                // This instance is passed as the callback target, and the wrapper is disposed
                // after each push.
                using (var client = CALBEREL.Atlas.Connection.ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract>.Create(m_connector.Unity, this))
                {
                    Logger.INFO(string.Format(@"Push appointment data to UserPresence Module ({0} ComplexAppointments, SyncStartTime {1}, SyncDays {2})", a_data.GetCountSafe(), a_data.SyncStartTime, a_data.SyncDays));

                    // Attach must come before UpdateAppointments2, and Detach after it; the order
                    // reflects the session the contract expects.
                    client.Interface.Attach(null, false, false);

                    client.Interface.UpdateAppointments2(a_data);

                    client.Interface.Detach();
                }
                timer.Stop();

                // The measured time covers building the wrapper, Attach, the update and Detach.
                Logger.INFO(string.Format(@"Transfer completed in {0}ms", timer.ElapsedMilliseconds));
            }
        }

        //-------------------------------------------------------------------------
        void IAUPClientCallbackContract.OnConfigChanged()
        {
        }

        //-------------------------------------------------------------------------
        void IAUPClientCallbackContract.OnStatusChanged()
        {
        }


        public void Dispose()
        {
            // Setting the field to null after releasing it makes a second Dispose call work on
            // null rather than on an already released connector.
            ATCSServices.SafeDispose(m_connector);
            m_connector = null;
        }

        protected CALBEREL.Atlas.Log.IATLog Logger
        {
            get
            {
                return Log.EWSOutlookSync;
            }
        }
        /// <summary>
        /// Internal so that AppointmentDataOutputBase can read the server's client version before
        /// the push.
        /// </summary>
        internal ATClientConnector m_connector;
    }
}
