/*
 * Keeps an external Office 365 calendar synchronization process running while the client is in its
 * background-task state, and handles UI requests that need that process. A one-shot timer re-arms
 * itself after each check. Each check reads the user's presence options and then starts the
 * process through an XpProcessConnector when Outlook 365 sync is enabled and configured, or stops
 * it when sync is disabled or a restart was requested. Messenger messages from the UI start a
 * manual sync, create call-notification mails, meetings and categories, or ask whether the process
 * is connected. These paths share m_processConnector, m_triggeredManually and m_restartRequired
 * with the timer callback. Start must be called with a model before any check does work, and
 * Dispose unregisters the handlers and tears the process down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.ClientSync.Calendar;
using CALBEREL.XPhone.ClientSync.ExternalProcess.Client;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;

namespace CALBEREL.XPhone.Commander
{
    /// <summary>
    /// The instance is passed to the process connector as the callback target, so the sync process
    /// calls OnSyncError and RequestReRegisterAllUsers on it; exception details are returned in
    /// faults.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    class XPOffice365SyncProcessMonitor : IDisposable, IClientCalendarSynchronizationServiceCallback
    {
        private readonly IATLog m_logger;
        private XPhoneClient m_model;
        /// <summary>
        /// One-shot timer for the periodic check: its period is -1 ms, so it fires once and
        /// CheckForProcessAndStartIfNecessary schedules the next run itself, which keeps checks
        /// from overlapping.
        /// </summary>
        private Timer m_timer;
        /// <summary>
        /// Created only when a manual start launches a new process; after killProcessIntervall it
        /// calls TryStopProcess with true, which ends the process and announces completion.
        /// </summary>
        private Timer m_killProcessTimer;
        /// <summary>
        /// True while a manual sync is in progress; the periodic check then neither stops the
        /// process nor clears a pending restart.
        /// </summary>
        private bool m_triggeredManually;
        /// <summary>
        /// Set by a RestartOffice365Sync message; the next check that is not blocked by a manual
        /// run stops the process, and a later check starts it again with current settings.
        /// </summary>
        private bool m_restartRequired;
        /// <summary>
        /// True until the first automatic start has scheduled a category push, so that push happens
        /// once per instance.
        /// </summary>
        private bool m_syncCategoriesOnStartup;
        private static readonly TimeSpan killProcessIntervall = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan intervall = TimeSpan.FromSeconds(20);
        /// <summary>
        /// -1 ms is the Timer value for "never", used both to disable the timer and as a period
        /// meaning no repetition.
        /// </summary>
        private static readonly TimeSpan intervallDisabled = TimeSpan.FromMilliseconds(-1);

        /// <summary>
        /// Connection to the external process; null before the first start and after
        /// TryStopProcess.
        /// </summary>
        private XpProcessConnector<IClientCalendarSynchronizationService> m_processConnector;
        private Office365CalendarUserDataHelper m_office365CalendarUserDataHelper;

        public XPOffice365SyncProcessMonitor(IATLog a_logger)
        {
            m_logger = a_logger;
            // The handler only logs unhandled exceptions from anywhere in the AppDomain; Dispose
            // removes it again.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // The default Messenger keeps this instance as recipient until Dispose unregisters
            // both handlers.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<ViewControllerMessage>(this, HandleViewControllerMessage);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<BoolCallbackMessage>(this, HandleBoolCallbackMessage);
            m_syncCategoriesOnStartup = true;
        }

        /// <summary>
        /// Called by the sync process. The error is logged and the stop is queued to the thread
        /// pool, so this callback returns without waiting for the process that is calling it to be
        /// shut down; null state means no completion message.
        /// </summary>
        public void OnSyncError( string a_errorMessage )
        {
            try
            {
                m_logger.ERROR(a_errorMessage);
                ThreadPool.QueueUserWorkItem(TryStopProcess);
            }
            catch ( Exception ex )
            {
                m_logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Part of the callback contract; no action is taken for this request.
        /// </summary>
        public void RequestReRegisterAllUsers()
        {
        }

        /// <summary>
        /// A repeated Start after Stop reuses the existing timer and re-arms it; the first check
        /// runs 20 seconds later.
        /// </summary>
        public void Start( XPhoneClient a_model )
        {
            m_model = a_model;
            if (m_timer == null)
                m_timer = new Timer(CheckForProcessAndStartIfNecessary, null, intervall, intervallDisabled);
            else
                m_timer.Change(intervall, intervallDisabled);
        }

        void CurrentDomain_UnhandledException( object sender, UnhandledExceptionEventArgs e )
        {
            m_logger.ERROR(e);
        }

        /// <summary>
        /// Requires an earlier Start, because m_timer is used directly. Clearing m_model first
        /// makes a check that is already running skip re-arming in its finally block. The boxed
        /// m_triggeredManually is passed as state, so stopping during a manual run also resets the
        /// flag and sends the completion message.
        /// </summary>
        public void Stop()
        {
            m_model = null;
            m_timer.Change(intervallDisabled, intervallDisabled);
            TryStopProcess(m_triggeredManually);
        }

        /// <summary>
        /// The model is read once into a local because Stop can clear the field on another thread
        /// during the check.
        /// </summary>
        private void CheckForProcessAndStartIfNecessary( object state )
        {
            try
            {
                var model = m_model;
                // Work happens only in the Running_EnableBackgroundTasks state; in any other state
                // the finally block just re-arms the timer.
                if( model == null || model.ClientProcessState != XPClientProcessState.Running_EnableBackgroundTasks)
                    return;

                // A false answer, which also results from missing configuration or an exception,
                // stops the process, and so does a pending restart.
                if (!PresenceOptionsAllowOutlook365Sync().Result || m_restartRequired)
                {
                    // During a manual run nothing is stopped and m_restartRequired stays set, so
                    // the restart happens on the first check after the manual run ends.
                    if (!m_triggeredManually)
                    {
                        m_restartRequired = false;
                        TryStopProcess(null);
                    }
                }
                else
                    TryStartClientSync();
            }
            catch (Exception ex)
            {
                TryStopProcess(null);
                m_logger.ERROR(ex);
            }
            finally
            {
                // Re-arming in finally keeps the chain of checks going after an exception;
                // ObjectDisposedException covers Dispose releasing the timer between the check and
                // Change.
                if (m_model != null)
                {
                    try
                    {
                        m_timer.Change(intervall, intervallDisabled);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure a connected sync process exists and returns whether it does. When one is
        /// already connected, a manual call only forces an update, pushes categories and reports
        /// completion later. Otherwise it loads the user data for this app, tenant and user,
        /// launches the process and initializes it with that data and the configured sync days.
        /// Failures are logged, any launched process is killed, and the method returns false.
        /// </summary>
        private bool TryStartClientSync( bool a_triggeredManually = false )
        {
            try
            {
                // Item1 is the app id, Item2 the tenant, Item3 the number of sync days; a null
                // tuple, an empty app id or an empty tenant stops the process and returns false.
                var params10 = GetOutlook365AzureIds().Result;
                if( params10 == null ||
                    params10.Item1.IsEmptyGuid ||
                    string.IsNullOrEmpty( params10.Item2 ) )
                {
                    m_logger.ERROR("Office 365 App Id or Tenant Id not configured, unable to start office 365 calendar sync");
                    TryStopProcess( null );
                    return false;
                }

                var azureAppId = params10.Item1;
                var azureTenantId = params10.Item2;

                if ( SyncInitializedAndConnected() )
                {
                    // A manual request on a running process starts no new process; the completion
                    // message follows after the same 30 seconds that a fresh manual start waits
                    // before its kill timer fires.
                    if (a_triggeredManually)
                    {
                        m_processConnector.Connection.ForceUpdate();
                        
                        Task.Factory.StartNew( async () => SyncCategories());

                        Task.Factory.StartNew( async () =>
                        {
                            await Task.Delay(killProcessIntervall);
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(ViewControllerMessage.O365ClientCalendarSyncCompleted());
                        });

                        // Clearing the flag re-enables the stop and restart handling of the
                        // periodic check.
                        m_triggeredManually = false;
                        return true;
                    } 

                    return true;
                }

                var componentServer = m_model.GetComponentThrow<XPComponentServer>();
                if(componentServer == null)
                    return false;

                // The communication user id, derived from the server component's user URI, selects
                // the stored user data together with the app and tenant ids.
                var commUserId = componentServer.UserUri.ToUserGuid();
                m_office365CalendarUserDataHelper = new Office365CalendarUserDataHelper(m_logger, azureAppId, azureTenantId, commUserId);
                var clientSyncUserData = m_office365CalendarUserDataHelper.GetUserData();

                if( clientSyncUserData == null )
                {
                    m_logger.WARNING("Office 365 Client User Data is null");
                    return false;
                }

                // This instance is passed as callback target so the process can report errors back
                // through OnSyncError.
                m_processConnector = new XpProcessConnector<IClientCalendarSynchronizationService>( m_logger, "XpClientSyncOffice365Calendar", string.Empty, this, string.Empty );
                m_processConnector.Start();

                if(a_triggeredManually)
                {
                    m_processConnector.Connection.Initialize(clientSyncUserData, params10.Item3);
                    // A manual run is time-limited: the kill timer passes true as state, so
                    // TryStopProcess ends the process after 30 seconds and resets the manual flag.
                    // No timer is created if one already exists.
                    if (m_killProcessTimer == null)
                        m_killProcessTimer = new Timer(TryStopProcess, true, killProcessIntervall, intervallDisabled);
                }
                else
                {
                    m_processConnector.Connection.Initialize(clientSyncUserData, params10.Item3);

                    // After 10 seconds the signed-in username is read from the process; if the
                    // account is to be remembered, it is stored as the e-mail in the persisted
                    // user data.
                    Task.Factory.StartNew( async () =>
                    {
                        await Task.Delay(TimeSpan.FromSeconds(10));
                        var username = m_processConnector.Connection.GetUsername();
                        if(!string.IsNullOrEmpty(username) && clientSyncUserData.RememberAccount)
                        {
                            clientSyncUserData.Email = username;
                            m_office365CalendarUserDataHelper.PersistData(clientSyncUserData);
                        }
                    });

                    // Categories are pushed only after the first automatic start of this instance,
                    // 10 seconds after launch.
                    if (m_syncCategoriesOnStartup)
                    {
                        m_syncCategoriesOnStartup = false;
                        Task.Factory.StartNew( async () =>
                        {
                            await Task.Delay(TimeSpan.FromSeconds(10));
                            SyncCategories();
                        });
                    }
                }

                return true;
            }
            catch ( Exception ex )
            {
                // A process launched before the failure is killed.
                m_processConnector?.KillProcess();
                m_logger.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Used by both the periodic check and the running-state query; a connector that exists but
        /// reports no connection counts as not running.
        /// </summary>
        private bool SyncInitializedAndConnected()
        {
            return m_processConnector != null && m_processConnector.IsConnected;
        }

        /// <summary>
        /// Reads the Outlook 365 app id, tenant and sync-day count from a new presence config
        /// session. A missing component, session or options object yields null. An exception also
        /// yields null and stops the process.
        /// </summary>
        private async Task<Tuple<ATGuid, string, int>> GetOutlook365AzureIds()
        {
            try
            {
                var componentConfiguration = m_model.GetComponent<XPComponentConfiguration>();
                if(componentConfiguration == null)
                    return null;

                var presenceConfiguration = componentConfiguration.Presence;
                if(presenceConfiguration == null)
                    return null;

                var configSession = await presenceConfiguration.CreateConfigSessionAsync();
                if(configSession == null)
                    return null;

                var userConfig = configSession.Options;
                if(userConfig == null)
                    return null;

                var appId = default(ATGuid);
                // If parsing fails, appId keeps its default value.
                ATGuid.TryParse(userConfig.GroupWareOutlook365AppId, ref appId);
                return Tuple.Create(appId, userConfig.GroupWareOutlook365Tenant, userConfig.GroupWareSyncDays);
            }
            catch ( Exception ex )
            {
                TryStopProcess(null);
                m_logger.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Sync is allowed only when the local groupware sync type is SyncWithOutlook365 and
        /// automatic groupware sync is enabled. Any missing piece yields false, and an exception
        /// stops the process and also yields false.
        /// </summary>
        private async Task<bool> PresenceOptionsAllowOutlook365Sync()
        {
            try
            {
                var componentConfiguration = m_model.GetComponent<XPComponentConfiguration>();
                if(componentConfiguration == null)
                    return false;

                var presenceConfiguration = componentConfiguration.Presence;
                if(presenceConfiguration == null)
                    return false;

                var configSession = await presenceConfiguration.CreateConfigSessionAsync();
                if(configSession == null)
                    return false;

                var userConfig = configSession.Options;
                if(userConfig == null)
                    return false;

                if (userConfig.GroupWareLocalSyncType == AUPGroupWareLocalSyncType.SyncWithOutlook365 && userConfig.GroupWareAutoEnabled)
                    return true;
            }
            catch ( Exception ex )
            {
                TryStopProcess(null);
                m_logger.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// The object parameter lets this serve as timer callback, thread-pool work item and direct
        /// call. Any connector is disposed and cleared. Only a boxed true additionally ends a
        /// manual run; null and false just stop the process.
        /// </summary>
        private void TryStopProcess(object state)
        {
            try
            {
                if( m_processConnector != null )
                {
                    // A connector whose process is not connected is only disposed, not killed.
                    if(m_processConnector.IsConnected)
                        m_processConnector?.KillProcess();

                    m_processConnector.Dispose();
                    m_processConnector = null;
                }

                if(state is bool)
                {
                    bool manualCall = (bool)state;
                    if(manualCall)
                    {
                        // Resetting the flag lets a new StartO365ClientCalendarSync message be
                        // accepted and lets the periodic check manage the process again.
                        m_triggeredManually = false;
                        if (m_killProcessTimer != null)
                            m_killProcessTimer = null;

                        // The completion message is sent from a separate task rather than on the
                        // calling thread.
                        Task.Factory.StartNew( ()=>GalaSoft.MvvmLight.Messaging.Messenger.Default.Send( ViewControllerMessage.O365ClientCalendarSyncCompleted()));
                    }
                }
            }
            catch ( Exception ex )
            {
                // Errors are only traced, so a failed stop is never passed on to callers such as
                // Dispose or the timer.
                m_logger.TRACE(ex);
            }
        }

        /// <summary>
        /// Nothing awaits this async void handler, so the try block must catch errors that occur
        /// after an await. Each action except stop and restart first ensures a running process via
        /// TryStartClientSync and sends an error message through the Messenger if that fails.
        /// </summary>
        private async void HandleViewControllerMessage(ViewControllerMessage a_message)
        {
            try
            {
                switch( a_message.State )
                {
                    case ViewControllerMessageState.CreateOffice365CallNotification:
                        if( a_message.Office365CallNotificationData == null )
                        {
                            m_logger.ERROR("CallNotification Data is null");
                            break;
                        }

                        if(!TryStartClientSync(false))
                        {
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(Resource.Principal_Office365ConnectionFailed, MessengerToken.ShowError);
                            break;
                        }

                        var cnData = a_message.Office365CallNotificationData;
                        // A non-empty mail id is opened in the browser on a separate task. If
                        // opening fails, the wrapped exception reaches the catch below and is
                        // logged.
                        var mailIdRes = await m_processConnector.Connection.CreateCallNotificationMail(cnData);
                        if (!string.IsNullOrEmpty(mailIdRes))
                            await Task.Factory.StartNew(() => ShowOffice365MessageItemInBrowser(mailIdRes));
                        
                        break;
                    case ViewControllerMessageState.CreateOffice365Meeting:
                        if (a_message.Office365XPhoneMeetingData == null)
                        {
                            m_logger.ERROR("Meeting Data is null");
                            break;
                        }
                        var xpEventData = a_message.Office365XPhoneMeetingData;

                        if (!TryStartClientSync(false))
                        {
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(Resource.Principal_Office365PrepareMeetingFailed, MessengerToken.ShowError);
                            break;
                        }

                        // The meeting is opened and a success notification is sent only when the
                        // process returns a non-empty event id.
                        var appointmentIdRes = await m_processConnector.Connection.CreateEvent(xpEventData);
                        if( !string.IsNullOrEmpty( appointmentIdRes ) )
                        {
                            await Task.Factory.StartNew(() => ShowOffice365AppointmentItemInBrowser(appointmentIdRes));
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(Resource.Principal_Office365PrepareMeetingSuccessfull, MessengerToken.NotificationMessage);
                        }
                        break;
                    case ViewControllerMessageState.StartO365ClientCalendarSync:
                        // A second start request while a manual run is active is ignored.
                        if (m_triggeredManually)
                            break;

                        m_triggeredManually = true;

                        // If the start fails, the flag is reset immediately so later requests and
                        // the periodic check are not blocked.
                        if (!TryStartClientSync(true))
                        {
                            m_triggeredManually = false;
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(Resource.Principal_Office365ManualSyncStartFailed, MessengerToken.ShowError);
                            break;
                        }

                        break;
                    case ViewControllerMessageState.StopO365ClientCalendarSync:
                        // Only kills the process; the connector is neither disposed nor cleared
                        // here.
                        m_processConnector?.KillProcess();
                        break;
                    case ViewControllerMessageState.RestartOffice365Sync:
                        // The restart is carried out by the periodic check, not here.
                        m_restartRequired = true;
                        break;
                    case ViewControllerMessageState.Office365SyncCategories:
                        if (!TryStartClientSync(false))
                        {
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(Resource.Principal_Office365ConnectionFailed, MessengerToken.ShowError);
                            break;
                        }
                        await Task.Factory.StartNew( SyncCategories);
                        break;
                }
            }
            catch ( Exception ex )
            {
                m_logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Answers only the running-state query, through the message's callback; other states are
        /// ignored.
        /// </summary>
        private void HandleBoolCallbackMessage(BoolCallbackMessage a_message)
        {
            try
            {
                if(a_message.State == ViewControllerMessageState.IsOffice365ClientCalendarSyncProcessRunning)
                    a_message.CallBack(SyncInitializedAndConnected());
            }
            catch ( Exception ex )
            {
                m_logger.ERROR(ex);
            }
        }
        
        private async void SyncCategories()
        {
            try
            {
                // A null pattern list skips the push; an empty list is still sent.
                var patterns = LoadPatterns();
                if (patterns == null)
                {
                    m_logger.WARNING("O365 Category Sync - XPhone Categories is null");
                    return;
                }

                await m_processConnector?.Connection?.SyncCategories(patterns);
            }
            catch (Exception ex)
            {
                m_logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Collects the names of appointment patterns whose status id belongs to a non-deleted
        /// status. Names equal to "skype call" or "ms teams" after ToLower are skipped. Example:
        /// "Meeting" with an active status is kept, "Skype Call" is dropped, and "Old" with a
        /// deleted status is dropped, giving ["Meeting"]. Returns null when presence data or
        /// patterns are missing.
        /// </summary>
        private List<string> LoadPatterns()
        {
            const string skypePatternName = "skype call";
            const string msTeamsPatternName = "ms teams";
           
            if (MasterViewModel.Instance.UserPresence == null)
                return null;

            var appCategories = new List<string>();
            var statusList = LoadStatusList();

            try
            {
                var appointmentPatterns = MasterViewModel.Instance.UserPresence.AppointmentPatterns;
                if (appointmentPatterns.Count == 0)
                    return null;

                foreach (IAUPAppointmentPattern pattern in appointmentPatterns)
                {
                    if(!statusList.Contains(pattern.StatusGuid))
                        continue;

                    if (pattern.Name.ToLower().Equals(skypePatternName) ||
                        pattern.Name.ToLower().Equals(msTeamsPatternName))
                        continue;

                    appCategories.Add(pattern.Name);
                }
            }
            catch (Exception ex)
            {
                m_logger.ERROR(ex);
            }

            return appCategories;
        }

        /// <summary>
        /// Returns the ids of statuses without the Deleted flag, or null when the system status
        /// list is empty; after an exception the ids gathered so far are returned.
        /// </summary>
        private List<ATGuid> LoadStatusList()
        {
            var statusList = new List<ATGuid>();
            try
            {
                var appointmentStatusList = MasterViewModel.Instance.UserPresence.SystemCaps.StatusList;
                if (appointmentStatusList.Count == 0)
                    return null;

                foreach (AUPAppointmentStatus status in appointmentStatusList)
                {
                    // Masks the Deleted bit; any nonzero result marks the status as deleted.
                    if (Convert.ToInt32(status.Flags & AUPStatusFlags.Deleted) != 0)
                        continue;
                    
                    statusList.Add(status.StatusGuid);
                }
            }
            catch (Exception ex)
            {
                m_logger.ERROR(ex);
            }

            return statusList;
        }

        /// <summary>
        /// Opens the created mail in the default browser through the shell. The id is cut at the
        /// first '@', URL-escaped, and each '-' becomes an escaped '/': for example "AB-CD@x" gives
        /// "AB-CD", which stays "AB-CD" after escaping and becomes "AB%2FCD". Failures are rethrown
        /// wrapped with the localized connection-failed text.
        /// </summary>
        private void ShowOffice365MessageItemInBrowser( string a_entryId )
        {
            if(string.IsNullOrWhiteSpace(a_entryId))
                return;

            var newId = Uri.EscapeDataString(a_entryId.Split('@').FirstOrDefault()).Replace("-", "%2F");
            try
            {
                string url = $"https://outlook.office365.com/mail/deeplink/compose/{newId}?ItemID={newId}&exvsurl=1";
                var processInfo = new ProcessStartInfo { FileName = url, UseShellExecute = true };
                Process.Start(processInfo);
            }
            catch( Exception ex )
            {
                throw new Exception( Resource.Principal_Office365ConnectionFailed + " - open Call Notification in browser failed", ex );
            }
        }

        /// <summary>
        /// Uses the same id transformation as the mail variant but opens the Outlook web calendar
        /// compose view; failures are wrapped with the meeting-failed text.
        /// </summary>
        private void ShowOffice365AppointmentItemInBrowser(string a_entryId)
        {
            if (string.IsNullOrWhiteSpace(a_entryId))
                return;

            var newId = Uri.EscapeDataString(a_entryId.Split('@').FirstOrDefault()).Replace("-", "%2F");
            try
            {
                var url = $"https://outlook.office.com/calendar/deeplink/compose/{newId}?popoutv2=1&version=20211206021.06";
                var processInfo = new ProcessStartInfo { FileName = url, UseShellExecute = true };
                Process.Start(processInfo);
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Principal_Office365PrepareMeetingFailed + " - open office event in browser failed", ex);
            }
        }

        /// <summary>
        /// Unregistering first keeps new messages from starting work. The timer is disposed before
        /// the process is stopped, and a check still in flight ignores the resulting
        /// ObjectDisposedException when it tries to re-arm.
        /// </summary>
        public void Dispose()
        {
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<ViewControllerMessage>(this, HandleViewControllerMessage);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<BoolCallbackMessage>(this, HandleBoolCallbackMessage);

            if (m_timer != null)
                m_timer.Dispose();
            TryStopProcess(null);
        }
    }
}
