/*
 * Stores discovered server addresses in the current user's registry and reads them back as
 * discovery results. FindAndGetServersAsync runs Read on a thread-pool task, and Read turns each
 * stored binding string into a result item marked FromLastSearch. Save takes discovery results
 * paired with their server info and writes only when some result came from a source other than
 * Setup or FromLastSearch. When it writes, it stores one internal binding per server that has
 * info, plus an external binding when that server reports an external address. Read and Save catch
 * and log every exception, so callers get an empty result or no write instead of a throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection.Discovery
{
    public static class ATServerDiscoveryServiceStore
    {
        public static Task<IEnumerable<ATServerDiscoveryResultItem>> FindAndGetServersAsync()
        {
            // Read catches its own exceptions, so this task completes with an empty array rather
            // than faulting when the registry cannot be read.
            return Task.Run<IEnumerable<ATServerDiscoveryResultItem>>(() => Read());
        }

        internal static IEnumerable<ATServerDiscoveryResultItem> Read()
        {
            try
            {
                // The empty array is the default when the value is missing, which ends in an empty
                // result list.
                string[] serverList = ATRegistryHelper.ReadCurrentUser<string[]>("Software\\CALBEREL\\UCSingleSignOn\\Discovery", "ServerList", new string[0], ATClientConnectionDefines.RegistryView);
                return CreateServerDiscoveryResultItems(serverList);
            }
            catch (Exception a_ex)
            {
                AtlasCltLog.Connection.ERROR(a_ex, null, ATLogLevel.Error);
            }
            // Reached only after a failure has been logged.
            return new ATServerDiscoveryResultItem[0];
        }

        internal static void Save(IEnumerable<Tuple<ATServerDiscoveryResultItem, ATServerInfo>> a_allServers)
        {
            try
            {
                // A null list, or a list made only of Setup and FromLastSearch items, is left as
                // stored. Writing needs at least one item from another source.
                if (!ShouldSave(a_allServers))
                {
                    AtlasCltLog.Connection.TRACE("Keine neuen Server vorhanden! Speichern nicht notwendig.", null, ATLogEventType.Auto);
                    return;
                }
                AtlasCltLog.Connection.TRACE("Serverliste wird gespeichert.", null, ATLogEventType.Auto);
                string[] serverList = CreateServerList(a_allServers);
                ATRegistryHelper.WriteCurrentUser("Software\\CALBEREL\\UCSingleSignOn\\Discovery", "ServerList", serverList, ATClientConnectionDefines.RegistryView, Microsoft.Win32.RegistryValueKind.Unknown);
            }
            catch (Exception a_ex)
            {
                AtlasCltLog.Connection.ERROR(a_ex, null, ATLogLevel.Error);
            }
        }

        private static string[] CreateServerList(IEnumerable<Tuple<ATServerDiscoveryResultItem, ATServerInfo>> a_allServers)
        {
            List<string> serverList = new List<string>();
            foreach (Tuple<ATServerDiscoveryResultItem, ATServerInfo> server in a_allServers)
            {
                ATServerDiscoveryResultItem resultItem = server.Item1;
                ATServerInfo serverInfo = server.Item2;
                // Only entries paired with server info are written; the others are dropped from
                // the stored list.
                if (serverInfo == null)
                {
                    continue;
                }
                // Each kept server adds its original address as an internal binding, and a second,
                // external binding when ExternalAddress is set. For example, two servers where
                // only one has an external address produce three strings.
                serverList.Add(ATServerBindingInfoBuilder.CreateBindingInformationInternal(resultItem.OriginalAddress.ToString()));
                if (!string.IsNullOrEmpty(serverInfo.ExternalAddress))
                {
                    serverList.Add(ATServerBindingInfoBuilder.CreateBindingInformationExternal(serverInfo.ExternalAddress));
                }
            }
            return serverList.ToArray();
        }

        private static IEnumerable<ATServerDiscoveryResultItem> CreateServerDiscoveryResultItems(IEnumerable<string> a_servers)
        {
            var items = new List<ATServerDiscoveryResultItem>();
            foreach (string server in a_servers)
            {
                ATServerBindingInfoBuilder.CreateAddressFromBindingInformation(server, out string address, out ATServerDiscoveryAccessType accessType);
                // Entries with no address, or with exactly ":0", are skipped before any URI
                // parsing.
                if (string.IsNullOrEmpty(address) || address == ":0")
                {
                    continue;
                }
                // A failure on one entry is logged with its raw and extracted text, and the loop
                // goes on to the next. Addresses that TryToCreateUri rejects are skipped without a
                // log.
                try
                {
                    if (ATServerAddressHelper.TryToCreateUri(address, out Uri uri))
                    {
                        items.Add(new ATServerDiscoveryResultItem
                        {
                            AccessType = accessType,
                            OriginalAddress = uri,
                            Source = ATServerDiscoverySource.FromLastSearch
                        });
                    }
                }
                catch (Exception ex)
                {
                    AtlasCltLog.Connection.ERROR("Es ist beim Erstellen der DiscoveryResults beim Server: {0} Adresse: {1} folgender Fehler aufgetreten: {2}. ", new object[] { server, address, ex }, ATLogLevel.Error);
                }
            }
            return items.ToArray();
        }

        private static bool ShouldSave(IEnumerable<Tuple<ATServerDiscoveryResultItem, ATServerInfo>> a_allServers)
        {
            if (a_allServers == null)
            {
                return false;
            }
            foreach (Tuple<ATServerDiscoveryResultItem, ATServerInfo> server in a_allServers)
            {
                ATServerDiscoverySource source = server.Item1.Source;
                // Returns true on the first item from any other source; an empty list falls
                // through to false.
                if (source != ATServerDiscoverySource.Setup && source != ATServerDiscoverySource.FromLastSearch)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
