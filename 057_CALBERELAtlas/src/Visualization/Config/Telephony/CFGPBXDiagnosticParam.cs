/*
 * Carries the outcome of a diagnostic call for one PBX: the name, type and status text from the
 * constructor, plus restart and running flags that start false and are set later. ToString shows
 * only the PBX name.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Contains infos for the result of a diagnostic call
    /// </summary>
    [DataContract]
    public class CFGPBXDiagnosticParam : ATVisualParamObject
    {
        /// <summary>
        /// Hold the names of the PbxName and StatusDescription properties as text.
        /// </summary>
        public const string ParamPBXName = "PbxName";
        public const string ParamStatusDescription = "StatusDescription";

        public CFGPBXDiagnosticParam(string pbxname, ATTPBXType pbxType, string statusDescription)
        {
            PbxName = pbxname;
            PbxType = pbxType;
            StatusDescription = statusDescription;
        }

        [DataMember]
        public string PbxName { get; set; }

        [DataMember]
        public ATTPBXType PbxType { get; set; }

        [DataMember]
        public Boolean RestartPBX { get; set; }

        [DataMember]
        public Boolean ActionRunning { get; set; }


        [DataMember]
        public string StatusDescription { get; set; }


        public override string ToString()
        {
            return PbxName;
        }


    }
}
