/*
 * Tracks the live state of one client-server connection: connection state, the server's protocol
 * version, user info, user language and the WCF session id. RaiseConnectionStateChanged queues the
 * work on a private ATTaskQueue. The queued step updates the stored state and version and raises
 * BeforeConnectedStateChanged, ConnectionStateChanged and AfterConnectedStateChanged in that
 * order. Language changes arrive from the callback object's event or from assigning UserInfo, and
 * both pass through the UserLanguage setter.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection.WcfExtensions;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.Connection
{
  /// <summary>
  /// Holds statistical infos about the client-server connection.
  /// </summary>
  internal class ATClientConnectorStateInfo : IATClientConnectionStateInfo
  {
    /// <summary>
    /// Holds info of the actual <see cref="ATConnectionState">connector state</see>. 
    /// </summary>
    private volatile ATConnectionStateChangedEventArgs m_stateInfo;
    private ATClientUserInfo m_userInfo;
    private ATServerAddressData m_serverInfo;
    private CultureInfo m_userLanguage;
    /// <summary>
    /// Per-instance queue that runs the state-change work from RaiseConnectionStateChanged and any
    /// action given to AddToTaskQueue.
    /// </summary>
    private readonly ATTaskQueue m_taskQueue;

    /// <summary>
    /// Ctor.
    /// </summary>
    public ATClientConnectorStateInfo(ATConnectionState a_initialClientConnectorState, ATClientUserInfo a_userInfo, ATServerAddressData a_serverInfo, ATClientConnectorCallbackObject a_callbackObject)
    {

      ClientSessionId = null;
      // Goes through the property setter, so UserLanguage is taken from a_userInfo here;
      // a_userInfo must not be null because its Language is read.
      UserInfo = a_userInfo;
      m_serverInfo = a_serverInfo;
      //CODE GUIDELINE: Build new ATTaskQueue - 04.07.2016
      m_taskQueue = new ATTaskQueue();
      // Seeds the state with the initial connector state so ConnectionState and IsOnlineMode are
      // readable before the first raise.
      m_stateInfo = new ATConnectionStateChangedEventArgs(a_initialClientConnectorState, null, false, false, true);


      a_callbackObject.OnUserLanguageChanged += m_callbackObject_OnUserLanguageChanged;
    }

    /// <summary>
    /// Turns the culture name sent by the server into a CultureInfo; a name the CultureInfo
    /// constructor rejects is logged as a warning and the previous language stays.
    /// </summary>
    private void m_callbackObject_OnUserLanguageChanged(object a_sender, string a_userLanguage)
    {
      try
      {
        var culture = new CultureInfo(a_userLanguage);
        UserLanguage = culture;
      }
      catch (Exception ex)
      {
        AtlasCltLog.Connection.WARNING(ex);
        //evtl. Ignorieren.
      }
    }

    /// <summary>
    /// Clientsided userinfos.
    /// </summary>
    public ATClientUserInfo UserInfo
    {
      get { return m_userInfo; }
      internal set
      {
        m_userInfo = value;
        // ATISCHE 4403: UserLanguage mit neuem Wert belegen, damit Event "UserLanguageChanged" geworfen wird, wenn sich der Wert geaendert hat.
        UserLanguage = m_userInfo.Language;
      }
    }

    /// <summary>
    /// Clientsided serverinfos.
    /// </summary>
    public ATServerAddressData ServerInfo
    {
      get { return m_serverInfo; }
      internal set { m_serverInfo = value; }
    }

    public CultureInfo UserLanguage
    {
      get { return m_userLanguage; }
      set
      {
        // An equal culture is ignored, so assigning the same language again raises nothing; while
        // no language is stored yet, any value, even null, is stored and raised.
        if (m_userLanguage != null && m_userLanguage.Equals(value))
          return;

        m_userLanguage = value;
        RaiseUserLanguageChanged(m_userLanguage);
      }
    }

    public ATConnectionState ConnectionState { get { return m_stateInfo.State; } }

    /// <summary>
    /// Speichert die Wcf-Session-Id 
    /// </summary>
    public string WcfSessionId { get; internal set; }

    /// <summary>
    /// Liefert eine lokalisierte Beschreibung des aktuellen <see cref="ConnectionState"/>.
    /// </summary>
    public string ConnectionStateDescription
    {
      get
      {
        switch (ConnectionState)
        {
          // Pending and Disconnecting have their own texts; every other state is formatted by the
          // resource function from the state value.
          case ATConnectionState.ConnectionPending:
            return ResX.Ids_ConnectionStateConnecting;
          case ATConnectionState.Disconnecting:
            return ResX.Ids_ConnectionStateDisconnecting;
          default:
            return ResX.Ids_ConnectionStateDescription(ConnectionState);
        }
      }
    }

    public string ClientSessionId { get; set; }

    /// <summary>
    /// Gets the <see cref="ATClientVersionInfo">ClientVersion</see> of the Server. By creating a new WCF-Connection this info will update automatically.
    /// </summary>
    public ATClientVersionInfo ClientVersion { get;  private set; }

    /// <summary>
    /// Checks if this Client and the Server are compatible.
    /// </summary>
    public ATClientVersionCompareResult CheckClientVersionPossible()
    {
      var serverClientVersion = ClientVersion;
      // Checked first so an unknown version is never compared to the bounds; after that, above
      // Version_Current is too new, below Version_Min is too old, and anything else is Ok.
      if (serverClientVersion == ATClientVersionInfo.Unknown)
        return ATClientVersionCompareResult.Unknown;

      if (serverClientVersion > ATClientVersionInfo.Version_Current)
        return ATClientVersionCompareResult.ServerIsTooNew;

      if (serverClientVersion < ATClientVersionInfo.Version_Min)
        return ATClientVersionCompareResult.ServerIsTooOld;

      return ATClientVersionCompareResult.Ok;
    }

    public bool IsOnlineMode
    {
      get { return m_stateInfo.IsOnlineMode; }
    }

    /// <summary>
    /// Raised when some connection state was changed.
    /// </summary>
    public event EventHandler<ATConnectionStateChangedEventArgs> ConnectionStateChanged;

    public event EventHandler<ATBeforeConnectedEventArgs> BeforeConnectedStateChanged;
    public event EventHandler<ATConnectionStateChangedEventArgs> AfterConnectedStateChanged;

    public event EventHandler<IATClientUserLanguageChangedEventArgs> UserLanguageChanged;

    private void RaiseUserLanguageChanged(CultureInfo a_userLanguage)
    {
      try
      {
        // Handler exceptions are logged as warnings and not passed on, so a failing subscriber
        // cannot break the setter that triggered it.
        EventHandler<IATClientUserLanguageChangedEventArgs> myEvent = UserLanguageChanged;
        if (myEvent != null)
          myEvent(this, new IATClientUserLanguageChangedEventArgs(a_userLanguage));
      }
      catch (Exception ex)
      {
        AtlasCltLog.Connection.WARNING(ex);
        //evtl. Ignorieren.
      }
    }

    internal void RaiseConnectionStateChanged(ATConnectionStateChangedEventArgs a_eventArgs, ATClientVersionInfo a_clientVersionInfo, Action a_cancelAction)
    {
      // Wraps the raise so any exception from it or its handlers is logged as an error inside the
      // queued action.
      Action action = () =>
        {
          try
          {
            DoRaiseConnectionStateChanged(a_eventArgs, a_clientVersionInfo, a_cancelAction);
          }
          catch (Exception ex)
          {
            AtlasCltLog.Connection.ERROR(ex);
          }
        };

      // ConnectionState reflects the new state only once the queued action has run.
      AddToTaskQueue(action);
    }

    internal void AddToTaskQueue(Action a_action)
    {
      m_taskQueue.EnqueueAction(a_action);
    }

    private void DoRaiseConnectionStateChanged(ATConnectionStateChangedEventArgs a_eventArgs, ATClientVersionInfo a_clientVersionInfo, Action a_cancelAction)
    {
      AtlasCltLog.Connection.INFO("DoRaiseConnectionStateChanged Start: ConnectionState=" + a_eventArgs.State);

      ATBeforeConnectedEventArgs newBeforeCtorEventArg = new ATBeforeConnectedEventArgs
      {
        
        BaseArgs = a_eventArgs,
      };

      // Captured before any replacement so the later comparisons see the state from before this
      // raise.
      var oldState = m_stateInfo.State;

      if (m_stateInfo != null)
      {
        //noch in keinem kontrolliertem Connection-State
        if (oldState != ATConnectionState.Connected && a_eventArgs.State == ATConnectionState.Connected)
        {
          ClientVersion = a_clientVersionInfo;

          // Only on a transition into Connected can handlers cancel; the new version is already
          // stored when they run.
          BeforeConnectedStateChanged.SaveInvoke(this, newBeforeCtorEventArg);

          if (!newBeforeCtorEventArg.IsCanceled)
            m_stateInfo = a_eventArgs.Clone();
        }
      }

      //Connection abbrechen
      if (newBeforeCtorEventArg.IsCanceled)
      {
        // A cancelled connect runs a_cancelAction on the thread pool and returns before the state
        // is replaced or ConnectionStateChanged is raised, though ClientVersion already holds the
        // new version.
        Task.Run(a_cancelAction);
        return;
      }

      m_stateInfo = a_eventArgs.Clone();
      ClientVersion = a_clientVersionInfo;

      ConnectionStateChanged.SaveInvoke(this, a_eventArgs);

      // AfterConnectedStateChanged needs a real change into Connected or NotConnected:
      // ConnectionPending to Connected raises it, while Connected to Connected or a move into
      // Disconnecting raises only ConnectionStateChanged.
      if (m_stateInfo != null && oldState != a_eventArgs.State)
      {
        if (a_eventArgs.State == ATConnectionState.Connected
          || a_eventArgs.State == ATConnectionState.NotConnected)
        {
          AfterConnectedStateChanged.SaveInvoke(this, a_eventArgs);
        }
      }

      AtlasCltLog.Connection.INFO("DoRaiseConnectionStateChanged End: ConnectionState=" + a_eventArgs.State);
    }

    public bool TryGetCallbackTaskQueue(string a_syncContextName, out ATTaskQueue a_taskQueue)
    {
      string wcfSessionId = WcfSessionId;
      a_taskQueue = null;
      // Without a session id or context name there is nothing to look up, so the result is false
      // with a null queue.
      if (string.IsNullOrEmpty(wcfSessionId) || string.IsNullOrEmpty(a_syncContextName))
        return false;

      // The callback queue is found in the shared cache by the pair of session id and context
      // name.
      return ATClientTaskSchedulerCache.Instance.TryGetTaskQueue(wcfSessionId, a_syncContextName, out a_taskQueue);
    }
  }
}
