/*
 * Holds one user's enforced client logging settings: an id, a name, a status, a config group and
 * three switches. Each is a data member, so the data contract serializer carries it, and ToString
 * gives a single-line text form.
 */
using CALBEREL.Atlas.Log;

using System.Globalization;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Config {
    [DataContract]
    public class CFGEnforcedClientLoggingUser : Visualization.ATVisualParamObject {
        [DataMember]
        public ATGuid UserGuid { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public EnforcedClientLogUserStatus Status { get; set; }

        [DataMember]
        public string ConfigGroup { get; set; }

        [DataMember]
        public bool AllowEditLogSettings { get; set; }

        [DataMember]
        public bool EnforceClientLogCommon { get; set; }

        [DataMember]
        public bool EnforceClientLogClientServerCommunication { get; set; }

        public override string ToString() {
            // The status prints as its StatusChanged time in the round-trip "o" format under the
            // invariant culture, then its State, so the text does not change with the machine's
            // culture. Every pair ends with a space, the last one included.
            var res = $"{nameof(CFGEnforcedClientLoggingUser)} " +
                    $"{nameof(this.UserGuid)}: {this.UserGuid} " +
                    $"{nameof(this.Name)}: {this.Name} " +
                    $"{nameof(this.Status)}: {this.Status.StatusChanged.ToString("o", CultureInfo.InvariantCulture)} {this.Status.State} " +
                    $"{nameof(this.ConfigGroup)}: {this.ConfigGroup} " +
                    $"{nameof(this.AllowEditLogSettings)}: {this.AllowEditLogSettings} " +
                    $"{nameof(this.EnforceClientLogCommon)}: {this.EnforceClientLogCommon} " +
                    $"{nameof(this.EnforceClientLogClientServerCommunication)}: {this.EnforceClientLogClientServerCommunication} ";
            return res;
        }
    }
}
