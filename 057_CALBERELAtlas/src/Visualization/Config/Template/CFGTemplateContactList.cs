/*
 * Holds the contact-list template settings. These are flags for default relationships, global
 * assistants and number monitoring after pickup, a default relationship per scope with its mode,
 * and the lists of choices for each scope and for modes. The choice lists arrive through the
 * constructor and can't be replaced afterwards. The other settings start as false, empty strings
 * and Unknown. AddChangeListener registers this class's parameter names, plus Function under
 * CFGTemplateBase.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    [DataContract]
    public class CFGTemplateContactList : CFGTemplateBase
    {
        #region Constructor

        /// <summary>
        /// Each null list argument is swapped for an empty list before it is stored, so the four
        /// list properties are never null after construction. Lists that are not null are stored by
        /// reference, not copied.
        /// </summary>
        public CFGTemplateContactList(List<ATVisualListItem> relationshipsForExternal, List<ATVisualListItem> relationshipsForOtherBranches, List<ATVisualListItem> relationshipsForOwnBranch, List<DictionaryEntry> relationshipModes)
		{
            if (relationshipsForExternal == null)
            {
                relationshipsForExternal = new List<ATVisualListItem>();
            }

            if (relationshipsForOtherBranches == null)
            {
                relationshipsForOtherBranches = new List<ATVisualListItem>();
            }

            if (relationshipsForOwnBranch == null)
            {
                relationshipsForOwnBranch = new List<ATVisualListItem>();
            }

            if (relationshipModes == null)
            {
                relationshipModes = new List<DictionaryEntry>();
            }

            // Whatever lists were passed, the default relationship strings start empty rather than
            // null and the mode starts as Unknown.
            AllowDefaultRelationship = false;
            AllowMyGlobalAssistant = false;
            AllowExternalGlobalAssistant = false;
            DefaultRelationshipForExternal = string.Empty;
            DefaultRelationshipForOtherBranches = string.Empty;
            DefaultRelationshipForOwnBranch = string.Empty;
            DefaultRelationshipMode = ATUserRelationshipMode.Unknown;
		    MonitorNumbersAfterPickup = false;
            RelationshipsForExternal = relationshipsForExternal;
            RelationshipsForOtherBranches = relationshipsForOtherBranches;
            RelationshipsForOwnBranch = relationshipsForOwnBranch;
            RelationshipModes = relationshipModes;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The four list properties are not among the watched names. Only the flags, the three
        /// defaults, the mode, Description and Name are, with Function covered by the second,
        /// CFGTemplateBase listener.
        /// </summary>
        public void AddChangeListener()
        {
            AddChangeListener(new ATVisualParamChangeListener("CFGTemplateContactList", new[]
            {
                ParamAllowDefaultRelationship,
                ParamAllowExternalGlobalAssistant,
                ParamAllowMyGlobalAssistant,
                ParamDefaultRelationshipForExternal,
                ParamDefaultRelationshipForOtherBranches,
                ParamDefaultRelationshipForOwnBranch,
                ParamDefaultRelationshipMode,
                ParamDescription,
                ParamMonitorNumbersAfterPickup,
                ParamName
            }));
            AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase", new[]
            {
                ParamFunction
            }));
        }

        /// <summary>
        /// Returns the contact-list resource string from CALBEREL.Atlas.Config.ResX rather than a
        /// type name.
        /// </summary>
        public override string ToString()
        {
            return CALBEREL.Atlas.Config.ResX.Ids_Settings_TemplateContactList;
        }

        #endregion

        #region Field

        /// <summary>
        /// Each constant equals the name of its property; AddChangeListener passes them as the
        /// watched parameters.
        /// </summary>
        public const string ParamAllowDefaultRelationship = "AllowDefaultRelationship";
        public const string ParamAllowExternalGlobalAssistant = "AllowExternalGlobalAssistant";
        public const string ParamAllowMyGlobalAssistant = "AllowMyGlobalAssistant";
        public const string ParamDefaultRelationshipForExternal = "DefaultRelationshipForExternal";
        public const string ParamDefaultRelationshipForOtherBranches = "DefaultRelationshipForOtherBranches";
        public const string ParamDefaultRelationshipForOwnBranch = "DefaultRelationshipForOwnBranch";
        public const string ParamDefaultRelationshipMode = "DefaultRelationshipMode";
        public const string ParamMonitorNumbersAfterPickup = "MonitorNumbersAfterPickup";

        #endregion

        #region Properties

        [DataMember]
        public bool AllowDefaultRelationship { get; set; }
        [DataMember]
        public bool AllowExternalGlobalAssistant { get; set; }
        [DataMember]
        public bool AllowMyGlobalAssistant { get; set; }
        [DataMember]
        public string DefaultRelationshipForExternal { get; set; }
        [DataMember]
        public string DefaultRelationshipForOtherBranches { get; set; }
        [DataMember]
        public ATUserRelationshipMode DefaultRelationshipMode { get; set; }
        [DataMember]
        public string DefaultRelationshipForOwnBranch { get; set; }
        [DataMember]
        public bool MonitorNumbersAfterPickup { get; set; }
        /// <summary>
        /// Choice lists for the three scopes. Their setters are private, so only the constructor or
        /// deserialization assigns them.
        /// </summary>
        [DataMember]
        public List<ATVisualListItem> RelationshipsForExternal { get; private set; }
        [DataMember]
        public List<ATVisualListItem> RelationshipsForOtherBranches { get; private set; }
        [DataMember]
        public List<ATVisualListItem> RelationshipsForOwnBranch { get; private set; }
        /// <summary>
        /// Mode choices as DictionaryEntry pairs, stored the same way as the relationship lists.
        /// </summary>
        [DataMember]
        public List<DictionaryEntry> RelationshipModes { get; private set; }

        #endregion
    }

}
