/*
 * Finds servers through service connection points and splits each point's binding strings into an
 * internal and an external address. Every non-empty address becomes a result item. The async entry
 * point runs this on the thread pool and then keeps only the servers the discovery filter accepts.
 * Any exception from finding or filtering is logged as a warning and yields an empty result rather
 * than a faulted task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Connection.Discovery
{
    public static class ATServerDiscoveryServiceByAd
    {
        public static Task<IEnumerable<ATServerDiscoveryResultItem>> FindAndGetServersAsync(ATConnectionInformationServiceClientCache a_connectionInfo)
        {
            return Task.Run<IEnumerable<ATServerDiscoveryResultItem>>(() =>
            {
                try
                {
                    IEnumerable<ATServerDiscoveryResultItem> servers = FindAndGetServers();
                    return ATServerDiscoveryFilterHelper.GetOnlyPublishedServers(servers, a_connectionInfo);
                }
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.WARNING(ex);
                    return new ATServerDiscoveryResultItem[0];
                }
            });
        }

        private static IEnumerable<ATServerDiscoveryResultItem> FindAndGetServers()
        {
            List<ATServerDiscoveryResultItem> result = new List<ATServerDiscoveryResultItem>();
            List<ATServiceConnectionPoint> connectionPoints = ATUcServiceConnectionPointManager.FindConnectionPoints();
            foreach (ATServiceConnectionPoint connectionPoint in connectionPoints)
            {
                string internalAddress, externalAddress;
                // Entries with neither prefix are ignored here, and a repeated prefix keeps only
                // its last address.
                ATServerBindingInfoBuilder.CreateAddressFromBindingInformation(connectionPoint.SvcBindings, out internalAddress, out externalAddress);
                // A point can give zero, one or two items: internal first, then external. Both are
                // tagged as coming from a service connection point.
                if (!string.IsNullOrEmpty(internalAddress))
                {
                    result.Add(new ATServerDiscoveryResultItem
                    {
                        AccessType = ATServerDiscoveryAccessType.Internal,
                        OriginalAddress = ATServerAddressHelper.CreateUri(internalAddress),
                        Source = ATServerDiscoverySource.ServiceConnectionPoint
                    });
                }
                if (!string.IsNullOrEmpty(externalAddress))
                {
                    result.Add(new ATServerDiscoveryResultItem
                    {
                        AccessType = ATServerDiscoveryAccessType.External,
                        OriginalAddress = ATServerAddressHelper.CreateUri(externalAddress),
                        Source = ATServerDiscoverySource.ServiceConnectionPoint
                    });
                }
            }
            return result.ToArray();
        }
    }
}
