/*
 * Holds the configuration of one line: name, DID address, computer, active flag, and guid
 * references to its PBX, dial parameter and line setting. It also holds the lists those references
 * are chosen from and an extended-settings DataSet. An instance is either a full configuration
 * from the long constructor or an error carrier from the one-argument constructor. Guid references
 * are kept as strings and parsed back into ATGuid on every read, and AddChangeListener hands the
 * field-name constants to the base listener.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGLineParam : CFGBaseDirectoryObjectWithDCObjectInfo, IATVisualParamObjectExtendedSettings
    {
        public const string ParamName = "m_name";
        public const string ParamAddressDID = "m_addressDID";
        /// <summary>
        /// These three name the string guid fields, not the ATGuid properties built on them.
        /// </summary>
        public const string ParamPBX = "m_pbxGuid";
        public const string ParamDialParam = "m_dialParamGuid";
        public const string ParamLineSetting = "m_lineSettingGuid";
        public const string ParamComputer = "m_computer";
        public const string ParamActive = "m_active";

        [DataMember] private string m_name;
        [DataMember] private string m_addressDID;
        [DataMember] private ATGuid m_guid;
        [DataMember] private string m_pbxGuid;
        [DataMember] private string m_dialParamGuid;
        [DataMember] private string m_lineSettingGuid;
        /// <summary>
        /// The initializer sets true for instances built by either constructor. Deserialization
        /// bypasses initializers and takes the value from the data.
        /// </summary>
        [DataMember] private bool m_pbxEnabled = true;
        [DataMember] private string m_computer;
        [DataMember] private bool m_active;
        [DataMember] private ListDictionary m_dialParamList;
        [DataMember] private ListDictionary m_lineSettingList;
        [DataMember] private ArrayList m_pbxList;
        [DataMember] private System.DateTime m_modifyTimeStamp;
        [DataMember] public string ErrorMessage { get; private set; }

        /// <summary>
        /// Builds an error-only instance. Every field except ErrorMessage keeps its default, so
        /// Name, the lists, the guid strings and ExtendedSettings are null.
        /// </summary>
        public CFGLineParam(string errorMessage)
        {
            this.ErrorMessage = errorMessage;
        }

        public CFGLineParam(ATGuid a_guid, string a_name, System.DateTime a_modifyTimeStamp, string a_addressDID, ATGuid a_pbxGuid, ATGuid a_dialParamGuid, ATGuid a_lineSettingGuid, String a_computer, Boolean a_active, DataSet a_parameters,
                             ListDictionary a_dialParamList, ArrayList a_pbxList, ListDictionary a_lineSettingList)
        {
            m_guid = a_guid;
            m_name = a_name;
            m_modifyTimeStamp = a_modifyTimeStamp;
            m_addressDID = a_addressDID;
            // The ATGuid arguments are stored through ToString. A full configuration has a null
            // ErrorMessage, which sets it apart from an error instance.
            m_pbxGuid = a_pbxGuid.ToString();
            m_dialParamGuid = a_dialParamGuid.ToString();
            m_computer = a_computer;
            m_dialParamList = a_dialParamList;
            m_pbxList = a_pbxList;
            m_active = a_active;
            m_lineSettingGuid = a_lineSettingGuid.ToString();
            m_lineSettingList = a_lineSettingList;
            this.ErrorMessage = null;
            this.ExtendedSettings = a_parameters;
        }

        public string Name
        {
            get => m_name;
            set => m_name = value;
        }

        public bool Active
        {
            get => m_active;
            set => m_active = value;
        }

        public System.DateTime ModifyTimeStamp => m_modifyTimeStamp;

        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            this.m_modifyTimeStamp = DateTime.SpecifyKind(m_modifyTimeStamp, System.DateTimeKind.Utc);

        }
        #region Dial Param List

        /// <summary>
        /// Returns the list held in the field, not a copy, so changes made by the caller show up in
        /// this object. The same holds for the two getters below.
        /// </summary>
        public ListDictionary GetDialParamList()
        {
            return m_dialParamList;
        }

        public ListDictionary LineSettingList()
        {
            return m_lineSettingList;
        }


        public ArrayList GetPBXList()
        {
            return m_pbxList;
        }

        /// <summary>
        /// Treats each PBX list item as a DictionaryEntry and returns, cast with as, the Value of
        /// the first one whose Key equals guid. A null list, no matching key, or a value of another
        /// type all give null, because FirstOrDefault yields a default entry whose Value is null.
        /// </summary>
        public CFGPBXListEntry GetPBXListEntry(string guid)
        {
            return (m_pbxList?.Cast<DictionaryEntry>()
                .FirstOrDefault(d => d.Key.Equals(guid))
                .Value as CFGPBXListEntry);
        }

        #endregion

        #region NameList

        public string AddressDID
        {
            get => m_addressDID;
            set => m_addressDID = value;
        }

        public bool PbxEnabled
        {
            get => m_pbxEnabled;
            set => m_pbxEnabled = value;
        }

        /// <summary>
        /// Each get builds a fresh ATGuid from the stored string, and each set stores
        /// value.ToString(); the two properties below work the same way.
        /// </summary>
        public ATGuid PbxGuid
        {
            get => new ATGuid(m_pbxGuid);
            set => m_pbxGuid = value.ToString();
        }


        public ATGuid Guid => m_guid;

        public ATGuid LineSettingGuid
        {
            get => new ATGuid(m_lineSettingGuid);
            set => m_lineSettingGuid = value.ToString();
        }

        public ATGuid DialParamGuid
        {
            get => new ATGuid(m_dialParamGuid);
            set => m_dialParamGuid = value.ToString();
        }

        public string Computer
        {
            get => m_computer;
            set => m_computer = value;
        }
        #endregion

        [ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.ExtendedSettings)]
        [DataMember]
        public DataSet ExtendedSettings { get; set; }

        [DataMember]
        public bool ExtendedSettingsModified { get; set; }

        /// <summary>
        /// Watches the seven field names from the Param constants plus ExtendedSettings.
        /// PbxEnabled, the lists and ErrorMessage are not registered.
        /// </summary>
        public void AddChangeListener()
        {
            base.AddChangeListener(new ATVisualParamChangeListener(nameof(CFGLineParam), new string[]
            {
                CFGLineParam.ParamActive,
                CFGLineParam.ParamAddressDID,
                CFGLineParam.ParamComputer,
                CFGLineParam.ParamDialParam,
                CFGLineParam.ParamLineSetting,
                CFGLineParam.ParamName,
                CFGLineParam.ParamPBX,
                "ExtendedSettings"
            }));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
