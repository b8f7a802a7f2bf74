/*
 * Keeps a single client-wide controller that builds the connector, the model and the helper
 * services, and shuts them down again. Initialize creates the one instance. Init then opens the
 * connection, waiting at most three seconds, starts the model and brings up the remaining features
 * one after another. Connection state events drive several follow-up actions: the version and
 * update check, log levels pushed by the server, a background backup of log files, and stopping
 * the model when the connection settings change. The idle timer and console lock events set the
 * client's inactive flag on the connector, and they pause or resume accepted chat sessions.
 * Shutdown first asks whether an active meeting or call allows the exit, then tears down the
 * services, stops the model and ends the application.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Commander.Api;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.DatevIntegration;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Unity;

namespace CALBEREL.XPhone.ViewModel
{
    /// <summary>
    /// Singleton reached through Instance. The constructor is private, so Initialize is the only
    /// way to create it. Most members read components through Model, so they expect Init to have
    /// got past CreateModel.
    /// </summary>
    public class MasterViewModel
    {
        /// <summary>
        /// Upper bound for the first connection attempt during startup. OpenClientConnector races
        /// the open task against this delay, so a slow or unreachable server holds up startup by at
        /// most three seconds, while the open itself keeps running in the background.
        /// </summary>
        private static readonly TimeSpan s_waitTimeBeforeConnected = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Lazy cache for DocumentationUrl. It stays empty until the configuration offers a common
        /// server entry.
        /// </summary>
        private string m_documentationUrl;
        /// <summary>
        /// Chat conversations whose accepted sessions were disabled when the window was hidden or
        /// the console was locked. Weak references let a closed conversation be collected.
        /// ActivateChatConversations accepts the sessions that are still alive and empties the
        /// list.
        /// </summary>
        private readonly List<WeakReference<XPConversation>> m_activeChatConversations = new List<WeakReference<XPConversation>>();

        /// <summary>
        /// Creates two separate client logs. The softphone log has its own category, so its level
        /// can be set apart from the view model log.
        /// </summary>
        private MasterViewModel()
        {
            Logger = ATLogFactory.GetOrCreateClientLog("CALBEREL.XPhone.ViewModel");
            SoftphoneLogger = ATLogFactory.GetOrCreateClientLog("XPhone.Softphone");
        }

        /// <summary>
        /// Set once by Initialize and null before that call.
        /// </summary>
        public static MasterViewModel Instance { get; private set; }
        public IATLog Logger { get; }
        internal IATLog SoftphoneLogger { get; }
        public XPhoneClient Model { get; private set; }
        public ApplicationController ApplicationController { get; set; }
        /// <summary>
        /// Each component property looks up the component on Model at every access. Before
        /// CreateModel has run, Model is null and the access throws a NullReferenceException.
        /// </summary>
        public XPComponentServer Server => Model.GetComponent<XPComponentServer>();
        public XPComponentTelephony Telephony => Model.GetComponent<XPComponentTelephony>();
        public XPComponentContacts Contacts => Model.GetComponent<XPComponentContacts>();
        public XPComponentPresence Presence => Model.GetComponent<XPComponentPresence>();
        public XPComponentFederation Federation => Model.GetComponent<XPComponentFederation>();
        public XPComponentChat Chat => Model.GetComponent<XPComponentChat>();
        public XPComponentMeeting Meeting => Model.GetComponent<XPComponentMeeting>();
        public ClientConfiguration ClientConfiguration { get; private set; }
        internal XPComponentConfiguration Configuration => Model.GetComponent<XPComponentConfiguration>();
        internal XPComponentJournal Journal => Model.GetComponent<XPComponentJournal>();
        internal ATClientConnector ClientConnector { get; private set; }
        public bool IsApplicationExitInitiated { get; private set; }
        public bool IsDashboardLoggingEnabled { get; private set; }
        public bool DashboardShowBeforePickup => Configuration.ClientTemplate.DashboardShowBeforePickup;
        internal string DocumentationUrl
        {
            get
            {
                // While the cache is null or blank, every read retries the lookup, so a URL that
                // arrives after the configuration loads is still found. Once a non-blank value is
                // stored, later configuration changes are no longer seen.
                if(String.IsNullOrWhiteSpace(this.m_documentationUrl))
                {
                    var commonServer = Configuration?.CommonServer;
                    if(commonServer != null)
                    {
                        this.m_documentationUrl = commonServer.UrlDocumentation;
                    }
                }

                return this.m_documentationUrl;
            }
        }
        internal Dashboard.DashboardAccess Dashboard { get; private set; }
        public Dashboard.DashboardConfig DashboardConfig { get; private set; }
        public AUPClient UserPresence { get; private set; }
        public XPDatevIntegrationManager DatevIntegration { get; private set; }
        /// <summary>
        /// Becomes true on the first Connected state and is never reset. It makes
        /// CommanderInstance.SetRunning run once, and until then it keeps the public
        /// UpdateClientInfo from doing anything.
        /// </summary>
        private bool m_isInitialConnected;
        /// <summary>
        /// Created as a field initializer, so it captures SynchronizationContext.Current of the
        /// thread that calls Initialize. The handlers registered in RegisterObserver are bound to
        /// that context.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak,SynchronizationContext.Current, true, true);
        /// <summary>
        /// Server URI and UC username of the last completed connection, used as the baseline in
        /// HasUsernameChangedSinceLastConnection. An empty value means there is no baseline, and
        /// then that comparison never reports a change.
        /// </summary>
        private string m_lastUsernameForModelRestartCheck;
        private string m_lastServerUriForModelRestartCheck;
        /// <summary>
        /// Connection settings time stamp seen at the last Connected event. It is empty until the
        /// first connection, so the first connection only records it and never stops the model.
        /// </summary>
        private string m_connectionSettingsTimeStamp;

        public bool IsDashboardAllowed => ConfigurationWebView2Helper.IsDashboardAllowed();

        /// <summary>
        /// Gives out the model only while the connector and its Unity container exist. After
        /// DisposeClientConnector it returns null.
        /// </summary>
        public XPhoneClient GetModelForXPhoneApi()
        {
            return ClientConnector?.Unity == null ? null : Model;
        }

        public void DisposeClientConnector()
        {
            var connector = ClientConnector;
            if (connector != null)
            {
                // Blocks the calling thread until the close finishes or 8 s pass, whichever comes
                // first. A faulted close also counts as finished, and WaitAny does not throw for
                // it. The property is cleared before Dispose, so code reading ClientConnector
                // afterwards gets null rather than a disposed connector.
                Task.WaitAny(connector.CloseAsync(), Task.Delay(TimeSpan.FromSeconds(8)));
                ClientConnector = null;
                connector.Dispose();
            }
        }

        /// <summary>
        /// A second call returns at once and ignores the new container. Init is async void, so
        /// Initialize returns at Init's first await while the connection and model start are still
        /// running.
        /// </summary>
        public static void Initialize(IUnityContainer a_unityContainer)
        {
            if(Instance != null)
            {
                return;
            }

            Instance = new MasterViewModel();
            Instance.Init(a_unityContainer);
        }

        public async void ShowConnectionSettings()
        {
            // Resolves the single sign-on service and shows its settings on a thread-pool thread,
            // so the calling thread is not blocked. If no service is registered, the
            // null-conditional call does nothing.
            await Task.Run(() => ClientConnector.Unity.Resolve<IATUcSingleSignOnService>()?.ShowConnectionSettings());
        }

        public async void ShowClient()
        {
            // Paused chat sessions are accepted again before the window is brought to the front.
            await ActivateChatConversations();

            var mainWindow = Application.Current.MainWindow;
            if(mainWindow == null)
            {
                return;
            }

            mainWindow.BringToTopAndSetFocus();
        }

        public async void ShowClientMinimized()
        {
            await ActivateChatConversations();

            var mainWindow = Application.Current.MainWindow;
            if(mainWindow != null && !mainWindow.IsVisible)
            {
                // The hidden window is shown minimized when no pop-out is configured, or when the
                // last journal counter that changed was the chat one. With a pop-out configured
                // and a call as the last new entry, the window stays hidden.
                if(!Instance.ClientConfiguration.IsConfiguredPopOut || Instance.Journal.NewEntriesCounter.LastUpdatedCounter == XPJournalMainFilterType.Chat)
                {
                    mainWindow.Show();
                    mainWindow.WindowState = WindowState.Minimized;
                }
            }
        }

        private async Task ActivateChatConversations()
        {
            // Targets that were already collected are skipped. An exception from AcceptAsync is
            // logged and the loop goes on with the next conversation.
            foreach(var conversationReference in this.m_activeChatConversations)
            {
                if(conversationReference.TryGetTarget(out var conversation))
                {
                    try
                    {
                        if(conversation.Chat?.Session != null)
                        {
                            await conversation.Chat.Session.AcceptAsync();
                        }
                    }
                    catch(Exception e)
                    {
                        this.Logger.ERROR(e);
                    }
                }
            }

            // Cleared whatever happened above, so a session whose accept failed is not tried
            // again.
            m_activeChatConversations.Clear();
        }

        public async void HideClient(ATObservableCollection<NavigationItem> a_navigationItems)
        {
            // Only a window that is not minimized gets hidden. The chat sessions are disabled in
            // both cases.
            if(Application.Current.MainWindow != null && Application.Current.MainWindow.WindowState != WindowState.Minimized)
            {
                Application.Current.MainWindow.Hide();
            }

            await this.DisableChatConversationsAsync(a_navigationItems);
        }

        private async Task DisableChatConversationsAsync(ATObservableCollection<NavigationItem> a_navigationItems)
        {
            foreach(var navigationItem in a_navigationItems)
            {
                if(navigationItem is ConversationNavigationItem conversationNavigationItem)
                {
                    // Only accepted sessions are paused, and only for conversations that are not
                    // popped out. Popped-out conversations keep their session as it is.
                    var viewState = ConversationViewState.GetOrAdd(conversationNavigationItem.Conversation);
                    if(viewState != null && !viewState.IsPoppedOut &&
                       (conversationNavigationItem.Conversation?.Chat?.Session?.IsAccepted ?? false))
                    {
                        // The reference is recorded before DisableAsync is awaited. If
                        // DisableAsync throws, the exception leaves the loop and the remaining
                        // items are not handled.
                        this.m_activeChatConversations.Add(new WeakReference<XPConversation>(conversationNavigationItem.Conversation));

                        await conversationNavigationItem.Conversation.Chat.Session.DisableAsync();
                    }
                }
            }
        }

        /// <summary>
        /// The bool is passed on as an object and ends up as the argument of
        /// ApplicationController.Send in CleanUp.
        /// </summary>
        public async Task ShutdownClientAndDisableAppbarMode()
        {
            await ShutdownClient(true);
        }

        public async Task ShutdownClientAndIgnoreAppbarMode()
        {
            await ShutdownClient(false);
        }

        private async Task ShutdownClient(object a_disableAppBarMode)
        {
            // A second shutdown request returns at once while the first is running.
            if(this.IsApplicationExitInitiated)
            {
                return;
            }

            // Asks with a modal dialog when a meeting would lose its last moderator or the
            // softphone has active calls. If the user does not allow it, the client keeps running.
            if(await this.IsApplicationExitAllowed(true) == false)
            {
                return;
            }

            try
            {
                // Set before cleanup starts. Any later exit check then returns true at once, and
                // nested shutdown requests stop at the guard above.
                this.IsApplicationExitInitiated = true;

                await this.CleanUp(a_disableAppBarMode);
            }
            catch(Exception e)
            {
                this.Logger.ERROR(e);
            }
            finally
            {
                // Runs even when cleanup throws, so a failing teardown step still ends the
                // application.
                Application.Current.Shutdown();
            }
        }


        private async Task CleanUp(object a_disableAppBarMode)
        {
            // Runs first, while the main window can still answer the callback message with its
            // current settings.
            await this.SavePrincipalWindowSettings();

            this.ApplicationController.Send(null, ApplicationControllerState.Exit, a_disableAppBarMode);
            Messenger.Default.Send(true, MessengerToken.ClientIsTerminating);
            Messenger.Default.Unregister(this);

            CALBEREL.XPhone.Classes.Monitor.Deinitialize();

            // Marked Terminating before the controller is disposed. A team panel start that is
            // still pending from the delayed contact list handler then bails out in
            // StartTeamPanel.
            this.Model.ClientProcessState = XPClientProcessState.Terminating;
            this.ApplicationController?.Dispose();

            PresenceExternalClientConnect.Instance.Cleanup();

            await MSTeamsClientSync.Instance.CleanupAsync();

            await MicrophoneUsageSync.Instance.CleanupAsync(false);

            WdsHelper.DetachFromEvents();

            // After this, GetOrCreateIdentityToken and CreateAuthorizationToken take their failure
            // paths.
            this.m_identityTokenManager.SafeDispose();
            this.m_identityTokenManager = null;

            if(this.m_idleTimer != null)
            {
                // Stopped and unhooked so Timer_Elapsed cannot fire during teardown. The
                // null-conditional calls in UpdateClientInfo then do nothing.
                this.m_idleTimer.Stop();
                this.m_idleTimer.Tick -= this.Timer_Elapsed;
                this.m_idleTimer = null;
            }

            if(this.m_inactivityMonitor != null)
            {
                // The lock handler is removed before the monitor stops, so a lock change during
                // shutdown no longer tries to pause or resume chats.
                this.m_inactivityMonitor.ConsoleLockMonitor.ConsoleLockStateChanged -=
                    this.ConsoleLockMonitor_ConsoleLockStateChanged;

                this.m_inactivityMonitor.Stop();
                this.m_inactivityMonitor.SafeDispose();
                this.m_inactivityMonitor = null;
            }

            // Connection events are detached before the model stops, so a state change while
            // stopping cannot start the model again or check versions.
            this.UnregisterClientConnectionStateInfoEvents();

            this.m_observer.ClearSource();
            this.m_observer.SmartDispose();

            // The model stops last, after every consumer that reads from it has been shut down.
            await Model.StopAsync();
        }

        private async Task SavePrincipalWindowSettings()
        {
            PrincipalWindowSettings settings = null;
            // Messenger.Send calls the recipients before it returns, so settings holds the answer
            // of any recipient that replied. Without a recipient, null is passed on to the save.
            Messenger.Default.Send(new SavePrincipalWindowSettingsCallbackMessage(a_settings => settings = a_settings));
            await this.ClientConfiguration.SavePrincipalWindowSettingsAsync(settings);
        }

        public void SetCommandManager(ICommandManager a_target)
        {
            // A null target is ignored. Otherwise it receives the model's main command manager.
            if(a_target == null)
            {
                return;
            }

            a_target.CommandManager = Model.Main.CommandManager;
        }

        public string GetOrCreateIdentityToken()
        {
            try
            {
                // Copied to a local so a shutdown that clears the field in between cannot cause a
                // null access. Any failure, including a call before startup or after cleanup, is
                // logged as a warning and the method returns null.
                var tokenManager = this.m_identityTokenManager;
                if (tokenManager == null)
                {
                    throw new InvalidOperationException("App not started");
                }

                return tokenManager.GetOrCreateIdentityToken(true);
            }
            catch (Exception e)
            {
                this.Logger.WARNING(e);
            }

            return null;
        }

        public string CreateAuthorizationToken()
        {
            try
            {
                var tokenManager = this.m_identityTokenManager;
                if (tokenManager == null)
                {
                    throw new InvalidOperationException("App not started");
                }

                // The token is requested with a lifetime of 30 seconds. On any failure the method
                // logs a warning and returns Guid.Empty as text instead of null.
                return tokenManager.CreateAuthorizationToken(TimeSpan.FromSeconds(30));
            }
            catch (Exception e)
            {
                this.Logger.WARNING(e);
            }

            return Guid.Empty.ToString();
        }

        internal async Task<bool> IsApplicationExitAllowed(bool a_showModalDialog)
        {
            // Without a dispatcher there is no UI left to ask, so exit is allowed.
            if(Application.Current.Dispatcher == null)
            {
                return true;
            }
            // Dispatcher.Invoke runs the overload on the UI thread and returns its task, which is
            // awaited here. The main window and its DataContext are therefore read on the thread
            // that owns them.
            return await Application.Current.Dispatcher.Invoke(() => IsApplicationExitAllowed(Application.Current.MainWindow?.DataContext, a_showModalDialog));
        }

        internal bool IsClientConnectorConnected()
        {
            // Returns false when the connector is null, for example after DisposeClientConnector.
            return ClientConnector?.State == ATConnectionState.Connected;
        }

        private async void Init(IUnityContainer a_unityContainer)
        {
            // The order matters. Handlers are registered before any observer source is added. The
            // connector comes before the model, because the model is built from the connector's
            // Unity container. The UI dispatcher is set before the model exists. The connection
            // events are attached before the connection opens, so the first Connected state is
            // seen. Init is async void, so its exceptions go to the synchronization context rather
            // than back to Initialize.
            RegisterObserver();
            SetFrameRate();
            CreateClientConnector(a_unityContainer);
            ATModelServices.UIDispatcher = SynchronizationContext.Current;
            CreateModel();
            // Strong sources keep the configuration component and the contact list alive for the
            // observer, even though the observer itself was created with weak references as
            // default.
            m_observer.AddSource(Configuration, ATPropertyObserver.SourceReference.Strong);
            m_observer.AddSource(Contacts.ContactList, ATPropertyObserver.SourceReference.Strong);
            RegisterClientConnectionStateInfoEvents();
            RegisterExitApplication();

            ClientConfiguration = new ClientConfiguration();
            Dashboard = new Dashboard.DashboardAccess();
            DashboardConfig = new Dashboard.DashboardConfig();
            ApplicationController = new ApplicationController();

            // Read once at startup, so a change needs a client restart to take effect.
            m_isEnhancedAccessibilityActivated = ReadIsEnhancedAccessibilityActivatedFromRegistry();

            // UserPresence stays null when the connector has no Unity container.
            if (ClientConnector?.Unity != null)
            {
                UserPresence = new AUPClient(ClientConnector.Unity);
            }

            await OpenClientConnector();

            // Runs the model start on the thread pool and awaits it, so the license and dashboard
            // checks that follow see a started model. StartModelIfRequiredAsync returns early when
            // the model is already started.
            await Task.Run(async () => await StartModelIfRequiredAsync());
            CheckLicence();
            CheckDashboardWebSecurity();

            SetJournalClientId();
            InitInactivityMonitor();
            InitIdleTimer();
            // The remaining steps run only after the model start. They attach monitors, timers and
            // external sync services that read the model and its configuration.
            CALBEREL.XPhone.Classes.Monitor.Initialize();
            await StartBackgroundTasksAsync();
            DeleteOldLogfiles deleteOldLogfiles = new DeleteOldLogfiles(this.Logger);
            deleteOldLogfiles.DeleteAsync();

            WdsHelper.AttachToEvents();

            await PresenceExternalClientConnect.Instance.Init();

            await MSTeamsClientSync.Instance.InitializeAsync();

            await MicrophoneUsageSync.Instance.InitializeAsync();

            this.DatevIntegration = new XPDatevIntegrationManager();

            // Until the first message arrives, IsDashboardLoggingEnabled stays false. After that
            // it follows every change sent under this token.
            Messenger.Default.Register<bool>(this, MessengerToken.DashboardLoggingChanged, a_dashboadLoggingEnabled => this.IsDashboardLoggingEnabled = a_dashboadLoggingEnabled);
        }

        private void RegisterObserver()
        {
            // Rechecks the license when the CheckClientLicense value changes. When the client
            // template changes, it syncs the dashboard web security setting again.
            this.m_observer.RegisterHandler(XPComponentConfiguration.CheckClientLicenseProperty, (XPComponentConfiguration a_configuration, System.ComponentModel.PropertyChangedEventArgs a_args) => this.CheckLicence());
            this.m_observer.RegisterHandler(XPComponentConfiguration.ClientTemplateProperty, (XPComponentConfiguration a_configuration, System.ComponentModel.PropertyChangedEventArgs a_args) => this.CheckDashboardWebSecurity());
            this.m_observer.RegisterHandler(XPContactList.HasLoadedProperty, (XPContactList a_contactList, System.ComponentModel.PropertyChangedEventArgs a_e) =>
            {
                // Waits 2 s on the thread pool after HasLoaded changes, so StartTeamPanel runs off
                // the UI thread. Its own flag keeps it to one request even when HasLoaded changes
                // again.
                Task.Run(async () =>
                {
                    await Task.Delay(2000);
                    StartTeamPanel();
                });
            });
        }

        private void SetFrameRate()
        {
            var frameRate = AnimationHelper.DesiredFrameRate;
            // Overrides the default DesiredFrameRate for every Timeline in the process. WPF
            // rejects a second override for the same type, which Initialize's single-instance
            // guard keeps from happening.
            System.Windows.Media.Animation.Timeline.DesiredFrameRateProperty.OverrideMetadata(
                typeof(System.Windows.Media.Animation.Timeline),
                new System.Windows.FrameworkPropertyMetadata() { DefaultValue = frameRate });
            this.Logger.TRACE("Application default frame rate: {0} (category: {1})", frameRate, AnimationHelper.FrameRateCategory);
        }

        /// <summary>
        /// Shared client description sent to the connector. UpdateClientInfo(bool) changes its
        /// inactive flag and sends it again.
        /// </summary>
        private readonly ATClientInfo m_clientInfo = new ATClientInfo(ATClientType.Desktop, ATAssemblyInfo.InformationalVersion);

        private void CreateClientConnector(IUnityContainer a_unityContainer)
        {
            var param = XPhoneConnector.CreateSsoLoginParam();
            // The dialog handler is bound to the current synchronization context, so the
            // connection dialogs open on the thread that called Initialize.
            param.ConnectionDialogHandler = ConnectionDialogHandler.CreateWithDispatcher(SynchronizationContext.Current);
            param.Unity = a_unityContainer;

            ClientConnector = XPhoneConnector.CreateWithUcSingleSignOn(param);
            ClientConnector.SetClientInfo(m_clientInfo);

            // The token manager is tied to the connector's container. Its lifetime ends in
            // CleanUp.
            m_identityTokenManager = new ATClientConnectionIdentityToken(ClientConnector.Unity);
        }

        private void CreateModel()
        {
            var sw = Stopwatch.StartNew();

            // The model takes the connector's Unity container, so the connector has to exist
            // before this point.
            this.Model = new XPhoneClient(ClientConnector.Unity);

            sw.Stop();
            this.Logger.TRACE("Model create time: {0} ms", sw.ElapsedMilliseconds);
        }

        private void RegisterClientConnectionStateInfoEvents()
        {
            // No null check on ClientConnector here, so this needs the connector that
            // CreateClientConnector made. The unregister method tolerates a missing connector.
            var clientConnectionStateInfo = this.ClientConnector.Unity.Resolve<IATClientConnectionStateInfo>();
            if(clientConnectionStateInfo != null)
            {
                clientConnectionStateInfo.BeforeConnectedStateChanged += this.ClientConnectionStateInfo_BeforeConnectedStateChanged;

                clientConnectionStateInfo.ConnectionStateChanged += this.ClientConnectionStateInfo_ConnectionStateChanged;

                clientConnectionStateInfo.AfterConnectedStateChanged += this.ClientConnectionStateInfo_AfterConnectedStateChanged;
            }
        }

        private void UnregisterClientConnectionStateInfoEvents()
        {
            var clientConnectionStateInfo = this.ClientConnector?.Unity?.Resolve<IATClientConnectionStateInfo>();
            if(clientConnectionStateInfo != null)
            {
                clientConnectionStateInfo.BeforeConnectedStateChanged -=
                    this.ClientConnectionStateInfo_BeforeConnectedStateChanged;

                clientConnectionStateInfo.ConnectionStateChanged -= this.ClientConnectionStateInfo_ConnectionStateChanged;

                clientConnectionStateInfo.AfterConnectedStateChanged -= this.ClientConnectionStateInfo_AfterConnectedStateChanged;
            }
        }

        private void RegisterExitApplication()
        {
            try
            {
                // Replaces any handler already registered under this method name. If resolving the
                // service fails, a warning is logged and the client runs without exit through
                // single sign-on.
                var ssoService = this.ClientConnector.Unity.Resolve<IATUcSingleSignOnService>();

                ssoService?.RegisterAndReplaceClientMethod("UcSingleSignOnExitByUser", this.ExitApplication);
            }
            catch(Exception e)
            {
                this.Logger.WARNING(e);
            }
        }

        /// <summary>
        /// Called by the single sign-on service to end the client. It blocks on .Result while
        /// checking without a dialog, and there exit is refused only while the softphone is active.
        /// When exit is allowed, the close runs 200 ms later on the thread pool, so the result
        /// reaches the service first. Errors from the close are swallowed.
        /// </summary>
        private ATUcSingleSignOnMethodResult ExitApplication(ATUcSingleSignOnMethodParam a_ucSingleSignOnMethodParam)
        {
            this.Logger.INFO("Exit Application by Exit on UcSingleSignOn");

            var result = this.IsApplicationExitAllowed(false).Result;
            if(result)
            {
                ATCSServices.Forget(Task.Run(async () =>
                                             {
                                                 try
                                                 {
                                                     await Task.Delay(200);
                                                     await CommandProviders.CommandProvider.ExecuteApplicationClose();
                                                 }
                                                 catch
                                                 {
                                                     // ignored
                                                 }
                                             }));
            }

            var ssoMethodResult = ATUcSingleSignOnMethodResult.Create(a_ucSingleSignOnMethodParam);
            ssoMethodResult.Result = result;
            return ssoMethodResult;
        }

        private async Task OpenClientConnector()
        {
            var swConnect = Stopwatch.StartNew();
            // If the open takes longer than the delay, it keeps running unobserved.
            // InitClientConnectivityAsync catches its own exceptions, so the abandoned task does
            // not fault. The logged time is the shorter of the connect time and 3000 ms.
            await Task.WhenAny(this.InitClientConnectivityAsync(), Task.Delay(s_waitTimeBeforeConnected));
            swConnect.Stop();
            this.Logger.TRACE("Connect time or default wait time: {0} ms", swConnect.ElapsedMilliseconds);
        }

        private async Task StartModelIfRequiredAsync()
        {
            // Both Init and the connection handling can get here, and the IsStarted check keeps a
            // model that is already running from being started a second time.
            if(this.Model.IsStarted)
            {
                return;
            }

            var swModelStart = Stopwatch.StartNew();
            await this.Model.StartAsync();
            swModelStart.Stop();
            this.Logger.TRACE("Model start time: {0} ms", swModelStart.ElapsedMilliseconds);
        }

        private void ClientConnectionStateInfo_BeforeConnectedStateChanged(object a_sender, ATBeforeConnectedEventArgs a_args)
        {
            this.Logger.TRACE(() =>
                              $"BeforeConnectedStateChanged: State: {a_args.BaseArgs.State}, LastVersionCheckConnectionState: {this.m_lastVersionCheckConnectionState}");

            // m_lastVersionCheckConnectionState is written by ConnectionStateChanged, so the check
            // runs only when the last state stored there is not Connected. A switch from
            // Disconnected to Connected is checked. Once Connected has been stored, another
            // Connected event is skipped.
            if(a_args.BaseArgs.State == ATConnectionState.Connected && this.m_lastVersionCheckConnectionState != a_args.BaseArgs.State)
            {
                this.CheckVersion(a_args);
            }
        }

        private void ClientConnectionStateInfo_ConnectionStateChanged(object a_sender, ATConnectionStateChangedEventArgs a_args)
        {
            this.Logger.TRACE(() =>
                              $"ConnectionStateChanged: State: {a_args.State}, LastVersionCheckConnectionState: {this.m_lastVersionCheckConnectionState}");

            try
            {
                if(a_args.State == ATConnectionState.Connected)
                {
                    // The first Connected state marks the commander instance as running. Later
                    // reconnects do not repeat this.
                    if(this.m_isInitialConnected == false)
                    {
                        CommanderInstance.Instance.SetRunning();
                        this.m_isInitialConnected = true;
                    }
                }

                // Every state is stored here, including states other than Connected. This arms the
                // version check for the next switch into Connected.
                this.m_lastVersionCheckConnectionState = a_args.State;
            }
            catch(Exception e)
            {
                this.Logger.ERROR(e);
            }
        }

        private async void ClientConnectionStateInfo_AfterConnectedStateChanged(object a_sender, ATConnectionStateChangedEventArgs a_args)
        {
            // A missing connector or time stamp counts as an empty time stamp.
            var newTimeStamp = this.ClientConnector?.ConnectionSettingsTimeStamp ?? string.Empty;

            if(a_args.State == ATConnectionState.Connected)
            {
                // The model is stopped only when an earlier time stamp exists and the new one
                // differs, for example "A" changing to "B". The username and server baselines are
                // cleared, so the next comparison finds no change. On the first connection the
                // stored value is empty and the time stamp is only recorded.
                if(!string.IsNullOrEmpty(this.m_connectionSettingsTimeStamp) && !(newTimeStamp == this.m_connectionSettingsTimeStamp))
                {
                    if(this.Model != null)
                    {
                        await this.Model.StopAsync();
                    }
                    this.m_lastUsernameForModelRestartCheck = string.Empty;
                    this.m_lastServerUriForModelRestartCheck = string.Empty;
                }

                this.m_connectionSettingsTimeStamp = newTimeStamp;
            }
            else if(a_args.State == ATConnectionState.Connected)
            {
                if(HasUsernameChangedSinceLastConnection() && Model.IsStarted)
                {
                    await Model.StopAsync();
                    await Task.Delay(1000);
                    await Model.StartAsync();
                }
                else
                {
                    await this.StartModelIfRequiredAsync();
                }

                this.SetLastUsername();
                this.m_connectionSettingsTimeStamp = newTimeStamp;
            }
        }

        /// <summary>
        /// Reports a change when either baseline is non-empty and differs from the current value,
        /// ignoring case. If the previous user was "user1", then "USER1" is no change and "user2"
        /// is one. An empty baseline never counts as a change, and a missing connector returns
        /// false.
        /// </summary>
        private bool HasUsernameChangedSinceLastConnection()
        {
            var connector = this.ClientConnector;
            if (connector == null)
            {
                return false;
            }

            var stateInfo = connector.Unity.Resolve<IATClientConnectionStateInfo>();
            var serverUri = stateInfo.ServerInfo.CreateUri().ToString();
            var username = stateInfo.UserInfo.UcUsername;

            return (!string.IsNullOrEmpty(this.m_lastServerUriForModelRestartCheck) &&
                    string.Compare(this.m_lastServerUriForModelRestartCheck, serverUri, StringComparison.OrdinalIgnoreCase) != 0) ||
                   (!string.IsNullOrEmpty(this.m_lastUsernameForModelRestartCheck) &&
                    string.Compare(this.m_lastUsernameForModelRestartCheck, username, StringComparison.OrdinalIgnoreCase) != 0);
        }

        /// <summary>
        /// Starts at the enum's default value and is then updated by ConnectionStateChanged.
        /// </summary>
        private ATConnectionState m_lastVersionCheckConnectionState;
        /// <summary>
        /// Runs inside BeforeConnectedStateChanged. Setting IsCanceled on the arguments stops the
        /// connection from completing. Extended server info is only requested from servers
        /// reporting version 7 or newer. For older servers the log level flags, the update prompt
        /// and the log backup are all skipped, and only the version comparison applies.
        /// </summary>
        private void CheckVersion(ATBeforeConnectedEventArgs a_args)
        {
            try
            {
                var connector = ClientConnector;
                if (connector == null || a_args.BaseArgs.State != ATConnectionState.Connected)
                {
                    this.Logger.TRACE(() => $"CheckVersion skipped: ClientConnector valid: {connector != null}, State: {a_args.BaseArgs.State}");
                    return;
                }

                var stateInfo = connector.Unity.Resolve<IATClientConnectionStateInfo>();

                ATServerInfoForClientEx serverInfo = null;
                if (stateInfo.ClientVersion >= ATClientVersionInfo.Version_7)
                {
                    var serviceBaseContract = connector.Unity.Resolve<IATServiceBaseContract>();
                    serverInfo = serviceBaseContract.GetServerInfoForClient() as ATServerInfoForClientEx;
                }

                this.Logger.TRACE(() => $"CheckVersion: ClientVersion: {stateInfo.ClientVersion}, ServerInfo: {serverInfo}, ClientControlFlags: {serverInfo?.ClientControlFlags}");

                // A server that is too new, too old or has a legacy reconnect gets a message and a
                // cancelled connection. The message shows the client's own version number next to
                // the version the server reports. Other compare results leave message null here.
                var compareResult = stateInfo.CheckClientVersionPossible();

                var closeConnection = false;
                string message = null;

                switch(compareResult)
                {
                    case ATClientVersionCompareResult.ServerIsTooNew:
                        message = Resource.ServerVersionCheck_ServerIsTooNew + Environment.NewLine + Environment.NewLine +
                                    "   " + Resource.ServerVersionCheck_ClientVersion + "  " + ((int)ATClientVersionInfo.Version_Current).ToString() + Environment.NewLine +
                                    "   " + Resource.ServerVersionCheck_ServerVersion + "  " + ((int)stateInfo.ClientVersion).ToString();

                        closeConnection = true;
                        break;
                    case ATClientVersionCompareResult.ServerIsTooOld:
                    case ATClientVersionCompareResult.ServerHasLegacyV5Reconnect:
                        message = Resource.ServerVersionCheck_ServerIsTooOld + Environment.NewLine + Environment.NewLine +
                                    "   " + Resource.ServerVersionCheck_ClientVersion + "  " + ((int)ATClientVersionInfo.Version_Current).ToString() + Environment.NewLine +
                                    "   " + Resource.ServerVersionCheck_ServerVersion + "  " + ((int)stateInfo.ClientVersion).ToString();
                        closeConnection = true;
                        break;
                }

                // Holds the update link for the dialog. Only its first item, the update path, is
                // set.
                Tuple<string, string, string, bool> hyperlink = null;

                if(serverInfo != null)
                {
                    // DisableLogging wins over EnableLogging: all categories go to Off;
                    // otherwise they go to Verbose.
                    if((serverInfo.ClientControlFlags & (ATClientControlFlags.EnableLogging | ATClientControlFlags.DisableLogging)) != 0)
                    {
                        try
                        {
                            // Each category of the current log configuration is adjusted in place.
                            // The two flags are handled in the loop below.
                            var logInfoList = ATLogManagerBase.Instance.GetConfiguration();

                            var changed = false;

                            foreach (var logInfo in logInfoList)
                            {
                                if ((serverInfo.ClientControlFlags & ATClientControlFlags.DisableLogging) != 0)
                                {
                                    if (logInfo.Value.LogLevel != TraceLevel.Off)
                                    {
                                        logInfo.Value.LogLevel = TraceLevel.Off;
                                        changed = true;
                                    }
                                }
                                else
                                {
                                    if (logInfo.Value.LogLevel != TraceLevel.Verbose)
                                    {
                                        // The ClientServerCommunication category is only raised to Verbose when
                                        // WCFLogging is set as well; the other categories
                                        // always are.
                                        if (logInfo.Key != ATLogLevelCategory.ClientServerCommunication || (serverInfo.ClientControlFlags &
                                             ATClientControlFlags.WCFLogging) != 0)
                                        {
                                            logInfo.Value.LogLevel = TraceLevel.Verbose;
                                            changed = true;
                                        }
                                    }
                                }
                            }

                            // Saved only when a level actually changed, so reconnecting with the
                            // same flags does not write the configuration again.
                            if (changed)
                            {
                                ATLogManagerBase.Instance.SaveConfiguration(logInfoList);
                            }
                        }
                        catch (Exception e)
                        {
                            this.Logger.ERROR(e);
                        }
                    }

                    // Update flags are only looked at when the version check has not already
                    // chosen to close, so a version mismatch message is never replaced by an
                    // update prompt. Necessary closes the connection. Recommended alone only
                    // informs, and the dialog then uses the normal caption instead of the close
                    // caption.
                    if(!closeConnection && (serverInfo.ClientControlFlags & (ATClientControlFlags.ClientUpdateRecommended | ATClientControlFlags.ClientUpdateNecessary)) != 0)
                    {
                        closeConnection = (serverInfo.ClientControlFlags & ATClientControlFlags.ClientUpdateNecessary) != 0;

                        message = serverInfo.ClientUpdateMessage;
                        // A blank server message falls back to the resource text.
                        if (string.IsNullOrWhiteSpace(message))
                        {
                            message = Resource.ServerVersionCheck_ClientUpdate;
                        }

                        if (!string.IsNullOrWhiteSpace(serverInfo.ClientUpdatePath))
                        {
                            hyperlink = Tuple.Create(serverInfo.ClientUpdatePath, (string)null, (string)null, false);
                        }
                    }

                    // Starts the backup for every extended server info, whatever the update
                    // outcome. It runs in the background and returns at once.
                    this.LogFileBackup(serverInfo.ClientLogFileBackupPath);
                }

                // When no message was set, nothing is shown and the connection is not cancelled.
                if(message != null)
                {
                    if(closeConnection)
                    {
                        a_args.IsCanceled = true;
                    }

                    AtlasCltLog.Connection.WARNING(message);

                    // Invoke waits on the UI thread only until the dialog message is sent. The
                    // dialog result is ignored.
                    Application.Current.Dispatcher?.Invoke(() =>
                                                           {
                                                               var caption = closeConnection
                                                                   ? Resource.ServerVersionCheck_CloseConnection
                                                                   : Resource.ServerVersionCheck_Caption;

                                                               Messenger.Default.Send(new MessageDialogMessage(message, caption, MessageBoxButton.OK, null, hyperlink, a_result =>
                                                                                                               {}));
                                                           });
                }
            }
            catch(Exception e)
            {
                this.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Copies the local log files to a shared backup folder as fire-and-forget work on the
        /// thread pool. It returns without doing anything when any of these is missing: the path,
        /// the folder, the connector or the user's XMPP id. The subfolder is named after the part
        /// of the id before the first '@' plus the machine name. An id like name@domain becomes
        /// name_ followed by the machine name.
        /// </summary>
        private void LogFileBackup(string a_path)
        {
            Task.Run(() =>
            {
                var watch = Stopwatch.StartNew();
                var cnt = 0;
                var backupPath = string.Empty;
                try
                {
                    if (String.IsNullOrEmpty(a_path))
                    {
                        return;
                    }

                    if (!Directory.Exists(a_path))
                    {
                        return;
                    }

                    // Zip mode is chosen by the backup root path ending in "zip", ignoring case,
                    // for example a folder named LogsZip.
                    var zip = a_path.EndsWith("zip", StringComparison.InvariantCultureIgnoreCase);

                    var connector = ClientConnector;
                    if (connector == null)
                    {
                        return;
                    }

                    var user = connector.Unity.Resolve<IATServiceBaseContract>().GetCurrentUserInfo();
                    var userXmpp = user?.UserXmpp;

                    if (string.IsNullOrWhiteSpace(userXmpp))
                    {
                        return;
                    }

                    var at = userXmpp.IndexOf('@');
                    if (at > 0)
                    {
                        userXmpp = userXmpp.Substring(0, at);
                    }

                    backupPath = Path.Combine(a_path, userXmpp + "_" + Environment.MachineName);

                    if (!Directory.Exists(backupPath))
                    {
                        Directory.CreateDirectory(backupPath);
                    }

                    var date = DateTime.Now;
                    var oldDates = new List<string>();
                    // Collects date stamps in the form year_MM_dd for today and the day before. On
                    // a Monday it collects today and the three days before, back to Friday. The
                    // loop runs olderDays plus one times, so it yields two or four entries.
                    var olderDays = 1;
                    if (date.DayOfWeek == DayOfWeek.Monday)
                    {
                        olderDays = 3;
                    }
                    while (olderDays >= 0)
                    {
                        oldDates.Add($"{date.Year}_{date.Month.ToString("00")}_{date.Day.ToString("00")}");
                        date = date - TimeSpan.FromDays(1);
                        olderDays--;
                    }

                    // ToList takes a snapshot of the log folder, so files added during the copy
                    // are not picked up. Existing .zip files are never used as sources.
                    foreach (var path in Directory.EnumerateFiles(ATLogManagerBase.Instance.GetLogFolder()).ToList())
                    {
                        if (!path.EndsWith(".zip"))
                        {
                            var localName = path;

                            // In zip mode each log is packed into a .zip of the same name in the
                            // log folder, and that zip is what gets copied. An existing archive is
                            // updated only when the entry is missing or the log has grown past the
                            // entry's length. Any failure skips the file.
                            if(zip)
                            {
                                localName = Path.ChangeExtension(path, ".zip");
                                ZipArchive archive = null;

                                try
                                {
                                    if (File.Exists(localName))
                                    {
                                        var fileInfo = new FileInfo(path);

                                        archive = ZipFile.Open(localName, ZipArchiveMode.Update);

                                        var entry = archive?.GetEntry(Path.GetFileName(path));
                                        // The entry is compared by uncompressed length. A log that
                                        // has not grown since the last pack is left as it is.
                                        if ((entry == null) || (fileInfo.Length > entry.Length))
                                        {
                                            entry?.Delete();
                                            archive.CreateEntryFromFile(path, Path.GetFileName(path));
                                        }
                                    }
                                    else
                                    {
                                        archive = ZipFile.Open(localName, ZipArchiveMode.Create);
                                        archive.CreateEntryFromFile(path, Path.GetFileName(path));
                                    }
                                }
                                catch
                                {
                                    continue;
                                }
                                finally
                                {
                                    archive.SafeDispose();
                                }
                            }

                            var backup = Path.Combine(backupPath, Path.GetFileName(localName));

                            // A file without a backup is always copied. An existing backup is
                            // refreshed only when the local name contains one of the recent date
                            // stamps. Backups of older days are never touched again.
                            if(!File.Exists(backup))
                            {
                                try
                                {
                                    File.Copy(localName, backup);
                                    cnt++;
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            else if (oldDates.Any(m => localName.Contains(m)))
                            {
                                try
                                {
                                    var backupInfo = new FileInfo(backup);
                                    var logInfo = new FileInfo(localName);

                                    if (logInfo.Length > backupInfo.Length)
                                    {
                                        // Copies the local file (log or its zip) over the backup when it is larger.
                                        File.Copy(localName, backup, true);
                                        cnt++;
                                    }
                                }
                                catch
                                {
                                    // ignored
                                }
                            }
                        }
                    }
                }
                catch(Exception e)
                {
                    this.Logger.ERROR(e);
                }
                finally
                {
                    watch.Stop();
                    // Runs also after an early return. The count is then 0, and backupPath is
                    // empty if the method returned before it was built.
                    this.Logger.TRACE(() => $"Backup of {cnt} files to {backupPath} finished after {watch.Elapsed.TotalSeconds} sec");
                }
            });
        }

        /// <summary>
        /// Records the baselines that HasUsernameChangedSinceLastConnection compares against.
        /// Nothing is recorded when there is no connector.
        /// </summary>
        private void SetLastUsername()
        {
            var connector = this.ClientConnector;
            if (connector != null)
            {
                var stateInfo = connector.Unity.Resolve<IATClientConnectionStateInfo>();
                var serverUri = stateInfo.ServerInfo.CreateUri().ToString();
                var username = stateInfo.UserInfo.UcUsername;

                this.m_lastServerUriForModelRestartCheck = serverUri;
                this.m_lastUsernameForModelRestartCheck = username;
            }
        }

        /// <summary>
        /// Exit is allowed when an exit is already running, or when the main window's DataContext
        /// is not a PrincipalViewModel. With a dialog the user decides. Without one, exit is
        /// refused only while the softphone is active.
        /// </summary>
        private async Task<bool> IsApplicationExitAllowed(object a_dataContext, bool a_showModalDialog)
        {
            if(this.IsApplicationExitInitiated)
            {
                return true;
            }

            if(!(a_dataContext is PrincipalViewModel principalViewModel))
            {
                return true;
            }

            if(a_showModalDialog)
            {
                return await this.AskForApplicationExit(principalViewModel);
            }

            return !principalViewModel.IsSoftphoneActive();
        }

        private DispatcherOperation m_applicationExitDialog;

        private async Task<bool> AskForApplicationExit(PrincipalViewModel a_principalViewModel)
        {
            // Stays true when neither condition below applies, and the method then returns before
            // any dialog opens.
            var isApplicationExitAllowed = true;

            string message = null;

            var messageBoxButton = MessageBoxButton.OK;
            var resultForExitAllowed = MessageBoxResult.None;

            // The meeting check comes first, so with both a meeting and active calls only the
            // meeting question is asked. It offers OK and Cancel, and exit is allowed only for OK.
            if(await this.IsLastModeratorOfActiveMeeting())
            {
                message = Resource.Principal_ExitLastModeratorForActiveMeeting;

                messageBoxButton = MessageBoxButton.OKCancel;
                resultForExitAllowed = MessageBoxResult.OK;
            }
            else if(a_principalViewModel.IsSoftphoneActive())
            {
                // For active calls the only button is OK. Its result differs from the expected
                // None, so pressing it keeps the application running.
                message = Resource.Principal_ExitDeniedEndCalls;
            }

            if(message == null)
            {
                return true;
            }

            // A dialog operation that is still pending is reused instead of opening a second
            // dialog.
            if(this.m_applicationExitDialog == null || this.m_applicationExitDialog.Status == DispatcherOperationStatus.Completed)
            {
                this.m_applicationExitDialog =
                    Dispatcher.CurrentDispatcher.InvokeAsync(() =>
                                                             {
                                                                 var messageBoxResult = MessageBoxResult.None;

                                                                 Messenger.Default.Send(new MessageDialogMessage(message, Resource.Application_Title, messageBoxButton, a_result =>
                                                                                                                 {
                                                                                                                     messageBoxResult = a_result;
                                                                                                                 }));

                                                                 // Read right after Send returns, so the answer
                                                                 // counts only if the recipient called back before
                                                                 // returning.
                                                                 isApplicationExitAllowed = resultForExitAllowed == messageBoxResult;
                                                             });
            }

            await this.m_applicationExitDialog;
            return isApplicationExitAllowed;
        }

        private async Task<bool> IsLastModeratorOfActiveMeeting()
        {

            // Without a connection no meeting can be affected, and the check reports false without
            // querying the conversations.
            if(!IsClientConnectorConnected())
            {
                return false;
            }

            if(Instance.Model?.Main.ConversationManager.Conversations == null)
            {
                return false;
            }

            foreach(var conversation in Instance.Model.Main.ConversationManager.Conversations)
            {
                // The first conversation that reports MeetingClosed ends the loop.
                if(await conversation.QueryCloseAsync(false) == XPCQueryClose.MeetingClosed)
                {
                    return true;
                }
            }

            return false;
        }

        private ATClientConnectionIdentityToken m_identityTokenManager;

        public bool IsHideClientOnStartupActivated()
        {
            var isHideClientOnStartupActivated = false;

            try
            {
                // Either the per-user registry value or the roaming app data setting turns hiding
                // on. Any error, such as configuration not being loaded yet, is logged and the
                // result is false.
                isHideClientOnStartupActivated = ATRegistryHelper.ReadCurrentUser(@"SOFTWARE\CALBEREL\XPhone50\Instance", "HideClientOnStartup", false) ||
                                                 Instance.Configuration.AppDataRoaming.HideClientOnStartup;
            }
            catch(Exception e)
            {
                this.Logger.ERROR(e);
            }

            return isHideClientOnStartupActivated;
        }

        private bool m_isEnhancedAccessibilityActivated;

        public bool IsEnhancedAccessibilityActivated => m_isEnhancedAccessibilityActivated;

        /// <summary>
        /// Any exception from the helper is logged and the feature is treated as off.
        /// </summary>
        private bool ReadIsEnhancedAccessibilityActivatedFromRegistry()
        {
            var isAccessibilityActivated = false;

            try
            {
                isAccessibilityActivated = AccessibilityHelper.IsEnhancedAccessibilityActivated();
            }
            catch(Exception e)
            {
                this.Logger.ERROR(e);
            }

            return isAccessibilityActivated;
        }

        private void CheckDashboardWebSecurity()
        {
            try
            {
                // Copies the admin template value into the per-user registry. It writes only when
                // the two differ, so repeated calls after template changes leave an equal value
                // alone.
                var disableWebSecurity = ATRegistryHelper.ReadCurrentUser(@"SOFTWARE\CALBEREL\Dashboard", "DisableWebSecurity", false);
                var disableWebSecurityOnXPAdmin = this.Configuration.ClientTemplate.Get("Dashboard.DisableWebSecurity", false);

                if(disableWebSecurity != disableWebSecurityOnXPAdmin)
                {
                    ATRegistryHelper.WriteCurrentUser(@"SOFTWARE\CALBEREL\Dashboard", "DisableWebSecurity", disableWebSecurityOnXPAdmin);
                }
            }
            catch(Exception e)
            {
                this.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Runs at startup and whenever the CheckClientLicense value changes. The workplace feature
        /// is checked before the license, and each failure shows its own message before closing. A
        /// missing workplace or license counts as not allowed.
        /// </summary>
        private void CheckLicence()
        {
            if(!Configuration.CheckClientLicense)
            {
                return;
            }

            if(!this.AllowClientConnection())
            {
                this.ShowErrorMessageAndCloseApplication(Resource.Principal_NoClientConnectionAllowed);
                return;
            }

            if(!this.HasLicense())
            {
                this.ShowErrorMessageAndCloseApplication(Resource.Principal_MissingLicenseMessage);
            }
        }

        private bool AllowClientConnection()
        {
            return this.Configuration?.Workplace?.HasFeature(ATFeature.LoginByDesktopClients) ?? false;
        }

        private bool HasLicense()
        {
            return this.Configuration?.License?.HasFeature(ATFeature.LoginByDesktopClients) ?? false;
        }

        private async void ShowErrorMessageAndCloseApplication(string a_message)
        {
            // Dims the main window's content and blocks input on the UI thread while the error is
            // shown. The cast expects the window content to be a Grid.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                  {
                                                      if(Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                                                      {
                                                          ((System.Windows.Controls.Grid)Application.Current.MainWindow.Content).Opacity = 0.5;
                                                          Application.Current.MainWindow.IsHitTestVisible = false;
                                                      }
                                                  });

            Messenger.Default.Send(
                new MessageDialogMessage(a_message, Resource.Application_Title, a_result =>
                                         {

                                         }));

            // Shutdown still goes through the exit check, so an active meeting or call can still
            // keep the client open.
            await this.ShutdownClientAndDisableAppbarMode();
        }

        private void SetJournalClientId()
        {
            try
            {
                var cmpJournal = Model.GetComponentThrow<XPComponentJournal>();

                // Terminal server sessions use a fixed custom client id for journal search. Other
                // sessions keep the default one. Errors are only logged.
                if(ATSystemInfo.IsTerminalServerSession)
                {
                    cmpJournal.SetCustomClientIdForSearch("TSS");
                }
            }
            catch(Exception e)
            {
                this.Logger.ERROR(e);
            }
        }

        private void InitInactivityMonitor()
        {
            // Skipped for remote app sessions, leaving the monitor null. The public
            // UpdateClientInfo then counts the client as active, and CleanUp has nothing to
            // detach.
            if(ATSystemInfo.IsRemoteApp)
            {
                return;
            }

            this.m_inactivityMonitor = new InactivityMonitor(Model, 5000);
            this.m_inactivityMonitor.Start();
            this.m_inactivityMonitor.ConsoleLockMonitor.ConsoleLockStateChanged += this.ConsoleLockMonitor_ConsoleLockStateChanged;
        }

        private async Task StartBackgroundTasksAsync()
        {
            // Returns early when no model exists.
            var model = this.Model;
            if(model == null)
            {
                return;
            }

            try
            {
                // Runs through Starting and Running_DisableBackgroundTasks with a 1 s pause; finally always
                // ends in Running_EnableBackgroundTasks, even after an error.
                model.ClientProcessState = XPClientProcessState.Starting;
                await Task.Delay(1000);
                model.ClientProcessState = XPClientProcessState.Running_DisableBackgroundTasks;
            }
            catch(Exception e)
            {
                this.Logger.ERROR(e);
            }
            finally
            {
                model.ClientProcessState = XPClientProcessState.Running_EnableBackgroundTasks;
            }
        }

        private async Task InitClientConnectivityAsync()
        {
            try
            {
                // Any failure is shown through the ShowError message at ContextIdle priority,
                // after pending UI work has run, and then logged. The task does not fault, so
                // OpenClientConnector never sees an exception.
                var res = await ClientConnector.OpenAsync();
                this.Logger.TRACE(() => res.ToString());
            }
            catch(Exception e)
            {
                if(Application.Current.Dispatcher != null)
                {
                    await Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                        new Action(() =>
                        {
                            Messenger.Default.Send(e.GetDetailedMessage(), MessengerToken.ShowError);
                        }));
                }
                this.Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Set only after the checks below pass. A bailout while the team list is unavailable
        /// therefore lets a later HasLoaded change try again.
        /// </summary>
        private bool m_teamPanelStartAlreadyRequested;

        private void StartTeamPanel()
        {
            try
            {
                if (this.m_teamPanelStartAlreadyRequested)
                {
                    return;
                }

                var model = this.Model;
                if(model == null || model.ClientProcessState == XPClientProcessState.Terminating)
                {
                    return;
                }

                if (this.Contacts == null || this.Contacts.TeamList.IsAvailable() == false)
                {
                    this.Logger.WARNING("TryStartTeamPanel: TeamList not available yet");
                    return;
                }

                var appRoaming = this.Configuration?.AppDataRoaming;
                if(appRoaming == null)
                {
                    return;
                }

                this.m_teamPanelStartAlreadyRequested = true;

                // With NoTeamPanelInitialStartup set to 1 and the start mode FirstStart, the
                // autostart is suppressed. The request flag is already set, so it is not tried
                // again.
                var noInitalStartup = model.GetComponent<XPComponentConfiguration>().ClientTemplate.Get("NoTeamPanelInitialStartup", 0) == 1 && appRoaming.StartTeamPanelWithXPhoneClient == ATUserTeamPanelStartMode.FirstStart;
                if(noInitalStartup)
                {
                    return;
                }

                // Only these two start modes request the team panel. Any other mode ends without a
                // request.
                if(appRoaming.StartTeamPanelWithXPhoneClient == ATUserTeamPanelStartMode.StartWithConnectClient || appRoaming.StartTeamPanelWithXPhoneClient == ATUserTeamPanelStartMode.FirstStart)
                {
                    this.Logger.INFO("TryStartTeamPanel: Autostart TeamPanel with Connect Client");

                    this.ApplicationController.Send(null, ApplicationControllerState.StartTeamPanel, false);
                }
            }
            catch(Exception e)
            {
                this.Logger.ERROR(e);
            }
        }

        private async void ConsoleLockMonitor_ConsoleLockStateChanged(object a_sender,
            ConsoleLockMonitor.State a_e)
        {
            try
            {
                // Locked marks the client inactive and pauses chat sessions, using the main
                // window's navigation items on the UI thread. Any other state marks it active and
                // accepts the paused sessions again.
                var isInactive = (a_e == ConsoleLockMonitor.State.Locked);
                this.UpdateClientInfo(isInactive);
                if(isInactive)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(async () =>
                    {
                        if(Application.Current.MainWindow?.DataContext is PrincipalViewModel principal)
                        {
                            await DisableChatConversationsAsync(principal.NavigationItems);
                        }
                    });
                }
                else
                {
                    await this.ActivateChatConversations();
                }
            }
            catch(Exception ex)
            {
                this.Logger.ERROR(ex);
            }
        }

        private InactivityMonitor m_inactivityMonitor;

        private DispatcherTimer m_idleTimer;

        private void InitIdleTimer()
        {
            // Background priority keeps the tick behind normal UI work. The interval comes from
            // the server, and every tick marks the client inactive and stops the timer.
            this.m_idleTimer = new DispatcherTimer(DispatcherPriority.Background);
            this.m_idleTimer.Interval = GetServerInfoIdleTime();
            this.m_idleTimer.Tick += this.Timer_Elapsed;
            this.m_idleTimer.Start();
        }

        /// <summary>
        /// Resets the idle countdown. Before the first connection it does nothing. Otherwise, when
        /// the inactivity monitor is missing or reports active, it clears the inactive flag and
        /// restarts the timer, so the full interval counts from now.
        /// </summary>
        internal void UpdateClientInfo()
        {
            if(!this.m_isInitialConnected)
            {
                return;
            }

            // The expression is true when the monitor is null or IsActive is true. Only an
            // existing monitor reporting inactive blocks the reset.
            if(this.m_inactivityMonitor?.IsActive != false)
            {
                this.UpdateClientInfo(false);
                this.m_idleTimer?.Stop();
                this.m_idleTimer?.Start();
            }
        }

        /// <summary>
        /// Opens a connection configuration on each call and disposes it through using. A server
        /// value of zero, or any error, gives 3 minutes. A server value of 10 minutes gives 10
        /// minutes.
        /// </summary>
        private TimeSpan GetServerInfoIdleTime()
        {
            TimeSpan? idleTime = null;

            try
            {
                using(var connectionConfiguration = this.Configuration.GetConnectionConfiguration())
                {
                    var serverInfo = connectionConfiguration.GetServerInfoForClient(true);
                    idleTime = serverInfo.ClientInactivityMinTime == TimeSpan.Zero
                        ? TimeSpan.FromMinutes(3)
                        : serverInfo.ClientInactivityMinTime;
                }
            }
            catch(Exception ex)
            {
                this.Logger.ERROR(ex);
            }

            return idleTime.HasValue && idleTime.Value != TimeSpan.Zero ? idleTime.Value : TimeSpan.FromMinutes(3);
        }

        private void Timer_Elapsed(object a_sender, EventArgs a_e)
        {
            try
            {
                // The interval is refreshed before the stop, so a changed server setting applies
                // once UpdateClientInfo starts the timer again. Until then the timer stays
                // stopped.
                this.m_idleTimer.Interval = this.GetServerInfoIdleTime();
                this.m_idleTimer.Stop();
                this.UpdateClientInfo(true);
            }
            catch(Exception ex)
            {
                this.Logger.ERROR(ex);
            }
        }

        private void UpdateClientInfo(bool a_isInactive)
        {
            // Sends to the connector only when the flag really changes. A second inactive report
            // in a row returns here without contacting the server.
            if(this.m_clientInfo.IsClientInactive == a_isInactive)
            {
                return;
            }

            this.m_clientInfo.IsClientInactive = a_isInactive;
            this.ClientConnector.SetClientInfo(this.m_clientInfo);
        }
    }
}
