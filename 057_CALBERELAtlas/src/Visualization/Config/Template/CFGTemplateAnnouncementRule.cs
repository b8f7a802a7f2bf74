/*
 * Holds the settings of an announcement-rule template: DTMF and routing flags, the active template
 * id, how many own announcements a user may have, and lists of rules, announcements, workflows,
 * dates, times, filters and appointment states. Setters normalise input: null dictionaries become
 * empty ones, a blank template id becomes the empty GUID string, and the announcement count is
 * clamped to 0 through 9. Each *Formatted property builds a fresh display dictionary through
 * FormatList. AddChangeListener registers the parameter names watched for this class and for
 * CFGTemplateBase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.ExtensionMethods.String;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Visualization.Config.UMS;

namespace CALBEREL.Atlas.Visualization.Config.Template
{
    [DataContract]
    public class CFGTemplateAnnouncementRule : CFGTemplateBase
	{
        #region Constructor

        /// <summary>
        /// Assigning null through the setters gives ActiveAnnouncementTemplate the empty GUID
        /// string and the four Available dictionaries empty instances. AnnouncementList and
        /// RuleList are plain properties and stay null.
        /// </summary>
        public CFGTemplateAnnouncementRule()
		{
            ActiveAnnouncementTemplate = null;
            AllowCentralDtmfDestinations = false;
            AllowPersonalDTMF = true;
            AllowUserToActivateRouting = false;
            AllowUserToManageOwnRouting = false;
            AnnouncementList = null;
            AppointmentStatusList = new List<CFGTemplateAnnouncementRuleAppointmentStatus>();
            AvailableAppointmentStatus = null;
            AvailableDates = null;
            AvailableFilters = null;
            AvailableTimes = null;
            AvailableWorkflows = new Dictionary<string, CFGUMSPAVisualObject>();
            // Starts at 3, which is inside the 0 to 9 range the property setter enforces.
            NumberOwnAnnouncements = 3;
            RuleList = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds two listeners. The first is named after this class and lists its own parameters;
        /// AnnouncementList and RuleList appear as literals because they have no Param constant.
        /// The second is named CFGTemplateBase and watches only Function.
        /// </summary>
        public void AddChangeListener()
        {
            AddChangeListener(new ATVisualParamChangeListener("CFGTemplateAnnouncementRule", new[]
            {
                ParamActiveAnnouncementTemplate,
                ParamAllowCentralDtmfDestinations,
                ParamAllowPersonalDTMF,
                ParamAllowUserToActivateRouting,
                ParamAllowUserToManageOwnRouting,
                ParamDescription,
                ParamName,
                ParamNumberOwnAnnouncements,
                "AnnouncementList",
                "RuleList"
            }));
            AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase", new[]
            {
                ParamFunction
            }));
        }

	    /// <summary>
	    /// Builds a display dictionary in three steps. First it adds an entry keyed by the empty
	    /// GUID string, with listSelectInfo as its name. Next it adds a copy of each item, ordered
	    /// by Name and keyed by its Guid. Last, only when listAddInfo is not null, it adds [sep],
	    /// [add] and [edit] entries, the last named listEditInfo. Dictionary.Add throws
	    /// ArgumentException if two items share a Guid or an item's Guid equals the empty GUID
	    /// string. For example, items B and A plus add text are added as empty GUID, A, B, [sep],
	    /// [add], [edit].
	    /// </summary>
	    private Dictionary<string, CFGUMSPAVisualObject> FormatList(Dictionary<string, CFGUMSPAVisualObject> list, string listSelectInfo, string listAddInfo = null, string listEditInfo = null)
	    {
	        var output = new Dictionary<string, CFGUMSPAVisualObject>();
	        output.Add(ATGuid.EmptyGuid().ToString(), new CFGUMSPAVisualObject(string.Empty, string.Empty, ATGuid.EmptyGuid().ToString(), listSelectInfo));
	        foreach (var item in list.Values.OrderBy(t => t.Name))
	        {
                output.Add(item.Guid, new CFGUMSPAVisualObject(item.Category, item.Description, item.Guid, item.Name));
	        }
	        // Only the add text decides whether the trailing entries appear; listEditInfo may be
	        // null and is used as given.
	        if (listAddInfo != null)
	        {
                output.Add("[sep]", new CFGUMSPAVisualObject(string.Empty, string.Empty, "[sep]", string.Empty));
                output.Add("[add]", new CFGUMSPAVisualObject(string.Empty, string.Empty, "[add]", listAddInfo));
                output.Add("[edit]", new CFGUMSPAVisualObject(string.Empty, string.Empty, "[edit]", listEditInfo));
            }
	        return output;
	    }

	    public override string ToString()
        {
            return ResX.Ids_Settings_TemplateAnnouncementRule;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Parameter names that AddChangeListener passes to its listener; each equals the name of
        /// the property it stands for.
        /// </summary>
        public const string ParamActiveAnnouncementTemplate = "ActiveAnnouncementTemplate";
        public const string ParamAllowCentralDtmfDestinations = "AllowCentralDtmfDestinations";
        public const string ParamAllowPersonalDTMF = "AllowPersonalDTMF";
        public const string ParamAllowUserToActivateRouting = "AllowUserToActivateRouting";
        public const string ParamAllowUserToManageOwnRouting = "AllowUserToManageOwnRouting";
        public const string ParamNumberOwnAnnouncements = "NumberOwnAnnouncements";

        /// <summary>
        /// The backing fields, not the wrapping properties, are the serialized members, so
        /// deserialization bypasses the setters' normalisation.
        /// </summary>
        [DataMember]
		private string activeAnnouncementTemplate;
        [DataMember]
	    private Dictionary<string, CFGUMSPAVisualObject> availableAppointmentStatus;
        [DataMember]
	    private Dictionary<string, CFGUMSPAVisualObject> availableDates;
        [DataMember]
	    private Dictionary<string, CFGUMSPAVisualObject> availableFilters;
        [DataMember]
	    private Dictionary<string, CFGUMSPAVisualObject> availableTimes;
        [DataMember]
	    private int numberOwnAnnouncements;

        #endregion

        #region Properties

        public string ActiveAnnouncementTemplate
        {
            get
            {
                return activeAnnouncementTemplate;
            }
            set
            {
                // Null, empty or whitespace-only input is stored as the empty GUID string; any
                // other value is stored untrimmed.
                if (value == null || value.Trim().Equals(string.Empty))
                {
                    activeAnnouncementTemplate = ATGuid.EmptyGuid().ToString();
                    return;
                }

                activeAnnouncementTemplate = value;
            }
        }
        [DataMember]
        public bool AllowCentralDtmfDestinations { get; set; }
        [DataMember]
        public bool AllowPersonalDTMF { get; set; }
        [DataMember]
        public bool AllowUserToActivateRouting { get; set; }
        [DataMember]
        public bool AllowUserToManageOwnRouting { get; set; }
        [DataMember]
        public DataSet AnnouncementList { get; set; }
        [DataMember]
        public List<CFGTemplateAnnouncementRuleAppointmentStatus> AppointmentStatusList { get; private set; }
        /// <summary>
        /// Null is replaced by an empty dictionary, so after construction this getter never returns
        /// null. AvailableDates, AvailableFilters and AvailableTimes follow the same rule.
        /// </summary>
        public Dictionary<string, CFGUMSPAVisualObject> AvailableAppointmentStatus
        {
            get
            {
                return availableAppointmentStatus;
            }
            set
            {
                if (value == null)
                {
                    availableAppointmentStatus = new Dictionary<string, CFGUMSPAVisualObject>();
                    return;
                }

                availableAppointmentStatus = value;
            }
        }
        /// <summary>
        /// Computed on each read and not serialized. It uses '*' as the select text and the
        /// appointment-status add and edit texts.
        /// </summary>
        public Dictionary<string, CFGUMSPAVisualObject> AvailableAppointmentStatusFormatted
        {
            get
            {
                return this.FormatList(this.AvailableAppointmentStatus, "*", ResX.Ids_UMSPARuleListAddAppointmentStatus, ResX.Ids_UMSPARuleListEditAppointmentStatus);
            }
        }
        public Dictionary<string, CFGUMSPAVisualObject> AvailableDates
        {
            get
            {
                return availableDates;
            }
            set
            {
                if (value == null)
                {
                    availableDates = new Dictionary<string, CFGUMSPAVisualObject>();
                    return;
                }

                availableDates = value;
            }
        }
        public Dictionary<string, CFGUMSPAVisualObject> AvailableDatesFormatted
        {
            get
            {
                return this.FormatList(this.AvailableDates, "*", ResX.Ids_UMSPARuleListAddDate, ResX.Ids_UMSPARuleListEditDate);
            }
        }
        public Dictionary<string, CFGUMSPAVisualObject> AvailableFilters
        {
            get
            {
                return availableFilters;
            }
            set
            {
                if (value == null)
                {
                    availableFilters = new Dictionary<string, CFGUMSPAVisualObject>();
                    return;
                }

                availableFilters = value;
            }
        }
        public Dictionary<string, CFGUMSPAVisualObject> AvailableFiltersFormatted
        {
            get
            {
                return this.FormatList(this.AvailableFilters, "*", ResX.Ids_UMSPARuleListAddFilter, ResX.Ids_UMSPARuleListEditFilter);
            }
        }
        public Dictionary<string, CFGUMSPAVisualObject> AvailableTimes
        {
            get
            {
                return availableTimes;
            }
            set
            {
                if (value == null)
                {
                    availableTimes = new Dictionary<string, CFGUMSPAVisualObject>();
                    return;
                }

                availableTimes = value;
            }
        }
        public Dictionary<string, CFGUMSPAVisualObject> AvailableTimesFormatted
        {
            get
            {
                return this.FormatList(this.AvailableTimes, "*", ResX.Ids_UMSPARuleListAddTime, ResX.Ids_UMSPARuleListEditTime);
            }
        }
        [DataMember]
        public Dictionary<string, CFGUMSPAVisualObject> AvailableWorkflows { get; private set; }
        /// <summary>
        /// No add text is passed, so the result holds only the select entry and the workflows,
        /// without [sep], [add] or [edit].
        /// </summary>
        public Dictionary<string, CFGUMSPAVisualObject> AvailableWorkflowsFormatted
        {
            get
            {
                return this.FormatList(this.AvailableWorkflows, ResX.Ids_UMSPARuleListPleaseSelect);
            }
        }
        /// <summary>
        /// Clamps to 0 through 9: setting -3 stores 0, 12 stores 9 and 5 stores 5.
        /// </summary>
        public int NumberOwnAnnouncements
        {
            get
            {
                return numberOwnAnnouncements;
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }

                if (value > 9)
                {
                    value = 9;
                }
                numberOwnAnnouncements = value;
            }
        }
        [DataMember]
        public DataSet RuleList { get; set; }

	    #endregion
	}
}
