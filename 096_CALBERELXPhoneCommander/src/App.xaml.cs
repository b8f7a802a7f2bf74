/*
 * Runs the WPF application for the commander client. The static constructor creates the shared
 * log, and the instance constructor wires up process-wide handlers for unhandled exceptions,
 * assembly resolution and session ending, plus a property observer for the busy light. OnStartup
 * initializes the master view model from the Unity container, then starts the process monitors,
 * screen reader support and the XPhone API; OnExit stops them again. The main window is set up
 * lazily on activation: closing becomes hiding, the startup command line is evaluated, and a
 * window message hook receives arguments from a second instance and feeds messages to the busy
 * light.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.View.Controllers;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.Controls;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using Unity;
using Forms = System.Windows.Forms;

namespace CALBEREL.XPhone.Commander
{
    public partial class App
    {
        /// <summary>
        /// Folder suffixes from which CurrentDomainAssemblyResolve may load a missing dll. They are
        /// matched case-insensitively with EndsWith against the requesting assembly's folder, which
        /// must also lie under the base directory.
        /// </summary>
        private static readonly string[] s_allowedAssemblyResolveSubFolders = { @"\softphone" };

        /// <summary>
        /// OnActivated fires on every activation; this flag makes the Closing handler, the
        /// command-line handling and the hooks get set up only once.
        /// </summary>
        private bool m_isMainWindowInitialized;
        /// <summary>
        /// Stays null if the main window had no handle yet when CreateMainWindowHandle ran; in that
        /// case neither the second-instance hook nor the busy light hook is added.
        /// </summary>
        private HwndSource m_hwndSource;

        private XPConnectMessengerProcessMonitor m_xpConnectMessengerProcessMonitor;

        private MessengerViewController m_messengerViewController;

        private XPOffice365SyncProcessMonitor m_xpOffice365SyncProcessMonitor;

        private readonly IUnityContainer m_unityContainer;
        private ScreenReaderSupport m_screenReaderSupport;

        /// <summary>
        /// Time of the previous non-satellite dispatcher exception, used to throttle logging;
        /// MinValue means there has been none yet.
        /// </summary>
        private DateTime m_time = DateTime.MinValue;

        /// <summary>Der BusyLight für die App.</summary>
        private readonly ATTBusyLight m_busyLightTrigger = new ATTBusyLight(false);

        /// <summary>
        /// Holds sources weakly by default and is bound to the synchronization context current at
        /// construction. The handler is registered in the constructor; the busy light source is
        /// added later in InitBusyLight.
        /// </summary>
        private readonly ATPropertyObserver m_observer =
            ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current);

        static App()
        {
            try
            {
                // Runs once per process; if creation fails, the error only goes to Trace and
                // Logger stays null.
                Logger = ATLogFactory.GetOrCreateClientLog("CALBEREL.XPhone.Commander", ATLogLevelCategory.Common);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Konstruktor mit Initialisierung
        /// </summary>
        public App(IUnityContainer a_unityContainer)
            : this()
        {
            // Chained to this(), so component and handler setup runs first; the container is
            // stored for OnStartup, which passes it to MasterViewModel.Initialize. The
            // parameterless constructor leaves it null.
            m_unityContainer = a_unityContainer;
        }

        /// <summary>
        /// default constructor for use with XmlService
        /// </summary>
        public App()
        {
            InitializeComponent();

            try
            {
                FocusIndicatorColor focusIndicatorColor = AccessibilityHelper.GetFocusIndicatorColor();
                // Stores the configured focus brush as an application resource under this key, so
                // it replaces any value the XAML gave the key.
                Resources["AccFocusIndicatorBrush"] = AccessibilityHelper.CreateFocusIndicatorBrush(focusIndicatorColor);
            }
            catch
            {
                // ignore this exception. in design mode we do not have an XPhoneConfiguration-Section  
            }

            Forms.Application.EnableVisualStyles();

            // These are process-wide subscriptions; only SessionEnding is removed again, in
            // OnExit.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainAssemblyResolve;
            SystemEvents.SessionEnding += SystemEventsOnSessionEnding;

            // MvvmLight's DispatcherHelper captures the dispatcher of the thread it is initialized
            // on, which here is the UI thread constructing the app.
            DispatcherHelper.Initialize();

            XPServices.InitIsInDesignMode( () => GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic);

            // Runs UpdateBusyLight whenever BusyLightAvailableProperty changes on an observed
            // ATTBusyLight; nothing is observed until InitBusyLight adds the trigger.
            m_observer.RegisterHandler<ATTBusyLight>(ATTBusyLight.BusyLightAvailableProperty,
                (a_s, a_c) => UpdateBusyLight());
        }

        private async void SystemEventsOnSessionEnding( object a_sender, SessionEndingEventArgs a_e )
        {
            Logger.TRACE("System session is ending --> Saving settings and close");

            // async void event handler, so exceptions from the awaited shutdown are not caught
            // here.
            await MasterViewModel.Instance.ShutdownClientAndIgnoreAppbarMode();
        }

        /// <inheritdoc />
        /// <summary>
        /// Startet XPhone Commander
        /// </summary>
        /// <param name="a_args"></param>
        protected override void OnStartup( StartupEventArgs a_args )
        {
            try
            {
                // Must come first, since every later step reads MasterViewModel.Instance.
                MasterViewModel.Initialize(m_unityContainer);

                XWindow.IsEnhancedAccessibilityGlobal = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
                AccessibilityHelper.ApplyFocusIndicatorColor(AccessibilityHelper.GetFocusIndicatorColor());

                m_messengerViewController = new MessengerViewController();

                m_xpConnectMessengerProcessMonitor = new XPConnectMessengerProcessMonitor(Logger);
                // Both monitors receive the model on start and are stopped and disposed in OnExit.
                m_xpConnectMessengerProcessMonitor.Start(MasterViewModel.Instance.Model);

                m_xpOffice365SyncProcessMonitor = new XPOffice365SyncProcessMonitor(Logger);
                m_xpOffice365SyncProcessMonitor.Start(MasterViewModel.Instance.Model);

                m_screenReaderSupport = new ScreenReaderSupport(Logger);
                m_screenReaderSupport.Init();

                StartXPhoneApi();
            }
            catch (SecurityException ex)
            {
                // Only a SecurityException is caught; base.OnStartup still runs with whatever was
                // initialized up to that point, while other exceptions propagate.
                Logger.ERROR(ex);
            }

            base.OnStartup(a_args);
        }

        /// <inheritdoc />
        /// <summary>
        /// Occurs when the application becomes the foreground application.
        /// </summary>
        /// <param name="a_e">The event data for the event.</param>
        protected override void OnActivated( EventArgs a_e )
        {
            base.OnActivated(a_e);

            // Called on every activation; InitMainWindow returns early once it has completed, or
            // while MainWindow is still null.
            InitMainWindow();
        }

        /// <inheritdoc />
        /// <summary>
        /// Called before program shutdown
        /// </summary>
        /// <param name="a_args"></param>
        protected override void OnExit( ExitEventArgs a_args )
        {
            // Any exception here is traced and skips the remaining shutdown steps; base.OnExit
            // still runs.
            try
            {
                // Stops the API started in OnStartup before the view controller, monitors and
                // client connector are released.
                XPhoneApiImpl.Stop();

                m_messengerViewController.Cleanup();

                if (m_xpConnectMessengerProcessMonitor != null)
                {
                    m_xpConnectMessengerProcessMonitor.Stop();
                    m_xpConnectMessengerProcessMonitor.Dispose();
                }

                if (m_xpOffice365SyncProcessMonitor != null)
                {
                    m_xpOffice365SyncProcessMonitor.Stop();
                    m_xpOffice365SyncProcessMonitor.Dispose();
                }

                MasterViewModel.Instance.DatevIntegration?.Stop();
                MasterViewModel.Instance.DatevIntegration?.Dispose();

                SystemEvents.SessionEnding -= SystemEventsOnSessionEnding;

                MasterViewModel.Instance.DisposeClientConnector();
            }
            catch (Exception e)
            {
                Logger.TRACE(e);
            }

            base.OnExit(a_args);
        }

        /// <summary>Gets the log component of XPhoneCommander.</summary>
        public static IATLog Logger { get; }

        /// <summary>
        /// Logs unhandled dispatcher exceptions and marks them as handled.
        /// </summary>
        private void ApplicationDispatcherUnhandledException( object a_sender, DispatcherUnhandledExceptionEventArgs a_e )
        {
            // The event args are logged for every dispatcher exception before any filtering.
            Logger.ERROR(a_e);

            // With no exception object there is nothing to filter, so it is just marked handled.
            if (a_e.Exception == null)
            {
                a_e.Handled = true;

                return;
            }

            // A MissingSatelliteAssemblyException neither updates m_time nor gets logged again.
            if (!(a_e.Exception is MissingSatelliteAssemblyException))
            {
                DateTime now = DateTime.Now;
                DateTime lastTime = m_time;
                m_time = now;

                string sTargetName = a_e.Exception?.TargetSite?.Name;

                // Exceptions thrown from a method named GetChildrenCore update m_time but are
                // swallowed without the second log entry.
                if (!string.IsNullOrEmpty(sTargetName) && sTargetName.Equals("GetChildrenCore"))
                {
                    a_e.Handled = true;

                    return;
                }

                // Example: exceptions at 0 s, 2 s and 6 s. The first is logged because lastTime is
                // MinValue, the second is skipped because the gap is 2 s, and the third is logged
                // because the gap is 4 s. The gap is measured from the previous exception, so a
                // steady stream every 2 s is logged only once.
                if (lastTime == DateTime.MinValue || now - lastTime > TimeSpan.FromSeconds(3.0))
                {
                    string sBreakpoint = a_e.Exception?.ToString();
                    Logger.ERROR(a_e.Exception);
                }
            }

            // Every path marks the exception handled, so the dispatcher keeps running.
            a_e.Handled = true;
        }

        /// <summary>
        /// Handle unhandled exception. All unhandled exceptions will be logged.
        /// </summary>
        /// <param name="a_sender">not used</param>
        /// <param name="a_e">Event data for the event.</param>
        private static void CurrentDomainUnhandledException( object a_sender, UnhandledExceptionEventArgs a_e )
        {
            StackFrame[] stackFrames = new StackTrace().GetFrames();
            if (stackFrames != null)
            {
                foreach (StackFrame stackFrame in stackFrames)
                {
                    Logger.ERROR(string.Format(
                        "{0} in {1} at line {2}",
                        stackFrame.GetMethod().Name,
                        stackFrame.GetFileName(),
                        stackFrame.GetFileLineNumber()));
                }
            }
        }

        /// <summary>
        /// wird aufgerufen wenn im Projekt(en) Ressourcen verwendet werden die ausgelagert sind.
        /// Da XPhoneCommander keine Ressourcen hat, muss der Resource-Assembly-Manager unterstützt
        /// werden.
        /// </summary>
        /// <param name="a_args">Event data for the event</param>
        /// <returns>assembly</returns>
        [SuppressMessage("Microsoft.Performance", "CA1502:AvoidExcessiveComplexity")]
        private static Assembly CurrentDomainAssemblyResolve( object a_sender, ResolveEventArgs a_args )
        {
            // Resources
            if (a_args.Name.Contains(".resources"))
            {
                return null;
            }

            // Reuses an already loaded assembly whose full name matches exactly.
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a_a => a_a.FullName == a_args.Name);
            if (assembly != null)
            {
                return assembly;
            }

            // Dlls inside the XPhone folder and the softphone sub-folder may be incomplete.
            if (a_args.RequestingAssembly == null)
            {
                return null;
            }

            string requestingAssemblyFolder = Path.GetDirectoryName(a_args.RequestingAssembly.Location);
            string baseFolder = AppDomain.CurrentDomain.BaseDirectory;
            // Example: with base C:\App\ and the requester in C:\App\softphone, the method looks
            // for C:\App\softphone\<name>.dll.
            if (requestingAssemblyFolder != null
                && requestingAssemblyFolder.StartsWith(baseFolder, StringComparison.InvariantCultureIgnoreCase)
                && s_allowedAssemblyResolveSubFolders.Any(a_x => requestingAssemblyFolder.EndsWith(a_x, StringComparison.InvariantCultureIgnoreCase)))
            {
                // Only the simple name builds the path; the version, culture and key in
                // a_args.Name are not compared.
                var assemblyName = new AssemblyName(a_args.Name);
                string assemblyFilePath = Path.Combine(requestingAssemblyFolder, assemblyName.Name + ".dll");
                if (File.Exists(assemblyFilePath))
                {
                    try
                    {
                        // If the load fails, the exception is dropped and the method returns null
                        // below.
                        return Assembly.LoadFrom(assemblyFilePath);
                    }
                    catch (Exception)
                    {
                        // ignored: falsches .Net, falsche Plattform, ...
                    }
                }
            }

            return null;
        }

        private void StartXPhoneApi()
        {
            // Hands over a delegate rather than the model, so the API gets the model through
            // MasterViewModel whenever it invokes it.
            XPhoneApiImpl.Start(() => MasterViewModel.Instance.GetModelForXPhoneApi());
        }

        private void InitMainWindow()
        {
            // The flag stays false here, so a later activation retries once MainWindow exists.
            if (MainWindow == null)
            {
                return;
            }

            if (m_isMainWindowInitialized)
            {
                return;
            }

            m_isMainWindowInitialized = true;

            // Closing is always cancelled; the window is only hidden through the messenger.
            MainWindow.Closing += (a_s, a_e) =>
            {
                a_e.Cancel = true;
                Messenger.Default.Send(ViewControllerMessage.HideMainWindow());
            };

            // this code is to remove the executable's full path from command line arguments.
            // the reason is, the old XPhone code is not able to process this correctly and 
            // and throws an exception. 
            string cmdLineArgs = Environment.CommandLine.Replace(
                Assembly.GetExecutingAssembly().Location,
                "").Replace("\"", "").Trim();

            // All arguments are passed as one joined string, and a_initializing is true so the
            // window is not brought to the top.
            HandleCommandLineArgs(new[] { cmdLineArgs }, true);

            // The handle source must exist before either hook can be added.
            CreateMainWindowHandle();

            AddSecondInstanceMessageListener();

            InitBusyLight();
        }

        private void CreateMainWindowHandle()
        {
            try
            {
                // den MainWindow Handle holen...
                var mainWindowHandle = new WindowInteropHelper(MainWindow ?? throw new InvalidOperationException());
                m_hwndSource = mainWindowHandle.Handle != IntPtr.Zero ? HwndSource.FromHwnd(mainWindowHandle.Handle) : null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void AddSecondInstanceMessageListener()
        {
            try
            {
                var messageHelper = new MessageHelper();
                // The hook is added only if a window source exists, but the ArgsRecieved handler
                // is attached regardless.
                m_hwndSource?.AddHook(messageHelper.MessageHook);
                messageHelper.ArgsRecieved += HandleCommandLineArgsAsync;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void HandleCommandLineArgsAsync(string[] a_args)
        {
            // Marshals evaluation onto the UI thread at ContextIdle, behind higher-priority
            // dispatcher work.
            Dispatcher?.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() => HandleCommandLineArgs(a_args, false)));
        }

        /// <summary>
        /// async void: for arguments from a second instance, the window is raised before
        /// evaluation; on startup it is not.
        /// </summary>
        private async void HandleCommandLineArgs(string[] a_args, bool a_initializing)
        {
            if (!a_initializing && MainWindow != null)
            {
                await MainWindow.BringToTopAsync();
            }

            // If the configuration or its Telhandler is missing, the error is logged and the
            // arguments are dropped.
            if (XPhoneConfigurationSection.Instance == null)
            {
                Logger.ERROR(@"XPhoneConfigurationSection.Instance is NULL");
                return;
            }
            if (XPhoneConfigurationSection.Instance.Telhandler == null)
            {
                Logger.ERROR(@"XPhoneConfigurationSection.Instance.Telhandler is NULL");
                return;
            }

            CommandLineArgsEvaluator.Evaluate(a_args);
        }

        private void InitBusyLight()
        {
            try
            {
                // Without a window source, the busy light is neither observed nor initialized.
                if (m_hwndSource == null)
                {
                    return;
                }

                // A strong reference keeps the trigger observed even though the observer defaults
                // to weak sources.
                m_observer.AddSource(
                    m_busyLightTrigger, ATPropertyObserver.SourceReference.Strong);

                // Window messages reach the busy light through MessageHook; Init and an initial
                // update follow.
                m_hwndSource.AddHook(MessageHook);

                m_busyLightTrigger.Init();

                UpdateBusyLight();
            }
            catch (Exception a_e)
            {
                Logger.ERROR(a_e);
            }
        }

        /// <summary>Actualizes the busy light.</summary>
        private void UpdateBusyLight()
        {
        }

        /// <summary>Main Window message hook.</summary>
        /// <param name="a_hwnd">Handle of the window receiving the message.</param>
        /// <param name="a_msg">Specifies the message.</param>
        /// <param name="a_wParam">Specifies additional message-specific information.</param>
        /// <param name="a_lParam">Specifies additional message-specific information.</param>
        /// <param name="a_handled">Whether if this was handled</param>
        /// <returns>Specifies additional message-specific information.</returns>
        internal IntPtr MessageHook( IntPtr a_hwnd, int a_msg, IntPtr a_wParam, IntPtr a_lParam, ref bool a_handled )
        {
            // Every window message is forwarded. The hook returns zero and leaves a_handled
            // unchanged, so WPF and other hooks still process the message.
            m_busyLightTrigger.HandleWindowMessage(a_msg, a_wParam, a_lParam);
            return IntPtr.Zero;
        }
    }
}
