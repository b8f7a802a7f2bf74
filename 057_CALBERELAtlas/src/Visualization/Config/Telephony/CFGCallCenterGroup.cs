using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;
using CALBEREL.Atlas.TeamDesk;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// [R]                 = Readonly Parameter
    /// [R]      [C][M8]    = macro expansion ([M8]) in Configs5~
    /// [R][V]   [C][M8]    = macro expansion ([M8]) in Configs6~
    /// </summary>
    [DataContract]
    public class CFGCallCenterGroup : ATVisualParamObject
    {
        #region Constants

        public const string ParamDataProtectionLevel = "DataProtectionLevel";
        public const string ParamDescription = "Description";
        public const string ParamDiscardExistingData = "DiscardExistingData";
        public const string ParamIsActive = "IsActive";
        public const string ParamIsActiveAnalytics = "IsActiveAnalytics";
        public const string ParamIsDirectCallsEnabled = "IsDirectCallsEnabled";
        public const string ParamName = "Name";
        public const string ParamUsers = "Users";

        #endregion

        #region Private Members

        [DataMember]
        private string description;

        [DataMember]
        private string name;

        [DataMember]
        private List<ATVisualListItem> users;

        #endregion

        #region Object Management

        public CFGCallCenterGroup(
            int dataProtectionLevelDefault = 0,
            List<DictionaryEntry> dataProtectionLevels = null,
            bool hasFeatureAnalytics = false,
            bool hasFeatureConference_AnyDevice = false
            )
        {
            // An empty container id marks a group that has not been assigned to a container yet.
            this.ContainerId = Guid.Empty;
            this.DataProtectionLevel = dataProtectionLevelDefault;
            // The current level and the default start out equal, so a new group begins at the
            // default level.
            this.DataProtectionLevelDefault = dataProtectionLevelDefault;
            this.DataProtectionLevels = dataProtectionLevels;
            this.AllExclusions = new List<ATScheduledExclusionDto>();
            this.DaysOfWeek = new Dictionary<string, string>();
            this.Description = null;
            this.DiscardExistingData = false;
            this.ExclusionSounds = new List<CFGCallCenterSoundDto>();
            this.ExitSounds = new List<CFGCallCenterSoundDto>();
            this.ForwardingSounds = new List<CFGCallCenterSoundDto>();
            this.InBusinessSounds = new List<CFGCallCenterSoundDto>();
            this.FallbackSounds = new List<CFGCallCenterSoundDto>();
            this.GreetingSounds = new List<CFGCallCenterSoundDto>();
            this.HasFeatureAnalytics = hasFeatureAnalytics;
            this.HasFeatureConference_AnyDevice = hasFeatureConference_AnyDevice;
            this.IsActive = true;
            this.IsActiveAnalytics = true;
            this.IsDirectCallsEnabled = true;
            this.JingleSounds = new List<CFGCallCenterSoundDto>();
            this.LastModified = DateTime.MinValue;
            this.Name = null;
            this.PostProcessingTimes = new Dictionary<string, string>();
            this.JournalDetailsOptions = new Dictionary<string, string>();
            // Queues and Users start empty here; the Users setter turns null into an empty list,
            // but Queues stays null.
            this.Queues = null;
            this.Strategies = new Dictionary<string, string>();
            // The Users setter replaces null with an empty list, so UsersSorted never hits a null
            // list.
            this.Users = null;
            this.WaitingSounds = new List<CFGCallCenterSoundDto>();
            this.RecordingSounds = new List<CFGCallCenterSoundDto>();
        }

        public CFGCallCenterGroup(
            Dictionary<string, string> strategies,
            Dictionary<string, string> postProcessingTimes,
            Dictionary<string, string> journalDetailsOptions,
            Dictionary<string, string> daysOfWeek,
            int dataProtectionLevelDefault,
            List<DictionaryEntry> dataProtectionLevels,
            List<CFGCallCenterSoundDto> exitSounds,
            List<CFGCallCenterSoundDto> fallbackSounds,
            List<CFGCallCenterSoundDto> greetingSounds,
            List<CFGCallCenterSoundDto> jingleSounds,
            List<CFGCallCenterSoundDto> waitingSounds,
            List<CFGCallCenterSoundDto> forwardingSounds,
            List<CFGCallCenterSoundDto> inBusinessSounds,
            List<CFGCallCenterSoundDto> exclusionSounds,
            List<CFGCallCenterSoundDto> recordingSounds,
            CFGCallCenterQueueDefaultValuesDto queueDefaultValues,
            List<ATScheduledExclusionDto> allExlusions,
            Dictionary<string, string> allQueues,
            List<CFGCallCenterGroup_FMCGateway> gateways,
            bool hasFeatureAnalytics,
            bool hasFeatureConference_AnyDevice)
            : this(
                dataProtectionLevelDefault,
                dataProtectionLevels,
                hasFeatureAnalytics,
                hasFeatureConference_AnyDevice
                  )
        {
            // Each null argument is replaced with an empty collection, so the sorted views and the
            // UI can enumerate without null checks.
            this.Strategies = strategies ?? new Dictionary<string, string>();
            this.PostProcessingTimes = postProcessingTimes ?? new Dictionary<string, string>();
            this.JournalDetailsOptions = journalDetailsOptions ?? new Dictionary<string, string>();
            this.DaysOfWeek = daysOfWeek ?? new Dictionary<string, string>();
            this.ExitSounds = exitSounds ?? new List<CFGCallCenterSoundDto>();
            this.FallbackSounds = fallbackSounds ?? new List<CFGCallCenterSoundDto>();
            this.GreetingSounds = greetingSounds ?? new List<CFGCallCenterSoundDto>();
            this.JingleSounds = jingleSounds ?? new List<CFGCallCenterSoundDto>();
            this.WaitingSounds = waitingSounds ?? new List<CFGCallCenterSoundDto>();
            this.ForwardingSounds = forwardingSounds ?? new List<CFGCallCenterSoundDto>();
            this.InBusinessSounds = inBusinessSounds ?? new List<CFGCallCenterSoundDto>();
            this.ExclusionSounds = exclusionSounds ?? new List<CFGCallCenterSoundDto>();
            this.RecordingSounds = recordingSounds ?? new List<CFGCallCenterSoundDto>();
            // QueueDefaultValues is the only input kept as given, so it may be null.
            this.QueueDefaultValues = queueDefaultValues;
            this.AllExclusions = allExlusions ?? new List<ATScheduledExclusionDto>();
            this.AllQueues = allQueues ?? new Dictionary<string, string>();
            this.Gateways = gateways ?? new List<CFGCallCenterGroup_FMCGateway>();
            // Keys are the enum names, so a lookup must use ToString() of
            // ATCallCenterForwardingTargetType, not its numeric value.
            this.ForwardingTargetTypes = new Dictionary<string, string>
            {
                { ATCallCenterForwardingTargetType.PhoneNumber.ToString(), ResX.Ids_CFGCallCenterGroup_ForwardingToPhoneNumber },
                { ATCallCenterForwardingTargetType.VoiceMail.ToString(),      ResX.Ids_CFGCallCenterGroup_ForwardingToVoiceMail   },
                { ATCallCenterForwardingTargetType.OtherCallCenterLine.ToString(),       ResX.Ids_CFGCallCenterGroup_ForwardingToHotLine       }
            };
        }

        #endregion

        #region Public Properties

        #region [R]         MultipleQueuesPerGroup
        [DataMember] // [R]
        public bool MultipleQueuesPerGroup
        { get; set; }

        #endregion

        #region [R]         ContainerId
        [DataMember] // [R]
        public Guid ContainerId
        { get; set; }

        #endregion

        #region [C][M8]     DataProtectionLevel
        [DataMember]
        public int DataProtectionLevel
        { get; set; }

        #endregion

        #region [R]         DataProtectionLevelDefault
        [DataMember] // [R]
        public int DataProtectionLevelDefault
        { get; set; }

        #endregion

        #region [R]         DataProtectionLevels
        [DataMember] // [R]
        public List<DictionaryEntry> DataProtectionLevels
        { get; private set; }

        #endregion

        #region [R]         DaysOfWeek
        [DataMember] // [R]
        public Dictionary<string, string> DaysOfWeek
        { get; private set; }

        #endregion

        #region [R]         ForwardingTargetTypes
        [DataMember] // [R]
        public Dictionary<string, string> ForwardingTargetTypes
        { get; private set; }

        #endregion

        #region [C][M8]     [C][V][M8]    Description

        public string Description
        {
            get { return description; }
            set
            {
                // Null is stored as an empty string, so Description is never null once set through
                // this property.
                if (value == null)
                    description = string.Empty;
                else
                    description = value.Trim();
            }
        }

        #endregion

        #region [C][M8]     DiscardExistingData

        [DataMember] // [R]
        public bool DiscardExistingData { get; set; }

        #endregion


        #region [R]         ExitSounds
        [DataMember] // [R]
        public List<CFGCallCenterSoundDto> ExitSounds
        { get; private set; }

        #endregion

        #region [R]         ExitSoundsSorted
        /// <summary>
        /// Returns the ExitSounds list sorted by description.
        /// !!! Attention: The function 'DictionaryEntryComparer.CompareKeyObjectIDs()' in TelephonyControl.cs relies on the order of the returned list
        /// and breaks if ResX.Ids_CFGCallCenterGroup_Sound_Add appears not before ResX.Ids_CFGCallCenterGroup_Sound_Edit.
        /// If those two elements should get switched or the element order in the list should change otherwise, do not forget to adapt DictionaryEntryComparer.CompareKeyObjectIDs() accordingly.
        /// </summary>
        public Dictionary<string, string> ExitSoundsSorted
        {
            get { return FormatSoundList(ExitSounds, ResX.Ids_CFGCallCenterGroup_Sound_Add, ResX.Ids_CFGCallCenterGroup_Sound_Edit); }

        }

        #endregion


        #region [R]         FallbackSounds
        [DataMember] // [R]
        public List<CFGCallCenterSoundDto> FallbackSounds
        { get; private set; }

        #endregion

        #region [R]         FallbackSoundsSorted
        /// <summary>
        /// Returns the FallbackSounds list sorted by description.
        /// !!! Attention: The function 'DictionaryEntryComparer.CompareKeyObjectIDs()' in TelephonyControl.cs relies on the order of the returned list
        /// and breaks if ResX.Ids_CFGCallCenterGroup_Sound_Add appears not before ResX.Ids_CFGCallCenterGroup_Sound_Edit.
        /// If those two elements should get switched or the element order in the list should change otherwise, do not forget to adapt DictionaryEntryComparer.CompareKeyObjectIDs accordingly.
        /// </summary>
        public Dictionary<string, string> FallbackSoundsSorted
        {
            get { return FormatSoundList(FallbackSounds, ResX.Ids_CFGCallCenterGroup_Sound_Add, ResX.Ids_CFGCallCenterGroup_Sound_Edit); }
        }

        #endregion


        #region [R]         GreetingSounds
        [DataMember] // [R]
        public List<CFGCallCenterSoundDto> GreetingSounds
        { get; private set; }

        #endregion

        #region [R]         GreetingSoundsSorted
        /// <summary>
        /// Returns the GreetingSounds list sorted by description.
        /// !!! Attention: The function 'DictionaryEntryComparer.CompareKeyObjectIDs()' in TelephonyControl.cs relies on the order of the returned list
        /// and breaks if ResX.Ids_CFGCallCenterGroup_Sound_Add appears not before ResX.Ids_CFGCallCenterGroup_Sound_Edit.
        /// If those two elements should get switched or the element order in the list should change otherwise, do not forget to adapt DictionaryEntryComparer.CompareKeyObjectIDs accordingly.
        /// </summary>
        public Dictionary<string, string> GreetingSoundsSorted
        {
            get { return FormatSoundList(GreetingSounds, ResX.Ids_CFGCallCenterGroup_Sound_Add, ResX.Ids_CFGCallCenterGroup_Sound_Edit); }
        }

        #endregion


        #region [R]         HasFeatureAnalytics
        [DataMember] // [R]
        public bool HasFeatureAnalytics
        { get; private set; }

        #endregion

        #region [R]         HasFeatureConference_AnyDevice
        [DataMember] // [R]
        public bool HasFeatureConference_AnyDevice
        { get; set; }

        #endregion


        #region [C][M8]     IsActive

        [DataMember] // [X]
        public bool IsActive { get; set; }

        #endregion

        #region [C][M8]     IsActiveAnalytics

        [DataMember] // [X]
        public bool IsActiveAnalytics { get; set; }

        #endregion

        #region [C][M8]     IsDirectCallsEnabled
        [DataMember] // [R]
        public bool IsDirectCallsEnabled { get; set; }

        #endregion


        #region [R]         JingleSounds
        [DataMember] // [R]
        public List<CFGCallCenterSoundDto> JingleSounds
        { get; private set; }

        #endregion

        #region [R]         JingleSoundsSorted
        /// <summary>
        /// Returns the JingleSounds list sorted by description.
        /// !!! Attention: The function 'DictionaryEntryComparer.CompareKeyObjectIDs()' in TelephonyControl.cs relies on the order of the returned list
        /// and breaks if ResX.Ids_CFGCallCenterGroup_Sound_Add appears not before ResX.Ids_CFGCallCenterGroup_Sound_Edit.
        /// If those two elements should get switched or the element order in the list should change otherwise, do not forget to adapt DictionaryEntryComparer.CompareKeyObjectIDs accordingly.
        /// </summary>
        public Dictionary<string, string> JingleSoundsSorted
        {
            // Jingle and waiting lists use their own add/edit captions; the others share the
            // generic sound captions.
            get { return FormatSoundList(JingleSounds, ResX.Ids_CFGCallCenterGroup_SoundJingle_Add, ResX.Ids_CFGCallCenterGroup_SoundJingle_Edit); }
        }

        #endregion


        #region [R]         InBusinessSounds
        [DataMember] // [R]
        public List<CFGCallCenterSoundDto> InBusinessSounds
        { get; private set; }

        #endregion

        #region [R]         ForwardingSounds
        [DataMember] // [R]
        public List<CFGCallCenterSoundDto> ForwardingSounds
        { get; private set; }

        #endregion

        #region [R]         ExclusionSounds
        [DataMember] // [R]
        public List<CFGCallCenterSoundDto> ExclusionSounds
        { get; private set; }

        #endregion

        #region [R]         RecordingSounds

        [DataMember] // [R]
        public List<CFGCallCenterSoundDto> RecordingSounds
        { get; private set; }

        #endregion

        #region [R]         ExclusionSoundsSorted
        /// <summary>
        /// Returns the ExclusionSounds for the 'Call Center' combobox list sorted by description.
        /// </summary>
        public Dictionary<string, string> ExclusionSoundsSorted
        {
            // The summary makes no ordering claim here, but the order still comes from
            // FormatSoundList: sounds, then the separator, add and edit entries.
            get { return FormatSoundList(ExclusionSounds, ResX.Ids_CFGCallCenterGroup_Sound_Add, ResX.Ids_CFGCallCenterGroup_Sound_Edit); }

        }

        #endregion

        #region [R]         InBusinessSoundsSorted
        /// <summary>
        /// Returns the InBusinessSound for the 'Call Center' combobox list sorted by description.
        /// !!! Attention: The function 'DictionaryEntryComparer.CompareKeyObjectIDs()' in TelephonyControl.cs relies on the order of the returned list
        /// and breaks if ResX.Ids_CFGCallCenterGroup_Sound_Add appears not before ResX.Ids_CFGCallCenterGroup_Sound_Edit.
        /// If those two elements should get switched or the element order in the list should change otherwise, do not forget to adapt DictionaryEntryComparer.CompareKeyObjectIDs accordingly.
        /// </summary>
        public Dictionary<string, string> InBusinessSoundsSorted
        {
            get { return FormatSoundList(InBusinessSounds, ResX.Ids_CFGCallCenterGroup_Sound_Add, ResX.Ids_CFGCallCenterGroup_Sound_Edit); }

        }

        #endregion

        #region [R]         ForwardingSoundsSorted
        /// <summary>
        /// Returns the ForwardingSounds for the 'Call Center' combobox list sorted by description.
        /// !!! Attention: The function 'DictionaryEntryComparer.CompareKeyObjectIDs()' in TelephonyControl.cs relies on the order of the returned list
        /// and breaks if ResX.Ids_CFGCallCenterGroup_Sound_Add appears not before ResX.Ids_CFGCallCenterGroup_Sound_Edit.
        /// If those two elements should get switched or the element order in the list should change otherwise, do not forget to adapt DictionaryEntryComparer.CompareKeyObjectIDs accordingly.
        /// </summary>
        public Dictionary<string, string> ForwardingSoundsSorted
        {
            get { return FormatSoundList(ForwardingSounds, ResX.Ids_CFGCallCenterGroup_Sound_Add, ResX.Ids_CFGCallCenterGroup_Sound_Edit); }

        }

        #endregion

        #region [R]         RecordingSoundsSorted

        /// <summary>
        /// Returns the RecordingSounds for the 'Call Center' combobox list sorted by description.
        /// !!! Attention: The function 'DictionaryEntryComparer.CompareKeyObjectIDs()' in TelephonyControl.cs relies on the order of the returned list
        /// and breaks if ResX.Ids_CFGCallCenterGroup_Sound_Add appears not before ResX.Ids_CFGCallCenterGroup_Sound_Edit.
        /// If those two elements should get switched or the element order in the list should change otherwise, do not forget to adapt DictionaryEntryComparer.CompareKeyObjectIDs accordingly.
        /// </summary>
        public Dictionary<string, string> RecordingSoundsSorted
        {
            get { return FormatSoundList(RecordingSounds, ResX.Ids_CFGCallCenterGroup_Sound_Add, ResX.Ids_CFGCallCenterGroup_Sound_Edit); }
        }

        #endregion

        #region [R]         QueueDefaultValues
        [DataMember] // [R]
        public CFGCallCenterQueueDefaultValuesDto QueueDefaultValues
        { get; private set; }

        #endregion


        #region [???]       AllExclusions
        [DataMember]
        public List<ATScheduledExclusionDto> AllExclusions
        { get; private set; }

        #endregion

        #region [???]       AllExclusionsSorted

        public Dictionary<string, string> AllExclusionsSorted
        {
            get
            {
                // The empty-Guid key stands for the "new global exclusion" choice and is always
                // placed first.
                var allExclusionsSorted = new Dictionary<string, string>();
                allExclusionsSorted.Add(Guid.Empty.ToString(), ResX.Ids_CFGCallCenterGroup_NewGlobalExclusion);

                // Union keeps the first occurrence of each pair, so the "new" entry stays first.
                // Two exclusions with the same ID throw in the inner ToDictionary. An exclusion
                // whose ID is the empty Guid but whose name differs throws in the outer
                // ToDictionary as a duplicate key.
                return
                    allExclusionsSorted.Union(
                    AllExclusions
                    .OrderBy(e => e.Name)
                    .ToDictionary(e => e.ID.ToString(), e => e.Name))
                    .ToDictionary(e => e.Key, e => e.Value);
            }
        }

        #endregion

        #region [???]       AllQueues
        [DataMember]
        public Dictionary<string, string> AllQueues
        { get; private set; }

        #endregion

        #region [???]       Gateways
        [DataMember] // [R]
        public List<CFGCallCenterGroup_FMCGateway> Gateways
        { get; private set; }

        #endregion

        #region [C][M8]     LastModified

        [DataMember] // [R]
        public DateTime LastModified { get; set; }

        #endregion

        #region [C][M8]     [C][V][M8]    Name

        public string Name
        {
            get { return name; }
            set
            {
                // Null becomes an empty string, so ToString() returns "" rather than null for a
                // group built without a name.
                if (value == null)
                    name = string.Empty;
                else
                    name = value.Trim();
            }
        }

        #endregion

        #region [R]         PostProcessingTimes
        [DataMember] // [R]
        public Dictionary<string, string> PostProcessingTimes
        { get; private set; }

        #endregion

        #region [R]         JournalDetailsOptions
        [DataMember]
        public Dictionary<string, string> JournalDetailsOptions
        { get; private set; }

        #endregion

        #region [R]         Queues
        [DataMember] // [R]
        public DataSet Queues { get; set; }

        #endregion


        #region [Q]         QueuesExtendedSettings

        /// <summary>
        /// The Recursive formatter makes change tracking look inside each queue's DataSet, not just
        /// at the dictionary reference.
        /// </summary>
        [DataMember]
        [ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.ListOfExtendedSettings)] // [Q]
        public Dictionary<string, DataSet> QueuesExtendedSettings { get; set; } = new Dictionary<string, DataSet>();

        #endregion

        #region [R]         IsAIStudioActivated
        [DataMember] // [R]
        public bool IsAIStudioActivated
        { get; set; }

        #endregion

        #region IsAIStudioConnected

        [DataMember] // [R]
        public bool IsAIStudioConnected
        { get; set; }
        #endregion

        #region [R]         Strategies
        [DataMember] // [R]
        public Dictionary<string, string> Strategies
        { get; private set; }

        #endregion


        #region [C][M8]     [C][V][M8]    Users

        public List<ATVisualListItem> Users
        {
            get { return users; }
            set { users = value ?? new List<ATVisualListItem>(); }
        }

        #endregion

        #region [C][R][R]   UsersSorted

        /// <summary>
        /// [C] = computable parameter
        /// [R] = number of reads
        /// [R] = number of reads for the command object
        /// </summary>
        public IOrderedEnumerable<ATVisualListItem> UsersSorted
        {
            // Sorted by display value. This is evaluated lazily on each read, so later changes to
            // the list show up.
            get { return users.OrderBy(i => i.Value); }
        }

        #endregion

        #region [R]         WaitingSounds
        [DataMember] // [R]
        public List<CFGCallCenterSoundDto> WaitingSounds
        { get; private set; }

        #endregion

        #region [R]         WaitingSoundsSorted
        /// <summary>
        /// Returns the WaitingSounds list sorted by description.
        /// !!! Attention: The function 'DictionaryEntryComparer.CompareKeyObjectIDs()' in TelephonyControl.cs relies on the order of the returned list
        /// and breaks if ResX.Ids_CFGCallCenterGroup_SoundWaiting_Add appears not before ResX.Ids_CFGCallCenterGroup_SoundWaiting_Edit.
        /// If those two elements should get switched or the element order in the list should change otherwise, do not forget to adapt DictionaryEntryComparer.CompareKeyObjectIDs accordingly.
        /// </summary>
        public Dictionary<string, string> WaitingSoundsSorted
        {
            get { return FormatSoundList(WaitingSounds, ResX.Ids_CFGCallCenterGroup_SoundWaiting_Add, ResX.Ids_CFGCallCenterGroup_SoundWaiting_Edit); }
        }

        #endregion

        #region TranscriptionAgents
        [DataMember]
        public List<ATVisualListItem> TranscriptionAgents { get; set; } = new List<ATVisualListItem>();
        #endregion



        #endregion

        #region Public Methods

        public void AddChangeListener()
        {
            // Queues and QueuesExtendedSettings are tracked by nameof, so renaming those
            // properties changes the tracked names automatically.
            base.AddChangeListener(
                new ATVisualParamChangeListener(
                    "CFGCallCenterGroupChanged",
                    new[] {ParamDataProtectionLevel,
                    ParamDescription,
                    ParamDiscardExistingData,
                    ParamIsActive,
                    ParamIsActiveAnalytics,
                    ParamIsDirectCallsEnabled,
                    ParamName,
                    ParamUsers,
                    nameof(Queues),
                    nameof(QueuesExtendedSettings)
                     })
                );
        }

        /// <summary>
        /// Helper function for formatting sounds into an 'additional info list' for '~SoundsSorted'-functions
        /// Be sure to preserve the element order of the result list of this function.
        /// !!! Attention: The function 'DictionaryEntryComparer.CompareKeyObjectIDs()' in TelephonyControl.cs relies on the order of the returned list
        /// and breaks if listAddInfo appears not before listEditInfo.
        /// If those two elements should get switched or the element order in the list should change otherwise, do not forget to adapt DictionaryEntryComparer.CompareKeyObjectIDs accordingly.
        /// </summary>
        private Dictionary<string, string> FormatSoundList(List<CFGCallCenterSoundDto> list, string listAddInfo, string listEditInfo)
        {
            // This instance is thrown away; the LINQ result replaces it on the next statement.
            var sortedList = new Dictionary<string, string>();

            // Convert actual valid sounds
            sortedList = list
                .OrderBy(i => { return i.SoundId != Guid.Empty.ToString() ? i.Description : string.Empty; })
                .ToDictionary(i => i.SoundId.ToString(), i => i.Description);

            // Dictionary enumeration follows insertion order for add-only use, which keeps the
            // sounds, separator, add and edit entries in that order.
            sortedList.Add("[sep]", string.Empty);
            sortedList.Add("[add]", listAddInfo);

            // Add hyperlink for " Edit Pieces of Music" if there are entries
            if (list.Count(i => i.SoundId != Guid.Empty.ToString()) > 0)
            {
                sortedList.Add("[edit]", listEditInfo);
            }
            return sortedList;
        }

        public static string ToInvariantString(DateTime? value)
        {
            return value == null ? null : value.Value.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToInvariantString(DateTime value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string ToInvariantString(TimeSpan? value)
        {
            // TimeSpan.ToString() with no arguments uses the invariant "c" format, so no culture
            // is needed.
            return value == null ? null : value.Value.ToString();
        }

        public static string ToInvariantString(TimeSpan value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Returns null for blank input, for unparsable input, and for TimeSpan.MinValue, which is
        /// treated as "no value".
        /// </summary>
        public static TimeSpan? ToTimeSpan(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            TimeSpan timeOut;
            if (!TimeSpan.TryParse(value, out timeOut))
                return null;

            // Lets a string produced from TimeSpan.MinValue round-trip back to null.
            if (timeOut == TimeSpan.MinValue)
                return null;

            return timeOut;
        }

        public static DateTime? ToDateTime(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            DateTime dateOut;
            // Parsing uses the invariant culture to match ToInvariantString. Input without a zone
            // is taken as local time.
            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dateOut))
                return null;

            // DateTime.MinValue is treated as "unset", the same value the constructor gives
            // LastModified.
            if (dateOut == DateTime.MinValue)
                return null;

            return dateOut;
        }

        /// <summary>
        /// Without a valid date the result is null even when the time parses. A missing or invalid
        /// time yields the date at midnight. For example, "01/02/2020" with "13:30" gives 13:30 on
        /// that day.
        /// </summary>
        public static DateTime? GetDateTimeFromStrings(string dateString, string timeString)
        {
            // parse date value
            var nullableDate = ToDateTime(dateString);

            // parse time value
            var nullableTime = ToTimeSpan(timeString);

            // create final DateTime value
            if (!nullableDate.HasValue)
                return null;

            var dateTime = nullableDate.Value;

            if (nullableTime.HasValue)
                dateTime = dateTime.Add(nullableTime.Value);

            return dateTime;
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
