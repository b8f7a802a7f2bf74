using System;
using System.Linq;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using File = System.IO.File;

namespace CALBEREL.Atlas.Journal
{
	/// <summary>
	/// Represents an entry in the Atlas journal.
	/// </summary>
    [DataContract]
    [KnownType(typeof(ATTCallNumber))]
    [KnownType(typeof(ATTCallParty))]
    [KnownType(typeof(ATTCallSerial))]
    public class JournalEntry : ATPropertyChangedBase, IExtensibleDataObject
	{
		#region DataMembers

		/// <summary>
		/// Gets or sets the guid.
		/// </summary>
		/// <value>The guid.</value>
        [DataMember]
		public Guid Guid { get; set; }

        /// <summary>
        /// Cached display strings for the partner; null means not yet computed. Setting
        /// PartnerComIdUri or PartnerCallNumber resets both so they are rebuilt on next read.
        /// </summary>
        private string m_partnerComIdDisplayValue;
        private string m_partnerComIdLongDisplayValue;
        private ATTCallNumber m_partnerCallNumber;
        private ATUri m_partnerComIdUri;
        /// <summary>
        /// Parsed form of CurrentSourcePriority, filled lazily on first access to
        /// CurrentSourcePriorityList.
        /// </summary>
        private JournalContactSourceEnum[] m_currentSourcePriority;

        [DataMember]
        public ATUri PartnerComIdUri
		{
            get { return m_partnerComIdUri; }
            set
            {
                // Clearing the cached display values is required because both display getters
                // prefer the call number and fall back to this URI; a stale cache would keep
                // showing the old partner.
                m_partnerComIdUri = value;
                m_partnerComIdDisplayValue = null;
                m_partnerComIdLongDisplayValue = null;
            }
        }

        [DataMember]
        public ATTCallNumber PartnerCallNumber 
        {
            get { return m_partnerCallNumber; }
            set
            {
                // Resets both display caches for the same reason as PartnerComIdUri. Changes to
                // CallSerial do not reset them, so a cached value can outlive a later change of
                // the serial's partner party.
                m_partnerCallNumber = value;
                m_partnerComIdDisplayValue = null;
                m_partnerComIdLongDisplayValue = null;
            }
        }

        /// <summary>
        /// The partner party of the call serial takes precedence over the stored PartnerCallNumber.
        /// The stored number is used only when there is no serial or the serial has no partner
        /// party.
        /// </summary>
        public ATTCallNumber GetPartnerCallNumber()
        {
            if (CallSerial != null && CallSerial.PartnerParty != null)
                return CallSerial.PartnerParty.Number;
            return PartnerCallNumber;
        }

        /// <summary>
        /// Gets the partner search URI.
        /// </summary>
        /// <value>The partner search URI.</value>
        /// <remarks>Returns the partner's current <see cref="PartnerComIdUri"/> if available or tries to build one
        /// from the partner's <see cref="PartnerCallNumber"/>.</remarks>
        public ATUri CreatePartnerSearchUri()
        {
            // return the partner's current PartnerComIdUri if it's valid
            if (PartnerComIdUri != null && !PartnerComIdUri.IsEmpty)
                return PartnerComIdUri;
            // If partnerComId is null or empty, try built it from partner's Number, in case the PartnerCallNumber is phone is a valid number
            try
            {
                // ToUri may throw for numbers it cannot convert; the empty catch turns any such
                // failure into a null result instead of an exception.
                ATTCallNumber number = GetPartnerCallNumber();
                if (number != null && !number.IsEmpty)
                    return ATTCallNumber.ToUri(number, true, true);
            }
            catch { }
            
            // Null means neither a usable URI nor a convertible number is available, so no search
            // can be built.
            return null;
		}

        /// <summary>
        /// Gets or sets the partner's contact guid.
        /// </summary>
        /// <value>The partner contact guid.</value>
        [DataMember]
        public Guid PartnerContactGuid { get; set; }

        /// <summary>
        /// Gets or sets the partner's contact source.
        /// </summary>
        /// <value>Enum</value>
        [DataMember]
        public JournalContactSourceEnum PartnerContactSource { get; set; }

        /// <summary>
        /// Gets or sets the partner's contact data base source. Vdir or Ef.
        /// </summary>
        /// <value>Enum</value>
        [DataMember]
        public JournalContactDbSourceEnum PartnerContactDbSource { get; set; }

        /// <summary>
        /// Gets or sets partner's origin.
        /// </summary>
        /// <value>Enum.</value>
        [DataMember]
        public ATPartnerOriginEnum PartnerOrigin { get; set; }

        /// <summary>
        /// Gets or sets the time when the communication was started (or an estimation of it).
        /// </summary>
        /// <value>The time this communication was started.</value>
        [DataMember]
		public DateTime TimeStarted { get; set; }
		/// <summary>
		/// Gets or sets the seconds connected.
		/// </summary>
		/// <value>The seconds connected.</value>
        [DataMember]
		public int SecondsConnected { get; set; }
		/// <summary>
		/// Gets or sets the state of the communication.
		/// </summary>
		/// <value>The state.</value>
        [DataMember]
        public ATComStateEnum ComState { get; set; }
        /// <summary>
        /// Rolles of Local Representative.
        /// </summary>
        [DataMember]
        public JournalMemberRoles MemberRoles { get; set; }
        /// <summary>
        /// Gets or sets the call serial.
        /// </summary>
        /// <value>The call serial.</value>
        [DataMember]
        public ATTCallSerial CallSerial { get; set; }

        /// <summary>
        /// Gets or sets the name of the display.
		/// This is the sum of all the names of the representative(s) and partners involved
        /// </summary>
        /// <value>The name of the display.</value>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the member count.
        /// </summary>
        /// <value>The member count.</value>
        [DataMember]
        public int? CountParticipants { get; set; }

        /// <summary>
        /// Gets or sets an indicator which tells whether this journal entry contains data which were created or changed manually by a user.
        /// </summary>
        /// <value>
        /// <c>true</c> if manually changed; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool ManuallyChanged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether vDir was searched.
        /// </summary>
        /// <value><c>true</c> if vDir was searched; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool VDirSearched { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether EF contacts were searched.
        /// </summary>
        /// <value><c>true</c> if EF contacts were searched; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool ContactListSearched { get; set; }

        /// <summary>
        /// Serialized as a pipe separated list of numeric JournalContactSourceEnum values, for
        /// example "3|1|2"; the order is the priority, highest first.
        /// </summary>
        [DataMember]
        public string CurrentSourcePriority { get; set; }

        /// <summary>
        /// Parsed once and cached. The cache is never cleared, so setting CurrentSourcePriority
        /// after the first read does not change this list.
        /// </summary>
        public JournalContactSourceEnum[] CurrentSourcePriorityList
        {
            get
            {
                // A null or empty string yields an empty array, not null, so the cached value is
                // never null after the first call.
                if(m_currentSourcePriority == null)
                    m_currentSourcePriority = JournalEnumConverter.ConvertSourceStringToArray(CurrentSourcePriority);
                return m_currentSourcePriority; 
            }
        }

        [DataMember]
        public string ClientSearchIds { get; set; }

        [DataMember]
        public Guid? ConferenceDbGuid { get; set; }
        
		[DataMember]
        public DateTime? SessionId { get; set; }
        [DataMember]
        public Int64? MessageId { get; set; }
        
		[DataMember]
        public string Representative { get; set; }

        public string CallHistory
        {
            get { return CallSerial == null ? null : CallSerial.FormatCallHistory(false); }
        }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="JournalEntry"/> is read.
		/// </summary>
		/// <value><c>true</c> if read; otherwise, <c>false</c>.</value>
		[ATSupportPropertyChanged(true)]
        [DataMember]
		public bool IsRead
		{
            // Backed by the base class's property store with false as the default, so change
            // notification fires through IsReadProperty.
            get { return AutoGet<bool>(false, "IsRead"); }
            set { AutoSet<bool>(value, "IsRead"); }
        }

        /// <summary>
        /// Registers IsRead with the property changed infrastructure so that setting it raises a
        /// change event.
        /// </summary>
        public static readonly ATPropertyInfo IsReadProperty = ATPropertyInfo.Create<JournalEntry>(a_prop => a_prop.IsRead, /*Fire*/true, /*NotAutoCode*/false);

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="JournalEntry"/> is new.
		/// </summary>
		/// <value><c>true</c> if this communication is new; otherwise, <c>false</c>.</value>
		[ATSupportPropertyChanged(true)]
        [DataMember]
		public bool IsNew
		{
            // Same pattern as IsRead: stored in the base class's property store, default false,
            // with change notification.
            get { return AutoGet<bool>(false, "IsNew"); }
            set { AutoSet<bool>(value, "IsNew"); }
        }

		public static readonly ATPropertyInfo IsNewProperty = ATPropertyInfo.Create<JournalEntry>(a_prop => a_prop.IsNew, /*Fire*/true, /*NotAutoCode*/false);

		#endregion

		#region fields

		/// <summary>
		/// General database identifier for the e-mail message.
		/// </summary>
		// make this one an extra datamember, because the original communication may not be there any more when this message is uploaded to the server.
		// in this case the comm is empty. Settings from the dto are the higher priority.
		[DataMember]
		public int? ImapId { get; set; }

        #endregion

		#region Properties (public)

		/// <summary>
		/// Gets a value indicating whether this <see cref="JournalEntry"/> is empty.
		/// </summary>
		/// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
		public bool IsEmpty
		{
			// An entry counts as empty only by its communication state; partner, time and other
			// data are not considered.
			get { return ComState == ATComStateEnum.Unknown; }
		}

        [DataMember]
        public bool? HasFuzzyMatchContact { get; set; }

        /// <summary>
        /// Returns whether the caller has a phone nr or an email address.
        /// </summary>
        /// <value>
        ///     <c>true</c> if caller has phone nr or email address; otherwise, <c>false</c>.
        /// </value>
        public bool HasPartnerInfo
        {
            get
            {
                // A URI with an empty value does not count, but any non-null call number does,
                // even an empty one.
                return (PartnerComIdUri != null && !string.IsNullOrEmpty(PartnerComIdUri.Value)) || GetPartnerCallNumber() != null;
            }
        }

		/// <summary>
		/// Gets the phone number, seen from the perspective of the partner.
		/// </summary>
		/// <value>The partner phone.</value>
		public string PartnerComIdValue
		{
			get
			{
				// Returns an empty string rather than null when no URI is set, so callers can use
				// the result without a null check.
				if (PartnerComIdUri == null)
				{
					return string.Empty;
				}
				else
				{
					return PartnerComIdUri.Value;
				}
			}
		}

        public string PartnerComIdDisplayValue
        {
            get
            {
                // The computed value is cached even when it stays null, but a null cache is
                // recomputed on the next read anyway.
                var retval = m_partnerComIdDisplayValue;
                if (retval == null)
                {
                    // The call number, taken from the call serial when present, wins over the URI;
                    // the URI value is shown only when there is no number.
                    if (GetPartnerCallNumber() != null)
                        retval = GetPartnerCallNumber().DisplayNumberInternal;
                    else if (PartnerComIdUri != null)
                        retval = PartnerComIdUri.Value;
                }
                m_partnerComIdDisplayValue = retval;
                return retval;
            }
        }

        public string PartnerComIdLongDisplayValue
        {
            get
            {
                // Same lookup order as PartnerComIdDisplayValue, but using the international
                // number format for the long form.
                var retval = m_partnerComIdLongDisplayValue;
                if (retval == null)
                {
                    if (GetPartnerCallNumber() != null)
                        retval = GetPartnerCallNumber().DisplayNumberInternational;
                    else if (PartnerComIdUri != null)
                        retval = PartnerComIdUri.Value;
                }
                m_partnerComIdLongDisplayValue = retval;
                return retval;
            }
        }

        #endregion

        #region Message Properties
        /// <summary>
		/// Gets or sets the sender id.
		/// </summary>
		/// <value>A value indicating the identifier of the email sendser.</value>
        [DataMember]
        public string SenderId { get; set; }
        #endregion

        #region Conferecne/VoiceMail/... Properties
        /// <summary>
		/// Duration of the collaborative conference.
		/// </summary>
        [DataMember]
        public int Duration { get; set; }
        #endregion

        #region Fax properties

        /// <summary>
        /// Gets how many pages does the fax document has.
        /// </summary>
        [DataMember]
        public int NumberOfPages { get; set; }

        /// <summary>
        /// Gets the fax document resolution, as width x height.
        /// </summary>
        [DataMember]
        public string Resolution { get; set; }

        #endregion

        #region Email Properties

        /// <summary>
        /// Gets or sets the subject.
        /// </summary>
        /// <value>The subject.</value>
        [DataMember]
        public string Subject { get; set; }

        /// <summary>
        /// gets or sets the body of the message.
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// How many attachments in this mail.
        /// </summary>
        [DataMember]
        public int NumberOfAttachments { get; set; }

        /// <summary>
        /// Gets the MIME type of the first attachment found.
        /// </summary>
        /// <remarks>
        /// MIME type will have these format "{Type}/{Subtype}"
        /// </remarks>
        [DataMember]
        public string FirstAttachmentMimeType { get; set; }

        #endregion

        #region IExtensibleDataObject Members

        /// <summary>
        /// Holds members received from a newer data contract that this type does not know, so they
        /// survive a round trip through serialization.
        /// </summary>
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

        #endregion
    }
}
