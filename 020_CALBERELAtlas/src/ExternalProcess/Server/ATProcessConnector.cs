/*
 * Launches an external process and connects to it over a named-pipe WCF channel typed by
 * TContract. Start makes a fresh connection id and passes it, together with the extra argument, on
 * the process command line. It then connects the pipe connector to an address built from the same
 * id and the address extension. When TContract implements IATReportLogDataChanged, changes on the
 * log objects are forwarded to the process through the channel. Process aborts reported by the
 * starter are re-raised as this class's ProcessAborted event.
 */
using System;
using System.Linq;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ExternalProcess.Server
{
  public class ATProcessConnector<TContract> : IDisposable where TContract : class
  {
    private readonly ATProcessStarter m_processStarter;
    private readonly ATWcfNamedPipeConnector<TContract> m_connector;

    /// <summary>
    /// Set only by the constructor that builds its own starter and connector, and combined with
    /// ConnectionNameBase to form the endpoint address.
    /// </summary>
    private string ConnectionNameAddressExtension { get; set; }

    /// <summary>
    /// Replaced by a new id on every Start, so a restart uses a new command line and address.
    /// </summary>
    public string ConnectionNameBase { get; private set; }
    public bool IsProcessAborted { get { return m_processStarter != null && m_processStarter.IsProcessAborted; } }
    public TContract Connection
    {
      get
      {
        TContract proxy = null;
        if (m_connector != null && m_connector.Connection != null)
        {
          proxy = m_connector.Connection;
        }

        return proxy;
      }
    }
    /// <summary>
    /// Checks only that the process has not aborted and a channel object exists, not the channel's
    /// communication state.
    /// </summary>
    public bool IsConnected
    {
      get
      {
        if (m_processStarter == null || m_processStarter.IsProcessAborted) return false;
        if (m_connector.Connection == null) return false;
        return true;
      }
    }

    private readonly string m_additionalArgument;
    private readonly IATLoggingEx m_log;
    private readonly IATLoggingEx m_log2;

    /// <summary>
    /// Uses the same log object for both logging categories.
    /// </summary>
    public ATProcessConnector(IATLoggingEx a_log, string a_processName, string a_addressExtension, object a_callbackInstance, string a_additionalArgument) :
      this(a_log, a_log, a_processName, a_addressExtension, a_callbackInstance, a_additionalArgument) { }

    public ATProcessConnector(IATLoggingEx a_log, IATLoggingEx a_log2, string a_processName, string a_addressExtension, object a_callbackInstance, string a_additionalArgument)
    {
      m_log = a_log;
      m_log2 = a_log2;

      m_additionalArgument = a_additionalArgument;

      // The starter resolves the process file name against the application base directory.
      m_processStarter = new ATProcessStarter(a_log, a_processName);
      m_processStarter.ProcessAborted += m_processStarter_ProcessAborted;

      // The connector logs to the common log, not to a_log.
      m_connector = new ATWcfNamedPipeConnector<TContract>(a_callbackInstance, AtlasCltLog.Common);

      ConnectionNameAddressExtension = a_addressExtension;

      StartListenLogDataChanged();
    }

    /// <summary>
    /// Takes prebuilt parts, which may be null. m_log2 stays null here, so only m_log is listened
    /// to and transferred.
    /// </summary>
    public ATProcessConnector(IATLoggingEx a_log, ATProcessStarter a_processStarter, ATWcfNamedPipeConnector<TContract> a_connector, string a_additionalArgument)
    {
      m_log = a_log;
      m_processStarter = a_processStarter;
      if (m_processStarter != null) m_processStarter.ProcessAborted += m_processStarter_ProcessAborted;
      m_connector = a_connector;

      m_additionalArgument = a_additionalArgument;

      StartListenLogDataChanged();
    }

    private void m_processStarter_ProcessAborted(object a_sender, EventArgs a_eventArgs)
    {
      RaiseProcessAborted();
    }

    /// <summary>
    /// The order matters. The id must exist before both the arguments and the address. The process
    /// is launched first because the connector waits and retries while the process opens its
    /// endpoint, which can take up to about 61 s with the connector defaults. Logging is pushed
    /// last because UpdateLogging needs IsConnected.
    /// </summary>
    public void Start()
    {
      ConnectionNameBase = CreateConnectionName();
      // With id X and extra argument Y, the process command line is "X Y", with the id as its
      // first token.
      m_processStarter.Start(ConnectionNameBase + " " + m_additionalArgument);
      m_connector.Start(CreateFullConnectionName());

      UpdateLogging();
    }

    /// <summary>
    /// Closes only the channel; the process keeps running until Dispose.
    /// </summary>
    public void StopConnection()
    {
      m_connector.Stop();
    }

    /// <summary>
    /// Each step has its own try so one failure does not skip later cleanup. Unsubscribing first
    /// stops log changes from reaching a disposed connector.
    /// </summary>
    public void Dispose()
    {
      try
      {
        StopListenLogDataChanged();
      }
      catch (Exception ) { }

      try
      {
        if (m_connector != null)
        {
          m_connector.Dispose();
        }
      }
      catch (Exception ) { }

      try
      {
        if (m_processStarter != null)
        {
          m_processStarter.Dispose();
        }
      }
      catch { }
    }

    private string CreateConnectionName()
    {
      return ATExternalProcessHelper.CreateConnectionNameId();
    }

    private string CreateFullConnectionName()
    {
      return ATExternalProcessHelper.CreateAddress(ConnectionNameBase, ConnectionNameAddressExtension);
    }


    /// <summary>
    /// Subscribes only when the contract can receive logging updates. The second log is added only
    /// when it is a different object, so a shared log triggers one update per change, not two.
    /// </summary>
    private void StartListenLogDataChanged()
    {
      if (IsReportLogDataChangedSupported())
      {
        var loggingSupportChangedEvent = m_log as IATLoggingSupportChangedEvent;
        var loggingSupportChangedEvent2 = m_log2 as IATLoggingSupportChangedEvent;

        if (loggingSupportChangedEvent != null)
          loggingSupportChangedEvent.LogDataChanged += LogDataChanged;

        if (loggingSupportChangedEvent2 != null && (object)loggingSupportChangedEvent != (object)loggingSupportChangedEvent2)
          loggingSupportChangedEvent2.LogDataChanged += LogDataChanged;
      }
    }

    private void StopListenLogDataChanged()
    {
      var loggingSupportChangedEvent = m_log as IATLoggingSupportChangedEvent;
      var loggingSupportChangedEvent2 = m_log2 as IATLoggingSupportChangedEvent;

      if (loggingSupportChangedEvent != null)
        loggingSupportChangedEvent.LogDataChanged -= LogDataChanged;

      if (loggingSupportChangedEvent2 != null)
        loggingSupportChangedEvent2.LogDataChanged -= LogDataChanged;
    }

    /// <summary>
    /// Runs on whatever thread raises LogDataChanged and pushes the current logging data to the
    /// process.
    /// </summary>
    private void LogDataChanged(Object a_sender, EventArgs a_args)
    {
      try
      {
        if (m_log == null)
        {
          return;
        }

        UpdateLogging();
      }
      catch (Exception ex)
      {
        if (m_log != null) m_log.WARNING(ex);
      }
    }

    /// <summary>
    /// Called from Start and from event handlers, so failures are only logged as warnings. Nothing
    /// is sent while disconnected.
    /// </summary>
    private void UpdateLogging()
    {
      try
      {
        if (IsConnected && IsReportLogDataChangedSupported())
        {
          var reporter = Connection as IATReportLogDataChanged;
          if (reporter != null)
          {
            reporter.UpdateLogging(new ATLoggingTransferData(m_log, m_log2));
          }
        }
      }
      catch (Exception ex)
      {
        if (m_log != null) m_log.WARNING(ex);
      }
    }

    private bool IsReportLogDataChangedSupported()
    {
      var connectionType = typeof(TContract);
      // True when TContract implements or inherits IATReportLogDataChanged.
      return connectionType.FindInterfaces((type, criteria) => (type == typeof(IATReportLogDataChanged)), null).Any();
    }



    public event EventHandler ProcessAborted;

    /// <summary>
    /// Copies the handler to a local so an unsubscribe between the check and the call cannot cause
    /// a null call. Handler exceptions are logged.
    /// </summary>
    private void RaiseProcessAborted()
    {
      try
      {
        var processAbortedHandler = ProcessAborted;
        if (processAbortedHandler != null)
        {
          processAbortedHandler(this, EventArgs.Empty);
        }
      }
      catch (Exception ex)
      {
        if (m_log != null) m_log.LOG_WARNING("VDProcessConnector.RaiseProcessAborted", ex);
      }
    }
  }
}
