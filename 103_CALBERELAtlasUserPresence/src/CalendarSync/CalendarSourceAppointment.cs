/*
 * Holds one calendar appointment as a data-contract object with its times, subject, organizer,
 * conference identifiers, state flags, recipients and recurrence data, and converts it between
 * several forms. Clone copies the scalar fields and can deep-copy the recipient and
 * recurrence-exception lists through the static createClone helpers. ToXml writes a hand-built
 * CalendarSourceAppointment element using helpers from the base class. FromXml reads that element
 * back field by field through selectSingleNode, rebuilds recipients and the recurrence pattern
 * with the load helpers, and returns null on any failure. Both lists start out null, and the Add
 * methods create them on demand. ToString gives a one-line text form and ToDisplayString a
 * multi-line one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;

namespace CALBEREL.Atlas.UserPresence.CalendarSync
{


    /// <summary>
    /// Represents a Calendar Source Appointment; a calendar object which serves as the Sync Source entity that gets passed around the CalendarSync Stack
    /// 
    /// It is a centric data container object that must be of a type that can be serialized and deserialized into all the expected formats and types involved.
    /// </summary>
    [DataContract]
    public class CalendarSourceAppointment : CalendarSyncHelperFunctions, IExtensibleDataObject
	{
		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public CalendarSourceAppointment()
		{
			// This matches the bool default; MessageRecipients, RecurrenceExceptions and
			// RecurrencePattern stay null until they are set or added to.
			this.HasAttachment = false;
		}

		#endregion Constructors

		#region Public data members

        /// <summary>
        /// The start time.
        /// NOTE: if this is an exception, then StartTime is the new start time of the appointment for this exception
        /// </summary>
		[DataMember]
		public DateTime StartTime { get; set; }

		/// <summary>
		/// The end time.
		/// NOTE: if this is an exception, then EndTime is the new end time of the appointment for this exception
		/// </summary>
		[DataMember]
		public DateTime EndTime { get; set; }

        /// <summary>
        /// Identification of a time zone from the Windows registry. 
        /// Examples:
        ///   For a list of all valid time zone IDs on your system, see the Windows registry key: HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Time Zones.
        /// </summary>
		[DataMember]
        public string TimeZoneId { get; set; }

        /// <summary>
        /// Duration of the appointment or meeting, in minutes.
        /// </summary>
		[DataMember]
		public int Duration { get; set; }

		/// <summary>
		/// Indicates whether the calendar item is an all-day event if true.
		/// </summary>
		[DataMember]
		public bool AllDayEvent { get; set; }

		/// <summary>
		/// Date and time when the Outlook object was last modified.
		/// </summary>
		[DataMember]
		public DateTime LastModificationTime { get; set; }

		/// <summary>
		/// The entry identifier which identifies the object in the message store.
		/// </summary>
		[DataMember]
		public string EntryId { get; set; }

		/// <summary>
		/// The categories associated with the item. There's no limit for the length of this property.
		/// </summary>
		[DataMember]
		public string Category { get; set; }

		/// <summary>
		/// Returns or sets the subject for the item. Maximum length is 255 characters.
		/// </summary>
		[DataMember]
		public string Subject { get; set; }


		/// <summary>
		/// Indicates whether the item is marked as Private. True equals private, false equals not private.
		/// </summary>
		[DataMember]
		public bool Private { get; set; }


		/// <summary>
		/// Represents the intended free/busy status of the appointment or meeting, as displayed to other users
        /// 
        /// OlBusyStatus.olBusyStatusBusy                 = 2
        /// OlBusyStatus.olBusyStatusFree                 = 0
        /// OlBusyStatus.olBusyStatusOutOfOffice          = 3
        /// OlBusyStatus.olBusyStatusTentative            = 1
        /// OlBusyStatus.olBusyStatusWorkingElsewhere     = 4
		/// </summary>
		[DataMember]
		public int BusyState { get; set; }

		/// <summary>
		/// Indicates the organizer's response status.
        /// enum ResponseStatus : int
        ///    {
        ///        None = 0,
        ///        Others = 1,
        ///        Accepted = 2,
        ///        Declined = 3,
        ///        NotResponded = 4
        ///    }
		/// </summary>
		[DataMember]
		public int ResponseState { get; set; }

        /// <summary>
        /// Conference Specific Data:
        ///   Conference Group Identifier for identifying conferences across calendars/accounts
        /// </summary>
		[DataMember]
        public ATGuid ConferenceGuid { get; set; }

        /// <summary>
        /// Conference Specific Data:
        ///   Account (Or Calendar) Identifier for identifying conferences across calendars/accounts
        /// </summary>
        [DataMember]
        public ATGuid ConferenceOwnerGuid { get; set; }

        /// <summary>
        /// Conference Specific Data:
        ///   Entry ID on the master calendar, if this is the master calendar, then it is the local entry id
        /// </summary>
        [DataMember]
        public string ConferenceOriginalEntryId { get; set; }

        /// <summary>
        /// Conference bit field, copied by Clone and written to and read from XML as an int under
        /// the same element name; this class never tests its bits.
        /// </summary>
        [DataMember]
        public int ConferenceFlags { get; set; }

        /// <summary>
        /// Bit field of appointment state; IsCancelled reports true whenever the
        /// eAppointmentStateFlags.asfCancelled bit is set here, whatever the other bits hold.
        /// </summary>
        [DataMember]
        public int AppointmentStateFlags { get; set; }

        [DataMember]
        public string OrganizerName { get; set; }

        [DataMember]
        public string OrganizerEmail { get; set; }

        /// <summary>
        /// ToString prints *** in its place when Private is true; ToXml writes it with
        /// addNodeNormalized rather than addNode, as it does the subject and organizer fields.
        /// </summary>
        [DataMember]
        public string Location { get; set; }

        [DataMember]
        public int AppointmentAuxiliaryFlags { get; set; }

        /// <summary>
        /// It is serialized under the shorter element name HasAttach, which is also the name
        /// FromXml reads; ToString and ToDisplayString label it HasAttachment.
        /// </summary>
        [DataMember]
        public bool HasAttachment { get; set; }

        /// <summary>
        /// Get a list of recipient information for the appointment
        /// </summary>
        [DataMember]
        public List<CalendarMessageRecipient> MessageRecipients { get; set; }


        /// <summary>
        /// A nullable struct, where null means no pattern: ToXml then omits the
        /// CalendarRecurrencePattern element and FromXml leaves this null. Clone copies the struct
        /// value by assignment.
        /// </summary>
        [DataMember]
        public RecurrencePatternBlob_t? RecurrencePattern { get; set; }

        /// <summary>
        /// It stays null until AddRecurrenceException creates it. ToXml does not write this list,
        /// so an appointment read back by FromXml has it null, while Clone and ToDisplayString do
        /// include it.
        /// </summary>
        [DataMember]
        public List<RecurrenceException> RecurrenceExceptions { get; set; }


        /// <summary>
        /// FromXml assigns only values defined in the enum; an undefined number in the XML leaves
        /// the zero-valued default from construction.
        /// </summary>
        [DataMember]
        public CalendarSyncAppointmentType AppointmentType { get; set; }

        /// <summary>
        /// FromXml applies the same defined-value check as for AppointmentType, and the value is
        /// stored in XML as its int.
        /// </summary>
        [DataMember]
        public CalendarSyncSource SyncSource { get; set; }

        [DataMember]
        public string SyncSourceSpecific { get; set; }

        #endregion Public data members

        #region Clone functions

        /// <summary>
        /// Copies every scalar and string field by assignment, then handles the lists by flag. With
        /// a_includeRecipients, the recipient list is rebuilt from per-item clones; otherwise it is
        /// null. With a_includeRecurrenceData, the pattern value is copied and each exception is
        /// cloned; otherwise both are null. ExtensionData is not copied. Example: Clone(false,
        /// true) gives recipients but no pattern or exceptions.
        /// </summary>
        public CalendarSourceAppointment Clone(bool a_includeRecurrenceData = true, bool a_includeRecipients = true)
        {
            CalendarSourceAppointment result = new CalendarSourceAppointment
            {
                StartTime = this.StartTime,
                EndTime = this.EndTime,
                TimeZoneId = this.TimeZoneId,
                Duration = this.Duration,
                AllDayEvent = this.AllDayEvent,
                LastModificationTime = this.LastModificationTime,
                EntryId = this.EntryId,
                Category = this.Category,
                Subject = this.Subject,
                Private = this.Private,
                BusyState = this.BusyState,
                ResponseState = this.ResponseState,
                ConferenceGuid = this.ConferenceGuid,
                ConferenceOwnerGuid = this.ConferenceOwnerGuid,
                ConferenceOriginalEntryId = this.ConferenceOriginalEntryId,
                ConferenceFlags = this.ConferenceFlags,
                AppointmentStateFlags = this.AppointmentStateFlags,
                OrganizerName = this.OrganizerName,
                OrganizerEmail = this.OrganizerEmail,
                Location = this.Location,
                AppointmentAuxiliaryFlags = this.AppointmentAuxiliaryFlags,
                HasAttachment = this.HasAttachment,
                AppointmentType = this.AppointmentType,
                SyncSource = this.SyncSource,
                SyncSourceSpecific = this.SyncSourceSpecific
            };

            if (a_includeRecipients == true)
            {
                // A null source list stays null here; a list of [r1, null, r2] becomes a new list
                // holding two clones.
                result.MessageRecipients = createClone(this.MessageRecipients);
            }
            else
            {
                result.MessageRecipients = null;
            }

            if (a_includeRecurrenceData == true)
            {
                result.RecurrencePattern = this.RecurrencePattern;
                // The same recipient flag becomes each exception's Clone argument, so one choice
                // governs both the appointment's recipients and what each exception clone keeps.
                result.RecurrenceExceptions = createClone(this.RecurrenceExceptions, a_includeRecipients);
            }
            else
            {
                result.RecurrencePattern = null;
                result.RecurrenceExceptions = null;
            }

            // return our result
            return result;
        }

        /// <summary>
        /// Builds a one-line log form of the scalar fields, including each time's DateTimeKind,
        /// with Subject and Location shown as *** for private items. Recipients, recurrence data,
        /// TimeZoneId, SyncSource and SyncSourceSpecific are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "StartTime: {0} ({1}), EndTime: {2} ({3}), LastModificationTime: {4}, EntryId: {5}, Category: {6}, Subject: {7}, Private: {8}, BusyState: {9}, ResponseState: {10}, ConferenceGuid: {11}, ConferenceOwnerGuid: {12}, ConferenceOriginalEntryId: {13}, ConferenceFlags: {14}, AppointmentStateFlags: {15}, OrganizerName: {16}, OrganizerEmail: {17}, Location: {18}, AppointmentAuxiliaryFlags: {19}, HasAttachment: {20}, Duration: {21}, AllDayEvent: {22}, AppointmentType: {23}",
                this.StartTime, this.StartTime.Kind,
                this.EndTime, this.EndTime.Kind,
                this.LastModificationTime,
                this.EntryId,
                this.Category,
                this.Private ? "***" : this.Subject,
                this.Private,
                this.BusyState,
                this.ResponseState,
                this.ConferenceGuid,
                this.ConferenceOwnerGuid,
                this.ConferenceOriginalEntryId,
                this.ConferenceFlags,
                this.AppointmentStateFlags,
                this.OrganizerName,
                this.OrganizerEmail,
                this.Private ? "***" : this.Location,
                this.AppointmentAuxiliaryFlags,
                this.HasAttachment,
                this.Duration,
                this.AllDayEvent,
                this.AppointmentType);
        }
        #endregion ToString

        #region IExtensibleDataObject Members

        /// <summary>
        /// DataContractSerializer fills this with incoming elements it does not map to a member and
        /// writes them back when serializing again; Clone and ToXml do not carry it.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }


        /// <summary>
        /// Appends to MessageRecipients, creating the list first when it is null, and returns false
        /// only for a null argument. There is no duplicate check, so adding the same recipient
        /// twice stores it twice.
        /// </summary>
        public bool AddMessageRecipient(CalendarMessageRecipient a_messageRecipient)
        {
            // if there was no recipient to add, we're done
            if (a_messageRecipient == null)
            {
                return false;
            }

            // Make sure we have an instance in which to place the recipient
            var recipients = this.MessageRecipients;
            if (recipients == null)
            {
                recipients = new List<CalendarMessageRecipient>();
                this.MessageRecipients = recipients;
            }

            // add the recipient to its new place of rest
            recipients.Add(a_messageRecipient);

            // and exit with success
            return true;
        }

        /// <summary>
        /// Follows the same lazy-list pattern as AddMessageRecipient, for RecurrenceExceptions. It
        /// returns false for null; otherwise it appends without a duplicate check and returns true.
        /// </summary>
        public bool AddRecurrenceException(RecurrenceException a_exception)
        {
            #region parameter validation

            if (a_exception == null)
            {
                return false;
            }

            #endregion parameter validation

            if (this.RecurrenceExceptions == null)
            {
                this.RecurrenceExceptions = new List<RecurrenceException>();
            }

            this.RecurrenceExceptions.Add(a_exception);
            return true;
        }


        /// <summary>
        /// Returns false and adds nothing for a null or empty list; otherwise it adds each non-null
        /// entry through AddRecurrenceException. Example: [null, e1] adds only e1 and returns true;
        /// [null] adds nothing and still returns true.
        /// </summary>
        public bool AddRecurrenceExceptions(List<RecurrenceException> a_exceptions)
        {
            #region parameter validation

            if (a_exceptions == null)
            {
                return false;
            }

            if (a_exceptions.Count < 1)
            {
                return false;
            }


            #endregion parameter validation

            foreach(RecurrenceException recexxy in a_exceptions)
            {
                if (recexxy != null)
                {
                    this.AddRecurrenceException(recexxy);
                }
            }

            return true;
        }

        #endregion IExtensibleDataObject Members

        #region XmlSerialization

        /// <summary>
        /// Writes a CalendarSourceAppointment element with one child per scalar field, with enums
        /// cast to int. ResponseState goes out under the element name ReponseState, which FromXml
        /// accepts as a fallback. Recipients follow in a wrapper element, then the pattern if one
        /// exists.
        /// </summary>
        public string ToXml()
        {
            StringBuilder xml = new StringBuilder();
            addStartNode(xml, "CalendarSourceAppointment");
            addNode(xml, "EntryId", this.EntryId);
            addNode(xml, "Category", this.Category);
            addNode(xml, "Private", this.Private);
            addNodeNormalized(xml, "Subject", this.Subject);
            addNodeNormalized(xml, "OrganizerName", this.OrganizerName);
            addNodeNormalized(xml, "OrganizerEmail", this.OrganizerEmail);
            addNodeNormalized(xml, "Location", this.Location);
            addNode(xml, "BusyState", this.BusyState);
            addNode(xml, "ReponseState", this.ResponseState);
            addNode(xml, "AppointmentStateFlags", this.AppointmentStateFlags);
            addNode(xml, "AppointmentAuxiliaryFlags", this.AppointmentAuxiliaryFlags);
            addNode(xml, "ConferenceGuid", this.ConferenceGuid);
            addNode(xml, "ConferenceOwnerGuid", this.ConferenceOwnerGuid);
            addNode(xml, "ConferenceOriginalEntryId", this.ConferenceOriginalEntryId);
            addNode(xml, "ConferenceFlags", this.ConferenceFlags);
            addNode(xml, "StartTime", this.StartTime);
            addNode(xml, "EndTime", this.EndTime);
            addNode(xml, "TimeZoneId", this.TimeZoneId);
            addNode(xml, "Duration", this.Duration);
            addNode(xml, "AllDayEvent", this.AllDayEvent);
            addNode(xml, "LastModificationTime", this.LastModificationTime);
            addNode(xml, "HasAttach", this.HasAttachment);
            addNode(xml, "AppointmentType", (int) this.AppointmentType);
            addNode(xml, "SyncSource", (int) this.SyncSource);
            addNode(xml, "SyncSourceSpecific", this.SyncSourceSpecific);

            // The wrapper is written even when the list is null or empty; an empty wrapper reads
            // back through loadMessageRecipientList as an empty list, not null.
            addStartNode(xml, "MessageRecipients");
            var messageRecipients = this.MessageRecipients;
            if (messageRecipients != null)
            {
                foreach (CalendarMessageRecipient recip in messageRecipients)
                {
                    if (recip != null)
                    {
                        // Each recipient's own XML sits inside a MessageRecipient element, and the
                        // loader parses the inner XML of each child of the wrapper.
                        addStartNode(xml, "MessageRecipient");
                        addXml(xml, recip.ToXml());
                        addEndNode(xml, "MessageRecipient");
                    }
                }
            }
            addEndNode(xml, "MessageRecipients");

            var recurrencePattern = this.RecurrencePattern;
            // Comparing a nullable with null tests HasValue, so the element appears only when a
            // pattern exists; loadRecurrencePattern parses its inner XML back.
            if (recurrencePattern != null)
            {
                addStartNode(xml, "CalendarRecurrencePattern");
                addXml(xml, toXml(recurrencePattern));
                addEndNode(xml, "CalendarRecurrencePattern");
            }
            
            addEndNode(xml, "CalendarSourceAppointment");
            return xml.ToString();
        }

        /// <summary>
        /// Parses XML as produced by ToXml. It returns null for a null argument and also when
        /// anything during parsing or field reading throws, so malformed input and unexpected
        /// failures look the same to the caller. Fields are filled one at a time; recipients and
        /// the pattern come from the load helpers, and RecurrenceExceptions is not read.
        /// </summary>
        public static CalendarSourceAppointment FromXml(string a_xml)
        {
            #region parameter validation

            if (a_xml == null)
            {
                return null;
            }

            #endregion parameter validation

            CalendarSourceAppointment result = new CalendarSourceAppointment();
            try
            {
                // DTD processing is prohibited and no resolver is set, so input containing a DTD
                // throws and the method returns null.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                XPathDocument xpathDoc = new XPathDocument(XmlReader.Create(new StringReader(a_xml), settings));
                XPathNavigator nav = xpathDoc.CreateNavigator();

                string strVal;
                bool boolVal;
                int intVal;
                ATGuid guidAT;
                DateTime dtVal;

                // Each field is looked up on its own, so the order of elements in the input does
                // not matter, and a missing element reaches getValue as a null navigator.
                getValue(selectSingleNode(nav, "EntryId"), out strVal);
                result.EntryId = strVal;
                getValue(selectSingleNode(nav, "Category"), out strVal);
                result.Category = strVal;
                getValue(selectSingleNode(nav, "Private"), out boolVal);
                result.Private = boolVal;
                getValue(selectSingleNode(nav, "Subject"), out strVal);
                result.Subject = strVal;
                getValue(selectSingleNode(nav, "OrganizerName"), out strVal);
                result.OrganizerName = strVal;
                getValue(selectSingleNode(nav, "OrganizerEmail"), out strVal);
                result.OrganizerEmail = strVal;
                getValue(selectSingleNode(nav, "Location"), out strVal);
                result.Location = strVal;
                getValue(selectSingleNode(nav, "BusyState"), out intVal);
                result.BusyState = intVal;
                // ResponseState is preferred, with a fallback to ReponseState, the name ToXml
                // writes, so either spelling reads back.
                XPathNavigator responseNode = selectSingleNode(nav, "ResponseState") ?? selectSingleNode(nav, "ReponseState");
                getValue(responseNode, out intVal);
                result.ResponseState = intVal;
                // AppointmentAuxiliaryFlags is written by ToXml and read back here, so it
                // survives a round trip.
                getValue(selectSingleNode(nav, "AppointmentStateFlags"), out intVal);
                result.AppointmentStateFlags = intVal;
                getValue(selectSingleNode(nav, "AppointmentAuxiliaryFlags"), out intVal);
                result.AppointmentAuxiliaryFlags = intVal;
                getValue(selectSingleNode(nav, "ConferenceGuid"), out guidAT);
                result.ConferenceGuid = guidAT;
                getValue(selectSingleNode(nav, "ConferenceOwnerGuid"), out guidAT);
                result.ConferenceOwnerGuid = guidAT;
                getValue(selectSingleNode(nav, "ConferenceOriginalEntryId"), out strVal);
                result.ConferenceOriginalEntryId = strVal;
                getValue(selectSingleNode(nav, "ConferenceFlags"), out intVal);
                result.ConferenceFlags = intVal;
                getValue(selectSingleNode(nav, "StartTime"), out dtVal);
                result.StartTime = dtVal;
                getValue(selectSingleNode(nav, "EndTime"), out dtVal);
                result.EndTime = dtVal;
                getValue(selectSingleNode(nav, "TimeZoneId"), out strVal);
                result.TimeZoneId = strVal;
                getValue(selectSingleNode(nav, "Duration"), out intVal);
                result.Duration = intVal;
                getValue(selectSingleNode(nav, "AllDayEvent"), out boolVal);
                result.AllDayEvent = boolVal;
                getValue(selectSingleNode(nav, "LastModificationTime"), out dtVal);
                result.LastModificationTime = dtVal;
                getValue(selectSingleNode(nav, "HasAttach"), out boolVal);
                result.HasAttachment = boolVal;
                getValue(selectSingleNode(nav, "AppointmentType"), out intVal);
                // This guards the cast: an int outside the enum leaves AppointmentType at its
                // zero-valued default rather than storing an undefined enum value.
                if (isEnumDefined(typeof(CalendarSyncAppointmentType), intVal) == true)
                {
                    result.AppointmentType = (CalendarSyncAppointmentType)intVal;
                }
                getValue(selectSingleNode(nav, "SyncSource"), out intVal);
                if (isEnumDefined(typeof(CalendarSyncSource), intVal) == true)
                {
                    result.SyncSource = (CalendarSyncSource)intVal;
                }
                getValue(selectSingleNode(nav, "SyncSourceSpecific"), out strVal);
                result.SyncSourceSpecific = strVal;


                // The list is null when the MessageRecipients element is missing or reading it
                // threw, and empty when the element has no usable children.
                List<CalendarMessageRecipient> messageRecipients = loadMessageRecipientList(nav);
                result.MessageRecipients = messageRecipients;

                var pattern = loadRecurrencePattern(nav);
                result.RecurrencePattern = pattern;
            }
            catch (Exception )
            {
                // Any exception discards the partly filled object, so callers never get a
                // half-read appointment.
                result = null;
            }

            return result;
        }
        #endregion XmlSerialization

        #region ToDisplayStrings

        /// <summary>
        /// Builds a labelled multi-line dump via addDisplay, including TimeZoneId, SyncSource,
        /// recipients and recurrence data, which ToString omits. Category, Private, BusyState,
        /// ResponseState, Location, AppointmentAuxiliaryFlags and LastModificationTime are not
        /// shown.
        /// </summary>
        public string ToDisplayString()
        {
            StringBuilder displayString = new StringBuilder();
            addDisplay(displayString, "CalendarSourceAppointment");
            addDisplay(displayString, "EntryId", this.EntryId);
            addDisplay(displayString, "ConferenceOriginalEntryId", this.ConferenceOriginalEntryId);
            addDisplay(displayString, "ConferenceGuid", this.ConferenceGuid);
            addDisplay(displayString, "ConferenceOwnerGuid", this.ConferenceOwnerGuid);
            addDisplay(displayString, "ConferenceFlags", this.ConferenceFlags);
            addDisplay(displayString, "Subject", this.Subject);
            addDisplay(displayString, "OrganizerEmail", this.OrganizerEmail);
            addDisplay(displayString, "OrganizerName", this.OrganizerName);
            addDisplay(displayString, "HasAttachment", this.HasAttachment);
            addDisplay(displayString, "StartTime", this.StartTime);
            addDisplay(displayString, "EndTime", this.EndTime);
            addDisplay(displayString, "TimeZoneId", this.TimeZoneId);
            addDisplay(displayString, "Duration", this.Duration);
            addDisplay(displayString, "AllDayEvent", this.AllDayEvent);
            addDisplay(displayString, "AppointmentStateFlags", this.AppointmentStateFlags);
            addDisplay(displayString, "AppointmentType", this.AppointmentType.ToString());
            addDisplay(displayString, "SyncSource", this.SyncSource.ToString());
            addDisplay(displayString, "SyncSourceSpecific", this.SyncSourceSpecific);

            string recipString = "null";
            var messageRecipients = this.MessageRecipients;
            // Null and empty lists print the same zero-count line. In a non-empty list, null
            // entries are skipped in the output but still counted in the header.
            if (messageRecipients == null)
            {
                displayString.AppendLine("MessageRecpients: (Count=0)");
            }
            else if (messageRecipients.Count < 1)
            {
                displayString.AppendLine("MessageRecpients: (Count=0)");
            }
            else
            {
                displayString.AppendLine(String.Format("MessageRecipients: (Count={0})", MessageRecipients.Count));
                foreach (CalendarMessageRecipient recipient in messageRecipients)
                {
                    if (recipient != null)
                    {
                        recipString = recipient.ToDisplayString();
                        displayString.AppendLine(recipString);
                    }
                }
            }


            // This gives an empty string for a null or empty list; otherwise each exception's
            // display text is set off by blank lines.
            addDisplay(displayString, "RecurrenceExceptions", toDisplayString(this.RecurrenceExceptions));

            addDisplay(displayString, "RecurrencePattern", toDisplayString(this.RecurrencePattern));
            return displayString.ToString();
        }
        #endregion ToDisplayStrings

        #region LocalAccessors

        /// <summary>
        /// Is the Appointment marked as Cancelled?
        /// </summary>
        /// <returns>True if the appointment is cancelled</returns>
        public bool IsCancelled
        {
            // The value is recomputed from AppointmentStateFlags on each read, so changing the
            // flags changes the result.
            get { return IsAppointmentCancelled(this.AppointmentStateFlags); }
        }
        #endregion LocalAccessors

        #region Local Helpers

        /// <summary>
        /// Deep-copies a recipient list by calling Clone on each non-null item. Null entries are
        /// dropped, so the copy can be shorter than the source, and a null source gives null rather
        /// than an empty list.
        /// </summary>
        static List<CalendarMessageRecipient> createClone(List<CalendarMessageRecipient> a_source)
        {
            // first see if we have nothing to work with
            if (a_source == null)
            {
                return null;
            }

            List<CalendarMessageRecipient> result = new List<CalendarMessageRecipient>();

            foreach(var item in a_source)
            {
                if(item != null)
                {
                    CalendarMessageRecipient clone = item.Clone();
                    result.Add(clone);
                }
            }

            return result;
        }

        /// <summary>
        /// Works like the recipient overload but passes a_includeChangedMembers to each
        /// RecurrenceException.Clone; it defaults to true when the argument is omitted.
        /// </summary>
        static List<RecurrenceException> createClone(List<RecurrenceException> a_source, bool a_includeChangedMembers = true )
        {
            // first see if we have nothing to work with
            if (a_source == null)
            {
                return null;
            }

            List<RecurrenceException> result = new List<RecurrenceException>();

            foreach(var item in a_source)
            {
                if(item != null)
                {
                    RecurrenceException clone = item.Clone(a_includeChangedMembers);
                    result.Add(clone);
                }
            }

            return result;
        }

        #endregion Local Helpers
        
        /////////////////////////////////////////////////////////////////////
        /// XML Helpers
        /////////////////////////////////////////////////////////////////////
        #region private methods related to serialization
        #region Deserialization Helpers

        static RecurrencePatternBlob_t? loadRecurrencePattern(XPathNavigator a_navigator)
        {
            // Reads the CalendarRecurrencePattern element's inner XML and parses it with
            // RecurrencePatternBlob_t.FromXml. A missing element, empty content or any exception
            // all give null, so a bad pattern does not fail the whole appointment read.
            try
            {
                XPathNavigator node = selectSingleNode(a_navigator,"CalendarRecurrencePattern");
                if(node == null)
                {
                    return default(RecurrencePatternBlob_t?);
                }

                string rxml = getInnerXml(node);
                if( string.IsNullOrEmpty(rxml))
                {
                    return default(RecurrencePatternBlob_t?);
                }

                RecurrencePatternBlob_t? recPattern = RecurrencePatternBlob_t.FromXml(rxml);

                return recPattern;
            }
            catch
            {
                // something bad happened. nevermind
            }

            return default(RecurrencePatternBlob_t?);
        }

        /// <summary>
        /// Returns null when the navigator or the MessageRecipients element is missing or anything
        /// throws. Otherwise it returns a list of every child whose inner XML parses to a non-null
        /// recipient, and other children are skipped silently.
        /// </summary>
        static List<CalendarMessageRecipient> loadMessageRecipientList(XPathNavigator a_navigator)
        {
            List<CalendarMessageRecipient> recipients = new List<CalendarMessageRecipient>();

            try
            {
                if (a_navigator == null)
                {
                    return null;
                }

                XPathNavigator node = selectSingleNode(a_navigator, "MessageRecipients");
                if (node == null)
                {
                    return null;
                }

                System.Xml.XPath.XPathNodeIterator nodes = node.SelectChildren(System.Xml.XPath.XPathNodeType.All);
                if (nodes != null)
                {
                    foreach(object obj in nodes)
                    {
                        XPathNavigator theNode = obj as XPathNavigator;
                        if(theNode != null)
                        {
                            // The child's inner XML, not the child itself, is parsed, because
                            // ToXml wrapped each recipient's XML in a MessageRecipient element.
                            string recxml = getInnerXml(theNode);
                            if (!string.IsNullOrEmpty(recxml))
                            {
                                var recip = CalendarMessageRecipient.FromXml(recxml);
                                if(recip != null)
                                {
                                    recipients.Add(recip);
                                }
                            }
                        }
                    }
                }

                return recipients;
            }
            catch { }

            return null;
        }

        #endregion Deserialization Helpers

        #region Serialization Helpers
        /// <summary>
        /// Returns null for a missing pattern or if the pattern's own ToXml throws; ToXml calls
        /// this only when a value is present.
        /// </summary>
        static string toXml(RecurrencePatternBlob_t? a_pattern)
        {
            try
            {
                if(a_pattern.HasValue == false)
                {
                    return null;
                }

                RecurrencePatternBlob_t pattern = (RecurrencePatternBlob_t)a_pattern;
                return pattern.ToXml();
            }
            catch
            {
                // something bad happened
            }

            return null;
        }

        /// <summary>
        /// A null pattern or a throwing ToDisplayString both give an empty string, so display
        /// output never fails on recurrence data.
        /// </summary>
        static string toDisplayString(RecurrencePatternBlob_t? a_pattern)
        {
            try
            {
                string result = a_pattern?.ToDisplayString();
                result = result ?? string.Empty;
                return result;
            }
            catch { }

            return "";
        }

        /// <summary>
        /// Builds a block that starts with a line break, puts a blank line before each non-empty
        /// exception text and ends with another line break; null entries and empty texts are
        /// skipped. If any call throws, the partial text is dropped and an empty string is
        /// returned. Example: one exception with text E gives two line breaks, E, then two line
        /// breaks.
        /// </summary>
        static string toDisplayString(List<RecurrenceException> a_exceptions)
        {
            #region parameter checks
            if (a_exceptions == null)
            {
                return "";
            }

            if (a_exceptions.Count < 1)
            {
                return "";
            }
            #endregion parameter checks

            StringBuilder results = new StringBuilder();
            results.AppendLine();

            try
            {
                foreach (RecurrenceException exception in a_exceptions)
                {
                    if (exception != null)
                    {
                        string exceptString = exception.ToDisplayString();
                        if (!string.IsNullOrEmpty(exceptString))
                        {
                            results.AppendLine();
                            results.AppendLine(exceptString);
                        }
                    }
                }

                results.AppendLine();
                return results.ToString();
            }
            catch { }

            return "";
        }

        #endregion Serialization Helpers
        #endregion private methods related to serialization


        #region Utilities

        /// <summary>
        /// Tests a single bit: any flags value with the asfCancelled bit set gives true whatever
        /// else is set, and 0 gives false.
        /// </summary>
        protected static bool IsAppointmentCancelled(int nAppointmentFlags)
        {
            return (nAppointmentFlags & (int)eAppointmentStateFlags.asfCancelled) != 0;
        }

        /// <summary>
        /// Builds the path //CalendarSourceAppointment/{name}, so the search runs from the document
        /// root over every CalendarSourceAppointment element, whatever node a_parent is on, and
        /// returns the first match. Example: EntryId becomes //CalendarSourceAppointment/EntryId.
        /// An empty name, an invalid expression or a null parent all give null.
        /// </summary>
        private static XPathNavigator selectSingleNode(XPathNavigator a_parent, string a_nodeName)
        {
            if(string.IsNullOrEmpty(a_nodeName))
            {
                return null;
            }
            XPathNavigator result;
            try
            {
                string full = string.Format("//CalendarSourceAppointment/{0}", a_nodeName);
                result = a_parent.SelectSingleNode(full);
            }
            catch
            {
                result = null;
            }
                return result;
        }

        #endregion Utilities
    }
}
