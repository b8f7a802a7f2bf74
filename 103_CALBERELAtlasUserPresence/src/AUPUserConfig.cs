/*
 * Holds one user's presence automation settings as a serializable object that raises
 * property-change notifications, grouped into groupware calendar sync, away detection, signed-on
 * and signed-off handling, agent login, Teams sync and microphone-usage sync. Each public setter
 * writes its backing field through the base class Set together with a static descriptor, and
 * paired properties feed into each other: a pattern item setter stores only the item's guid, and
 * the guid setter then raises the item's notification, while AwayFlagTerminalLock edits one bit of
 * AwayFlags. Pattern items and pattern lists are looked up on each read through an
 * AUPClientExtension found for this object, and the Extensions collection backs that lookup.
 * Version and the read-only mask come from the constructor or the static setters, and the mask is
 * only reported through the *Readonly properties.
 */
using CALBEREL.Atlas.Model;
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;

namespace CALBEREL.Atlas.UserPresence
{
    /// <summary>
    /// Only fields marked DataMember are written by the data contract serializer. That serializer
    /// does not run constructors or field initializers, so a member missing from an older payload
    /// stays at its type default rather than the initializer shown. For example, AwayAutoMinutes
    /// would read 0, not 10, and the range check in its setter is not applied either.
    /// </summary>
    [DataContract]
    [Serializable]
    public class AUPUserConfig : ATPropertyChangedBase, ICloneable, IATExtensibleObject<AUPUserConfig>
    {
        /// <summary>
        /// One descriptor per notifying property. Each setter passes its descriptor to
        /// Set, so a renamed property keeps working only while the lambda
        /// here still points to it.
        /// </summary>
        public static readonly ATPropertyInfo GroupWareAutoEnabledProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareAutoEnabled);
        public static readonly ATPropertyInfo GroupWareSyncMethodeByServerProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareSyncMethodeByServer);
        public static readonly ATPropertyInfo GroupWareLocalSyncTypeProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareLocalSyncType);
        /// <summary>
        /// This descriptor's name says GraphItemId, but its lambda captures
        /// GroupWareCalendarSyncGraphAppEntryId, and that property's setter passes it to Set.
        /// Listeners therefore match on whatever this descriptor reports, so keep the two aligned
        /// when renaming either one.
        /// </summary>
        public static readonly ATPropertyInfo GroupWareCalendarSyncGraphItemIdProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareCalendarSyncGraphAppEntryId);
        public static readonly ATPropertyInfo GroupWareOutlook365AppIdProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareOutlook365AppId);
        public static readonly ATPropertyInfo GroupWareOutlook365AppNameProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareOutlook365AppName);
        public static readonly ATPropertyInfo GroupWareOutlook365TenantProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareOutlook365Tenant);
        public static readonly ATPropertyInfo GroupWareSyncDaysProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareSyncDays);

        /// <summary>
        /// The *DefaultPatternItemProperty descriptors are never passed to Set, because the item
        /// properties have no backing field of their own. The matching guid setters raise them
        /// instead, and only when the guid changes.
        /// </summary>
        public static readonly ATPropertyInfo GroupWareDefaultPatternProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareDefaultPattern);
        public static readonly ATPropertyInfo GroupWareDefaultPatternItemProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareDefaultPatternItem);
        public static readonly ATPropertyInfo GroupWareFlagsProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.GroupWareFlags);

        public static readonly ATPropertyInfo AwayAutoEnabledProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.AwayAutoEnabled);
        public static readonly ATPropertyInfo AwayDefaultPatternProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.AwayDefaultPattern);
        public static readonly ATPropertyInfo AwayDefaultPatternItemProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.AwayDefaultPatternItem);
        public static readonly ATPropertyInfo AwayFlagsProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.AwayFlags);
        /// <summary>
        /// No setter passes this descriptor to Set. The AwayFlags setter raises it directly with
        /// the old and new bool values, and only when the TerminalLockEnabled bit flips.
        /// </summary>
        public static readonly ATPropertyInfo AwayFlagTerminalLockProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.AwayFlagTerminalLock);
        public static readonly ATPropertyInfo AwayAutoMinutesProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.AwayAutoMinutes);

        public static readonly ATPropertyInfo SignedOnAutoEnabledProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.SignedOnAutoEnabled);
        public static readonly ATPropertyInfo SignedOnDefaultPatternProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.SignedOnDefaultPattern);
        public static readonly ATPropertyInfo SignedOnDefaultPatternItemProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.SignedOnDefaultPatternItem);
        public static readonly ATPropertyInfo SignedOffAutoEnabledProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.SignedOffAutoEnabled);
        public static readonly ATPropertyInfo SignedOffDefaultPatternProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.SignedOffDefaultPattern);
        public static readonly ATPropertyInfo SignedOffDefaultPatternItemProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.SignedOffDefaultPatternItem);

        public static readonly ATPropertyInfo AgentEnabledProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.AgentEnabled);
        public static readonly ATPropertyInfo AgentIDProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.AgentID);
        public static readonly ATPropertyInfo AgentPINProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.AgentPIN);

        public static readonly ATPropertyInfo MsTeamsSyncTypeProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.MsTeamsSyncType);
        public static readonly ATPropertyInfo MsTeamsRememberAccountProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.MsTeamsRememberAccount);

        public static readonly ATPropertyInfo MicrophoneUsageSyncEnabledProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.MicrophoneUsageSyncEnabled);
        public static readonly ATPropertyInfo MicrophoneUsageSyncWhitelistProperty
            = ATPropertyInfo.Create((AUPUserConfig c) => c.MicrophoneUsageSyncWhitelist);

        /// <summary>
        /// Keeps every field initializer, so Version is V3 and the mask is Empty, which makes every
        /// *Readonly property return false.
        /// </summary>
        public AUPUserConfig()
        {
        }

        /// <summary>
        /// The mask chosen here decides which *Readonly properties return true. For example, a mask
        /// holding Away and Agent makes AwayReadonly and AgentReadonly true and leaves the rest
        /// false.
        /// </summary>
        public AUPUserConfig(AUPVersion a_version, AUPUserConfigData a_readonlyMask)
        {
            this.m_version = a_version;
            this.m_readonlyMask = a_readonlyMask;
        }

        // GroupWares

        public bool GroupWareReadonly { get { return (this.m_readonlyMask & AUPUserConfigData.GroupWare) != 0; } }

        [DataMember()]
        bool m_groupWareAutoEnabled;
        [ATSupportPropertyChanged()]
        public bool GroupWareAutoEnabled
        {
            set
            {
                Set(ref this.m_groupWareAutoEnabled, value, GroupWareAutoEnabledProperty);
            }

            get
            {
                return this.m_groupWareAutoEnabled;
            }
        }

        [DataMember()]
        bool m_groupWareSyncMethodeByServer;
        [ATSupportPropertyChanged()]
        public bool GroupWareSyncMethodeByServer
        {
            set
            {
                Set(ref this.m_groupWareSyncMethodeByServer, value, GroupWareSyncMethodeByServerProperty);
            }

            get
            {
                return m_groupWareSyncMethodeByServer;
            }
        }

        /// <summary>
        /// Local sync defaults to SyncWithMapiOrNotes when the object is created through a
        /// constructor. Whether the server or the local method applies depends on
        /// GroupWareSyncMethodeByServer, which is stored separately.
        /// </summary>
        [DataMember()]
        AUPGroupWareLocalSyncType m_groupWareLocalSyncType = AUPGroupWareLocalSyncType.SyncWithMapiOrNotes;
        [ATSupportPropertyChanged()]
        public AUPGroupWareLocalSyncType GroupWareLocalSyncType
        {
            set
            {
                Set(ref this.m_groupWareLocalSyncType, value, GroupWareLocalSyncTypeProperty);
            }

            get
            {
                return m_groupWareLocalSyncType;
            }
        }

        [DataMember()]
        AUPGroupWareServerSyncType _groupWareServerSyncType = AUPGroupWareServerSyncType.SyncWithOutlook365;

        [ATSupportPropertyChanged()]
        public AUPGroupWareServerSyncType GroupWareServerSyncType
        {
            set
            {
                // This setter passes no descriptor and names the property with a literal string. A
                // rename of the property has to update this string by hand, because nothing checks
                // it at compile time.
                Set(ref this._groupWareServerSyncType, value, null, null, "GroupWareServerSyncType");
            }

            get
            {
                return this._groupWareServerSyncType;
            }
        }

        [DataMember()]
        string _groupWareCalendarSyncGraphAppEntryId = string.Empty;

        [ATSupportPropertyChanged()]
        public string GroupWareCalendarSyncGraphAppEntryId
        {
            set
            {
                Set(ref this._groupWareCalendarSyncGraphAppEntryId, value, GroupWareCalendarSyncGraphItemIdProperty);
            }

            get
            {
                return this._groupWareCalendarSyncGraphAppEntryId;
            }
        }


        [DataMember()]
        string m_groupWareOutlook365AppId = string.Empty;

        [ATSupportPropertyChanged()]
        public string GroupWareOutlook365AppId
        {
            set
            {
                Set(ref this.m_groupWareOutlook365AppId, value, GroupWareOutlook365AppIdProperty);
            }

            get
            {
                return this.m_groupWareOutlook365AppId;
            }
        }

        [DataMember()]
        string m_groupWareOutlook365AppName = string.Empty;

        [ATSupportPropertyChanged()]
        public string GroupWareOutlook365AppName
        {
            set
            {
                Set(ref this.m_groupWareOutlook365AppName, value, GroupWareOutlook365AppNameProperty);
            }

            get
            {
                return this.m_groupWareOutlook365AppName;
            }
        }

        [DataMember()]
        string m_groupWareOutlook365Tenant = string.Empty;

        [ATSupportPropertyChanged()]
        public string GroupWareOutlook365Tenant
        {
            set
            {
                Set(ref this.m_groupWareOutlook365Tenant, value, GroupWareOutlook365TenantProperty);
            }

            get
            {
                return this.m_groupWareOutlook365Tenant;
            }
        }

        [DataMember()]
        int m_groupWareSyncDays = 30;

        [ATSupportPropertyChanged()]
        public int GroupWareSyncDays
        {
            set
            {
                // Only 1 to 500 days are accepted, inclusive. For example, 0 or 501 throws before
                // Set runs, so the stored value and any notification stay untouched, while 500 is
                // stored.
                if (value <= 0 || value > 500)
                    throw new ArgumentOutOfRangeException();

                Set(ref this.m_groupWareSyncDays, value, GroupWareSyncDaysProperty);
            }

            get
            {
                return this.m_groupWareSyncDays;
            }
        }

        [DataMember()]
        ATGuid m_groupWareDefaultPattern = ATGuid.EmptyGuid();
        [ATSupportPropertyChanged()]
        public ATGuid GroupWareDefaultPattern
        {
            set
            {
                // Notifications are suspended so that the pattern change and the dependent item
                // change are delivered together. The item notification is raised only when the
                // guid actually changed, as reported by Set.
                using (SuspendPropertyChanged())
                    if (Set(ref this.m_groupWareDefaultPattern, value, GroupWareDefaultPatternProperty))
                        RaisePropertyChanged<IAUPAppointmentPattern>(GroupWareDefaultPatternItemProperty);
            }

            get
            {
                return this.m_groupWareDefaultPattern;
            }
        }

        [ATSupportPropertyChanged()]
        public IAUPAppointmentPattern GroupWareDefaultPatternItem
        {
            set
            {
                // A null item maps to the empty guid, so clearing the selection goes through the
                // same guid setter and the same notification path as picking a pattern.
                if (value == null)
                    GroupWareDefaultPattern = ATGuid.EmptyGuid();
                else
                    GroupWareDefaultPattern = value.Guid;
            }

            get
            {
                // Nothing is cached, so each read resolves the stored guid again through
                // FindPattern. An empty guid, or a guid with no matching pattern, yields whatever
                // FindPattern returns for that case.
                return AUPClientExtension.FindPattern(this, GroupWareDefaultPattern);
            }
        }

        public ATReadOnlyObservableCollection<IAUPAppointmentPattern> GroupWareDefaultPatternList
        {
            get
            {
                // Returns null when no client extension is found for this object. Callers that
                // bind to the list must handle null until an extension is attached.
                AUPClientExtension extension = AUPClientExtension.FindExtension(this);
                if (extension != null)
                    return extension.GroupWarePatterns;

                return null;
            }
        }

        [DataMember()]
        AUPGroupWareFlags m_groupWareFlags;
        [ATSupportPropertyChanged()]
        public AUPGroupWareFlags GroupWareFlags
        {
            set
            {
                Set(ref this.m_groupWareFlags, value, GroupWareFlagsProperty);
            }

            get
            {
                return this.m_groupWareFlags;
            }
        }

        // Away

        public bool AwayReadonly { get { return (this.m_readonlyMask & AUPUserConfigData.Away) != 0; } }

        /// <summary>
        /// The away, signed-on and signed-off automations default to enabled. Groupware automation
        /// and the agent default to false, because they have no initializer.
        /// </summary>
        [DataMember()]
        bool m_awayAutoEnabled = true;
        [ATSupportPropertyChanged()]
        public bool AwayAutoEnabled
        {
            set
            {
                Set(ref this.m_awayAutoEnabled, value, AwayAutoEnabledProperty);
            }

            get
            {
                return this.m_awayAutoEnabled;
            }
        }

        [DataMember()]
        ATGuid m_awayDefaultPattern = ATGuid.EmptyGuid();
        [ATSupportPropertyChanged()]
        public ATGuid AwayDefaultPattern
        {
            set
            {
                // Same scheme as GroupWareDefaultPattern: the guid change and the dependent item
                // notification are raised inside one suspended scope, and the item notification is
                // raised only when Set returns true.
                using (SuspendPropertyChanged())
                    if (Set(ref this.m_awayDefaultPattern, value, AwayDefaultPatternProperty))
                        RaisePropertyChanged<IAUPAppointmentPattern>(AwayDefaultPatternItemProperty);
            }

            get
            {
                return this.m_awayDefaultPattern;
            }
        }

        [ATSupportPropertyChanged()]
        public IAUPAppointmentPattern AwayDefaultPatternItem
        {
            set
            {
                if (value == null)
                    AwayDefaultPattern = ATGuid.EmptyGuid();
                else
                    AwayDefaultPattern = value.Guid;
            }

            get
            {
                return AUPClientExtension.FindPattern(this, AwayDefaultPattern);
            }
        }

        public ATReadOnlyObservableCollection<IAUPAppointmentPattern> AwayDefaultPatternList
        {
            get
            {
                AUPClientExtension extension = AUPClientExtension.FindExtension(this);
                if (extension != null)
                    return extension.AwayPatterns;

                return null;
            }
        }

        [DataMember()]
        AUPAwayFlags m_awayFlags;
        [ATSupportPropertyChanged()]
        public AUPAwayFlags AwayFlags
        {
            set
            {
                // The old flags must be read before Set, because once Set returns the field
                // already holds the new value. The comparison below needs both values.
                AUPAwayFlags oldValue = this.m_awayFlags;
                // A derived notification is raised only when the TerminalLockEnabled bit itself
                // differs. For example, going from TerminalLockEnabled to no flags raises
                // AwayFlagTerminalLock with true then false, while a change to other bits alone
                // raises only AwayFlags.
                using (SuspendPropertyChanged())
                    if (Set(ref this.m_awayFlags, value, AwayFlagsProperty))
                        if (oldValue.HasFlag(AUPAwayFlags.TerminalLockEnabled) !=
                                value.HasFlag(AUPAwayFlags.TerminalLockEnabled))
                            RaisePropertyChanged(AwayFlagTerminalLockProperty,
                                oldValue.HasFlag(AUPAwayFlags.TerminalLockEnabled),
                                value.HasFlag(AUPAwayFlags.TerminalLockEnabled));
            }

            get
            {
                return this.m_awayFlags;
            }
        }

        [ATSupportPropertyChanged()]
        public bool AwayFlagTerminalLock
        {
            set
            {
                // Each compound assignment reads AwayFlags and writes back through its setter, so
                // every other bit is kept and the AwayFlags and AwayFlagTerminalLock notifications
                // both come from that setter.
                if (value)
                    AwayFlags |= AUPAwayFlags.TerminalLockEnabled;
                else
                    AwayFlags &= ~AUPAwayFlags.TerminalLockEnabled;
            }

            get
            {
                return AwayFlags.HasFlag(AUPAwayFlags.TerminalLockEnabled);
            }
        }

        [DataMember()]
        int m_awayAutoMinutes = 10;

        [ATSupportPropertyChanged()]
        public int AwayAutoMinutes
        {
            set
            {
                // Accepts 1 to 120 minutes, inclusive. For example, 0 or 121 throws before the
                // field changes.
                if (value <= 0 || value > 120)
                    throw new ArgumentOutOfRangeException();

                Set(ref this.m_awayAutoMinutes, value, AwayAutoMinutesProperty);
            }

            get
            {
                return this.m_awayAutoMinutes;
            }
        }

        // Signed On

        public bool SignedOnReadonly { get { return (this.m_readonlyMask & AUPUserConfigData.SignedOn) != 0; } }

        [DataMember()]
        bool m_signedOnAutoEnabled = true;
        [ATSupportPropertyChanged()]
        public bool SignedOnAutoEnabled
        {
            set
            {
                Set(ref this.m_signedOnAutoEnabled, value, SignedOnAutoEnabledProperty);
            }

            get
            {
                return this.m_signedOnAutoEnabled;
            }
        }

        [DataMember()]
        ATGuid m_signedOnDefaultPattern = ATGuid.EmptyGuid();
        [ATSupportPropertyChanged()]
        public ATGuid SignedOnDefaultPattern
        {
            set
            {
                using (SuspendPropertyChanged())
                    if (Set(ref this.m_signedOnDefaultPattern, value, SignedOnDefaultPatternProperty))
                        RaisePropertyChanged<IAUPAppointmentPattern>(SignedOnDefaultPatternItemProperty);
            }

            get
            {
                return this.m_signedOnDefaultPattern;
            }
        }

        [ATSupportPropertyChanged()]
        public IAUPAppointmentPattern SignedOnDefaultPatternItem
        {
            set
            {
                if (value == null)
                    SignedOnDefaultPattern = ATGuid.EmptyGuid();
                else
                    SignedOnDefaultPattern = value.Guid;
            }

            get
            {
                return AUPClientExtension.FindPattern(this, SignedOnDefaultPattern);
            }
        }

        public ATReadOnlyObservableCollection<IAUPAppointmentPattern> SignedOnDefaultPatternList
        {
            get
            {
                // Same lookup as the other pattern lists: null when no client extension is found,
                // otherwise that extension's SignedOnPatterns.
                AUPClientExtension extension = AUPClientExtension.FindExtension(this);
                if (extension != null)
                    return extension.SignedOnPatterns;

                return null;
            }
        }

        // Signed Off

        public bool SignedOffReadonly { get { return (this.m_readonlyMask & AUPUserConfigData.SignedOff) != 0; } }

        [DataMember()]
        bool m_signedOffAutoEnabled = true;
        [ATSupportPropertyChanged()]
        public bool SignedOffAutoEnabled
        {
            set
            {
                Set(ref this.m_signedOffAutoEnabled, value, SignedOffAutoEnabledProperty);
            }

            get
            {
                return this.m_signedOffAutoEnabled;
            }
        }

        [DataMember()]
        ATGuid m_signedOffDefaultPattern = ATGuid.EmptyGuid();
        [ATSupportPropertyChanged()]
        public ATGuid SignedOffDefaultPattern
        {
            set
            {
                using (SuspendPropertyChanged())
                    if (Set(ref this.m_signedOffDefaultPattern, value, SignedOffDefaultPatternProperty))
                        RaisePropertyChanged<IAUPAppointmentPattern>(SignedOffDefaultPatternItemProperty);
            }

            get
            {
                return this.m_signedOffDefaultPattern;
            }
        }

        [ATSupportPropertyChanged()]
        public IAUPAppointmentPattern SignedOffDefaultPatternItem
        {
            set
            {
                if (value == null)
                    SignedOffDefaultPattern = ATGuid.EmptyGuid();
                else
                    SignedOffDefaultPattern = value.Guid;
            }

            get
            {
                return AUPClientExtension.FindPattern(this, SignedOffDefaultPattern);
            }
        }

        public ATReadOnlyObservableCollection<IAUPAppointmentPattern> SignedOffDefaultPatternList
        {
            get
            {
                // Returns null without an extension, otherwise the extension's SignedOffPatterns
                // collection.
                AUPClientExtension extension = AUPClientExtension.FindExtension(this);
                if (extension != null)
                    return extension.SignedOffPatterns;

                return null;
            }
        }

        // Agent

        public bool AgentReadonly { get { return (this.m_readonlyMask & AUPUserConfigData.Agent) != 0; } }

        [DataMember()]
        bool m_agentEnabled;
        [ATSupportPropertyChanged()]
        public bool AgentEnabled
        {
            set
            {
                Set(ref this.m_agentEnabled, value, AgentEnabledProperty);
            }
            get
            {
                return m_agentEnabled;
            }
        }

        [DataMember()]
        string m_agentID = "";

        [ATSupportPropertyChanged()]
        public string AgentID
        {
            set
            {
                // Null throws ArgumentOutOfRangeException, while the empty string, which is also
                // the default, is accepted. AgentPIN uses the same rule.
                if (value == null)
                    throw new ArgumentOutOfRangeException();

                Set(ref this.m_agentID, value, AgentIDProperty);
            }

            get
            {
                return this.m_agentID;
            }
        }

        [DataMember()]
        string m_agentPIN = "";

        [ATSupportPropertyChanged()]
        public string AgentPIN
        {
            set
            {
                if (value == null)
                    throw new ArgumentOutOfRangeException();

                Set(ref this.m_agentPIN, value, AgentPINProperty);
            }

            get
            {
                return this.m_agentPIN;
            }
        }

        /// <summary>
        /// Each *Readonly property tests one bit of the mask. For example, a mask of Empty returns
        /// false for all of them. The setters in this class never consult the mask, so enforcing it
        /// is up to callers.
        /// </summary>
        public bool MsTeamsReadonly { get { return (this.m_readonlyMask & AUPUserConfigData.MsTeams) != 0; } }

        [DataMember()]
        AUPMsTeamsSyncType m_msTeamsSyncType = AUPMsTeamsSyncType.SyncTelephonyAndPresence;
        [ATSupportPropertyChanged()]
        public AUPMsTeamsSyncType MsTeamsSyncType
        {
            set
            {
                Set(ref this.m_msTeamsSyncType, value, MsTeamsSyncTypeProperty);
            }

            get
            {
                return m_msTeamsSyncType;
            }
        }

        [DataMember()]
        bool m_msTeamsRememberAccount;
        [ATSupportPropertyChanged()]
        public bool MsTeamsRememberAccount
        {
            set
            {
                Set(ref this.m_msTeamsRememberAccount, value, MsTeamsRememberAccountProperty);
            }

            get
            {
                return m_msTeamsRememberAccount;
            }
        }

        [DataMember()]
        bool m_microphoneUsageSyncEnabled;
        [ATSupportPropertyChanged()]
        public bool MicrophoneUsageSyncEnabled
        {
            set
            {
                Set(ref this.m_microphoneUsageSyncEnabled, value, MicrophoneUsageSyncEnabledProperty);
            }

            get
            {
                return m_microphoneUsageSyncEnabled;
            }
        }

        /// <summary>
        /// Starts from the collection that DefaultWhitelist returns. The setter does no null check,
        /// so null can be stored here and then read back.
        /// </summary>
        [DataMember()]
        MicrophoneUsageSyncProcessEntryCollection m_microphoneUsageSyncWhitelist =
            MicrophoneUsageSyncProcessEntryCollection.DefaultWhitelist();

        [ATSupportPropertyChanged()]
        public MicrophoneUsageSyncProcessEntryCollection MicrophoneUsageSyncWhitelist
        {
            set
            {
                Set(ref this.m_microphoneUsageSyncWhitelist, value, MicrophoneUsageSyncWhitelistProperty);
            }

            get
            {
                return m_microphoneUsageSyncWhitelist;
            }
        }

        // The meta data.

        /// <summary>
        /// Only for internal use!
        /// </summary>
        /// <param name="a_obj"></param>
        /// <param name="a_version"></param>
        public static void SetVersion(AUPUserConfig a_obj, AUPVersion a_version)
        {
            // Writes the field directly and raises no property-change notification. A null a_obj
            // throws NullReferenceException. SetReadonlyMask follows the same pattern.
            a_obj.m_version = a_version;
        }

        /// <summary>
        /// V3 is the value used by the parameterless constructor. The other constructor and
        /// SetVersion replace it.
        /// </summary>
        [DataMember()]
        AUPVersion m_version = AUPVersion.V3;

        public AUPVersion Version
        {
            get
            {
                return m_version;
            }
        }

        /// <summary>
        /// Only for internal use!
        /// </summary>
        /// <param name="a_obj"></param>
        /// <param name="a_readonlyMask"></param>
        public static void SetReadonlyMask(AUPUserConfig a_obj, AUPUserConfigData a_readonlyMask)
        {
            a_obj.m_readonlyMask = a_readonlyMask;
        }

        /// <summary>
        /// Serialized with the other settings, so a deserialized copy keeps the read-only bits it
        /// was stored with.
        /// </summary>
        [DataMember()]
        AUPUserConfigData m_readonlyMask = AUPUserConfigData.Empty;

        public AUPUserConfigData ReadonlyMask
        {
            get
            {
                return m_readonlyMask;
            }
        }

        public AUPUserConfig Clone()
        {
            // MemberwiseClone is shallow. Strings and value fields are copied, but reference
            // fields such as the whitelist collection, ExtensionData and an already created
            // m_extensions are shared, so the clone starts with the same extension collection that
            // was built for the original.
            return (AUPUserConfig)this.MemberwiseClone();
        }

        /// <summary>
        /// Explicit ICloneable implementation that returns the same shallow copy as the typed
        /// Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        // IExtensibleObject

        [NonSerialized]
        IExtensionCollection<AUPUserConfig> m_extensions;

        public IExtensionCollection<AUPUserConfig> Extensions
        {
            get
            {
                // Lazy creation that is safe under races. If two threads both see null,
                // CompareExchange stores only the first collection, and the other is discarded.
                // The field is then read again so both threads return the stored instance. Because
                // the field is NonSerialized and has no DataMember, it is null after
                // deserialization and is rebuilt here.
                if (this.m_extensions == null)
                    Interlocked.CompareExchange<IExtensionCollection<AUPUserConfig>>(
                        ref this.m_extensions, new ExtensionCollection<AUPUserConfig>(this), null);

                return m_extensions;
            }
        }

        public bool HasExtensions
        {
            get
            {
                // Checks the field instead of the Extensions property, so asking does not create
                // an empty collection.
                return m_extensions != null && m_extensions.Count > 0;
            }
        }

        public void ClearExtensions()
        {
            // Does nothing when the collection was never created. Otherwise it empties the
            // existing collection and keeps it in place.
            if (m_extensions != null)
                m_extensions.Clear();
        }

        public override string ToString()
        {
            // Builds a diagnostic string from most settings and ends with the read-only mask and a
            // closing parenthesis. It includes AgentID but not AgentPIN, pattern guids, away
            // minutes, sync days or the microphone whitelist.
            return "AUPUserConfig(" +
                String.Format("ASOn:{0},", SignedOnAutoEnabled) +
                String.Format("ASOff:{0},", SignedOffAutoEnabled) +
                String.Format("AAway:{0},", AwayAutoEnabled) +
                String.Format("GW:{0}/server-{1}/{2}," + "GWServerSyncType:{3}", GroupWareAutoEnabled, GroupWareSyncMethodeByServer, GroupWareFlags, GroupWareServerSyncType) +
                String.Format("GWServerCalendarSyncGraphAppEntryId:{0}", GroupWareCalendarSyncGraphAppEntryId) +
                String.Format("GWLocalSyncType:{0}", GroupWareLocalSyncType) +
                String.Format("GWOutlook365AppId:{0}", GroupWareOutlook365AppId) +
                String.Format("GWOutlook365AppName:{0}", GroupWareOutlook365AppName) +
                String.Format("GWOutlook365Tenant:{0}", GroupWareOutlook365Tenant) +
                String.Format("Agent:{0}/{1},", AgentEnabled, AgentID) +
                String.Format("MSTeams:{0}/rem account:{1}", MsTeamsSyncType, MsTeamsRememberAccount) +
                String.Format("MicSyncEnabled:{0}", MicrophoneUsageSyncEnabled) +
                String.Format("{0})", ReadonlyMask);
        }

        #region IExtensibleDataObject Members

        /// <summary>
        /// An auto property with no DataMember attribute, so it is not written as a named member. A
        /// Clone copies the reference, so both objects hold the same instance.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
