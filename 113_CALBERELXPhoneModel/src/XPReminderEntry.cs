using System;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.AIStudio;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.UserService.Reminder;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model.Converter;

namespace CALBEREL.XPhone.Model
{
	/// <summary> A entry to describe a appointment/reminder in a calendar. </summary>
	/// <seealso cref="XPReminderList"/>
	/// <seealso cref="XPReminderGroup"/>
	public class XPReminderEntry : ATPropertyChangedBase
	{
		private readonly USMReminderEntry m_reminder;

		#region Public Properties

		/// <summary> A public observable property for <see cref="IsExpired"/> property. </summary>
		public static readonly ATPropertyInfo IsExpiredProperty =
			ATPropertyInfo.Create<XPReminderEntry>(a_r => a_r.IsExpired, true);

		/// <summary> A public observable property for <see cref="Contact"/> property. </summary>
		public static readonly ATPropertyInfo ContactProperty =
			ATPropertyInfo.Create<XPReminderEntry>(a_r => a_r.Contact);

		/// <summary> A public observable property for <see cref="DueDate"/> property. </summary>
		public static readonly ATPropertyInfo DueDateProperty =
			ATPropertyInfo.Create<XPReminderEntry>(a_r => a_r.DueDate);

		/// <summary> A public observable property for <see cref="Subject"/> property. </summary>
		public static readonly ATPropertyInfo SubjectProperty =
			ATPropertyInfo.Create<XPReminderEntry>(a_r => a_r.Subject);

		/// <summary> A public observable property for <see cref="Description"/> property. </summary>
		public static readonly ATPropertyInfo DescriptionProperty =
			ATPropertyInfo.Create<XPReminderEntry>(a_r => a_r.Description);

		/// <summary> Gets instance of <see cref="XPhoneClient"/>. </summary>
		internal XPhoneClient Root { get; }

		/// <summary> Gets reference to its ReminderGroup. </summary>
		public XPReminderGroup.ReminderGroup Group { get; }

		/// <summary> Determines if it is actually a newly created reminder. </summary>
		public bool IsNewReminder { get; internal set; }

		/// <summary> Determines if it expiration date has been exceeded. </summary>
		[ATSupportPropertyChanged]
		public bool IsExpired
		{
			get { return AutoGet(false); }

			private set { AutoSet(value); }
		}

		/// <summary> Gets or sets lazy evaluated contact object. </summary>
		[ATSupportPropertyChanged]
		public XPContact Contact
		{
			get { return AutoGet(null as XPContact); }

			set
			{
				AutoSet(value);
				// Every contact assignment, including null, rewrites the contact fields of the
				// wrapped entry; assigning null also clears the partner number and call serial.
				UpdateContact();
			}
		}

		/// <summary> Gets or sets due date of the reminder. </summary>
		[ATSupportPropertyChanged]
		public DateTime? DueDate
		{
			get { return AutoGet(null as DateTime?); }

			set
			{
				AutoSet(value);
				// Expiry depends on the due date, so it is recalculated on every set.
				UpdateExpiredStatus();
			}
		}

		/// <summary> Gets or sets short description of the reminder. </summary>
		[ATSupportPropertyChanged]
		public string Subject
		{
			get { return AutoGet(null as string); }
			set { AutoSet(value); }
		}

		/// <summary> Gets or sets optional detailed description of the reminder. </summary>
		[ATSupportPropertyChanged]
		public string Description
		{
			get { return AutoGet(null as string); }
			set { AutoSet(value); }
		}


		/// <summary> Get and sets <see cref="USMReminderEntry.IsNotifyWhenPresent"/>. </summary>
		public bool IsNotifyWhenPresent
		{
			get { return m_reminder.IsNotifyWhenPresent; }

			set
			{
				m_reminder.IsNotifyWhenPresent = value;
				// Expiry depends on this flag too, so it is recalculated here.
				UpdateExpiredStatus();
			}
		}
        
        /// <summary> Gets or sets whether this reminder must be recognized. </summary>
        public bool IsRecognized
        {
            get { return m_reminder.IsRecognized; }

            set { m_reminder.IsRecognized = value; }
        }

		/// <summary> Gets the completed date of this appointment.
		/// </summary>
		public DateTime? Completed
		{
			get { return m_reminder.Completed; }
		}

		/// <summary> Gets the delete date of this appointment.
		/// </summary>
		/// <seealso cref = "IsDeleted" />
		/// <seealso cref = "IsActive" />
		internal DateTime? Deleted
		{
			get { return m_reminder.Deleted; }
		}

		/// <summary> Gets identifier of this reminder. </summary>
		public Guid Id
		{
			get { return m_reminder.Id; }
		}

		/// <summary> Gets time stamp when this reminder was created. </summary>
		internal DateTime Created
		{
			get { return m_reminder.Created; }
		}

		/// <summary> Gets or sets contact name currently used for this reminder. </summary>
		public string ContactDisplayName
		{
			get { return m_reminder.ContactDisplayName; }

			set { m_reminder.ContactDisplayName = value; }
		}

		/// <summary> Gets contact name currently used for this reminder. </summary>
		public string ContactCompany => m_reminder.ContactCompany;


		/// <summary> Gets contact name currently used for this reminder. </summary>
		public string ContactDepartment => m_reminder.ContactDepartment;

	    /// <summary> Gets or sets call serial assigned to this appointment. </summary>
	    internal ATTCallSerial CallSerial
	    {
	        get { return m_reminder.CallSerial; }

	        set { m_reminder.CallSerial = value; }
	    }

	    /// <summary> Gets or sets partner number assigned to this appointment. </summary>
	    internal ATTCallNumber PartnerCallNumber
	    {
	        get { return m_reminder.PartnerCallNumber; }

	        set { m_reminder.PartnerCallNumber = value; }
        }

        /// <summary> Gets or sets whether the reminder have been alerted or not. </summary>
        public bool Notified
        {
            get { return m_reminder.Notified; }

            set
            {
                // A notified reminder counts as expired while it is neither completed nor deleted,
                // so expiry is recalculated here.
                m_reminder.Notified = value;
                UpdateExpiredStatus();
            }
        }

		#endregion

		#region Constructors

		/// <summary> Constructs a new instance. </summary>
		/// <param name="a_root">Instance of <see cref="XPhoneClient"/>.</param>
		/// <param name="a_reminder">Instance of <see cref="USMReminderEntry" />.</param>
		/// <exception cref="ArgumentNullException"> a_root is null. </exception>
		/// <exception cref="ArgumentNullException"> a_reminder is null. </exception>
		internal XPReminderEntry(XPhoneClient a_root, USMReminderEntry a_reminder)
		{
			Root = a_root ?? throw new ArgumentNullException("a_root");
			m_reminder = a_reminder ?? throw new ArgumentNullException("a_reminder");
		    // The group is fixed at construction from the completion state; a later completion or
		    // Uncomplete does not change this property, so moving between groups means building a
		    // new entry.
		    var group = a_reminder.Completed.HasValue ? XPReminderGroup.ReminderGroup.Done : XPReminderGroup.ReminderGroup.Open;
			Group = group;

			Subject = m_reminder.Subject;
			Description = m_reminder.Description;
			if (m_reminder.DueDate.HasValue)
			{
				// The stored due date is converted into the client's local time zone, because
				// IsDueDateInPast compares it against Root.LocalNow.
				DueDate = XPDateTimeToDisplayStringConverter.ConvertToLocalDateTime(m_reminder.DueDate.Value, Root.LocalTimeZone);
			}

			// Runs last so the expiry flag sees the converted due date and the wrapped entry's
			// Completed, Deleted and notify flags.
			UpdateExpiredStatus();
		}

		#endregion

		#region Business Methods

		/// <summary> Search the contact of the reminder.
		/// </summary>
		/// <seealso cref = "XPComponentContacts.SearchFirstAsync(ATUri,int,IXPContactService,SearchSchedulerPrio?,SearchSchedulerMatchMode?,bool?,string,string)" />
		public async Task SearchContactAsync()
		{
			// The lookup order is directory reference, then user guid, then stored number; only
			// the first key that is present is tried, even if its search finds nothing.
			if (!string.IsNullOrEmpty(m_reminder?.ContactVdirRefId))
			{
				XPComponentContacts contacts = Root.GetComponent<XPComponentContacts>();

				if (contacts != null)
				{
					var uri = new ATUri(m_reminder.ContactVdirRefId, ATUri.UriKind.Unknown);
					// A search that finds nothing sets Contact to null, which clears every stored
					// contact field of the reminder.
					Contact = await contacts.SearchFirstAsync(uri, null, XPContactExtensions.Default, null, null, null, "XPReminderEntry").ContinueWithThreadPool();
				}
			}
			else if (m_reminder?.ContactUserRefGuid != null &&
			         !m_reminder.ContactUserRefGuid.Value.IsEmptyGuid)
			{
				XPComponentContacts contacts = Root.GetComponent<XPComponentContacts>();

				if (contacts != null)
				{
					var uri = new ATUri(m_reminder.ContactUserRefGuid.ToString(), ATUri.UriKind.Unknown);
					Contact = await contacts.SearchFirstAsync(uri, null, XPContactExtensions.Default, null, null, null, "XPReminderEntry").ContinueWithThreadPool();
				}
			}
			else if (!string.IsNullOrEmpty(m_reminder?.ContactCno))
			{
				Contact= await SearchContactAsync(m_reminder.ContactCno).ContinueWithThreadPool();
			}
		}

		/// <summary> Gets the partner number of the other party of the reminder. </summary>
		public string GetPartnerCallNumberAsString()
		{
			return GetPartnerCallNumber()?.CallNumber;
		}

		/// <summary> Gets inner <see cref="USMReminderEntry" /> corresponding witch this modell. </summary>
		internal USMReminderEntry GetUsmReminderEntry()
		{
			// Subject, description and due date live only in this model until this call copies
			// them back; callers must use it before persisting. The due date written back is the
			// local-time value set here.
			m_reminder.DueDate = DueDate;
			m_reminder.Subject = Subject;
			m_reminder.Description = Description;
			return m_reminder;
		}

		/// <summary> Gets the partner number of the other party of the reminder. </summary>
		internal ATTCallNumber GetPartnerCallNumber()
		{
			// The partner party of an attached call serial takes precedence over the separately
			// stored partner number.
			if (m_reminder.CallSerial?.PartnerParty != null)
			{
				return m_reminder.CallSerial.PartnerParty.Number;
			}
			return m_reminder.PartnerCallNumber;
		}

		/// <summary> Sets the contact according to the journal entry. </summary>
		internal async void SetJournalContact(XPJournalEntry a_journalEntry)
		{
			if (a_journalEntry.PartnerContact != null)
			{
				Contact = a_journalEntry.PartnerContact;
			}
			else if (!string.IsNullOrEmpty(a_journalEntry.BaseEntry.PartnerComIdValue))
			{
				Contact = await SearchContactAsync(a_journalEntry.BaseEntry.PartnerComIdValue).ContinueWithThreadPool();
			}

			// Let at least a dummy entry
			if (Contact == null)
			{
				SetDummyContact(a_journalEntry.BaseEntry.PartnerComIdValue);
			}

			// These are written after the contact is set, because assigning a contact with a
			// different user guid clears both fields.
			m_reminder.PartnerCallNumber = a_journalEntry.BaseEntry.PartnerCallNumber;
			m_reminder.CallSerial = a_journalEntry.BaseEntry.CallSerial;
		}
        
		/// <summary> Sets the contact found for the given number. </summary>
		internal async void SetDummyContact(string a_number)
		{
			XPContact contact = await SearchContactAsync(a_number).ContinueWithThreadPool();
			if (contact != null)
			{
				Contact = contact;
			}
		}

		/// <summary> Uncompletes the reminder entry and trigger movement to the <see cref="XPReminderGroup" />. </summary>
		internal void Uncomplete()
		{
			m_reminder.Uncomplete();
		}

		#endregion

		#region Private Methods

		private async Task<XPContact> SearchContactAsync(string a_number)
		{
			if (string.IsNullOrEmpty(a_number))
			{
				return null;
			}

			XPComponentContacts contacts = Root.GetComponent<XPComponentContacts>();
			if (contacts == null)
			{
				return null;
			}

			// The first pass looks for an exact number or URI match with extensions disabled; the
			// full-text search below runs only when it finds nothing.
			XPContact contact = await contacts.SearchFirstAsync(new ATUri(a_number, ATUri.UriKind.Unknown), null,
			                                                    XPContactExtensions.Disabled).ContinueWithThreadPool();
			if (contact != null)
			{
				return contact;
			}

			// Lazy evaluation of number.
			using (var search = contacts.CreateSearch(new SearchRequest
			                                         {
			                                         	RequestMode = VDCRequestMode.Full
			                                         },
			                                         XPContactExtensions.Default,
			                                         ContactSortMode.Auto,
			                                         "XPReminderEntry"))
			{
				await search.SearchFulltextAsync(a_number).ContinueWithThreadPool();

				return search.Contacts.FirstOrDefault();
			}
		}

		private void UpdateContact()
		{
			if (Contact != null)
			{
				// The company number is preferred; the second number is used only when the company
				// number is absent.
				m_reminder.ContactCno = Contact.BaseContact.CnoCompany?.RawValue ?? Contact.BaseContact.CnoOther2?.RawValue;
				if (m_reminder.ContactVdirRefId != Contact.BaseContact.DistinguishedName.Value)
				{
					m_reminder.ContactVdirRefId = Contact.BaseContact.DistinguishedName.Value;
				}

				VDCFieldUserGuid guid = Contact.BaseContact.UserGuid;
				ATGuid userId = ATGuid.Empty;
				if (guid?.Value != null)
				{
					userId = guid.Value.ToUserGuid();
				}
				// When the contact has no user guid field, the guid is taken from the contact URI;
				// it can still end up empty.
				if (userId.IsEmptyGuid &&
				    Contact.Uri != null)
				{
					userId = Contact.Uri.ToUserGuid();
				}

				ATGuid userIdValue = userId;
				ATGuid? ownerValue = m_reminder.ContactUserRefGuid;
				// A change of user means the old partner number and call serial belong to someone
				// else, so both are dropped.
				if (userIdValue != ownerValue)
				{
					m_reminder.ContactUserRefGuid = userId;
					m_reminder.PartnerCallNumber = null;
					m_reminder.CallSerial = null;
				}

                m_reminder.ContactSubscription = Contact.GetMonitorSubscription(true);
                m_reminder.ContactDisplayName = Contact.DisplayName;
                // Internal contacts keep only the department and external ones only the company,
                // so the field that does not apply is always null.
                if (Contact.IsInternal)
                {
                    m_reminder.ContactCompany = null;
                    m_reminder.ContactDepartment = Contact.BaseContact.Department?.Value;
                }
                else
                {
                    m_reminder.ContactCompany = Contact.BaseContact.Company?.Value;
                    m_reminder.ContactDepartment = null;
                }
			}
			else
			{
				m_reminder.ContactCno = null;
				m_reminder.ContactVdirRefId = null;
				m_reminder.ContactUserRefGuid = null;
                m_reminder.ContactSubscription = null;
                m_reminder.ContactDisplayName = null;
                m_reminder.ContactCompany = null;
                m_reminder.ContactDepartment = null;
				m_reminder.PartnerCallNumber = null;
				m_reminder.CallSerial = null;
			}
		}

		private void UpdateExpiredStatus()
		{
			// Expired only while neither deleted nor completed, and either notified or past due
			// without notify-when-present. Example: due an hour ago with notify-when-present on
			// and not notified gives false.
			IsExpired = Deleted == null &&
			            Completed == null &&
						(IsDueDateInPast() &&
						!IsNotifyWhenPresent ||
			            Notified);
		}

		/// <summary>
		/// Without a due date the reminder is never past due.
		/// </summary>
		private bool IsDueDateInPast()
		{
			if (DueDate.HasValue)
			{
				return DueDate.Value < Root.LocalNow;
			}

			return false;
		}
		#endregion

		#region System Methods

		/// <summary> Returns a string that represents the current object. </summary>
		public override string ToString()
		{
			return base.ToString();
		}

		#endregion
	}
}
