/*
 * Opens a WCF channel of type TContract to a named-pipe address, retrying until the other side
 * answers an alive check. Start waits once, then repeatedly tries to connect. Each failure tears
 * down the factory, uses up one attempt and waits before the next try, and the last failure is
 * rethrown when attempts run out. A duplex factory is used when a callback instance was given.
 * Start, Stop, IsStarted and State are serialized by m_lockStartStop.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;


namespace CALBEREL.Atlas.ExternalProcess.Server
{
  public class ATWcfNamedPipeConnector<TContract> : IDisposable
  {
    /// <summary>
    /// With the defaults, a failing start takes 60 attempts spaced 1000 ms apart plus the initial
    /// 1000 ms wait, so at least 61 s before it throws.
    /// </summary>
    private const int DefaultMaxConnectionRetries = 60;
    private const int DefaultTimeBetweenRetriesInMs = 1000;

    private readonly IATLog m_log;

    private bool m_isStarted;
    private ChannelFactory<TContract> m_channelFactory;
    protected object CallbackInstance { get; private set; }
    public TContract Connection { get; private set; }
    /// <summary>
    /// Used both for the wait before the first attempt and for the gap between attempts.
    /// </summary>
    public int TimeBetweenRetriesInMs { get; set; }

    public ATWcfNamedPipeConnector(object a_callbackInstance, IATLog a_log = null)
    {
      CallbackInstance = a_callbackInstance;
      TimeBetweenRetriesInMs = DefaultTimeBetweenRetriesInMs;

      m_log = ATLogVerifier.Verify(a_log);
    }

    private readonly object m_lockStartStop = new object();

    public void Start(string a_address)
    {
      m_isStarted = true;
      Start(a_address, DefaultMaxConnectionRetries);
    }

    /// <summary>
    /// The lock is held for the whole retry loop, so Stop, IsStarted and State wait until Start
    /// returns or throws.
    /// </summary>
    public void Start(string a_address, int a_maxRetries)
    {
      lock (m_lockStartStop)
      {
        m_isStarted = true;
        InitWcfWithRetries(a_address, a_maxRetries);
      }
    }

    public void Stop()
    {
      lock (m_lockStartStop)
      {
        m_isStarted = false;
        DeInitWcf();
      }
    }

    /// <summary>
    /// Reports false and clears the flag whenever no factory exists, as after Stop or a failed
    /// start.
    /// </summary>
    public bool IsStarted()
    {
      lock (m_lockStartStop)
      {
        if (m_channelFactory == null)
        {
          m_isStarted = false;
        }
        return m_isStarted;
      }
    }

    /// <summary>
    /// Closed when there is no factory; Faulted when reading the factory state throws.
    /// </summary>
    public CommunicationState State
    {
      get
      {
        lock (m_lockStartStop)
        {
          if (m_channelFactory == null)
          {
            return CommunicationState.Closed;
          }

          try
          {
            var state = m_channelFactory.State;
            return state;
          }
          catch { }

          return CommunicationState.Faulted;
        }
      }
    }

    public void Dispose()
    {
      try
      {
        DeInitWcf();
      }
      catch (Exception )
      {
      }
    }

    protected virtual IATLog Logger { get { return m_log; } }

    private void InitWcfWithRetries(string a_address, int a_maxRetries)
    {
      // The initial wait gives the process time to open its endpoint before the first attempt.
      Thread.Sleep(TimeBetweenRetriesInMs);

      int numberOfRetries = a_maxRetries;
      bool success = false;
      // The loop ends on success, when the started flag is cleared, or by rethrowing.
      while (!success)
      {
        try
        {
          if (!m_isStarted)
          {
            Logger.TRACE("AtWcfNamedPipeConnector.InitWcfWithRetries caused by: (m_isStarted == false)");
            break;
          }

          InitWcf(a_address);
          success = true;
        }
        catch (Exception ex)
        {
          Logger.WARNING(ex);

          try
          {
            DeInitWcf();
          }
          catch (Exception ) { }

          // With a_maxRetries 3, three failures count down 2, 1, 0 and the third rethrows. The
          // value is therefore the total number of attempts, and zero or less still allows one.
          numberOfRetries--;

          if (numberOfRetries <= 0)
          {
            throw;
          }

          success = false;
          Thread.Sleep(TimeBetweenRetriesInMs);
        }
      }
    }

    private void InitWcf(string a_addressWithExtension)
    {
      Binding binding = ATExternalProcessHelper.CreateBinding();
      Uri endpointUri = new Uri(ATExternalProcessHelper.CreateAddress(a_addressWithExtension, String.Empty));

      m_channelFactory = CreateFactory(binding, endpointUri);

      m_channelFactory.Open();
      Connection = m_channelFactory.CreateChannel();

      // A round-trip call proves the other side answers. A false answer, or a channel that is not
      // IATIsAlive, counts as a failed attempt and leads to a retry.
      var connectionAlive = (IATIsAlive)Connection;
      if (connectionAlive != null)
      {
        if (!connectionAlive.IsConnectionAlive())
        {
          throw new CALBEREL.Atlas.Connection.ATConnectionException(ResX.Ids_ExternalProcess_CouldNotConnectObj);
        }
      }
      else
      {
        throw new CALBEREL.Atlas.Connection.ATConnectionException(ResX.Ids_ExternalProcess_CouldNotConnectObj);
      }
    }

    private ChannelFactory<TContract> CreateFactory(Binding a_binding, Uri a_endpointUri)
    {
      ChannelFactory<TContract> channelFactory;

      EndpointAddress endpointAddress = new EndpointAddress(a_endpointUri);
      // A callback instance needs a duplex factory so the other side can call back into it.
      if (CallbackInstance == null)
      {
        channelFactory = new ChannelFactory<TContract>(a_binding, endpointAddress);
      }
      else
      {
        channelFactory = new DuplexChannelFactory<TContract>(CallbackInstance, a_binding, endpointAddress);
      }

      return channelFactory;
    }

    /// <summary>
    /// Closes, with a 10 s timeout, only in states where Close applies; a faulted or closed factory
    /// is simply dropped. Connection is cleared in every case so callers see no stale channel.
    /// </summary>
    private void DeInitWcf()
    {
      if (m_channelFactory != null)
      {
        try
        {
          var state = m_channelFactory.State;
          if(CommunicationState.Opened == state
             || CommunicationState.Opening == state
             || CommunicationState.Created == state)
          {
            m_channelFactory.Close(TimeSpan.FromSeconds(10));
          }
        }
        catch { }

        m_channelFactory = null;
      }

      Connection = default(TContract);
    }
  }
}
