/*
 * Holds an IP address, port and protocol fixed at construction. The parameterless constructor
 * gives IPAddress.None, port 0 and an empty protocol.
 */
using System.Net;

namespace CALBEREL.Atlas.VDir
{
    public class VDIPBindingInfo
    {
        public VDIPBindingInfo()
        {
            Address = IPAddress.None;
            Port = 0;
            Protocol = string.Empty;
        }

        public VDIPBindingInfo(IPAddress a_address, long a_port, string a_protocol)
        {
            Address = a_address;
            Port = a_port;
            Protocol = a_protocol;
        }

        public IPAddress Address { get; private set; }

        public long Port { get; private set; }

        public string Protocol { get; private set; }
    }
}
