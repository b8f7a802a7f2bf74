/*
 * Hosts one WCF service in a separate process and keeps the process alive only as long as the
 * state machine allows. The constructor takes the endpoint base name from the first command-line
 * argument and creates the state machine. Open builds the binding, starts the state machine's
 * first-connection wait and opens a ServiceHost with one endpoint. When the state machine reaches
 * Closed, its Closing event closes the host, and WaitForExit returns after that. ATProcessHost
 * supplies the named-pipe binding and address, and all these classes log through the shared
 * ATProcessLogHelper.Log.
 */
using CALBEREL.Atlas.Log;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.ExternalProcess.Shared;

namespace CALBEREL.Atlas.ExternalProcess.Process
{
    public abstract class ATProcessHostBase<TContract> : IDisposable
    {
        #region  -----   Public   -----

        /// <summary>
        /// Kanadresse.
        /// </summary>
        public string BaseAddress { get; protected set; }
        /// <summary>
        /// CloseHost uses this as the upper bound for a graceful ServiceHost.Close.
        /// </summary>
        public readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(10);

        protected IATLog Logger { get { return GetLog(); } }

        #endregion -----   Public   -----

        #region -----   Private   -----

        protected readonly Type m_serviceType;
        protected ServiceHost m_serviceHost;

        #endregion -----   Private   -----

        /// <summary>
        /// Assigned in the base constructor through the abstract CreateStateMachine. An override
        /// must not depend on fields set by a derived constructor, because those are not yet
        /// assigned when it runs.
        /// </summary>
        protected ATAdapterProcessHostStateMachineBase m_state;

        #region  -----   Constructors   -----

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ATProcessHostBase(IATLog a_log, string[] a_args, Type a_serviceType)
        {
            // Runs before any argument check, so the log is installed even when the constructor
            // then throws.
            SetLog(a_log);

            RegisterForUnhandledExceptions();

            // A null array, an empty array or an empty first argument all throw
            // ArgumentNullException; any arguments after the first are ignored.
            if ( a_args == null || a_args.Length == 0 || String.IsNullOrEmpty(a_args[0]) )
            {
                throw new System.ArgumentNullException("a_args", "Die Kommandozeilenparamter müssen übergeben werden.");
            }
            string baseAddress = GetBaseAddressFromArgs(a_args);
            BaseAddress = baseAddress;
            // 1000 ms matches the default shutdown wait; the value is also printed to the console.
            InitStateMachine(1000);

            // Compiled only into DEBUG builds because of the Conditional attribute. It passes for
            // object itself through the FullName comparison and for types that derive from object.
            ATProcessHostBase<TContract>.CheckIfTypeIsSubclassOf(a_serviceType, typeof(object));
            m_serviceType = a_serviceType;
        }

        #endregion  -----   Constructors   -----

        #region  -----   Public Methods   -----



        /// <summary>
        /// Startet die State-Maschine, den Host und wartet bis die State-Maschine in den Zustand Beendet wechselt.
        /// </summary>
        public void OpenAndWaitForExit()
        {
            Open();
            WaitForExit();
        }

        /// <summary>
        /// Startet die State-Maschine, den Host.
        /// </summary>
        public void Open()
        {

            // Built before Start, so an exception here, such as one from reading the pipe security
            // mode, leaves the state machine in NotStarted.
            Binding binding = CreateBinding();

            m_state.Start();

            // If opening throws, the state machine is already waiting. With no client, its timer
            // closes it after the first-connection wait.
            CreateAndOpenServiceHosts(binding);
        }

        /// <summary>
        /// Wartet bis die State-Maschine in den Zustand Beendet wechselt.
        /// </summary>
        public void WaitForExit()
        {
            m_state.WaitForExit();
        }
        public bool WaitForExit(System.Threading.EventWaitHandle a_waitHandle)
        {
            try
            {
                return m_state.WaitForExit(a_waitHandle);
            }
            catch
            {
                return false;
            }
        }

        public void Dispose()
        {
            try
            {
                // Disposing the state machine first turns later State changes into no-ops, so the
                // timer can no longer raise Closing while the hosts are being closed.
                m_state.Dispose();
                CloseAllHosts();
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
        }

        #endregion  -----   Public Methods   -----

        #region  -----   Abstract Methods   -----

        protected abstract ATAdapterProcessHostStateMachineBase CreateStateMachine();

        protected abstract Binding CreateBinding();

        protected abstract string CreateAddress(string a_baseName, string a_addressExtension);

        protected abstract IATLog GetLog();
        protected abstract void SetLog(IATLog a_log);

        #endregion  -----   Abstract Methods   -----

        #region  -----   Protected Methods   -----

        /// <summary>
        /// Initialisiert die State-Maschine.
        /// </summary>
        /// <param name="a_waitForShutdown">Werte kleiner oder gleich 0 werden nicht gesetzt</param>
        protected void InitStateMachine(int a_waitForShutdown)
        {
            m_state = CreateStateMachine();

            // Values of zero or below keep the state machine's default shutdown wait.
            if ( a_waitForShutdown > 0 )
            {
                Console.WriteLine("DurationWaitForShutdownInMs: {0}", a_waitForShutdown);
                m_state.DurationWaitForShutdownInMs = a_waitForShutdown;
            }

            // StopHost raises Closing before it sets the exit event, so the host is closed by the
            // time WaitForExit returns, unless the handler throws.
            m_state.Closing += m_state_Closing;
        }

        /// <summary>
        /// Bettet die offenen Hosts.
        /// </summary>
        /// <param name="a_sender">Unbenutzt.</param>
        /// <param name="a_e">Unbenutzt.</param>
        private void m_state_Closing(object a_sender, EventArgs a_e)
        {
            CloseAllHosts();
        }

        protected void CreateAndOpenServiceHosts(Binding a_binding)
        {
            // The contract comes from TContract and the implementation from the type given to the
            // constructor.
            m_serviceHost = CreateAndOpenServiceHost(a_binding, typeof(TContract), m_serviceType);
        }

        protected ServiceHost CreateAndOpenServiceHost(Binding a_binding, Type a_contract, Type a_implementedContract)
        {
            ServiceHost serviceHost = new ServiceHost(a_implementedContract);

            // An empty extension leaves the address exactly as built from BaseAddress.
            string fullAddress = CreateAddress(BaseAddress, string.Empty);

            var se = serviceHost.AddServiceEndpoint(a_contract, a_binding, fullAddress);
            // If Open throws, the exception propagates and m_serviceHost keeps its previous value.
            serviceHost.Open();
            return serviceHost;
        }

        protected void CloseAllHosts()
        {
            // There is only one host. CloseHost skips null entries, and clearing the field means a
            // second call (Closing, then Dispose) closes nothing.
            ServiceHost[] hosts = new ServiceHost[] { m_serviceHost };

            foreach ( var host in hosts )
            {
                CloseHost(host);
            }

            m_serviceHost = null;
        }

        protected void CloseHost(ServiceHost a_serviceHost)
        {
            try
            {
                if ( a_serviceHost != null )
                {
                    if ( a_serviceHost.State != CommunicationState.Closed || a_serviceHost.State != CommunicationState.Closing )
                    {
                        // Close waits up to CloseTimeout (10 s) for pending work; failures are
                        // logged, not thrown.
                        a_serviceHost.Close(CloseTimeout);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
        }

        #endregion  -----   Protected Methods   -----

        #region  -----   Private Methods   -----

        /// <summary>
        /// Returns the first argument unchanged, or empty when it is missing; the constructor has
        /// already rejected the missing cases.
        /// </summary>
        private string GetBaseAddressFromArgs(IList<string> a_args)
        {
            if ( a_args != null && a_args.Count > 0 && !String.IsNullOrEmpty(a_args[0]) )
            {
                return a_args[0];
            }
            return string.Empty;
        }

        /// <summary>
        /// Registriert das die Anwendung benachrichtigt wird, im Falle von unhandled Exceptions.
        /// </summary>
        private static void RegisterForUnhandledExceptions()
        {
            // The handler is static, so removing it before adding keeps one subscription per
            // AppDomain even when several hosts are built.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// Wird aufgerufen wenn eine unhandled Exception passiert.
        /// </summary>
        /// <param name="a_sender">Unbenutzt.</param>
        /// <param name="a_e">Beinhaltet Informationen zur Exception.</param>
        private static void CurrentDomain_UnhandledException(object a_sender, UnhandledExceptionEventArgs a_e)
        {
            try
            {
                Exception e = a_e.ExceptionObject as Exception;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message, e.StackTrace);
            }
        }

        [Conditional("DEBUG")]
        private static void CheckIfTypeIsSubclassOf(Type a_checkType, Type a_baseType)
        {
            bool check = a_checkType.IsSubclassOf(a_baseType) || a_checkType.FullName == a_baseType.FullName;
            if ( !check )
            {
                throw new ArgumentException(string.Format("'{0}' ist keine Basisklasse von '{1}'", a_checkType.Name, a_baseType.Name));
            }
        }

        #endregion  -----   Private Methods   -----
    }

    /// <summary>
    /// Concrete state machine that reads and writes the shared ATProcessLogHelper log.
    /// </summary>
    public class ATAdapterProcessHostStateMachine : ATAdapterProcessHostStateMachineBase
    {

        protected override IATLog GetLog()
        {
            return ATProcessLogHelper.Log;
        }

        protected override void SetLog(IATLog a_log)
        {
            // A logger that is not an IATLoggingEx is ignored, and the current shared log stays in
            // place.
            IATLoggingEx logEx = a_log as IATLoggingEx;
            if ( logEx != null )
            {
                ATProcessLogHelper.Log = logEx;
            }
        }
    }

    /// <summary>
    /// Holds the process-wide log shared by the host and the state machine. Access is locked, and
    /// when no log is set, or null was set, reads fall back to CommonServer.
    /// </summary>
    public static class ATProcessLogHelper
    {
        public static IATLoggingEx Log
        {
            get
            {
                lock ( m_lock )
                {
                    if ( s_log == null )
                    {
                        return CommonServer;
                    }
                    return s_log;
                }
            }
            set
            {
                lock ( m_lock )
                {
                    s_log = value;
                }
            }
        }
        private static IATLoggingEx s_log;
        private readonly static object m_lock = new object();

        /// <summary>
        /// Created once, during static initialization of the class.
        /// </summary>
        internal readonly static IATLoggingEx CommonServer =
          ATServerLogManagerAccess.CreateServerLog
          ("Atlas", "Atlas.LogCategory.Common");

    }

    /// <summary>
    /// Concrete host that takes its named-pipe binding and address rules from
    /// ATExternalProcessHelper.
    /// </summary>
    public class ATProcessHost<TContract> : ATProcessHostBase<TContract>
    {
        public ATProcessHost(IATLog a_log, string[] a_args, Type a_serviceType)
            : base(a_log, a_args, a_serviceType)
        {

        }

        protected override ATAdapterProcessHostStateMachineBase CreateStateMachine()
        {
            return new ATAdapterProcessHostStateMachine();
        }

        protected override Binding CreateBinding()
        {
            // The pipe security mode is read from the registry with Transport as the default, and
            // every message and reader quota is set to Int32.MaxValue.
            Binding binding = ATExternalProcessHelper.CreateBinding();
            return binding;
        }

        protected override string CreateAddress(string a_baseName, string a_addressExtension)
        {
            // A base name that already contains a scheme separator is used as is. Otherwise it is
            // inserted into the net.pipe AddressTemplate after its fixed prefix; the extension is
            // then appended.
            return ATExternalProcessHelper.CreateAddress(a_baseName, a_addressExtension);
        }

        protected override IATLog GetLog()
        {
            return ATProcessLogHelper.Log;
        }

        protected override void SetLog(IATLog a_log)
        {
            // Only an IATLoggingEx replaces the shared log, so the constructor's SetLog keeps the
            // current log for any other logger type.
            IATLoggingEx logEx = a_log as IATLoggingEx;
            if ( logEx != null )
            {
                ATProcessLogHelper.Log = logEx;
            }
        }
    }
}
