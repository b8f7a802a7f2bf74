/*
 * Turns a bound contact into display data for WPF as a one-way multi-value converter. Convert
 * needs at least two values: slot 0 is the contact, given directly or through a team item. Slot 1
 * is read as a call-center agent or user, as a toast member, and, through its text, as a
 * display-name mode; slot 2 gives the info-text type, and slots 4 and 5 give a federation group
 * and name. The converter parameter, lower-cased, names the client kind, and GetResult sends the
 * work to one builder per kind; most builders return an XPContactUiData, while toast returns a
 * plain string. Errors are logged and yield DependencyProperty.UnsetValue.
 */
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace CALBEREL.XPhone.Model.Converter
{
	public sealed class XPContactToDisplayStringConverter : IMultiValueConverter
	{
		/// <summary>
		/// Goes in front of a single info value such as a department, company or call number list,
		/// so the view shows "| Sales" after the name.
		/// </summary>
		private const string Delimiter = "| ";

		/// <summary>
		/// Joins company and city into one location text, giving "Acme - Berlin"; it is added only
		/// when text already precedes the city.
		/// </summary>
		private const string Separator = " - ";

		public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
		{
			try
			{
				// Fewer than two slots means there is neither a contact nor a mode to read, so the
				// binding gets UnsetValue instead of a value.
				if (IsInvalid(a_values)) return DependencyProperty.UnsetValue;

				var (contact, teamItem) = GetContactAndTeam(a_values);
				// Slot 1 is used in several ways: as a call-center object here, as a toast member
				// below, and as display-mode text in GetDisplayMode.
				var callCenterMember = a_values[1] as ATCallCenterAgent;
				var callCenterMemberAgent = a_values[1] as ATCallCenterUser;

				var client = GetClientType(a_parameter);
				// With no contact, only the toast client has something to show: the location text
				// of the unknown caller's call. Every other client, and a toast without an
				// XPCMember in slot 1, gets UnsetValue.
				if (contact == null)
				{
					if (client.Equals("toast"))
					{
						if (a_values[1] is XPCMember member)
						{
							return GetUnknownCallerCallLocationForToast(member);
						}
					}
					return DependencyProperty.UnsetValue;
				}

				var displayMode = GetDisplayMode(a_values);

				var infoTextType = GetInfoTextType(a_values);
				// derivedName reaches GetResult as a_companyName, which only the federation
				// builder uses.
				var (requestGroup, derivedName) = GetFederationRequest(a_values);

				// When both casts succeed the agent is passed on; when neither does, the builders
				// get null and report no supervisor flag and no queues.
				var callCenterMemberOrAgent = callCenterMember != null ? (object)callCenterMember : callCenterMemberAgent;

				var result = GetResult(teamItem,
						contact,
						client, callCenterMemberOrAgent,
						displayMode,
						infoTextType,
						requestGroup,
						derivedName);
				return result;

			}
			catch (Exception ex)
			{
				// Any exception from a builder is logged here and not passed on, so a broken
				// contact leaves the bound element unset instead of breaking the binding.
				XPLog.Contacts.ERROR(ex);
				return DependencyProperty.UnsetValue;
			}
		}

		/// <summary>
		/// Editing the displayed text never writes back; the single UnsetValue leaves every source
		/// unchanged.
		/// </summary>
		public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
		{
			return new object[] { DependencyProperty.UnsetValue };
		}

		private bool IsInvalid(object[] a_values)
		{
			return a_values == null || a_values.Length < 2;
		}

		private object GetUnknownCallerCallLocationForToast(XPCMember a_member)
		{
			// Follows the member's conversation to its primary member's call and takes Item3 of
			// the dialed or partner number's location info. A null at any link, or an empty
			// result, gives UnsetValue.
			var callLocation = a_member?.Conversation?.PrimaryMember?.FindMediaSource<XPCall>()?.GetDialedOrPartnerNumber()?.LocationInfo?.Item3;
			return string.IsNullOrEmpty(callLocation) ? DependencyProperty.UnsetValue : callLocation;
		}

		private Tuple<XPContact, XPTeamItem> GetContactAndTeam(object[] a_values)
		{
			// When slot 0 is a team item, its contact is used and the item is kept, because the
			// team builder reads its info text from the item.
			var contact = a_values[0] as XPContact;
			XPTeamItem team = null;

			if (contact == null && a_values[0] is XPTeamItem)
			{
				team = (XPTeamItem)a_values[0];
				contact = team.Contact;
			}
			return new Tuple<XPContact, XPTeamItem>(contact, team);
		}

		private CLSContactDisplayNameType GetDisplayMode(object[] a_values)
		{
			// The parse ignores case. Enum.TryParse also accepts numeric text, so "0" maps to the
			// enum member with that value; any other text that matches no name falls back to
			// DefaultDisplayName.
			if (Enum.TryParse(a_values[1].ToString(), true, out CLSContactDisplayNameType result))
			{
				return result;
			}
			return CLSContactDisplayNameType.DefaultDisplayName;
		}

		/// <summary>
		/// Slot 2 is read only when it is bound; a two-value binding falls back to
		/// TeamDisplayNumber.
		/// </summary>
		private CLSContactInfoTextType GetInfoTextType(object[] a_values)
		{
			// A null slot 2 turns into null text, the parse fails, and the default applies as
			// well.
			if (a_values.Length > 2 && Enum.TryParse(a_values[2]?.ToString(), true, out CLSContactInfoTextType result))
			{
				return result;
			}
			return CLSContactInfoTextType.TeamDisplayNumber;
		}

		private (XPFederationGroup, string) GetFederationRequest(object[] a_values)
		{
			// Federation data is read only when at least six values are bound and slot 4 holds an
			// XPFederationGroup; otherwise the request counts as Unprocessed with no name.
			if (a_values != null && a_values.Length > 5)
			{
				if (a_values[4] is XPFederationGroup requestType)
				{
					return (requestType, a_values[5]?.ToString());
				}
			}
			return (XPFederationGroup.Unprocessed, null);
		}

		/// <summary>
		/// Convert always passes every argument, so the optional defaults here take effect only for
		/// other callers. An unknown client name yields an empty string rather than UnsetValue.
		/// </summary>
		private static object GetResult(XPTeamItem a_teamItem,
				XPContact a_contact,
				string a_client,
				object a_callCenterMember,
				CLSContactDisplayNameType a_displayMode = CLSContactDisplayNameType.DefaultDisplayName,
				CLSContactInfoTextType a_infoTextType = CLSContactInfoTextType.TeamDisplayNumber,
				XPFederationGroup a_requestGroup = XPFederationGroup.Processed,
				string a_companyName = "")
		{
			string ret = string.Empty;
			switch (a_client)
			{
				case "client":
					return GetClientContactData(a_contact);
				case "callcentermember":
					return GetCallCenterMemberContactData(a_contact, a_callCenterMember);
				case "callcenterqueuesformember":
					return GetCallCenterDetailsContactData(a_contact, a_callCenterMember);
				case "callcenterdetailsheader":
					return GetCallCenterDetailHeaderData(a_contact);
				case "team":
					return GetTeamContactData(a_teamItem, a_contact, a_displayMode, a_infoTextType);
				case "toast":
					return GetToastContactData(a_contact);
				case "federation":
					return GetFederationContactData(a_contact, a_requestGroup, a_companyName);
				case "alternative_contacts":
					return GetAlternativeContactData(a_contact);
				default:
					return ret;
			}
		}

		private static string GetClientType(object a_parameter)
		{
			if (a_parameter == null)
				return "client";

			// Lower-casing lets "Team" or "TOAST" match the lower-case case labels in GetResult.
			return a_parameter.ToString().ToLower();
		}

		/// <summary>
		/// Builds the same name, info and location as GetClientContactData and adds the supervisor
		/// flag. When the object matches both the agent and the user type, the user's flag is
		/// checked last and wins.
		/// </summary>
		private static XPContactUiData GetCallCenterMemberContactData(XPContact a_contact, object a_callCenterMember)
		{
			string displayName = GetDisplayName(a_contact, CLSContactDisplayNameType.DefaultDisplayName);
			VDCContact baseContact = a_contact.BaseContact;
			string info = string.Empty;
			string location;
			var isSupervisor = false;

			if (a_callCenterMember is ATCallCenterAgent agent)
			{
				isSupervisor = agent.User.IsSuperVisor;
			}

			if (a_callCenterMember is ATCallCenterUser user)
			{
				isSupervisor = user.IsSuperVisor;
			}

			// A contact with no display name, first name or name gets its company as info without
			// the delimiter, and its city as location.
			if (IsEmptyDisplayName(a_contact))
			{
				info = baseContact.Company.GetFlatString();
				location = baseContact.City.GetFlatString();
			}
			else if (a_contact.IsInternal)
			{
				var department = baseContact.Department.GetFlatString();
				info = string.IsNullOrEmpty(department) ? string.Empty : $"{Delimiter}{department}";
				if (a_contact.TeamInfo != null)
				{
					var infoText = a_contact.TeamInfo.ShortInfoText.Trim();
					location = string.IsNullOrEmpty(infoText) ? baseContact.City.GetFlatString() : infoText.ReplaceTextWithEmoticons();
				}
				else
				{
					location = baseContact.City.GetFlatString();
				}
			}
			else
			{
				// The whitespace check ensures the trimmed status text used as location below is
				// not empty; the company, or else the city, becomes the info.
				if (a_contact.TeamInfo != null && !string.IsNullOrWhiteSpace(a_contact.TeamInfo.ShortInfoText))
				{
					var company = baseContact.Company.GetFlatString();
					if (!string.IsNullOrEmpty(company))
						info = Delimiter + company;
					else
					{
						var city = baseContact.City.GetFlatString();
						if (!string.IsNullOrEmpty(city))
							info = Delimiter + city;
					}
					location = a_contact.TeamInfo.ShortInfoText.Trim();
				}
				else
				{
					var department = baseContact.Department.GetFlatString();
					if (!string.IsNullOrEmpty(department))
						info = Delimiter + department;

					// With company "Acme" and city "Berlin", location becomes "Acme - Berlin". If
					// the display name is itself "Acme", the company is skipped and location is
					// just "Berlin".
					var infoText = new StringBuilder();

					var company = baseContact.Company.GetFlatString();
					if (!string.IsNullOrWhiteSpace(company) &&
						company != a_contact.DisplayName)
					{
						infoText.Append(company);
					}

					var city = baseContact.City.GetFlatString();
					if (!string.IsNullOrWhiteSpace(city))
					{
						infoText.Append((infoText.Length > 0 ? Separator : string.Empty) + city);
					}

					location = infoText.ToString();
				}
			}


			return new XPContactUiData(displayName, info, location, string.Empty, isSupervisor);
		}

		/// <summary>
		/// Uses the same three-way layout as the call-center member builder: a nameless contact, an
		/// internal contact, and an external contact with or without status text. The supervisor
		/// flag is always false here.
		/// </summary>
		private static XPContactUiData GetClientContactData(XPContact a_contact)
		{
			string displayName = GetDisplayName(a_contact, CLSContactDisplayNameType.DefaultDisplayName);
			VDCContact baseContact = a_contact.BaseContact;
			string info = string.Empty;
			string location;
			if (IsEmptyDisplayName(a_contact))
			{
				info = baseContact.Company.GetFlatString();
				location = baseContact.City.GetFlatString();
			}
			else if (a_contact.IsInternal)
			{
				var department = baseContact.Department.GetFlatString();
				info = string.IsNullOrEmpty(department) ? string.Empty : $"{Delimiter}{department}";
				if (a_contact.TeamInfo != null)
				{
					var infoText = a_contact.TeamInfo.ShortInfoText.Trim();
					location = string.IsNullOrEmpty(infoText) ? baseContact.City.GetFlatString() : infoText.ReplaceTextWithEmoticons();
				}
				else
				{
					location = baseContact.City.GetFlatString();
				}
			}
			else
			{
				if (a_contact.TeamInfo != null && !string.IsNullOrWhiteSpace(a_contact.TeamInfo.ShortInfoText))
				{
					var company = baseContact.Company.GetFlatString();
					if (!string.IsNullOrEmpty(company))
						info = Delimiter + company;
					else
					{
						var city = baseContact.City.GetFlatString();
						if (!string.IsNullOrEmpty(city))
							info = Delimiter + city;
					}
					location = a_contact.TeamInfo.ShortInfoText.Trim();
				}
				else
				{
					var department = baseContact.Department.GetFlatString();
					if (!string.IsNullOrEmpty(department))
						info = Delimiter + department;

					var infoText = new StringBuilder();

					var company = baseContact.Company.GetFlatString();
					if (!string.IsNullOrWhiteSpace(company) &&
						company != a_contact.DisplayName)
					{
						infoText.Append(company);
					}

					var city = baseContact.City.GetFlatString();
					if (!string.IsNullOrWhiteSpace(city))
					{
						infoText.Append((infoText.Length > 0 ? Separator : string.Empty) + city);
					}

					location = infoText.ToString();
				}
			}

			return new XPContactUiData(displayName, info, location, string.Empty, false);
		}

		private static XPContactUiData GetFederationContactData(
				XPContact a_contact,
				XPFederationGroup a_requestGroup,
				string a_companyName)
		{

			// This is the only builder that checks for a null contact, and it returns null rather
			// than UnsetValue.
			if (a_contact == null)
				return null;

			var displayName = GetDisplayName(a_contact, CLSContactDisplayNameType.DefaultDisplayName);
			string info;

			if (IsEmptyDisplayName(a_contact))
			{
				// A nameless federation contact is named by its parsed SIP address. If that equals
				// the raw address, the info is the text before the first '@'; otherwise the info
				// is the full raw address.
				displayName = a_contact.BaseContact?.SipAddress?.Value.Value;
				info = displayName == a_contact.BaseContact?.SipAddress?.RawValue
					? a_contact.BaseContact.SipAddress?.RawValue?.Split('@')[0]
					: a_contact.BaseContact.SipAddress?.RawValue;
			}
			else
			{
				// A named contact shows the localized external-contact label once its request is
				// Processed; before that it shows the name from slot 5, which may be null.
				info = a_requestGroup == XPFederationGroup.Processed
					? ResX.Ids_Contact_ExternalContactType
					: a_companyName;
			}

			// The raw SIP address is passed as the sixth value, which only this builder supplies.
			return new XPContactUiData(displayName, info, string.Empty, string.Empty, false, a_contact?.BaseContact.SipAddress?.RawValue);
		}

		private static XPContactUiData GetCallCenterDetailsContactData(XPContact a_contact, object a_callCenterMember)
		{
			var displayName = GetDisplayName(a_contact, CLSContactDisplayNameType.DefaultDisplayName);
			var info = string.Empty;
			var location = string.Empty;
			var queues = string.Empty;
			// A user with no agent, or no call-center object at all, leaves queues empty.
			var querieCount = 0;

			var callCenterMember = a_callCenterMember as ATCallCenterAgent;
			if (callCenterMember == null)
			{
				callCenterMember = (a_callCenterMember as ATCallCenterUser)?.Agent;
			}

			if (callCenterMember != null)
			{
				foreach (var queue in callCenterMember.Queues)
				{
					querieCount++;
					queues += queue.Name;
					// A comma goes after every queue except the last. With queues A, B and C the
					// counter reaches 1 and 2 and then equals the count of 3, giving "A, B, C"; a
					// single queue gets no comma.
					if (!querieCount.Equals(callCenterMember.Queues.Count) && callCenterMember.Queues.Count > 1)
					{
						queues += ", ";
					}
				}
			}

			return new XPContactUiData(displayName, info, location, queues, false);
		}

		private static XPContactUiData GetCallCenterDetailHeaderData(XPContact a_contact)
		{
			var displayName = GetDisplayName(a_contact, CLSContactDisplayNameType.DefaultDisplayName);

			// A blank display name falls back to the raw SIP address, which may also be null.
			if(string.IsNullOrEmpty(displayName))
			{
				displayName = a_contact.BaseContact?.SipAddress?.RawValue;
			}
			var extension = string.Empty;
			string location;

			// Internal display numbers are joined like the queues, behind a leading delimiter, so
			// two numbers give "| 100, 200". Without numbers the extension stays empty.
			if (a_contact.CallNumbers.FirstOrDefault() != null)
			{
				extension = Delimiter;
				var queueCount = 0;
				foreach (var number in a_contact.CallNumbers)
				{
					queueCount++;
					extension += number.DisplayNumberInternal;
					if (!queueCount.Equals(a_contact.CallNumbers.Count) && a_contact.CallNumbers.Count > 1)
					{
						extension += ", ";
					}
				}
			}

			// Unlike the client builder, a missing or blank status gives an empty location, not
			// the city.
			if (a_contact.TeamInfo != null)
			{
				var infoText = a_contact.TeamInfo.ShortInfoText.Trim();
				location = string.IsNullOrEmpty(infoText) ? string.Empty : infoText.ReplaceTextWithEmoticons();
			}
			else
			{
				location = string.Empty;
			}

			return new XPContactUiData(displayName, extension, location, string.Empty, false);
		}

		private static XPContactUiData GetAlternativeContactData(XPContact a_contact)
		{
			string displayName = GetDisplayName(a_contact, CLSContactDisplayNameType.DefaultDisplayName);

			// The location shows the adapter the contact first came from, unless that adapter is
			// Unknown or Temporary; then it shows the name of the contact's current adapter. The
			// text ends up in the info slot of the result.
			var adapter = a_contact.BaseContact?.OriginalAdapterRef;
			string location = (
				adapter?.Id == VDCAdapter.Unknown.Id ||
				adapter?.Id == VDCAdapter.Temporary.Id ?
				null : adapter?.Name
			);
			location = string.IsNullOrEmpty(location) ? a_contact.BaseContact?.AdapterRef?.Name : location;

			if (IsEmptyDisplayName(a_contact))
			{
				// A nameless contact is shown by its URI value instead.
				displayName = a_contact.Uri?.Value;
			}

			return new XPContactUiData(displayName, location, string.Empty, string.Empty, false);
		}

		/// <summary>
		/// Only this builder honors the bound display mode and info-text type. Its location rules
		/// differ from the client builder: an internal contact with blank status gets an empty
		/// location, and an external contact with any non-null status text, even whitespace only,
		/// uses that text and never falls back to company and city.
		/// </summary>
		private static XPContactUiData GetTeamContactData(XPTeamItem a_teamItem, XPContact a_contact, CLSContactDisplayNameType a_displayNameType, CLSContactInfoTextType a_infoTextType)
		{
			var displayName = GetDisplayName(a_contact, a_displayNameType);
			string info = GetInfoText(a_teamItem, a_infoTextType);
			string location;
			VDCContact baseContact = a_contact.BaseContact;

			if (IsEmptyDisplayName(a_contact))
			{
				location = baseContact.City.GetFlatString();
			}
			else if (a_contact.IsInternal)
			{
				if (a_contact.TeamInfo != null)
				{
					var infoText = a_contact.TeamInfo.ShortInfoText.Trim();
					location = string.IsNullOrEmpty(infoText) ? string.Empty : infoText.ReplaceTextWithEmoticons();
				}
				else
				{
					location = baseContact.City.GetFlatString();
				}
			}
			else
			{
				if (a_contact.TeamInfo != null && a_contact.TeamInfo.ShortInfoText != null)
				{
					var infoText = a_contact.TeamInfo.ShortInfoText;
					location = string.IsNullOrWhiteSpace(infoText) ? string.Empty : infoText.Trim();
				}
				else
				{
					var infoText = new StringBuilder();

					var company = baseContact.Company.GetFlatString();
					if (!string.IsNullOrWhiteSpace(company) &&
						company != a_contact.DisplayName)
					{
						infoText.Append(company);
					}

					var city = baseContact.City.GetFlatString();
					if (!string.IsNullOrWhiteSpace(city))
					{
						infoText.Append((infoText.Length > 0 ? Separator : string.Empty) + city);
					}
					location = infoText.ToString();
				}
			}

			return new XPContactUiData(displayName, info, location, string.Empty, false);
		}

		/// <summary>
		/// An internal caller is described by department alone. An external caller gets "Company -
		/// City", and here the company is kept even when it equals the display name.
		/// </summary>
		private static string GetToastContactData(XPContact a_contact)
		{
			VDCContact baseContact = a_contact.BaseContact;

			if (a_contact.IsInternal)
			{
				return baseContact.Department.GetFlatString();
			}

			var ret = new StringBuilder();

			var company = baseContact.Company.GetFlatString();
			if (!string.IsNullOrEmpty(company))
			{
				ret.Append(company);
			}

			var city = baseContact.City.GetFlatString();
			if (!string.IsNullOrEmpty(city))
			{
				ret.Append((ret.Length > 0 ? Separator : string.Empty) + city);
			}

			return ret.ToString();
		}

		/// <summary>
		/// Checks whether a part is missing from its raw value, but takes the text from the flat
		/// string. Short forms are the first character plus a dot. A title is added only when the
		/// global ShowContactTitle setting is on and the contact has a title.
		/// </summary>
		private static string GetDisplayName(XPContact a_contact, CLSContactDisplayNameType a_displayMode)
		{
			bool isMissingFirstname = string.IsNullOrWhiteSpace(a_contact.BaseContact.FirstName.GetValueOrDefault());
			string firstname = isMissingFirstname ? string.Empty : a_contact.BaseContact.FirstName.GetFlatString();
			string firstnameShort = isMissingFirstname ? string.Empty : $"{firstname.Substring(0, 1)}.";

			bool isMissingName = string.IsNullOrWhiteSpace(a_contact.BaseContact.Name.GetValueOrDefault());
			string name = isMissingName ? string.Empty : a_contact.BaseContact.Name.GetFlatString();
			string nameShort = isMissingName ? string.Empty : $"{name.Substring(0, 1)}.";

			bool isMissingTitle = string.IsNullOrWhiteSpace(a_contact.BaseContact.Title.GetValueOrDefault());
			string title = isMissingTitle ? string.Empty : a_contact.BaseContact.Title.GetFlatString();
			bool showTitle = XPContactInfo.ShowContactTitle && isMissingTitle == false;

			string displayName = string.Empty;
			switch (a_displayMode)
			{
				case CLSContactDisplayNameType.DefaultDisplayName:
					displayName = a_contact.DisplayName;
					break;
				case CLSContactDisplayNameType.FirstNameLongLastNameLong:
					if (isMissingFirstname == false && showTitle == true)
						displayName = $"{title} {firstname} {name}";
					else if (isMissingFirstname == false)
						displayName = $"{firstname} {name}";
					break;
				case CLSContactDisplayNameType.LastNameLongFirstNameLong:
					if (isMissingName == false && showTitle == true)
						displayName = $"{title} {name}{(isMissingFirstname ? string.Empty : ",")} {firstname}";
					else if (isMissingName == false)
						displayName = $"{name}{(isMissingFirstname ? string.Empty : ",")} {firstname}";
					break;
				case CLSContactDisplayNameType.LastNameLongFirstNameShort:
					if (isMissingName == false && showTitle == true)
						displayName = $"{title} {name}{(isMissingFirstname ? string.Empty : ",")} {firstnameShort}";
					else if (isMissingName == false)
						displayName = $"{name}{(isMissingFirstname ? string.Empty : ",")} {firstnameShort}";
					break;
				case CLSContactDisplayNameType.LastNameShortFirstNameLong:
					if (isMissingName == false && showTitle == true)
						displayName = $"{title} {nameShort}{(isMissingFirstname ? string.Empty : ",")} {firstname}";
					else if (isMissingName == false)
						displayName = $"{nameShort}{(isMissingFirstname ? string.Empty : ",")} {firstname}";
					break;
				case CLSContactDisplayNameType.FirstNameLongLastnameShort:
					if (isMissingFirstname == false && showTitle == true)
						displayName = $"{title} {firstname} {nameShort}";
					else if (isMissingFirstname == false)
						displayName = $"{firstname} {nameShort}";
					break;
				case CLSContactDisplayNameType.LastName:
					if (showTitle == true)
					{
						displayName = $"{title} {name}";
					}
					else
					{
						displayName = name;
					}
					break;
				case CLSContactDisplayNameType.FirstName:
					displayName = firstname;
					break;
			}

			// A mode that yields blank text, such as a first-name mode for a contact without a
			// first name, falls back to the contact's display name and then to its company.
			if (string.IsNullOrWhiteSpace(displayName))
				displayName = a_contact.DisplayName;

			if (string.IsNullOrWhiteSpace(displayName))
				displayName = a_contact.BaseContact.Company.GetFlatString();
			return displayName.Trim();
		}

		/// <summary>
		/// A title or company does not count: the contact is nameless when its display name, first
		/// name and name are all blank.
		/// </summary>
		private static bool IsEmptyDisplayName(XPContact a_contact)
		{
			return string.IsNullOrWhiteSpace(a_contact.DisplayName)
				&& string.IsNullOrWhiteSpace(a_contact.BaseContact.FirstName.GetFlatString())
				&& string.IsNullOrWhiteSpace(a_contact.BaseContact.Name.GetFlatString());
		}

		/// <summary>
		/// Reads the fields from the team item's contact, not from the contact passed to the
		/// builder; on the Convert path these are the same object. With a null team item every type
		/// yields an empty string.
		/// </summary>
		private static string GetInfoText(XPTeamItem a_teamItem, CLSContactInfoTextType a_infoTextType)
		{
			string text;
			switch (a_infoTextType)
			{
				case CLSContactInfoTextType.Department:
					text = a_teamItem?.Contact.BaseContact.Department?.Value;
					break;
				case CLSContactInfoTextType.Position:
					text = a_teamItem?.Contact.BaseContact.Position?.Value;
					break;
				case CLSContactInfoTextType.City:
					text = a_teamItem?.Contact.BaseContact.City?.Value;
					break;
				case CLSContactInfoTextType.Company:
					text = a_teamItem?.Contact.BaseContact.Company?.Value;
					break;
				default:
					// The default info is the team's display number; a null team item gives no
					// info in every case.
					text = a_teamItem != null ? a_teamItem.TeamDisplayNumber : string.Empty;
					break;
			}

			if (!string.IsNullOrEmpty(text))
			{
				// The text is trimmed and prefixed, so a department of "Sales " becomes "| Sales";
				// empty or missing text gives no delimiter at all.
				return Delimiter + text.Trim();
			}
			return string.Empty;
		}
	}
}
