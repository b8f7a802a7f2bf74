using System;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Class for serializable event filter (7.2).
    /// </summary>
    [Serializable]
    public class ATTEventFilter : System.Runtime.Serialization.ISerializable, IComparable, ICloneable, IEquatable<ATTEventFilter>
    {
        private const byte m_streamVersion = 1;

        private enumEventFilter m_nEventFilter;
        private enumLineChange  m_nLineChangeFilter;
        private enumPhoneChange m_nPhoneChangeFilter;
        private enumFeatures    m_nFeatureFilter;
        private enumAgentChange m_nAgentChangeFilter;
        private enumCallChange m_nCallChangeFilter;
        private enumCallInfo m_nCallInfoFilter;
        private enumCallNumbers m_nCallNumberFilter;

        /// <summary>
        /// Gets or sets the event filter.
        /// </summary>
        /// <value>
        /// The event filter.
        /// </value>
        public enumEventFilter EventFilter
        {
            get
            {
                return m_nEventFilter;
            }
            set
            {
                m_nEventFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets the line change filter.
        /// </summary>
        /// <value>
        /// The line change filter.
        /// </value>
        public enumLineChange LineChangeFilter
        {
            get
            {
                return m_nLineChangeFilter;
            }
            set
            {
                m_nLineChangeFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets the phone change filter.
        /// </summary>
        /// <value>
        /// The phone change filter.
        /// </value>
        public enumPhoneChange PhoneChangeFilter
        {
            get
            {
                return m_nPhoneChangeFilter;
            }
            set
            {
                m_nPhoneChangeFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets the feature filter.
        /// </summary>
        /// <value>
        /// The feature filter.
        /// </value>
        public enumFeatures FeatureFilter
        {
            get
            {
                return m_nFeatureFilter;
            }
            set
            {
                m_nFeatureFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets the agent change filter.
        /// </summary>
        /// <value>
        /// The agent change filter.
        /// </value>
        public enumAgentChange AgentChangeFilter
        {
            get
            {
                return m_nAgentChangeFilter;
            }
            set
            {
                m_nAgentChangeFilter = value;
            }
        }

	    /// <summary>
	    /// Gets or sets the call change filter.
	    /// </summary>
	    /// <value>
	    /// The call change filter.
	    /// </value>
	    public enumCallChange CallChangeFilter
	    {
		    get { return m_nCallChangeFilter; }
		    set { m_nCallChangeFilter = value; }
	    }

	    /// <summary>
	    /// Gets or sets the call information filter.
	    /// </summary>
	    /// <value>
	    /// The call information filter.
	    /// </value>
	    public enumCallInfo CallInfoFilter
	    {
		    get { return m_nCallInfoFilter; }
		    set { m_nCallInfoFilter = value; }
	    }

	    /// <summary>
	    /// Gets or sets the call number filter.
	    /// </summary>
	    /// <value>
	    /// The call number filter.
	    /// </value>
	    public enumCallNumbers CallNumberFilter
	    {
		    get { return m_nCallNumberFilter; }
		    set { m_nCallNumberFilter = value; }
	    }

		/// <summary>
		/// Initializes a new instance of the <see cref="ATTEventFilter"/> class.
		/// </summary>
	    public ATTEventFilter()
	    {
		    SetToDefault();
	    }

        /// <inheritdoc cref="ATTEventFilter" />
        protected ATTEventFilter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The version is read but no key depends on it yet; all eight filter keys are required
            // and a missing one throws.
            byte nVersion = info.GetByte("ver");

            m_nEventFilter            = (enumEventFilter)info.GetUInt32("fltEvent");
            m_nLineChangeFilter       = (enumLineChange)info.GetUInt32("fltLC");
            m_nPhoneChangeFilter      = (enumPhoneChange)info.GetUInt32("fltPC");
            m_nFeatureFilter          = (enumFeatures)info.GetUInt32("fltFT");
            m_nAgentChangeFilter      = (enumAgentChange)info.GetUInt32("fltAC");
		    m_nCallChangeFilter       = (enumCallChange)info.GetUInt32("fltCC");
		    m_nCallInfoFilter       = (enumCallInfo)info.GetUInt32("fltCI");
		    m_nCallNumberFilter       = (enumCallNumbers)info.GetUInt32("fltCN");
        }

        /// <inheritdoc cref="ATTEventFilter" />
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Filters are written as uint so the stream does not depend on the enum's declared
            // underlying type.
            info.AddValue("ver",       m_streamVersion);
            info.AddValue("fltEvent",  (uint)m_nEventFilter);
            info.AddValue("fltLC",     (uint)m_nLineChangeFilter);
            info.AddValue("fltPC",     (uint)m_nPhoneChangeFilter);
            info.AddValue("fltFT",     (uint)m_nFeatureFilter);
            info.AddValue("fltAC",     (uint)m_nAgentChangeFilter);
		    info.AddValue("fltCC",     (uint)m_nCallChangeFilter);
		    info.AddValue("fltCI",     (uint)m_nCallInfoFilter);
		    info.AddValue("fltCN",     (uint)m_nCallNumberFilter);
        }

	    /// <summary>
	    /// Set filter to default (old default behavior).
	    /// </summary>
	    public void SetToDefault()
	    {
		    // The default event filter sets only bits 20 and 23.
		    m_nEventFilter = (enumEventFilter)( ( 1 << 23 ) | ( 1 << 20 ) );

		    // All line change bits are set by default, so every line change is reported.
		    m_nLineChangeFilter    = unchecked((enumLineChange) 0xFFFFFFFF);

		    m_nPhoneChangeFilter   = (enumPhoneChange) 0;

		    // The feature mask 0x0F0F0FF0 selects a fixed subset of feature bits; the other bits
		    // are cleared.
		    m_nFeatureFilter       = (enumFeatures) 0x0F0F0FF0;

		    // ^(Tel)^ AgentChange: 0
            m_nAgentChangeFilter   = (enumAgentChange)0;

		    // ^(Tel)^ ITapiCall enumCallChange - 0xFFFFFFFF / enumCallInfo - 0xFFFFFFFF / enumCallNumber - 0xFFFF
		    m_nCallChangeFilter = unchecked((enumCallChange)(-1));
		    m_nCallInfoFilter = unchecked((enumCallInfo)(-1));
		    // Call numbers keep only the low 16 bits set, unlike call change and call info, which
		    // set all 32.
		    m_nCallNumberFilter = (enumCallNumbers)65535;
	    }

	    /// <summary>
		/// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
		/// </summary>
		/// <param name="a_other">The <see cref="System.Object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(ATTEventFilter a_other)
		{
			if (object.ReferenceEquals(a_other, this))
				return true;

            if (a_other == null)
		        return false;

	        return m_nAgentChangeFilter == a_other.m_nAgentChangeFilter &&
	               m_nCallChangeFilter == a_other.m_nCallChangeFilter &&
	               m_nCallInfoFilter == a_other.m_nCallInfoFilter &&
	               m_nCallNumberFilter == a_other.m_nCallNumberFilter &&
	               m_nEventFilter == a_other.m_nEventFilter &&
	               m_nFeatureFilter == a_other.m_nFeatureFilter &&
	               m_nLineChangeFilter == a_other.m_nLineChangeFilter &&
	               m_nPhoneChangeFilter == a_other.m_nPhoneChangeFilter;
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
		/// </summary>
		/// <param name="a_other">The <see cref="System.Object"/> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object a_other)
		{
			return Equals(a_other as ATTEventFilter);
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
		{
			// The event filter is kept apart from the others; the rest are summed in unchecked int
			// arithmetic, so overflow wraps. Objects that are equal always hash alike, but
			// different masks can collide.
			return ATCSServices.CombineHashCodes((int)m_nEventFilter,
				(int)m_nAgentChangeFilter +
				(int)m_nCallChangeFilter +
				(int)m_nCallInfoFilter +
				(int)m_nCallNumberFilter +
				(int)m_nFeatureFilter +
				(int)m_nLineChangeFilter +
				(int)m_nPhoneChangeFilter
				);
		}

		/// <inheritdoc />
		public int CompareTo(object a_other)
		{
			// Null sorts before any filter.
			if (a_other == null)
				return 1;

            ATTEventFilter rOther = a_other as ATTEventFilter;
            // A non-null argument of another type also raises ArgumentNullException, not
            // ArgumentException.
            if (rOther == null)
                throw new ArgumentNullException(nameof(a_other), "ATTEventFilter.CompareTo");

            // Fields are compared in a fixed order, event filter first; the first one that differs
            // decides the result.
            int nCmp = m_nEventFilter.CompareTo(rOther.m_nEventFilter);
            if (nCmp == 0)
                nCmp = m_nLineChangeFilter.CompareTo(rOther.m_nLineChangeFilter);
            if (nCmp == 0)
                nCmp = m_nPhoneChangeFilter.CompareTo(rOther.m_nPhoneChangeFilter);
            if (nCmp == 0)
                nCmp = m_nFeatureFilter.CompareTo(rOther.m_nFeatureFilter);
            if (nCmp == 0)
                nCmp = m_nAgentChangeFilter.CompareTo(rOther.m_nAgentChangeFilter);
            if (nCmp == 0)
                nCmp = m_nCallChangeFilter.CompareTo(rOther.m_nCallChangeFilter);
            if (nCmp == 0)
                nCmp = m_nCallInfoFilter.CompareTo(rOther.m_nCallInfoFilter);
            if (nCmp == 0)
                nCmp = m_nCallNumberFilter.CompareTo(rOther.m_nCallNumberFilter);

            return nCmp;
        }

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		object ICloneable.Clone()
		{
			// A shallow copy is enough because every field is an enum value.
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A clone of this instance.</returns>
		public ATTEventFilter Clone()
		{
			return (this as ICloneable).Clone() as ATTEventFilter;
		}
	}
}
