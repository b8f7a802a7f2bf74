/*
 * Caches one channel factory and channel to the connection information service per normalized
 * server URI. Each public query goes through Call, which gets or creates the cached channel under
 * a lock on the dictionary and runs the request. On any failure, Call drops that channel from the
 * cache, aborts it and rethrows. The public methods catch the exception, trace it and return a
 * fallback instead: null info, an unavailable live state, or false. CloseAllConnections and
 * Dispose empty the cache and abort every channel it held.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Keeps one open channel to the anonymous connection information service of each server that
    /// was asked, so discovery, server checks and the traffic shaping indicator share them. The
    /// channels are closed with CloseAllConnections or Dispose.
    /// </summary>
    public sealed class ATConnectionInformationServiceClientCache : IDisposable
    {
        /// <summary>
        /// Endpoint address template passed to ATServerAddressHelper.CreateEndpointUri together
        /// with the server URI and the contract type.
        /// </summary>
        private const string AddressBase = "{0}://{1}/{2}";

        /// <summary>
        /// Keys are the URIs returned by ATServerAddressHelper.CreateUri in Call, not the callers'
        /// URIs. Every read or write of this dictionary holds a lock on it.
        /// </summary>
        private readonly Dictionary<Uri, Tuple<ChannelFactory<IATConnectionInformationService>, IATConnectionInformationService>> m_clients =
            new Dictionary<Uri, Tuple<ChannelFactory<IATConnectionInformationService>, IATConnectionInformationService>>();

        /// <summary>
        /// The server's info, or null when the server cannot be asked.
        /// </summary>
        public ATServerInfo GetServerData(Uri a_serverUri)
        {
            try
            {
                return Call(a_serverUri, a_service => a_service.GetServerInfoData());
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
                return null;
            }
        }

        /// <summary>
        /// The server's live state; ServerUnavailable when the server cannot be asked.
        /// </summary>
        public ATServerLiveInfo GetServerLiveInfo(Uri a_serverUri)
        {
            try
            {
                return Call(a_serverUri, a_service => a_service.GetServerLiveInfo());
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
                return new ATServerLiveInfo { LiveState = ATServerLiveState.ServerUnavailable };
            }
        }

        public bool TryToGetConfiguration(Uri a_serverUri, string a_ucUsername, out ATClientConnectionConfigurationData a_configurationData)
        {
            try
            {
                a_configurationData = Call(a_serverUri, a_service => a_service.GetConnectionConfigurationData(a_ucUsername));
                // A null result counts as failure even when no exception was thrown, so callers
                // can rely on the out value being non-null whenever this returns true.
                return a_configurationData != null;
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
                a_configurationData = null;
                return false;
            }
        }

        public void CloseAllConnections()
        {
            List<Tuple<ChannelFactory<IATConnectionInformationService>, IATConnectionInformationService>> clients;
            lock (m_clients)
            {
                // The channels are copied and the cache is cleared under the lock, and they are
                // aborted only afterwards, outside it. A Call that arrives after the clear simply
                // creates a fresh channel.
                clients = new List<Tuple<ChannelFactory<IATConnectionInformationService>, IATConnectionInformationService>>(m_clients.Values);
                m_clients.Clear();
            }
            foreach (var client in clients)
                Close(client);
        }

        public void Dispose()
        {
            CloseAllConnections();
        }

        /// <summary>
        /// A call that fails drops the cached channel, so the next call opens a new one.
        /// </summary>
        private TResult Call<TResult>(Uri a_serverUri, Func<IATConnectionInformationService, TResult> a_call)
        {
            // The normalized URI is used both to look up the channel and to remove it on failure,
            // so the two keys always match.
            Uri serverUri = ATServerAddressHelper.CreateUri(a_serverUri);
            var client = GetClient(serverUri);
            try
            {
                return a_call(client.Item2);
            }
            catch
            {
                lock (m_clients)
                {
                    Tuple<ChannelFactory<IATConnectionInformationService>, IATConnectionInformationService> cached;
                    // The entry is removed only while it still holds this very tuple. Another
                    // thread may already have replaced a failed channel with a new one, and that
                    // newer channel must stay cached.
                    if (m_clients.TryGetValue(serverUri, out cached) && cached == client)
                        m_clients.Remove(serverUri);
                }
                Close(client);
                // The rethrow lets each public method pick its own fallback value.
                throw;
            }
        }

        private Tuple<ChannelFactory<IATConnectionInformationService>, IATConnectionInformationService> GetClient(Uri a_serverUri)
        {
            lock (m_clients)
            {
                Tuple<ChannelFactory<IATConnectionInformationService>, IATConnectionInformationService> client;
                if (!m_clients.TryGetValue(a_serverUri, out client))
                {
                    // The channel is created while the lock is held, so two threads asking for the
                    // same new server share a single channel.
                    var factory = ATWcfChannelFactory.CreateChannel<IATConnectionInformationService>(
                        ATClientConnectionDefines.EndpointNames.ConnectionInformation,
                        ATServerAddressHelper.CreateEndpointUri(AddressBase, a_serverUri, typeof(IATConnectionInformationService)));
                    client = Tuple.Create(factory, factory.CreateChannel());
                    m_clients[a_serverUri] = client;
                }
                return client;
            }
        }

        private static void Close(Tuple<ChannelFactory<IATConnectionInformationService>, IATConnectionInformationService> a_client)
        {
            a_client.Item2.AbortChannel();
            try
            {
                // Only the factory abort is guarded here; an exception from it is traced and
                // dropped.
                a_client.Item1.Abort();
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
            }
        }
    }
}
