/*
 * Sends calendar appointment lists to a user presence service through a client connector held in
 * m_connector. The connector is created by CreateWithUcSingleSignOn, either by an explicit Open or
 * lazily on the first update. Close and Dispose both release it through closeConnectorSafe. Each
 * update builds a short-lived contract wrapper that attaches, sends the list and detaches. The
 * service's configuration and status callbacks are accepted but ignored.
 */
#region USING_DIRECTIVES
using System;
using System.Diagnostics;

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;
#endregion USING_DIRECTIVES


namespace CALBEREL.Atlas.EWS.UserPresence
{
    public class UserPresenceClient : IAUPClientCallbackContract, IDisposable
    {
        #region constructions/instantiation
        public UserPresenceClient(IATLog a_log = null)
        {
            m_logger = ATLogVerifier.Verify(a_log);
        }

        public void Dispose()
        {
            closeConnectorSafe(ref m_connector);
        }
        #endregion constructions/instantiation


        #region publicFunctions
        public void Close()
        {
            closeConnectorSafe(ref m_connector);
        }

        /// <summary>
        /// Passing true releases the previous connector first. Any resulting state other than
        /// NotConnected counts as success; false also results when creating or opening throws,
        /// which is logged.
        /// </summary>
        public  bool Open(bool a_closeIfOpen)
        {
            if (a_closeIfOpen) { closeConnectorSafe(ref m_connector); }

            try
            {
                Logger.INFO("About to create and open a connection to XPhone Server...");
                m_connector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithNoParent(), true);

                ATConnectionState state = m_connector.OpenInstantly(true, true).State;
                if (state == ATConnectionState.NotConnected)
                {
                    Logger.WARNING("Open connector " + state);
                    return false;
                }

                Logger.INFO("Open connector " + state);
                return true;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        public  bool Open()
        {
            return Open(false);
        }

        /// <summary>
        /// Reads the field once into a local so the null check and the call use the same connector
        /// even if Close runs meanwhile; an empty guid means not connected or a failed lookup.
        /// </summary>
        public  ATGuid UserGuid
        {
            get
            {
                ATClientConnector connector = m_connector;
                if (connector == null) { return ATGuid.EmptyGuid(); }
                try
                {
                    return connector.ConnectionStateInfo.UserInfo.Guid;
                }
                catch (Exception e) { Logger.ERROR(e); }
                return ATGuid.EmptyGuid();
            }
        }

        /// <summary>
        /// False for null data or for any failure of the transfer, which is logged.
        /// </summary>
        public bool UpdateAppointments(CalendarAppointmentListData a_data)
        {
            if (a_data == null) { return false; }
            return updateAppointments(a_data);
        }
        #endregion publicFunctions


        #region calbacks
        void IAUPClientCallbackContract.OnConfigChanged()   { }
        void IAUPClientCallbackContract.OnStatusChanged()   { }
        #endregion calbacks



        #region protectedFunctions
        private  bool updateAppointments(CalendarAppointmentListData a_data)
        {
            if (a_data == null) { return false; }
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                Logger.INFO("About to update UserPresenceModule ("+a_data.GetCountSafe()+" appointments, SyncStartTime "+a_data.SyncStartTime+", SyncDays "+a_data.SyncDays+")");

                // Opens lazily on first use; a failed open is turned into an exception so the
                // catch below logs it and the method returns false.
                if (m_connector == null)
                {
                    if (!Open()) { throw new Exception("Failed to connect to XPhone server"); }
                }

                // The calls run in the order attach, send, detach; the using block disposes the
                // wrapper even if the send throws, but Detach is then skipped.
                using (ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract> wrapper = ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract>.Create(m_connector.Unity, this))
                {
                    wrapper.Interface.Attach(null, false, false);
                    wrapper.Interface.UpdateAppointments2(a_data);
                    wrapper.Interface.Detach();
                }

                watch.Stop();
                Logger.INFO("Transfer completed in " + watch.ElapsedMilliseconds + "ms");

                return true;
            }
            catch (Exception e)
            { Logger.ERROR(e); }

            return false;
        }
        #endregion protectedFunctions


        #region properties
        protected IATLog                    Logger
        {
            get { return m_logger; }
        }
        #endregion properties

        #region privateFunctions
        /// <summary>
        /// Clears the caller's field before disposing, so the field is null even if SafeDispose
        /// throws. Errors are swallowed, and a second call finds null and does nothing.
        /// </summary>
        private static void closeConnectorSafe(ref ATClientConnector a_connector)
        {
            ATClientConnector connector = a_connector;
            a_connector = null;

            try
            {
                if (connector != null)
                {
                    connector.SafeDispose();
                    connector = null;
                }
            }
            catch { }
        }
        #endregion privateFunctions


        #region fields
        private readonly IATLog             m_logger;
        /// <summary>
        /// Shared by Open, updates, UserGuid and closeConnectorSafe; null means there is no open
        /// connection.
        /// </summary>
        protected ATClientConnector         m_connector = null;
        protected readonly object           m_lock = new object();
        #endregion fields

    }
}
