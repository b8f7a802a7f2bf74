/*
 * Starts a child process and connects to it through a WCF named-pipe connector typed by TContract.
 * Start generates a fresh connection id and puts it, with the extra argument, on the child's
 * command line. It then starts the connector on the address built from that id and the address
 * extension, where the child must be serving. ProcessAborted from the process starter is raised
 * again as this object's own event. Dispose releases the connector before the process starter.
 */
using System;
using CALBEREL.Atlas.ExternalProcess.Server;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.ClientSync.ExternalProcess.Client
{
    public class XpProcessConnector<TContract> : IDisposable where TContract : class
    {
        #region Properties

        private string ConnectionNameAddressExtension { get; set; }

        /// <summary>
        /// Set by each Start to a newly generated id, so it is null before the first Start and
        /// changes on every restart.
        /// </summary>
        public string ConnectionNameBase
        {
            get;
            private set;
        }

        /// <summary>
        /// Gibt an, ob der Prozess beendet wurde.
        /// </summary>
        public bool IsProcessAborted
        {
            // False when no process starter was given.
            get { return m_processStarter != null && m_processStarter.IsProcessAborted; }
        }

        /// <summary>
        /// Verweist auf den Processprozess
        /// </summary>
        public TContract Connection
        {
            get
            {
                // Null when there is no connector or it has no connection yet; callers must check
                // for null before calling contract operations.
                var connection = default(TContract);
                if ((m_connector != null) && (m_connector.Connection != null))
                {
                    connection = m_connector.Connection;
                }
                return connection;
            }
        }

        /// <summary>
        /// Gibt an, ob die Verbindung zu dem Server-Prozess besteht
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // True only while the process has not aborted and the connector holds a
                // connection; without a process starter it is always false.
                if (m_processStarter != null && !m_processStarter.IsProcessAborted)
                {
                    return m_connector.Connection != null;
                }
                return false;
            }
        }


        #endregion

        #region Constructors

        public XpProcessConnector(IATLog a_log, string a_processName, string a_addressExtension, object a_callbackInstance, string a_additionalArgument)
        {
            m_log = ATLogVerifier.Verify(a_log);

            m_additionalArgument = a_additionalArgument;
            //create the process starter
            m_processStarter = new ATProcessStarter(a_log, a_processName);
            // Subscribed once here, so every abort reported by the starter reaches
            // RaiseProcessAborted.
            m_processStarter.ProcessAborted += m_processStarter_ProcessAborted;

            //create the connector
            m_connector = new ATWcfNamedPipeConnector<TContract>(a_callbackInstance, m_log);

            ConnectionNameAddressExtension = a_addressExtension;
        }

        /// <summary>
        /// This overload leaves ConnectionNameAddressExtension unset.
        /// </summary>
        public XpProcessConnector(IATLog a_log, ATProcessStarter a_processStarter, ATWcfNamedPipeConnector<TContract> a_connector, string a_additionalArgument)
        {
            m_log = ATLogVerifier.Verify(a_log);
            m_processStarter = a_processStarter;
            // A null starter is accepted here and the properties, KillProcess and Dispose check
            // for it, but Start needs both a starter and a connector.
            if (m_processStarter != null) m_processStarter.ProcessAborted += m_processStarter_ProcessAborted;
            m_connector = a_connector;
            m_additionalArgument = a_additionalArgument;
        }

        #endregion

        #region Event handlers

        private void m_processStarter_ProcessAborted(object a_sender, EventArgs a_eventArgs)
        {
            RaiseProcessAborted();
        }

        #endregion

        #region Methods

        public void Start()
        {
            // The id must exist before both the command line and the address are built from it.
            // With id "p1" and argument "-x" the command line is "p1 -x"; with a null argument it
            // is "p1 ", because concatenating null adds nothing.
            ConnectionNameBase = CreateConnectionName();
            m_processStarter.Start(ConnectionNameBase + " " + m_additionalArgument);
            m_connector.Start(CreateFullConnectionName());
        }

        /// <summary>
        /// Beendet die Connection.
        /// </summary>
        public void StopConnection()
        {
            // Only the connector is stopped; the child process is left as it is.
            m_connector.Stop();
        }

        /// <summary>
        /// Beendet den gestarteten Prozess.
        /// </summary>
        public void KillProcess()
        {
            // Does nothing when there is no starter or it has no process object.
            if ((m_processStarter != null) && (m_processStarter.OwnProcess != null))
            {
                m_processStarter.OwnProcess.Kill();
            }
        }

        /// <summary>
        /// Gibt alle Instanzen frei.
        /// </summary>
        public void Dispose()
        {
            // Each release has its own try, so a failure disposing the connector does not stop the
            // process starter from being disposed; the errors are dropped without logging.
            try
            {
                if (m_connector != null)
                {
                    m_connector.Dispose();
                }
            }
            catch (Exception)
            {
                // catch all
            }

            try
            {
                if (m_processStarter != null)
                {
                    m_processStarter.Dispose();
                }
            }
            catch
            {
                // catch all
            }
        }

        #endregion

        #region Protected Members

        protected virtual IATLog Logger
        {
            get
            {
                return m_log;
            }
        }
        #endregion

        #region Private Methods

        private string CreateConnectionName()
        {
            return ATExternalProcessHelper.CreateConnectionNameId();
        }

        private string CreateFullConnectionName()
        {
            // Uses the same helper as XpProcessHost.CreateAddress, so client and host build the
            // same address from the id and extension.
            return ATExternalProcessHelper.CreateAddress(ConnectionNameBase, ConnectionNameAddressExtension);
        }
        #endregion

        #region Events

        public event EventHandler ProcessAborted;

        #endregion

        #region RaiseEvents

        private void RaiseProcessAborted()
        {
            try
            {
                // Copying the delegate to a local before the null check keeps an unsubscribe
                // between the check and the call from causing a null call; an exception from a
                // subscriber is logged as a warning and goes no further.
                EventHandler handler = ProcessAborted;
                if (handler != null) handler(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
        }
        #endregion

        #region Members

        readonly ATProcessStarter m_processStarter;
        readonly ATWcfNamedPipeConnector<TContract> m_connector;
        readonly string m_additionalArgument;
        readonly IATLog m_log;
        #endregion
    }
}
