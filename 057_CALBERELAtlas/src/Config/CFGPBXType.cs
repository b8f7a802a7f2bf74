/*
 * A value type naming a PBX type, with four serialized flags.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config {
    [DataContract]
    public struct CFGPBXType
    {

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool IsFreeSwitch { get; set; }

        [DataMember]
        public bool IsFreeSwitchGateway { get; set; }

        [DataMember]
        public bool IsMXP { get; set; }

        [DataMember]
        public bool IsTapi { get; set; }

        public override string ToString() {
            // A default instance has a null Name, which prints as an empty string.
            return this.Name ?? "";
        }
    }
}
