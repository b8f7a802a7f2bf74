using System;

namespace CALBEREL.Atlas.VDir.Contacts.Edit
{
	// If performence is critical this container should be used instead of the dynamic binding. 
	public class VDCContactBinding
	{
		/// <summary>
		/// Contact to eddit.
		/// </summary>
		public VDCContact BaseContact { get; private set; }

		/// <summary>
		/// The binding holds no state of its own; every property reads from and writes to
		/// BaseContact.
		/// </summary>
		public VDCContactBinding(VDCContact a_baseContact)
		{
			BaseContact = a_baseContact;
		}

		/// <summary>
		/// Banner name is used as a title in lists or as a title of contact information window on mobile.
		/// Typically combines the first name and the last name as well as the title.
		/// </summary>
		public string DisplayName
		{
			// Getters read .Value straight off the contact field, so the field object must exist
			// when the property is read.
			get { return BaseContact.DisplayName.Value; }
			set { BaseContact.SetDisplayName(value); }
		}

		/// <summary>
		/// The first name of the contact. The value may also be empty.
		/// </summary>
		public string FirstName
		{
			get { return BaseContact.FirstName.Value; }
			set { BaseContact.SetFirstName(value); }
		}

		/// <summary>
		/// The last name of the contact. The value may also be empty.
		/// </summary>
		public string Name
		{
			get { return BaseContact.Name.Value; }
			set { BaseContact.SetName(value); }
		}

		/// <summary>
		/// The title of a contact when used before the name. For example "Mr", "Mrs", "M.D."
		/// </summary>
		public string Title
		{
			get { return BaseContact.Title.Value; }
			set { BaseContact.SetTitle(value); }
		}

		/// <summary>
		/// The position of a contact. For example "Departmenthead", "Engineer", etc.
		/// </summary>
		public string Position
		{
			get { return BaseContact.Position.Value; }
			set { BaseContact.SetPosition(value); }
		}

		/// <summary>
		/// The salutation of a contact. For example "Dear "
		/// </summary>
		public string Salutation
		{
			get { return BaseContact.Salutation.Value; }
			set { BaseContact.SetSalutation(value); }
		}

		/// <summary>
		/// The Company of a contact.
		/// </summary>
		public string Company
		{
			get { return BaseContact.Company.Value; }
			set { BaseContact.SetCompany(value); }
		}

		/// <summary>
		/// The Department of a contact.
		/// </summary>
		public string Department
		{
			get { return BaseContact.Department.Value; }
			set { BaseContact.SetDepartment(value); }
		}

		/// <summary>
		/// The street address of a contact
		/// </summary>
		public string Street
		{
			get { return BaseContact.Street.Value; }
			set { BaseContact.SetStreet(value); }
		}

		/// <summary>
		/// The postal code of a contact
		/// </summary>
		public string PostalCode
		{
			get { return BaseContact.PostalCode.Value; }
			set { BaseContact.SetPostalCode(value); }
		}

		/// <summary>
		/// The city of a contact
		/// </summary>
		public string City
		{
			get { return BaseContact.City.Value; }
			set { BaseContact.SetCity(value); }
		}

		/// <summary>
		/// The country of a contact
		/// </summary>
		public string Country
		{
			get { return BaseContact.Country.Value; }
			set { BaseContact.SetCountry(value); }
		}

		/// <summary>
		/// The company telephone number of a contact
		/// </summary>
		public string CnoCompany
		{
			// Phone properties expose only the Number part of the stored value, while the setter
			// hands the plain string to the contact.
			get { return BaseContact.CnoCompany.Value.Number; }
			set { BaseContact.SetCnoCompany(value); }
		}

		/// <summary>
		/// The mobile telephone number of a contact
		/// </summary>
		public string CnoMobile
		{
			get { return BaseContact.CnoMobile.Value.Number; }
			set { BaseContact.SetCnoMobile(value); }
		}

		/// <summary>
		/// The privat telephone number of a contact
		/// </summary>
		public string CnoPrivate
		{
			get { return BaseContact.CnoPrivate.Value.Number; }
			set { BaseContact.SetCnoPrivate(value); }
		}

		/// <summary>
		/// Other telephone number of a contact
		/// </summary>
		public string CnoOther
		{
			get { return BaseContact.CnoOther.Value.Number; }
			set { BaseContact.SetCnoOther(value); }
		}

		/// <summary>
		/// The second other telephone number of a contact
		/// </summary>
		public string CnoOther2
		{
			get { return BaseContact.CnoOther2.Value.Number; }
			set { BaseContact.SetCnoOther2(value); }
		}

		/// <summary>
		/// The fax number of a contact
		/// </summary>
		public string CnoFax
		{
			get { return BaseContact.CnoFax.Value.Number; }
			set { BaseContact.SetCnoFax(value); }
		}

		/// <summary>
		/// The second fax number of a contact
		/// </summary>
		public string CnoFax2
		{
			get { return BaseContact.CnoFax2.Value.Number; }
			set { BaseContact.SetCnoFax2(value); }
		}

		/// <summary>
		/// E-Mail v1 address of a contact.
		/// </summary>
		public string EMail1
		{
			// For mail, XMPP and SIP addresses the field value is itself an object, and its Value
			// string is returned.
			get { return BaseContact.EMail1.Value.Value; }
			set { BaseContact.SetEMail1(value); }
		}

		/// <summary>
		/// E-Mail v2 address of a contact.
		/// </summary>
		public string EMail2
		{
			get { return BaseContact.EMail2.Value.Value; }
			set { BaseContact.SetEMail2(value); }
		}

		/// <summary>
		/// E-Mail v3 address of a contact.
		/// </summary>
		public string EMail3
		{
			get { return BaseContact.EMail3.Value.Value; }
			set { BaseContact.SetEMail3(value); }
		}

		/// <summary>
		/// A web address pointer of a contact.
		/// </summary>
		public string Web
		{
			get { return BaseContact.Web.Value; }
			set { BaseContact.SetWeb(value); }
		}

		/// <summary>
		/// XMPP address (e.g. "xmppid:user@xmppdomain") of a contact
		/// </summary>
		public string XmppAddress
		{
			get { return BaseContact.XmppAddress.Value.Value; }
			set { BaseContact.SetXmppAddress(value); }
		}

		/// <summary>
		/// SIP address (e.g. "sip:user@sipdomain") of a contact
		/// </summary>
		public string SipAddress
		{
			get { return BaseContact.SipAddress.Value.Value; }
			set { BaseContact.SetSipAddress(value); }
		}

		/// <summary>
		/// The date of birth of a contact
		/// </summary>
		public DateTime? Birthday
		{
			// Birthday is nullable, so an unset date comes back as null instead of a default
			// DateTime.
			get { return BaseContact.Birthday.Value; }
			set { BaseContact.SetBirthday(value); }
		}

		/// <summary>
		/// Free text notice for the contact
		/// </summary>
		public string Note
		{
			get { return BaseContact.Note.Value; }
			set { BaseContact.SetNote(value); }
		}

		/// <summary>
		/// The picture/photo of a contact in .jpg format.
		/// </summary>
		public byte[] Picture
		{
			get { return BaseContact.Picture.Value; }
			// The setter writes two attributes, the photo and the hasPhoto flag, so the flag
			// follows the picture. Assigning null clears both, leaving hasPhoto false.
			set {
				BaseContact.SetPicture(value);
				BaseContact.SetHasPicture(value != null);
			}
		}
	}
}
