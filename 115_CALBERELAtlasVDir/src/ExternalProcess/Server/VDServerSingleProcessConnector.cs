using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using CALBEREL.Atlas.ExternalProcess.Server;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
  /// <summary>
  /// Verbindet zu einem externen Prozess (z.B. CALBERELProcessStarter.exe)
  /// über NamedPipes.
  /// <para>
  /// Ist kein extra Prozess zur Anfrage vorhanden kann da dieser Prozess auch
  /// gestartet werden.
  /// </para>
  /// </summary>
  /// <typeparam name="TContract"> Typ des WCF-Clients </typeparam>
  internal class VDServerSingleProcessConnector<TContract> : IDisposable
  {
    #region c'tor/d'tor

    /// <summary>
    /// Initialisert eine neue Instanz der <see cref="VDServerSingleProcessConnector{TContract}"/> Klasse.
    /// </summary>
    /// <param name="a_connectionInfo"> Information wie eine Verbindung zum externen Prozess hergestellt werden soll. </param>
    public VDServerSingleProcessConnector( IATLog a_logger, VDSingleProcessConnectionInfo<TContract> a_connectionInfo )
    {
      m_logger = ATLogVerifier.Verify( a_logger );
      m_isReportLogDataChangedSupported = isReportLogDataChangedSupported();

      m_connectionConfiguration = a_connectionInfo;
    }

    /// <summary> 
    /// Räume alle verwendeten verwalteten sowie nicht verwalteten Ressourcen auf.
    /// </summary>
    public void Dispose()
    {
      Close();
    }

    /// <summary>
    /// Schließt alle verbunden Ressourcen.
    /// </summary>
    public void Close()
    {
      if ( m_disposed )
        return;

      // Double-checked pattern. The unlocked read of m_disposed is a fast exit only, and the flag
      // is checked again under m_lock so teardown runs exactly once.
      lock( m_lock )
      {
        if ( m_disposed )
          return;

        m_disposed = true;

        // Teardown also clears ConnectionId and every ProcessExited subscriber. A late process
        // exit therefore notifies no one after Close.
        disposeConnector( true );
      }
    }

    private void disposeConnector( bool a_disposing )
    {
      // The field is cleared before Dispose is called, so a reentrant path sees null instead of a
      // half-disposed instance.
      VDSingleProcessConnectionInfo<TContract> connectionInfo = m_connectionInfo;
      m_connectionInfo = null;
      if ( connectionInfo != null )
      {
        connectionInfo.Dispose();
      }

      m_connectionId = null;
      ProcessExited = null;
    }

    /// <summary>
    /// Gibt an ob die Instance Verbundene Ressourcen geschlossen hat.
    /// </summary>
    /// <returns> true wenn Ressourcen geschlossen sind, ansonsten false </returns>
    public bool IsDisposed()
    {
      if ( m_disposed )
        return true;

      lock( m_lock )
      {
        return m_disposed;
      }
    }
    #endregion

    #region properties

    /// <summary>
    /// Gets or sets die Verbindungsbezeichnung zum externen Prozess.
    /// </summary>
    /// <value> Verbindungsbezeichnung </value>
    public string ConnectionId
    {
      get
      {
        if ( m_disposed )
          return string.Empty;

        lock( m_lock )
        {
          if ( m_disposed )
            return string.Empty;

          // The id is created lazily on first use and then reused. It names the pipe address and
          // is passed to the started process, so both sides must see the same value. After Close
          // it reads as empty.
          if ( string.IsNullOrEmpty( m_connectionId ) )
          {
            m_connectionId = ATExternalProcessHelper.CreateConnectionNameId();
          }

          return m_connectionId;
        }
      }
      private set { m_connectionId = value; }
    }

    #endregion

    /// <summary>
    /// Gibt an ob die Verbindung als "connected" betrachtet wird.
    /// </summary>
    /// <returns> true wenn die Verbindung als "connected" gilt, ansonsten false </returns>
    public bool IsConnected()
    {
      if ( m_disposed )
        return false;

      lock( m_lock )
      {
        if ( m_disposed )
          return false;

        VDWcfNamedPipeConnector<TContract> connector = getWcfConnection( false );
        if ( connector == null )
          return false;

        // Opening counts as connected, so a channel that is still being opened is reported as
        // usable.
        switch ( connector.State )
        {
          case CommunicationState.Opened:
            return true;
          case CommunicationState.Opening:
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Gibt den <see cref="CommunicationState"/> der Verbindung zurück
    /// </summary>
    /// <returns> aktueller <see cref="CommunicationState"/> </returns>
    public CommunicationState GetCommunicationState()
    {
      if ( m_disposed )
        return CommunicationState.Closed;

      lock( m_lock )
      {
        if ( m_disposed )
          return CommunicationState.Closed;

        VDWcfNamedPipeConnector<TContract> connector = getWcfConnection( false );
        if ( connector == null )
          return CommunicationState.Closed;

        return connector.State;
      }
    }

    /// <summary>
    /// Try establish a connection with the external process. If necessary the
    /// external process will be started.
    /// </summary>
    /// <param name="a_startProcessIfNecessary">
    /// True: Establish the connection. If necessary the external process will be started.
    /// False: Only a connection to an existing or already started external process will be established
    /// </param>
    /// <returns> the connector if the connection has been established, otherwise null </returns>
    public VDWcfNamedPipeConnector<TContract> EstablishWcfConnection( bool a_startProcessIfNecessary, int a_retries )
    {
      if ( m_disposed )
        return null;

      VDWcfNamedPipeConnector<TContract> connector;
      lock( m_lock )
      {
        if ( m_disposed )
          return null;

        // The second-attempt flag is passed as false here and in GetChannel. A failed first
        // attempt therefore returns null without a retry.
        connector = establishWcfConnection( a_startProcessIfNecessary, false, a_retries );
      }

      return connector;
    }

    /// <summary>
    /// Try to get the WCF channel of the connection.
    /// If necessary the external process will be started.
    /// </summary>
    /// <param name="a_checkCommunicationState">
    /// True: Only a connection will be returned if the communication state is setted to 'Opened' or 'Opening'.
    /// False: No  check of the communication state will be performed. Connection will be returned in any case.
    /// </param>
    /// <returns> the WCF channel or null if no connection could be established </returns>
    public TContract GetChannel( bool a_checkCommunicationState )
    {
      // The process is started if needed, with a default of 20 connection attempts.
      return GetChannel(true, a_checkCommunicationState, 20);
    }

    /// <summary>
    /// Try to get the WCF channel of the connection.
    /// </summary>
    /// <param name="a_startProcessIfNecessary">
    /// True: GetChannel the connection. If necessary the external process will be started.
    /// False: Only a connection to an existing or already started external process will be established
    /// </param>
    /// <param name="a_checkCommunicationState">
    /// True: Only a connection will be returned if the communication state is setted to 'Opened' or 'Opening'.
    /// False: No  check of the communication state will be performed. Connection will be returned in any case.
    /// </param>
    /// <returns> the WCF channel or null if no connection could be established </returns>
    public TContract GetChannel( bool a_startProcessIfNecessary, bool a_checkCommunicationState )
    {
      return GetChannel(a_startProcessIfNecessary, a_checkCommunicationState, 20);
    }

    /// <summary>
    /// Try to get the WCF channel of the connection.
    /// </summary>
    /// <param name="a_startProcessIfNecessary">
    /// True: GetChannel the connection. If necessary the external process will be started.
    /// False: Only a connection to an existing or already started external process will be established
    /// </param>
    /// <param name="a_checkCommunicationState">
    /// True: Only a connection will be returned if the communication state is setted to 'Opened' or 'Opening'.
    /// False: No  check of the communication state will be performed. Connection will be returned in any case.
    /// </param>
    /// <param name="a_retries">
    /// The maximum number of connection attempts
    /// </param>
    /// <returns> the WCF channel or null if no connection could be established </returns>
    public TContract GetChannel( bool a_startProcessIfNecessary, bool a_checkCommunicationState, int a_retries )
    {
      if ( m_disposed )
        return default( TContract );

      TContract channel = default( TContract );

      lock( m_lock )
      {
        if ( m_disposed )
          return default( TContract );

        VDWcfNamedPipeConnector<TContract> connector = establishWcfConnection( a_startProcessIfNecessary, false, a_retries );
        if ( connector != null )
        {
          // With the check off, the channel is returned whatever its state, including Faulted or
          // Closed.
          if ( a_checkCommunicationState )
          {
            switch ( connector.State )
            {
              case CommunicationState.Opened:
              case CommunicationState.Opening:
                break;
              default:
                return default( TContract );
            }
          }

          channel = connector.Connection;
        }
      }

      return channel;
    }

    /// <summary>
    /// Try get the existing WCF channel without starting the external process.
    /// </summary>
    /// <param name="a_openChannelIfNecessary">
    /// True: If the channel is not connected the channel will be connected.
    /// False: If the channel is not connected the channel will not be connected and null returned.
    /// </param>
    /// <returns> the WCF channel or null if no connection could be established </returns>
    public TContract GetExistingChannel( bool a_openChannelIfNecessary )
    {
      return GetExistingChannel(a_openChannelIfNecessary, 20);
    }

    /// <summary>
    /// Try get the existing WCF channel without starting the external process.
    /// </summary>
    /// <param name="a_openChannelIfNecessary">
    /// True: If the channel is not connected the channel will be connected.
    /// False: If the channel is not connected the channel will not be connected and null returned.
    /// </param>
    /// <param name="a_retries">
    /// The maximum number of connection attempts
    /// </param>
    /// <returns> the WCF channel or null if no connection could be established </returns>
    public TContract GetExistingChannel( bool a_openChannelIfNecessary, int a_retries )
    {
      if ( m_disposed )
        return default( TContract );

      TContract channel = default( TContract );

      lock( m_lock )
      {
        if ( m_disposed )
          return default( TContract );

        // A false flag only looks at an already open connection. True reconnects to a running
        // process but never starts one.
        VDWcfNamedPipeConnector<TContract> connector = getWcfConnection( a_openChannelIfNecessary, a_retries );
        if ( connector != null )
        {
          channel = connector.Connection;
        }
      }

      return channel;
    }

    /// <summary>
    /// Create a new WCF channel of the connection. Allows the use of more than one
    /// connection WCF channel at the same time.
    /// </summary>
    /// <param name="a_callbackInstance"> callback instance used by a callback contract </param>
    /// <returns> the WCF channel session or null if no connection could be established </returns>
    public VDWcfNamedPipeConnector<TContract> CreateWcfSession( object a_callbackInstance )
    {
      if ( m_disposed )
        return null;

      lock( m_lock )
      {
        if ( m_disposed )
          return null;

        // Each session gets its own cloned connection info, so it is not stored in
        // m_connectionInfo and is not closed by Close. Its owner must close it.
        return createWcfSessionWithExistingProcess( a_callbackInstance );
      }
    }

    #region methods

    private VDWcfNamedPipeConnector<TContract> getWcfConnection( bool a_openChannelIfNecessary )
    { 
      return getWcfConnection( a_openChannelIfNecessary, 20 );
    }

    private VDWcfNamedPipeConnector<TContract> getWcfConnection( bool a_openChannelIfNecessary, int a_retries )
    {
      VDWcfNamedPipeConnector<TContract> connector;
      // When nothing needs opening, getEstablishedWcfConnectionToProcess may still create
      // m_connectionInfo from the configuration. It returns null unless that info reports an open
      // connection.
      if ( a_openChannelIfNecessary )
      {
        connector = establishWcfConnectionToExistingProcess( a_retries );
      }
      else
      {
        connector = getEstablishedWcfConnectionToProcess();
      }

      return connector;
    }

    private VDWcfNamedPipeConnector<TContract> establishWcfConnection( bool a_startProcessIfNecessary, bool a_secondAttemptOnFailure, int a_retries )
    {
      bool processCreated;
      VDWcfNamedPipeConnector<TContract> connector;
      if ( a_startProcessIfNecessary )
      {
        connector = establishWcfConnectionAndProcess( a_secondAttemptOnFailure, a_retries, out processCreated );
        if ( connector != null )
        {
          if ( processCreated )
          {
            // Initialisation after process creation
          }
        }
      }
      else
      {
        connector = establishWcfConnectionToExistingProcess( a_retries );
      }

      return connector;
    }

    private VDWcfNamedPipeConnector<TContract> establishWcfConnectionToExistingProcess( int a_retries )
    {
      VDSingleProcessConnectionInfo<TContract> connectionInfo = m_connectionInfo;
      if ( connectionInfo == null )
        return null;

      // Establish a channel e.g. if the atlsrv, pass through mode 
      // of the external process was started in a different application domain (ServerProcess).
      // In that case it's not sufficient to attach the wcf channel.
      try
      {
        // Exceptions are logged and turned into null, so callers only ever see null on failure.
        Logger.TRACE( "getOrOpenWcfConnectionToExistingProcess() try establishWcfConnectionToProcess...");
        return establishWcfConnectionToProcess( a_retries );
      }
      catch( Exception ex)
      {
        Logger.WARNING(ex);
        Logger.TRACE("getOrOpenWcfConnectionToExistingProcess() establishWcfConnectionToProcess failed.");
      }

      return null;
    }

    private VDWcfNamedPipeConnector<TContract> createWcfSessionWithExistingProcess( object a_callbackInstance )
    {
      VDSingleProcessConnectionInfo<TContract> connectionInfo = m_connectionInfo;
      if ( connectionInfo == null )
        return null;

      try
      {
        Logger.TRACE( "createWcfSessionWithExistingProcess() try create new WcfSession...");

        return createWcfSessionWithProcess( 20, a_callbackInstance );
      }
      catch( Exception ex)
      {
        Logger.WARNING(ex);
      }

      return null;
    }

    private VDWcfNamedPipeConnector<TContract> getEstablishedWcfConnection()
    {
      VDSingleProcessConnectionInfo<TContract> connectionInfo = m_connectionInfo;
      if ( connectionInfo == null )
        return null;

      try
      {
        Logger.TRACE("getEstablishedWcfConnection() try getEstablishedWcfConnectionToProcess...");
        return getEstablishedWcfConnectionToProcess();
      }
      catch( Exception ex)
      {
        Logger.TRACE(ex);
      }

      return null;
    }

    private VDWcfNamedPipeConnector<TContract> establishWcfConnectionAndProcess( bool a_secondAttemptOnFailure, int a_retries, out bool a_processCreated )
    {
      a_processCreated = false;

      // The connection info is recreated from the configuration when it is missing or disposed. A
      // process exit or Close therefore never leaves a permanently unusable instance.
      if ( m_connectionInfo == null )
      {
        m_connectionInfo = m_connectionConfiguration.CloneConfiguration();
      }

      if ( m_connectionInfo.IsDisposed() )
      {
        m_connectionInfo = m_connectionConfiguration.CloneConfiguration();
      }

      VDSingleProcessConnectionInfo<TContract> connectionInfo = m_connectionInfo;
      VDWcfNamedPipeConnector<TContract> connector;
      try
      {
        Logger.TRACE( "establishWcfConnectionAndProcess()  startProcessAndConnect 1.st attempt");

        connector = startProcessAndConnect( connectionInfo, a_retries, out a_processCreated );
      }
      catch( Exception ex)
      {
        Logger.WARNING(ex);
        Logger.WARNING( "establishWcfConnectionAndProcess() exception - 1.st attempt failed");
        connector = null;
      }

      if ( connector != null )
      {
        Logger.TRACE( "establishWcfConnectionAndProcess() startProcessAndConnect 1.st attempt successfull");
        return connector;
      }

      if ( !a_secondAttemptOnFailure )
      {
        return null;
      }

      try
      {
        Logger.TRACE( "establishWcfConnectionAndProcess() startProcessAndConnect 2.nd attempt");

        // The second attempt uses a fixed 10 retries, regardless of a_retries. Its events are
        // unregistered on an exception so a dead starter does not keep calling back.
        connector = startProcessAndConnect( connectionInfo, 10, out a_processCreated );
      }
      catch( Exception ex)
      {
        Logger.WARNING(ex);
        Logger.WARNING( "establishWcfConnectionAndProcess() exception - 2.nd attempt failed");
        unregisterProcessEvents( connectionInfo );
        connector = null;
      }

      return connector;
    }

    private VDWcfNamedPipeConnector<TContract> establishWcfConnectionToProcess( int a_maxRetries )
    {
      if ( m_connectionInfo == null )
      {
        m_connectionInfo = m_connectionConfiguration.CloneConfiguration();
      }

      if ( m_connectionInfo.IsDisposed() )
      {
        m_connectionInfo = m_connectionConfiguration.CloneConfiguration();
      }

      VDSingleProcessConnectionInfo<TContract> connectionInfo = m_connectionInfo;

      // Reuses an open connector or creates a new one on the shared info. The returned
      // WcfConnector is the one stored on that info.
      if ( getExistingOrCreateConnection( connectionInfo, a_maxRetries ) )
        return connectionInfo.WcfConnector;

      return null;
    }

    private VDWcfNamedPipeConnector<TContract> createWcfSessionWithProcess( int a_maxRetries, object a_callbackInstance )
    {
      // A fresh clone per session keeps the callback instance and connector separate from the
      // shared connection.
      VDSingleProcessConnectionInfo<TContract> connectionInfo = m_connectionConfiguration.CloneConfiguration();
      if ( connectionInfo == null )
        return null;

      if ( connectionInfo.IsDisposed() )
      {
        return null;
      }

      // Specific callback instance used by a callback contract
      connectionInfo.CallbackChannelContract = a_callbackInstance;

      if ( getExistingOrCreateConnection( connectionInfo, a_maxRetries ) )
        return connectionInfo.WcfConnector;

      return null;
    }

    private VDWcfNamedPipeConnector<TContract> getEstablishedWcfConnectionToProcess()
    {
      if ( m_connectionInfo == null )
      {
        m_connectionInfo = m_connectionConfiguration.CloneConfiguration();
      }

      if ( m_connectionInfo.IsDisposed() )
      {
        m_connectionInfo = m_connectionConfiguration.CloneConfiguration();
      }

      VDSingleProcessConnectionInfo<TContract> connectionInfo = m_connectionInfo;

      VDWcfNamedPipeConnector<TContract> connector = connectionInfo.WcfConnector;
      if ( connectionInfo.IsConnectionOpen() )
        return connector;

      return null;
    }

    #region process$

    private VDWcfNamedPipeConnector<TContract> startProcessAndConnect( VDSingleProcessConnectionInfo<TContract> a_connectionInfo,
                                                                                          int                       a_maxRetries,
                                                                                          out bool                  a_processCreated )
    {
      a_processCreated = false;
      if ( a_connectionInfo == null )
        return null;

      // start single process if it is not already running and establish a connection
      if ( !getOrStartProcess( a_connectionInfo, out a_processCreated ) )
      {
        // When starting fails, any leftover process state on the info is closed so the next
        // attempt begins clean.
        a_connectionInfo.CloseProcess();
        return null;
      }

      if ( getExistingOrCreateConnection( a_connectionInfo, a_maxRetries ) )
        return a_connectionInfo.WcfConnector;

      return null;
    }

    /// <summary>
    /// Starts the class single instance class external process if it is not allready started.
    /// </summary>
    /// <param name="a_connectionInfo"> Connection info object </param>
    /// <param name="a_processCreated"> true if the external process was crated</param>
    /// <returns> true if the external process is running or was started, ortherwise false </returns>
    private bool getOrStartProcess( VDSingleProcessConnectionInfo<TContract> a_connectionInfo, out bool a_processCreated )
    {
      // Is there no started process or the started process is aborted, start the process and create a new connection
      // Detached -> odr -> attached

      a_processCreated = false;
      logTrace( () => "getOrStartProcess() " + a_connectionInfo.ProcessName );

      bool result;
      // Callers already hold m_lock. Monitor locks are reentrant, so taking it again here cannot
      // deadlock.
      lock( m_lock )
      {
        Logger.TRACE( () => a_connectionInfo.ProcessName );

        // A running process is reused as is, and a_processCreated stays false.
        if ( a_connectionInfo.IsProcessRunning( true ) )
          return true;

        // Handlers of a previous starter are detached before it is closed, so its exit no longer
        // raises ProcessExited for this connector.
        unregisterProcessEvents( a_connectionInfo );
        a_connectionInfo.CloseProcess();

        result = startProcess( a_connectionInfo );
        if ( result )
        {
          a_processCreated = true;
        }
      }

      logTrace( () => "VDServerSingleProcessConnector.getOrStartProcess. End : " + a_connectionInfo.ProcessName );
      return result;
    }

    private bool startProcess( VDSingleProcessConnectionInfo<TContract> a_connectionInfo )
    {
      if ( a_connectionInfo == null )
        return false;

      return startProcess( a_connectionInfo.ProcessName, a_connectionInfo.Arguments, a_connectionInfo );
    }

    private bool startProcess( string a_processName, string a_argument, VDSingleProcessConnectionInfo<TContract> a_connectionInfo )
    {
      string processName = a_processName;
      // Both the process name and the arguments are required. An empty value returns false without
      // starting anything.
      if ( string.IsNullOrEmpty( processName ) )
        return false;
      string argument = a_argument;
      if ( string.IsNullOrEmpty( argument ) )
        return false;

      string logProcess = string.Format( "{0}({1})", processName, argument);
      Logger.TRACE( () => string.Format( "try to start {0}", (logProcess)) );

      var processStarter = new ATProcessStarter(m_logger, a_processName);

      // Reading the property creates the id if needed. The same id is passed to the process and
      // later used for the pipe address.
      var connectionId = ConnectionId;

      // register ProcessExited event handling
      registerProcessEvents( processStarter );

      // The command line is the connection id, a space, then the configured arguments. For
      // example, id "abc" and arguments "x" give "abc x".
      if ( !processStarter.Start( connectionId + " " + a_argument ) )
      {
        unregisterProcessEvents( processStarter );
        return false;
      }

      logTrace( () => string.Format( "VDServerSingleProcessConnector.startProcess() process {0} started", logProcess ) );

      // successfully started
      a_connectionInfo.ConnectionId = connectionId;
      // The starter is stored only after a successful start. Its exit handler stays attached
      // through this reference.
      a_connectionInfo.ProcessStarter = processStarter;

      return true;
    }

    private string createHashKey( VDSingleProcessConnectionInfo<TContract> a_connectionInfo )
    {
      string sharedProcessId = string.IsNullOrEmpty( a_connectionInfo.SharedProcessId ) ? ATGuid.NewGuid().ToString() : a_connectionInfo.SharedProcessId;

      // The key is name__arguments__sharedId. Without a SharedProcessId a new GUID is used, so
      // every call yields a different key.
      return string.Join( "__", new[] { a_connectionInfo.ProcessName, a_connectionInfo.Arguments, sharedProcessId } );
    }

    private void registerProcessEvents( ATProcessStarter a_processStarter )
    {
      // Removing before adding keeps exactly one subscription, even when registration runs several
      // times for the same starter.
      a_processStarter.ProcessAborted -= _onProcessStarter_ProcessExited;
      a_processStarter.ProcessAborted += _onProcessStarter_ProcessExited;
    }

    private void unregisterProcessEvents( VDSingleProcessConnectionInfo<TContract> a_connectionInfo )
    {
      lock( m_lock )
      {
        ATProcessStarter processStarter = a_connectionInfo.ProcessStarter;
        if ( processStarter != null )
        {
          processStarter.ProcessAborted -= _onProcessStarter_ProcessExited;
        }
      }
    }

    private void unregisterProcessEvents( ATProcessStarter a_processStarter )
    {
      lock( m_lock )
      {
        var processStarter = a_processStarter;
        if ( processStarter != null )
        {
          processStarter.ProcessAborted -= _onProcessStarter_ProcessExited;
        }
      }
    }

    private void _onProcessStarter_ProcessExited( object a_sender, EventArgs a_e )
    {
      var processStarter = a_sender as ATProcessStarter;
      if ( processStarter == null )
        return;

      lock( m_lock )
      {
        // The sender is disposed and detached, whether or not it is the starter currently stored
        // in m_connectionInfo.
        processStarter.Dispose();

        unregisterProcessEvents( processStarter );

        if ( m_connectionInfo == null )
          return;

        var oldProcessStarter = m_connectionInfo.ProcessStarter;
        if ( oldProcessStarter == null )
          return;

        // Only the current starter's registration is removed from the shared info. An exit of an
        // older starter leaves the current one attached.
        if ( ReferenceEquals( oldProcessStarter, processStarter ) )
        {
          // only if same process
          unregisterProcessEvents( m_connectionInfo );
        }

        // Notify external process closed
        raiseProcessExitedEvent();
      }
    }

    #endregion

    #region connection$

    /// <summary>
    /// Gibt eine existierende <see cref="VDWcfNamedPipeConnector{TContract}"/> zurück oder erstellt ein eine neue Verbindung und gibt diese zurück
    /// </summary>
    /// <param name="a_connectionInfo"> Connectioninfo </param>
    /// <param name="a_maxRetries"> Bestimmt wie oft die Verbindung versucht werden soll </param>
    /// <returns> true wenn Verbindung erstellt werden konnte, ansonsten false </returns>
    private bool getExistingOrCreateConnection( VDSingleProcessConnectionInfo<TContract> a_connectionInfo, int a_maxRetries )
    {
      if ( a_connectionInfo == null )
        return false;
      
      // An already open connection is kept. A new connector is created only when it is missing or
      // closed.
      if ( isConnectionOpen( a_connectionInfo ) )
        return true;

      var connectionId = ConnectionId;

      // Create connection
      VDWcfNamedPipeConnector<TContract> newConnector = createConnection( a_connectionInfo, connectionId, a_maxRetries );

      if ( newConnector == null )
        return false;

      switch ( newConnector.State )
      {
        case CommunicationState.Opening:
          return true;
        case CommunicationState.Opened:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Erstellt eine neue Verbindung
    /// </summary>
    /// <param name="a_connectionInfo"> Connectioninfo </param>
    /// <param name="a_connectionId"> Connection ID </param>
    /// <param name="a_maxRetries"> Bestimmt wie oft die Verbindung versucht werden soll </param>
    /// <returns> null wenn die Verbindung nicht erstellt werden konnte, ansonsten die VDWcfNamedPipeConnector Instance </returns>
    private VDWcfNamedPipeConnector<TContract> createConnection( VDSingleProcessConnectionInfo<TContract> a_connectionInfo,
                                                                               string                    a_connectionId,
                                                                               int                       a_maxRetries )
    {
      // An empty id means the connector is disposed, because ConnectionId returns string.Empty
      // after Close. No connector is created in that case.
      if ( string.IsNullOrEmpty( a_connectionId ) )
        return null;

      try
      {
        a_connectionInfo.ConnectionId = a_connectionId;

        var newConnector = new VDWcfNamedPipeConnector<TContract>( a_connectionInfo.CallbackChannelContract, m_logger);
        string wcfAddress = ATExternalProcessHelper.CreateAddress(a_connectionInfo.ConnectionId, a_connectionInfo.WcfAddressExtension);
        // The connector is stored on the info only when Start succeeds. On failure it is closed
        // and WcfConnector is set to null, so no half-open connector is left behind.
        if ( newConnector.Start( wcfAddress, a_maxRetries ) )
        {
          a_connectionInfo.WcfConnector = newConnector;
          return newConnector;
        }

        closeConnector( newConnector );
      }
      catch( Exception ex)
      {
        Logger.WARNING( ex );
      }

      a_connectionInfo.WcfConnector = null;
      return null;
    }

    private static void closeConnector( VDWcfNamedPipeConnector<TContract> a_connector )
    {
      if ( a_connector == null )
        return;

      try
      {
        // Close exceptions are swallowed because the connector is discarded anyway.
        a_connector.Close();
      }
      catch
      {
      }
    }

    private static CommunicationState getConnectionState( VDSingleProcessConnectionInfo<TContract> a_connectionInfo )
    {
      if ( a_connectionInfo == null )
        return CommunicationState.Closed;

      VDWcfNamedPipeConnector<TContract> connector = a_connectionInfo.WcfConnector;
      if ( connector == null )
        return CommunicationState.Closed;

      return connector.State;
    }

    private static bool isConnectionOpen( VDSingleProcessConnectionInfo<TContract> a_connectionInfo ) 
    {
      if ( a_connectionInfo == null )
        return false;

      return a_connectionInfo.IsConnectionOpen();
    }

    #endregion

    /// <summary>
    /// Only the connection is closed here. The helper process and the connection info stay in
    /// place, so a later call can reconnect to the same process.
    /// </summary>
    private void closeConnection()
    {
      VDSingleProcessConnectionInfo<TContract> connectioninfo = m_connectionInfo;
      if ( connectioninfo == null )
        return;

      connectioninfo.CloseConnection();
    }

    /// <summary>
    /// A disposed connection info is dropped rather than closed again. The next connect path then
    /// clones a fresh one from m_connectionConfiguration.
    /// </summary>
    private void closeProcess()
    {
      if ( m_connectionInfo == null )
        return;

      if ( m_connectionInfo.IsDisposed() )
      {
        m_connectionInfo = null;
        return;
      }

      m_connectionInfo.CloseProcess();
    }

    /// <summary>
    /// Triggert das <see cref="ProcessExited"/> Event.
    /// </summary>
    private void raiseProcessExitedEvent()
    {
      try
      {
        // The handler is copied to a local first, so a concurrent unsubscribe cannot null it
        // between the check and the call. Event args are always null, and exceptions from handlers
        // are swallowed.
        EventHandler handler = ProcessExited;
        if ( handler != null )
        {
          handler( this, null );
        }
      }
      catch
      {
      }
    }

    #endregion

    #region fields

    /// <summary>
    /// This is a constant key name, separate from the SharedProcessId property of the connection
    /// info.
    /// </summary>
    public const string SharedProcessId = "shared_process_id";

    public const string LogClass = "VDServerSingleProcessConnector";

    private readonly object                        m_lock = new object();
    private readonly VDSingleProcessConnectionInfo<TContract> m_connectionConfiguration;

    private bool            m_disposed;
    private string          m_connectionId;
    private VDSingleProcessConnectionInfo<TContract> m_connectionInfo;

    /// <summary>
    /// Interner Logger
    /// </summary>
    private readonly IATLog m_logger;

    private readonly bool m_isReportLogDataChangedSupported;

    #endregion

    #region events

    /// <summary>
    /// This is a public field, not an event, so callers can also assign it or invoke it directly.
    /// disposeConnector sets it to null.
    /// </summary>
    public EventHandler ProcessExited;

    #endregion
    
    #region logging support

    protected IATLog Logger
    {
      get { return m_logger; }
    }

    #endregion

    #region logging methods

    /// <summary>
    /// The message delegate is only evaluated when a logger exists.
    /// </summary>
    private void logTrace( Func<object> a_msgFunc )
    {
      if ( a_msgFunc == null )
        return;

      IATLog logger = m_logger;
      if ( logger == null )
        return;

      logger.TRACE( a_msgFunc() );
    }
    #endregion

    #region IATLoggingSupportChangedEvent - handling

    private void registerLogDataChangedEvent()
    {
      try
      {
        // Subscribing only makes sense when the contract can receive logging updates.
        if ( !m_isReportLogDataChangedSupported )
        {
          return;
        }

        var iATLoggingSupportChangedEvent = m_logger as IATLoggingSupportChangedEvent;
        if ( iATLoggingSupportChangedEvent != null )
        {
          iATLoggingSupportChangedEvent.LogDataChanged += onLogDataChanged;
        }
      }
      catch
      {
      }
    }

    private void unregisterLogDataChangedEvent()
    {
      try
      {
        var iATLoggingSupportChangedEvent = m_logger as IATLoggingSupportChangedEvent;
        if ( iATLoggingSupportChangedEvent != null )
        {
          iATLoggingSupportChangedEvent.LogDataChanged -= onLogDataChanged;
        }
      }
      catch
      {
      }
    }

    private void onLogDataChanged( object a_sender, EventArgs a_args )
    {
      IATLog logger = m_logger;
      if ( logger == null )
        return;

      try
      {
        updateLogging();
      }
      catch( Exception ex)
      {
        if ( logger != null )
        {
          logger.WARNING( ex );
        }
      }
    }

    private void updateLogging()
    {
      if ( m_disposed )
        return;

      // Only an IATLoggingEx logger can be turned into transfer data, so other loggers forward
      // nothing.
      var sourceLogging = m_logger as IATLoggingEx;
      if ( sourceLogging == null )
        return;

      try
      {
        if ( m_isReportLogDataChangedSupported )
        {
          // The update is sent only over an already open connection. It never starts the process
          // or opens a channel.
          VDWcfNamedPipeConnector<TContract> connector = getWcfConnection( false );
          if ( connector != null )
          {
            var iATReportLogDataChanged = connector.Connection as IATReportLogDataChanged;
            if ( iATReportLogDataChanged != null )
            {
              iATReportLogDataChanged.UpdateLogging( new ATLoggingTransferData( sourceLogging, null ) );
            }
          }
        }
      }
      catch( Exception ex)
      {
        if ( sourceLogging != null )
        {
          sourceLogging.WARNING( ex );
        }
      }
    }

    private static bool isReportLogDataChangedSupported()
    {
      // The check is true when TContract implements IATReportLogDataChanged. The constructor
      // computes it once, because it depends only on the type.
      return typeof( TContract ).FindInterfaces( new TypeFilter( ( a_type, a_criteria )
                                         => a_type == typeof( IATReportLogDataChanged ) ), null ).Any();
    }

    #endregion
  }
}
