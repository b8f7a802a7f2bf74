using System.Runtime.Serialization;
using CALBEREL.Atlas.Visualization.Config.Telephony;

namespace CALBEREL.Atlas.Visualization.Config
{
    /// <summary>
    ///  Integrity check result
    /// </summary>
    [DataContract]
    public class CFGConnectivityCheckResult : ATVisualParamObject
    {

        #region Constructors
        /// <summary>
        /// Parameterless constructor for serialization; Message stays null.
        /// </summary>
        public CFGConnectivityCheckResult()
        {
        }

        public CFGConnectivityCheckResult(string a_message)
        {
            Message = a_message;
        }


        /// <summary>
        /// Carries a corrected PBX configuration together with the check message.
        /// </summary>
        public CFGConnectivityCheckResult(string a_message, CFGPBXParam a_pbxParam) : this(a_message)
        {
            CfgPbxParam = a_pbxParam;
        }
        #endregion

        #region Properties (public)

        /// <summary>
        ///  The message from the integrity check
        /// </summary>
        [DataMember]
        public string Message { get; set; }


        /// <summary>
        /// The fixed config data
        /// </summary>
        [DataMember]
        public CFGPBXParam CfgPbxParam { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// <returns>A string that represents the current object.</returns>
        /// </summary>
        public override string ToString()
        {
            // Returns null when no message was set.
            return Message;
        }

        #endregion

    }
}
