/*
 * Base for duplex WCF client connectors. It builds and caches a channel factory per endpoint,
 * opens a channel, negotiates the interface version through Initialize, and then watches the
 * connection. A one-shot timer, re-armed after each callback, feeds CheckKeepAlive, and so do
 * network and power-mode events. CheckKeepAlive does at most one real probe per five seconds and
 * closes the connection when the channel or server stops answering. Channel faults and failed
 * probes both end in CloseConnection followed by the OnClosedByFault hook. Derived classes supply
 * credentials through SetCredentials and factory parameters through Param before calling
 * OpenConnection.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection.WcfExtensions;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection
{
   /// <summary>
   /// TContract must be a reference type implementing IATServiceBaseContract, since Initialize,
   /// IsAlive, Deinitialize and GetServerInfoForClient are called on it.
   /// </summary>
   internal abstract class ConnectorWcfBase<TContract> : IDisposable
      where TContract : class, IATServiceBaseContract
   {

      #region Define

      /// <summary>
      /// Serializes the real probe in CheckKeepAlive, so timer callbacks and network events do not
      /// probe the server at the same time.
      /// </summary>
      private readonly object m_syncKeepAlive = new object();
      /// <summary>
      /// Guards creating, re-arming, stopping and disposing m_keepAliveTimer; it is separate from
      /// m_syncKeepAlive, which CheckKeepAlive holds while it stops the timer.
      /// </summary>
      private readonly object m_syncStartStopKeepAlive = new object();

      #endregion Define
      private ChannelFactory<TContract> m_channelFactory;
      private TContract m_connection;
      /// <summary>
      /// Set at the start of OpenConnection and cleared by CloseConnection; KeepAlive_Callback
      /// re-arms the timer only while it is true.
      /// </summary>
      private bool m_isOpen;
      private Timer m_keepAliveTimer;
      /// <summary>
      /// UTC time of the last real probe; starting at MinValue means the first CheckKeepAlive is
      /// never throttled.
      /// </summary>
      private DateTime m_lastCheckTime = DateTime.MinValue;

      private ATConnectionState m_connectionState;
      private readonly ConnectorOptions m_connectorOptions;
      private readonly object m_callbackObject;
      private readonly Func<object> m_callContextSetter;
      private readonly Action<object> m_callContextClearer;


      /// <summary>
      /// Flags enum; CheckNetworkInterfaceState makes the constructor subscribe to network and
      /// power-mode events.
      /// </summary>
      [Flags]
      public enum ConnectorOptions : int
      {
         None = 0,
         CheckNetworkInterfaceState = 1
      }

      /// <summary>
      /// ctor
      /// </summary>
      protected ConnectorWcfBase(object a_callbackObject, Func<object> a_callContextSetter, Action<object> a_callContextClearer, ATClientVersionInfo a_minVersion = ATClientVersionInfo.Version_7, ATClientVersionInfo a_maxVersion = ATClientVersionInfo.Version_124, bool a_openConnectionJustForTest = false, ConnectorOptions a_connectorOptions = ConnectorOptions.None)
      {
         this.ClientVersionMin = a_minVersion;
         this.ClientVersionMax = a_maxVersion;
         this.ClientVersion = ATClientVersionInfo.Unknown;
         this.OpenConnectionJustForTest = a_openConnectionJustForTest;
         this.m_connectorOptions = a_connectorOptions;
         this.m_callbackObject = a_callbackObject;
         this.m_callContextSetter = a_callContextSetter;
         this.m_callContextClearer = a_callContextClearer;

         // Must run after the assignments above, because StartListenNetworkState reads
         // OpenConnectionJustForTest and m_connectorOptions.
         this.StartListenNetworkState();
      }

      #region IDispose
      public virtual void Dispose()
      {
         try
         {
            // Timer and network listening are stopped before closing, so they stop starting new
            // probes while the connection is torn down; Deinitialize is not sent to the server
            // here.
            this.StopKeepAliveTimer();
            this.StopAndClearKeepAliveTimer();
            this.StopListenNetworkState();
            this.CloseConnection(false);
            ATCSServices.SafeDispose(this.m_networkChange);
         }
         catch (Exception)
         {
            //ignore dispose errors
         }
      }

      #endregion Dispose
      #region Properties

      /// <summary>
      /// Flag which indicates if connection is opened only temporary to check authentication
      /// </summary>
      protected bool OpenConnectionJustForTest { get; private set; }

      
      /// <summary>
      /// SOAP: Alive connection delivered by IAT
      /// </summary>
      public IATServiceBaseContract Connection => this.m_connection;



      /// <summary>
      ///  Lowest interface version which can be used in current configuration
      /// </summary>
      public ATClientVersionInfo ClientVersionMin { get; set; }

      /// <summary>
      ///  Highest interface version which can be used in current configuration
      /// </summary>
      public ATClientVersionInfo ClientVersionMax { get; set; }

      /// <summary>
      /// Negotiated version which is valid within the connection scope
      /// </summary>
      public ATClientVersionInfo ClientVersion { get; private set; }

      /// <summary>
      /// represents the connection state
      /// </summary>
      public virtual ATConnectionState ConnectionState
      {
         get
         {
            return this.m_connectionState;
         }
      }


      #endregion Properties

      #region Connection

      /// <summary>
      /// Opens connection and initializes web service
      /// </summary>
      protected void OpenConnection(string a_endpointName, Uri a_endpointUri, ATClientInfo a_clientInfo = null)
      {
         try
         {
            // Marked open and pending first; if any later step throws, the catch closes without
            // Deinitialize, leaving m_isOpen false and the state NotConnected, then rethrows.
            this.m_isOpen = true;
            this.m_connectionState = ATConnectionState.ConnectionPending;

            this.DoOpenConnection(a_endpointName, a_endpointUri);

            // Reset first so a throwing Initialize leaves ClientVersion Unknown instead of a value
            // from an earlier connection; otherwise Initialize's result, bounded by the min and
            // max passed in, becomes ClientVersion.
            this.ClientVersion = ATClientVersionInfo.Unknown;
            this.ClientVersion = this.Connection.Initialize(new ATClientConnectionInfo(a_clientInfo), this.ClientVersionMin, this.ClientVersionMax);

            // Test-only connections just prove that Initialize succeeds and get no keep-alive
            // timer.
            if (!this.OpenConnectionJustForTest)
            {
               this.StartKeepAliveTimer();
            }

            this.m_connectionState = ATConnectionState.Connected;

            // Server information is fetched on the thread pool, so OpenConnection returns without
            // waiting for that extra server call.
            ThreadPool.QueueUserWorkItem((a_state) => this.LogServerInfos());
         }
         catch (Exception)
         {
            this.CloseConnection(false);
            throw;
         }
      }

      private void LogServerInfos()
      {
         try
         {
            if (this.Connection == null)
            {
               return;
            }

            // Server info is requested only for versions above Version_7 and never for test-only
            // connections.
            if (this.ClientVersion > ATClientVersionInfo.Version_7 && !this.OpenConnectionJustForTest)
            {
               var atServerInfoForClient= this.Connection.GetServerInfoForClient();
               ATLogCommonInformation.SetServerInformation(atServerInfoForClient);
               ATLogCommonInformation.WriteLogInformation();
            }
         }
         catch (Exception e)
         {
            // Failures here are only logged at debug level and do not touch the connection state.
            AtlasCltLog.Connection.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug, nameof(this.LogServerInfos));
         }
      }

      /// <summary>
      /// closes the connection
      /// </summary>
      protected void CloseConnection(bool a_sendDeinitializeToServer = true)
      {
         try
         {
            // State goes to Disconnecting, and the finally always sets NotConnected, even when
            // Deinitialize or closing throws; such errors are only logged.
            this.m_isOpen = false;
            this.m_connectionState = ATConnectionState.Disconnecting;

            // Dispose, a failed open and a failed keep-alive pass false, so those paths make no
            // further server call.
            if(a_sendDeinitializeToServer)
            {
               this.TryToDeinitialize();
            }            

            this.DoCloseConnection();
         }
         catch (Exception e)
         {
            AtlasCltLog.Connection.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug, nameof(this.CloseConnection));
         }
         finally
         {
            this.m_connectionState = ATConnectionState.NotConnected;
         }
      }

      private void DoOpenConnection(string a_endpointName, Uri a_endpointUri)
      {
         //release current if exists     
         this.DoCloseConnection();

         // Uses | instead of || so HasConnectionParamChanged always runs and records the endpoint,
         // even when no factory exists yet. The factory is rebuilt only when the endpoint changed
         // or there is none; otherwise the cached factory creates the new channel.
         if (this.HasConnectionParamChanged(a_endpointName, a_endpointUri) | this.m_channelFactory == null)
         {
            //reconnect with new address param -> close current connection pool of old factory
            if (this.m_channelFactory != null)
            {
               this.DoCloseChannelFactory();
            }
            this.m_channelFactory = this.CreateChannelFactory(a_endpointName,a_endpointUri,this.m_callbackObject);
         }

         //must be set before the channel is created
         this.SetCredentials(this.m_channelFactory.Credentials);

         this.m_connection = this.m_channelFactory.CreateChannel();

         // Hooks Faulted on the new channel so a later fault reaches channel_Faulted.
         this.InitChannelFaultedEvent();
      }

      private ChannelFactory<TContract> CreateChannelFactory(string a_endpointName, Uri a_endpointUri, object a_callbackObject)
      {
         // Builds a duplex factory from the callback object and Param, then adds surrogate
         // serialization and three endpoint behaviors, one of which uses the call-context setter
         // and clearer given to the constructor.
         var channelFactory = ATWcfChannelFactory.CreateDuplexChannel<TContract>(a_endpointName,a_endpointUri, a_callbackObject, this.Param);
         ATWcfSerializationExtension.DefineSurrogate(channelFactory.Endpoint, true);
         channelFactory.Endpoint.Behaviors.Add(new ATConnectionContextEndpointBehavior());
         channelFactory.Endpoint.Behaviors.Add(new ATClientSynchronizerBehaviorAttribute());
         channelFactory.Endpoint.Behaviors.Add(new ATCallContextInitializerBehavior(this.m_callContextSetter, this.m_callContextClearer));

         return channelFactory;
      }
      private bool HasConnectionParamChanged(string a_endpointName, Uri a_endpointUri)
      {
         // Stores the key "name-uri" and compares it with the previous one. The first call always
         // reports a change because the stored key starts empty. Example: endpoint name A, then B
         // with the same URI gives true; B again gives false.
         var currentParam = $"{a_endpointName}-{a_endpointUri}"; 
         var ret = currentParam != this.m_lastConnectionParam;
         this.m_lastConnectionParam = currentParam;
         return ret;
      }

      private string m_lastConnectionParam = string.Empty;

      /// <summary>
      /// Read by CreateChannelFactory, so derived classes must set it before OpenConnection needs a
      /// new factory.
      /// </summary>
      protected ATClientConnectoParam Param { get; set; }

      /// <summary>
      /// Applied to the factory's credentials on every open, before CreateChannel.
      /// </summary>
      protected abstract void SetCredentials(ClientCredentials a_clientCredentialsToModify);

      #endregion Connection

      /// <summary>
      /// Hook for derived classes, called after the connection was already closed by a channel
      /// fault or a failed keep-alive; the base does nothing.
      /// </summary>
      protected virtual void OnClosedByFault(Exception a_disconnectException = null)
      {
      }

      private void TryToDeinitialize()
      {
         // Deinitialize errors are logged and swallowed so that closing carries on.
         try
         {
            this.m_connection?.Deinitialize();
         }
         catch (Exception e)
         {
            AtlasCltLog.Connection.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug, nameof(this.TryToDeinitialize));
         }
      }

      private void ClearConnectionFromTaskSchedulerCache(TContract a_connection)
      {
         try
         {
            // A null connection casts to null and is skipped. The input and output session ids are
            // both reported closed to the shared task-scheduler cache, and any exception, such as
            // one from a channel without a session, is only logged.
            var channel = (IClientChannel)a_connection;
            if (channel != null)
            {
               var sessionId = channel.InputSession.Id;
               ATClientTaskSchedulerCache.Instance.ConnectionClosed(sessionId);
               var sessionId2 = channel.OutputSession.Id;
               ATClientTaskSchedulerCache.Instance.ConnectionClosed(sessionId2);
            }
         }
         catch (Exception e)
         {
            AtlasCltLog.Connection.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug, nameof(this.ClearConnectionFromTaskSchedulerCache));
         }
      }

      #region Control Channel Factory
      private void DoCloseConnection()
      {
         try
         {
            // Order: stop the timer, unhook Faulted, drop the sessions from the cache, then abort
            // the channel. The finally clears m_connection even if a step throws; the factory is
            // kept for reuse.
            this.StopKeepAliveTimer();
            this.DeinitChannelFaultedEvent();
            this.ClearConnectionFromTaskSchedulerCache(this.m_connection);

            ATWcfHelper.AbortChannel(this.m_connection);
         }
         catch (Exception e)
         {
            AtlasCltLog.Connection.TRACE(e, null, ATLogEventType.Information, ATLogLevel.Debug, nameof(this.DoCloseConnection));
         }
         finally
         {
            this.m_connection = null;
         }
      }

      private void DoCloseChannelFactory()
      {
         try
         {
            // Only an opened factory is closed, with a 10-second timeout; the finally drops both
            // the factory and the channel reference either way.
            if (this.m_channelFactory != null && this.m_channelFactory.State == CommunicationState.Opened)
            {
               this.m_channelFactory.Close(TimeSpan.FromSeconds(10));
            }
         }
         catch (Exception e)
         {
            AtlasCltLog.Connection.TRACE(e, null, ATLogEventType.Information, ATLogLevel.Debug, nameof(this.DoCloseChannelFactory));
         }
         finally
         {
            this.m_channelFactory = null;
            this.m_connection = null;
         }
      }

      #endregion Control Channel Factory

      #region Control Channel Faulted Event

      private void InitChannelFaultedEvent()
      {
         try
         {
            if (this.m_connection is IChannel channel)
            {
               // Removing before adding keeps the handler attached at most once, even if this runs
               // twice for the same channel.
               channel.Faulted -= this.channel_Faulted;
               channel.Faulted += this.channel_Faulted;
            }
         }
         catch (Exception e)
         {
            AtlasCltLog.Connection.ERROR(e);
         }
      }

      private void DeinitChannelFaultedEvent()
      {
         try
         {
            if (this.m_connection is IChannel channel)
            {
               channel.Faulted -= this.channel_Faulted;
            }
         }
         catch (Exception e)
         {
            AtlasCltLog.Connection.ERROR(e);
         }
      }

      private void channel_Faulted(object a_sender, EventArgs a_e)
      {
         AtlasCltLog.Connection.ERROR("Channel: Faulted");
         // Closing and the OnClosedByFault notification run on a task, not inside the Faulted
         // event. CloseConnection sends Deinitialize here, and the subclass receives an
         // endpoint-not-available connection exception.
         Task.Run(() =>
         {
            this.CloseConnection();
            this.OnClosedByFault(new ATConnectionException(ResX.Ids_ConnectionServerEndpointNotAvailable));
         });
      }

      #endregion Control Channel Faulted Event

      #region Handle KeepAlive

      private void StartKeepAliveTimer()
      {
         lock (this.m_syncStartStopKeepAlive)
         {
            if (this.m_keepAliveTimer == null)
            {
               // One-shot timer: due after the configured keep-alive interval with period
               // Infinite, so it fires once and KeepAlive_Callback has to re-arm it.
               this.m_keepAliveTimer = new Timer(this.KeepAlive_Callback, null, (long)ATClientConnectionConfiguration.GetKeepAliveTimeIntervall().TotalMilliseconds, Timeout.Infinite);
               return;
            }

            // An existing timer is re-armed for one more interval instead of a new one being
            // created.
            this.m_keepAliveTimer.Change((long)ATClientConnectionConfiguration.GetKeepAliveTimeIntervall().TotalMilliseconds, Timeout.Infinite);
         }
      }

      private void KeepAlive_Callback(object a_state)
      {
         bool? keepAliveRet = null;

         //set call context for further interface calls
         var callContextObject = this.m_callContextSetter.Invoke();

         try
         {
            keepAliveRet = this.CheckKeepAlive();
         }
         catch (Exception e)
         {
            AtlasCltLog.Connection.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug, nameof(this.KeepAlive_Callback));
         }
         finally
         {
            if (this.m_isOpen)
            {
               // Both null (throttled, or the probe threw) and true re-arm the timer; only false,
               // or a connection that is no longer open, ends the cycle. Example: a probe three
               // seconds after the last one returns null, so the timer is simply re-armed.
               if (keepAliveRet != false)
               {
                  this.StartKeepAliveTimer();
               }
            }

            //clear call context after interface call
            this.m_callContextClearer.Invoke(callContextObject);
         }
      }

      private readonly object m_syncNetworkChange = new object();
      private ATNetworkChange m_networkChange;


      private void StartListenNetworkState()
      {
         // Active only for long-lived connections that were created with
         // CheckNetworkInterfaceState.
         if (!this.OpenConnectionJustForTest &&  this.m_connectorOptions.HasFlag(ConnectorOptions.CheckNetworkInterfaceState))
         {
            lock (this.m_syncNetworkChange)
            {
               if (this.m_networkChange == null)
               {
                  this.m_networkChange = new ATNetworkChange();
               }
            }
            if (this.m_networkChange != null)
            {
               // Unsubscribing before subscribing keeps each handler attached once; availability
               // changes share the address-change handler.
               this.m_networkChange.NetworkAddressChanged -= this.NetworkChange_NetworkAddressChanged;
               this.m_networkChange.NetworkAvailabilityChanged -= this.NetworkChange_NetworkAddressChanged;
               this.m_networkChange.PowerModeChanged -= this.NetworkChange_PowerModeChanged;

               this.m_networkChange.NetworkAddressChanged += this.NetworkChange_NetworkAddressChanged;
               this.m_networkChange.NetworkAvailabilityChanged += this.NetworkChange_NetworkAddressChanged;
               this.m_networkChange.PowerModeChanged += this.NetworkChange_PowerModeChanged;
            }
            
         }
      }

      private void StopListenNetworkState()
      {
         // Same condition as StartListenNetworkState, so only subscriptions that could have been
         // made are removed; the ATNetworkChange instance itself is disposed in Dispose.
         if (!this.OpenConnectionJustForTest && this.m_connectorOptions.HasFlag(ConnectorOptions.CheckNetworkInterfaceState))
         {
            if (this.m_networkChange != null)
            {
               this.m_networkChange.NetworkAddressChanged -= this.NetworkChange_NetworkAddressChanged;
               this.m_networkChange.NetworkAvailabilityChanged -= this.NetworkChange_NetworkAddressChanged;
               this.m_networkChange.PowerModeChanged -= this.NetworkChange_PowerModeChanged;
            }
         }
      }

      private void NetworkChange_NetworkAddressChanged(object a_sender, EventArgs a_e)
      {
         // Probes on a task and only while Connected; the five-second throttle in CheckKeepAlive
         // absorbs bursts of events.
         Task.Run(() =>
         {
            if (this.ConnectionState == ATConnectionState.Connected)
            {
               this.CheckKeepAlive();
            }
         });
      }

      private void NetworkChange_PowerModeChanged(object a_sender, Microsoft.Win32.PowerModeChangedEventArgs a_powerModeChangedEventArgs)
      {
         // Suspend, Resume and StatusChange are logged, written to the console with local time,
         // and trigger the same Connected-only probe as network changes.
         switch (a_powerModeChangedEventArgs.Mode)
         {
            case Microsoft.Win32.PowerModes.Suspend:
            case Microsoft.Win32.PowerModes.Resume:
            case Microsoft.Win32.PowerModes.StatusChange:
               AtlasCltLog.Common.TRACE($"PowerModeChanged: {a_powerModeChangedEventArgs.Mode}");
               Console.WriteLine($@"{DateTime.Now.ToLongTimeString()} NetworkChange_PowerModeChanged - PowerModeChanged: {a_powerModeChangedEventArgs.Mode}");
               Task.Run(() =>
               {
                  if (this.ConnectionState == ATConnectionState.Connected)
                  {
                     this.CheckKeepAlive();
                  }
               });
               break;
         }
      }

      private bool? CheckKeepAlive()
      {
         //Test if alive action is already called within 5 seconds (frequently call within callback)
         //Important for callbacks to avoid WCF exception "uneven nested calls" by WCF task synchronization mechanism etc.
         if(DateTime.UtcNow - this.m_lastCheckTime < TimeSpan.FromSeconds(5))
         {
            return null;
         }

         Exception isAliveFaultException = null;

         bool retIsAlive;

         lock (this.m_syncKeepAlive)
         {
            // Checked again inside the lock, because another thread may have finished a probe
            // while this one waited; both checks return null when throttled.
            if (DateTime.UtcNow - this.m_lastCheckTime < TimeSpan.FromSeconds(5))
            {
               return null;
            }

            // Stamped before probing, so the five-second window counts from the start of the
            // attempt, whether it succeeds or fails.
            this.m_lastCheckTime = DateTime.UtcNow;

            try
            {
               // Alive only if a channel exists, is Opened (or is not an IChannel), and the
               // server's IsAlive returns true; evaluation stops at the first false.
               retIsAlive = this.m_connection != null && this.IsChannelAlive(this.m_connection) && this.m_connection.IsAlive();
            }
            catch (Exception e)
            {
               AtlasCltLog.Connection.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug, nameof(this.CheckKeepAlive));
               retIsAlive = false;
               isAliveFaultException = e;
            }

            // On failure the timer stops and the connection closes without Deinitialize. An
            // ATException from the probe is passed on as it is; anything else, including a plain
            // false, becomes a server-not-available connection exception.
            if (!retIsAlive)
            {
               this.StopKeepAliveTimer();
               this.CloseConnection(false);

               if(!(isAliveFaultException is ATException))
               {
                  isAliveFaultException = new ATConnectionException(ResX.Ids_ConnectionServerNotAvailable + " " + ResX.Ids_ConnectionKeepAliveFailsObj);
               }
            }
         }

         // OnClosedByFault runs outside the lock, so a derived handler never runs while
         // m_syncKeepAlive is held.
         if (isAliveFaultException != null)
         {
            this.OnClosedByFault(isAliveFaultException);
         }

         return retIsAlive;
      }

      private void StopKeepAliveTimer()
      {
         lock (this.m_syncStartStopKeepAlive)
         {
            if (this.m_keepAliveTimer != null)
            {
               // Change(-1, -1) disables the timer without disposing it, so StartKeepAliveTimer
               // can re-arm the same instance.
               this.m_keepAliveTimer.Change(-1, -1);
            }
         }
      }

      private void StopAndClearKeepAliveTimer()
      {
         lock (this.m_syncStartStopKeepAlive)
         {
            if (this.m_keepAliveTimer != null)
            {
               this.m_keepAliveTimer.Change(-1, -1);
               this.m_keepAliveTimer.Dispose();
            }
            // Setting the field to null makes a later StartKeepAliveTimer create a fresh timer.
            this.m_keepAliveTimer = null;
         }
      }

      #endregion

      private bool IsChannelAlive(TContract a_connection)
      {
         // Contracts that are not WCF channels count as alive; channels count as alive only in the
         // Opened state.
         return a_connection is not IChannel channel || channel.State == CommunicationState.Opened;
      }

   }
}
