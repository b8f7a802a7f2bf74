/*
 * Keeps only the discovered servers whose server data carries the IsDiscoveryAllowed flag, looking
 * each one up through the connection information cache. Items are checked in parallel. An item is
 * dropped, with a trace message, when no data comes back, when the flag is missing or when the
 * lookup throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Connection.Discovery
{
    public static class ATServerDiscoveryFilterHelper
    {
        internal static IEnumerable<ATServerDiscoveryResultItem> GetOnlyPublishedServers(IEnumerable<ATServerDiscoveryResultItem> a_resultItems, ATConnectionInformationServiceClientCache a_connectionInformation)
        {
            List<ATServerDiscoveryResultItem> result = new List<ATServerDiscoveryResultItem>();
            // The bodies run on several threads, so the shared list is filled under a lock. Its
            // order therefore need not follow the input order.
            Parallel.ForEach(a_resultItems, a_item =>
            {
                try
                {
                    ATServerInfo serverInfo = a_connectionInformation.GetServerData(ATServerAddressHelper.CreateUri(a_item.Address));
                    if (serverInfo != null)
                    {
                        if (serverInfo.ServerInfoState.HasFlag(ATServerInfoStateFlags.IsDiscoveryAllowed))
                        {
                            AtlasCltLog.Connection.TRACE("Discovery allowed for: {0}", new object[] { a_item.Address });
                            lock (result)
                            {
                                result.Add(a_item);
                            }
                        }
                        else
                        {
                            AtlasCltLog.Connection.TRACE("No discovery allowed for: {0}", new object[] { a_item.Address });
                        }
                    }
                    else
                    {
                        AtlasCltLog.Connection.TRACE("No server data for: {0}", new object[] { a_item.Address });
                    }
                }
                catch (Exception ex)
                {
                    // A failure for one item is only traced and does not stop the other items.
                    AtlasCltLog.Connection.TRACE(ex);
                }
            });
            return result;
        }
    }
}
