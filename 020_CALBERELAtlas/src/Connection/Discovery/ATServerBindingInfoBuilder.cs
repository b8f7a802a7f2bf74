/*
 * Converts server addresses to and from binding strings tagged with "Internal:" or "External:".
 * The Create methods only put a prefix in front of the address. The two parse methods undo this
 * through TryGetValue, so a string built here parses back to the same address and access type.
 * Strings without a prefix are kept as they are and reported as Unknown.
 */
using System.Collections.Generic;

namespace CALBEREL.Atlas.Connection.Discovery
{
    public class ATServerBindingInfoBuilder
    {
        public const string BindingInfoInternalPrefix = "Internal:";
        public const string BindingInfoExternalPrefix = "External:";

        /// <summary>
        /// Returns two entries, internal first, even when either address is empty; for example
        /// ("a", "b") gives ["Internal:a", "External:b"].
        /// </summary>
        public static string[] CreateBindingInformation(string a_internalAddress, string a_externalAddress)
        {
            List<string> bindingInfos = new List<string>
            {
                BindingInfoInternalPrefix + a_internalAddress,
                BindingInfoExternalPrefix + a_externalAddress
            };
            return bindingInfos.ToArray();
        }

        public static string CreateBindingInformation(string a_address, ATServerDiscoveryAccessType a_accessType)
        {
            if (a_accessType == ATServerDiscoveryAccessType.Internal)
            {
                return CreateBindingInformationInternal(a_address);
            }
            if (a_accessType == ATServerDiscoveryAccessType.External)
            {
                return CreateBindingInformationExternal(a_address);
            }
            // Unknown, or any other access type, leaves the address without a prefix, and the
            // single-string parser reads that back as Unknown.
            return a_address;
        }

        public static string CreateBindingInformationInternal(string a_internalAddress)
        {
            return BindingInfoInternalPrefix + a_internalAddress;
        }

        public static string CreateBindingInformationExternal(string a_externalAddress)
        {
            return BindingInfoExternalPrefix + a_externalAddress;
        }

        /// <summary>
        /// Both outputs start empty and stay empty when no entry carries that prefix. When several
        /// entries carry the same prefix, the last one wins. A null array throws at the foreach.
        /// </summary>
        public static void CreateAddressFromBindingInformation(string[] a_bindingInformations, out string a_internalAddress, out string a_externalAddress)
        {
            a_internalAddress = string.Empty;
            a_externalAddress = string.Empty;
            foreach (string bindingInfo in a_bindingInformations)
            {
                string value;
                if (TryGetValue(BindingInfoExternalPrefix, bindingInfo, out value))
                {
                    a_externalAddress = value;
                }
                if (TryGetValue(BindingInfoInternalPrefix, bindingInfo, out value))
                {
                    a_internalAddress = value;
                }
            }
        }

        /// <summary>
        /// External is tested before Internal. An entry with neither prefix comes back unchanged as
        /// Unknown; for example "srv01" gives ("srv01", Unknown).
        /// </summary>
        public static void CreateAddressFromBindingInformation(string a_bindingInformation, out string a_address, out ATServerDiscoveryAccessType a_accessType)
        {
            string value;
            if (TryGetValue(BindingInfoExternalPrefix, a_bindingInformation, out value))
            {
                a_address = value;
                a_accessType = ATServerDiscoveryAccessType.External;
                return;
            }
            if (TryGetValue(BindingInfoInternalPrefix, a_bindingInformation, out value))
            {
                a_address = value;
                a_accessType = ATServerDiscoveryAccessType.Internal;
                return;
            }
            a_address = a_bindingInformation;
            a_accessType = ATServerDiscoveryAccessType.Unknown;
        }

        private static bool TryGetValue(string a_prefix, string a_bindingInfo, out string a_value)
        {
            a_value = string.Empty;
            // A prefix with nothing after it does not match, so "Internal:" alone fails and is
            // treated as having no prefix. "External:host:443" yields "host:443".
            if (a_bindingInfo.StartsWith(a_prefix) && a_bindingInfo.Length > a_prefix.Length)
            {
                a_value = a_bindingInfo.Substring(a_prefix.Length);
                return true;
            }
            return false;
        }
    }
}
