/*
 * Hands out data-transfer channels: one shared auto channel, created on first use, or a new one on
 * each request, and each channel gets this manager as its source of WCF streaming channels. Before
 * a WCF channel is built, the signal connection is checked. If it is not Connected, an open is
 * started and the code waits up to 60 seconds for a state-changed event. Each WCF channel then
 * uses freshly fetched server and login data, picks a Windows or username streaming endpoint by
 * login mode, and is opened and tested with IsAlive. The shared channel's parallel-transfer limit
 * is set again from configuration whenever the state becomes Connected.
 */
using CALBEREL.Atlas.Connection.WcfExtensions;
using Unity;
using System;
using System.ServiceModel;
using System.Threading;

namespace CALBEREL.Atlas.Connection.DataTransfer
{
    internal class ATClientDataTransferManager : IATClientDataTransferManager,
        IATClientDataTransferChannelFactory
    {
        /// <summary>
        /// Guards creation of the shared channel and its event subscription in SharedChannel.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly IUnityContainer m_unity;
        /// <summary>
        /// Supplies server address and login data each time a WCF channel is created.
        /// </summary>
        private readonly IATClientDataTransferManagerSupport m_connectorDataTransferManagerSupport;
        /// <summary>
        /// Created on the first SharedChannel get and kept afterwards; the state-change handler
        /// reconfigures it.
        /// </summary>
        private ATClientDataTransferAutoChannel m_sharedChannel;

        /// <summary>
        /// Upper bound on how long OpenAndWaitForSignalChannel blocks waiting for the Connected
        /// state.
        /// </summary>
        private static readonly TimeSpan OpenAndWaitForSignalChannelTimeout = TimeSpan.FromSeconds(60);

        internal ATClientDataTransferManager(IUnityContainer a_unity,
            IATClientDataTransferManagerSupport a_connectorDataTransferManagerSupport = null)
        {
            m_unity = a_unity;
            m_connectorDataTransferManagerSupport = a_connectorDataTransferManagerSupport;
        }

        /// <summary>
        /// Every get calls InitConnectionStateChangedEvent, which keeps a single handler
        /// subscription, so repeated gets do not stack handlers.
        /// </summary>
        public IATClientDataTransferAutoChannel SharedChannel
        {
            get
            {
                lock (m_lock)
                {
                    if (m_sharedChannel == null)
                        m_sharedChannel = CreateChannel();

                    InitConnectionStateChangedEvent();
                }

                return m_sharedChannel;
            }
        }

        /// <summary>
        /// Returns a separate channel on each call; the manager does not keep it, so it is not
        /// reconfigured on reconnect.
        /// </summary>
        public IATClientDataTransferAutoChannel CreateNewChannel()
        {
            return CreateChannel();
        }

        /// <summary>
        /// Checks or wait for signal channel connection state, 
        /// if connnection state not connected throw ATConnectionException
        /// </summary>
        /// <exception cref="ATConnectionException"></exception>
        public void CheckSignalChannelConnection()
        {
            IATClientConnectionStateInfo connectionState = m_unity.Resolve<IATClientConnectionStateInfo>();
            if (connectionState.ConnectionState != ATConnectionState.Connected)
                OpenAndWaitForSignalChannel();
            // The state is read again after the wait, so both a timed-out wait and a failed open
            // end in the exception.
            if (connectionState.ConnectionState != ATConnectionState.Connected)
                throw new ATConnectionException(ResX.Ids_ConnectionCouldNotOpenDataTransferChannelObj);
        }

        private void OpenAndWaitForSignalChannel()
        {
            using (var mEvent = new ManualResetEvent(false))
            {
                var stateInfo = m_unity.Resolve<IATClientConnectionStateInfo>();
                // The handler reads the state object itself rather than the event arguments, and
                // sets the event only for Connected.
                EventHandler<ATConnectionStateChangedEventArgs> stateCallback = (a_sender, a_args) =>
                {
                    // Exceptions in the handler are only traced, so they do not reach the code
                    // that raises the event.
                    try
                    {
                        if (stateInfo.ConnectionState == ATConnectionState.Connected)
                            mEvent.Set();
                    }
                    catch (Exception x)
                    {
                        AtlasCltLog.Connection.TRACE(x);
                    }
                };

                try
                {
                    // Subscribing before the open starts means a switch to Connected during the
                    // open still sets the event.
                    stateInfo.ConnectionStateChanged += stateCallback;

                    // An open is started only when none is pending and the client is in online
                    // mode; otherwise the code only waits for a transition.
                    if (stateInfo.ConnectionState != ATConnectionState.ConnectionPending
                        && stateInfo.IsOnlineMode)
                    {
                        var connectionControl = m_unity.Resolve<IATClientConnectionControl>();
                        // The open task is not awaited and its status is discarded; its completion
                        // is seen only through the state-changed event.
                        System.Threading.Tasks.Task.Run(async () =>
                        {
                            var status = await connectionControl.OpenAsync();
                            return status;
                        });
                    }

                    // If the state is already Connected, the wait is skipped; otherwise the
                    // WaitOne result is ignored because the caller checks the state again.
                    if (stateInfo.ConnectionState != ATConnectionState.Connected)
                    {
                        AtlasCltLog.Connection.TRACE("Wait for 'Connected' state or timeout.");
                        mEvent.WaitOne(OpenAndWaitForSignalChannelTimeout);
                    }
                }
                catch (Exception x)
                {
                    // Failures are traced and swallowed; CheckSignalChannelConnection turns a
                    // state that is still not Connected into an exception.
                    AtlasCltLog.Connection.TRACE(x);
                }
                finally
                {
                    // The finally block runs before the using block disposes the event, so a later
                    // state change cannot call Set on a disposed event.
                    stateInfo.ConnectionStateChanged -= stateCallback;
                }
            }
        }

        private void InitConnectionStateChangedEvent()
        {
            IATClientConnectionStateInfo stateInfo = m_unity.Resolve<IATClientConnectionStateInfo>();
            // Removing the handler first makes the add idempotent: after any number of
            // SharedChannel gets, the handler is subscribed once.
            stateInfo.ConnectionStateChanged -= StateInfoOnConnectionStateChanged;
            stateInfo.ConnectionStateChanged += StateInfoOnConnectionStateChanged;
        }

        private void StateInfoOnConnectionStateChanged(object a_sender,
            ATConnectionStateChangedEventArgs a_atConnectionStateChangedEventArgs)
        {
            // On each transition to Connected, the shared channel's limit goes back to the
            // configured maximum; warning 4014 is suppressed because the returned task is not
            // awaited.
            if (a_atConnectionStateChangedEventArgs.State == ATConnectionState.Connected)
            {
#pragma warning disable 4014
                m_sharedChannel.SetMaxConcurrencyTransfers(
                    ATClientConnectionConfiguration.Data.DataTransferMaxParallelTransfers);
#pragma warning restore 4014
            }
        }

        private ATClientDataTransferAutoChannel CreateChannel()
        {
            // Passes this manager as the channel's WCF channel factory, along with the configured
            // parallel limit and an idle timeout converted from seconds.
            return new ATClientDataTransferAutoChannel(this,
                ATClientConnectionConfiguration.Data.DataTransferMaxParallelTransfers,
                TimeSpan.FromSeconds(ATClientConnectionConfiguration.Data.DataTransferIdleSessionTimeoutInSec));
        }

#region IDataTransferWcfChannelFactory

        Tuple<ChannelFactory<IATDataTransferContract>, IATDataTransferContract>
            IATClientDataTransferChannelFactory.CreateWcfChannel()
        {
            // Throws ATConnectionException when the signal connection cannot reach Connected, so
            // no WCF channel is built without it.
            CheckSignalChannelConnection();
            return CreateWcfChannelWithAuthentication();
        }

        private System.Tuple<System.ServiceModel.ChannelFactory<IATDataTransferContract>, IATDataTransferContract>
            CreateWcfChannelWithAuthentication()
        {
            // Always get fresh data, maybe session changed
            GetConnectionData(out ATServerAddressData serverData, out ATClientLoginData loginData);

            Tuple<ChannelFactory<IATDataTransferContract>, IATDataTransferContract> result =
                CreateAndOpenChannel(serverData.CreateUri(), loginData);
            return result;
        }

        private void GetConnectionData(out ATServerAddressData a_serverUri, out ATClientLoginData a_loginData)
        {
            m_connectorDataTransferManagerSupport.GetConnectionData(out a_serverUri, out a_loginData);
        }

        private System.Tuple<System.ServiceModel.ChannelFactory<IATDataTransferContract>, IATDataTransferContract>
            CreateAndOpenChannel(Uri a_serverUri, ATClientLoginData a_loginData)
        {
            ChannelFactory<IATDataTransferContract> factory = null;
            IATDataTransferContract channel = null;

            try
            {
                // The steps run inside the helper together with the server URI; factory and
                // channel are captured so the cleanup and the result can use them.
                ATClientConnectorAuthenticationHelper.CallOpenActionAndConvertExceptions(() =>
                {
                    factory = CreateChannelFactory(a_serverUri, a_loginData);
                    factory.Open();
                    channel = factory.CreateChannel();
                    // Making one call through the new channel brings a failure to reach the
                    // service to light here, while the factory can still be cleaned up.
                    channel.IsAlive();
                }, a_serverUri);
            }
            catch (Exception)
            {
                try
                {
                    // Only an opened factory is closed, with a 10 second timeout; a close failure
                    // is only traced, so the original exception is rethrown unchanged.
                    if (factory != null && factory.State == CommunicationState.Opened)
                        factory.Close(TimeSpan.FromSeconds(10));
                }
                catch (Exception closeEx)
                {
                    AtlasCltLog.Connection.TRACE(closeEx);
                }

                throw;
            }

            // On success the caller receives and owns both the open factory and the channel; null
            // is returned when no channel was produced.
            if (channel == null)
                return null;
            return new Tuple<ChannelFactory<IATDataTransferContract>, IATDataTransferContract>(factory, channel);
        }

        private ChannelFactory<IATDataTransferContract> CreateChannelFactory(Uri a_serverUri,
            ATClientLoginData a_loginData)
        {
            // Both Windows login modes use the Windows streaming endpoint, Atlas login uses the
            // username endpoint, and any other mode yields null.
            switch (a_loginData.LoginMode)
            {
                case ATClientLoginMode.WindowsIntegrated:
                case ATClientLoginMode.WindowsWithUserCredentials:
                    return CreateWindowsChannel(a_serverUri, a_loginData);
                case ATClientLoginMode.Atlas:
                    return CreateUsernameChannel(a_serverUri, a_loginData);
            }

            return null;
        }

        private ChannelFactory<IATDataTransferContract> CreateWindowsChannel(Uri a_serverUri,
            ATClientLoginData a_loginData)
        {
            Uri endpointUri =
                ATServerAddressHelper.CreateEndpointUri("{0}://{1}/StreamingWindows", a_serverUri,
                    typeof(IATDataTransferContract));
            return CreateFactory("StreamingWindows", endpointUri, a_loginData);
        }

        private ChannelFactory<IATDataTransferContract> CreateUsernameChannel(Uri a_serverUri,
            ATClientLoginData a_loginData)
        {
            Uri endpointUri =
                ATServerAddressHelper.CreateEndpointUri("{0}://{1}/StreamingUsername", a_serverUri,
                    typeof(IATDataTransferContract));
            return CreateFactory("StreamingUsername", endpointUri, a_loginData);
        }

        private ChannelFactory<IATDataTransferContract> CreateFactory(string a_endpointName, Uri a_endpointUri,
            ATClientLoginData a_loginData)
        {
            ChannelFactory<IATDataTransferContract> factory =
                ATWcfChannelFactory.CreateChannel<IATDataTransferContract>(a_endpointName, a_endpointUri, null);

            ATWcfSerializationExtension.DefineSurrogate(factory.Endpoint, true);
            // Credentials are set before the factory is returned and opened, because WCF factory
            // credentials become read-only after Open.
            ATClientConnectorAuthenticationHelper.SetCredentials(factory.Credentials, a_loginData);

            return factory;
        }

#endregion
    }
}
