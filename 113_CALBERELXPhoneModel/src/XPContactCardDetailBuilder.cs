/*
 * Builds the ordered list of detail items shown on a contact card: phone numbers, SMS, fax,
 * e-mail, IM address, postal address, web, birthday and note, with blank separator items between
 * groups that added content. GetContactDetailsList takes a lock, stores the contact in _contact
 * and calls CreateContactDetailItems, which calls AddContactDetailItem once per field. That method
 * formats the value through the telephony component and attaches a command: the first entry of a
 * toolbar that the command manager creates for that kind of field. A call-center queue contact
 * shows all its numbers, fax included, with the office icon and the queue description, and gets no
 * SMS, separate fax or IM entries.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model.Extensions;
using IContainer = System.ComponentModel.IContainer;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Creates the list of contact detail items to display for a given contact.
	/// </summary>
	internal class XPContactCardDetailBuilder
	{
		#region Fields

		/// <summary>
		/// Supplies the command toolbars whose first command becomes an item's action.
		/// </summary>
		private readonly XPCommandManager _commandManager;
		private readonly XPComponentTelephony _componentTelephony;
		/// <summary>
		/// Passed to every toolbar created in GetFirstCommandOfToolbar.
		/// </summary>
		private readonly System.Threading.SynchronizationContext _synchronizationContext;
		/// <summary>
		/// Serialises builds, so that _contact is not replaced while CreateSmsCommand or
		/// CreateFaxCommand is reading it as command context.
		/// </summary>
		private readonly object _sync = new object();
		/// <summary>
		/// Last non-null contact passed to GetContactDetailsList; the SMS and fax command factories
		/// use it as their context.
		/// </summary>
		private XPContact _contact;

		#endregion

		#region Initialization/Clean-up

		public XPContactCardDetailBuilder(XPhoneClient root, System.Threading.SynchronizationContext synchronizationContext)
		{
			_commandManager = root.GetComponentThrow<XPComponentMain>().CommandManager;
			_componentTelephony = root.GetComponentThrow<XPComponentTelephony>();
			_synchronizationContext = synchronizationContext;
		}

		#endregion

		#region Methods

		/// <summary>
		/// A null contact leaves _contact unchanged and falls through to an empty collection. Any
		/// exception while building is logged and also produces an empty collection, so callers
		/// always get a list.
		/// </summary>
		public System.Collections.Generic.IReadOnlyList<XPContactCardContactDetailItem> GetContactDetailsList(XPContact contact)
		{
			try
			{
				lock (_sync)
				{
					if (contact != null)
					{
						_contact = contact;
						return CreateContactDetailItems(_contact);
					}
				}
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
			}

			return new ObservableCollection<XPContactCardContactDetailItem>();
		}

		private System.Collections.Generic.IReadOnlyList<XPContactCardContactDetailItem> CreateContactDetailItems(XPContact contact)
		{
			var list = new ObservableCollection<XPContactCardContactDetailItem>();
			if (contact != null)
			{
				// This flag drives every queue-specific branch below.
				var isCallCenterQueue = contact.IsCallCenterQueue();

				string hideDescriptionStrForCnos = null;
				XPContactCardContactDetailItemType? iconTypeForCnos = null;
				// For queues, every number item gets the queue description and the office icon.
				// Otherwise both stay null, so the per-field default icon and the field's own
				// short display name apply.
				if (isCallCenterQueue)
				{
					hideDescriptionStrForCnos = XPCallNumberType.CallCenterQueue.Description();
					iconTypeForCnos = XPContactCardContactDetailItemType.PhoneOffice;
				}

				// The ?? picks the icon: a normal contact's mobile number gets PhoneMobile, while
				// a queue's mobile number gets PhoneOffice.
				AddContactDetailItem(list, contact.BaseContact.CnoCompany, iconTypeForCnos ?? XPContactCardContactDetailItemType.PhoneOffice, overrideDescription: hideDescriptionStrForCnos);
				AddContactDetailItem(list, contact.BaseContact.CnoMobile, iconTypeForCnos ?? XPContactCardContactDetailItemType.PhoneMobile, overrideDescription: hideDescriptionStrForCnos);
				AddContactDetailItem(list, contact.BaseContact.CnoOther, iconTypeForCnos ?? XPContactCardContactDetailItemType.PhoneOffice, overrideDescription: hideDescriptionStrForCnos);
				AddContactDetailItem(list, contact.BaseContact.CnoPrivate, iconTypeForCnos ?? XPContactCardContactDetailItemType.PhonePrivate, overrideDescription: hideDescriptionStrForCnos);
				AddContactDetailItem(list, contact.BaseContact.CnoOther2, iconTypeForCnos ?? XPContactCardContactDetailItemType.PhoneOffice, overrideDescription: hideDescriptionStrForCnos);

				if (isCallCenterQueue)
				{
					// iconTypeForCnos always has a value inside this branch because it was set in
					// the matching branch above.
					AddContactDetailItem(list, contact.BaseContact.CnoFax, iconTypeForCnos.Value, overrideDescription: hideDescriptionStrForCnos);
					AddContactDetailItem(list, contact.BaseContact.CnoFax2, iconTypeForCnos.Value, overrideDescription: hideDescriptionStrForCnos);
				}

				// Each separator call adds an item only after a non-empty item, so groups that add
				// nothing do not stack blank rows.
				AddEmptyContactDetailItemIfRequired(list);

				if (!isCallCenterQueue)
				{
					// The mobile number appears a second time as an SMS item. Its command comes
					// from the SMS toolbar with the whole contact as context, not from the dial
					// toolbar.
					AddContactDetailItem(list, contact.BaseContact.CnoMobile, XPContactCardContactDetailItemType.Sms, overrideDescription: ResX.Ids_Contact_Sms, cmd: CreateSmsCommand());
				}

				AddEmptyContactDetailItemIfRequired(list);

				if (!isCallCenterQueue)
				{
					AddContactDetailItemFax(list, contact.BaseContact);
				}

				AddEmptyContactDetailItemIfRequired(list);

				AddContactDetailItem(list, contact.BaseContact.EMail1, XPContactCardContactDetailItemType.MailOffice);
				AddContactDetailItem(list, contact.BaseContact.EMail2, XPContactCardContactDetailItemType.MailPrivate);
				AddContactDetailItem(list, contact.BaseContact.EMail3, XPContactCardContactDetailItemType.MailPrivate);

				AddEmptyContactDetailItemIfRequired(list);

				if (!isCallCenterQueue)
				{
					// && binds tighter than ||, so a federation user gets the IM item even if the
					// address is invalid or the contact is a temporary XMPP one.
					if (ATUri.IsUriValidAndNotEmpty(contact.IMAddress) && !contact.IsTemporaryXmpp || contact.IsFederationUser)
					{
						AddContactDetailItem(list, contact.GetIMAddressField(), XPContactCardContactDetailItemType.IMAddress, overrideDescription: ResX.Ids_Contact_IMAddress);
					}
				}

				AddEmptyContactDetailItemIfRequired(list);

				// The address and other-item helpers add their own trailing separators.
				AddContactDetailAddressItem(list, contact.BaseContact);
				AddContactDetailOtherItems(list, contact.BaseContact);
			}
			return list;
		}

		/// <summary>
		/// Both fax fields use FaxOffice. CreateCommand recognises them as fax fields and attaches
		/// the fax command.
		/// </summary>
		private void AddContactDetailItemFax(ObservableCollection<XPContactCardContactDetailItem> list, VDCContact contact)
		{
			AddContactDetailItem(list, contact.CnoFax, XPContactCardContactDetailItemType.FaxOffice);
			AddContactDetailItem(list, contact.CnoFax2, XPContactCardContactDetailItemType.FaxOffice);
		}

		/// <summary>
		/// Joins the non-empty lines in this order: company/department, street, "postal code city",
		/// then the "co" value. Example: company "A", street "S 1", postal code "123", city "X"
		/// gives "A", "S 1", "123 X", each ending in a newline. With only a city, that line is " X"
		/// with a leading space. The company info is also passed to the item separately.
		/// </summary>
		private static void AddContactDetailAddressItem(ObservableCollection<XPContactCardContactDetailItem> list, VDCContact contact)
		{
			var value = new StringBuilder();
			var companyInfo = GetCompanyInfo(contact);
			if (!String.IsNullOrEmpty(companyInfo))
			{
				value.AppendLine(companyInfo);
			}

			var street = contact.GetData("streetAddress").GetFlatString();
			if (!String.IsNullOrEmpty(street))
			{
				value.AppendLine(street);
			}

			var zipCode = contact.GetData("postalCode").GetFlatString();
			var city = contact.GetData("l").GetFlatString();
			if (!String.IsNullOrEmpty(zipCode) || !String.IsNullOrEmpty(city))
			{
				value.AppendFormat("{0} {1}", zipCode, city);
				value.AppendLine();
			}

			var postalBox = contact.GetData("co").GetFlatString();
			if (!String.IsNullOrEmpty(postalBox))
			{
				value.AppendLine(postalBox);
			}

			if (!String.IsNullOrEmpty(value.ToString()))
			{
				list.Add(new XPContactCardContactDetailAddressItem(ResX.Ids_Contact_Address, value.ToString(), companyInfo));
			}

			AddEmptyContactDetailItemIfRequired(list);
		}

		/// <summary>
		/// Example: company "A" and department "B" give "A - B"; department alone gives "B". The
		/// department is tested with IsNullOrWhiteSpace and the company with IsNullOrEmpty, so a
		/// whitespace-only department is dropped but a whitespace-only company is kept.
		/// </summary>
		private static string GetCompanyInfo(VDCContact contact)
		{
			var value = new StringBuilder();

			var company = contact.GetData("company").GetFlatString();
			if (!String.IsNullOrEmpty(company))
			{
				value.Append(company);
			}

			var department = contact.GetData("department").GetFlatString();
			if (!String.IsNullOrWhiteSpace(department))
			{
				if (value.Length > 0)
				{
					value.Append(" - ");
				}
				value.Append(department);
			}

			return value.ToString();
		}

		private void AddContactDetailOtherItems(ObservableCollection<XPContactCardContactDetailItem> list, VDCContact contact)
		{
			AddContactDetailItem(list, contact.Web);
			AddEmptyContactDetailItemIfRequired(list);
		    // Birthday is a field wrapping a nullable DateTime. A date of 1 January 1900 is not
		    // shown.
		    if (contact.Birthday != null)
		    {
				if (contact.Birthday.Value.HasValue)
				{
				    DateTime birthday = contact.Birthday.Value.Value;
				    if (birthday.Year != 1900 || birthday.Month != 1 || birthday.Day != 1)
				    {
				        AddContactDetailItem(list, contact.Birthday);
				    }
				}
		    }
			
			AddEmptyContactDetailItemIfRequired(list);
			AddContactDetailItem(list, contact.Note);
		}

		/// <summary>
		/// Skips null fields, fields flagged empty and fields whose value is blank. The description
		/// is empty when hideDescription is set; otherwise it is overrideDescription if non-empty,
		/// else the field's short display name. Because the default is "", passing null (the
		/// non-queue case above) also falls back to the display name. The command is cmd if given,
		/// else one derived from the field, and it may be null.
		/// </summary>
		private void AddContactDetailItem(System.Collections.Generic.ICollection<XPContactCardContactDetailItem> list, VDCField field,
			XPContactCardContactDetailItemType icon = XPContactCardContactDetailItemType.None, bool hideDescription = false, string overrideDescription = "", XPCommand cmd = null)
		{
			if (field != null && !field.IsEmpty && !String.IsNullOrWhiteSpace(field.Value))
			{
				var value = FormatFieldValue(field);
				var description = hideDescription ? string.Empty : (String.IsNullOrEmpty(overrideDescription) ? field.GetShortDisplayName() : overrideDescription);
				var command = cmd ?? CreateCommand(field);
				list.Add(new XPContactCardContactDetailItem(description, value, icon, command));
			}
		}

		/// <summary>
		/// Classifies the field by name. Call numbers go through ToCallNumber and fax numbers
		/// through ToUmsCallNumber, both in contact-card display format with null mapped to empty.
		/// </summary>
		private string FormatFieldValue(VDCField field)
		{
			if (IsOneOfThem(field, VDCFields.CallNumberFields))
			{
				return _componentTelephony.FormatDisplayNumber(_componentTelephony.ToCallNumber(field.Value), XPCallNumberDisplayFormat.ContactCard) ?? string.Empty;
			}

			if (IsOneOfThem(field, VDCFields.FaxNumberFields))
			{
				return _componentTelephony.FormatDisplayNumber(_componentTelephony.ToUmsCallNumber(field.Value), XPCallNumberDisplayFormat.ContactCard) ?? string.Empty;
			}

			// A date is converted to local time and rendered as a short date. A null date falls
			// through to the raw value.
			if (field is VDCField<DateTime?> dtVdcField)
			{
				if (dtVdcField.Value != null)
				{
					var value = dtVdcField.Value.Value;
					value = value.ToLocalTime();
					return value.ToShortDateString();
				}
			}

			return GetValueFromField(field);
		}

		/// <summary>
		/// Appends a blank separator (no text, icon None, no command), but only when the list is
		/// non-empty and its last item's IsEmpty is false. An empty list therefore never starts
		/// with a separator.
		/// </summary>
		private static void AddEmptyContactDetailItemIfRequired(ObservableCollection<XPContactCardContactDetailItem> list)
		{
			var lastItem = list.LastOrDefault();
			if (lastItem != null && !(lastItem.IsEmpty))
			{
				list.Add(new XPContactCardContactDetailItem(string.Empty, string.Empty, XPContactCardContactDetailItemType.None, null));
			}
		}

		/// <summary>
		/// Matches on Name only. params accepts several lists, but each call here passes one.
		/// </summary>
		private static bool IsOneOfThem(VDCField fieldToCheck, params System.Collections.Generic.IEnumerable<VDCField>[] fielLists)
		{
			return fielLists.Any(fielList => fielList.Any(field => field.Name == fieldToCheck.Name));
		}

		private string GetValueFromField(VDCField field)
		{
			return (field != null && !field.IsEmpty) ? field.Value : string.Empty;
		}

		/// <summary>
		/// The checks run in order: call number, then fax, then e-mail, then the four URL names. A
		/// field matching none of them gets no command.
		/// </summary>
		private XPCommand CreateCommand(VDCField field)
		{
			if (IsOneOfThem(field, VDCFields.CallNumberFields))
			{
				return CreateDialCommand(field);
			}
			if (IsOneOfThem(field, VDCFields.FaxNumberFields))
			{
				return CreateFaxCommand(field as VDCFieldCallNumber);
			}
			if (IsOneOfThem(field, VDCFields.EMailFields))
			{
				return CreateOpenMailCommand(field as VDCFieldEMail);
			}
			if (field.Name == "url" || field.Name == "contactUrl" || field.Name == "contactUrl2" || field.Name == "contactUrl3")
			{
				return CreateOpenUrlCommand(field);
			}

			return null;
		}

		/// <summary>
		/// A field that is not a VDCFieldCallNumber becomes null through the as cast, and so gets
		/// no dial command.
		/// </summary>
		private XPCommand CreateDialCommand(VDCField callNumber)
		{
			var xpCallNumber = CreateXpCallNumber(callNumber as VDCFieldCallNumber);
			if (xpCallNumber == null)
			{
				return null;
			}
			return GetFirstCommandOfToolbar(XPCommandToolbarId.ContactCardDetailsDial, xpCallNumber);
		}

		private XPCommand CreateSmsCommand()
		{
			// Relies on _contact having been set by GetContactDetailsList before the build
			// started.
			return GetFirstCommandOfToolbar(XPCommandToolbarId.ContactCardDetailsSendSms, _contact);
		}

		private XPCommand CreateOpenUrlCommand(VDCField url)
		{
			return GetFirstCommandOfToolbar(XPCommandToolbarId.ContactCardDetailsOpenUrl, url.GetValueOrDefault(string.Empty));
		}

		private XPCommand CreateOpenMailCommand(VDCFieldEMail eMail)
		{
			var emailValue = eMail.GetValueOrDefault((ATUri)null).Value;
			return GetFirstCommandOfToolbar(XPCommandToolbarId.ContactCardDetailsSendMail, emailValue);
		}

		private XPCommand CreateFaxCommand(VDCFieldCallNumber vdcFieldCallNumber)
		{
			if (vdcFieldCallNumber == null || vdcFieldCallNumber.IsEmpty)
			{
				return null;
			}
			
			var faxNumber = vdcFieldCallNumber.Value.Value;
			// The fax toolbar's context pairs the current contact with the fax number string.
			var contextForCommand = new Tuple<XPContact, string>(_contact, faxNumber);
			return GetFirstCommandOfToolbar(XPCommandToolbarId.ContactCardDetailsSendFax, contextForCommand);
		}

		/// <summary>
		/// Creates a new toolbar on each call and fills it for the given context. Returns its first
		/// command, or null when the collection is null or empty.
		/// </summary>
		private XPCommand GetFirstCommandOfToolbar<TContext>(XPCommandToolbarId toolbarId, TContext context) where TContext : class
		{
			var commandToolbar = _commandManager.CreateCommandToolbar<TContext>(toolbarId, synchronizationContext: _synchronizationContext);
			commandToolbar.GetCommands(context, true);
			if (commandToolbar.Collection != null && commandToolbar.Collection.Count > 0)
			{
				return commandToolbar.Collection.FirstOrDefault();
			}
			return null;
		}

		private static XPCallNumber CreateXpCallNumber(VDCFieldCallNumber vdcFieldCallNumber)
		{
			if (vdcFieldCallNumber == null || vdcFieldCallNumber.IsEmpty)
			{
				return null;
			}
			// Only the Number part of the field's value is used for the dial context.
			var number = vdcFieldCallNumber.Value.Number;
			return new XPCallNumber(number);
		}

		#endregion
	}
}
