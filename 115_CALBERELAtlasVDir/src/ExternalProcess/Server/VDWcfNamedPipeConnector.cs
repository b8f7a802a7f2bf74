/*
 * Opens a WCF channel to a named-pipe endpoint and keeps retrying until the remote side answers
 * IsConnectionAlive or the retries run out. Start holds m_lock for the whole retry loop, sleeps
 * included, so Close, IsDisposed, IsChannelOpen and State block until it returns. Every failed
 * attempt tears the factory down with closeWcfChannel before the next one. A successful attempt
 * leaves m_channelFactory and Connection set. Close and Dispose set m_disposed for good; after
 * that Start returns false and State reports Closed.
 */
using System;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Atlas.Log;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

//-----------------------------------------------------------------------
namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
//-----------------------------------------------------------------------
{
    //-----------------------------------------------------------------------
    /// <summary>
    /// Wrapper class hide the visible usage of WCFConnector (<see cref="IATWcfNamedPipeConnector{TContract}"/> and <see cref="ChannelFactory{TChannel}"/>)
    /// Also support simple channel recreation on failed connections. 
    /// </summary>
    /// <typeparam name="TContract">Type of the wcf contract.</typeparam>
    //-----------------------------------------------------------------------
    public class VDWcfNamedPipeConnector<TContract> : IDisposable
    //-----------------------------------------------------------------------
    {
        /// <summary>
        /// Default Max connection retries PLEASE DO NOT LOWER number of RETIES without consultation !
        /// On laggy machines it takes between 20 and 30 seconds
        /// UPDATE: values>40 after 60 seconds the Atlas.ExternalPRocess crashed because
        /// the VDir Service terminated the connections to Atlas.ExternalProcess 
        /// </summary>
        public const int DefaultMaxConnectionRetries = 40;

        /// <summary>
        /// With the default 40 retries, a fully failing Start waits about 40 seconds in total. That
        /// is one initial sleep plus one sleep after each of the first 39 failed attempts, not
        /// counting the time the attempts themselves take.
        /// </summary>
        public const int DefaultTimeBetweenRetriesInMs = 1000;
        public const string LogClass = "VDWcfNamedPipeConnector";

        //-----------------------------------------------------------------------
        private bool m_disposed;
        /// <summary>
        /// Null whenever no channel is set up: before Start, after a failed attempt, and after
        /// Close.
        /// </summary>
        private ChannelFactory<TContract> m_channelFactory;
        private readonly IATLog m_logger;
        //-----------------------------------------------------------------------

        //-----------------------------------------------------------------------
        private readonly object m_lock = new object();
        //-----------------------------------------------------------------------

        //-----------------------------------------------------------------------
        // constructor
        //-----------------------------------------------------------------------
        //-----------------------------------------------------------------------
        public VDWcfNamedPipeConnector(object a_callbackContract, IATLog a_logger)
        //-----------------------------------------------------------------------
        {
            CallbackContract = a_callbackContract;
            // Can be changed after construction; createWcfChannelWithRetries reads it for each
            // sleep.
            TimeBetweenRetriesInMs = DefaultTimeBetweenRetriesInMs;
            m_logger = ATLogVerifier.Verify<IATLog>(a_logger);
        }

        //-----------------------------------------------------------------------
        public void Dispose()
        //-----------------------------------------------------------------------
        {
            Close();
        }

        //-----------------------------------------------------------------------
        protected Object CallbackContract { get; private set; }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Connection interface to the external process 
        /// </summary>
        //-----------------------------------------------------------------------
        public TContract Connection { get; private set; }
        //-----------------------------------------------------------------------

        //-----------------------------------------------------------------------
        public int TimeBetweenRetriesInMs { get; set; }
        //-----------------------------------------------------------------------


        /// <summary>
        /// Checks if a configured WCF-Channel is already open by the daemon.
        /// </summary>
        /// <param name="a_address">Address (e.g. Pipe name) of the WCF channel</param>
        //-----------------------------------------------------------------------
        public bool Start(string a_address)
        //-----------------------------------------------------------------------
        {
            return Start(a_address, DefaultMaxConnectionRetries);
        }

        //-----------------------------------------------------------------------
        public bool Start(string a_address, int a_maxRetries)
        //-----------------------------------------------------------------------
        {
            // The lock is held through every attempt and sleep, so a Close called from another
            // thread waits here until the retry loop finishes.
            lock (m_lock)
            {
                // Close never resets m_disposed, so a closed connector can't be started again.
                if (m_disposed)
                {
                    return false;
                }

                return createWcfChannelWithRetries(a_address, a_maxRetries);
            }
        }

        //-----------------------------------------------------------------------
        public void Close()
        //-----------------------------------------------------------------------
        {
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return;
                }

                // m_disposed is set, so a closed connector cannot be started again and
                // IsDisposed returns true.
                m_disposed = true;
                // Runs while the lock is held, so it can't interleave with Start or with the
                // property getters.
                closeWcfChannel();
            }
        }

        //-----------------------------------------------------------------------
        public bool IsDisposed()
        //-----------------------------------------------------------------------
        {
            lock (m_lock)
            {
                return m_disposed;
            }
        }

        //-----------------------------------------------------------------------
        public bool IsChannelOpen
        //-----------------------------------------------------------------------
        {
            // A factory still in the Opening state already counts as open. Faulted, Closing and
            // Created all report false.
            get
            {
                lock (m_lock)
                {
                    if (m_disposed)
                    {
                        return false;
                    }

                    if (m_channelFactory == null)
                    {
                        return false;
                    }

                    CommunicationState state = m_channelFactory.State;
                    if (state == CommunicationState.Opened || state == CommunicationState.Opening)
                    {
                        return true;
                    }

                    return false;
                }
            }
        }


        //-----------------------------------------------------------------------
        public CommunicationState State
        //-----------------------------------------------------------------------
        {
            // Closed is reported both after Close and before any channel exists, so callers can't
            // tell those two cases apart from this value. An exception while reading the factory
            // state is reported as Faulted.
            get
            {
                lock (m_lock)
                {
                    if (m_disposed)
                    {
                        return CommunicationState.Closed;
                    }

                    if (m_channelFactory == null)
                    {
                        return CommunicationState.Closed;
                    }

                    try
                    {
                        return m_channelFactory.State;
                    }
                    catch
                    {
                        return CommunicationState.Faulted;
                    }
                }
            }
        }

        #region Private Methods

        //-----------------------------------------------------------------------
        private bool createWcfChannelWithRetries(string a_address, int a_maxRetries)
        //-----------------------------------------------------------------------
        {
            // initial wait because the other side normally is creating its channel
            Thread.Sleep(TimeBetweenRetriesInMs);

            // Counts down once per failed attempt. Example: a_maxRetries 40 gives 40 attempts
            // before returning false. 1, 0 or a negative value still allows exactly one attempt,
            // because the count is checked only after an attempt has failed.
            var currentRetry = a_maxRetries;

            var succeeded = false;
            while (!succeeded)
            {
                // Try to open the channel
                if (m_disposed)
                {
                    Logger.TRACE("createWcfChannelWithRetries()  disposed while trying to create channel.");
                    return false;
                }

                // On success the opened factory and Connection stay set and the lock is released
                // by the return.
                if (createWcfChannel(a_address))
                {
                    succeeded = true;

                    return true;
                }

                // The logged count is the value before the decrement, so the first failure with 40
                // retries logs 40.
                Logger.TRACE(() => string.Format("Next attempt opening channel, retries left({0})", currentRetry));

                try
                {
                    // Clears the half-built factory and Connection left by the failed attempt, so
                    // the next attempt starts clean. An exception here is logged and does not stop
                    // the retries.
                    closeWcfChannel();
                }
                catch (Exception ex)
                {
                    Logger.ERROR(ex);
                }

                // Example with 2 retries: the first failure makes the count 1 and the loop sleeps;
                // the second failure makes it 0 and the method returns false.
                if (--currentRetry < 1)
                {
                    succeeded = false;
                    return false;
                }

                succeeded = false;

                // Wait a bit, before retrying (lower user feedback)
                Thread.Sleep(TimeBetweenRetriesInMs);
            }

            // Should not happen
            return false;
        }

        //-----------------------------------------------------------------------
        private bool createWcfChannel(string a_addressWithExtension)
        //-----------------------------------------------------------------------
        {
            try
            {
                // Hard coded endpoint
                Binding binding = ATExternalProcessHelper.CreateBinding();
                // The address already carries its extension, so an empty extension is passed on
                // building the URI.
                Uri uri = new Uri(ATExternalProcessHelper.CreateAddress(a_addressWithExtension, string.Empty));

                // Create a service. For a duplex service include a callback instance.
                m_channelFactory = createChannelFactory(binding, uri);

                // Open and CreateChannel throw when nothing listens on the pipe yet. The catch
                // below turns that into a false return, so the caller retries.
                m_channelFactory.Open();
                Connection = m_channelFactory.CreateChannel();

                // check connection state, if possible
                IATIsAlive isAlive = (IATIsAlive)Connection;
                // The direct cast throws if the channel doesn't implement IATIsAlive; this null
                // check covers only a null Connection. Either way the catch turns the failure into
                // false.
                if (isAlive == null)
                {
                    throw new Exception($"Unable to connect to external process ({a_addressWithExtension}).");
                }

                // A remote round trip. Opening the factory alone doesn't prove the other side is
                // serving, so success requires this call to answer true.
                if (!isAlive.IsConnectionAlive())
                {
                    throw new Exception(
                        $"IsConnectionAlive on external process ({a_addressWithExtension}) returned false.");
                }

                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged only at trace level, since failed attempts are expected
                // while the other process is still starting.
                Logger.TRACE(ex);
            }

            return false;
        }

        //-----------------------------------------------------------------------
        private ChannelFactory<TContract> createChannelFactory(Binding a_binding, Uri a_endpointUri)
        //-----------------------------------------------------------------------
        {
            ChannelFactory<TContract> channelFactory;
            EndpointAddress address = new EndpointAddress(a_endpointUri);
            // Without a callback object a plain one-way factory is used. With one, WCF needs a
            // DuplexChannelFactory that carries the callback instance for server-to-client calls.
            if (CallbackContract == null)
            {
                channelFactory = new ChannelFactory<TContract>(a_binding, address);
            }
            else
            {
                channelFactory = new DuplexChannelFactory<TContract>(CallbackContract, a_binding, address);
            }

            return channelFactory;
        }

        //-----------------------------------------------------------------------
        private void closeWcfChannel()
        //-----------------------------------------------------------------------
        {
            // With no factory, only Connection is cleared, so the method can be called repeatedly.
            if (m_channelFactory == null)
            {
                Connection = default;
                return;
            }

            try
            {
                // Only close if state is created, opened or opening -> Compare with casted integer values, cause Created is missing in dotnet 3.5
                CommunicationState state = m_channelFactory.State;
                if (state == CommunicationState.Opened || state == CommunicationState.Opening ||
                    (int)state == (int)CommunicationState.Created)
                {
                    // A factory in any other state, such as Faulted or Closed, isn't closed and is
                    // only dropped below. Closing waits at most ten seconds, and any exception
                    // from it is swallowed.
                    m_channelFactory.Close(TimeSpan.FromSeconds(10));
                }
            }
            catch
            {
            }

            // The reset happens even when Close threw, so after this call the connector always
            // holds no factory and no connection.
            m_channelFactory = null;
            Connection = default;
        }

        /// <summary>
        /// Needed to get protected access in the derived class
        /// </summary>
        protected IATLog Logger => m_logger;

        #endregion
    }
}
