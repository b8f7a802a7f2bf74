/*
 * FMC configuration options: a Standalone flag set from the optional constructor argument and a
 * SipPreviewEnabled flag that starts false; ToString shows Standalone only.
 */
using System.Runtime.Serialization;

using CALBEREL.Atlas.StunTurn;

using Newtonsoft.Json;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGFMCConfigurationParam_Options : IExtensibleDataObject
    {
        public CFGFMCConfigurationParam_Options(bool standalone = false)
        {
            Standalone = standalone;
        }

        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember] public bool Standalone { get; set; }
        [DataMember] public bool SipPreviewEnabled { get; set; }

        public override string ToString()
        {
            return "Standalone = " + Standalone;
        }
    }
}
