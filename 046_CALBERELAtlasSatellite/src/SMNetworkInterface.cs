/*
 * Carries one network interface's name with its IPv4 and IPv6 addresses as a data contract.
 * SMSatelliteInfoXcc keeps a sequence of these.
 */
namespace CALBEREL.Atlas.Satellite
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class SMNetworkInterface : IExtensibleDataObject
    {
        private ExtensionDataObject m_extensionData;

        [DataMember] public string Name { get; private set; }

        [DataMember] public string IpV4 { get; private set; }

        [DataMember] public string IpV6 { get; private set; }

        public ExtensionDataObject ExtensionData
        {
            get { return m_extensionData; }
            set { m_extensionData = value; }
        }

        public SMNetworkInterface(string a_name, string a_ipV4, string a_ipV6 = "")
        {
            Name = a_name;
            IpV4 = a_ipV4;
            IpV6 = a_ipV6;
        }

        public override string ToString()
        {
            return "Name: " + Name + Environment.NewLine +
                   "IpV4: " + IpV4 + " - IpV6: " + IpV6;
        }
    }
}
