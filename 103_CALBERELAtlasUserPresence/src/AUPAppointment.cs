/*
 * Models one presence appointment. It holds a validity period, priority, confidentiality, an
 * active flag, a status reference, origin bookkeeping, and a set of typed data items keyed by
 * identifier. The tracked setters and the data methods act only on a real change: they set IsDirty
 * and raise property-changed notifications inside a SuspendPropertyChanged scope. Status,
 * CanSetActive and the typed data accessors are computed on each read, so the code that changes
 * what they depend on raises their notifications explicitly. Clone rebuilds a copy through the
 * setters and restores the dirty flag last, and deserialization relabels the stored dates as UTC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.UserPresence
{
    /// <summary>
    /// Implementation of an appointment.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AUPAppointment
        : ATPropertyChangedBase, ICloneable, IATExtensibleObject<AUPAppointment>, IExtensibleObject<AUPAppointment>, IAUPAppointment, IExtensibleDataObject
    {
        /// <summary>
        /// Static descriptors built from an expression that selects the property; the
        /// RaisePropertyChanged overloads that take a descriptor use them to report changes to
        /// derived or computed properties.
        /// </summary>
        public static readonly ATPropertyInfo ValidityPeriodProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.ValidityPeriod, true);
        public static readonly ATPropertyInfo Priorityroperty = ATPropertyInfo.Create<AUPAppointment>(c => c.Priority, true);
        public static readonly ATPropertyInfo ConfidentialityProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.Confidentiality, true);
        public static readonly ATPropertyInfo ActiveProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.Active, true);
        public static readonly ATPropertyInfo StatusGuidProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.StatusGuid, true);
        public static readonly ATPropertyInfo StatusProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.Status, true);
        public static readonly ATPropertyInfo OriginNameProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.OriginName, true);
        public static readonly ATPropertyInfo OriginItemIDProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.OriginItemID, true);
        public static readonly ATPropertyInfo OriginModificationTimeUTCProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.OriginModificationTimeUTC, true);
        public static readonly ATPropertyInfo AppointmentDataProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.AppointmentData, true);
        public static readonly ATPropertyInfo CompanyStatusTextProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.CompanyStatusText, true);
        public static readonly ATPropertyInfo TeamStatusTextProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.TeamStatusText, true);
        public static readonly ATPropertyInfo AgentStateProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.AgentState, true);
        public static readonly ATPropertyInfo CallForwardingProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.CallForwarding, true);
        public static readonly ATPropertyInfo ConferenceProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.Conference, true);
        public static readonly ATPropertyInfo IsDirtyProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.IsDirty, true);
        /// <summary>
        /// Used by the Active setter to report a change of the computed CanSetActive value, which
        /// has no setter of its own.
        /// </summary>
        public static readonly ATPropertyInfo CanSetActiveProperty = ATPropertyInfo.Create<AUPAppointment>(c => c.CanSetActive, true);



        /// <summary>
        /// The appointment guid.
        /// </summary>
        [DataMember]
        private ATGuid m_appointmentGuid;

        /// <summary>
        /// The validity period.
        /// </summary>
        [DataMember]
        private AUPPeriod m_validityPeriod;

        /// <summary>
        /// The priority.
        /// </summary>
        [DataMember]
        private AUPAppointmentPriority m_priority;

        /// <summary>
        /// The confidentiality.
        /// </summary>
        [DataMember]
        private AUPAppointmentConfidentiality m_confidentiality;

        /// <summary>
        /// The active flag.
        /// </summary>
        [DataMember]
        private bool m_active;

        /// <summary>
        /// The guid of the status.
        /// </summary>
        [DataMember]
        private ATGuid m_statusGuid;

        /// <summary>
        /// The name of the appointment pattern.
        /// </summary>
        [DataMember]
        private string m_patternName;

        /// <summary>
        /// The creator.
        /// </summary>
        [DataMember]
        private ATGuid? m_creatorGuid;

        /// <summary>
        /// The owner.
        /// </summary>
        [DataMember]
        private ATGuid m_ownerGuid;

        /// <summary>
        /// The creation date.
        /// </summary>
        [DataMember]
        private DateTime m_creationDate;

        /// <summary>
        /// The modification date.
        /// </summary>
        [DataMember]
        private DateTime m_modificationDate;

        /// <summary>
        /// The origin name.
        /// </summary>
        [DataMember]
        private string m_originName;

        /// <summary>
        /// The origin item id.
        /// </summary>
        [DataMember]
        private string m_originItemID;

        /// <summary>
        /// The origin modification time.
        /// </summary>
        [DataMember]
        private DateTime m_originModificationTime;

        /// <summary>
        /// The first time active flag.
        /// </summary>
        [DataMember]
        private bool m_firstTimeActive;

        /// <summary>
        /// The appointment data.
        /// </summary>
        [DataMember]
        private AUPAppointmentDataCollection m_dataCol = new AUPAppointmentDataCollection();

        /// <summary>
        /// The is dirty flag.
        /// </summary>
        [DataMember]
        private bool m_isDirty;

        /// <summary>
        /// The has keep alive flag.
        /// </summary>
        [DataMember]
        private bool m_hasKeepAlive;

        /// <summary>
        /// The organizer property.
        /// </summary>
        [DataMember]
        private string m_organizer;

        /// <summary>
        /// The location property.
        /// </summary>
        [DataMember]
        private string m_location;

        /// <summary>
        /// The extension collection.
        /// </summary>
        [NonSerialized]
        private IExtensionCollection<AUPAppointment> m_extensions;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AUPAppointment()
        {
            // Each new instance gets a fresh guid; the guid-taking constructor and Clone may
            // overwrite it afterwards.
            m_appointmentGuid = ATGuid.NewGuid();
            m_validityPeriod = AUPPeriod.NewPeriodUnlimited;
            m_priority = AUPAppointmentPriority.Low;
            m_confidentiality = AUPAppointmentConfidentiality.Normal;
            m_active = true;
            // Starts with the empty status guid, so Status depends on what the lookup returns for
            // an empty reference.
            m_statusGuid = ATGuid.EmptyGuid();
            m_patternName = string.Empty;
            m_ownerGuid = ATGuid.EmptyGuid();
            m_creationDate = DateTime.UtcNow;
            // Modification date starts equal to creation date, both taken from one UtcNow read.
            m_modificationDate = m_creationDate;
            m_originName = string.Empty;
            m_originItemID = string.Empty;
            // Uses the smallest SQL datetime value rather than DateTime.MinValue, which lies
            // outside the SQL datetime range, and marks it UTC like the other dates.
            m_originModificationTime = DateTime.SpecifyKind(SqlDateTime.MinValue.Value, DateTimeKind.Utc);
            m_firstTimeActive = true;
            // New instances start dirty; Clone overwrites this with the source's flag at its end.
            m_isDirty = true;
            m_hasKeepAlive = false;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_appointmentGuid">The appointment guid.</param>
        /// <param name="a_patternName">The appointment pattern name.</param>
        public AUPAppointment(ATGuid a_appointmentGuid, string a_patternName)
            : this()
        {
            // An empty guid argument keeps the guid generated by the parameterless constructor, so
            // this constructor never leaves the appointment with the empty guid.
            if (!a_appointmentGuid.IsEmptyGuid)
            {
                m_appointmentGuid = a_appointmentGuid;
            }

            // The pattern name is taken as given; a null argument replaces the string.Empty
            // default with null.
            m_patternName = a_patternName;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_pattern">The appointment pattern.</param>
        /// <param name="a_validityPeriod">The period.</param>
        public AUPAppointment(AUPAppointmentPattern a_pattern, AUPPeriod a_validityPeriod)
            : this()
        {
            // Confidentiality, status, owner and name come from the pattern; priority and the
            // active flag keep the defaults set by this().
            m_confidentiality = a_pattern.Confidentiality;
            m_statusGuid = a_pattern.StatusGuid;
            m_ownerGuid = a_pattern.OwnerGuid;
            m_patternName = a_pattern.Name;
            m_validityPeriod = a_validityPeriod;

            // Copies the pattern's data through SetData, which replaces by identifier, so with two
            // items of the same identifier the later one stays; entries that are not
            // AUPAppointmentData are skipped.
            IEnumerator enumerator = a_pattern.GetDataEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                AUPAppointmentData data = enumerator.Current as AUPAppointmentData;
                if (data != null)
                {
                    SetData(data);
                }
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.AppointmentGuid" />
        /// </summary>
        public ATGuid AppointmentGuid
        {
            get { return m_appointmentGuid; }
            protected set { m_appointmentGuid = value; }
        }

        /// <summary>
        /// <see cref="IATEntity.Guid" />
        /// </summary>
        public ATGuid Guid
        {
            // Read-only alias of AppointmentGuid for the entity interface; both read the same
            // field.
            get { return m_appointmentGuid; }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.ValidityPeriod" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IAUPPeriod ValidityPeriod
        {
            get { return m_validityPeriod; }
            set
            {
                // Only AUPPeriod instances are kept: null or any other IAUPPeriod implementation
                // becomes null through the as-cast and is stored as null.
                var period = value as AUPPeriod;
                // object.Equals delegates to the period's Equals, so assigning an equal period
                // leaves IsDirty untouched and raises nothing.
                if (!Equals(m_validityPeriod, period))
                {
                    m_validityPeriod = period;
                    // The dirty flag and the notification are set inside one suspension scope;
                    // IsDirty's own setter may raise a change for IsDirty as well.
                    using (SuspendPropertyChanged())
                    {
                        IsDirty = true;
                        RaisePropertyChanged<IAUPPeriod>(nameof(ValidityPeriod));
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.Priority" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public AUPAppointmentPriority Priority
        {
            get { return m_priority; }
            set
            {
                // Same pattern as ValidityPeriod: unchanged values are ignored, changed ones mark
                // the appointment dirty and notify.
                if (!Equals(m_priority, value))
                {
                    m_priority = value;
                    using (SuspendPropertyChanged())
                    {
                        IsDirty = true;
                        RaisePropertyChanged<AUPAppointmentPriority>(nameof(Priority));
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.Confidentiality" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public AUPAppointmentConfidentiality Confidentiality
        {
            get { return m_confidentiality; }
            set
            {
                if (!Equals(m_confidentiality, value))
                {
                    m_confidentiality = value;
                    using (SuspendPropertyChanged())
                    {
                        IsDirty = true;
                        RaisePropertyChanged<AUPAppointmentConfidentiality>(nameof(Confidentiality));
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.Active" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool Active
        {
            get { return m_active; }
            set
            {
                if (!Equals(m_active, value))
                {
                    // CanSetActive reads Active, so its value must be captured before m_active
                    // changes, so that the old and new results can be compared afterwards.
                    var currentCanSetActive = CanSetActive;
                    m_active = value;
                    using (SuspendPropertyChanged())
                    {
                        IsDirty = true;
                        RaisePropertyChanged<bool>(nameof(Active));

                        // Example: an active appointment whose status has the Away flag yields
                        // false; setting Active to false makes it true, so a change from false to
                        // true is raised. Since the value is a bool, the new value is the negation
                        // of the old one.
                        if (currentCanSetActive != CanSetActive)
                        {
                            RaisePropertyChanged(CanSetActiveProperty, currentCanSetActive, !currentCanSetActive);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computed from Active and the status flags on each read; it has no backing field and no
        /// setter.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool CanSetActive
        {
            get
            {
                // An inactive appointment can always be activated.
                if (!Active) //nicht aktiv
                {
                    return true;
                }

                // Status is a lookup, so it is read once into a local and then tested.
                var status = Status;
                if (status != null)
                {
                    // Any one of the three flags is enough to return false; a missing status or a
                    // status without these flags falls through to true.
                    if ((status.Flags & (AUPStatusFlags.Away | AUPStatusFlags.DefaultSignedOn | AUPStatusFlags.DefaultSignedOff)) != 0)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.StatusGuid" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATGuid StatusGuid
        {
            get { return m_statusGuid; }
            set
            {
                if (!Equals(m_statusGuid, value))
                {
                    // Status is derived from StatusGuid, so a guid change raises notifications for
                    // both properties.
                    m_statusGuid = value;
                    using (SuspendPropertyChanged())
                    {
                        IsDirty = true;
                        RaisePropertyChanged<ATGuid>(nameof(StatusGuid));
                        RaisePropertyChanged<AUPAppointmentStatus>(StatusProperty);
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.Status" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public AUPAppointmentStatus Status
        {
            // Resolved on every read through AUPClientExtension.FindStatus; nothing is cached on
            // the appointment.
            get { return AUPClientExtension.FindStatus(this); }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.PatternName" />
        /// </summary>
        public string PatternName
        {
            get { return m_patternName; }
            protected set { m_patternName = value; }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.CreationUser" />
        /// </summary>
        public ATGuid? CreationUser
        {
            // Unlike the tracked properties, this setter and the Organizer and Location setters
            // only store the value: IsDirty and notifications stay untouched.
            get { return m_creatorGuid; }
            set { m_creatorGuid = value; }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.OwnerGuid" />
        /// </summary>
        public ATGuid OwnerGuid
        {
            get { return m_ownerGuid; }
            protected set { m_ownerGuid = value; }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.CreationDateUTC" />
        /// </summary>
        public DateTime CreationDateUTC
        {
            get { return m_creationDate; }
            protected set { m_creationDate = value; }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.ModificationDateUTC" />
        /// </summary>
        public DateTime ModificationDateUTC
        {
            get { return m_modificationDate; }
            protected set { m_modificationDate = value; }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.FirstTimeActive" />
        /// </summary>
        public bool FirstTimeActive
        {
            get { return m_firstTimeActive; }
            protected set { m_firstTimeActive = value; }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.IsDirty" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsDirty
        {
            get { return m_isDirty; }
            // Goes through the base Set helper, which handles comparison and notification; the
            // protected setter limits clearing the flag to this class and subclasses.
            protected set { Set(ref m_isDirty, value, null, null, nameof(IsDirty)); }
        }

        /// <summary>
        /// Holds whether the client includes Keepalive appointment data in status changes or not. 
        /// </summary>
        public bool HasKeepAlive
        {
            get { return m_hasKeepAlive; }
            protected set { m_hasKeepAlive = value; }
        }

        /// <summary>
        /// Holds the organizer of the appointment.
        /// </summary>
        public string Organizer
        {
            get { return m_organizer; }
            set { m_organizer = value; }
        }

        /// <summary>
        /// Holds the location of the appointment.
        /// </summary>
        public string Location
        {
            get { return m_location; }
            set { m_location = value; }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.OriginName" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string OriginName
        {
            get { return m_originName; }
            set
            {
                // String equality here is ordinal, so a change in letter case counts as a change
                // and marks the appointment dirty.
                if (!Equals(m_originName, value))
                {
                    m_originName = value;
                    using (SuspendPropertyChanged())
                    {
                        IsDirty = true;
                        RaisePropertyChanged<string>(nameof(OriginName));
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.OriginItemID" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string OriginItemID
        {
            get { return m_originItemID; }
            set
            {
                if (!Equals(m_originItemID, value))
                {
                    m_originItemID = value;
                    using (SuspendPropertyChanged())
                    {
                        IsDirty = true;
                        RaisePropertyChanged<string>(nameof(OriginItemID));
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.OriginModificationTimeUTC" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public DateTime OriginModificationTimeUTC
        {
            get { return m_originModificationTime; }
            set
            {
                // DateTime equality compares ticks only and ignores Kind, so assigning the same
                // instant with a different Kind neither updates the field nor notifies.
                if (!Equals(m_originModificationTime, value))
                {
                    m_originModificationTime = value;
                    using (SuspendPropertyChanged())
                    {
                        IsDirty = true;
                        RaisePropertyChanged<DateTime>(nameof(OriginModificationTimeUTC));
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.GetData(string)" />
        /// </summary>
        public IAUPAppointmentData GetData(string a_identifier)
        {
            // Looks up by identifier string; SetData and RemoveData treat a null result as absent.
            return m_dataCol[a_identifier];
        }

        /// <summary>
        /// <see cref="IAUPAppointment.GetData(AUPAppointmentDataType)" />
        /// </summary>
        public IAUPAppointmentData GetData(AUPAppointmentDataType a_type)
        {
            // ConvertType maps the enum to the identifier string, so this finds the same entry
            // SetData stored under that identifier.
            return m_dataCol[AUPAppointmentData.ConvertType(a_type)];
        }

        /// <summary>
        /// Filters by runtime type T first and then by the item's Type, returning null when nothing
        /// matches; the match uses Type, not the identifier key.
        /// </summary>
        private T GetData<T>(AUPAppointmentDataType a_type)
            where T : IAUPAppointmentData
        {
            return m_dataCol.OfType<T>().Cast<T>().FirstOrDefault(x => x.Type == a_type);
        }

        /// <summary>
        /// Maps a data type to the typed accessor whose value it affects; types without a case
        /// raise no typed notification.
        /// </summary>
        private void RaiseDataChanged(AUPAppointmentDataType a_type)
        {
            switch (a_type)
            {
                case AUPAppointmentDataType.TeamStatusText:
                    RaisePropertyChanged<IAUPAppointmentData>(TeamStatusTextProperty);
                    break;
                case AUPAppointmentDataType.CompanyStatusText:
                    RaisePropertyChanged<IAUPAppointmentData>(CompanyStatusTextProperty);
                    break;
                case AUPAppointmentDataType.CallForwarding:
                    RaisePropertyChanged<IAUPAppointmentDataCallForwarding>(CallForwardingProperty);
                    break;
                case AUPAppointmentDataType.AgentState:
                    RaisePropertyChanged<IAUPAppointmentDataAgentState>(AgentStateProperty);
                    break;
                case AUPAppointmentDataType.Conference:
                    RaisePropertyChanged<IAUPAppointmentDataConference>(ConferenceProperty);
                    break;
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.AppointmentData" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IEnumerable<IAUPAppointmentData> AppointmentData
        {
            // A lazy cast view over the live collection, not a snapshot; each enumeration sees the
            // current contents.
            get { return m_dataCol.Cast<IAUPAppointmentData>(); }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.TeamStatusText" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IAUPAppointmentData TeamStatusText
        {
            // Returns the first AUPAppointmentData whose Type is TeamStatusText, or null.
            get { return GetData<AUPAppointmentData>(AUPAppointmentDataType.TeamStatusText); }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.CompanyStatusText" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IAUPAppointmentData CompanyStatusText
        {
            get { return GetData<AUPAppointmentData>(AUPAppointmentDataType.CompanyStatusText); }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.CallForwarding" />
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IAUPAppointmentDataCallForwarding CallForwarding
        {
            // Only AUPCallForwarding instances qualify; a plain AUPAppointmentData with the
            // CallForwarding type is not returned here.
            get { return GetData<AUPCallForwarding>(AUPAppointmentDataType.CallForwarding); }
        }

        [ATSupportPropertyChanged(true)]
        public IAUPAppointmentDataAgentState AgentState
        {
            get { return GetData<AUPAgentState>(AUPAppointmentDataType.AgentState); }
        }

        [ATSupportPropertyChanged(true)]
        public IAUPAppointmentDataConference Conference
        {
            get { return GetData<AUPConference>(AUPAppointmentDataType.Conference); }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.SetData" />
        /// </summary>
        public void SetData(AUPAppointmentData a_data)
        {
            // Null data is rejected before any state changes.
            if (a_data == null)
            {
                throw new ArgumentNullException("a_data");
            }

            // Replacing an item with an equal one is a no-op: no dirty flag and no events.
            if (!Equals(m_dataCol[a_data.Identifier], a_data))
            {
                // Must be computed before Remove; afterwards the identifier is always absent and
                // every call would look new.
                var isNew = m_dataCol[a_data.Identifier] == null;
                // Removing an absent identifier is harmless here, so Remove followed by Add covers
                // both insert and replace.
                m_dataCol.Remove(a_data.Identifier);
                m_dataCol.Add(a_data);
                using (SuspendPropertyChanged())
                {
                    IsDirty = true;
                    // Example: the first AgentState raises both AppointmentData and AgentState;
                    // replacing an existing CallForwarding raises only CallForwarding, because the
                    // set of identifiers is unchanged.
                    if (isNew)
                    {
                        RaisePropertyChanged<IEnumerable<IAUPAppointmentData>>(AppointmentDataProperty);
                    }

                    RaiseDataChanged(a_data.Type);
                }
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.RemoveData(string)" />
        /// </summary>
        public void RemoveData(string a_identifier)
        {
            // An unknown identifier returns silently and leaves IsDirty as it was.
            if (m_dataCol[a_identifier] == null)
            {
                return;
            }

            m_dataCol.Remove(a_identifier);
            using (SuspendPropertyChanged())
            {
                IsDirty = true;
                RaisePropertyChanged<IEnumerable<IAUPAppointmentData>>(AppointmentDataProperty);
                // Converts the identifier back to a type so the matching typed accessor is
                // notified.
                RaiseDataChanged(AUPAppointmentData.ConvertType(a_identifier));
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.RemoveData(AUPAppointmentDataType)" />
        /// </summary>
        public void RemoveData(AUPAppointmentDataType a_type)
        {
            // Translates the type to its identifier and reuses the string overload.
            RemoveData(AUPAppointmentData.ConvertType(a_type));
        }

        /// <summary>
        /// <see cref="IAUPAppointment.ClearData" />
        /// </summary>
        public void ClearData()
        {
            // Clearing an empty collection does nothing and keeps the appointment clean.
            if (m_dataCol.Count > 0)
            {
                // AppointmentData is lazy, so the types must be materialized with ToList before
                // Clear empties the collection.
                var lostTypes = AppointmentData.Select(x => x.Type).ToList();

                m_dataCol.Clear();
                using (SuspendPropertyChanged())
                {
                    IsDirty = true;
                    RaisePropertyChanged<IEnumerable<IAUPAppointmentData>>(AppointmentDataProperty);
                    // One typed notification per removed item; two items of the same type raise
                    // the same notification twice.
                    lostTypes.ForEach(x => RaiseDataChanged(x));
                }
            }
        }

        /// <summary>
        /// <see cref="IAUPAppointment.GetDataEnumerator" />
        /// </summary>
        public IEnumerator GetDataEnumerator()
        {
            // Hands out the collection's own enumerator; the pattern constructor and Clone iterate
            // data through it.
            return m_dataCol.GetEnumerator();
        }

        /// <summary>
        /// Compares the appointment with anoter one on content.
        /// </summary>
        /// <param name="a_other">The other appointment.</param>
        /// <returns><c>True</c> for same content; otherwise <c>false</c>.</returns>
        public bool CompareContent(object a_other)
        {
            // Null or a non-AUPAppointment argument compares as different.
            AUPAppointment other = a_other as AUPAppointment;
            if (other == null)
            {
                return false;
            }

            // Only this appointment's items are checked against the other's by identifier; an item
            // present only in the other appointment is not detected by this loop.
            foreach (AUPAppointmentData item in m_dataCol)
            {
                if (item != null && !item.CompareContent(other.GetData(item.Identifier)))
                {
                    return false;
                }
            }

            // Guid, pattern name, owner, creator, dates, organizer, location and keep-alive are
            // not part of the content comparison.
            return m_validityPeriod.Equals(other.ValidityPeriod) &&
                m_priority == other.Priority &&
                m_confidentiality == other.Confidentiality &&
                m_active == other.Active &&
                m_statusGuid == other.StatusGuid &&
                m_originName == other.OriginName &&
                m_originItemID == other.OriginItemID &&
                m_originModificationTime == other.OriginModificationTimeUTC;
        }

        /// <summary>
        /// <see cref="ICloneable.Clone" />
        /// </summary>
        object ICloneable.Clone()
        {
            // The explicit interface method returns the typed Clone as object.
            return Clone();
        }

        /// <summary>
        /// Returns a cloned appointment.
        /// </summary>
        /// <returns>The cloned appointment.</returns>
        public AUPAppointment Clone()
        {
            AUPAppointment clone = new AUPAppointment();
            clone.AppointmentGuid = m_appointmentGuid;
            // A new AUPPeriod is built from the start and end times, so the clone does not share
            // the source's period instance.
            clone.ValidityPeriod = new AUPPeriod(m_validityPeriod.StartTime, m_validityPeriod.EndTime);
            clone.Priority = m_priority;
            clone.Confidentiality = m_confidentiality;
            // Values are assigned through the tracked setters, which mark the clone dirty and may
            // raise notifications on the clone.
            clone.Active = m_active;
            clone.StatusGuid = m_statusGuid;
            clone.PatternName = m_patternName;
            clone.CreationUser = m_creatorGuid;
            clone.OwnerGuid = m_ownerGuid;
            clone.CreationDateUTC = m_creationDate;
            clone.ModificationDateUTC = m_modificationDate;
            clone.OriginName = m_originName;
            clone.OriginItemID = m_originItemID;
            clone.OriginModificationTimeUTC = m_originModificationTime;
            clone.HasKeepAlive = m_hasKeepAlive;
            clone.FirstTimeActive = m_firstTimeActive;
            clone.Organizer = m_organizer;
            clone.Location = m_location;

            IEnumerator enumerator = GetDataEnumerator();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                AUPAppointmentData data = enumerator.Current as AUPAppointmentData;
                if (data != null)
                {
                    // Each data item is cloned before insertion, so later edits to the clone's
                    // data do not reach the source.
                    clone.SetData(data.Clone());
                }
            }

            // Has to run last, because the tracked setters and SetData above set the clone's
            // IsDirty to true. Extensions and ExtensionData are not carried over.
            clone.IsDirty = IsDirty;
            return clone;
        }

        /// <summary>
        /// <see cref="IATExtensibleObject{AUPAppointment}.Extensions" />
        /// </summary>
        public IExtensionCollection<AUPAppointment> Extensions
        {
            get
            {
                if (m_extensions == null)
                {
                    // Lazy creation without a lock: CompareExchange installs the new collection
                    // only if the field is still null, and a racing thread's instance is
                    // discarded.
                    Interlocked.CompareExchange(
                        ref m_extensions,
                        new ExtensionCollection<AUPAppointment>(this),
                        null);
                }

                // Re-reads the field so that every caller gets whichever instance won the
                // exchange.
                return m_extensions;
            }
        }

        /// <summary>
        /// <see cref="IATExtensibleObject{AUPAppointment}.HasExtensions" />
        /// </summary>
        public bool HasExtensions
        {
            // Checks without creating the collection, so asking never allocates one.
            get { return m_extensions != null && m_extensions.Count > 0; }
        }

        /// <summary>
        /// <see cref="IATExtensibleObject{AUPAppointment}.ClearExtensions" />
        /// </summary>
        public void ClearExtensions()
        {
            // When no collection was ever created there is nothing to clear.
            if (m_extensions != null)
            {
                m_extensions.Clear();
            }
        }

        /// <summary>
        /// Called after deserialization.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            // SpecifyKind relabels the Kind without shifting the time value, so whatever Kind the
            // serializer produced, the three dates come out marked UTC.
            m_creationDate = DateTime.SpecifyKind(m_creationDate, DateTimeKind.Utc);
            m_modificationDate = DateTime.SpecifyKind(m_modificationDate, DateTimeKind.Utc);
            m_originModificationTime = DateTime.SpecifyKind(m_originModificationTime, DateTimeKind.Utc);
        }

        /// <summary>
        /// Single-line form: entries are separated by "; ", and the owner is shown by guid because
        /// an empty owner name is passed.
        /// </summary>
        public string ToFlatString
        {
            get { return ToString(string.Empty, true); }
        }

        /// <summary>
        /// <see cref="object.ToString" />
        /// </summary>
        public override string ToString()
        {
            // Multi-line form with CRLF separators and the owner shown by guid.
            return ToString(string.Empty);
        }

        /// <summary>
        /// <see cref="object.ToString" />
        /// </summary>
        public string ToString(string a_owner, bool a_flat = false)
        {
            // Any exception thrown while building is caught, and the text built up to that point
            // is returned.
            StringBuilder sb = new StringBuilder();

            try
            {
                string separator = a_flat ? "; " : "\r\n";

                sb.Append(ResX.Ids_AppointmentText(PatternName));
                sb.Append(" ");
                // A supplied owner display name wins; otherwise the owner guid is printed.
                if (!string.IsNullOrEmpty(a_owner))
                {
                    sb.Append(ResX.Ids_NewAppointmentTextOwner(a_owner));
                }
                else
                {
                    sb.Append(ResX.Ids_NewAppointmentTextOwner(m_ownerGuid));
                }

                sb.Append(" ");
                sb.Append(m_active ? ResX.Ids_AUPDataObjectIsEnabled : ResX.Ids_AUPDataObjectIsDisabled);
                sb.Append(separator);

                // The creator line appears only when a creator is set, is not the empty guid, and
                // differs from the owner.
                if (m_creatorGuid.HasValue)
                {
                    if (!m_creatorGuid.Value.IsEmptyGuid && m_creatorGuid.Value != m_ownerGuid)
                    {
                        sb.Append(ResX.Ids_NewAppointmentTextCreator(m_creatorGuid));
                        sb.Append(separator);
                    }
                }

                // Status is a lookup; when it yields null, the raw status guid is printed instead
                // of a name.
                var status = Status;

                if (status != null)
                {
                    sb.AppendFormat("Status: {0}", status.Name);
                    sb.Append(separator);
                }
                else
                {
                    sb.AppendFormat("StatusGuid: {0}", m_statusGuid);
                    sb.Append(separator);
                }

                // ValidityPeriod may be null or not an AUPPeriod, in which case the period line is
                // left out entirely.
                var period = this.ValidityPeriod as AUPPeriod;

                if (period != null)
                {
                    var time = AUPPeriodHelper.GetValidityPeriodDisplayTime(period, "de");
                    // An unlimited period with no display text falls back to the localized
                    // unlimited label.
                    if (string.IsNullOrWhiteSpace(time) && period.IsUnlimited)
                    {
                        time = ResX.Ids_PresenceDurationUnlimited;
                    }
                    sb.AppendFormat("Period: {0}", time);
                    sb.Append(separator);
                }

                sb.AppendFormat("FirstTimeActive: {0}", m_firstTimeActive);
                sb.Append(separator);

                // The data sections follow in a fixed order, each found by its identifier string,
                // with a localized placeholder when the item is absent.
                sb.Append(ResX.Ids_NewAppointmentTextData);
                sb.Append(separator);

                IAUPAppointmentData data = GetData("CompanyStatusText");
                if (data != null)
                {
                    sb.Append(data);
                }
                else
                {
                    sb.Append(ResX.Ids_CompanyStatusTextIsEmpty);
                }

                sb.Append(separator);

                data = GetData("TeamStatusText");
                if (data != null)
                {
                    sb.Append(data);
                }
                else
                {
                    sb.Append(ResX.Ids_TeamStatusTextIsEmpty);
                }

                sb.Append(separator);

                data = GetData("CallForwarding");
                if (data != null)
                {
                    sb.Append(data);
                }
                else
                {
                    sb.Append(ResX.Ids_CallForwardingIsEmpty);
                }

                sb.Append(separator);

                data = GetData("AgentState");
                if (data != null)
                {
                    sb.Append(data);
                }
                else
                {
                    sb.Append(ResX.Ids_AgentStateIsEmpty);
                }

                sb.Append(separator);

                data = GetData("SetupConference");
                if (data != null)
                {
                    sb.Append(data);
                }
                else
                {
                    sb.Append(ResX.Ids_SetupConferenceIsEmpty);
                }

                sb.Append(separator);

                // Trailing diagnostic fields; a null organizer or location is printed as the
                // literal text "null".
                sb.AppendFormat("Keepalive: {0}{1}", this.HasKeepAlive, separator);
                sb.AppendFormat("AppointmentGuid: {0}{1}", m_appointmentGuid, separator);
                sb.AppendFormat("OwnerGuid: {0}{1}", m_ownerGuid, separator);
                sb.AppendFormat("Organizer: {0}{1}", m_organizer ?? "null", separator);
                sb.AppendFormat("Location: {0}{1}", m_location ?? "null", separator);
            }
            catch
            {
            }

            return sb.ToString();
        }

        /// <summary>
        /// <see cref="IExtensibleDataObject.ExtensionData" />
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
    }
}
