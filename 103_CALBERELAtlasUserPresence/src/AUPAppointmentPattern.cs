/*
 * Models an appointment pattern that can be serialized and reports its own changes: a name, a
 * presence status GUID, confidentiality, active and default flags, a readonly mask and a keyed
 * collection of appointment data items. Each editable setter first compares the new value, then
 * stores it, marks IsDirty and raises change notifications. Most setters do this inside
 * SuspendPropertyChanged, so the dirty change and any dependent notifications are grouped.
 * MergeContent copies fields from a source pattern into a destination, guided by the source's
 * readonly mask and by reset flags, then reports and clears the destination's dirty state. Clone
 * rebuilds a copy through the same setters and restores the dirty flag at the end. After data
 * contract deserialization, both dates are marked as UTC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.UserPresence
{
    /// <summary>
    /// Implements IExtensibleDataObject next to the data contract, so members this class does not
    /// know are kept in ExtensionData and survive a deserialize/serialize round trip.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class AUPAppointmentPattern
        : ATPropertyChangedBase
        , ICloneable
        , IAUPAppointmentPattern
        , IATExtensibleObject<AUPAppointmentPattern>
        , IExtensibleObject<AUPAppointmentPattern>
        , IExtensibleDataObject
    {
        #region ATProperty definition

        /// <summary>
        /// Static descriptors for the RaisePropertyChanged overloads that take an ATPropertyInfo.
        /// For example, StatusProperty is raised from the StatusGuid setter and the data
        /// descriptors are raised from RaiseDataChanged.
        /// </summary>
        public static readonly ATPropertyInfo NameProperty                          = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.Name                         , true, false);
        public static readonly ATPropertyInfo StatusGuidProperty                    = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.StatusGuid                   , true, false);
        /// <summary>
        /// Status has no setter and is derived from StatusGuid, so this descriptor is only ever
        /// raised from the StatusGuid setter.
        /// </summary>
        public static readonly ATPropertyInfo StatusProperty                        = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.Status                       , true, false);
        public static readonly ATPropertyInfo ConfidentialityProperty               = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.Confidentiality              , true, false);
        public static readonly ATPropertyInfo ActiveProperty                        = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.Active                       , true, false);
        public static readonly ATPropertyInfo DefaultProperty                       = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.Default                      , true, false);
        // DATA properties
        public static readonly ATPropertyInfo AppointmentDataProperty               = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.AppointmentData              , true, false);
        /// <summary>
        /// The data alias descriptors belong to computed getters over the data collection and are
        /// raised by RaiseDataChanged when an item of the matching type is set or removed.
        /// </summary>
        public static readonly ATPropertyInfo CompanyStatusTextProperty             = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.CompanyStatusText            , true, false);
        public static readonly ATPropertyInfo TeamStatusTextProperty                = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.TeamStatusText               , true, false);
        public static readonly ATPropertyInfo AgentStateProperty                    = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.AgentState                   , true, false);
        public static readonly ATPropertyInfo CallForwardingProperty                = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.CallForwarding               , true, false);
        public static readonly ATPropertyInfo ConferenceProperty                    = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.Conference                   , true, false);
        // edit relevant properties
        public static readonly ATPropertyInfo IsDirtyProperty                       = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.IsDirty                      , true, false);
        /// <summary>
        /// The readonly flags depend on Default, so the Default setter raises these three
        /// descriptors as well.
        /// </summary>
        public static readonly ATPropertyInfo IsNameReadonlyProperty                = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.IsNameReadonly               , true, false);
        public static readonly ATPropertyInfo IsStatusReadonlyProperty              = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.IsStatusReadonly             , true, false);
        public static readonly ATPropertyInfo IsActiveReadonlyProperty              = ATPropertyInfo.Create<AUPAppointmentPattern>(c => c.IsActiveReadonly             , true, false);
        
        #endregion
        
        #region construction
        
        public AUPAppointmentPattern()
        {
        }
        
        /// <summary>
        /// An empty GUID is ignored, so the pattern keeps the fresh GUID that the m_patternGuid
        /// field initializer assigned before this body runs.
        /// </summary>
        public AUPAppointmentPattern(ATGuid a_patternGuid)
        {
            if (!a_patternGuid.IsEmptyGuid) {
                m_patternGuid = a_patternGuid;
            }
        }
        #endregion
        #region Attributes

        /// <summary>
        ///  Guid identifier of the appointment pattern.
        /// </summary>
        public ATGuid AppointmentPatternGuid {
            get { return m_patternGuid; }
            protected set
            {
                m_patternGuid = value;
            }
        }
        
        /// <summary>
        ///  Guid identifier of the appointment pattern.
        /// </summary>
        public ATGuid Guid {
            // Read-only alias that returns the same field as AppointmentPatternGuid.
            get { return m_patternGuid; }
        }
        
        /// <summary>
        ///  Name of the appointment pattern.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string Name
        {
            get { return m_patternName; }
            set {
                // String comparison is by value, so assigning the same text neither marks the
                // pattern dirty nor raises a notification.
                if (m_patternName != value)
                {
                    m_patternName = value;
                    IsDirty = true;
                    RaisePropertyChanged<string>(nameof(Name));
                }
            }
        }

        /// <summary>
        ///  Guid identifier of the creating user.
        /// </summary>
        public ATGuid? CreationUser
        {
            get { return m_creatorGuid; }
            protected set { m_creatorGuid = value; }
        }
        
        /// <summary>
        ///  Guid identifier of the appointment pattern owner (team or agent).
        /// </summary>
        public ATGuid OwnerGuid
        {
            get { return m_ownerGuid; }
            protected set { m_ownerGuid = value; }
        }
                
        /// <summary>
        ///  Guid of the presence status. This status is set by the automatic state change of AP.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATGuid StatusGuid
        {
            get { return m_statusGuid; }
            set
            {
                // Only a real change dirties the pattern. Assigning an equal GUID returns without
                // any notification.
                if (!Equals(m_statusGuid, value))
                {
                    m_statusGuid = value;

                    // The Status notification is raised together with StatusGuid because Status is
                    // looked up from the GUID on every read.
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
        ///  The dynamic presence status object of the appointment pattern.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public AUPAppointmentStatus Status
        {
            // Resolved on each read through AUPClientExtension.FindStatus and not cached. ToString
            // guards against a null result here.
            get { return AUPClientExtension.FindStatus(this); }
        }
        
        /// <summary>
        /// Confidentionality of the appointment pattern.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public AUPAppointmentConfidentiality Confidentiality
        {
            get { return m_confidentiality; }
            set
            {
                // Same pattern as StatusGuid: store, then mark dirty and notify inside one
                // suspended block.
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
        ///  Pattern active flag.
        /// </summary>
        /// <remarks>
        ///  Only active patterns are available to the assistant.
        /// </remarks>
        [ATSupportPropertyChanged(true)]
        public bool Active
        {
            get { return m_active; }
            set
            {
                // Changing Active marks the pattern dirty like any other editable field.
                if (!Equals(m_active, value))
                {
                    m_active = value;

                    using (SuspendPropertyChanged())
                    {
                        IsDirty = true;
                        RaisePropertyChanged<bool>(nameof(Active));
                    }
                }
            }
        }

        /// <summary>
        ///  Creation date in UTC.
        /// </summary>
        public DateTime CreationDateUTC
        {
            // CreationDateUTC has only a protected setter. Clone copies it, and
            // OnDeserializedMethod re-marks it as UTC.
            get { return m_creationDate; }
            protected set { m_creationDate = value; }
        }

        /// <summary>
        ///  Modification date in UTC.
        /// </summary>
        public DateTime ModificationDateUTC
        {
            get { return m_modificationDate; }
            protected set { m_modificationDate = value; }
        }

        /// <summary>
        ///  Default configuration flag.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool Default
        {
            get { return m_default; }
            set
            {
                if (!Equals(m_default, value))
                {
                    m_default = value;

                    // IsNameReadonly, IsStatusReadonly and IsActiveReadonly are all true while
                    // Default is true, so a Default change must also notify these three.
                    using (SuspendPropertyChanged())
                    {
                        IsDirty = true;
                        RaisePropertyChanged<bool>(nameof(Default));
                        RaisePropertyChanged<bool>(IsNameReadonlyProperty);
                        RaisePropertyChanged<bool>(IsStatusReadonlyProperty);
                        RaisePropertyChanged<bool>(IsActiveReadonlyProperty);
                    }
                }
            }
        }
        
        /// <summary>
        ///  Flag if pattern was modified and not saved to database.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsDirty
        {
            get { return m_isDirty; }
            // IsDirty can only be set from inside this class, for example by every editable
            // setter, MergeContent and Clone.
            protected set { Set(ref m_isDirty, value); }
        }

        /// <summary>
        ///  Admin flag.
        /// </summary>
        public bool IsAdmin
        {
            get { return m_admin; }
            protected set { m_admin = value; }
        }
        
        /// <summary>
        ///  Set IsAdmin property.
        /// </summary>
        /// <param name="a_pattern"></param>
        /// <param name="a_isAdmin"></param>
        public static void SetAdminFlag(AUPAppointmentPattern a_pattern, bool a_isAdmin)
        {
            // Static entry point for setting the protected IsAdmin property from outside. It
            // raises no notification and does not touch IsDirty.
            a_pattern.IsAdmin = a_isAdmin;
        }
                
        /// <summary>
        /// Merge from admin pattern to user instance.
        /// </summary>
        /// <param name="a_src"></param>
        /// <param name="a_dest"></param>
        /// <param name="a_resetFlags"></param>
        /// <returns></returns>
        public static bool MergeContent(AUPAppointmentPattern a_src, AUPAppointmentPattern a_dest, AUPTemplateResetFlags a_resetFlags)
        {
            // Returns false without touching anything when either pattern is null.
            bool bRC = false;

            if (a_src == null) return bRC;
            if (a_dest== null) return bRC;
            
            // The mask is copied first, so the readonly checks below read the source's mask. The
            // ReadonlyMask setter does not set IsDirty, so a mask change alone does not make the
            // result true.
            a_dest.ReadonlyMask = a_src.ReadonlyMask;
            
            // Each scalar is copied when the mask marks it readonly or when ResetAdminConfig is
            // set. For example, with a mask of only Name and no reset flags, only Name is taken
            // from the source.
            if ((a_dest.ReadonlyMask & AUPAppointmentPatternData.Active) != 0 ||
                (a_resetFlags & AUPTemplateResetFlags.ResetAdminConfig) != 0)
            {
                a_dest.Active = a_src.Active;
            }            
            
            if ((a_dest.ReadonlyMask & AUPAppointmentPatternData.Name) != 0 ||
                (a_resetFlags & AUPTemplateResetFlags.ResetAdminConfig) != 0)
            {
                a_dest.Name = a_src.Name;
            }

            if ((a_dest.ReadonlyMask & AUPAppointmentPatternData.Status) != 0 ||
                (a_resetFlags & AUPTemplateResetFlags.ResetAdminConfig) != 0)
            {
                a_dest.StatusGuid = a_src.StatusGuid;
            }

            // ResetDefaultConfig empties the destination's data first, so afterwards it holds only
            // the items copied below.
            if ((a_resetFlags & AUPTemplateResetFlags.ResetDefaultConfig) != 0)
            {
                a_dest.ClearData();
            }
            // set data items depending on readonly mask
            var enumFld = a_src.GetDataEnumerator();
            // The enumerator is reset before use, and entries that are not AUPAppointmentData are
            // skipped.
            enumFld.Reset();
            while (enumFld.MoveNext())
            {
                var apptData = enumFld.Current as AUPAppointmentData;
                if (apptData != null)
                {
                    bool setData = false;
                    // Matches by identifier string. An identifier not listed here, such as one for
                    // conference data, is copied only under ResetAdminConfig.
                    switch (apptData.Identifier)
                    {
                        case "TeamStatusText":
                            if ((a_src.ReadonlyMask & AUPAppointmentPatternData.Data_TeamText) != 0)
                                setData = true; 
                            break;
                        case "CompanyStatusText":
                            if ((a_src.ReadonlyMask & AUPAppointmentPatternData.Data_CompanyText) != 0)
                                setData = true; 
                            break;
                        case "CallForwarding":
                            if ((a_src.ReadonlyMask & AUPAppointmentPatternData.Data_CallForwarding) != 0)
                                setData = true; 
                            break;
                        case "AgentState":
                            if ((a_src.ReadonlyMask & AUPAppointmentPatternData.Data_AgentState) != 0)
                                setData = true;
                            break;
                    }
                    
                    // A clone is stored, so the destination does not hold the source's item
                    // instances. SetData replaces any item with the same identifier.
                    if (setData || (a_resetFlags & AUPTemplateResetFlags.ResetAdminConfig) != 0)
                        a_dest.SetData(apptData.Clone());
                }
            }
            // The modification date is stamped on every successful call, even when nothing was
            // copied. This does not set IsDirty.
            a_dest.ModificationDateUTC = DateTime.UtcNow;

            // Returns the dirty flag as it stands, which also covers changes made before the call,
            // then clears it. For example, if a clean destination's Name is readonly and differs,
            // the Name setter dirties it, the method returns true and the destination ends clean.
            bRC = a_dest.IsDirty; // pattern has been changed because of the override
            a_dest.IsDirty = false;

            return bRC;
        }
        
        /// <summary>
        /// Flags showing which properties are dropped during publish process of the configuration.
        /// </summary>
        public AUPAppointmentPatternData ReadonlyMask
        {
            get { return m_readonlyMask; }
            protected set { m_readonlyMask = value; }
        }
        
        /// <summary>
        /// Readonly flag for <see cref="Name"/> <see cref="AUPAppointmentPatternData.Name"/> in <see cref="ReadonlyMask"/>
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsNameReadonly
        {
            // Name, Status and Active count as readonly for a Default pattern regardless of the
            // mask. For example, with a mask of 0 and Default true this returns true.
            get { return (ReadonlyMask.HasFlag(AUPAppointmentPatternData.Name) || Default); }
        }

        /// <summary>
        /// Readonly flag for <see cref="StatusGuid"/> <see cref="AUPAppointmentPatternData.Status"/> in <see cref="ReadonlyMask"/>
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsStatusReadonly
        {
            get { return (ReadonlyMask.HasFlag(AUPAppointmentPatternData.Status) || Default); }
        }

        /// <summary>
        /// Readonly flag for <see cref="Active"/> <see cref="AUPAppointmentPatternData.Active"/> in <see cref="ReadonlyMask"/>
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsActiveReadonly
        {
            get { return (ReadonlyMask.HasFlag(AUPAppointmentPatternData.Active) || Default); }
        }

        /// <summary>
        /// Readonly flag for <see cref="AUPAppointmentDataType.CallForwarding"/> <see cref="AUPAppointmentPatternData.Data_CallForwarding"/> in <see cref="ReadonlyMask"/>
        /// </summary>
        public bool IsCallForwardingReadonly
        {
            // The data readonly flags come only from the mask. A Default pattern with a mask of 0
            // still reports false here.
            get { return (ReadonlyMask.HasFlag(AUPAppointmentPatternData.Data_CallForwarding)); }
        }

        /// <summary>
        /// Readonly flag for <see cref="AUPAppointmentDataType.TeamStatusText"/> <see cref="AUPAppointmentPatternData.Data_TeamText"/> in <see cref="ReadonlyMask"/>
        /// </summary>
        public bool IsTeamStatusTextReadonly
        {
            get { return (ReadonlyMask.HasFlag(AUPAppointmentPatternData.Data_TeamText)); }
        }

        /// <summary>
        /// Readonly flag for <see cref="AUPAppointmentDataType.CompanyStatusText"/> <see cref="AUPAppointmentPatternData.Data_CompanyText"/> in <see cref="ReadonlyMask"/>
        /// </summary>
        public bool IsCompanyStatusTextReadonly
        {
            get { return (ReadonlyMask.HasFlag(AUPAppointmentPatternData.Data_CompanyText)); }
        }

        /// <summary>
        /// Readonly flag for <see cref="AUPAppointmentDataType.AgentState"/> <see cref="AUPAppointmentPatternData.Data_AgentState"/> in <see cref="ReadonlyMask"/>
        /// </summary>
        public bool IsAgentStateReadonly
        {
            get { return (ReadonlyMask.HasFlag(AUPAppointmentPatternData.Data_AgentState)); }
        }

        /// <summary>
        /// Set <see cref="ReadonlyMask"/>
        /// </summary>
        /// <param name="a_pattern"></param>
        /// <param name="a_readonlyMask"></param>
        public static void SetReadonlyMask(AUPAppointmentPattern a_pattern, AUPAppointmentPatternData a_readonlyMask)
        {
            // Like SetAdminFlag, this sets a protected property from outside. It raises no
            // notification, so the Is...Readonly properties are not notified either.
            a_pattern.ReadonlyMask = a_readonlyMask;
        }
        
        #endregion
        #region admin management

        /// <summary>
        ///  Normally EmptyGuid. Only used for admin patterns to store the admin reference pattern on user patterns.
        /// </summary>
        public ATGuid AdminPatternGuid
        {
            // Copied by Clone. AUPAppointmentPatternCollection matches user patterns to admin
            // patterns through this value.
            get { return m_adminPatternGuid; }
            protected set { m_adminPatternGuid = value; }
        }

        #endregion
        #region appointmentData management

        /// <summary>
        ///  Access an appointment data object specified by its identifier.
        /// </summary>
        /// <param name="a_identifier"></param>
        /// <returns></returns>
        public IAUPAppointmentData GetData(string a_identifier)
        {
            // Indexes the data collection by identifier. The methods below treat a null result as
            // "no such item".
            return m_dataCol[a_identifier];
        }

        /// <summary>
        ///  Access an appointment data object specified by its type.
        /// </summary>
        /// <param name="a_type"></param>
        /// <returns></returns>
        public IAUPAppointmentData GetData(AUPAppointmentDataType a_type)
        {
            // ConvertType maps the enum type to the identifier string used as the collection key.
            return m_dataCol[AUPAppointmentData.ConvertType(a_type)];
        }

        /// <summary>
        ///  Access an appointment data object specified by its type.
        /// </summary>
        /// <param name="a_type"></param>
        /// <returns></returns>
        private T GetData<T>(AUPAppointmentDataType a_type) where T : IAUPAppointmentData
        {
            // Scans all items by Type rather than by identifier. It returns null when no item
            // matches or when the stored item is not of runtime type T. For example, a call
            // forwarding item stored as a plain AUPAppointmentData yields null from
            // CallForwarding.
            var value = AppointmentData.FirstOrDefault(x => x.Type == a_type);

            if (!(value is T))
                return default(T);
            return (T) value;
        }

        /// <summary>
        /// Raise data property change
        /// </summary>
        /// <param name="a_type"></param>
        private void RaiseDataChanged(AUPAppointmentDataType a_type)
        {
            // Maps a data type to the notification of its alias property. Any other type raises
            // nothing.
            switch(a_type)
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
        ///  Enumerate all appointment data objects contained in this pattern.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IEnumerable<IAUPAppointmentData> AppointmentData
        {
            // A lazily cast view of the live collection, not a copy, so it reflects later changes.
            get { return m_dataCol.Cast<IAUPAppointmentData>(); }
        }
        
        /// <summary>
        /// Common alias definition for TeamStatusText
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IAUPAppointmentData TeamStatusText
        {
            get { return(IAUPAppointmentData) GetData<AUPAppointmentData>(AUPAppointmentDataType.TeamStatusText); }
        }

        /// <summary>
        /// Common alias definition for CompanyStatusText
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IAUPAppointmentData CompanyStatusText
        {
            get { return(IAUPAppointmentData) GetData<AUPAppointmentData>(AUPAppointmentDataType.CompanyStatusText); }
        }

        /// <summary>
        /// Common alias definition for CallForwarding
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IAUPAppointmentDataCallForwarding CallForwarding
        {
            // Null when there is no call forwarding item or the stored item is not an
            // AUPCallForwarding.
            get { return (IAUPAppointmentDataCallForwarding) GetData<AUPCallForwarding>(AUPAppointmentDataType.CallForwarding); }
        }
        
        /// <summary>
        /// Common alias definition for AgentState
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IAUPAppointmentDataAgentState AgentState
        {
            get { return (IAUPAppointmentDataAgentState) GetData<AUPAgentState>(AUPAppointmentDataType.AgentState); }
        }
        
        /// <summary>
        /// Common alias definition for Conference
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IAUPAppointmentDataConference Conference
        {
            get { return (IAUPAppointmentDataConference) GetData<AUPConference>(AUPAppointmentDataType.Conference); }
        }

        /// <summary>
        ///  Set an appointment data object. Existing data with same identifier is replaced.
        /// </summary>
        /// <param name="a_data"></param>
        public void SetData(AUPAppointmentData a_data)
        {
            // A null item throws ArgumentNullException before anything changes.
            if (a_data == null)
                throw new ArgumentNullException("a_data");
            
            // Does nothing when the stored item with this identifier equals the new one, so
            // re-setting identical data leaves IsDirty unchanged.
            if (!Equals(m_dataCol[a_data.Identifier], a_data))
            {
                // Whether the identifier is new is captured before removal. The collection-level
                // notification is raised only when the set of identifiers grows, while the alias
                // notification is raised on every replace.
                bool bNew = m_dataCol[a_data.Identifier] == null;
                m_dataCol.Remove(a_data.Identifier);
                m_dataCol.Add(a_data);
                
                using (SuspendPropertyChanged())
                {
                    IsDirty = true;
                    if (bNew)
                        RaisePropertyChanged<IEnumerable<IAUPAppointmentData>>(AppointmentDataProperty);
                    RaiseDataChanged(a_data.Type);
                }
            }
        }

        /// <summary>
        ///  Remove an appointment data object specified by its identifier.
        /// </summary>
        /// <param name="a_identifier"></param>
        public void RemoveData(string a_identifier)
        {
            // Removing an identifier that is not present does nothing and does not dirty the
            // pattern.
            if (m_dataCol[a_identifier] != null)
            {
                m_dataCol.Remove(a_identifier);
                
                using (SuspendPropertyChanged())
                {
                    IsDirty = true;
                    RaisePropertyChanged<IEnumerable<IAUPAppointmentData>>(AppointmentDataProperty);
                    // Converts the identifier back to its type so the matching alias property is
                    // notified.
                    RaiseDataChanged(AUPAppointmentData.ConvertType(a_identifier));
                }
            }
        }

        /// <summary>
        ///  Remove an appointment data object specified by its type.
        /// </summary>
        /// <param name="a_type"></param>
        public void RemoveData(AUPAppointmentDataType a_type)
        {
            // Goes through the identifier overload, so the same presence check and notifications
            // apply.
            RemoveData(AUPAppointmentData.ConvertType(a_type));
        }
        
        /// <summary>
        ///  Remove all appointment data objects.
        /// </summary>
        public void ClearData()
        {
            // An empty collection is left alone and IsDirty stays unchanged.
            if (m_dataCol.Count > 0) {
                // The types are captured before Clear because AppointmentData is a live view and
                // would be empty afterwards.
                List<AUPAppointmentDataType> allDataTypes =  AppointmentData.Select(x => x.Type).ToList();
                m_dataCol.Clear();
                
                using (SuspendPropertyChanged())
                {
                    IsDirty = true;
                    RaisePropertyChanged<IEnumerable<IAUPAppointmentData>>(AppointmentDataProperty);
                    // raise event for all data types due for dirty state upate
                    allDataTypes.ForEach(x => RaiseDataChanged(x));
                }
            }
        }

        /// <summary>
        ///  Enumerate all appointment data objects.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetDataEnumerator()
        {
            // Non-generic enumerator over the data items. MergeContent and Clone call Reset before
            // MoveNext.
            return m_dataCol.GetEnumerator();
        }

        /// <summary>
        /// Compare content and data of active pattern
        /// </summary>
        /// <param name="a_other"></param>
        /// <returns></returns>
        public bool CompareActiveContent(object a_other)
        {
            // Anything that is not a pattern, including null, compares as different.
            AUPAppointmentPattern other = a_other as AUPAppointmentPattern;
            if (other == null)
                return false;
            
            // The first pass requires each item to match the item with the same identifier in the
            // other pattern, which may be null. The second pass rejects identifiers that exist
            // only in the other pattern.
            foreach (AUPAppointmentData data in m_dataCol)
            {
                if (data == null)
                    continue;

                if (!data.CompareContent(other.GetData(data.Identifier)))
                    return false;
            }

            foreach (AUPAppointmentData data in other.m_dataCol)
            {
                if (data != null && GetData(data.Identifier) == null)
                    return false;
            }
            
            // Creator, owner, dates, AdminPatternGuid and IsDirty are not part of this comparison.
            return m_patternGuid == other.AppointmentPatternGuid &&
                   m_patternName == other.Name &&
                   m_statusGuid == other.StatusGuid &&
                   m_confidentiality == other.Confidentiality &&
                   m_active == other.Active &&
                   m_default == other.Default &&
                   m_admin == other.IsAdmin &&
                   m_readonlyMask == other.ReadonlyMask;
        }
        #endregion
        #region ICloneable Members

        object ICloneable.Clone()
        {
            // The explicit interface member forwards to the typed Clone.
            return Clone();
        }
        
        public AUPAppointmentPattern Clone()
        {
            // The copy keeps this pattern's GUID, unless that GUID is empty, in which case the
            // constructor leaves the clone with a freshly generated one.
            var result = new AUPAppointmentPattern(m_patternGuid);
            // These go through the public setters, so each one marks the clone dirty. This is
            // reversed at the end.
            result.Name = m_patternName;
            result.CreationUser = m_creatorGuid;
            result.OwnerGuid = m_ownerGuid;
            result.StatusGuid = m_statusGuid;
            result.Confidentiality = m_confidentiality;
            result.Active = m_active;
            result.CreationDateUTC = m_creationDate;
            result.ModificationDateUTC = m_modificationDate;
            result.Default = m_default;
            result.IsAdmin = m_admin;
            result.ReadonlyMask = m_readonlyMask;
            result.AdminPatternGuid = m_adminPatternGuid;

            var enumFld = GetDataEnumerator();
            enumFld.Reset();
            while (enumFld.MoveNext())
            {
                var apptData = enumFld.Current as AUPAppointmentData;
                if (apptData != null)
                {
                    // Each data item is cloned, so the copy and the source do not share item
                    // objects.
                    result.SetData(apptData.Clone());
                }
            }
            
            // Restores the source's dirty state, which the setters above overwrote with true.
            result.IsDirty = IsDirty;
            
            return result;
        }
        #endregion

        #region IExtensibleObject<AUPAppointmentPattern> Members

        public IExtensionCollection<AUPAppointmentPattern> Extensions
        {
            get
            {
                // The collection is created on first access. If threads race, CompareExchange
                // publishes only one instance and the losers' instances are dropped.
                if (m_extensions == null)
                {
                    Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<AUPAppointmentPattern>(this), null);
                }
                return m_extensions;
            }
        }
        
        public bool HasExtensions
        {
            get
            {
                // Checks without forcing the lazy collection to be created.
                return m_extensions != null && m_extensions.Count > 0;
            }
        }
        
        public void ClearExtensions()
        {
            if (m_extensions != null)
            {
                // Clears only an existing collection and never creates one.
                m_extensions.Clear();
            }
        }
        
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // SpecifyKind only relabels the kind and does not convert the value, so the stored
            // times are taken to already be UTC.
            m_creationDate = DateTime.SpecifyKind(m_creationDate, DateTimeKind.Utc);
            m_modificationDate = DateTime.SpecifyKind(m_modificationDate, DateTimeKind.Utc);
        }

        #endregion

        #region IExtensibleDataObject Members

        /// <summary>
        /// Holds data contract members this type does not know, so they are written back on
        /// re-serialization.
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get;
            set;
        }
        
        public override string ToString()
        {
            // Uses the status name when FindStatus resolves it and falls back to the GUID text
            // otherwise.
            string statusName = Status != null ? Status.Name :  StatusGuid.ToString();
            return String.Format("AUPAppointmentPattern({0}, {1}, status:{2}, active:{3}, default:{4}, admin:{5}, confidentiality:{6})",
                Name,
                ModificationDateUTC,
                statusName,
                Active,
                Default,
                IsAdmin,
                Confidentiality);
        }

        #endregion
        
        #region data members
        
        /// <summary>
        /// Each new instance gets its own GUID. The constructor with a non-empty GUID replaces it.
        /// </summary>
        [DataMember] private ATGuid m_patternGuid = ATGuid.NewGuid();
        [DataMember] private string m_patternName = String.Empty;
        [DataMember] private ATGuid? m_creatorGuid = null;
        [DataMember] private ATGuid m_ownerGuid = ATGuid.EmptyGuid();
        [DataMember] private ATGuid m_statusGuid = ATGuid.EmptyGuid();
        [DataMember] private ATGuid m_adminPatternGuid = ATGuid.EmptyGuid();
        [DataMember] private DateTime m_creationDate = DateTime.UtcNow;
        [DataMember] private DateTime m_modificationDate = DateTime.UtcNow;
        [DataMember] private bool m_active = true;
        [DataMember] private bool m_default = false;
        /// <summary>
        /// New patterns start dirty. MergeContent or the protected setter clears this.
        /// </summary>
        [DataMember] private bool m_isDirty = true;
        [DataMember] private bool m_admin = false;
        [DataMember] private AUPAppointmentDataCollection m_dataCol = new AUPAppointmentDataCollection();
        [DataMember] private AUPAppointmentConfidentiality m_confidentiality;
        /// <summary>
        /// A mask of 0 marks nothing readonly. The flags are tested with bitwise AND or HasFlag.
        /// </summary>
        [DataMember] private AUPAppointmentPatternData m_readonlyMask = 0;
        
        /// <summary>
        /// Extensions are excluded from serialization, and the Extensions getter recreates the
        /// collection lazily when needed.
        /// </summary>
        [NonSerialized]
        private IExtensionCollection<AUPAppointmentPattern> m_extensions = null;

        #endregion
    }
}
