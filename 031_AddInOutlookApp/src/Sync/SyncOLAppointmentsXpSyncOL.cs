/*
 * Drives an out-of-process COM sync server for Outlook appointments. In_StartSync connects under a
 * lock, registers this object for callbacks and queues the server's Start on the thread pool;
 * In_StopSync stops, unadvises and releases the server. The server reports back through OnStarted
 * and OnStopped, which are forwarded as Out_SyncStarted and Out_SyncStopped. OnStopped also queues
 * In_StopSync, so a completed run ends with the connection torn down. The field holding the server
 * doubles as the busy flag: while it is non-null a new start is ignored, and clearing it together
 * with the advise cookie lets the next start connect afresh.
 */
using CALBEREL.Atlas.XPhoneConnector;
using CALBEREL.Component.contracts.SyncOLAppointments;
using System;
using System.Threading;

namespace AddinOutlookApp.Sync
{
    public class SyncOLAppointmentsXpSyncOL :
        ISyncOLAppointments,
        IC4BGroupWareSyncEvents
    {
        public SyncOLAppointmentsXpSyncOL()
        {
            m_adviseCookie = AdviseCookie_InitValue;
            m_sync = new object();
        }

        #region Implements ISyncOLAppointments

        public void In_StartSync(bool a_showUI)
        {
            // Returns without effect while a server instance is held, which covers a running sync
            // and also one whose queued stop has not yet run.
            if (this.Sync_In_Progress)
            {
                return;
            }

            // Connecting happens on the caller's thread, so failures to find or create the server
            // are reported before anything is queued; on failure nothing runs.
            if (!this.Try_2_Connect())
            {
                return;
            }

            // Start runs on a pool thread, so this method returns at once; exceptions there are
            // handled inside m_executeStart and never reach the caller.
            var asyncExecute = new WaitCallback((x) => m_executeStart(a_showUI));
            ThreadPool.QueueUserWorkItem(asyncExecute);
        }

        /// <summary>
        /// Invoked by the server through the Advise registration; the flags and options arguments
        /// are not inspected.
        /// </summary>
        public void OnStarted(EnCALBERELGroupWareSyncFlags a_flags, object a_options)
        {
            this.Out_Log_Debug?.Invoke($"{LogPrefix}IC4BGroupWareSyncEvents.OnStarted called");
            this.Out_SyncStarted?.Invoke();
        }

        public void OnStopped(int a_nNewAppointments, int a_nChangedAppointments, int a_nDeletedAppointments, object a_options)
        {
            this.Out_Log_Debug?.Invoke($"{LogPrefix}IC4BGroupWareSyncEvents.OnStopped called");
            this.Out_SyncStopped?.Invoke();
            // Stopping is queued instead of run inline, so this callback returns to the server
            // before Stop and Unadvise are called on it from a pool thread; the three counts are
            // not used.
            var asyncStopSync = new WaitCallback((x) => this.In_StopSync());
            ThreadPool.QueueUserWorkItem(asyncStopSync);
        }

        public void In_StopSync()
        {
            // The lock makes stopping exclusive with connecting and with other stops; a second
            // caller finds the field already null and returns.
            lock (m_sync)
            {
                if (null == m_xpSyncOutlookExe)
                {
                    return;
                }
                try
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix}Begin to stop sync");
                    m_xpSyncOutlookExe.Stop(null);
                    // A cookie equal to AdviseCookie_InitValue means no Advise result is held, so
                    // there is nothing to unadvise.
                    if (AdviseCookie_InitValue != m_adviseCookie)
                    {
                        this.Out_Log_Debug?.Invoke($"{LogPrefix}Begin to unadvise with cookie '{m_adviseCookie}'");
                        m_xpSyncOutlookExe.Unadvise(m_adviseCookie);
                        this.Out_Log_Debug?.Invoke($"{LogPrefix}Unadvise finished");
                    }
                    this.Out_Log_Debug?.Invoke($"{LogPrefix}stop sync finished");
                }
                catch (Exception ex)
                {
                    this.Out_Log_Error?.Invoke($"{LogPrefix}.In_StopSync {ex}");
                }
                finally
                {
                    // Runs even when Stop or Unadvise throws, so the field and cookie are reset
                    // and Sync_In_Progress turns false.
                    this.ReleaseXpSyncOutlookExeCore();
                }
            }
        }

        public event Action Out_SyncStarted;
        public event Action Out_SyncStopped;
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        #endregion Implements ISyncOLAppointments

        #region Initialize XpSyncOutlook

        /// <summary>
        /// Current server connection; non-null means connected, and Sync_In_Progress reads exactly
        /// this.
        /// </summary>
        IC4BGroupWareSync m_xpSyncOutlookExe;
        readonly object m_sync;
        /// <summary>
        /// Cookie returned by Advise and required by Unadvise; AdviseCookie_InitValue marks the
        /// not-advised state.
        /// </summary>
        int m_adviseCookie;
        const int AdviseCookie_InitValue = 0;

        bool Sync_In_Progress
        {
            get
            {
                lock (m_sync)
                {
                    return null != m_xpSyncOutlookExe;
                }
            }
        }

        /// <summary>
        /// Errors here are logged and the connection is torn down through In_StopSync, so a later
        /// start can connect again.
        /// </summary>
        void m_executeStart(bool a_showUI)
        {
            // The field is read once into a local, so the null check and the Start call see the
            // same reference even if a stop clears the field meanwhile.
            try
            {
                var syncExe = m_xpSyncOutlookExe;
                if (null == syncExe)
                {
                    return;
                }
                this.Out_Log_Debug?.Invoke($"{LogPrefix}Begin to start sync");
                // With a_showUI true the ShowExistingUI flag is passed, otherwise Empty; for
                // example In_StartSync(false) starts the server with no flags.
                syncExe.Start(a_showUI ? EnCALBERELGroupWareSyncFlags.ShowExistingUI : EnCALBERELGroupWareSyncFlags.Empty, null);
                this.Out_Log_Debug?.Invoke($"{LogPrefix}Sync started");
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix}.In_StartSync {ex}");
                this.In_StopSync();
            }
        }

        bool Try_2_Connect()
        {
            lock (m_sync)
            {
                // Already connected: the existing instance is reused and no second Advise is made.
                if (null != m_xpSyncOutlookExe)
                {
                    return true;
                }

                try
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix}Try2Connect to XpSyncOutlook.exe");
                    const string CLS_XpSyncOutlookCAppSyncOL = "XpSyncOutlook.CAppSync";
                    // GetTypeFromProgID returns null instead of throwing when the ProgID is not
                    // registered on the machine.
                    var typeFromProgID = Type.GetTypeFromProgID(CLS_XpSyncOutlookCAppSyncOL);
                    if (null == typeFromProgID)
                    {
                        this.Out_Log_Error?.Invoke($"{LogPrefix}Try2Connect - Could not get type from ProgID '{CLS_XpSyncOutlookCAppSyncOL}'");
                        return false;
                    }
                    // An object that does not expose IC4BGroupWareSync leaves the field null, so
                    // Sync_In_Progress stays false.
                    m_xpSyncOutlookExe = Activator.CreateInstance(typeFromProgID) as IC4BGroupWareSync;
                    if (null == m_xpSyncOutlookExe)
                    {
                        this.Out_Log_Error?.Invoke($"{LogPrefix}Try2Connect - Created instance does not implement IC4BGroupWareSync");
                        return false;
                    }
                    this.Out_Log_Debug?.Invoke($"{LogPrefix}XpSyncOutlook.exe created");

                    // Advise only when no cookie is held; because every release resets the cookie,
                    // a fresh instance is advised once after connecting.
                    if (AdviseCookie_InitValue == m_adviseCookie)
                    {
                        //Advise
                        m_adviseCookie = m_xpSyncOutlookExe.Advise(this);
                        //m_adviseCookie will be reused in In_StopSync method
                        this.Out_Log_Debug?.Invoke($"{LogPrefix}assigned to XpSyncOutlook.exe advisevalue: {m_adviseCookie}");
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Clears the half-built connection, including any cookie, so the next call
                    // retries from the start.
                    this.ReleaseXpSyncOutlookExeCore();
                    this.Out_Log_Error?.Invoke($"{LogPrefix}.Try_2_Connect {ex}");
                    return false;
                }
            }
        }

        void Release_XpSyncOutlookExe()
        {
            lock (m_sync)
            {
                this.ReleaseXpSyncOutlookExeCore();
            }
        }

        /// <summary>
        /// Must run with m_sync held; In_StopSync, Try_2_Connect and Release_XpSyncOutlookExe all
        /// call it inside the lock.
        /// </summary>
        void ReleaseXpSyncOutlookExeCore()
        {
            try
            {
                // Only runtime-callable wrappers go through Marshal.ReleaseComObject; any other
                // implementation is simply dropped.
                if (null != m_xpSyncOutlookExe && m_xpSyncOutlookExe.GetType().IsCOMObject)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_xpSyncOutlookExe);
                }
            }
            catch (Exception ex)
            {
                this.Out_Log_Error?.Invoke($"{LogPrefix}.ReleaseXpSyncOutlookExeCore {ex}");
            }
            finally
            {
                // Reset in finally so a failed release still returns this object to the
                // disconnected state.
                m_xpSyncOutlookExe = null;
                m_adviseCookie = AdviseCookie_InitValue;
            }
        }

        #endregion Initialize XpSyncOutlook

        const string LogPrefix = "AddinOutlookApp.Sync.SyncOLAppointmentsXpSyncOL - ";
    }
}
