using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using CALBEREL.Atlas.Telephony.SoftphoneXmlLib;
using System.Xml.Schema;

namespace CALBEREL.Atlas.Telephony.SoftphoneXmlLib
{
    #region Enums

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.calberel.de")]
    public enum ConfigurationType
    {
        UNKNOWN,

        MUTE,

        SPEAKER,

        VIDEO,

        FMCDEVICETYPES,

        ENABLED,

        SLAVE,

        KEEPALIVE,

        // Names of the later interface version, used by the softphone base (101).
        AudioLocalMute,

        VideoTransmission,

        SupportedSoftphoneTypes,

        DeviceSlave,

        AudioLocalIce,

        ServerAlive,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.calberel.de")]
    public enum Action
    {
        UNKNOWN,

        GET_INITIAL_SDP,

        SET_INITIAL_SDP,

        GET_SDP,

        SET_SDP,

        SET_AS_CONNECTED,

        SET_AS_DISCONNECTED,

        CANCEL,

        SET_MUTE,

        SET_SPEAKER,

        EARLY_INITIAL_SDP,

        // Names of the later interface version, used by the softphone base (101).
        CreateCall,

        SDPInitOffer,

        SDPOffer,

        SDPAnswer,

        ICECandidates,

        Connected,

        Disconnected,

        Cancel,

        MuteCapture,

        SecondAudioDevice,

        StartMedia,

        DisableMedia,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.calberel.de")]
    public enum DataType
    {
        UNKNOWN,

        SDP,

        STATE,

        BOOL,

        INTEGER,

        // Names of the later interface version, used by the softphone base (101).
        None,

        Sdp,

        Boolean,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.calberel.de")]
    public enum Status
    {
        UNKNOWN,

        SUCCESS,

        ERROR,

        // Names of the later interface version, used by the softphone base (101).
        None,

        OK,

        Success,

        Error,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.calberel.de")]
    public enum ConfigurationStatus
    {
        UNKNOWN,

        ON,

        OFF,

        // Names of the later interface version, used by the softphone base (101).
        ClientSupported,

        ServerSupported,

        Unsupported,
    }

    #endregion Enums

    #region Defines

    public static class Defines
    {
        public static class SoftphoneClass
        {
            public static readonly Guid IceLink = Guid.Parse("E713DBAF-FC2B-4D2C-A4FB-7CD34BD4632B");
        }

        public static class Bool
        {
            public const String True = "true";
            public const String False = "false";
        }

        public static class DataClass
        {
            public const String Event = "event";
            public const String Request = "request";
            public const String Response = "response";
        }

        public static class DataType
        {
            public const String XML = "xml";
        }
    }

    #endregion Defines

    #region Classes

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.calberel.de")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.calberel.de", IsNullable = false)]
    public class InternalOperationData
    {

        private string callIDField;

        private string clientGuidField;

        private DataType typeField;

        private string dataField;

        private Action actionField;

        private Status statusField;

        private string errorMsgField;

        private string[] stunTurnField;

        public InternalOperationData()
        {
            this.dataField = "";
        }

        public string CallID
        {
            get
            {
                return this.callIDField;
            }
            set
            {
                this.callIDField = value;
            }
        }

        public string ClientGuid
        {
            get
            {
                return this.clientGuidField;
            }
            set
            {
                this.clientGuidField = value;
            }
        }

        public DataType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        public string Data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }

        public Action Action
        {
            get
            {
                return this.actionField;
            }
            set
            {
                this.actionField = value;
            }
        }

        public Status Status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        public string ErrorMsg
        {
            get
            {
                return this.errorMsgField;
            }
            set
            {
                this.errorMsgField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("number")]
        public string[] StunTurn
        {
            get
            {
                return this.stunTurnField;
            }
            set
            {
                this.stunTurnField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.calberel.de", AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class InternalConfigurationDataConfiguration {

        private string idField;

        private ConfigurationType typeField;

        private string dataField;

        private bool supportedField;

        private ConfigurationStatus configurationStatusField;

        private Status statusField;

        private string errorMsgField;

        public InternalConfigurationDataConfiguration()
        {
            this.dataField = "";
            this.supportedField = true;
        }

        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }

        public ConfigurationType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        public string Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }

        public bool Supported {
            get {
                return this.supportedField;
            }
            set {
                this.supportedField = value;
            }
        }

        public ConfigurationStatus ConfigurationStatus {
            get {
                return this.configurationStatusField;
            }
            set {
                this.configurationStatusField = value;
            }
        }

        public Status Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        public string ErrorMsg {
            get {
                return this.errorMsgField;
            }
            set {
                this.errorMsgField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.calberel.de")]
    [System.Xml.Serialization.XmlRootAttribute("InternalConfigurationData", Namespace = "http://www.calberel.de", IsNullable = false)]
    public class InternalConfigurationData {

        private InternalConfigurationDataConfiguration[] configurationField;

        private int versionField;

        public InternalConfigurationData()
        {
            this.versionField = 0;
        }

        [System.Xml.Serialization.XmlElementAttribute("configuration")]
        public InternalConfigurationDataConfiguration[] configuration {
            get {
                return this.configurationField;
            }
            set {
                this.configurationField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(Form=XmlSchemaForm.Qualified)]
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }

    #endregion Classes
}
