using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Config {
    /// <summary>
    /// Enforced client log state of a user and when it last changed.
    /// </summary>
    [DataContract]
    public class EnforcedClientLogUserStatus {
        [DataMember]
        public EnforcedClientLogUserState State { get; set; }

        [DataMember]
        public DateTime StatusChanged { get; set; }
    }
}
