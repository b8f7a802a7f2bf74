/*
 * Runs one calendar sync pass. It reads appointments from the Notes client and pushes them to the
 * XPhone server, while holding a lazily created progress form, a client connector connection and a
 * set of registered event listeners. StartSynchronization drives the flow: InitAUPConnection
 * connects and fills the configuration, the Notes appointments for SyncDays days are loaded,
 * SendToXPhoneServer uploads them, and FireOnStopped reports the loaded count to the listeners on
 * a new thread. StopSync only raises a flag, which StartSynchronization checks between its steps.
 * _mylock guards the listener dictionary, the running-flag setter and lazy configuration loading.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.XPhoneConnector;
using CALBEREL.XpSyncNotesDotNet.CalendarListing;
using CALBEREL.Atlas.ClientConfig;

namespace CALBEREL.XpSyncNotesDotNet
{
    internal class ModSynchronizerBase
    {
        /// <summary>
        /// Taken by AddClient, RemoveClient, both Fire methods, GetConfig and the IsSyncRunning
        /// setter. The Fire methods hold it while calling each listener, so another thread that
        /// adds or removes a client waits until the notification loop ends.
        /// </summary>
        protected readonly object _mylock = new object();

        /// <summary>
        /// Keyed by the decimal string of the ID handed out by AddClient, so RemoveClient must
        /// convert the same number back to a string.
        /// </summary>
        protected Dictionary<string, IC4BGroupWareSyncEvents> _clients;
        /// <summary>
        /// Last ID handed out; it starts at 0, so the first client gets 1 and 0 can mean failure
        /// from AddClient.
        /// </summary>
        protected Int32 _ClientID = 0;
        protected CConfiguration _config = null;
        /// <summary>
        /// Read and written without the lock; StopSync sets it and StartSynchronization polls it
        /// directly and through the callback given to the appointment loader.
        /// </summary>
        protected bool _stopRequested;
        protected bool _isSyncRunning;
        public const EnOriginName OriginName = EnOriginName.Notes;

        /// <summary>
        /// Only assigned after InitClientConnection succeeds, and cleared by CloseConnection before
        /// the old client is closed.
        /// </summary>
        protected AUPConnection _aupClient = null;
        private frmSync _frmSync = null;

        /// <summary>
        /// Every time the getter finds no form or a disposed one, it builds a new form and runs
        /// Initialize, so the language is reloaded from the registry for each new form. The setter
        /// only acts on null, which closes the form; any other value is ignored.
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

        // calling method must delete UIform instance
        public bool CloseForm()
        {
            // Clearing the field before Close means a throwing Close still leaves no stale
            // reference, and the next SyncForm read builds a fresh form.
            var frmToClose = _frmSync;
            _frmSync = null;

            try
            {
                frmToClose?.Close();

                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }

        public void CloseConnection()
        {
            var client = _aupClient;
            _aupClient = null; // reset 1st time, if closing fails, no client available anymore
            client?.CloseSafe(null);
        }


        /// <summary>
        /// The connection is released before the form, and each step catches its own failure, so a
        /// failing form close cannot keep the connection open.
        /// </summary>
        public void Close()
        {
            CloseConnection();
            CloseForm();
        }

        /// <summary>
        /// Returns false when reading the language throws, for example when the stored LangID is
        /// not a number and Convert.ToInt32 fails.
        /// </summary>
        protected bool Initialize(Form a_syncForm)
        {
            try
            {
                LoadLanguageFromRegistry();
                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }



        /// <summary>
        /// The current state of the client connector
        /// </summary>
        /// <returns>client connector state or closed if exception occurs</returns>
        public ATConnectionState ClientConnectorState
        {
            // A missing client and an exception while reading State both map to NotConnected.
            get
            {
                if (_aupClient == null)
                    return ATConnectionState.NotConnected;

                try
                {
                    return _aupClient.State;
                }
                catch (Exception e)
                {
                    Logger.WARNING(e);
                }
                return ATConnectionState.NotConnected;
            }
        }

        public CConfiguration Config
        {
            get { return _config; }
        }

        /// <summary>
        /// Double-checked loading: the fast path reads _config without the lock, and the check is
        /// repeated inside the lock so two callers cannot both connect. InitAUPConnection stores a
        /// default configuration on a failed connect, so the result is only null here when it
        /// threw. With initAupConnectionIfNecessary false and nothing loaded yet, null is returned.
        /// </summary>
        public CConfiguration GetConfig(bool initAupConnectionIfNecessary)
        {
            var result = _config;
            if (result != null)
                return result;
            if (initAupConnectionIfNecessary)
            {
                lock (_mylock)
                {
                    if (_config != null)
                        return _config;
                    InitAUPConnection(null);
                    result = _config;
                }
            }

            return result;
        }


        #region PROPERTIES

        /// <summary>
        /// With no configuration loaded, reading _config.SyncDays throws a NullReferenceException,
        /// which is logged, and DefaultSyncDays (30) is returned instead.
        /// </summary>
        public int SyncDays
        {
            get
            {
                try
                {
                    return _config.SyncDays;
                }
                catch (Exception e)
                {
                    Logger.WARNING(e);
                }
                return DefaultSyncDays;
            }
        }

        public CultureInfo Language { get; set; }

        public bool ForceUpdate { get; set; }

        protected Dictionary<string, IC4BGroupWareSyncEvents> Clients
        {
            get
            {
                return _clients ?? (_clients = new Dictionary<string, IC4BGroupWareSyncEvents>());
            }
        }

        public bool IsSyncRunning
        {
            get { return _isSyncRunning; }
            // Only the setter locks; the getter reads the field directly.
            set
            {
                lock (_mylock)
                {
                    _isSyncRunning = value;
                }
            }
        }

        public bool StopRequested
        {
            get { return _stopRequested; }
            set { _stopRequested = value; }
        }
        #endregion

        #region CALENDAR-SYNCHRONISATION-METHODS


        public void StartSynchronization(bool a_closeWhenFinished, bool a_showUI)
        {
            int appointmentCount = 0;
            try
            {
                Logger.INFO($"a_showUI = {a_showUI}");
                // Reading SyncForm here creates the form when none exists, so a form instance
                // exists even when the UI is not requested.
                Logger.INFO($"SyncForm.Visible = {SyncForm.Visible}");
                frmSync syncForm = null;
                // syncForm stays null unless the UI is requested, so InitAUPConnection then
                // connects without a form.
                if (a_showUI)
                {
                    syncForm = SyncForm;
                }

                // The flag is cleared again on the normal path and in finally, so an exception or
                // early return also resets it.
                IsSyncRunning = true;
                StopRequested = false;

                InitAUPConnection(syncForm);

                Logger.INFO($"ClientConnector Status = {ClientConnectorState}.");
                if (SyncForm.Visible)
                {
                    // Invoke runs SetCaptions on the thread that owns the form, because this
                    // method may run on another thread.
                    SyncForm.Invoke(new MethodInvoker(() => SyncForm.SetCaptions(a_showUI)));
                }

                Logger.INFO($" _config = {_config?.ToString()}");
                if (StopRequested)
                {
                    Logger.INFO("StopRequested = true, before loading Notes Appointments from Notes Client");
                    return;
                }

                Logger.INFO("Load Notes Appointments from Notes Client...");

                // The lambda lets the loader poll StopRequested while it runs, so a stop can end
                // loading early.
                CNotesAppointments notesAppointments = CNotesAppointments.Load(SyncDays, SyncForm, () => StopRequested);
                appointmentCount = notesAppointments.GetCount();

                if (notesAppointments == null)
                {
                    Logger.INFO("CNotesAppointments.Load() == null. Leaving...");
                    return;
                }

                if (StopRequested)
                {
                    Logger.INFO("StopRequested = true, before sending Notes Appointments to XPhone Server");
                    return;
                }
                Logger.INFO("Send Notes Appointments to XPhone Server...");

                if (SyncForm.Visible)
                {
                    // The label is cleared and the progress bar filled to 100 before the upload
                    // starts.
                    SyncForm.InvokeSafe(sform => { sform.LblSync = ""; sform.PgbValue = 100; });
                }

                SendToXPhoneServer(notesAppointments);
                // A stop raised during the upload does not undo it; it only switches the label to
                // the cancelled text.
                if (StopRequested)
                {
                    Logger.INFO("StopRequested = true, after sending Notes Appointments to XPhone Server");
                    if (SyncForm.Visible)
                    {
                        SyncForm.Invoke(new MethodInvoker(() =>
                        {
                            SyncForm.LblSync = ResX.RES_SyncCancelledByUser;
                            SyncForm.SetCaptions(a_showUI);
                        }));
                    }
                }

                IsSyncRunning = false;

                // The form is closed when the caller asked for it, or when it is hidden, such as
                // one created only by the Visible reads above.
                if (a_closeWhenFinished || !_frmSync.Visible)
                {
                    _frmSync.CloseSafe();
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            finally
            {
                // The finally block runs after early returns and exceptions too, so the flag is
                // reset and listeners are told on every path. appointmentCount stays 0 unless
                // loading completed. For example, 12 loaded appointments give OnStopped(12, 0, 0,
                // null). Changed and deleted are always 0 here. The call runs on a new thread, so
                // a slow listener does not hold up this method.
                IsSyncRunning = false;
                var methodInvoker = new ThreadStart(() =>
                {
                    FireOnStopped(appointmentCount, 0, 0, null);
                });
                Thread ThreadFireOnStopped = new Thread(methodInvoker.Invoke);
                ThreadFireOnStopped.Start();
                if (SyncForm.Visible)
                {
                    SyncForm.InvokeSafe(syncForm => { syncForm.SetCaptionsRunning(); syncForm.PgbValue = 0; });
                }
            }
        }
        /// <summary>
        /// Returns false for null input or any exception; otherwise it returns the server call's
        /// result.
        /// </summary>
        protected bool SendToXPhoneServer(CNotesAppointments appointments)
        {
            if (appointments == null)
            {
                return false;
            }

            Int32 loadCount = appointments.GetCount();


            Boolean bReturn = false;
            // Names the step for the error log; only one step is recorded before the upload.
            String sAction = "<unknown>";
            try
            {
                sAction = "UpdateAppointments2";

                // The using block disposes the connector even when UpdateAppointmentData throws.
                using (UserPresenceConnector uPresence = new UserPresenceConnector())
                {
                    var loggedUser = uPresence.UserGuid;
                    var serverList = CNotesAppointments.CreateServerListForUser(appointments, loggedUser);
                    // A null list is only logged and is still passed to UpdateAppointmentData.
                    if (serverList==null)
                    {
                        Logger.INFO("CalendarAppointmentListData == null. Not appointments available.");
                    }

                    Logger.INFO(string.Format("Send {0} Notes Appointments to XPhone Server.\nClientVersion: {1}. UserGuid:{2}", loadCount, (int)uPresence.ClientVersion, loggedUser));
                    
                    bReturn = uPresence.UpdateAppointmentData(serverList);

                    Logger.INFO(string.Format("Loaded {0} appointments send.", loadCount));
                }

                if (bReturn)
                {
                    Logger.INFO("Sending successfully finished.");
                }

                return bReturn;
            }
            catch (Exception e)
            {
                Logger.ERROR(() => $"Cannot send Notes Appointments to XPhone Server.\nAction: {sAction}\n\nException: {e}\n\nInnerException: {e.InnerException}");
            }
            return false;
        }

        /// <summary>
        /// The flag is set first, so it holds even if form handling fails. The early return on a
        /// missing or disposed form avoids reading SyncForm, which would create a new form.
        /// </summary>
        public void StopSync(object a_options)
        {
            try
            {
                StopRequested = true;
                if (_frmSync == null || _frmSync.IsDisposed)
                {
                    return;
                }
                if (SyncForm.Visible)
                {
                    SyncForm.Invoke(new MethodInvoker(() => SyncForm.SetCaptions(true)));
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }

        /// <summary>
        /// The counter increment and dictionary insert share the lock, so two callers never get the
        /// same ID. Registering the same listener twice gives it two IDs, and it is notified twice.
        /// </summary>
        public Int32 AddClient(IC4BGroupWareSyncEvents a_client)
        {
            try
            {
                lock (_mylock)
                {
                    _ClientID++;
                    Clients.Add(_ClientID.ToString(), a_client);
                }

                Logger.INFO("AddClient, ID = " + _ClientID.ToString());
                return _ClientID;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return 0;
        }

        /// <summary>
        /// An unknown ID changes nothing, because Dictionary.Remove returns false instead of
        /// throwing.
        /// </summary>
        public void RemoveClient(Int32 a_clientID)
        {
            try
            {
                lock (_mylock)
                {
                    Clients.Remove(a_clientID.ToString());
                }

                Logger.INFO("RemoveClient, ID = " + a_clientID.ToString());
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }

        /// <summary>
        /// An exception from one listener ends the loop, so the listeners after it get no call in
        /// that pass; the exception is only logged.
        /// </summary>
        public void FireOnStarted(EnCALBERELGroupWareSyncFlags a_flags, object a_options)
        {
            try
            {
                lock (_mylock)
                {
                    foreach (var pair in Clients)
                    {
                        Logger.INFO("Fire OnStarted...");
                        pair.Value.OnStarted(a_flags, a_options);
                        Logger.INFO("...done (Fire OnStarted)");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.ERROR($"Exception: {e}");
            }
        }

        /// <summary>
        /// Same delivery rules as FireOnStarted. StartSynchronization calls this from a separate
        /// thread, so it can overlap with AddClient or RemoveClient, which wait on the same lock.
        /// </summary>
        public void FireOnStopped(Int32 a_new, Int32 a_changed, Int32 a_deleted, object a_options)
        {
            try
            {
                lock (_mylock)
                {
                    foreach (var pair in Clients)
                    {
                        pair.Value.OnStopped(a_new, a_changed, a_deleted, a_options);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.ERROR($"Exception: {e}");
            }
        }
        #endregion

        #region CLIENT CONNECTOR GENERAL

        /// <summary>
        /// An existing live connection keeps its configuration. A failed connect stores the default
        /// configuration but leaves _aupClient unchanged. An exception leaves both fields as they
        /// were.
        /// </summary>
        protected bool InitAUPConnection(Form a_syncForm)
        {
            try
            {
                if (IsConnected())
                {
                    Logger.INFO("ClientConnector is connected");
                    return true;
                }

                var client_ = new AUPConnection();
                if (client_.InitClientConnection(a_syncForm))
                {
                    _aupClient = client_;
                    _config = client_.GetConfiguration(OriginName);
                    return true;
                }
                _config = CConfiguration.GetDefaultConfiguration(OriginName);
                return false;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// Unlike InitAUPConnection, a failed connect here leaves _config unchanged instead of
        /// storing the default configuration.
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

                var client_ = new AUPConnection();
                if (await client_.InitClientConnectionAsync(a_syncForm))
                {
                    _aupClient = client_;
                    _config = client_.GetConfiguration(OriginName);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        ///   Checks if the client connector is connected.
        /// </summary>
        /// <returns>connection status</returns>
        protected bool IsConnected()
        {
            // A missing client or an exception from the client's check both give false.
            try
            {
                if (_aupClient == null) return false;
                return _aupClient.IsConnected();
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        protected void LoadLanguageFromRegistry()
        {
            // The Wow6432Node path is tried first, and the plain path only when it gave no value.
            string sLangID = "";
            string sRegistryHkcu64 = @"Software\Wow6432Node\CALBEREL\XPhone50\Localization\LangID";

            // The value is read twice for each path, once for the null check and once to convert
            // it to a string.
            if (CCHelper.GetRegistryValue(RegistryHive.CurrentUser, sRegistryHkcu64, "LangID") != null)
            {
                sLangID = CCHelper.GetRegistryValue(RegistryHive.CurrentUser, sRegistryHkcu64, "LangID").ToString();
            }

            sRegistryHkcu64 = @"Software\CALBEREL\XPhone50\Localization\LangID";
            if (string.IsNullOrEmpty(sLangID))
            {
                if (CCHelper.GetRegistryValue(RegistryHive.CurrentUser, sRegistryHkcu64, "LangID") != null)
                {
                    sLangID = CCHelper.GetRegistryValue(RegistryHive.CurrentUser, sRegistryHkcu64, "LangID").ToString();
                }
            }

            // The value is taken as an integer culture ID, for example "1031" gives new
            // CultureInfo(1031). ResX.Culture is set too, so resource strings follow it. If
            // neither path has a value, Language and ResX.Culture keep their earlier values.
            if (!string.IsNullOrEmpty(sLangID))
            {
                Language = new CultureInfo(Convert.ToInt32(sLangID));
                ResX.Culture = Language;
            }
        }
        protected static IATLog Logger => Log.Write;
        #endregion

        /// <summary>
        /// Used by SyncDays when no configuration is loaded.
        /// </summary>
        public const int DefaultSyncDays = 30;
    }
}
