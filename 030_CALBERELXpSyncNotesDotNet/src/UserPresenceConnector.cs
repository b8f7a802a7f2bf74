/*
 * Holds one connection to the XPhone Server, opened in the constructor, and uses it to push
 * calendar appointments to the UserPresence module. The read-only properties report the connection
 * state and user data. They catch any failure, including a connector that was never created or was
 * disposed, and return a fixed fallback instead. UpdateAppointmentData opens a short-lived
 * contract wrapper over the connection for each call, with this object as the callback target,
 * whose two callback methods do nothing. Dispose releases the connector and leaves the field null.
 */
using System;
using System.Diagnostics;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.XpSyncNotesDotNet
{
    internal class UserPresenceConnector : IAUPClientCallbackContract, IDisposable
    {
        /// <summary>
        /// Null when the constructor failed or after Dispose; the getters then hit a
        /// NullReferenceException, log it as a warning and return their fallback.
        /// </summary>
        private ATClientConnector m_connector = null;
        public ATConnectionState State
        {
            get
            {
                try
                {
                    return m_connector.State;
                }
                catch (Exception ex)
                {
                    Logger.WARNING(ex);
                }
                return ATConnectionState.NotConnected;
            }
        }
        public ATClientVersionInfo ClientVersion
        {
            get
            {
                try
                {
                    return m_connector.ConnectionStateInfo.ClientVersion;
                }
                catch (Exception ex)
                {
                    Logger.WARNING(ex);
                }
                return ATClientVersionInfo.Unknown;
            }
        }
        public ATGuid UserGuid
        {
            get
            {
                try
                {
                    return m_connector.ConnectionStateInfo.UserInfo.Guid;
                }
                catch (Exception ex)
                {
                    Logger.WARNING(ex);
                }
                return ATGuid.EmptyGuid();
            }
        }
        public System.Globalization.CultureInfo UserLanguage
        {
            get
            {
                try
                {
                    return m_connector.ConnectionStateInfo.UserInfo.Language;
                }
                catch (Exception ex)
                {
                    Logger.WARNING(ex);
                }
                // Falls back to the operating system's installed UI culture when no user language
                // can be read.
                return System.Globalization.CultureInfo.InstalledUICulture;
            }
        }

        /// <summary>
        /// Constructor.
        /// Create and open the ATClientConnector instance.
        /// </summary>
        public UserPresenceConnector()
        {
            // Errors are logged, not thrown, so a failed connection does not make the constructor
            // throw.
            try
            {
                Logger.INFO("Create connection to XPhone Server");
                m_connector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithNoParent(), true);

                Logger.INFO("Open connection to XPhone Server");
                m_connector.OpenInstantly(true, true);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }


        /// <summary>
        /// Push new appointment data to the UserPresence module
        /// </summary>
        /// <param name="a_data">New appointment data</param>
        /// <returns>True if the appointments have been transferred successfully, false otherwise.</returns>
        public bool UpdateAppointmentData(CalendarAppointmentListData a_data)
        {
            if (a_data == null)
            {
                Logger.WARNING("InvalidParameter: CalendarAppointmentListData == null.");
                return false;
            }

            try
            {
                var sw = Stopwatch.StartNew();

                Logger.INFO("Connect to UserPresence Module");
                // A new wrapper is created and disposed for each push; a null connector throws
                // here, which is logged and gives false.
                using (var client = ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract>.Create(m_connector.Unity, this))
                {
                    Logger.INFO($"Push appointment data to UserPresence Module ({a_data.ComplexAppointments.Count} ComplexAppointments, SyncStartTime {a_data.SyncStartTime}, SyncDays {a_data.SyncDays})");

                    // Attach must come before UpdateAppointments2 and Detach after it; if the
                    // update throws, Detach is skipped and only the wrapper's disposal runs.
                    client.Interface.Attach(null, false, false);
                    client.Interface.UpdateAppointments2(a_data);
                    client.Interface.Detach();
                }
                
                sw.Stop();
                // The timing covers wrapper creation, attach, transfer, detach and disposal.
                Logger.INFO($"Transfer completed in {sw.ElapsedMilliseconds}ms");
                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }


        #region IAUPClientCallbackContract Members
        void IAUPClientCallbackContract.OnConfigChanged()
        {
        }
        void IAUPClientCallbackContract.OnStatusChanged()
        {
        }
        #endregion


        #region IDisposable Members
        /// <summary>
        /// Afterwards every property returns its fallback, and UpdateAppointmentData returns false.
        /// </summary>
        public void Dispose()
        {
            ATCSServices.SafeDispose(m_connector);
            m_connector = null;
        }
        #endregion

        #region Convenience
        protected static IATLog Logger { get { return Log.Write; } }
        #endregion
    }
}
