/*
 * Turns a server's live state, read from a shared server-information cache, into online checks and
 * waits. Each method builds the server URI from the address and asks the cache; the class keeps no
 * state of its own. A Red state means the client should hold off. GetWaitForServerOnlineTimeSpan
 * only reports how long to wait. WaitForServerOnline blocks and polls until the state is Green or
 * Unknown, the caller cancels, or an unrecognised state appears.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Threading;

namespace CALBEREL.Atlas.Connection
{
    internal class ATClientConnectorTrafficShapingIndicator
    {
        #region members

        private readonly ATConnectionInformationServiceClientCache m_serverInfoCache;

        #endregion

        #region ctor

        internal ATClientConnectorTrafficShapingIndicator(ATConnectionInformationServiceClientCache a_serverInfoCache)
        {
            m_serverInfoCache = a_serverInfoCache;
        }

        #endregion

        #region methods

        /// <summary>
        /// Returns zero for every state except Red, including Unknown. For Red, a WaitTimeInSeconds
        /// of 45 gives 45 seconds; a value of 0 falls back to the configured reconnect interval.
        /// </summary>
        internal TimeSpan GetWaitForServerOnlineTimeSpan(ATServerAddressData a_serverLoginData, out ATServerLiveInfo a_serverLiveInfo)
        {
            TimeSpan t;
            var serverUri = ATServerAddressHelper.CreateUri(a_serverLoginData.ServerAddress);

            a_serverLiveInfo = m_serverInfoCache.GetServerLiveInfo(serverUri);
            AtlasCltLog.Connection.TRACE("Server Live Info: '{0}' of server '{1}'", new object[] { a_serverLiveInfo, serverUri }, ATLogEventType.Auto);

            if (a_serverLiveInfo.LiveState == ATServerLiveState.Red)
            {
                var timeSpan = a_serverLiveInfo.WaitTimeInSeconds != 0
                    ? TimeSpan.FromSeconds(a_serverLiveInfo.WaitTimeInSeconds)
                    : ATClientConnectionConfiguration.GetReconnectTimeIntervall();

                t = timeSpan;
            }
            else
            {
                t = TimeSpan.Zero;
            }

            return t;
        }

        /// <summary>
        /// a_isCancel is read through the reference once per second during a Red wait; setting the
        /// referenced variable ends the wait with false. a_serverLiveInfo holds the last info read
        /// from the cache.
        /// </summary>
        internal bool WaitForServerOnline(
            ATServerAddressData a_serverLoginData,
             ref bool a_isCancel,
            out ATServerLiveInfo a_serverLiveInfo)
        {
            var isGreen = false;
            a_serverLiveInfo = null;
            var serverUri = ATServerAddressHelper.CreateUri(a_serverLoginData.ServerAddress);
            do
            {
                var liveInfo = m_serverInfoCache.GetServerLiveInfo(serverUri);
                a_serverLiveInfo = liveInfo;
                AtlasCltLog.Connection.TRACE("Server Live Info: '{0}' of server '{1}'", new object[] { liveInfo, serverUri }, ATLogEventType.Auto);
                switch (liveInfo.LiveState)
                {
                    case ATServerLiveState.Green:
                    // Unknown counts as online here, unlike in the IsServerOnline overloads, which
                    // accept only Green.
                    case ATServerLiveState.Unknown:
                        isGreen = true;
                        break;

                    case ATServerLiveState.Red:
                        // With a zero wait time, Red falls back to the keep-alive interval, not
                        // the reconnect interval used by GetWaitForServerOnlineTimeSpan.
                        var timeSpan = liveInfo.WaitTimeInSeconds != 0
                            ? TimeSpan.FromSeconds(liveInfo.WaitTimeInSeconds)
                            : ATClientConnectionConfiguration.GetKeepAliveTimeIntervall();

                        // The count starts at 1 with a strict comparison, so there is one fewer
                        // sleep than whole seconds. A 5-second span sleeps 4 times and 2.5 seconds
                        // sleeps twice; a span of 1 second or less re-polls the cache at once.
                        for (int i = 1; i < timeSpan.TotalSeconds; i++)
                        {
                            if (a_isCancel)
                            {
                                return false;
                            }

                            Thread.Sleep(1000);
                        }

                        break;

                    // Any other state leaves the method; isGreen is still false here, so this
                    // returns false.
                    default:
                        return isGreen;
                }
            }
            while (!isGreen);
            return isGreen;
        }

        internal bool IsServerOnline(ATServerAddressData a_serverLoginData)
        {
            return IsServerOnline(a_serverLoginData, out _);
        }

        /// <summary>
        /// Only Green counts as online; Unknown and Red both give false.
        /// </summary>
        internal bool IsServerOnline(ATServerAddressData a_serverLoginData, out ATServerLiveInfo a_serverLiveInfo)
        {
            var serverUri = ATServerAddressHelper.CreateUri(a_serverLoginData.ServerAddress);
            a_serverLiveInfo = m_serverInfoCache.GetServerLiveInfo(serverUri);
            return a_serverLiveInfo.LiveState == ATServerLiveState.Green;
        }

        internal bool IsServerOnline(string a_serverAddress)
        {
            var serverUri = ATServerAddressHelper.CreateUri(a_serverAddress);
            var liveInfo = m_serverInfoCache.GetServerLiveInfo(serverUri);
            return liveInfo.LiveState == ATServerLiveState.Green;
        }

        #endregion
    }
}
