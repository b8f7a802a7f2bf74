using System;
using System.IO; 
using System.Xml.XPath;
using System.Runtime.Serialization;
using System.Text;

namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
	/// <summary>
	/// Provides the metadata for a single message recipient.
	/// </summary>
	/// <remarks>
	/// In distinction to the interface ICalendarReminderRecipient (declared
	/// in Microsoft.Exchange.Data.Storage.Events.Dll), Universal Message
	/// Connector defines a message recipient in terms of classes from
	/// Microsoft.Exchange.Data.Storage.
	/// 
	/// Parts of the classes MapiRecipient and Recipient (declared in
	/// Microsoft.Exchange.Data.Storage.dll) are collected in class
	/// ProposedMeetingRecipient.
	/// 
	/// Among those parts are:
	/// <list type="bullet">
	///   <item>
	///     <description>EmailAddress</description>
	///   </item>
	///   <item>
	///     <description>EntryId</description>
	///   </item>
	///   <item>
	///     <description>DisplayName</description>
	///   </item>
	///   <item>
	///     <description>ResponseType</description>
	///   </item>
	/// </list>
	/// 
	/// Class ProposedMeetingRecipient does not implement the methods supportings
	/// XML serialization and/or Display.
	/// 
	/// Class CalendarMessageRecipient is a wrapper that implements the
	/// missing functionality of ProposedMeetingRecipient.
	/// </remarks>
	[DataContract]
	public class CalendarMessageRecipient : CalendarSyncHelperFunctions, IExtensibleDataObject
	{
		/// <summary>
		/// Gets or sets the entry unique identifier for the message recipient.
		/// </summary>
		/// <remarks>
		/// Present for the originator in the examples.
		/// Not in P1 for the originator; hence it cannot be compared.
		/// 
		/// The entry unique identifier is a record within MAPI's address book
		/// that holds information about a particular person. When the message
		/// recipient is retreived, the entry unique identifier can be used to
		/// search the Address Book for the message's recipient. It can also be
		/// used to search other information stored in the Address Book for details
		/// about the recipient.  The data type of the entry unique identifier
		/// is BINARY.
		/// </remarks>
		[DataMember]
		public string EntryId { get; set; }

		/// <summary>
		/// Gets or sets the display name of the message recipient.
		/// </summary>
		/// <remarks>
		/// Present in the examples.
		/// </remarks>
		[DataMember]
		public string DisplayName { get; set; }

		/// <summary>
		/// Gets or sets the type of object for the message recipient:
		/// user, distribution list, roster group or private distribution group.
		/// </summary>
		/// <remarks>
		/// For organizer, not present.
		/// Value 0.
		/// </remarks>
		[DataMember]
		public int ObjectClass { get; set; }

		/// <summary>
		/// Gets or sets the account associated with the message recipient.
		/// </summary>
		/// <remarks>
		/// Samples provide the same information as DisplayName,
		/// or do not provide it at all.
		/// Stored in CDODisplayName in the Message Table.
		/// </remarks>
		[DataMember]
		public string Account { get; set; }

		/// <summary>
		/// Gets or sets the type of email address associated with the message recipient.
		/// </summary>
		/// <remarks>
		/// For organizer: absent.
		/// Samples do not provide this value.
		/// Corresponds to values given in CalendarMessageHelper.AddressType:
		/// - EX, X.400, MAPIPDL, SMTP
		/// 
		/// Stored in CDOAddrType in the Message Table.
		/// </remarks>
		[DataMember]
		public int EmailAddressType { get; set; }

		/// <summary>
		/// Gets or sets the email address for the message recipient.
		/// </summary>
		/// <remarks>
		/// Seems to have the same value as SmtpAddress.
		/// </remarks>
		[DataMember]
		public string EmailAddress { get; set; }

		/// <summary>
		/// Gets or sets the email address of the message recipient.
		/// </summary>
		[DataMember]
		public string SmtpAddress { get; set; }

		/// <summary>
		/// Gets or sets the type of recipient for the message recipient:
		/// to, CC or BCC.
		/// </summary>
		/// <remarks>
		/// Corresponds to values given in CdoMapiAddress.
		/// </remarks>
		[DataMember]
		public int RecipientType { get; set; }

		/// <summary>
		/// Gets or sets several flags for a message recipient.
		/// </summary>
		/// <remarks>
		/// One of the bits signifies if the user is the meeting organizer.
		/// In some significant examples it is absent and hence does not overwrite
		/// the default behavior.
		/// Corresponds to values given in CalendarMessageHelper.CalendarRecipientFlags:
		/// - NoResponseNeeded = 0, Organizer = 2, Sendable = 4,
		///   Exception = 16, ExceptionalDelete = 32
		/// </remarks>
		[DataMember]
		public int RecipientFlags { get; set; }

		/// <summary>
		/// Gets or sets the response status of the message recipient.
		/// </summary>
		/// <remarks>
		/// Corresponds to values given in CdoResponseStatus.
		/// </remarks>
		[DataMember]
		public int ResponseStatus { get; set; }

		/// <exclude/>
		public ExtensionDataObject ExtensionData { get; set; }

		/// <summary>
		/// Indicates whether the recipient is the organizer of the meeting.
		/// </summary>
		/// <returns>True if users is the organizer, false otherwise</returns>
		public bool IsOrganizer()
		{
			int flag = (int)CalendarMessageHelper.CalendarRecipientFlags.Organizer;

			// This is a bit test, so other flags set alongside Organizer do not change the result.
			// For example, flags 6 (Organizer 2 plus Sendable 4) give 6 & 2 = 2, which is non-zero
			// and therefore true.
			return ((this.RecipientFlags & flag) != 0);
		}

		/// <summary>
		/// Indicates whether the recipient is an exception.
		/// </summary>
		/// <returns>True if exception/exceptional, false otherwise</returns>
		public bool IsExceptionalDeleted()
		{
			// This uses the same bit test as IsOrganizer, but on the ExceptionalDelete bit. For
			// example, flags 48 (16 + 32) give 48 & 32 = 32, which is true, while flags 16 alone
			// give false.
			int flag = (int)CalendarMessageHelper.CalendarRecipientFlags.ExceptionalDelete;

			return ((this.RecipientFlags & flag) != 0);
		}

		/// <summary>
		/// Clones the CalendarMessageRecipient object
		/// </summary>
		/// <returns>A cloned CalendarMessageRecipient object</returns>
		public CalendarMessageRecipient Clone()
		{
			// All members are strings or ints, so copying the values produces an independent
			// recipient, since strings are immutable. ExtensionData is not carried over, so data
			// kept from unknown contract members stays with the original only.
			return new CalendarMessageRecipient()
			{EntryId=EntryId, DisplayName=DisplayName, ObjectClass=ObjectClass, Account=Account, EmailAddressType=EmailAddressType,
				EmailAddress=EmailAddress, SmtpAddress =SmtpAddress, RecipientType=RecipientType, RecipientFlags=RecipientFlags,
				ResponseStatus=ResponseStatus};
		}

		/// <summary>
		/// Create a xml string from CalendarMessageRecipient object
		/// </summary>
		/// <returns>A XML string</returns>
		public string ToXml()
		{
			// Node and display output is written through the base-class helpers. Element names
			// here must stay identical to the names FromXml looks up.
			StringBuilder sb = new StringBuilder();

			// Do not change this!
			// When this string is manually changed into a MAPI named property, ListAppointments
			// will show Organizer.Enabled=false
			addStartNode(sb, "CalendarMessageRecipient");

			// Every field is written, including null or default ones, so the element set stays the
			// same for each recipient. The reader looks fields up by name, not by position.
			addNode(sb, "EntryId", EntryId);
			addNode(sb, "DisplayName", DisplayName);
			addNode(sb, "ObjectClass", ObjectClass);
			addNode(sb, "Account", Account);
			addNode(sb, "EmailAddressType", EmailAddressType);

			addNode(sb, "EmailAddress", EmailAddress);
			addNode(sb, "SmtpAddress", SmtpAddress);

			addNode(sb, "RecipientType", RecipientType);

			addNode(sb, "RecipientFlags", RecipientFlags);

			addNode(sb, "ResponseStatus", ResponseStatus);

			addEndNode(sb, "CalendarMessageRecipient");

			// The result is a fragment with no XML declaration, so it can be embedded as it is
			// inside a larger document or a property value.
			return sb.ToString();
		}

		/// <summary>
		/// Create a CalendarMessageRecipient instance from a xml string.
		/// </summary>
		/// <param name="a_xml">XML string</param>
		/// <returns>The CalendarMessageRecipient instance</returns>
		public static CalendarMessageRecipient FromXml(string a_xml)
		{
			// No object if string argument is given as null
			if (a_xml == null)
			{
				// A null input gives null without parsing. An empty string still reaches
				// XPathDocument, which throws, and the catch below then returns null as well.
				return null;
			}

			CalendarMessageRecipient result = new CalendarMessageRecipient();
			// Any failure while parsing or reading, such as malformed XML, returns null rather
			// than a half-filled object. Callers therefore see either a full result or none.
			try
			{
				// Convert string to xml
				StringReader stringReader = new StringReader(a_xml);
				// XPathDocument is a read-only store built in one pass over the reader. That is
				// enough here because the fields are only queried, never edited.
				XPathDocument xmlDoc = new XPathDocument(stringReader);
				XPathNavigator navigator = xmlDoc.CreateNavigator();

				string val;
				int intVal;

				// Every lookup goes through selectSingleNode, so each field comes from the first
				// matching element independently of the others. The order of these reads does not
				// matter.
				CalendarSyncHelperFunctions.getValue(selectSingleNode(navigator, "EntryId"), out val);
				result.EntryId = val;
				CalendarSyncHelperFunctions.getValue(selectSingleNode(navigator, "DisplayName"), out val);
				result.DisplayName = val;
				CalendarSyncHelperFunctions.getValue(selectSingleNode(navigator, "ObjectClass"), out intVal);
				result.ObjectClass = intVal;
				CalendarSyncHelperFunctions.getValue(selectSingleNode(navigator, "Account"), out val);
				result.Account = val;
				CalendarSyncHelperFunctions.getValue(selectSingleNode(navigator, "EmailAddressType"), out intVal);
				result.EmailAddressType = intVal;

				CalendarSyncHelperFunctions.getValue(selectSingleNode(navigator, "EmailAddress"), out val);
				result.EmailAddress = val;
				CalendarSyncHelperFunctions.getValue(selectSingleNode(navigator, "SmtpAddress"), out val);
				result.SmtpAddress = val;

				CalendarSyncHelperFunctions.getValue(selectSingleNode(navigator, "RecipientType"), out intVal);
				result.RecipientType = intVal;

				CalendarSyncHelperFunctions.getValue(selectSingleNode(navigator, "RecipientFlags"), out intVal);
				result.RecipientFlags = intVal;

				CalendarSyncHelperFunctions.getValue(selectSingleNode(navigator, "ResponseStatus"), out intVal);
				result.ResponseStatus = intVal;

				return result;
			}
			catch (Exception)
			{
				return null;
			}

		}

		/// <summary>
		/// Create a (readable) display string for CalendarMessageRecipient
		/// </summary>
		/// <returns>The display string</returns>
		public string ToDisplayString()
		{
			StringBuilder sb = new StringBuilder();

			// This call only writes a heading line without a value, so that each recipient's
			// fields appear grouped under the class name in the output.
			addDisplay(sb, "CalendarMessageRecipient");
			addDisplay(sb, "EntryId", EntryId);
			addDisplay(sb, "DisplayName", DisplayName);
			// Integer fields are shown as their raw numbers. Mapping them to names from
			// CalendarMessageHelper or CdoResponseStatus is left to the reader of the text.
			addDisplay(sb, "ObjectClass", ObjectClass);
			addDisplay(sb, "Account", Account);
			addDisplay(sb, "EmailAddressType", EmailAddressType);

			addDisplay(sb, "EmailAddress", EmailAddress);
			addDisplay(sb, "SmtpAddress", SmtpAddress);

			addDisplay(sb, "RecipientType", RecipientType);
			addDisplay(sb, "RecipientFlags", RecipientFlags);
			addDisplay(sb, "ResponseStatus", ResponseStatus);

			return sb.ToString();
		}

		/// <summary>
		/// Select first node with the given name.
		/// </summary>
		/// <param name="a_parent">The parent node</param>
		/// <param name="a_nodeName">The given node name</param>
		/// <returns>The selected node</returns>
		private static XPathNavigator selectSingleNode(XPathNavigator a_parent, string a_nodeName)
		{
			// Null or empty names are rejected before an expression is built, because an empty
			// name would produce a path ending in "/" and that would not compile.
			if(string.IsNullOrEmpty(a_nodeName))
			{
				return null;
			}
				
			XPathNavigator result;
			try
			{
				// The path starts with "//", so it matches a child with this name under any
				// CalendarMessageRecipient element anywhere in the document. SelectSingleNode
				// returns the first match in document order, so any later duplicates are ignored.
				string path = string.Format("//CalendarMessageRecipient/{0}", a_nodeName);
				result = a_parent.SelectSingleNode(path);
			}
			catch
			{
				// A node name that does not form a valid XPath expression makes SelectSingleNode
				// throw. It is turned into null here, so one bad name does not stop the caller
				// from reading the other fields.
				result = null;
			}

			return result;
		}
	}
}
