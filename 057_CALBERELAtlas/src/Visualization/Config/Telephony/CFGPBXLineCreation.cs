/*
 * Carries one PBX line-creation request and its state: the PBX name, TAPI flag, call number
 * regions as a DataSet, dial parameters and line settings, the chosen action, and the fields for
 * adding, modifying or removing call number regions. Most properties are backed by private fields
 * marked as data members, so those values are serialized even where the property itself is not
 * marked. ToString turns the action and PBX name into resource text.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Contains infos for PBX lines creation
    /// </summary>
    [DataContract]
    public class CFGPBXLineCreation : ATVisualParamObject
    {
        #region Public member
        /// <summary>
        /// Hold the names of the backing fields for PbxName, StatusDescription and
        /// CallNumberRegions.
        /// </summary>
        public const string ParamPBXName = "m_pbxname";
        public const string ParamStatusDescription = "m_statusDescription";
        public const string ParamCallNumberRegions = "m_callNumberRegions";



        /// <summary>
        /// The members have no explicit values, so an Action that was never set is
        /// AddModifyCallNumberRegion, the first member.
        /// </summary>
        [DataContract]
        public enum enAction
        {
            [EnumMember]
            AddModifyCallNumberRegion,
            [EnumMember]
            RemoveCallNumberRegions,
            [EnumMember]
            CreateLines,
            [EnumMember]
            CreateLinesTerminate,
            [EnumMember]
            GetStatus
        }
        #endregion


        /// <summary>
        /// The caller's DataSet and dictionaries are stored as given and replace the empty
        /// ListDictionary instances from the field initializers, so passing null leaves
        /// DialParameters or LineSettings null.
        /// </summary>
        public CFGPBXLineCreation(string a_pbxname, bool a_tapi, string a_statusDescription, DataSet a_callNumberRegions, ListDictionary a_dialParameters, ListDictionary a_lineSettings)
        {
            m_pbxname = a_pbxname;
            m_statusDescription = a_statusDescription;
            m_callNumberRegions = a_callNumberRegions;
            m_dialParameters = a_dialParameters;
            m_lineSettings = a_lineSettings;
            m_tapi = a_tapi;
            // The dial parameter guid is not part of this chain and keeps its default of null.
            AddModifyCallNumberRegionFirstValue = AddModifyCallNumberRegionLastValue = AddModifyCallNumberRegionLineSettingGuid = AddModifyCallNumberRegionObjectID = null;
            RemoveCallNumberRegionObjectIDs = null;
        }
        public CFGPBXLineCreation.enAction Action { get { return m_action; } set { m_action = value; } }
        /// <summary>
        /// IsTAPI, DialParameters and LineSettings have no setter, so only the constructor sets
        /// them.
        /// </summary>
        public Boolean IsTAPI { get { return m_tapi; } }

        public String PbxName { get { return m_pbxname; } set { m_pbxname = value; } }
        public ListDictionary DialParameters { get { return m_dialParameters; } }
        public ListDictionary LineSettings { get { return m_lineSettings; } }
        public DataSet CallNumberRegions { get { return m_callNumberRegions; } set { m_callNumberRegions = value; } }

        public Boolean ActionRunning { get { return m_actionRunning; } set { m_actionRunning = value; } }

        [DataMember]
        public String AddModifyCallNumberRegionObjectID { get; set; }

        [DataMember]
        public String AddModifyCallNumberRegionFirstValue { get; set; }

        [DataMember]
        public String AddModifyCallNumberRegionLastValue { get; set; }

        [DataMember]
        public String AddModifyCallNumberRegionLineSettingGuid { get; set; }

        [DataMember]
        public String AddModifyCallNumberRegionDialParmGuid { get; set; }

        [DataMember]
        public System.Collections.Generic.List<String> RemoveCallNumberRegionObjectIDs { get; set; }

        public String StatusDescription { get { return m_statusDescription; } set { m_statusDescription = value; } }


        public override string ToString()
        {
            switch (Action)
            {
                case enAction.AddModifyCallNumberRegion: return ResX.Ids_CFGPBXLineCreation_AddModifyCallNumberRegion(PbxName);
                case enAction.CreateLines: return ResX.Ids_CFGPBXLineCreation_CreateLines(PbxName);
                case enAction.CreateLinesTerminate: return ResX.Ids_CFGPBXLineCreation_CreateLinesTerminate(PbxName);
                case enAction.RemoveCallNumberRegions: return ResX.Ids_CFGPBXLineCreation_RemoveCallNumberRegions(PbxName);
            }
            // GetStatus has no text here, so ToString returns null for it.
            return null;
        }

        #region Private member
        [DataMember]
        private String m_pbxname;

        [DataMember]
        private Boolean m_actionRunning;

        [DataMember]
        private String m_statusDescription;

        [DataMember]
        private DataSet m_callNumberRegions;

        [DataMember]
        private enAction m_action;

        [DataMember]
        private Boolean m_tapi;

        [DataMember]
        private ListDictionary m_dialParameters = new ListDictionary();

        [DataMember]
        private ListDictionary m_lineSettings = new ListDictionary();
        #endregion
    }
}
