/*
 * Reads server entries from a machine-wide registry value, splits them on ';' or ',' and turns
 * each into a result item tagged with the setup source. Each entry goes through the single-string
 * binding parser. A prefix therefore sets the access type, and a plain entry becomes Unknown.
 * UseServerUrIsOnly reports whether a second registry value asks for only these servers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Connection.Discovery
{
    public static class ATServerDiscoveryServiceBySetup
    {
        private const string RegistryBaseKey = "Software\\CALBEREL\\UCSingleSignOn\\";
        private const string RegistryValueServerUris = "ServerUris";
        private const string RegistryValueServerUrisOnly = "ServerURIsOnly";

        private static readonly char[] s_separator = new char[] { ';', ',' };

        public static Task<IEnumerable<ATServerDiscoveryResultItem>> FindAndGetServersAsync(ATConnectionInformationServiceClientCache a_connectionInfo)
        {
            return Task.Run(() => FindAndGetServers());
        }

        /// <summary>
        /// True only when the flag value is exactly 1 and the server list is non-empty; a missing
        /// flag reads as 0.
        /// </summary>
        public static bool UseServerUrIsOnly()
        {
            int value = ATRegistryHelper.ReadLocalMachine<int>(RegistryBaseKey, RegistryValueServerUrisOnly, 0, ATClientConnectionDefines.RegistryView);
            return value == 1 && !string.IsNullOrEmpty(GetDistributedServerValue());
        }

        private static IEnumerable<ATServerDiscoveryResultItem> FindAndGetServers()
        {
            List<ATServerDiscoveryResultItem> result = new List<ATServerDiscoveryResultItem>();
            try
            {
                string serverValue = GetDistributedServerValue();
                // Empty pieces are dropped, so "Internal:a;;External:b,c" gives three items: a as
                // Internal, b as External and c as Unknown.
                string[] servers = serverValue.Split(s_separator, StringSplitOptions.RemoveEmptyEntries);
                foreach (string server in servers)
                {
                    // The whole entry, including any access-type prefix or port, is passed on so
                    // the binding information parser can read every part of it.
                    AddItem(result, server);
                }
            }
            catch (Exception ex)
            {
                // A failure is only traced, and the items collected before it are still returned.
                AtlasCltLog.Connection.TRACE(ex);
            }
            return result;
        }

        private static string GetDistributedServerValue()
        {
            return ATRegistryHelper.ReadLocalMachine<string>(RegistryBaseKey, RegistryValueServerUris, string.Empty, ATClientConnectionDefines.RegistryView);
        }

        private static void AddItem(List<ATServerDiscoveryResultItem> a_list, string a_bindingInfo)
        {
            string address;
            ATServerDiscoveryAccessType accessType;
            ATServerBindingInfoBuilder.CreateAddressFromBindingInformation(a_bindingInfo, out address, out accessType);
            if (!string.IsNullOrEmpty(address))
            {
                a_list.Add(new ATServerDiscoveryResultItem
                {
                    OriginalAddress = ATServerAddressHelper.CreateUri(address),
                    AccessType = accessType,
                    Source = ATServerDiscoverySource.Setup
                });
            }
        }
    }
}
