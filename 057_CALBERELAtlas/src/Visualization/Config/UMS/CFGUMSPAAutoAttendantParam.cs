/*
 * Holds the editable settings of an auto attendant together with the choice lists offered for
 * them. The constructor routes almost every value through the property setters, which turn null
 * into an empty string, an empty dictionary or the empty-guid string and trim text. As a result,
 * those properties do not return null after construction. The four *Formatted properties build
 * display lists from the raw dictionaries through FormatList: each list starts with a select
 * entry, and the date, filter and time lists end with separator, add and edit entries.
 * AddChangeListener registers the parameter names declared at the top of the class.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
    [DataContract]
    public class CFGUMSPAAutoAttendantParam : CFGUMSPAAutoAttendant
    {
        public const String ParamAudioFormat = "AudioFormat";
        public const String ParamDescription = "Description";
        public const String ParamEMailList = "EMailList";
        public const String ParamEMailNotificationIfCallTransfer = "EMailNotificationIfCallTransfer";
        public const String ParamEMailNotificationIfEmptyVoicemail = "EMailNotificationIfEmptyVoicemail";
        public const String ParamLanguage = "Language";
        public const String ParamMaxVoicemailDuration = "MaxVoicemailDuration";
        public const String ParamName = "Name";
        public const String ParamPhoneNumber = "PhoneNumber";
        public const String ParamRuleList = "RuleList";
        public const String ParamSenderEmail = "SenderEmail";
        public const String ParamSuppressIfRecordNotActive = "SuppressIfRecordNotActive";
        public const String ParamUserGuid = "UserGuid";

        /// <summary>
        /// The backing fields carry DataMember instead of their properties, so data-contract
        /// serialization reads and writes the fields directly and the null and trim handling in the
        /// setters is not applied on that path.
        /// </summary>
        [DataMember]
        private Dictionary<String, CFGUMSPAVisualObject> availableDates;
        [DataMember]
        private Dictionary<String, CFGUMSPAVisualObject> availableFilters;
        [DataMember]
        private Dictionary<String, CFGUMSPAVisualObject> availableTimes;
        [DataMember]
        private String eMailList;
        [DataMember]
        private String language;
        [DataMember]
        private String publicSenderEmail;
        [DataMember]
        private String senderEmail;
        [DataMember]
        private String userConfigGroup;
        [DataMember]
        private String userGuid;
        [DataMember]
        private String userName;

        /// <summary>
        /// Null audio-format and language collections become empty ones; non-null arguments are
        /// stored as the same references. The remaining assignments pass null to the normalizing
        /// setters, so AvailableDates ends up as an empty dictionary, EMailList as an empty string
        /// and UserGuid as the empty-guid string, while RuleList, an auto property, stays null.
        /// </summary>
        public CFGUMSPAAutoAttendantParam(Int32 audioFormat, List<DictionaryEntry> availableAudioFormats, Dictionary<String, String> availableLanguages)
        {
            this.AudioFormat = audioFormat;
            if (availableAudioFormats == null)
            {
                this.AvailableAudioFormats = new List<DictionaryEntry>();
            }
            else
            {
                this.AvailableAudioFormats = availableAudioFormats;
            }
            this.AvailableDates = null;
            this.AvailableFilters = null;
            if (availableLanguages == null)
            {
                this.AvailableLanguages = new Dictionary<String, String>();
            }
            else
            {
                this.AvailableLanguages = availableLanguages;
            }
            this.AvailableTimes = null;
            this.AvailableWorkflows = new Dictionary<String, CFGUMSPAVisualObject>();
            this.EMailList = null;
            this.EMailNotificationIfCallTransfer = true;
            this.EMailNotificationIfEmptyVoicemail = true;
            this.Language = null;
            // The default is 300; the auto property accepts any Int32 without a range check.
            this.MaxVoicemailDuration = 300;
            this.PublicSenderEmail = null;
            // PublicSenderEmail must be assigned before SenderEmail, because the SenderEmail
            // setter compares against the PublicSenderEmail value current at that moment.
            this.SenderEmail = null;
            this.RuleList = null;
            this.SuppressIfRecordNotActive = false;
            this.UserConfigGroup = null;
            this.UserGuid = null;
            this.UserName = null;
        }

        [DataMember]
        public Int32 AudioFormat { get; set; }
        [DataMember]
        public List<DictionaryEntry> AvailableAudioFormats { get; private set; }
        /// <summary>
        /// Assigning null installs a new empty dictionary, so FormatList can always read Values
        /// from it. A non-null dictionary is kept as the same instance, so later changes by the
        /// caller show through.
        /// </summary>
        public Dictionary<String, CFGUMSPAVisualObject> AvailableDates
        {
            get { return availableDates; }
            set
            {
                if (value == null)
                {
                    this.availableDates = new Dictionary<String, CFGUMSPAVisualObject>();
                }
                else
                {
                    this.availableDates = value;
                }
            }
        }
        public Dictionary<String, CFGUMSPAVisualObject> AvailableDatesFormatted
        {
            get
            {
                // The select row is named "*", the dates follow sorted by name, and the separator,
                // add and edit rows take their names from the two resource strings.
                return FormatList(AvailableDates, "*", ResX.Ids_UMSPARuleListAddDate, ResX.Ids_UMSPARuleListEditDate);
            }
        }
        public Dictionary<String, CFGUMSPAVisualObject> AvailableFilters
        {
            get { return availableFilters; }
            set
            {
                if (value == null)
                {
                    this.availableFilters = new Dictionary<String, CFGUMSPAVisualObject>();
                }
                else
                {
                    this.availableFilters = value;
                }
            }
        }
        public Dictionary<String, CFGUMSPAVisualObject> AvailableFiltersFormatted
        {
            get
            {
                return FormatList(AvailableFilters, "*", ResX.Ids_UMSPARuleListAddFilter, ResX.Ids_UMSPARuleListEditFilter);
            }
        }
        [DataMember]
        public Dictionary<String, String> AvailableLanguages { get; private set; }
        public Dictionary<String, CFGUMSPAVisualObject> AvailableTimes
        {
            get { return availableTimes; }
            set
            {
                if (value == null)
                {
                    this.availableTimes = new Dictionary<String, CFGUMSPAVisualObject>();
                }
                else
                {
                    this.availableTimes = value;
                }
            }
        }
        public Dictionary<String, CFGUMSPAVisualObject> AvailableTimesFormatted
        {
            get
            {
                return FormatList(AvailableTimes, "*", ResX.Ids_UMSPARuleListAddTime, ResX.Ids_UMSPARuleListEditTime);
            }
        }
        [DataMember]
        public Dictionary<String, CFGUMSPAVisualObject> AvailableWorkflows { get; private set; }
        public Dictionary<String, CFGUMSPAVisualObject> AvailableWorkflowsFormatted
        {
            get
            {
                // Workflows get a select row named by the ResX select string and no separator, add
                // or edit rows, because listAddInfo is null.
                return FormatList(AvailableWorkflows, ResX.Ids_UMSPARuleListPleaseSelect, null, null);
            }
        }
        public String EMailList
        {
            get { return eMailList; }
            set
            {
                if (value == null)
                {
                    this.eMailList = String.Empty;
                }
                else
                {
                    // All spaces are removed first, then leading and trailing commas and
                    // semicolons; separators inside the list stay. Example: " a ; b;" becomes
                    // "a;b". Tabs and other whitespace are not removed.
                    this.eMailList = value.Replace(" ", String.Empty).Trim(new[] { ',', ';' });
                }
            }
        }
        [DataMember]
        public Boolean EMailNotificationIfCallTransfer { get; set; }
        [DataMember]
        public Boolean EMailNotificationIfEmptyVoicemail { get; set; }
        public String Language
        {
            get { return language; }
            set
            {
                if (value == null)
                {
                    this.language = String.Empty;
                }
                else
                {
                    this.language = value.Trim();
                }
            }
        }
        [DataMember]
        public Int32 MaxVoicemailDuration { get; set; }
        /// <summary>
        /// Changing this value later does not clear a SenderEmail that is already stored.
        /// </summary>
        public String PublicSenderEmail
        {
            get { return publicSenderEmail; }
            set
            {
                if (value == null)
                {
                    this.publicSenderEmail = String.Empty;
                }
                else
                {
                    this.publicSenderEmail = value.Trim();
                }
            }
        }
        public String SenderEmail
        {
            get { return senderEmail; }
            set
            {
                // A value that, once trimmed, equals PublicSenderEmail ignoring case is stored as
                // empty, as is null. Example: with PublicSenderEmail "Info", assigning " INFO "
                // stores "", while " Sales " stores "Sales".
                if ((value == null) || (value.Trim().Equals(PublicSenderEmail, StringComparison.InvariantCultureIgnoreCase)))
                {
                    this.senderEmail = String.Empty;
                }
                else
                {
                    this.senderEmail = value.Trim();
                }
            }
        }
        [DataMember]
        public DataSet RuleList { get; set; }
        [DataMember]
        public Boolean SuppressIfRecordNotActive { get; set; }
        public String UserConfigGroup
        {
            get { return userConfigGroup; }
            set
            {
                if (value == null)
                {
                    this.userConfigGroup = String.Empty;
                }
                else
                {
                    this.userConfigGroup = value.Trim();
                }
            }
        }
        public String UserGuid
        {
            get { return userGuid; }
            set
            {
                // Null, empty or whitespace-only input becomes the empty-guid string. Any other
                // value is stored as given, without the trimming the other string setters apply.
                if ((value == null) || (value.Trim().Equals(String.Empty)))
                {
                    this.userGuid = ATGuid.EmptyGuid().ToString();
                }
                else
                {
                    this.userGuid = value;
                }
            }
        }
        public String UserName
        {
            get { return userName; }
            set
            {
                if (value == null)
                {
                    this.userName = String.Empty;
                }
                else
                {
                    this.userName = value.Trim();
                }
            }
        }

        public void AddChangeListener()
        {
            // Registers one listener named "CFGUMSPAAutoAttendantParamChanged" with all thirteen
            // Param constants. A parameter left out of this array is not passed to the listener.
            base.AddChangeListener(new ATVisualParamChangeListener("CFGUMSPAAutoAttendantParamChanged", new[] { ParamAudioFormat, ParamDescription, ParamEMailList, ParamEMailNotificationIfCallTransfer, ParamEMailNotificationIfEmptyVoicemail, ParamLanguage, ParamMaxVoicemailDuration, ParamName, ParamPhoneNumber, ParamRuleList, ParamSenderEmail, ParamSuppressIfRecordNotActive, ParamUserGuid }));
        }
        /// <summary>
        /// Returns a new dictionary and only reads the source. Entries are added as follows: first
        /// a select row keyed by the empty-guid string and named listSelectInfo, then every source
        /// value ordered by Name and keyed by its Guid, and finally, only when listAddInfo is not
        /// null, the "[sep]", "[add]" and "[edit]" rows.
        /// </summary>
        private Dictionary<String, CFGUMSPAVisualObject> FormatList(Dictionary<String, CFGUMSPAVisualObject> list, String listSelectInfo, String listAddInfo, String listEditInfo)
        {
            Dictionary<String, CFGUMSPAVisualObject> formattedList = new Dictionary<String, CFGUMSPAVisualObject>();
            formattedList.Add(ATGuid.EmptyGuid().ToString(), new CFGUMSPAVisualObject("", "", ATGuid.EmptyGuid().ToString(), listSelectInfo));
            // Sorting uses the values' Name with the default comparer; the source keys are ignored
            // and each item's Guid becomes the new key.
            var sortedList = list.Values.OrderBy(t => t.Name);
            foreach (var item in sortedList)
            {
                // Items are copied into new objects, so editing the result leaves the source
                // untouched. Dictionary.Add throws ArgumentException on a repeated key, which
                // happens when two items share a Guid or a Guid equals the empty-guid key or a
                // marker key.
                formattedList.Add(item.Guid, new CFGUMSPAVisualObject(item.Category, item.Description, item.Guid, item.Name));
            }
            // listEditInfo is used only in this branch. Example: items "B" (guid g2) and "A" (guid
            // g1) with the date arguments give the keys empty-guid, g1, g2, [sep], [add], [edit].
            if (listAddInfo != null)
            {
                formattedList.Add("[sep]", new CFGUMSPAVisualObject("", "", "[sep]", ""));
                formattedList.Add("[add]", new CFGUMSPAVisualObject("", "", "[add]", listAddInfo));
                formattedList.Add("[edit]", new CFGUMSPAVisualObject("", "", "[edit]", listEditInfo));
            }
            return formattedList;
        }
    }
}
