/*
 * Holds the result of an MXP proxy check: the host address and port, error and warning flags, the
 * reported PBX assembly version, and a result text.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using System.Resources;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGPBXMXPCheckProxyParam : ATVisualParamObject
    {
        /**
         *  Constructor
         */
        public CFGPBXMXPCheckProxyParam()
        {
            // Strings start empty and not null, so callers can display them without checking for
            // null.
            HostIPAddress = string.Empty;
            IsError = false;
            IsWarning = false;
            MXPPbxAssemblyVersion = string.Empty;
            // Port 0 stands for no port set until a check fills it in.
            Port = 0;
            Result = string.Empty;
        }
        #region properties

        [DataMember]
        public string HostIPAddress { get; set; }

        [DataMember]
        public bool IsError { get; set; }

        [DataMember]
        public bool IsWarning { get; set; }

        [DataMember]
        public string MXPPbxAssemblyVersion { get; set; }

        [DataMember]
        public int Port { get; set; }

        [DataMember]
        public string Result { get; set; }


        #endregion

        public override string ToString()
        {
            // Returns the class name and not the check result, so the Result text must be read
            // from its own property.
            return "CFGPBXMXPCheckProxyParam";
        }
    }
}
