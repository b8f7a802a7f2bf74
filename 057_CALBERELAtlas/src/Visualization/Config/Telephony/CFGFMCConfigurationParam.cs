using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Class for FMC-Configuration parameter object
    /// </summary>
    [DataContract]
    public class CFGFMCConfigurationParam : ATVisualParamObject
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="standalone">if true, softphone options are handled standalone (not linked to fmc)</param>
        public CFGFMCConfigurationParam(Dictionary<string, CFGFMCConfigurationParam_FMCGateway> fmcGateawys, bool standalone = false, bool sipSoftphoneConfigurationEnabled = false)
        {
            // A null gateway map is replaced by an empty dictionary, so FMCGateways is never null
            // after construction.
            if (fmcGateawys != null)
                FMCGateways = fmcGateawys;
            else
                FMCGateways = new Dictionary<string, CFGFMCConfigurationParam_FMCGateway>();
            Options = new CFGFMCConfigurationParam_Options(standalone);
            SipSoftphoneConfigurationEnabled = sipSoftphoneConfigurationEnabled;
        }

        #region Modified-Behaviour
        /// <summary>
        /// "under the hood" serialization causes Deep-Copies of property objects. Therefor the plain cloning process wo./ property "Gateway" does not work anymore.
        /// The Client must call this function after deserialization of the config for setting childrens parent pointer right.
        /// </summary>
        public void AddChangeListener()
        {
            // Must be called after deserialization. Only "Options" is watched, and a new listener
            // is registered on every call.
            base.AddChangeListener(new ATVisualParamChangeListener("CFGFMCConfigurationParam", new string[] { "Options" }));
        }
        #endregion

        #region Properties

        [DataMember]
        public Dictionary<string, CFGFMCConfigurationParam_FMCGateway> FMCGateways { get; private set; }

        [DataMember]
        public CFGFMCConfigurationParam_Options Options { get; private set; }

        /// <summary>
        /// No code in this class sets this property, so it stays false unless deserialization
        /// supplies a value.
        /// </summary>
        [DataMember]
        public bool SoftphoneConfigurationEnabled { get; private set; }

        [DataMember]
        public bool SipSoftphoneConfigurationEnabled { get; private set; }

        #endregion

        #region methods

        public override string ToString()
        {
            return "CFGFMCConfigurationParam";
        }

        #endregion
    }

    /// <summary>
    /// IExtensibleDataObject keeps members that are unknown to this contract version through a
    /// round trip.
    /// </summary>
    [DataContract]
    public class CFGFMCConfigurationParam_FMCGateway : IExtensibleDataObject
    {
        public CFGFMCConfigurationParam_FMCGateway(string guid, string name)
        {
            this.Guid = guid;
            this.Name = name;
        }

        public ExtensionDataObject ExtensionData { get; set; }


        #region Properties

        [DataMember]
        public string Guid { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        #endregion
        #region methods

        /// <summary>
        /// The list text is the gateway name and may be null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
