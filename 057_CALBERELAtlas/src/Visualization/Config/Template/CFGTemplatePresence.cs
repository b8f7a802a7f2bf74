/*
 * Holds the administrator settings for presence profiles: which profiles exist, which one is the
 * default and which ones are activated automatically, plus calendar sync, Microsoft Teams sync and
 * microphone-usage sync options. The constructor fills every setting with a default, stores the
 * supplied profile, status and Graph application lists, then picks the first eligible profile or
 * app for each selection. Computed properties derive candidate dictionaries from the profile list
 * joined with the appointment status list, and build a DataSet and a JSON string for the UI. Each
 * editable collection keeps an "Original" copy so the Changed properties can report whether it was
 * edited. AddChangeListener registers the names of the watched properties with the base class.
 */
namespace CALBEREL.Atlas.Visualization.Config.Template
{
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config;
using CALBEREL.Atlas.Visualization.Config.Graph;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

    /// <summary>
    /// Marked as a data contract, so only members tagged DataMember are serialized, private fields
    /// included, and the constructor defaults are not applied to deserialized instances because the
    /// data contract serializer does not run constructors.
    /// </summary>
    [DataContract]
    public class CFGTemplatePresence : CFGTemplateBase
    {
        /// <summary>
        /// The editable list of presence profiles; every candidate dictionary and the grid DataSet
        /// are built from it.
        /// </summary>
        [DataMember]
        private CFGTemplatePresencePresenceProfiles _adminPatterns;
        /// <summary>
        /// Baseline copy of the profile list; AdminPatternsChanged compares the working list
        /// against it by profile Id.
        /// </summary>
        [DataMember]
        private CFGTemplatePresencePresenceProfiles _adminPatternsOriginal;
        [DataMember]
        private bool _allowAddProfileTemplates;
        [DataMember]
        private bool _alwaysUseDefaultProfileTemplate;
        /// <summary>
        /// Status list used to resolve each profile's AppointmentStatusGuid; the public setter
        /// never lets it become null, so the lookups below can index it directly.
        /// </summary>
        [DataMember]
        private CFGTemplatePresenceAppointmentStatusList _appointmentStatusList;
        /// <summary>
        /// Parameter name constants; each value equals the name of a property of this class, and
        /// AddChangeListener repeats the same names as literals, so renaming a property means
        /// updating both places.
        /// </summary>
        public const string ParamAllowAddProfileTemplates = "AllowAddProfileTemplates";
        public const string ParamAlwaysUseDefaultProfileTemplate = "AlwaysUseDefaultProfileTemplate";
        public const string ParamAutomaticActivationOnAppQuitDefaultsMode = "AutomaticActivationOnAppQuitDefaultsMode";
        public const string ParamAutomaticActivationOnAppStartDefaultsMode = "AutomaticActivationOnAppStartDefaultsMode";
        public const string ParamAutomaticActivationOnUserInactivityDefaultsMode = "AutomaticActivationOnUserInactivityDefaultsMode";
        public const string ParamAutomaticCalendarSyncDefaultsMode = "AutomaticCalendarSyncDefaultsMode";
        public const string ParamAutomaticCalendarSyncEnabled = "AutomaticCalendarSyncEnabled";
        public const string ParamAutomaticPresenceProfileActivationOnAppQuit = "AutomaticPresenceProfileActivationOnAppQuit";
        public const string ParamAutomaticPresenceProfileActivationOnAppStart = "AutomaticPresenceProfileActivationOnAppStart";
        public const string ParamAutomaticPresenceProfileActivationOnUserInactivity = "AutomaticPresenceProfileActivationOnUserInactivity";
        public const string ParamCompatibilityEnabled = "CompatibilityEnabled";
        public const string ParamDefaultProfileTemplate = "DefaultProfileTemplate";
        public const string ParamDeleteUserCreatedProfiles = "DeleteUserCreatedProfiles";
        public const string ParamPresenceProfileOnAppQuit = "PresenceProfileOnAppQuit";
        public const string ParamPresenceProfileOnAppStart = "PresenceProfileOnAppStart";
        public const string ParamPresenceProfileOnUserInactivity = "PresenceProfileOnUserInactivity";
        public const string ParamResetUserChanges = "ResetUserChanges";
        public const string ParamSetInactiveAfter = "SetInactiveAfter";
        public const string ParamSetInactiveWhenConsoleLocked = "SetInactiveWhenConsoleLocked";
        public const string ParamSyncAppointmentsByCategory = "SyncAppointmentsByCategory";
        public const string ParamSyncAppointmentsByCategoryOrStatus = "SyncAppointmentsByCategoryOrStatus";
        public const string ParamSyncPrefetch = "SyncPrefetch";
        public const string ParamUseSubjectAsTeamInfo = "UseSubjectAsTeamInfo";
        public const string ParamSyncCalendarModeClient = "SyncCalendarModeByClient";
        public const string ParamAllowClientSideOffice365Sync = "AllowClientSideOffice365Sync";
        public const string ParamGraphApplicationForOffice365 = "GraphApplicationForOffice365";
        public const string ParamSyncCalendarModeServer = "SyncCalendarModeByServer";
        public const string ParamAllowGraphServerCalendarSync = "AllowGraphServerCalendarSync";
        public const string ParamServerCalendarSyncGraphAppEntryId = "ServerCalendarSyncGraphAppEntryId";
        public const string ParamMsTeamsNoSync = "MsTeamsNoSync";
        public const string ParamMsTeamsSyncByTelephoneAndPresenceStatus = "MsTeamsSyncByTelephoneAndPresenceStatus";
        public const string ParamMsTeamsSyncByTelephoneStatus = "MsTeamsSyncByTelephoneStatus";
        public const string ParamMsTeamsRememberAccount = "MsTeamsRememberAccount";
        public const string ParamAutomaticMsTeamsPresenceSyncDefaultsMode = "AutomaticMsTeamsPresenceSyncDefaultsMode";
        public const string ParamMicrophoneUsageSyncEnabled = "MicrophoneUsageSyncEnabled";
        public const string ParamMicrophoneUsageSyncProcessWhitelist = "MicrophoneUsageSyncProcessWhitelist";

        /// <summary>
        /// Convenience form that passes only the profile list; every other list becomes empty and
        /// the read-only mask is 0, so the candidate dictionaries still work but localized texts
        /// are all absent.
        /// </summary>
        public CFGTemplatePresence(CFGTemplatePresencePresenceProfiles cFgTemplatePresencePresenceProfiles) : this(cFgTemplatePresencePresenceProfiles, null, null, null, null, null, 0, null, null, null)
        {
        }

        /// <summary>
        /// Order matters here: the profile, status and Graph lists must be assigned before the
        /// selection steps below, because those steps read computed dictionaries built from these
        /// fields.
        /// </summary>
        public CFGTemplatePresence(CFGTemplatePresencePresenceProfiles adminPatterns, CFGTemplatePresencePresenceProfiles adminPatternsOriginal, CFGTemplatePresenceAppointmentStatusList appointmentStatusList, CFGTemplatePresenceAppointmentStatusList appointmentStatusListOriginal, ListDictionary defaultsModesList, ListDictionary forwardingTypes, uint readOnlyMask, ListDictionary texts, ListDictionary defaultsStatusTextList, List<CFGGraphApp> graphApplications)
        {
            // Scalar defaults are assigned through the properties, so string settings pass through
            // their trimming setters and numeric settings through their clamps.
            this.AllowAddProfileTemplates = true;
            this.AlwaysUseDefaultProfileTemplate = false;
            // All five defaults modes start as OnReadOnly; the enum has no member with value 0, so
            // leaving a field unset would hold an unnamed value.
            this.AutomaticActivationOnAppQuitDefaultsMode = DefaultsModes.OnReadOnly;
            this.AutomaticActivationOnAppStartDefaultsMode = DefaultsModes.OnReadOnly;
            this.AutomaticActivationOnUserInactivityDefaultsMode = DefaultsModes.OnReadOnly;
            this.AutomaticCalendarSyncDefaultsMode = DefaultsModes.OnReadOnly;
            this.AutomaticMsTeamsPresenceSyncDefaultsMode = DefaultsModes.OnReadOnly;
            this.AutomaticCalendarSyncEnabled = false;
            this.AutomaticPresenceProfileActivationOnAppQuit = true;
            this.AutomaticPresenceProfileActivationOnAppStart = true;
            this.AutomaticPresenceProfileActivationOnUserInactivity = true;
            this.CompatibilityEnabled = false;
            this.DefaultProfileTemplate = null;
            this.DeleteUserCreatedProfiles = false;
            this.PresenceProfileOnAppQuit = null;
            this.PresenceProfileOnAppStart = null;
            this.GraphApplicationForOffice365 = null;
            this.PresenceProfileOnUserInactivity = null;
            this.ReadOnlyMask = readOnlyMask;
            this.ResetUserChanges = false;
            // Within the 1 to 120 range that the setter enforces.
            this.SetInactiveAfter = 10;
            this.SetInactiveWhenConsoleLocked = true;
            // Assigned in this order, ByCategory false and then ByCategoryOrStatus true, so the
            // second setter clears ByCategory and the result is OrStatus on, Category off.
            this.SyncAppointmentsByCategory = false;
            this.SyncAppointmentsByCategoryOrStatus = true;
            this.SyncPrefetch = 30;
            this.UseSubjectAsTeamInfo = true;
            // Setting true clears both Teams telephone sync options through their setters, so the
            // three Teams modes start as "no sync".
            this.MsTeamsNoSync = true;
            this.MsTeamsRememberAccount = false;
            // A null argument becomes an empty list, which keeps Count and indexer calls in the
            // Changed properties from failing on null.
            this._adminPatterns = adminPatterns ?? new CFGTemplatePresencePresenceProfiles();
            this._adminPatternsOriginal = adminPatternsOriginal ?? new CFGTemplatePresencePresenceProfiles();
            this._appointmentStatusList = appointmentStatusList ?? new CFGTemplatePresenceAppointmentStatusList();
            this._appointmentStatusListOriginal = appointmentStatusListOriginal ?? new CFGTemplatePresenceAppointmentStatusList();
            // Only apps whose Purpose is ClientCalendarSync are kept; for example, three apps with
            // one client-sync app leave a list of one.
            this._graphApplicationsForOffice365 = graphApplications == null || graphApplications.Count == 0
                ? new List<CFGGraphApp>()
                : graphApplications.Where(app => app.Purpose == CFGGraphAppPurpose.ClientCalendarSync).ToList();
            // Same split for server-side sync: only apps with Purpose ServerCalendarSync are kept,
            // and a null argument gives an empty list.
            this._serverCalendarSyncGraphApps = graphApplications == null
                ? new List<CFGGraphApp>()
                : graphApplications.Where(app => app.Purpose == CFGGraphAppPurpose.ServerCalendarSync).ToList();
            // Preselects the first server sync app; ListDictionary keeps insertion order, so this
            // is the first matching app in the supplied list, and its EntryId is stored as a
            // string.
            if (this.ServerCalendarSyncGraphApps.Count > 0)
            {
                System.Collections.IEnumerator enumerator = this.ServerCalendarSyncGraphApps.Keys.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    this.ServerCalendarSyncGraphAppEntryId = enumerator.Current?.ToString();
                }
            }
            // Same preselection for the client-side Office 365 app; with no apps the value stays
            // at the empty string set earlier.
            if (this.GraphApplicationsForOffice365.Count > 0)
            {
                System.Collections.IEnumerator enumerator = this.GraphApplicationsForOffice365.Keys.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    this.GraphApplicationForOffice365 = enumerator.Current?.ToString();
                }
            }
            // Both whitelists start empty; callers fill them afterwards through the public
            // setters.
            this.microphoneUsageSyncProcessWhitelist = new List<CFGMicrophoneUsageSyncProcessSettings>();
            this.microphoneUsageSyncProcessWhitelistOriginal = new List<CFGMicrophoneUsageSyncProcessSettings>();
            // Picks the first active profile whose status exists and is not the default signed-off
            // status; with no such profile the template stays empty.
            if (this.DefaultProfileTemplates.Count > 0)
            {
                System.Collections.IEnumerator enumerator = this.DefaultProfileTemplates.Keys.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    this.DefaultProfileTemplate = enumerator.Current?.ToString();
                }
            }
            // The quit, start and inactivity selections follow the same pattern, each taking the
            // first key of its own filtered dictionary.
            if (this.PresenceProfilesOnAppQuit.Count > 0)
            {
                System.Collections.IEnumerator enumerator = this.PresenceProfilesOnAppQuit.Keys.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    this.PresenceProfileOnAppQuit = enumerator.Current?.ToString();
                }
            }
            if (this.PresenceProfilesOnAppStart.Count > 0)
            {
                System.Collections.IEnumerator enumerator = this.PresenceProfilesOnAppStart.Keys.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    this.PresenceProfileOnAppStart = enumerator.Current?.ToString();
                }
            }
            if (this.PresenceProfilesOnUserInactivity.Count > 0)
            {
                System.Collections.IEnumerator enumerator = this.PresenceProfilesOnUserInactivity.Keys.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    this.PresenceProfileOnUserInactivity = enumerator.Current?.ToString();
                }
            }
            // Lookup tables for modes, status texts, forwarding types and localized strings; null
            // becomes an empty ListDictionary so later indexer reads return null instead of
            // throwing.
            this._defaultsModesList = defaultsModesList ?? new ListDictionary();
            this._defaultsStatusTextList = defaultsStatusTextList ?? new ListDictionary();
            this._forwardingTypes = forwardingTypes ?? new ListDictionary();
            this._texts = texts ?? new ListDictionary();
        }

        public CFGTemplatePresencePresenceProfiles AdminPatterns
        {
            get
            {
                return this._adminPatterns;
            }
            set
            {
                this._adminPatterns = value;
            }
        }

        /// <summary>
        /// True when the profile list differs from its baseline in count, in membership by Id, or
        /// in any of the compared profile fields.
        /// </summary>
        public bool AdminPatternsChanged
        {
            get
            {
                // A differing count settles it early; e.g. three profiles against two originals
                // returns true without looking at any profile.
                if (this._adminPatterns.Count != this._adminPatternsOriginal.Count)
                {
                    return true;
                }
                // With equal counts, each working profile is looked up in the baseline by Id; a
                // missing Id means a profile was replaced.
                foreach (CFGTemplatePresencePresenceProfile profile in this._adminPatterns)
                {
                    CFGTemplatePresencePresenceProfile profile2 = this._adminPatternsOriginal[profile.Id];
                    // A null baseline entry or any mismatch in activity, status, forwarding
                    // settings, read-only flag or team status text counts as a change.
                    if (((((((profile2 == null) || (profile2.Active != profile.Active)) || ((profile2.AppointmentStatusGuid != profile.AppointmentStatusGuid) || (profile2.CallForwardingDefaultsMode != profile.CallForwardingDefaultsMode))) || (((profile2.CallForwardingNumber != profile.CallForwardingNumber) || (profile2.CallForwardingNumberTemplateMobile != profile.CallForwardingNumberTemplateMobile)) || ((profile2.CallForwardingNumberTemplateOff != profile.CallForwardingNumberTemplateOff) || (profile2.CallForwardingNumberTemplatePrivate != profile.CallForwardingNumberTemplatePrivate)))) || (((profile2.CallForwardingNumberTemplateVoicemailCompany != profile.CallForwardingNumberTemplateVoicemailCompany) || (profile2.CallForwardingNumberTemplateVoicemailPrivate != profile.CallForwardingNumberTemplateVoicemailPrivate)) || (profile2.CallForwardingType != profile.CallForwardingType))) || (profile2.ReadOnly != profile.ReadOnly)) || (profile2.TeamStatusText != profile.TeamStatusText))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh one-table DataSet on every read, one row per profile, for display in a
        /// grid; changes to it do not flow back into the profiles.
        /// </summary>
        public DataSet AdminPatternsDataSet
        {
            get
            {
                DataSet set = new DataSet();
                DataTable table = new DataTable("PresenceProfiles");
                table.Columns.Add(new DataColumn("ParentID", typeof(string)));
                table.Columns.Add(new DataColumn("ObjectID", typeof(string)));
                // Holds the profile object itself, so the grid can hand the selected row's profile
                // back to the caller.
                table.Columns.Add(new DataColumn("ObjectType", typeof(CFGTemplatePresencePresenceProfile)));
                table.Columns.Add(new DataColumn("Selected", typeof(bool)));
                // The header text is image markup, so this column is shown as an icon rather than
                // a caption.
                table.Columns.Add(new DataColumn("<img src=\"graphics/grid_header_presencestatus.gif\" alt=\"\" border=\"0\" />", typeof(string)));
                table.Columns.Add(new DataColumn("IconId", typeof(byte)));
                // Column captions for columns 6 to 10 come from the localized text table; rows
                // below fill these columns by position, so the column order here must match those
                // indexes.
                table.Columns.Add(new DataColumn((string)this._texts["Ids_PresenceProfileTemplatesColActive"], typeof(string)));
                table.Columns.Add(new DataColumn((string)this._texts["Ids_PresenceProfileTemplatesColPatternName"], typeof(string)));
                table.Columns.Add(new DataColumn((string)this._texts["Ids_PresenceProfileTemplatesColStatusName"], typeof(string)));
                table.Columns.Add(new DataColumn((string)this._texts["Ids_PresenceProfileTemplatesColStatusText"], typeof(string)));
                table.Columns.Add(new DataColumn((string)this._texts["Ids_PresenceProfileTemplatesColForwarding"], typeof(string)));
                table.Columns.Add(new DataColumn("Index", typeof(int)));
                // ObjectID is the primary key, so two profiles with the same Id make Rows.Add
                // throw a constraint exception.
                table.PrimaryKey = new DataColumn[] { table.Columns["ObjectID"] };
                set.Tables.Add(table);
                foreach (CFGTemplatePresencePresenceProfile profile in this._adminPatterns)
                {
                    DataRow row = table.NewRow();
                    row["ParentID"] = ATGuid.EmptyGuid();
                    row["ObjectID"] = profile.Id;
                    row["ObjectType"] = profile;
                    row["Selected"] = false;
                    // Positional writes: 4 icon, 5 icon id, 7 name, 8 status name, 9 info, 10
                    // forwarding, 11 sort index; column 6 is set below.
                    row[4] = profile.AppointmentStatusIcon;
                    row[5] = Convert.ToByte(profile.AppointmentStatusIconId);
                    row[7] = profile.Name;
                    row[8] = profile.AppointmentStatusName;
                    row[9] = profile.Info;
                    row[10] = profile.CallForwarding;
                    row[11] = profile.AppointmentStatusIndex;
                    // The Active column holds disabled checkbox markup, checked or unchecked, so
                    // the grid shows the flag without letting the user toggle it there.
                    if (profile.Active)
                    {
                        row[6] = "<input type=\"checkbox\" checked=\"checked\" disabled=\"disabled\" style=\"outline: none;\" />";
                    }
                    else
                    {
                        row[6] = "<input type=\"checkbox\" disabled=\"disabled\" style=\"outline: none;\" />";
                    }
                    table.Rows.Add(row);
                }
                // Sorts the default view by status index and then by the localized name column;
                // the brackets let a caption with spaces work in the sort expression.
                table.DefaultView.Sort = "[Index], [" + ((string)this._texts["Ids_PresenceProfileTemplatesColPatternName"]) + "]";
                return set;
            }
        }

        public bool AllowAddProfileTemplates
        {
            get
            {
                return this._allowAddProfileTemplates;
            }
            set
            {
                this._allowAddProfileTemplates = value;
            }
        }

        public bool AlwaysUseDefaultProfileTemplate
        {
            get
            {
                return this._alwaysUseDefaultProfileTemplate;
            }
            set
            {
                this._alwaysUseDefaultProfileTemplate = value;
            }
        }

        public CFGTemplatePresenceAppointmentStatusList AppointmentStatusList
        {
            get
            {
                return this._appointmentStatusList;
            }
            set
            {
                // Null becomes an empty list, keeping the invariant that status lookups never hit
                // a null list.
                this._appointmentStatusList = value ?? new CFGTemplatePresenceAppointmentStatusList();
            }
        }

        /// <summary>
        /// Compares only count, membership by StatusGuid and the Active flag; other status fields
        /// are not part of this check.
        /// </summary>
        public bool AppointmentStatusListChanged
        {
            get
            {
                if (this._appointmentStatusList.Count != this._appointmentStatusListOriginal.Count)
                {
                    return true;
                }
                foreach (CFGTemplatePresenceAppointmentStatus status in this._appointmentStatusList)
                {
                    CFGTemplatePresenceAppointmentStatus status2 = this._appointmentStatusListOriginal[status.StatusGuid];
                    if ((status2 == null) || (status2.Active != status.Active))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Serializes the current status list to JSON with DataContractJsonSerializer and decodes
        /// the buffered bytes as UTF-8, the serializer's default encoding.
        /// </summary>
        public string AppointmentStatusListJson
        {
            get
            {
                MemoryStream stream = new MemoryStream();
                using (stream)
                {
                    // The whole list is written into the memory stream before ToArray copies the
                    // bytes out; the stream is disposed only after the string is built.
                    new DataContractJsonSerializer(typeof(CFGTemplatePresenceAppointmentStatusList)).WriteObject(stream, this._appointmentStatusList);
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
        }

        public DefaultsModes AutomaticActivationOnAppQuitDefaultsMode
        {
            get
            {
                return this._automaticActivationOnAppQuitDefaultsMode;
            }
            set
            {
                this._automaticActivationOnAppQuitDefaultsMode = value;
            }
        }

        public DefaultsModes AutomaticActivationOnAppStartDefaultsMode
        {
            get
            {
                return this._automaticActivationOnAppStartDefaultsMode;
            }
            set
            {
                this._automaticActivationOnAppStartDefaultsMode = value;
            }
        }

        public DefaultsModes AutomaticActivationOnUserInactivityDefaultsMode
        {
            get
            {
                return this._automaticActivationOnUserInactivityDefaultsMode;
            }
            set
            {
                this._automaticActivationOnUserInactivityDefaultsMode = value;
            }
        }

        public DefaultsModes AutomaticCalendarSyncDefaultsMode
        {
            get
            {
                return this._automaticCalendarSyncDefaultsMode;
            }
            set
            {
                this._automaticCalendarSyncDefaultsMode = value;
            }
        }

        public DefaultsModes AutomaticMsTeamsPresenceSyncDefaultsMode
        {
            get
            {
                return this._automaticMsTeamsPresenceSyncDefaultsMode;
            }
            set
            {
                this._automaticMsTeamsPresenceSyncDefaultsMode = value;
            }
        }

        public bool AutomaticCalendarSyncEnabled
        {
            get
            {
                return this._automaticCalendarSyncEnabled;
            }
            set
            {
                this._automaticCalendarSyncEnabled = value;
            }
        }

        public bool AutomaticPresenceProfileActivationOnAppQuit
        {
            get
            {
                return this._automaticPresenceProfileActivationOnAppQuit;
            }
            set
            {
                this._automaticPresenceProfileActivationOnAppQuit = value;
            }
        }

        public bool AutomaticPresenceProfileActivationOnAppStart
        {
            get
            {
                return this._automaticPresenceProfileActivationOnAppStart;
            }
            set
            {
                this._automaticPresenceProfileActivationOnAppStart = value;
            }
        }

        public bool AutomaticPresenceProfileActivationOnUserInactivity
        {
            get
            {
                return this._automaticPresenceProfileActivationOnUserInactivity;
            }
            set
            {
                this._automaticPresenceProfileActivationOnUserInactivity = value;
            }
        }

        public bool CompatibilityEnabled
        {
            get
            {
                return this._compatibilityEnabled;
            }
            set
            {
                this._compatibilityEnabled = value;
            }
        }

        /// <summary>
        /// Holds the Id of the profile used as the default template; the candidates come from
        /// DefaultProfileTemplates.
        /// </summary>
        public string DefaultProfileTemplate
        {
            get
            {
                return this._defaultProfileTemplate;
            }
            set
            {
                // Null, empty or whitespace-only input is stored as the empty string, and anything
                // else is trimmed, e.g. " 42 " becomes "42"; the other Id setters below use the
                // same rule.
                if ((value == null) || (value.Trim() == ""))
                {
                    this._defaultProfileTemplate = "";
                }
                else
                {
                    this._defaultProfileTemplate = value.Trim();
                }
            }
        }

        /// <summary>
        /// Candidate profiles for the default template, keyed by profile Id with the name as value,
        /// rebuilt on every read.
        /// </summary>
        public ListDictionary DefaultProfileTemplates
        {
            get
            {
                ListDictionary dictionary = new ListDictionary();
                foreach (CFGTemplatePresencePresenceProfile profile in this._adminPatterns)
                {
                    // A profile whose status Guid is not in the status list yields null here and
                    // is skipped.
                    CFGTemplatePresenceAppointmentStatus status = this._appointmentStatusList[profile.AppointmentStatusGuid];
                    // Only active profiles qualify, and profiles on the default signed-off status
                    // are excluded; those are the app-quit candidates instead.
                    if ((profile.Active && (status != null)) && !status.IsDefaultSignedOff)
                    {
                        dictionary.Add(profile.Id, profile.Name);
                    }
                }
                return dictionary;
            }
        }

        public string GraphApplicationForOffice365
        {
            get => this._graphApplicationForOffice365;
            set
            {
                if ((value == null) || (value.Trim() == ""))
                {
                    this._graphApplicationForOffice365 = "";
                }
                else
                {
                    this._graphApplicationForOffice365 = value.Trim();
                }
            }
        }

        /// <summary>
        /// Client-side sync apps as EntryId to display name, rebuilt on every read; two apps with
        /// the same EntryId make Add throw.
        /// </summary>
        public ListDictionary GraphApplicationsForOffice365
        {
            get
            {
                ListDictionary dictionary = new ListDictionary();
                foreach (CFGGraphApp graphApp in _graphApplicationsForOffice365)
                {
                    dictionary.Add(graphApp.EntryId, graphApp.Displayname);
                }
                return dictionary;
            }
        }

        /// <summary>
        /// Resolves the stored Id back to the app by comparing EntryId text; returns null when
        /// nothing matches, and SingleOrDefault throws when two apps match.
        /// </summary>
        public CFGGraphApp SelectedGraphApplicationForOffice365
        {
            get
            {
                return _graphApplicationsForOffice365.SingleOrDefault(app => app.EntryId.ToString() == GraphApplicationForOffice365);
            }
        }

        public bool AllowClientSideOffice365Sync
        {
            get
            {
                return this._allowClientSideOffice365Sync;
            }
            set
            {
                this._allowClientSideOffice365Sync = value;
            }
        }

        /// <summary>
        /// EntryId of the chosen server sync app, normalized by the same trim and empty rule as the
        /// other selection strings.
        /// </summary>
        public string ServerCalendarSyncGraphAppEntryId
        {
            get => this._serverCalendarSyncGraphAppEntryId;
            set
            {
                if ((value == null) || (value.Trim() == ""))
                {
                    this._serverCalendarSyncGraphAppEntryId = "";
                }
                else
                {
                    this._serverCalendarSyncGraphAppEntryId = value.Trim();
                }
            }
        }

        /// <summary>
        /// Server sync apps as EntryId to display name, rebuilt on every read; the constructor
        /// takes its first key as the initial selection.
        /// </summary>
        public ListDictionary ServerCalendarSyncGraphApps
        {
            get
            {
                ListDictionary dictionary = new ListDictionary();
                foreach (CFGGraphApp graphApp in _serverCalendarSyncGraphApps)
                {
                    dictionary.Add(graphApp.EntryId, graphApp.Displayname);
                }
                return dictionary;
            }
        }

        /// <summary>
        /// Like SelectedGraphApplicationForOffice365 but over the server sync apps and
        /// ServerCalendarSyncGraphAppEntryId.
        /// </summary>
        public CFGGraphApp SelectedServerCalendarSyncGraphApp
        {
            get
            {
                return _serverCalendarSyncGraphApps.SingleOrDefault(app => app.EntryId.ToString() == ServerCalendarSyncGraphAppEntryId);
            }
        }

        public bool AllowGraphServerCalendarSync
        {
            get
            {
                return this._allowGraphServerCalendarSync;
            }
            set
            {
                this._allowGraphServerCalendarSync = value;
            }
        }

        /// <summary>
        /// Exposes the shared modes table; CreateNewPresenceProfile hands this same instance to
        /// every new profile.
        /// </summary>
        public ListDictionary DefaultsModesList
        {
            get
            {
                return this._defaultsModesList;
            }
        }

        public bool DeleteUserCreatedProfiles
        {
            get
            {
                return this._deleteUserCreatedProfiles;
            }
            set
            {
                this._deleteUserCreatedProfiles = value;
            }
        }

        /// <summary>
        /// Read-only access to the forwarding type table supplied to the constructor, or an empty
        /// one.
        /// </summary>
        public ListDictionary ForwardingTypes
        {
            get
            {
                return this._forwardingTypes;
            }
        }

        public string PresenceProfileOnAppQuit
        {
            get
            {
                return this._presenceProfileOnAppQuit;
            }
            set
            {
                if ((value == null) || (value.Trim() == ""))
                {
                    this._presenceProfileOnAppQuit = "";
                }
                else
                {
                    this._presenceProfileOnAppQuit = value.Trim();
                }
            }
        }

        /// <summary>
        /// Candidates for the app-quit profile: active profiles whose status is the default
        /// signed-off status.
        /// </summary>
        public ListDictionary PresenceProfilesOnAppQuit
        {
            get
            {
                ListDictionary dictionary = new ListDictionary();
                foreach (CFGTemplatePresencePresenceProfile profile in this._adminPatterns)
                {
                    CFGTemplatePresenceAppointmentStatus status = this._appointmentStatusList[profile.AppointmentStatusGuid];
                    // The exact opposite of the DefaultProfileTemplates filter, so an active
                    // profile with a known status appears in exactly one of the two lists.
                    if ((profile.Active && (status != null)) && status.IsDefaultSignedOff)
                    {
                        dictionary.Add(profile.Id, profile.Name);
                    }
                }
                return dictionary;
            }
        }

        public string PresenceProfileOnAppStart
        {
            get
            {
                return this._presenceProfileOnAppStart;
            }
            set
            {
                if ((value == null) || (value.Trim() == ""))
                {
                    this._presenceProfileOnAppStart = "";
                }
                else
                {
                    this._presenceProfileOnAppStart = value.Trim();
                }
            }
        }

        /// <summary>
        /// Candidates for the app-start profile: active profiles whose status is the default
        /// signed-on status.
        /// </summary>
        public ListDictionary PresenceProfilesOnAppStart
        {
            get
            {
                ListDictionary dictionary = new ListDictionary();
                foreach (CFGTemplatePresencePresenceProfile profile in this._adminPatterns)
                {
                    CFGTemplatePresenceAppointmentStatus status = this._appointmentStatusList[profile.AppointmentStatusGuid];
                    // A profile can appear here and in DefaultProfileTemplates at the same time,
                    // since being signed on does not exclude it there.
                    if ((profile.Active && (status != null)) && status.IsDefaultSignedOn)
                    {
                        dictionary.Add(profile.Id, profile.Name);
                    }
                }
                return dictionary;
            }
        }

        public string PresenceProfileOnUserInactivity
        {
            get
            {
                return this._presenceProfileOnUserInactivity;
            }
            set
            {
                if ((value == null) || (value.Trim() == ""))
                {
                    this._presenceProfileOnUserInactivity = "";
                }
                else
                {
                    this._presenceProfileOnUserInactivity = value.Trim();
                }
            }
        }

        /// <summary>
        /// Candidates for the inactivity profile: active profiles whose status is flagged as away.
        /// </summary>
        public ListDictionary PresenceProfilesOnUserInactivity
        {
            get
            {
                ListDictionary dictionary = new ListDictionary();
                foreach (CFGTemplatePresencePresenceProfile profile in this._adminPatterns)
                {
                    CFGTemplatePresenceAppointmentStatus status = this._appointmentStatusList[profile.AppointmentStatusGuid];
                    // Profiles with a missing status or an inactive flag never qualify, the same
                    // as in the other candidate lists.
                    if ((profile.Active && (status != null)) && status.IsAway)
                    {
                        dictionary.Add(profile.Id, profile.Name);
                    }
                }
                return dictionary;
            }
        }

        /// <summary>
        /// Every status as StatusGuid to name, whether active or not; duplicate Guids would make
        /// Add throw.
        /// </summary>
        public ListDictionary PresenceStatus
        {
            get
            {
                ListDictionary dictionary = new ListDictionary();
                foreach (CFGTemplatePresenceAppointmentStatus status in this._appointmentStatusList)
                {
                    dictionary.Add(status.StatusGuid, status.Name);
                }
                return dictionary;
            }
        }

        /// <summary>
        /// Stored as given and passed to each profile built by CreateNewPresenceProfile.
        /// </summary>
        public uint ReadOnlyMask
        {
            get
            {
                return this._readOnlyMask;
            }
            set
            {
                this._readOnlyMask = value;
            }
        }

        public bool ResetUserChanges
        {
            get
            {
                return this._resetUserChanges;
            }
            set
            {
                this._resetUserChanges = value;
            }
        }

        /// <summary>
        /// Clamped to 1..120: 0 becomes 1, 200 becomes 120, 45 stays 45.
        /// </summary>
        public int SetInactiveAfter
        {
            get
            {
                return this._setInactiveAfter;
            }
            set
            {
                // Values below 1, including negatives, become 1.
                if (value < 1)
                {
                    this._setInactiveAfter = 1;
                }
                else if (value > 120)
                {
                    this._setInactiveAfter = 120;
                }
                else
                {
                    this._setInactiveAfter = value;
                }
            }
        }

        public bool SetInactiveWhenConsoleLocked
        {
            get
            {
                return this._setInactiveWhenConsoleLocked;
            }
            set
            {
                this._setInactiveWhenConsoleLocked = value;
            }
        }

        public bool SyncCalendarModeByServer
        {
            get
            {
                return this._syncCalendarModeByServer;
            }
            set
            {
                this._syncCalendarModeByServer = value;
            }
        }

        public bool SyncCalendarModeByClient
        {
            get
            {
                return this._syncCalendarModeByClient;
            }
            set
            {
                this._syncCalendarModeByClient = value;
            }
        }

        /// <summary>
        /// Forms an exclusive pair with SyncAppointmentsByCategoryOrStatus: setting one to true
        /// clears the other.
        /// </summary>
        public bool SyncAppointmentsByCategory
        {
            get
            {
                return this._syncAppointmentsByCategory;
            }
            set
            {
                this._syncAppointmentsByCategory = value;
                // Only a true value clears the partner; assigning false leaves both false, which
                // the setters allow.
                if (value)
                {
                    this._syncAppointmentsByCategoryOrStatus = false;
                }
            }
        }

        /// <summary>
        /// The mirror of SyncAppointmentsByCategory: true here clears that flag, false leaves it
        /// alone.
        /// </summary>
        public bool SyncAppointmentsByCategoryOrStatus
        {
            get
            {
                return this._syncAppointmentsByCategoryOrStatus;
            }
            set
            {
                this._syncAppointmentsByCategoryOrStatus = value;
                if (value)
                {
                    this._syncAppointmentsByCategory = false;
                }
            }
        }

        /// <summary>
        /// Clamped to 1..365: -5 becomes 1, 400 becomes 365, 30 stays 30.
        /// </summary>
        public int SyncPrefetch
        {
            get
            {
                return this._syncPrefetch;
            }
            set
            {
                if (value < 1)
                {
                    this._syncPrefetch = 1;
                }
                else if (value > 365)
                {
                    this._syncPrefetch = 365;
                }
                else
                {
                    this._syncPrefetch = value;
                }
            }
        }

        public bool UseSubjectAsTeamInfo
        {
            get
            {
                return this._useSubjectAsTeamInfo;
            }
            set
            {
                this._useSubjectAsTeamInfo = value;
            }
        }

        /// <summary>
        /// One of three Teams sync modes; setting any of them to true clears the other two, while
        /// setting false clears nothing, so all three can end up false.
        /// </summary>
        public bool MsTeamsNoSync
        {
            get
            {
                return this._msTeamsNoSync;
            }
            set
            {
                this._msTeamsNoSync = value;
                if (value)
                {
                    // The cascade goes through the setters with false, which do not cascade
                    // further, so there is no recursion; the right-hand assignment runs first.
                    MsTeamsSyncByTelephoneStatus = MsTeamsSyncByTelephoneAndPresenceStatus = false;
                }
            }
        }

        /// <summary>
        /// True clears MsTeamsSyncByTelephoneStatus and MsTeamsNoSync through their setters.
        /// </summary>
        public bool MsTeamsSyncByTelephoneAndPresenceStatus
        {
            get
            {
                return this._msTeamsSyncByTelephoneAndPresenceStatus;
            }
            set
            {
                this._msTeamsSyncByTelephoneAndPresenceStatus = value;
                if (value)
                {
                    MsTeamsSyncByTelephoneStatus = MsTeamsNoSync = false;
                }
            }
        }

        /// <summary>
        /// True clears MsTeamsSyncByTelephoneAndPresenceStatus and MsTeamsNoSync through their
        /// setters.
        /// </summary>
        public bool MsTeamsSyncByTelephoneStatus
        {
            get
            {
                return this._msTeamsSyncByTelephoneStatus;
            }
            set
            {
                this._msTeamsSyncByTelephoneStatus = value;
                if (value)
                {
                    MsTeamsSyncByTelephoneAndPresenceStatus = MsTeamsNoSync = false;
                }
            }
        }

        public bool MsTeamsRememberAccount
        {
            get
            {
                return this._msTeamsRememberAccount;
            }
            set
            {
                this._msTeamsRememberAccount = value;
            }
        }

        public bool MicrophoneUsageSyncEnabled
        {
            get
            {
                return microphoneUsageSyncEnabled;
            }
            set
            {
                microphoneUsageSyncEnabled = value;
            }
        }

        /// <summary>
        /// The editable process whitelist; the list is stored as given, so callers share the
        /// instance.
        /// </summary>
        public List<CFGMicrophoneUsageSyncProcessSettings> MicrophoneUsageSyncProcessWhitelist
        {
            get
            {
                return microphoneUsageSyncProcessWhitelist;
            }
            set
            {
                microphoneUsageSyncProcessWhitelist = value;
            }
        }

        /// <summary>
        /// Baseline for MicrophoneUsageSyncProcessWhitelistChanged, set by the caller after
        /// loading.
        /// </summary>
        public List<CFGMicrophoneUsageSyncProcessSettings> MicrophoneUsageSyncProcessWhitelistOriginal
        {
            get
            {
                return microphoneUsageSyncProcessWhitelistOriginal;
            }
            set
            {
                microphoneUsageSyncProcessWhitelistOriginal = value;
            }
        }

        /// <summary>
        /// Compares the whitelist with its baseline item by item at the same index, so reordering
        /// identical entries also counts as a change.
        /// </summary>
        public bool MicrophoneUsageSyncProcessWhitelistChanged
        {
            get
            {
                if (microphoneUsageSyncProcessWhitelist.Count != microphoneUsageSyncProcessWhitelistOriginal.Count)
                {
                    return true;
                }
                // With equal counts, entry i is checked against baseline entry i by process name,
                // active flag and display alias.
                for (int i = 0; i < microphoneUsageSyncProcessWhitelist.Count; i++)
                {
                    CFGMicrophoneUsageSyncProcessSettings microphoneProcess = microphoneUsageSyncProcessWhitelist[i];
                    CFGMicrophoneUsageSyncProcessSettings microphoneProcessInfo = microphoneUsageSyncProcessWhitelistOriginal[i];
                    if (microphoneProcessInfo == null || microphoneProcessInfo.ProcessName != microphoneProcess.ProcessName || microphoneProcessInfo.Active != microphoneProcess.Active || microphoneProcessInfo.DisplayAlias != microphoneProcess.DisplayAlias)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Registers which properties the base class should watch for changes; a new setting only
        /// triggers change handling once its name is added here.
        /// </summary>
        public void AddChangeListener()
        {
            // The first listener covers this class's own settings plus the name and description
            // parameters inherited from the base.
            base.AddChangeListener(new ATVisualParamChangeListener("CFGTemplatePresence", new string[] {
            "AllowAddProfileTemplates",
            "AlwaysUseDefaultProfileTemplate",
            "AutomaticActivationOnAppQuitDefaultsMode",
            "AutomaticActivationOnAppStartDefaultsMode",
            "AutomaticActivationOnUserInactivityDefaultsMode",
            "AutomaticCalendarSyncDefaultsMode",
            "AutomaticCalendarSyncEnabled",
            "AutomaticPresenceProfileActivationOnAppQuit",
            "AutomaticPresenceProfileActivationOnAppStart",
            "AutomaticPresenceProfileActivationOnUserInactivity",
            "CompatibilityEnabled",
            "DefaultProfileTemplate",
            "DeleteUserCreatedProfiles",
            ParamDescription,
            ParamName,
            "PresenceProfileOnAppQuit",
            "PresenceProfileOnAppStart",
            "PresenceProfileOnUserInactivity",
            "ResetUserChanges",
            "SetInactiveAfter",
            "SetInactiveWhenConsoleLocked",
            "SyncAppointmentsByCategory",
            "SyncAppointmentsByCategoryOrStatus",
            "SyncPrefetch",
            "UseSubjectAsTeamInfo",
            "SyncCalendarModeByServer",
            "SyncCalendarModeByClient",
            "MsTeamsNoSync",
            "MsTeamsSyncByTelephoneAndPresenceStatus",
            "MsTeamsSyncByTelephoneStatus",
            "MsTeamsRememberAccount",
            "AutomaticMsTeamsPresenceSyncDefaultsMode",
            "AllowClientSideOffice365Sync",
            "GraphApplicationForOffice365",
            "AllowGraphServerCalendarSync",
            "ServerCalendarSyncGraphAppEntryId",
            "MicrophoneUsageSyncEnabled",
            "MicrophoneUsageSyncProcessWhitelist"
           }));
            // A second listener is registered under the base class name for the inherited function
            // parameter only.
            base.AddChangeListener(new ATVisualParamChangeListener("CFGTemplateBase", new string[] { ParamFunction }));
        }

        /// <summary>
        /// Builds an empty profile preconfigured with localized forwarding texts and parameter
        /// metadata, ready for the admin to fill in.
        /// </summary>
        public CFGTemplatePresencePresenceProfile CreateNewPresenceProfile()
        {
            // Copies only the forwarding-related strings into a separate table for the profile;
            // keys missing from the text table are copied with a null value.
            ListDictionary dictionary = new ListDictionary();
            dictionary.Add("Ids_CallForwardingNumberTemplateMobile", this._texts["Ids_CallForwardingNumberTemplateMobile"]);
            dictionary.Add("Ids_CallForwardingNumberTemplatePrivate", this._texts["Ids_CallForwardingNumberTemplatePrivate"]);
            dictionary.Add("Ids_CallForwardingNumberTemplateVoicemailCompany", this._texts["Ids_CallForwardingNumberTemplateVoicemailCompany"]);
            dictionary.Add("Ids_CallForwardingNumberTemplateVoicemailPrivate", this._texts["Ids_CallForwardingNumberTemplateVoicemailPrivate"]);
            dictionary.Add("Ids_PresenceProfileTemplatesRedirectAll", this._texts["Ids_PresenceProfileTemplatesRedirectAll"]);
            dictionary.Add("Ids_PresenceProfileTemplatesRedirectBusy", this._texts["Ids_PresenceProfileTemplatesRedirectBusy"]);
            dictionary.Add("Ids_PresenceProfileTemplatesRedirectExternal", this._texts["Ids_PresenceProfileTemplatesRedirectExternal"]);
            dictionary.Add("Ids_PresenceProfileTemplatesRedirectFwdBusy", this._texts["Ids_PresenceProfileTemplatesRedirectFwdBusy"]);
            dictionary.Add("Ids_PresenceProfileTemplatesRedirectInternal", this._texts["Ids_PresenceProfileTemplatesRedirectInternal"]);
            dictionary.Add("Ids_PresenceProfileTemplatesRedirectNoChange", this._texts["Ids_PresenceProfileTemplatesRedirectNoChange"]);
            dictionary.Add("Ids_PresenceProfileTemplatesRedirectOff", this._texts["Ids_PresenceProfileTemplatesRedirectOff"]);
            dictionary.Add("Ids_PresenceProfileTemplatesRedirectTime", this._texts["Ids_PresenceProfileTemplatesRedirectTime"]);
            // The profile receives the same read-only mask and modes table instance as this
            // template.
            CFGTemplatePresencePresenceProfile profile = new CFGTemplatePresencePresenceProfile(this._readOnlyMask, this._defaultsModesList, dictionary);
            // The Id starts as the empty Guid string and is the same for every profile created
            // here.
            profile.Id = ATGuid.EmptyGuid().ToString();
            // Field metadata with localized labels for each profile property; fields with an empty
            // label get no visible caption.
            profile.SetParameterInfo(new ATVisualParameterInfo("Active", (string)this._texts["Ids_ProfileActive"], true, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo("AppointmentStatusGuid", (string)this._texts["Ids_PresenceState"], true, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo("CallForwardingDefaultsMode", "", true, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo("CallForwardingNumber", (string)this._texts["Ids_ForwardingNumber"], false, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo("CallForwardingNumberTemplateMobile", "", true, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo("CallForwardingNumberTemplateOff", "", true, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo("CallForwardingNumberTemplatePrivate", "", true, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo("CallForwardingNumberTemplateVoicemailCompany", "", true, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo("CallForwardingNumberTemplateVoicemailPrivate", "", true, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo("CallForwardingType", (string)this._texts["Ids_ForwardingType"], false, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo(ParamName, (string)this._texts["Ids_ProfileName"], true, ""));
            profile.SetParameterInfo(new ATVisualParameterInfo("TeamStatusText", (string)this._texts["Ids_TeamInfo"], false, ""));
            return profile;
        }

        /// <summary>
        /// Looks up the default status text stored under the given pattern name.
        /// </summary>
        public string GetDefaultStatusText(string a_patternName)
        {
            try
            {
                // A missing key yields null and the ToString call throws, and a null key makes the
                // indexer throw; the catch turns both into an empty string.
                return this._defaultsStatusTextList[a_patternName].ToString();
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Hides the Active and status editors on a profile chosen as default, quit, start or
        /// inactivity profile, and shows them otherwise.
        /// </summary>
        public void SetParameterInfoAdminPattern(CFGTemplatePresencePresenceProfile adminPattern)
        {
            if (adminPattern != null)
            {
                ATVisualParameterInfo paramInfo = adminPattern.GetParamInfo("Active");
                ATVisualParameterInfo info2 = adminPattern.GetParamInfo("AppointmentStatusGuid");
                // Matches by comparing the profile Id with the four stored selection strings; an
                // unselected setting holds the empty string and matches no real Id.
                if (((adminPattern.Id.Equals(this.DefaultProfileTemplate) || adminPattern.Id.Equals(this.PresenceProfileOnAppQuit)) || (adminPattern.Id.Equals(this.PresenceProfileOnAppStart) || adminPattern.Id.Equals(this.PresenceProfileOnUserInactivity))))
                {
                    // The candidate lists filter on Active and status, so editing either field on
                    // a selected profile could drop it from the list its selection comes from.
                    paramInfo.VisualInfo = ATVisualServices.EnVisualInfo.Invisible;
                    info2.VisualInfo = ATVisualServices.EnVisualInfo.Invisible;
                }
                else
                {
                    paramInfo.VisualInfo = ATVisualServices.EnVisualInfo.Normal;
                    info2.VisualInfo = ATVisualServices.EnVisualInfo.Normal;
                }
            }
        }

        /// <summary>
        /// Returns the localized display name of this template type rather than any setting value.
        /// </summary>
        public override string ToString()
        {
            return ResX.Ids_Settings_TemplatePresence;
        }

        /// <summary>
        /// Baseline for AppointmentStatusListChanged; the constructor never leaves it null.
        /// </summary>
        [DataMember]
        private CFGTemplatePresenceAppointmentStatusList _appointmentStatusListOriginal;
        /// <summary>
        /// Backing fields for the five defaults modes, all set to OnReadOnly by the constructor.
        /// </summary>
        [DataMember]
        private DefaultsModes _automaticActivationOnAppQuitDefaultsMode;
        [DataMember]
        private DefaultsModes _automaticActivationOnAppStartDefaultsMode;
        [DataMember]
        private DefaultsModes _automaticActivationOnUserInactivityDefaultsMode;
        [DataMember]
        private DefaultsModes _automaticCalendarSyncDefaultsMode;
        [DataMember]
        private DefaultsModes _automaticMsTeamsPresenceSyncDefaultsMode;
        [DataMember]
        private bool _automaticCalendarSyncEnabled;
        [DataMember]
        private bool _automaticPresenceProfileActivationOnAppQuit;
        [DataMember]
        private bool _automaticPresenceProfileActivationOnAppStart;
        [DataMember]
        private bool _automaticPresenceProfileActivationOnUserInactivity;
        [DataMember]
        private bool _compatibilityEnabled;
        [DataMember]
        private string _defaultProfileTemplate;
        /// <summary>
        /// Modes table shared with the profiles created by CreateNewPresenceProfile.
        /// </summary>
        [DataMember]
        private ListDictionary _defaultsModesList;
        /// <summary>
        /// Read only through GetDefaultStatusText, keyed by pattern name.
        /// </summary>
        [DataMember]
        private ListDictionary _defaultsStatusTextList;
        [DataMember]
        private bool _deleteUserCreatedProfiles;
        [DataMember]
        private ListDictionary _forwardingTypes;
        [DataMember]
        private string _presenceProfileOnAppQuit;
        [DataMember]
        private string _presenceProfileOnAppStart;
        [DataMember]
        private string _presenceProfileOnUserInactivity;
        /// <summary>
        /// Copied into each new profile; its bits are not interpreted in this class.
        /// </summary>
        [DataMember]
        private uint _readOnlyMask;
        [DataMember]
        private bool _resetUserChanges;
        /// <summary>
        /// Always kept within 1..120 by the property setter.
        /// </summary>
        [DataMember]
        private int _setInactiveAfter;
        [DataMember]
        private bool _setInactiveWhenConsoleLocked;
        [DataMember]
        private bool _syncAppointmentsByCategory;
        [DataMember]
        private bool _syncAppointmentsByCategoryOrStatus;
        [DataMember]
        private bool _syncCalendarModeByServer;
        [DataMember]
        private bool _syncCalendarModeByClient;
        /// <summary>
        /// Always kept within 1..365 by the property setter.
        /// </summary>
        [DataMember]
        private int _syncPrefetch;
        /// <summary>
        /// Localized strings keyed by resource Id; they supply grid column captions and the labels
        /// of new profiles.
        /// </summary>
        [DataMember]
        private ListDictionary _texts;
        [DataMember]
        private bool _useSubjectAsTeamInfo;
        [DataMember]
        private bool _msTeamsNoSync;
        [DataMember]
        private bool _msTeamsSyncByTelephoneAndPresenceStatus;
        [DataMember]
        private bool _msTeamsSyncByTelephoneStatus;
        [DataMember]
        private bool _msTeamsRememberAccount;
        [DataMember]
        private bool microphoneUsageSyncEnabled;
        /// <summary>
        /// Not null after construction, but the public setter accepts any value.
        /// </summary>
        [DataMember]
        private List<CFGMicrophoneUsageSyncProcessSettings> microphoneUsageSyncProcessWhitelist;
        /// <summary>
        /// Compared by index against the working whitelist.
        /// </summary>
        [DataMember]
        private List<CFGMicrophoneUsageSyncProcessSettings> microphoneUsageSyncProcessWhitelistOriginal;
        [DataMember]
        private bool _allowClientSideOffice365Sync;
        /// <summary>
        /// Holds only client calendar sync apps after the constructor filter.
        /// </summary>
        [DataMember]
        private List<CFGGraphApp> _graphApplicationsForOffice365;
        /// <summary>
        /// Stored as the EntryId text of the chosen app, or empty when none.
        /// </summary>
        [DataMember]
        private string _graphApplicationForOffice365;

        [DataMember]
        private bool _allowGraphServerCalendarSync;
        /// <summary>
        /// Holds only server calendar sync apps after the constructor filter.
        /// </summary>
        [DataMember]
        private List<CFGGraphApp> _serverCalendarSyncGraphApps;
        [DataMember]
        private string _serverCalendarSyncGraphAppEntryId;

        /// <summary>
        /// Modes assigned to settings; explicit values start at 1, so there is no member for 0.
        /// </summary>
        [DataContract]
        public enum DefaultsModes
        {
            /// <summary>
            /// EnumMember lets each value appear in serialized data under its member name.
            /// </summary>
            [EnumMember]
            On = 1,
            [EnumMember]
            OnReadOnly = 2
        }
    }
}
