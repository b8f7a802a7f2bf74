/*
 * Builds and runs a client made of pluggable components, with a main component always present and
 * the others chosen by a flags value at construction. StartAsync starts components group by group
 * in the order fixed by m_componentGrouping, then a detached task waits for the client to come
 * online before components are told to start background tasks. StopAsync disables background work,
 * ends local conversation media, cancels the shared shutdown token and stops every other component
 * before the server component. A property observer recomputes the overall State from component and
 * server-connection changes and refreshes Self whenever a contacts or configuration identity
 * changes. The shutdown token source doubles as the started flag, so a second StartAsync returns
 * at once and StopAsync on a stopped client returns early.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using Unity;
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Holds the component list, the aggregate client state and the background-task switches; it
    /// must be disposed to stop the components and release the process-wide unobserved-task
    /// handler.
    /// </summary>
    public sealed class XPhoneClient : ATPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Static descriptors for the observable properties below; they are passed to
        /// RaisePropertyChanged and to property awaiters such as the one in
        /// InitializeBackgroundTasks.
        /// </summary>
        public static readonly ATPropertyInfo IsStartedProperty = ATPropertyInfo.Create<XPhoneClient>(c => c.IsStarted, true);
        public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<XPhoneClient>(c => c.State, true);
        public static readonly ATPropertyInfo ClientProcessStateProperty = ATPropertyInfo.Create<XPhoneClient>(c => c.ClientProcessState, true);
        public static readonly ATPropertyInfo ClientUserStateProperty = ATPropertyInfo.Create<XPhoneClient>(c => c.ClientUserState, true);
        public static readonly ATPropertyInfo SelfProperty = ATPropertyInfo.Create<XPhoneClient>(c => c.Self, true);
        public readonly IUnityContainer Unity;
        internal readonly TaskScheduler UIScheduler;
        /// <summary>
        /// Non-null exactly while the client is started; IsStarted and ShutdownToken both read it,
        /// and StartAsync and StopAsync swap it atomically.
        /// </summary>
        private CancellationTokenSource m_shutdown;
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
        /// <summary>
        /// Last value requested through the EnableBackgroundTasks setter; while false, the internal
        /// enable made after startup is turned into a disable.
        /// </summary>
        private bool m_enableBackgroundTasksPublic = true;
        /// <summary>
        /// True until background tasks are enabled for the first time after a start; that first
        /// enable passes first=true to every component.
        /// </summary>
        private bool m_firstBackgroundTask = true;
        /// <summary>
        /// Wait before the automatic first enable; a request through EnableBackgroundTasks made
        /// before that enable sets it to zero so it happens without the pause.
        /// </summary>
        private TimeSpan m_defaultBackgroundDelay = TimeSpan.FromSeconds(5);
        private bool m_enableBackgroundTasks;
        /// <summary>
        /// Set only once InitializeBackgroundTasks has finished waiting for the client to come
        /// online; until then SetEnableBackgroundTasks ignores every request.
        /// </summary>
        private bool m_enableBackgroundTasksInitialized;
        /// <summary>
        /// Counts live instances across the process so the static UnobservedTaskException handler
        /// is attached once and detached when the count returns to zero.
        /// </summary>
        private static int m_instanceCount;

        /// <summary>
        /// Starts as an empty list so GetComponent and HasComponent return null or false instead of
        /// failing before InitComponents replaces it.
        /// </summary>
        public IReadOnlyList<XPComponent> Components { get; private set; } = new List<XPComponent>().AsReadOnly();

        public XPhoneClient(IUnityContainer a_unity, XPComponentType a_components = XPComponentType.Default_Commander, XPComponentFlags a_flags = XPComponentFlags.Default_Commander, TimeZoneInfo a_localTimeZone = null)
        {
            // The container is required because the log key is drawn from it.
            if (a_unity == null)
                throw new ArgumentNullException(nameof(a_unity));
            this.Unity = a_unity;
            // With a UI dispatcher, tasks using this scheduler run on that synchronization
            // context; otherwise they run on the default thread-pool scheduler.
            this.UIScheduler = ATModelServices.UIDispatcher != null
                ? new SynchronizationContextTaskScheduler(ATModelServices.UIDispatcher)
                : TaskScheduler.Default;
            this.ComponentFlags = a_flags;
            this.Key = Unity.GetUniqueID();
            // Logging is set up before any other step so the remaining constructor steps can write
            // to XPLog.Main.
            XPLog.Init(a_unity, this.Key.ToString());
            LocalTimeZone = a_localTimeZone ?? TimeZoneInfo.Local;
            // Every configuration must include the main component; without the flag the
            // constructor throws before any component exists.
            if (!a_components.HasFlag(XPComponentType.Main))
                throw new XPException(new ArgumentOutOfRangeException(nameof(a_components)));
            // Main has to exist before InitComponents, which places it first in the list and thus
            // in start group 0.
            Main = new XPComponentMain(this);
            // Handlers are registered before InitComponents adds the sources, so no component
            // state change is missed.
            this.InitObserver();
            this.InitComponents(a_components);
            // Runs after the components exist, so a contacts or configuration identity can be used
            // if one is already available.
            this.UpdateSelf();
            var cnt = Interlocked.Increment(ref m_instanceCount);
            // Only the instance that raises the count from zero to one subscribes; its handler
            // then logs unobserved task exceptions for the whole process.
            if (cnt == 1)
            {
                TaskScheduler.UnobservedTaskException += this.TaskScheduler_UnobservedTaskException;
            }
            XPLog.Main.INFO("XPhoneClient({0}) created: components={1}, flags={2}", this.Key, a_components, a_flags);
            try
            {
                // Any registry failure is swallowed, leaving EnableDebug at false.
                using (var hcu = Registry.CurrentUser.OpenSubKey($"Software\\CALBEREL\\XPhoneModel"))
                {
                    this.EnableDebug = ATRegistryHelper.ReadCurrentUser<bool>("Software\\CALBEREL\\XPhoneModel", nameof(this.EnableDebug), false);
                }
            }
            catch
            {
            }
        }

        public XPComponentFlags ComponentFlags { get; private set; }
        public Guid Key { get; private set; }
        public XPComponentMain Main { get; private set; }

        [ATSupportPropertyChanged(true)]
        public XPContact Self
        {
            get => this.AutoGet(default(XPContact));
            private set => this.AutoSet(value);
        }

        /// <summary>
        /// Derived from the shutdown source rather than stored, so StartAsync and StopAsync raise
        /// its change notification themselves.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsStarted => m_shutdown != null;

        [ATSupportPropertyChanged(true)]
        public XPClientState State
        {
            get => this.AutoGet(XPClientState.Unknown);
            // Private: State is only set by OnComponentState and by StopAsync, and only a real
            // change is logged.
            private set
            {
                var prev = this.State;
                if (this.AutoSet(value))
                {
                    XPLog.Main.INFO("XPhoneClient({0}) state changed: {1}->{2}", this.Key, prev, value);
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public XPClientProcessState ClientProcessState
        {
            get => this.AutoGet(XPClientProcessState.Initialized);
            // Any real change also switches background tasks as a public request: only
            // Running_EnableBackgroundTasks enables them, every other value disables them.
            set
            {
                var prev = this.ClientProcessState;
                if (this.AutoSet(value))
                {
                    this.EnableBackgroundTasks = value == XPClientProcessState.Running_EnableBackgroundTasks;
                    XPLog.Main.INFO("XPhoneClient({0}) processstate changed: {1}->{2}", this.Key, prev, value);
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public XPClientUserState ClientUserState
        {
            get => this.AutoGet(XPClientUserState.Unknown);
            set
            {
                var prev = this.ClientUserState;
                if (this.AutoSet(value))
                {
                    XPLog.Main.TRACE("XPhoneClient({0}) userstate changed: {1}->{2}", this.Key, prev, value);
                }
            }
        }

        public TimeZoneInfo LocalTimeZone { get; private set; }
        /// <summary>
        /// Uses the base offset of the zone, so daylight saving time is not included.
        /// </summary>
        public TimeSpan UtcOffset => this.LocalTimeZone.BaseUtcOffset;
        /// <summary>
        /// Follows the zone given to the constructor, not necessarily the machine zone.
        /// </summary>
        /// <summary>The major version of the connected server (0 while not connected).</summary>
        public int ServerMajorVersion => (int)(GetComponent<XPComponentServer>()?.GetClientVersionInfo() ?? default) / 10;

        /// <summary>
        /// Current time in the zone passed to the constructor, or the machine zone when none was
        /// passed; used as the timestamp of progress reports.
        /// </summary>
        public DateTime LocalNow => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, this.LocalTimeZone);

        /// <summary>
        /// Start order matters: the shutdown source is installed first, Main goes to Starting,
        /// every component gets OnStarting, then the groups start one after another, and background
        /// tasks are prepared last. Progress reports stop when this method returns, because the
        /// progress observer is disposed in the finally block.
        /// </summary>
        public async Task StartAsync(IProgress<Tuple<DateTime, XPComponentState, XPComponentState, XPComponent>> a_progress = null)
        {
            var newshutdown = new CancellationTokenSource();
            ATPropertyObserver progress = null;

            XPLog.Main.INFO($"XPhoneClient({this.Key}) starting:");
            try
            {
                // Installs the new source only if none is present; a non-null result means the
                // client is already started, and the unused source is disposed in the finally
                // block.
                var shutdown = Interlocked.CompareExchange(ref m_shutdown, newshutdown, null);
                if (shutdown != null)
                    return;
                shutdown = newshutdown;
                // Cleared so the finally block does not dispose the source that is now in use.
                newshutdown = null;

                progress = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
                if (a_progress != null)
                {
                    progress.RegisterHandler<XPComponent>(XPComponent.StateProperty, (s, a) =>
                    {
                        // Reports stop once StopAsync has cancelled the token, even while start
                        // tasks are still finishing.
                        if (!shutdown.IsCancellationRequested)
                            a_progress.Report(Tuple.Create(this.LocalNow, a.OfType<XPComponentState>().OldValue, a.OfType<XPComponentState>().NewValue, s));
                    });
                    Components.ForEach(x => progress.AddSource(x));
                }
                this.Main.SetState(XPComponentState.Starting);
                // IsStarted became true through the field swap above, so listeners are told here.
                this.RaisePropertyChanged<bool>(IsStartedProperty);

                // Reset so a restarted client goes through the full background-task setup again,
                // including the first=true call to components.
                this.m_enableBackgroundTasks = false;
                this.m_enableBackgroundTasksInitialized = false;
                this.m_firstBackgroundTask = true;

                Components.ForEach(c => c.OnStarting());

                // Groups components by their start rank and sorts the ranks ascending. For
                // example, with every component present: Main, then Server, then Configuration,
                // Journal, Contacts, Presence and Federation together, then Chat and Meeting, then
                // Telephony. A component type missing from the table throws.
                var orderedcomp = this.Components.GroupBy(c => 
                {
                    if (m_componentGrouping.TryGetValue(c.Type, out var group))
                        return group;
                    throw new XPException(new InvalidOperationException($"Grouping for component '{c.Type}' failed"));
                }).OrderBy(x => x.Key);
                foreach (var list in orderedcomp)
                {
                    // Components within one group start in parallel; the next group waits until
                    // all of them have finished, and a failure in any of them goes to the catch
                    // block.
                    await Task.WhenAll(list.Select(c => c.StartAsync())).ContinueWithThreadPool();
                    // A StopAsync during start cancels the token, so later groups are not started
                    // and Main never reaches Running.
                    if (shutdown.IsCancellationRequested)
                        return;
                }

                this.Main.SetState(XPComponentState.Running);

                // Started detached so StartAsync returns without waiting the up to 40 seconds plus
                // the delay that InitializeBackgroundTasks can take.
                Task.Run(() => this.InitializeBackgroundTasks()).Forget();
            }
            catch (Exception e)
            {
                XPLog.Main.ERROR($"XPhoneClient({this.Key}): {e}");
                // Main records the start failure before the exception is rethrown to the caller.
                Main.SetErrorStateFromStart(e);
                throw;
            }
            finally
            {
                newshutdown.SafeDispose();
                progress.SafeDispose();
            }
        }

        /// <summary>
        /// Errors from the component stop calls are logged and not thrown, so callers such as
        /// Dispose always get a completed task.
        /// </summary>
        public async Task StopAsync(IProgress<Tuple<DateTime, XPComponentState, XPComponentState, XPComponent>> a_progress = null)
        {
            ATPropertyObserver progress = null;

            try
            {
                XPLog.Main.INFO($"XPhoneClient({this.Key}) stopping:");
                // The internal path is used, so the stored public request is kept for a later
                // start.
                this.SetEnableBackgroundTasks(false, false);

                try
                {
                    // Local media of all conversations is ended before the started check, so this
                    // step runs even when the client was not started; failures are only logged as
                    // warnings.
                    await Task.WhenAll(Main.ConversationManager.Conversations.ToList().Select(c => c.TerminateLocalMediaAsync()).ToList()).ContinueWithThreadPool();
                }
                catch (Exception e)
                {
                    XPLog.Main.WARNING($"XPhoneClient({this.Key}): {e}");
                }

                // Reads the current source and swaps null in its place if the field still holds
                // that source; a null result means the client was not started.
                var shutdown = Interlocked.CompareExchange(ref m_shutdown, null, m_shutdown);
                if (shutdown == null)
                    return;
                // Cancelling ends a running StartAsync after its current group and interrupts
                // InitializeBackgroundTasks while it waits.
                shutdown.Cancel();

                progress = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
                if (a_progress != null)
                {
                    progress.RegisterHandler<XPComponent>(XPComponent.StateProperty, (s, a) =>
                    {
                        a_progress.Report(Tuple.Create(this.LocalNow, a.OfType<XPComponentState>().OldValue, a.OfType<XPComponentState>().NewValue, s));
                    });
                    Components.ForEach(x => progress.AddSource(x));
                }
                this.Main.SetState(XPComponentState.Stopping);
                this.RaisePropertyChanged<bool>(IsStartedProperty);

                // Every component is told it is stopping before any of them is stopped.
                Components.ForEach(c => c.OnStopping());

                try
                {
                    // All components except the server stop in parallel first, so they can still
                    // use the server connection while shutting down.
                    await Task.WhenAll(Components.Where(c => c.Type != XPComponentType.Server).Select(c => c.StopAsync()).ToList()).ContinueWithThreadPool();
                }
                catch (Exception e)
                {
                    XPLog.Main.ERROR($"XPhoneClient({this.Key}): {e}");
                }

                try
                {
                    // The server component is stopped last, on its own.
                    var component = this.GetComponent<XPComponentServer>();
                    if (component != null)
                        await component.StopAsync().ContinueWithThreadPool();
                }
                catch (Exception e)
                {
                    XPLog.Main.ERROR($"XPhoneClient({this.Key}): {e}");
                }
                this.Main.SetState(XPComponentState.Finished);
                // The aggregate state goes back to Unknown even if some stop calls failed.
                this.State = XPClientState.Unknown;
            }
            catch (Exception e)
            {
                XPLog.Main.ERROR($"XPhoneClient({this.Key}): {e}");
            }
            finally
            {
                progress.SafeDispose();
            }
        }

        /// <summary>
        /// Returns the first component that is a T or derives from it, or null when none is
        /// present.
        /// </summary>
        public T GetComponent<T>() where T : XPComponent => this.Components?.FirstOrDefault(c => c is T) as T;

        public T GetComponentThrow<T>() where T : XPComponent => this.Components?.FirstOrDefault(c => c is T) as T ?? throw new XPException($"Component {typeof(T)} not available");

        /// <summary>
        /// Compares the exact type value, not the class, unlike GetComponent.
        /// </summary>
        public bool HasComponent(XPComponentType a_type) => this.Components?.Any(c => c.Type == a_type) == true;

        /// <summary>
        /// Shows a modal input box and returns the typed text; any failure returns the default
        /// response.
        /// </summary>
        public static string DebugInputBox(string a_prompt, string a_title = "DEBUG", string a_defaultResponse = "")
        {
            try
            {
                // Null arguments are replaced by empty strings before they are passed on.
                if (a_prompt == null)
                    a_prompt = String.Empty;
                if (a_title == null)
                    a_title = String.Empty;
                if (a_defaultResponse == null)
                    a_defaultResponse = String.Empty;
                // Compiles a small class in memory that wraps
                // Microsoft.VisualBasic.Interaction.InputBox, then calls it by reflection, so this
                // assembly needs no compile-time reference to that library.
                var CodeProvider = CodeDomProvider.CreateProvider("cs");                
                var Parameters = new CompilerParameters();
                Parameters.ReferencedAssemblies.Add("System.dll");
                Parameters.ReferencedAssemblies.Add("System.Windows.Forms.dll");
                Parameters.ReferencedAssemblies.Add("Microsoft.VisualBasic.dll");
                Parameters.GenerateInMemory = true;
                string Code = "namespace VBCode { public static class VBCode { public static string Input(string p1, string p2, string p3) { return Microsoft.VisualBasic.Interaction.InputBox(p1,p2,p3); }}}";                
                var compiledassembly = CodeProvider.CompileAssemblyFromSource(Parameters, new string[] { Code });                
                var exports = compiledassembly.CompiledAssembly.GetExportedTypes();
                var type = exports.FirstOrDefault(ty => ty.Name == "VBCode");                
                var method = type.GetMethod("Input");                
                // InputBox returns an empty string when the user cancels, so that case is not the
                // default response.
                var res = method.Invoke(null, new object[] { a_prompt, a_title, a_defaultResponse }) as string;                
                return res;
            }
            catch
            {
            }

            return a_defaultResponse;
        }

        /// <summary>
        /// Gives None when the client is not started; a source that has been disposed meanwhile
        /// throws on Token, and that throw is swallowed to give None too.
        /// </summary>
        internal CancellationToken ShutdownToken
        {
            get
            {
                var shutdown = this.m_shutdown;
                try
                {
                    if (shutdown != null)
                        return shutdown.Token;
                }
                catch
                {
                }
                return CancellationToken.None;
            }
        }

        /// <summary>
        /// Start rank of each component type; lower ranks start first and equal ranks start
        /// together. Types not listed make StartAsync throw.
        /// </summary>
        private static readonly IReadOnlyDictionary<XPComponentType, int> m_componentGrouping = new Dictionary<XPComponentType, int>
        {
            { XPComponentType.Main, 0 },
            { XPComponentType.Server, 1 },
            { XPComponentType.Configuration, 2 },
            { XPComponentType.Journal, 2 },
            { XPComponentType.Contacts, 2 },
            { XPComponentType.Presence, 2 },
            { XPComponentType.Federation, 2 },
            { XPComponentType.Chat, 3 },
            { XPComponentType.Meeting, 3 },
            { XPComponentType.Telephony, 4 }
        };

        static XPhoneClient()
        {
            // Runs once per process, before the first instance is created or any static member is
            // used.
            ATCConversationServices.InitV7ConversationObjects();
        }

        internal bool EnableBackgroundTasks
        {
            get => this.m_enableBackgroundTasks;
            set => this.SetEnableBackgroundTasks(value, true);
        }

        internal bool EnableDebug { get; private set; }

        /// <summary>
        /// a_public true means a request through the EnableBackgroundTasks setter: it is stored,
        /// and before the first enable it also removes the startup delay. a_public false is an
        /// internal request, which cannot enable while the stored request is false. Requests made
        /// while initializing, terminating or before setup finishes are dropped, but a public
        /// request stays stored for the automatic enable.
        /// </summary>
        private void SetEnableBackgroundTasks(bool a_enable, bool a_public)
        {
            if (a_public)
            {
                if (this.m_firstBackgroundTask)
                    this.m_defaultBackgroundDelay = TimeSpan.Zero;
                this.m_enableBackgroundTasksPublic = a_enable;
            }
            else if (!this.m_enableBackgroundTasksPublic)
                a_enable = false;

            // Dropping here leaves m_firstBackgroundTask unchanged, so the later automatic enable
            // still counts as the first one.
            if (this.State == XPClientState.Initializing || this.State == XPClientState.Terminating || !this.m_enableBackgroundTasksInitialized)
                return;
            // Repeated requests with the same value do nothing, so components are not notified
            // twice.
            if (a_enable == this.m_enableBackgroundTasks)
                return;
            bool first = this.m_firstBackgroundTask;

            this.m_firstBackgroundTask = false;
            this.m_enableBackgroundTasks = a_enable;
            // Only enabling notifies components; disabling just clears the flag, so components
            // must check EnableBackgroundTasks themselves.
            if (a_enable)
            {
                XPLog.Main.INFO("XPhoneClient({0}) Background tasks enabled, first={1}", this.Key, first);
                Components.ForEach(c => 
                {
                    // Each component is called separately, so one failure is logged and does not
                    // stop the rest.
                    try
                    {
                        c.OnStartBackgroundTasks(first);
                    }
                    catch (Exception e)
                    {
                        XPLog.Main.ERROR(e);
                    }
                });
            }
        }

        private void InitObserver()
        {
            // Both component state changes and server connection changes lead to OnComponentState,
            // so State follows either one.
            this.m_observer.RegisterHandler<XPComponent>(XPComponent.StateProperty, this.OnComponentState);
            this.m_observer.RegisterHandler<XPComponentServer>(XPComponentServer.ConnectionStateProperty, this.OnComponentState);
            // A changed identity in contacts or configuration computes Self again.
            m_observer.RegisterHandler<XPComponentContacts>(XPComponentContacts.SelfProperty, (s, c) => this.UpdateSelf());
            m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.SelfProperty, (s, c) => this.UpdateSelf());
        }

        private void InitComponents(XPComponentType a_components)
        {
            // The list order here is the order used for notifications and for GetComponent
            // lookups; start order comes from m_componentGrouping instead.
            var list = new List<XPComponent>();
            list.Add(this.Main);
            if (a_components.HasFlag(XPComponentType.Server))
                list.Add(new XPComponentServer(this));
            if (a_components.HasFlag(XPComponentType.Configuration))
                list.Add(new XPComponentConfiguration(this));
            if (a_components.HasFlag(XPComponentType.Presence))
                list.Add(new XPComponentPresence(this));
            if (a_components.HasFlag(XPComponentType.Telephony))
                list.Add(new XPComponentTelephony(this));
            if (a_components.HasFlag(XPComponentType.Contacts))
                list.Add(new XPComponentContacts(this));
            if (a_components.HasFlag(XPComponentType.Journal))
                list.Add(new XPComponentJournal(this));
            if (a_components.HasFlag(XPComponentType.Chat))
                list.Add(new XPComponentChat(this));
            if (a_components.HasFlag(XPComponentType.Federation))
                list.Add(new XPComponentFederation(this));
            if (a_components.HasFlag(XPComponentType.Meeting))
                list.Add(new XPComponentMeeting(this));

            // Components are observed before they are published and before OnComponentsCreated, so
            // their state changes from that call are already seen.
            list.ForEach(c => this.m_observer.AddSource(c));
            this.Components = list;

            // Called once all components exist, so a component can look up the others here.
            list.ForEach(c => c.OnComponentsCreated());
        }

        /// <summary>
        /// Identity is taken from contacts first, then configuration, and otherwise built from the
        /// Windows user name; errors are logged and Self keeps its old value.
        /// </summary>
        private void UpdateSelf()
        {
            try
            {
                var self = this.GetComponent<XPComponentContacts>()?.Self;
                if (self == null)
                    self = this.GetComponent<XPComponentConfiguration>()?.Self;
                if (self == null)
                    self = XPContact.CreateFromDisplayName(this, Environment.UserName);
                this.Self = self;
            }
            catch (Exception e)
            {
                XPLog.Main.ERROR(e);
            }
        }

        /// <summary>
        /// Checks in priority order: any Stopping gives Terminating, else any Starting gives
        /// Initializing, else no connected server gives Offline, else any component not Running
        /// gives OnlineWithErrors. For example, a connected server with one component in an error
        /// state gives OnlineWithErrors.
        /// </summary>
        private void OnComponentState(XPComponent a_source, PropertyChangedEventArgs a_changed)
        {
            if (this.Components.Any(c => c.State == XPComponentState.Stopping))
                this.State = XPClientState.Terminating;
            else if (this.Components.Any(c => c.State == XPComponentState.Starting))
                this.State = XPClientState.Initializing;
            else
            {
                var server = this.GetComponent<XPComponentServer>();
                if (server?.ConnectionState != ATConnectionState.Connected)
                    this.State = XPClientState.Offline;
                else if (server.ConnectionState == ATConnectionState.Connected)
                {
                    if (this.Components.Any(c => c.State != XPComponentState.Running))
                        this.State = XPClientState.OnlineWithErrors;
                    else
                        this.State = XPClientState.OnlineAndRunning;
                }
            }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Another handler may already have observed the exception; it is then left alone.
            if (e.Observed)
                return;
            // Marking it observed keeps the runtime from escalating it; it is only logged.
            e.SetObserved();
            XPLog.Main.ERROR(() => $"{e.Exception}, {e.Exception.GetBaseException()}");
        }

        /// <summary>
        /// Runs detached after StartAsync. It waits for the client to leave Initializing, then up
        /// to 20 seconds for OnlineAndRunning, then when online up to 10 seconds each for presence
        /// and telephony to be online. After that it allows enabling, waits the default delay and
        /// enables background tasks unless that has already happened.
        /// </summary>
        private async Task InitializeBackgroundTasks()
        {
            // Each wait is tied to the shutdown token, so StopAsync ends these waits.
            await ATPropertyAwaiter<XPhoneClient>.Create(c => c.State != XPClientState.Initializing, StateProperty).AddSource(this).Task.WithCancellation(this.ShutdownToken).ContinueWithThreadPool();
            // A stop that began during startup ends the setup without enabling background tasks.
            if (this.State == XPClientState.Terminating)
                return;
            // Proceeds after 20 seconds even if the client never gets fully online, so background
            // tasks still start when offline or with errors.
            await Task.WhenAny(
                ATPropertyAwaiter<XPhoneClient>.Create(c => c.State == XPClientState.OnlineAndRunning, StateProperty).AddSource(this).Task,
                Task.Delay(TimeSpan.FromSeconds(20))
            ).WithCancellation(this.ShutdownToken).ContinueWithThreadPool();
            if (this.State == XPClientState.Terminating)
                return;
            // The presence and telephony waits are skipped unless the client is fully online.
            if (this.State == XPClientState.OnlineAndRunning)
            {
                var pc = this.GetComponent<XPComponentPresence>();
                if (pc != null)
                {
                    await Task.WhenAny(
                        ATPropertyAwaiter<XPComponentPresence>.Create(c => c.IsOnline, XPComponentPresence.IsOnlineProperty).AddSource(pc).Task,
                        Task.Delay(TimeSpan.FromSeconds(10))
                    ).WithCancellation(this.ShutdownToken).ContinueWithThreadPool();
                }
                var tc = this.GetComponent<XPComponentTelephony>();
                if (tc != null)
                {
                    await Task.WhenAny(
                        ATPropertyAwaiter<XPComponentTelephony>.Create(c => c.IsOnline, XPComponentTelephony.IsOnlineProperty).AddSource(tc).Task,
                        Task.Delay(TimeSpan.FromSeconds(10))
                    ).WithCancellation(this.ShutdownToken).ContinueWithThreadPool();
                }
            }

            // From here SetEnableBackgroundTasks acts on requests, including public ones made
            // during the waits above.
            m_enableBackgroundTasksInitialized = true;
            await Task.Delay(m_defaultBackgroundDelay).ContinueWithThreadPool();
            // Skipped if a public request already enabled background tasks during the delay; the
            // internal call still respects a stored public disable.
            if (m_firstBackgroundTask)
                this.SetEnableBackgroundTasks(true, false);
        }

        ~XPhoneClient()
        {
            // The finalizer path also stops the client and disposes the components, with
            // a_disposing false.
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool m_disposed;

        /// <summary>
        /// Runs once; later calls do nothing. The observer is disposed first, then the client is
        /// stopped and waited on synchronously with all errors swallowed, then the components are
        /// disposed.
        /// </summary>
        private void Dispose(bool a_disposing)
        {
            if (!this.m_disposed)
            {
                this.m_disposed = true;
                this.m_observer.SafeDispose(a_disposing);
                try
                {
                    this.StopAsync().Wait();
                }
                catch
                {
                }
                this.Components.SafeDisposeAll(a_disposing);
                // Only explicit disposal lowers the instance count; when it reaches zero the
                // process-wide handler is detached.
                if (a_disposing && Interlocked.Decrement(ref m_instanceCount) <= 0)
                    TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
            }
        }
    }
}
