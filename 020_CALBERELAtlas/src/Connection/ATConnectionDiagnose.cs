using CALBEREL.Atlas.Log;
using System;
using System.Net.Sockets;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Ermittelt nach einem Verbindungsfehler, ob der Server bzw. das Netzwerk erreichbar ist, und liefert
    /// dafür eine aussagekräftigere Exception als der ursprüngliche Fehler.
    /// </summary>
    internal static class ATConnectionDiagnose
    {
        private static readonly TimeSpan s_connectTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Prüft, ob der Server erreichbar ist und seine Serverinformationen liefert.
        /// false: a_exception beschreibt den Fehler.
        /// </summary>
        internal static bool CheckServerInfo(Uri a_serverAddress, out Exception a_exception)
        {
            if (!CheckServerOrNetworkConnectivity(a_serverAddress.ToString(), out a_exception))
                return false;

            using (var serverInfoCache = new ATConnectionInformationServiceClientCache())
            {
                if (serverInfoCache.GetServerData(a_serverAddress) != null)
                    return true;
            }

            a_exception = new ATClientConnectorServerUnavailableException(ResX.Ids_ConnectionServerEndpointNotAvailableObj, (Int32)ATHResultCodeSystem.ConnectionServerUnavailable);
            return false;
        }

        /// <summary>
        /// Prüft, ob der Servername aufgelöst und der Port des Servers über das Netzwerk erreicht werden kann.
        /// a_serverAddress: Servername oder Adresse (ohne Port gilt der Standardport).
        /// false: a_exception beschreibt den Fehler.
        /// </summary>
        internal static bool CheckServerOrNetworkConnectivity(string a_serverAddress, out Exception a_exception)
        {
            a_exception = null;
            try
            {
                var serverUri = ATServerAddressHelper.CreateUri(a_serverAddress);
                using (var client = new TcpClient())
                {
                    var connect = client.BeginConnect(serverUri.Host, serverUri.Port, null, null);
                    if (!connect.AsyncWaitHandle.WaitOne(s_connectTimeout))
                        throw new TimeoutException(serverUri.ToString());
                    client.EndConnect(connect);
                }
                return true;
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.TRACE(ex);
                a_exception = new ATClientConnectorServerUnavailableException(ResX.Ids_ConnectionServerNotAvailableObj, ex, (Int32)ATHResultCodeSystem.ConnectionServerUnavailable);
                return false;
            }
        }
    }
}
