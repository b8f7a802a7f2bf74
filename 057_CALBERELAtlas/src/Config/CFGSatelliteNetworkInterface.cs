/*
 * A serializable pair of a network interface name and its IPv4 address.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config
{
    [DataContract]
    public class CFGSatelliteNetworkInterface : Visualization.ATVisualParamObject
    {

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string IpV4 { get; set; }

        public override string ToString()
        {
            return Name + " (" + IpV4 + ")";
        }
    }
}
