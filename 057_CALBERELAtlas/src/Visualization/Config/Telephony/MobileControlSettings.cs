/*
 * Defines the serializable types for mobile control configuration. A parameter object holds mobile
 * PBX records keyed by string, and each record carries certificate expiration days, a guid and a
 * name. Activation settings come with their mode enums and defaults, and a device record holds a
 * state and normalized text fields. Only the parameter object refers to another type here, through
 * its dictionary. The enums are data contracts, so values are exchanged by member name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    #region CFGMobileControlConfigurationParam

    [DataContract]
    public class CFGMobileControlConfigurationParam : ATVisualParamObject
    {
        /// <summary>
        /// A null argument is replaced with an empty dictionary, so MobilePBXList is non-null after
        /// construction. A non-null argument is stored as the same instance, not copied.
        /// </summary>
        public CFGMobileControlConfigurationParam(Dictionary<string, CFGMobileControlConfigurationParam_MobilePBX> mobilePbxList)
        {
            if (mobilePbxList != null)
                MobilePBXList = mobilePbxList;
            else
                MobilePBXList = new Dictionary<string, CFGMobileControlConfigurationParam_MobilePBX>();
        }

        [DataMember]
        public Dictionary<string, CFGMobileControlConfigurationParam_MobilePBX> MobilePBXList { get; private set; }

        /// <returns>Name of the parameter object type.</returns>
        public override string ToString()
        {
            return "CFGMobileControlConfigurationParam";
        }
    }

    #endregion

    #region CFGMobileControlConfigurationParam_MobilePBX

    [DataContract]
    public class CFGMobileControlConfigurationParam_MobilePBX : IExtensibleDataObject
    {
        /// <summary>
        /// Stores the arguments unchecked. The private setters keep them fixed afterwards, except
        /// during deserialization.
        /// </summary>
        public CFGMobileControlConfigurationParam_MobilePBX(int certExpirationDays, string guid, string name)
        {
            CertExpirationDays = certExpirationDays;
            Guid = guid;
            Name = name;
        }

        [DataMember]
        public int CertExpirationDays { get; private set; }

        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string Guid { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    #endregion

    #region CFGMobileControlConfigurationActionParam_ActivationSettings

    [DataContract]
    public class CFGMobileControlConfigurationActionParam_ActivationSettings : IExtensibleDataObject
    {
        /// <summary>
        /// Defaults for a new activation: New mode, client download on, automatic e-mail and
        /// password with empty strings, 30 expiration days and forced TAN renewal. The serializer
        /// does not run this constructor, so deserialized objects take their values from the data.
        /// </summary>
        public CFGMobileControlConfigurationActionParam_ActivationSettings()
        {
            ActivationMode = ActivationModes.New;
            ClientDownload = true;
            EMail = String.Empty;
            EMailMode = EMailModes.Auto;
            ExpirationDays = 30;
            ForceRenewTAN = true;
            Password = String.Empty;
            PasswordMode = PasswordModes.Auto;
        }

        #region Public Enums
        [DataContract]
        public enum ActivationModes
        {
            [EnumMember]
            Auto,
            [EnumMember]
            New,
            [EnumMember]
            Update
        }

        [DataContract]
        public enum EMailModes
        {
            [EnumMember]
            Auto,
            [EnumMember]
            Manual
        }

        [DataContract]
        public enum PasswordModes
        {
            [EnumMember]
            Auto,
            [EnumMember]
            Manual
        }
        #endregion

        #region Public Properties
        [DataMember]
        public ActivationModes ActivationMode { get; set; }

        [DataMember]
        public bool ClientDownload { get; set; }

        [DataMember]
        public string EMail { get; set; }

        [DataMember]
        public EMailModes EMailMode { get; set; }

        [DataMember]
        public int ExpirationDays { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public bool ForceRenewTAN { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public PasswordModes PasswordMode { get; set; }
        #endregion
    }

    #endregion

    #region CFGMobileControlDevice

    [DataContract]
    public class CFGMobileControlDevice : ATVisualParamObject
    {
        #region Private Members
        /// <summary>
        /// These private fields are what gets serialized. Deserialization writes them directly,
        /// bypassing the trimming setters below.
        /// </summary>
        [DataMember]
        private string info;

        [DataMember]
        private string lastDeviceModelType;

        [DataMember]
        private string lastDeviceOSVer;

        [DataMember]
        private string stateVerbose;

        [DataMember]
        private string tan;
        #endregion

        #region Constructors

        /// <summary>
        /// Passing null through each setter makes all five text fields start as String.Empty rather
        /// than null.
        /// </summary>
        public CFGMobileControlDevice()
        {
            this.Info = null;
            this.LastDeviceModelType = null;
            this.LastDeviceOSVer = null;
            this.State = States.Unknown;
            this.StateVerbose = null;
            this.TAN = null;
        }

        #endregion

        #region Public Enums
        [DataContract]
        public enum States
        {
            [EnumMember]
            Active,
            [EnumMember]
            Expired,
            [EnumMember]
            Inactive,
            [EnumMember]
            Locked,
            [EnumMember]
            WaitForActivation,
            [EnumMember]
            Unknown,
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Null becomes String.Empty and any other value is trimmed, so "  abc " is stored as
        /// "abc". The other text properties of this class follow the same rule.
        /// </summary>
        public string Info
        {
            get => info;
            set
            {
                if (value == null)
                    this.info = String.Empty;
                else
                    this.info = value.Trim();
            }
        }

        public string LastDeviceModelType
        {
            get => lastDeviceModelType;
            set
            {
                if (value == null)
                    lastDeviceModelType = String.Empty;
                else
                    lastDeviceModelType = value.Trim();
            }
        }

        public string LastDeviceOSVer
        {
            get => lastDeviceOSVer;
            set
            {
                if (value == null)
                    lastDeviceOSVer = String.Empty;
                else
                    lastDeviceOSVer = value.Trim();
            }
        }
        /// <summary>
        /// State is serialized through its auto-property, while the text values go through the
        /// private fields.
        /// </summary>
        [DataMember]
        public States State { get; set; }

        public string StateVerbose
        {
            get => stateVerbose;
            set
            {
                if (value == null)
                    this.stateVerbose = String.Empty;
                else
                    this.stateVerbose = value.Trim();
            }
        }

        public string TAN
        {
            get => tan;
            set
            {
                if (value == null)
                    tan = String.Empty;
                else
                    tan = value.Trim();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns Info, which is String.Empty rather than null for a device created by the
        /// constructor.
        /// </summary>
        public override string ToString()
        {
            return this.Info;
        }
        #endregion
    }
    #endregion
}
