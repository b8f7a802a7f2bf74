/*
 * Keeps watchdog state for sync tasks behind one lock: an active flag, caller-supplied user data
 * and a last-task timestamp. It also offers a timeout event. OnTaskReceived reports only whether
 * the watchdog is inactive, and SetConfig only validates a timeout configuration. The private
 * raiser passes the current user data to whatever handler is attached.
 */
using CALBEREL.Office365.CalendarSync.Config;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using System;

namespace CALBEREL.Office365.CalendarSync
{
    /// <summary>
    /// It was planned to use that class for supervision of the sync timeout.
    /// At the moment it does not supervise anything.
    /// </summary>
    public class CalendarSyncWatchdog
    {
        #region - - -     callbacks   - - -
        /// <summary>
        /// The handler receives the watchdog and the value of UserData at the time of raising.
        /// </summary>
        public delegate void SyncTaskTimeoutHandler(CalendarSyncWatchdog a_watchdog, object a_userData);

        public event SyncTaskTimeoutHandler OnSyncTaskTimeout;
        /// <summary>
        /// Detaches every subscriber at once.
        /// </summary>
        public void ClearEvents()
        {
            OnSyncTaskTimeout = null;
        }

        #endregion

        #region - - -     memb.variables   - - -
        /// <summary>
        /// Guards the state read and written through the IsActive, UserData and
        /// LastSyncTaskLocalTime properties.
        /// </summary>
        private readonly object m_lock = new object();

        bool m_active = false;
        private readonly IATLog m_logger;
        object m_userData = null;
        /// <summary>
        /// Set at construction in local time, and read under the lock by LastSyncTaskLocalTime.
        /// </summary>
        private DateTime m_localTimeLastSyncTask = DateTime.Now;
        #endregion

        #region - - -     Constructor   - - -
        public CalendarSyncWatchdog(bool a_active, IATLog a_logger)
        {
            m_active = a_active;
            m_logger = a_logger;
            if (m_logger == null)
            {
                m_logger = Log.Office365CalendarSync;
            }
        }
        #endregion

        #region - - -     access   - - -
        public bool IsActive
        {
            get
            {
                lock (m_lock)
                {
                    return m_active;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_active = value;
                }
            }
        }

        public object UserData
        {
            get
            {
                lock (m_lock)
                {
                    return m_userData;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_userData = value;
                }
            }
        }
        public DateTime LastSyncTaskLocalTime
        {
            get
            {
                lock (m_lock)
                {
                    return m_localTimeLastSyncTask;
                }
            }
        }
        #endregion


        #region - - -     interface   - - -
        /// <summary>
        /// The result depends only on the active flag: true when inactive, false when active. The
        /// flag is read without taking m_lock.
        /// </summary>
        public bool OnTaskReceived(int a_milliSecSinceLastCall, CalendarTaskBase a_task)
        {
            if (!m_active)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only for a non-null configuration whose IsValid holds. The configuration is
        /// not stored.
        /// </summary>
        public bool SetConfig(CalendarSyncTimeoutConfig a_timeoutConfig)
        {
            if (a_timeoutConfig == null) 
            {
                return false;
            }
            if (!a_timeoutConfig.IsValid())
            {
                return false;
            }

            return true;
        }
        #endregion
        #region - - -     intern   - - -
        /// <summary>
        /// Returns true when a handler was attached and ran without throwing. An exception from the
        /// handler is swallowed and gives false.
        /// </summary>
        private bool onSyncTaskTimeout()
        {
            bool bRetVal = false;
            try
            {
                object objUserData = m_userData;
                // The handler is copied to a local, so a concurrent ClearEvents between the null
                // check and the call cannot lead to invoking null.
                SyncTaskTimeoutHandler stHandler = OnSyncTaskTimeout;
                if (stHandler != null)
                {
                    bRetVal = true;
                    stHandler(this, objUserData);
                }
            }
            catch
            {
                bRetVal = false;
            }
            return bRetVal;
        }
        #endregion

    }
}
