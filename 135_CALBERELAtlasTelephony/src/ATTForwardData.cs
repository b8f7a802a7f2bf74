/*
 * Holds one call-forwarding or callback feature record: a type, an on/off state, a combined
 * mode-and-flags word, a forward destination, a caller number, a delay and a reset switch. It
 * converts the record to and from server option strings, and to and from a versioned serialization
 * stream. ParseData and SerializeData act only when the type is FEATURE_FORWARD, and each has two
 * layouts: an indexed layout whose keys start with a numeric prefix, and a plain layout with fixed
 * key names. SimpleMode reads a record as one of a few simple modes, and SetSimpleForward and
 * SetSimpleDND write those modes back by setting type, state, mode and flags together. The Mode
 * and Flags properties share m_nFlags; each owns the bits of its own mask and keeps the other's
 * bits.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;

namespace CALBEREL.Atlas.Telephony
    {
    /// <summary>
    /// ATT call forwarding information.
    /// </summary>
    [Serializable]
    [KnownType(typeof(ATTCallNumber))]
    public class ATTForwardData : ISerializable, ICloneable, IEquatable<ATTForwardData>
        {
        private enumFeatures        m_nType;
        private enumFeatureStates   m_nState;
        /// <summary>
        /// Holds both the mode bits (FWDMODE_MASK) and the flag bits (FWDFLAG_MASK); Mode and Flags
        /// each read and write only their own half, while parsing, HasFlags, equality and cloning
        /// use the whole word.
        /// </summary>
        private enumFeatureForwardFlags m_nFlags;
        /// <summary>
        /// Both numbers start as ATTCallNumber.Empty rather than null, so constructors that skip
        /// Clear still hold a usable number.
        /// </summary>
        private ATTCallNumber       m_forwardNumber  = ATTCallNumber.Empty;
        private ATTCallNumber       m_callerNumber   = ATTCallNumber.Empty;
        /// <summary>
        /// Delay value; -1 means no delay is set, and the Delay setter turns every negative input
        /// into -1.
        /// </summary>
        private int                 m_delay;
        /// <summary>
        /// Written as "ver" by GetObjectData; the deserializing constructor reads "delay" only when
        /// ver &gt; 1 and "reset" only when ver &gt; 2, so older streams still load.
        /// </summary>
        private const byte m_streamVersion = 3;

        /// <summary>
        /// Initializes a new instance of the ATTForwardData class.
        /// </summary>
        public ATTForwardData()
            {
            // Clear puts every field at its unknown or empty default, including a delay of -1 and
            // Reset false.
            Clear();
            }

        /// <summary>
        /// Initializes a new instance of the ATTForwardData class.
        /// </summary>
        public ATTForwardData(enumFeatures a_nType, enumFeatureStates a_nState)
            {
            m_nType  = a_nType;
            m_nState = a_nState;
            // The numbers keep their field initializer value Empty, and Reset stays false.
            m_nFlags = enumFeatureForwardFlags.FWDFLAG_UNKNOWN;
            m_delay  = -1;
            }

        /// <summary>
        /// Initializes a new instance of the ATTForwardData class.
        /// </summary>
        public ATTForwardData(enumFeatures a_nType, enumFeatureStates a_nState, object a_data, CnoServiceClass a_cnoService)
            {
            m_nType  = a_nType;
            m_nState = a_nState;
            m_nFlags = enumFeatureForwardFlags.FWDFLAG_UNKNOWN;
            m_delay  = -1;

            // With null data the record keeps the given type and state and unknown flags;
            // otherwise ParseData fills it in, and its bool result is ignored here.
            if (a_data != null)
                ParseData(a_data, a_cnoService);
            }

        #region ISerializable implementation

        /// <summary>
        /// This constructor does not run Clear, so a stream older than version 2 leaves m_delay at
        /// the int default 0, not -1.
        /// </summary>
        protected ATTForwardData(SerializationInfo info, StreamingContext context)
            {
            byte ver = info.GetByte("ver");
            m_nType           = (enumFeatures)info.GetUInt32("type");
            m_nState          = (enumFeatureStates)info.GetUInt32("state");
            m_nFlags          = (enumFeatureForwardFlags)info.GetUInt32("flags");
            m_forwardNumber   = (ATTCallNumber)info.GetValue("cnoForward", typeof(ATTCallNumber));
            m_callerNumber    = (ATTCallNumber)info.GetValue("cnoCaller", typeof(ATTCallNumber));
            if (ver > 1)
                m_delay       = info.GetInt32("delay");
            if (ver > 2)
                Reset         = info.GetBoolean("reset");
            }

        [SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
            {
            // Always writes the current version 3 with every field, so the reader's version checks
            // matter only for older streams.
            info.AddValue("ver", m_streamVersion);
            info.AddValue("type", (UInt32)m_nType);
            info.AddValue("state", (UInt32)m_nState);
            info.AddValue("flags", (UInt32)m_nFlags);
            // Passes the number's runtime type so a derived ATTCallNumber is stored as itself;
            // GetType needs a non-null field, which the Empty defaults and the setters provide.
            info.AddValue("cnoForward", m_forwardNumber, m_forwardNumber.GetType());
            info.AddValue("cnoCaller", m_callerNumber, m_callerNumber.GetType());
            info.AddValue("delay", m_delay);
            info.AddValue("reset", Reset);
            }
        #endregion

        /// <summary>
        /// Parse telephony option data received from server.
        /// </summary>
        /// <returns><c>true</c> if data was parsed successfully.</returns>
        public bool ParseData(object a_data, CnoServiceClass a_cnoService, int a_advancedIndex = -1)
            {
            // Records of any other type are left unchanged and reported as false.
            if (m_nType == enumFeatures.FEATURE_FORWARD)
                return ParseFeatureFowardData(a_data, a_cnoService, a_advancedIndex);

            return false;
            }

        /// <summary>
        /// With a_advancedIndex &gt;= 0, the keys are the index itself for the state, followed by
        /// the index plus "f", "dst" and "d"; for example, index 2 reads "2", "2f", "2dst" and
        /// "2d". Otherwise the fixed keys "Extern", "Intern" and "DestinationNumber" are read.
        /// </summary>
        private bool ParseFeatureFowardData(object a_data, CnoServiceClass a_cnoService, int a_advancedIndex)
            {
            if (a_advancedIndex >= 0)
                {
                string lv_prefix = a_advancedIndex.ToString();
                int lv_state = ATTCltRoot.GetOptionInt(a_data, lv_prefix, -1);
                // A missing state key, read as the -1 default, rejects the entry before any field
                // of the record changes.
                if (lv_state == -1)
                    return false;

                // The value read here replaces the whole combined word, mode bits included; an
                // entry whose value is FWDFLAG_UNKNOWN returns false, and by then m_nFlags already
                // holds that value.
                m_nFlags = (enumFeatureForwardFlags)ATTCltRoot.GetOptionInt(a_data, lv_prefix + "f");
                if (m_nFlags == enumFeatureForwardFlags.FWDFLAG_UNKNOWN)
                    return false;

                string lv_number = ATTCltRoot.GetOptionString(a_data, lv_prefix + "dst");
                if (a_cnoService != null)
                    lv_number = a_cnoService.DialableToDisplay(lv_number);

                ForwardNumber = new ATTCallNumber(lv_number, a_cnoService);
                CallerNumber = null;
                // Only a state value of 1 means on; any other value, such as 0 or 2, gives
                // FEATURESTATE_OFF.
                m_nState = (lv_state == 1) ? enumFeatureStates.FEATURESTATE_ON : enumFeatureStates.FEATURESTATE_OFF;

                // A missing delay key gives -1, the no-delay value.
                m_delay = ATTCltRoot.GetOptionInt(a_data, lv_prefix + "d", -1);

                return true;
                }
            else
                {
                // The plain layout replaces the whole combined word with FWDMODE_UNCOND, and the
                // Extern and Intern booleans then add their flag bits.
                m_nFlags = enumFeatureForwardFlags.FWDMODE_UNCOND;
                if (ATTCltRoot.GetOptionBool(a_data, "Extern"))
                    AddFlags(enumFeatureForwardFlags.FWDFLAG_EXTERNAL);
                if (ATTCltRoot.GetOptionBool(a_data, "Intern"))
                    AddFlags(enumFeatureForwardFlags.FWDFLAG_INTERNAL);
                // With neither flag set the record is switched off; otherwise the state is not
                // touched here and keeps whatever it held before.
                if ((Flags & (enumFeatureForwardFlags.FWDFLAG_EXTERNAL | enumFeatureForwardFlags.FWDFLAG_INTERNAL)) == enumFeatureForwardFlags.FWDFLAG_UNKNOWN)
                    State = enumFeatureStates.FEATURESTATE_OFF;

                string lv_number = ATTCltRoot.GetOptionString(a_data, "DestinationNumber");
                if (a_cnoService != null)
                    lv_number = a_cnoService.DialableToDisplay(lv_number);

                ForwardNumber = new ATTCallNumber(lv_number, a_cnoService);
                // The server data has no caller number, so any earlier one is cleared to Empty.
                CallerNumber = null;

                return true;
                }
            }

        /// <summary>
        /// Serialize telephony option data for sending to server.
        /// </summary>
        public void SerializeData(ref string a_data, CnoServiceClass a_cnoService, int a_advancedIndex = -1)
            {
            // Records of other types add nothing to the buffer.
            if (m_nType == enumFeatures.FEATURE_FORWARD)
                SerializeFeatureForwardData(ref a_data, a_cnoService, a_advancedIndex);
            }

        private void SerializeFeatureForwardData(ref string a_data, CnoServiceClass a_cnoService, int a_advancedIndex)
            {
            // A null buffer becomes an empty string, so the option helpers always start from a
            // string.
            if (a_data == null)
                a_data = string.Empty;

            if (a_advancedIndex >= 0)
                {
                string lv_prefix = a_advancedIndex.ToString();
                // The state is written as its raw integer value, and ParseFeatureFowardData reads
                // only 1 back as on.
                ATTCltRoot.AddOptionInt(ref a_data, lv_prefix, (int)m_nState);
                // Writes the full combined word, mode and flag bits alike, which matches how key
                // "f" is read.
                ATTCltRoot.AddOptionInt(ref a_data, lv_prefix + "f", (int)m_nFlags);

                // Rebuilds the destination under the given service, then writes it in
                // CNFMT_HASHCODE format, not the display form that parsing produces.
                ATTCallNumber lv_cnoCallForwardNumber = new ATTCallNumber(ForwardNumber.GetCallNumber(), a_cnoService);
                ATTCltRoot.AddOptionString(ref a_data, lv_prefix + "dst", lv_cnoCallForwardNumber.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE));

                // The delay key is written when any mode bit is set or a delay exists. A record
                // with no mode bits and a delay of -1 leaves the key out, and parsing then gives
                // -1 again.
                if ((Mode & enumFeatureForwardFlags.FWDMODE_MASK) != enumFeatureForwardFlags.FWDFLAG_UNKNOWN ||
                    m_delay != -1)
                    {
                    ATTCltRoot.AddOptionInt(ref a_data, lv_prefix + "d", m_delay);
                    }
                }
            else
                {
                // Extern and Intern are written only when at least one of them is set; with
                // neither set both keys are left out, and parsing that data back switches the
                // state off.
                if ((Flags & (enumFeatureForwardFlags.FWDFLAG_EXTERNAL | enumFeatureForwardFlags.FWDFLAG_INTERNAL)) != enumFeatureForwardFlags.FWDFLAG_UNKNOWN)
                    {
                    ATTCltRoot.AddOptionBool(ref a_data, "Extern", (Flags & enumFeatureForwardFlags.FWDFLAG_EXTERNAL) != 0);
                    ATTCltRoot.AddOptionBool(ref a_data, "Intern", (Flags & enumFeatureForwardFlags.FWDFLAG_INTERNAL) != 0);
                    }

                ATTCallNumber lv_cnoCallForwardNumber = new ATTCallNumber(ForwardNumber.GetCallNumber(), a_cnoService);
                ATTCltRoot.AddOptionString(ref a_data, "DestinationNumber", lv_cnoCallForwardNumber.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE));
                }
            }

        /// <summary>
        /// Clear member data to reset instance to default.
        /// </summary>
        public void Clear()
            {
            m_nType          = enumFeatures.FEATURE_UNKNOWN;
            m_nState         = enumFeatureStates.FEATURESTATE_UNKNOWN;
            m_nFlags         = enumFeatureForwardFlags.FWDFLAG_UNKNOWN;
            // The number setters store Empty for null, so after Clear both numbers are Empty, not
            // null.
            ForwardNumber    = null;
            CallerNumber     = null;
            m_delay          = -1;
            Reset = false;
            }

        /// <summary>
        /// Maps the record to one simple mode. An enabled forward with unconditional or no mode
        /// gives Unconditional when both flags or neither are set, and the internal or external
        /// variant when only one is set. An enabled callback gives DoNotDisturb, any disabled
        /// record gives Off, and anything else, such as a conditional mode or an unknown state,
        /// gives Unknown. For example, FEATURE_FORWARD, ON, UNCOND with only INTERNAL gives
        /// UnconditionalInternal.
        /// </summary>
        public ATTSimpleForwardMode SimpleMode
            {
            get
                {
                ATTSimpleForwardMode lv_mode = ATTSimpleForwardMode.Unknown;

                if (State == enumFeatureStates.FEATURESTATE_ON && Type == enumFeatures.FEATURE_FORWARD &&
                    (Mode == enumFeatureForwardFlags.FWDMODE_UNCOND || Mode == enumFeatureForwardFlags.FWDFLAG_UNKNOWN))
                    {
                    if ((Flags & (enumFeatureForwardFlags.FWDFLAG_INTERNAL | enumFeatureForwardFlags.FWDFLAG_EXTERNAL)) == (enumFeatureForwardFlags.FWDFLAG_INTERNAL | enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                        lv_mode = ATTSimpleForwardMode.Unconditional;
                    else if (Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_INTERNAL))
                        lv_mode = ATTSimpleForwardMode.UnconditionalInternal;
                    else if (Flags.HasFlag(enumFeatureForwardFlags.FWDFLAG_EXTERNAL))
                        lv_mode = ATTSimpleForwardMode.UnconditionalExternal;
                    else
                        lv_mode = ATTSimpleForwardMode.Unconditional;
                    }

                else if (State == enumFeatureStates.FEATURESTATE_ON && Type == enumFeatures.FEATURE_CALLBACK)
                    lv_mode = ATTSimpleForwardMode.DoNotDisturb;

                else if (State == enumFeatureStates.FEATURESTATE_OFF)
                    lv_mode = ATTSimpleForwardMode.Off;

                return lv_mode;
                }
            }

        /// <summary>
        /// Writes a forward record for a simple mode. Every listed case sets type FEATURE_FORWARD
        /// and unconditional mode, stores the given number and clears the caller. DoNotDisturb here
        /// gives the same disabled forward as Off, because do-not-disturb is held in a separate
        /// callback record set by SetSimpleDND. Any other mode clears the record.
        /// </summary>
        public void SetSimpleForward(ATTSimpleForwardMode a_mode, ATTCallNumber a_fwdNumber = null)
            {
            switch (a_mode)
                {
                case ATTSimpleForwardMode.Off:
                    {
                    Type = enumFeatures.FEATURE_FORWARD;
                    State = enumFeatureStates.FEATURESTATE_OFF;
                    // Mode and Flags are set one after the other, and each setter keeps the
                    // other's bits, so afterwards the word holds UNCOND's mode bits plus exactly
                    // the chosen flags.
                    Mode = enumFeatureForwardFlags.FWDMODE_UNCOND;
                    Flags = enumFeatureForwardFlags.FWDFLAG_UNKNOWN;
                    ForwardNumber = a_fwdNumber;
                    CallerNumber = null;
                    } break;

                case ATTSimpleForwardMode.Unconditional:
                    {
                    Type = enumFeatures.FEATURE_FORWARD;
                    State = enumFeatureStates.FEATURESTATE_ON;
                    Mode = enumFeatureForwardFlags.FWDMODE_UNCOND;
                    Flags = enumFeatureForwardFlags.FWDFLAG_INTERNAL | enumFeatureForwardFlags.FWDFLAG_EXTERNAL;
                    ForwardNumber = a_fwdNumber;
                    CallerNumber = null;
                    } break;

                case ATTSimpleForwardMode.UnconditionalInternal:
                    {
                    Type = enumFeatures.FEATURE_FORWARD;
                    State = enumFeatureStates.FEATURESTATE_ON;
                    Mode = enumFeatureForwardFlags.FWDMODE_UNCOND;
                    Flags = enumFeatureForwardFlags.FWDFLAG_INTERNAL;
                    ForwardNumber = a_fwdNumber;
                    CallerNumber = null;
                    } break;

                case ATTSimpleForwardMode.UnconditionalExternal:
                    {
                    Type = enumFeatures.FEATURE_FORWARD;
                    State = enumFeatureStates.FEATURESTATE_ON;
                    Mode = enumFeatureForwardFlags.FWDMODE_UNCOND;
                    Flags = enumFeatureForwardFlags.FWDFLAG_EXTERNAL;
                    ForwardNumber = a_fwdNumber;
                    CallerNumber = null;
                    } break;

                case ATTSimpleForwardMode.DoNotDisturb:
                    {
                    Type = enumFeatures.FEATURE_FORWARD;
                    State = enumFeatureStates.FEATURESTATE_OFF;
                    Mode = enumFeatureForwardFlags.FWDMODE_UNCOND;
                    Flags = enumFeatureForwardFlags.FWDFLAG_UNKNOWN;
                    ForwardNumber = a_fwdNumber;
                    CallerNumber = null;
                    } break;

                default:
                    {
                    Clear();
                    } break;
                }
            }

        /// <summary>
        /// Writes the callback record that pairs with SetSimpleForward: DoNotDisturb turns it on,
        /// the four forward modes turn it off, and both clear mode, flags and numbers. Any other
        /// mode clears the record.
        /// </summary>
        public void SetSimpleDND(ATTSimpleForwardMode a_mode)
            {
            switch (a_mode)
                {
                case ATTSimpleForwardMode.Off:
                case ATTSimpleForwardMode.Unconditional:
                case ATTSimpleForwardMode.UnconditionalInternal:
                case ATTSimpleForwardMode.UnconditionalExternal:
                    {
                    Type = enumFeatures.FEATURE_CALLBACK;
                    State = enumFeatureStates.FEATURESTATE_OFF;
                    Mode = enumFeatureForwardFlags.FWDFLAG_UNKNOWN;
                    Flags = enumFeatureForwardFlags.FWDFLAG_UNKNOWN;
                    ForwardNumber = null;
                    CallerNumber = null;
                    } break;

                case ATTSimpleForwardMode.DoNotDisturb:
                    {
                    Type = enumFeatures.FEATURE_CALLBACK;
                    State = enumFeatureStates.FEATURESTATE_ON;
                    Mode = enumFeatureForwardFlags.FWDFLAG_UNKNOWN;
                    Flags = enumFeatureForwardFlags.FWDFLAG_UNKNOWN;
                    ForwardNumber = null;
                    CallerNumber = null;
                    } break;

                default:
                    {
                    Clear();
                    } break;
                }
            }

        /// <summary>
        /// Get or set type of feature.
        /// </summary>
        public enumFeatures Type
            {
            get { return m_nType; }
            set
                {
                m_nType = value;
                // Only forward, callback and unknown are expected; the value is stored before the
                // check, so the assignment takes place whatever the assertion reports.
                ATTCltRoot.Log.Assert(m_nType == enumFeatures.FEATURE_FORWARD || m_nType == enumFeatures.FEATURE_CALLBACK || m_nType == enumFeatures.FEATURE_UNKNOWN, "CALBEREL.Atlas.Telephony.ATTForwardData.Type");
                }
            }

        /// <summary>
        /// Get or set forwarding state of feature.
        /// </summary>
        public enumFeatureStates State
            {
            get { return m_nState; }
            set
                {
                m_nState = value;
                // The assertion expects only ON or OFF, so FEATURESTATE_UNKNOWN set through this
                // property trips it; Clear writes the field directly instead.
                ATTCltRoot.Log.Assert(m_nState == enumFeatureStates.FEATURESTATE_ON || m_nState == enumFeatureStates.FEATURESTATE_OFF, "CALBEREL.Atlas.Telephony.ATTForwardData.State");
                }
            }

        /// <summary>
        /// Get or set flags of feature.
        /// </summary>
        public enumFeatureForwardFlags Flags
            {
            // The getter returns only the bits inside FWDFLAG_MASK. The setter keeps the current
            // FWDMODE_MASK bits and replaces the flag bits, dropping any mode bits in the value.
            get { return m_nFlags & enumFeatureForwardFlags.FWDFLAG_MASK; }
            set
                {
                m_nFlags = (m_nFlags & enumFeatureForwardFlags.FWDMODE_MASK) | (value & enumFeatureForwardFlags.FWDFLAG_MASK);
                }
            }

        /// <summary>
        /// Add flags to the exisiting enumFeatureForwardFlags bits.
        /// </summary>
        /// <param name="a_nFlags">Set of enumFeatureForwardFlags flags to set.</param>
        public void AddFlags(enumFeatureForwardFlags a_nFlags)
            {
            // Bits of the argument outside FWDFLAG_MASK are ignored, so mode bits cannot be set
            // this way.
            m_nFlags |= (enumFeatureForwardFlags.FWDFLAG_MASK & a_nFlags);
            }

        /// <summary>
        /// Remove flags from the exisiting enumFeatureForwardFlags bits.
        /// </summary>
        /// <param name="a_nFlags">Set of enumFeatureForwardFlags flags to clear.</param>
        public void RemoveFlags(enumFeatureForwardFlags a_nFlags)
            {
            // As with AddFlags, only bits inside FWDFLAG_MASK are cleared; mode bits survive any
            // argument.
            m_nFlags &= ~(enumFeatureForwardFlags.FWDFLAG_MASK & a_nFlags);
            }

        /// <summary>
        /// Test if all flags are set in the exisiting enumFeatureForwardFlags bits.
        /// </summary>
        /// <param name="a_nFlags">Set of enumFeatureForwardFlags flags to test.</param>
        /// <returns>True if all flags are set.</returns>
        public bool HasFlags(enumFeatureForwardFlags a_nFlags)
            {
            // Unlike Add and Remove, this test does not mask its argument, so it checks mode bits
            // as well as flag bits against the whole word.
            return (m_nFlags & a_nFlags) == a_nFlags;
            }

        /// <summary>
        /// Get or set mode of feature.
        /// </summary>
        public enumFeatureForwardFlags Mode
            {
            // Mirror of Flags: the getter returns only the FWDMODE_MASK bits, and the setter keeps
            // the flag bits and replaces the mode bits.
            get { return m_nFlags & enumFeatureForwardFlags.FWDMODE_MASK; }
            set
                {
                m_nFlags = (m_nFlags & enumFeatureForwardFlags.FWDFLAG_MASK) | (value & enumFeatureForwardFlags.FWDMODE_MASK);
                }
            }

        /// <summary>
        /// Get or set destination number.
        /// </summary>
        public ATTCallNumber ForwardNumber
            {
            get
                {
                // Never returns null, so callers such as SerializeFeatureForwardData can call
                // GetCallNumber on the result without checking.
                ATTCallNumber lv_cnoNumber = m_forwardNumber;
                if (lv_cnoNumber == null)
                    lv_cnoNumber = ATTCallNumber.Empty;

                return lv_cnoNumber;
                }
            set
                {
                // Null is stored as Empty; the field holds what ATTCallNumber.ReadOnly returns for
                // the value, not the value itself.
                if (value == null)
                    value = ATTCallNumber.Empty;

                m_forwardNumber = ATTCallNumber.ReadOnly(value);
                }
            }

        /// <summary>
        /// Get or set forwarding delay.
        /// </summary>
        public int Delay
            {
            get { return m_delay; }
            // Any negative value, such as -5, is stored as -1, the no-delay value that parsing and
            // serialization use.
            set { if (value < 0) m_delay = -1; else m_delay = value; }
            }

        /// <summary> Reset all old forwarding settings
        /// </summary>
        public bool Reset
            { get; set; }

        /// <summary>
        /// Get or set caller number.
        /// </summary>
        public ATTCallNumber CallerNumber
            {
            get
                {
                ATTCallNumber lv_cnoNumber = m_callerNumber;
                if (lv_cnoNumber == null)
                    lv_cnoNumber = ATTCallNumber.Empty;

                return lv_cnoNumber;
                }
            set
                {
                // Same handling as ForwardNumber: null is stored as Empty, and what is kept is the
                // ReadOnly result.
                if (value == null)
                    value = ATTCallNumber.Empty;

                m_callerNumber = ATTCallNumber.ReadOnly(value);
                }
            }

        #region IEquatable<ATTForwardData> Members
        /// <summary>
        /// Equality comparison.
        /// </summary>
        public bool Equals(ATTForwardData a_other)
            {
            if (ReferenceEquals(a_other, this))
                return true;

            if (a_other == null)
                return false;

            // Compares the raw combined word and the raw number fields; the numbers use ==, so the
            // result depends on how ATTCallNumber defines that operator for them.
            return m_nType == a_other.m_nType &&
                   m_nState == a_other.m_nState &&
                   m_nFlags == a_other.m_nFlags &&
                   m_callerNumber == a_other.m_callerNumber &&
                   m_forwardNumber == a_other.m_forwardNumber &&
                   Reset == a_other.Reset &&
                   m_delay == a_other.m_delay;
            }
        #endregion

        #region Object Members
        public override bool Equals(object a_other)
            {
            return Equals(a_other as ATTForwardData);
            }

        public override int GetHashCode()
            {
            // Hashes only the forward number, the type, and the sum of state and flags; because of
            // the sum, state 1 with flags 2 and state 2 with flags 1 give the same last argument.
            return ATCSServices.CombineHashCodes(m_forwardNumber, (int)m_nType, (int)m_nState + (int)m_nFlags);
            }

        public override string ToString()
            {
            StringBuilder lv_sb = new StringBuilder();
            lv_sb.AppendFormat("Fwd: {0}, {1}", ATTCltRoot.EnumToString((int)m_nType, "enumFeatures"), ATTCltRoot.EnumToString((int)m_nState, "enumFeatureStates"));
            // Flags and destination are shown only for forward records.
            if (m_nType == enumFeatures.FEATURE_FORWARD)
                {
                lv_sb.AppendFormat(", {0}, {1}", ATTCltRoot.EnumToString((int)m_nFlags, "enumFeatureForwardFlags"), ATTCallNumber.Trace(m_forwardNumber));
                }

            return lv_sb.ToString();
            }
        #endregion

        #region ICloneable Members
        object ICloneable.Clone()
            {
            // This constructor sets flags to unknown and delay to -1, so the real values are
            // copied afterwards; a null number field leaves the copy with its Empty initializer.
            ATTForwardData lv_recordCopy = new ATTForwardData(m_nType, m_nState);

            lv_recordCopy.m_nFlags = m_nFlags;
            lv_recordCopy.m_delay = m_delay;
            lv_recordCopy.Reset = Reset;
            if (m_callerNumber != null)
                lv_recordCopy.m_callerNumber = m_callerNumber.Clone(false);
            if (m_forwardNumber != null)
                lv_recordCopy.m_forwardNumber = m_forwardNumber.Clone(false);

            return lv_recordCopy;
            }

        public ATTForwardData Clone()
            {
            return (this as ICloneable).Clone() as ATTForwardData;
            }
        #endregion
        }
    }
