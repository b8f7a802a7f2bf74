using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection.Discovery;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Ein gefundener Server: das Ergebnis der Serversuche und die Serverinformationen, die der Server dazu geliefert hat
    /// (null, wenn er nicht geantwortet hat).
    /// </summary>
    internal class ServerWorkItem
    {
        internal ATServerDiscoveryResultItem DiscoveryResult { get; set; }

        internal ATServerInfo ServerInfo { get; set; }
    }

    /// <summary>
    /// Serverprüfungen für den Verbindungsaufbau über UCSingleSignOn: Testanmeldung an einem Server,
    /// Serversuche mit Ermittlung der verfügbaren Server und Prüfung einer Liste von Servern.
    /// </summary>
    internal class ATClientConnectorUcSsoConnectingServerCheck<TContract>
        where TContract : class, IATServiceBaseContract
    {
        /// <summary>
        /// Ergebnis einer Testanmeldung.
        /// </summary>
        internal class TryConnectToServerResult
        {
            public bool IsSucess { get; set; }

            /// <summary>
            /// Der Server hat die Anmeldung nur wegen eines abweichend geschriebenen Benutzernamens abgelehnt;
            /// ErrorMessage enthält dann den Text dazu.
            /// </summary>
            public bool SuccessButInvariantUsername { get; set; }

            public string ErrorMessage { get; set; }

            public Exception ResultException { get; set; }
        }

        private readonly ATConnectionInformationServiceClientCache m_serverInfoCache;
        private readonly Func<object> m_callContextSetter;
        private readonly Action<object> m_callContextClearer;

        internal ATClientConnectorUcSsoConnectingServerCheck(ATConnectionInformationServiceClientCache a_serverInfoCache, Func<object> a_callContextSetter, Action<object> a_callContextClearer)
        {
            m_serverInfoCache = a_serverInfoCache;
            m_callContextSetter = a_callContextSetter;
            m_callContextClearer = a_callContextClearer;
            TrafficShapingIndicator = new ATClientConnectorTrafficShapingIndicator(a_serverInfoCache);
        }

        internal ATClientConnectorTrafficShapingIndicator TrafficShapingIndicator { get; private set; }

        /// <summary>
        /// Meldet sich mit den Login-Daten testweise am Server an und trennt die Verbindung wieder.
        /// </summary>
        internal TryConnectToServerResult TryConnectToServer(string a_serverAddress, ATClientLoginData a_loginData, ATServerLiveInfo a_serverLiveInfo)
        {
            var result = new TryConnectToServerResult();
            AtlasCltLog.Connection.TRACE("Teste Anmeldung am Server {0} (LoginData: {1}, LiveInfo: {2})", new object[] { a_serverAddress, a_loginData, a_serverLiveInfo });
            try
            {
                var callbackObject = ATClientBaseCallbackDispatcher.Create(typeof(TContract), null);
                using (var connector = new ConnectorAuthentication<TContract>(new ATServerAddressData(a_serverAddress), a_loginData, callbackObject, m_callContextSetter, m_callContextClearer, true, m_serverInfoCache))
                {
                    var openResult = connector.Open();
                    result.IsSucess = openResult.State == ATConnectionState.Connected;
                    result.ResultException = openResult.InternalException;
                    if (result.IsSucess)
                        connector.Close(String.Empty, true);
                }
            }
            catch (Exception ex)
            {
                result.IsSucess = false;
                result.ResultException = ex;
            }

            result.SuccessButInvariantUsername = result.ResultException is ATClientConnectorAuthenticationFailedInvariantUsernameException;
            result.ErrorMessage = result.ResultException != null ? result.ResultException.Message : String.Empty;
            AtlasCltLog.Connection.TRACE("Anmeldung am Server {0}: {1} {2}", new object[] { a_serverAddress, result.IsSucess, result.ErrorMessage });
            return result;
        }

        /// <summary>
        /// Prüft die Server der Reihe nach mit den Login-Daten; der erste, an dem die Anmeldung gelingt, wird geliefert.
        /// </summary>
        internal bool AutoCheckServers(ATClientLoginData a_loginData, IEnumerable<ServerWorkItem> a_servers, out ServerWorkItem a_serverWorkItem)
        {
            foreach (var server in a_servers.ToList())
            {
                if (TryConnectToServer(server.DiscoveryResult.Address, a_loginData, null).IsSucess)
                {
                    a_serverWorkItem = server;
                    return true;
                }
            }
            a_serverWorkItem = null;
            return false;
        }

        /// <summary>
        /// Sucht die Server (Serversuche und zuletzt gefundene Server), ermittelt ihre Serverinformationen und
        /// trägt alle bzw. die verfügbaren Server in den Kontext ein. Die internen verfügbaren Server werden
        /// danach mit den Login-Daten geprüft; a_serverWorkItem ist der erste, an dem die Anmeldung gelingt.
        /// </summary>
        internal void CheckAutoGetServerInfosAndCheckWithLoginData(ATUcSsoConnectionContext a_context, ATClientLoginData a_loginData, out ServerWorkItem a_serverWorkItem)
        {
            var tasks = a_context.ServerDiscovery.GetFindServerTasks(a_loginData.UcUsername);
            tasks.Add(ATServerDiscoveryServiceStore.FindAndGetServersAsync());

            var servers = new List<ServerWorkItem>();
            foreach (var task in tasks)
            {
                try
                {
                    foreach (var item in task.Result)
                    {
                        if (servers.Any(a_server => String.Equals(a_server.DiscoveryResult.Address, item.Address, StringComparison.OrdinalIgnoreCase)))
                            continue;
                        servers.Add(new ServerWorkItem { DiscoveryResult = item, ServerInfo = m_serverInfoCache.GetServerData(item.OriginalAddress) });
                    }
                }
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.WARNING(ex);
                }
            }

            a_context.AllServerInfos = servers;
            a_context.AllAvailableServerInfos = servers.Where(a_server => a_server.ServerInfo != null && a_server.ServerInfo.ServerInfoState.HasFlag(ATServerInfoStateFlags.IsActive)).ToList();
            AtlasCltLog.Connection.TRACE("Gefundene Server: {0}, verfügbar: {1}", new object[] { a_context.AllServerInfos.Count, a_context.AllAvailableServerInfos.Count });

            var internalServers = a_context.AllAvailableServerInfos.Where(a_server => a_server.DiscoveryResult.AccessType != ATServerDiscoveryAccessType.External);
            AutoCheckServers(a_loginData, internalServers, out a_serverWorkItem);
        }

        /// <summary>
        /// Startet die Serversuche im Hintergrund und speichert die gefundenen Server für spätere Verbindungen.
        /// </summary>
        internal void StartServerDiscoveryAsync(IATServerDiscoveryUiSupport a_serverDiscovery)
        {
            a_serverDiscovery.FindServerAsync(true, String.Empty).ContinueWith(a_task =>
            {
                if (a_task.IsFaulted)
                {
                    AtlasCltLog.Connection.WARNING(a_task.Exception);
                    return;
                }
                ATServerDiscoveryServiceStore.Save(a_task.Result.Select(a_item => Tuple.Create(a_item, m_serverInfoCache.GetServerData(a_item.OriginalAddress))).ToList());
            }, TaskScheduler.Default);
        }
    }
}
