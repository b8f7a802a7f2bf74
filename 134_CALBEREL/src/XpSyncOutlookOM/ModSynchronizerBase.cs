/*
 * Runs an Outlook calendar synchronization. Each pass opens or reuses a connection to the AUP
 * server and takes the sync window from its configuration. It then loads and sends the
 * appointments, and starts an external Redemption process if that load reports failure. A per-user
 * registry flag is cleared before each pass and read again afterwards, so a request raised during
 * a pass starts another one. A progress form is created on demand and updated through Invoke.
 * Registered event clients are kept in a dictionary guarded by a shared lock, and all of them are
 * told when a run ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.XPhoneConnector;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.Atlas.ClientConfig;
using Microsoft.Win32;

namespace CALBEREL.XpSyncOutlookOM
{
    /// <summary>
    /// Holds the state of one synchronizer: stop and running flags, the AUP connection and its
    /// configuration, the progress form and the keyed set of event clients; _mylock guards the
    /// client dictionary and writes of the running flag.
    /// </summary>
    internal class ModSynchronizerBase
    {    
        public const string _ModuleName = "ModSync";       
        public const string ORIGIN_NAME = "Outlook";
               
        /// <summary>
        /// Written as false before each pass by ResetCalendarSyncRequest and read by
        /// ReRunCalendarSyncRequested; a stored "True" means another sync was asked for meanwhile.
        /// </summary>
        private const string Reg_Value = "CalendarSyncRequested";
        private const string Reg_Key_Destination = "Software\\CALBEREL\\XPhone50\\UserPresence\\Outlook";

        public const EnOriginName OriginName = EnOriginName.Outlook;
        public const int DefaultSyncDays = 30;

        private readonly object _mylock = new object();
        private bool _stopRequested;
        private bool _isSyncRunning;
        private CConfiguration _config;
        private frmSync _frmSync;
        /// <summary>
        /// Incremented before each add, so the first client gets 1, the next 2; it is never
        /// decremented, so removed ids are not handed out again, and 0 is left free to signal a
        /// failed add.
        /// </summary>
        private int _clientId;
        /// <summary>
        /// Keyed by the decimal string of the client id, so RemoveClient must convert its int the
        /// same way to find the entry.
        /// </summary>
        private Dictionary<string, IC4BGroupWareSyncEvents> _clients;

        protected AUPConnection _aupClient;

        #region properties

        /// <summary>
        /// Any read creates a fresh form when none exists or the old one is disposed, including the
        /// Visible checks in StartSynchronization, and each new form goes through Initialize so the
        /// language is loaded first; the setter only acts on null, which closes the form, and
        /// ignores other values.
        /// </summary>
        public frmSync SyncForm
        {
            get
            {
                if (_frmSync == null || _frmSync.IsDisposed)
                {
                    _frmSync = new frmSync();
                    Initialize(_frmSync);
                }
                return _frmSync;
            }

            set
            {
                if (value == null)
                {
                    CloseForm();
                }
            }
        }

        public bool IsSyncRunning
        {
            get
            {
                return _isSyncRunning;
            }
            set
            {
                // Only the setter takes the lock; the getter reads the field directly.
                lock (_mylock)
                {
                    _isSyncRunning = value;
                }
            }
        }

        public CultureInfo Language 
        { 
            get; 
            set; 
        }

        private Dictionary<string, IC4BGroupWareSyncEvents> Clients
        {
            // Created on first use, so callers never see a null dictionary.
            get { return _clients ?? (_clients = new Dictionary<string, IC4BGroupWareSyncEvents>()); }
        }

        protected CConfiguration Config
        {
            get { return _config; }
        }

        internal bool StopRequested
        {
            get { return _stopRequested; }
            set { _stopRequested = value; }
        }

        #endregion properties

        #region public methods

        public void Close()
        {
            CloseConnection();
            CloseForm();
        }

        public bool CloseForm()
        {
            // The field is cleared before Close runs, so a later SyncForm read builds a new form
            // instead of returning the closing one; false is returned only when Close throws.
            var l_syncForm = _frmSync;
            _frmSync = null;
            try
            {
                l_syncForm?.Close();
                return true;
            }
            catch (Exception exc)
            {                
                Logger.WARNING(exc);
            }
            return false;          
        }

        public void CloseConnection()
        {
            // Same swap-then-close pattern: after this, IsConnected reports false and the next
            // InitAUPConnection builds a new connection.
            var l_client = _aupClient;
            _aupClient = null;
            l_client?.CloseSafe();
        }

        /// <summary>
        /// Starts CalendarSync for all accounts configured in MS Outlook
        /// </summary>
        public bool StartSynchronization(bool a_closeWhenFinished, bool a_showUi)
        {
            try
            {                
                // Both flags are set before any work so that a StopSync arriving during setup is
                // not overwritten later.
                IsSyncRunning = true;
                StopRequested = false;
                var l_reRun = true;
                frmSync l_syncForm = null;
                // The form is passed to InitAUPConnection only when UI is wanted; otherwise the
                // connection gets null.
                if (a_showUi)
                {
                    l_syncForm = SyncForm;
                }

                if (SyncForm.Visible)
                {
                    SyncForm.Invoke(new MethodInvoker(() => SyncForm.SetCaptions(a_showUi)));
                }

                // One pass runs per iteration; a further pass happens only when the registry flag
                // was raised during the pass and no stop was requested.
                while (l_reRun && !StopRequested)
                {
                    // Cleared before loading, so any request written while this pass runs is seen
                    // by the check at the end of the loop.
                    ResetCalendarSyncRequest();
                    l_reRun = false;
                    
                    // When the connect attempt returns false, the default Outlook configuration is
                    // installed, so SyncDays is still read from a configuration.
                    InitAUPConnection(l_syncForm);
                    var l_syncDays = Config.SyncDays;

                    // Returning here still runs the finally block, so the running flag is cleared
                    // and clients are notified.
                    if (StopRequested) return true;

                    // start synchronization
                    Logger.INFO("Load Outlook Appointments...");
                    // the delegate return value is "true" if a synchronization stop is requested.
                    if (!COutlookAppointments.LoadAndSend(l_syncDays, SyncForm, () => StopRequested))
                    {
                        Logger.ERROR("Error Loading Outlook Appointments...");
                        Logger.WARNING("Trying alternative calendar sync method using Redemption");
                        // Runs synchronously and may block this thread for up to 30 minutes while
                        // the external process works.
                        StartAlternativeRedemptionSync(l_syncDays);
                    }

                    if (StopRequested && SyncForm.Visible)
                    {
                        SyncForm.Invoke(new MethodInvoker(() =>
                        {
                            SyncForm.LblSync = ResX.RES_SyncCancelledByUser;
                            SyncForm.SetCaptions(a_showUi);
                        }));
                    }

                    // Sync request while running? => sync again
                    if (ReRunCalendarSyncRequested() && !StopRequested)
                    {
                        Logger.INFO(_ModuleName + "." + MethodBase.GetCurrentMethod().Name + " ReRun calendar sync requested");
                        l_reRun = true;
                    }
                }

                // The form is closed when the caller asked for it or when it is not on screen.
                if (a_closeWhenFinished || !_frmSync.Visible)
                {
                    _frmSync.CloseSafe();
                }

                // The success text is shown only when the form is visible and the run was not
                // cancelled.
                if (SyncForm.Visible && !StopRequested)
                {
                    SyncForm.Invoke(new MethodInvoker(() =>
                    {
                        SyncForm.LblSync = ResX.RES_SyncSuccess;
                        SyncForm.SetCaptions(a_showUi);
                    }));
                }
                return true;
            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
                ShowError();
            }
            finally
            {
                // Runs on every exit, including the early return and exceptions; clients hear of
                // the stop with zero counts on a thread-pool task, so a slow client does not hold
                // up this thread.
                IsSyncRunning = false;
                Task.Run(() => FireOnStopped(0, 0, 0, null)).Forget();
                if (SyncForm.Visible)
                {
                    SyncForm.Invoke(new MethodInvoker(() => SyncForm.SetCaptions(a_showUi)));
                }
            }
            // Reached only after an exception was logged and reported through ShowError.
            return false;
        }

        /// <summary>
        /// Alternative calendar sync implementation using Redemption.
        /// Starts XpSyncOutlookRedemption32.exe or XpSyncOutlookRedemption64.exe as new process
        /// </summary>
        /// <param name="a_syncDays">Amount of days in past/future to sync calendar for</param>
        private static void StartAlternativeRedemptionSync(int a_syncDays)
        {
            string l_fileName = null;
            try
            {
                // The executable must match Outlook's bitness; any other value throws, which the
                // catch below logs, so no process is started.
                var l_outlookBitness = OutlookBitness.Get();
                switch (l_outlookBitness)
                {
                    case OutlookBitnesses.x86:
                        l_fileName = "XpSyncOutlookRedemption32.exe";
                        break;
                    case OutlookBitnesses.x64:
                        l_fileName = "XpSyncOutlookRedemption64.exe";
                        break;
                    default:
                        throw new NotSupportedException($"Unsupported Outlook bitness: {l_outlookBitness}");
                }

                // The sync window is the only argument, e.g. 30 days is passed as "30"; the name
                // has no path, so the failure log records the current directory with it.
                var l_process = new Process
                {
                    StartInfo = new ProcessStartInfo(l_fileName, a_syncDays.ToString())
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };

                var l_processWatch = Stopwatch.StartNew();
                l_process.Start();
                // The wait is 30 minutes, 1,800,000 ms; on timeout only a warning is logged and
                // the process is not stopped here.
                var l_success = l_process.WaitForExit((int)TimeSpan.FromMinutes(30).TotalMilliseconds);
                l_processWatch.Stop();

                if (l_success)
                {
                    Logger.INFO($"Alternative calendar sync process {l_fileName} finished in {l_processWatch.ElapsedMilliseconds}ms");
                }
                else
                {
                    Logger.WARNING($"Alternative calendar sync process {l_fileName} timed out after {l_processWatch.ElapsedMilliseconds}ms");
                }
            }
            catch (Exception exc)
            {
                Logger.ERROR($"Failed to start alternative sync method, fileName='{l_fileName}', {nameof(Environment.CurrentDirectory)}='{Environment.CurrentDirectory}', ex='{exc}'");
            }
        }

        public void StopSync(object a_options)
        {
            try
            {
                // A stop takes effect only while a live form exists; without one the flag is left
                // unchanged.
                if (_frmSync == null || _frmSync.IsDisposed)
                {
                    return;
                }
                // Read by the sync loop and by the delegate given to LoadAndSend, which ends an
                // ongoing load.
                StopRequested = true;
                if (SyncForm.Visible)
                {
                    SyncForm.Invoke(new MethodInvoker(() => { SyncForm.SetCaptions(false); }));
                }
                // Dropping the connection makes the next pass reconnect.
                CloseConnection();
            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
            }
        }        

        #endregion public methods

        #region private methods       
        private static void ResetCalendarSyncRequest()
        {
            RegistryKey registryKey = null;
            try
            {
                Logger.INFO("Reset CalendarSyncRequested start");
                // CreateSubKey opens the key or creates it when missing.
                registryKey = Registry.CurrentUser.CreateSubKey(Reg_Key_Destination);
                if (registryKey != null)
                {
                    // A bool is stored as the string "False", which is the form
                    // ReRunCalendarSyncRequested compares against.
                    registryKey.SetValue(Reg_Value, false);                    
                    Logger.INFO("Reset CalendarSyncRequested finish");
                }
                else
                {
                    Logger.ERROR(_ModuleName + "." + MethodBase.GetCurrentMethod().Name + " Failed to open registry key Software\\CALBEREL\\XPhone50\\UserPresence\\Outlook\\CalendarSyncRequested");
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            finally
            {
                registryKey?.Close();
            }
        }

        private static bool ReRunCalendarSyncRequested()
        {
            RegistryKey registryKey = null;
            var l_reRunRequested = false;
            try
            {
                // Opened read-only; a missing key or value means no request, and errors are logged
                // and also give false.
                registryKey = Registry.CurrentUser.OpenSubKey(Reg_Key_Destination);
                if (registryKey == null)
                {
                    return false;
                }

                var l_setting = registryKey.GetValue(Reg_Value);
                if (l_setting == null)
                {              
                    return false;
                }
                
                // Check if new sync request has been made during running sync
                if (l_setting.ToString().Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase))
                {
                    Logger.INFO(_ModuleName + "." + MethodBase.GetCurrentMethod().Name + " New sync request from outlook detected => re-run synchronization");
                    l_reRunRequested = true;
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            finally
            {
                registryKey?.Close();
            }
            return l_reRunRequested;
        }
        #endregion private methods

        #region IC4BGroupWareSync

        public int AddClient(IC4BGroupWareSyncEvents a_client)
        {
            const string l_methodName = "AddClient";
            try
            {
                // Increment and insert happen together under the lock, so two concurrent adds
                // cannot get the same id.
                lock (_mylock)
                {
                    _clientId++;
                    Clients.Add(_clientId.ToString(), a_client);
                }
                Logger.INFO($"{_ModuleName}.{MethodBase.GetCurrentMethod().Name} {l_methodName}, ID = " + _clientId);
                return _clientId;
            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
            }
            return 0;
        }

        public void RemoveClient(int a_clientId)
        {
            const string l_methodName = "RemoveClient";
            try
            {
                lock (_mylock)
                {
                    // An unknown id leaves the dictionary unchanged.
                    Clients.Remove(a_clientId.ToString());
                }
                Logger.INFO($"{_ModuleName}.{MethodBase.GetCurrentMethod().Name} {l_methodName}, ID = " + a_clientId);
            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
            }
        }

        internal void FireOnStarted(EnCALBERELGroupWareSyncFlags a_flags, object a_options)
        {
            try
            {
                // The lock is held while every callback runs, so AddClient and RemoveClient wait
                // until all clients are notified.
                lock (_mylock)
                {
                    foreach (var l_item in Clients)
                    {
                        // Each client has its own try, so one throwing client does not keep the
                        // rest from being notified.
                        try
                        {
                            Logger.INFO(_ModuleName + "." + MethodBase.GetCurrentMethod().Name + " Fire OnStarted (" + l_item.Key + ")...");
                            l_item.Value.OnStarted(a_flags, a_options);
                            Logger.INFO(_ModuleName + "." + MethodBase.GetCurrentMethod().Name + " ...done (Fire OnStarted " + l_item.Key + ")");
                        }
                        catch (Exception exc)
                        {
                            Logger.ERROR(exc);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
            }
        }

        public void FireOnStopped(int a_new, int a_changed, int a_deleted, object a_options)
        {
            try
            {
                lock (_mylock)
                {
                    // Same per-client isolation as FireOnStarted; called on a background task from
                    // StartSynchronization's finally block.
                    foreach (var l_item in Clients)
                    {
                        try
                        {
                            l_item.Value.OnStopped(a_new, a_changed, a_deleted, a_options);
                        }
                        catch (Exception exc)
                        {
                            Logger.ERROR(exc);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
            }
        }

        #endregion IC4BGroupWareSync

        #region CALBERELLoadSync interface

        internal void ShowError()
        {
            try
            {
                Logger.INFO("#### ShowError Invoked ####");            
                // StopSync also closes the connection, but sets the stop flag only if a live form
                // exists.
                StopSync(null);
                IsSyncRunning = false;
                if (SyncForm.Visible)
                {
                    SyncForm.Invoke(new MethodInvoker(() => { SyncForm.SetCaptions(false); }));
                    SyncForm.Invoke(new MethodInvoker(() => { SyncForm.LblSync = ResX.RES_SyncNotStarted; }));
                }
            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
            }
        }

        protected bool Initialize(Form a_syncForm)
        {
            try
            {
                // Returns false only when language loading throws, for example on a LangID that is
                // not a number.
                LoadLanguageFromRegistry();
                return true;
            }
            catch (Exception exc)
            {
                Logger.WARNING(exc);
            }
            return false;
        }

        #endregion Connection

        #region ClientConnector connection

        public ATConnectionState ClientConnectorState
        {
            get
            {
                // Without a connection, or when reading its state throws, the state is reported as
                // NotConnected.
                if (_aupClient == null) return ATConnectionState.NotConnected;

                try
                {
                    return _aupClient.State;
                }
                catch (Exception exc)
                {
                    Logger.WARNING(exc);
                }
                return ATConnectionState.NotConnected; 
            }
        }

        /// <summary>
        /// Initializes the connection to the AUP server (UIService)
        /// </summary>
        protected bool InitAUPConnection(Form a_syncForm)
        {
            try
            {
                // An existing live connection is reused, so the loop in StartSynchronization
                // connects only once unless it was closed.
                if (IsConnected())
                {
                    Logger.INFO("ClientConnector is connected");
                    return true;
                   
                }

                var client = new AUPConnection();
                if (client.InitClientConnection(a_syncForm))
                {
                    // The new connection is stored only after it initialized successfully, and the
                    // configuration comes from it.
                    _aupClient = client;
                    _config = client.GetConfiguration(OriginName);
                    return true;
                }
                // A failed attempt installs the default Outlook configuration; after an exception
                // _config keeps its previous value.
                _config = CConfiguration.GetDefaultConfiguration(EnOriginName.Outlook);
                return false;
            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
            }
            return false;
        }

        /// <summary>
        /// After this call, IsConnected() must be checked to check if the 
        /// connection is available
        /// </summary>
        protected async Task<bool> InitAUPConnectionAsync(Form a_syncForm)
        {
            try
            {
                if (IsConnected())
                {
                    Logger.INFO("ClientConnector is connected");
                    return true;
                }

                // Unlike the synchronous variant, a failed attempt here does not install the
                // default configuration.
                var aupClient = new AUPConnection();

                if (await aupClient.InitClientConnectionAsync(a_syncForm))
                {
                    _aupClient = aupClient;
                    _config = aupClient.GetConfiguration(OriginName);
                    return true;
                }

            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
            }
            return false;
        }

        /// <summary>
        /// Checks if the component is connected to the Client Connector
        /// </summary>
        protected bool IsConnected()
        {
            try
            {
                // Any error while querying the connection is logged and counted as not connected.
                if (_aupClient == null)
                {
                    return false;
                }
                return _aupClient.IsConnected();
            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
            }
            return false;
        }

        #endregion ClientConnector connection

        /// <summary>
        /// Diese Methode liest die Spracheinstellung aus der Registry aus
        /// </summary>
        protected void LoadLanguageFromRegistry()
        {
            var l_sLangID = "";
            // The Wow6432Node path is tried first and the plain path only when that gives nothing.
            if (CCHelper.GetRegistryValue(RegistryHive.CurrentUser, @"Software\Wow6432Node\CALBEREL\XPhone50\Localization\LangID", "LangID") != null)
            {
                l_sLangID = CCHelper.GetRegistryValue(RegistryHive.CurrentUser, @"Software\Wow6432Node\CALBEREL\XPhone50\Localization\LangID", "LangID").ToString();
            }
            if (string.IsNullOrEmpty(l_sLangID) && CCHelper.GetRegistryValue(RegistryHive.CurrentUser, @"Software\CALBEREL\XPhone50\Localization\LangID", "LangID") != null)
            {
                l_sLangID = CCHelper.GetRegistryValue(RegistryHive.CurrentUser, @"Software\CALBEREL\XPhone50\Localization\LangID", "LangID").ToString();
            }

            // The value is parsed as a numeric culture id, e.g. "1033" gives en-US; a non-numeric
            // value throws, and an empty one leaves Language and ResX.Culture unchanged.
            if (!string.IsNullOrEmpty(l_sLangID))
            {
                Language = new CultureInfo(Convert.ToInt32(l_sLangID));
                ResX.Culture = Language;
            }
        }

        protected static IATLog Logger
        {
            // Each access returns the shared Log.Write instance.
            get { return Log.Write; }
        }
       
    }
}
