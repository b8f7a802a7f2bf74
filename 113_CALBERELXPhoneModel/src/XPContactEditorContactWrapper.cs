using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Edit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// This class represents the contact inside the contact editor.
    /// </summary>
    public class XPContactEditorContactWrapper : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// A dictionary with the database name as key and
        /// a validation check function as value.
        /// </summary>
        private Dictionary<string, Func<bool>> m_validationDict;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="a_contact">The contact to wrap.</param>
        public XPContactEditorContactWrapper(VDCContact a_contact)
        {
            // BaseContact must be set before RefreshIsNewContact, and EditContact must be built
            // before Load, because both of those read them.
            BaseContact = a_contact;
            EditContact = new VDCContactBinding(a_contact);
            RefreshIsNewContact();
            // The dictionary has to exist before anything reads Error or the indexer, since both
            // go through m_validationDict.
            CreateValidationDict();
            Load();
        }

        /// <summary>
        /// Creates the validation dictionary.
        /// It contains all properties which are validated.
        /// </summary>
        private void CreateValidationDict()
        {
            // Keys must match the property names exactly, because the IDataErrorInfo indexer looks
            // up the bound property's name here. A name with no entry, such as Picture, always
            // counts as valid. If you add a field, add it here and to Load and Save as well.
            m_validationDict = new()
            {
                { "DisplayName",   () => true },
                { "FirstName",     () => true },
                { "Name",          () => true },
                { "Title",         () => true },
                { "Position",      () => true },
                { "Salutation",    () => true },
                { "Company",       () => true },
                { "Department",    () => true },
                { "Street",        () => true },
                { "PostalCode",    () => true },
                { "City",          () => true },
                { "Country",       () => true },
                { "CnoCompany",    () => CheckPhoneNumber(CnoCompany) },
                { "CnoMobile",     () => CheckPhoneNumber(CnoMobile) },
                { "CnoPrivate",    () => CheckPhoneNumber(CnoPrivate) },
                { "CnoOther",      () => CheckPhoneNumber(CnoOther) },
                { "CnoOther2",     () => CheckPhoneNumber(CnoOther2) },
                { "CnoFax",        () => CheckPhoneNumber(CnoFax) },
                { "CnoFax2",       () => CheckPhoneNumber(CnoFax2) },
                { "EMail1",        () => CheckEMail(EMail1) },
                { "EMail2",        () => CheckEMail(EMail2) },
                { "EMail3",        () => CheckEMail(EMail3) },
                { "Web",           () => true },
                { "XmppAddress",   () => CheckXmpp(XmppAddress) },
                { "SipAddress",    () => CheckSip(SipAddress) },
                { "Birthday",      () => CheckDate(Birthday) },
                { "Note",          () => true }
            };
        }

        #region Properties

        // This part contains all properties to save the data. They are
        // filled when the editor is initially loaded.

        /// <summary>
        /// Gets the wrapped base contact (e.g.: <see cref="CLSContact"/>).
        /// </summary>
        public VDCContact BaseContact { get; private set; }

        /// <summary>
        /// A wrapper that contains the contact data as strings.
        /// It can be used to save the string values in <see cref="BaseContact"/>.
        /// </summary>
        VDCContactBinding EditContact { get; set; }

        /// <summary>
        /// These auto-properties raise no PropertyChanged themselves. Only OnPropertyChanged raises
        /// the event.
        /// </summary>
        public string DisplayName { get; set; }

        public string FirstName { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string Position { get; set; }

        public string Salutation { get; set; }

        public string Company { get; set; }

        public string Department { get; set; }

        public string Street { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string CnoCompany { get; set; }

        public string CnoMobile { get; set; }

        public string CnoPrivate { get; set; }

        public string CnoOther { get; set; }

        public string CnoOther2 { get; set; }

        public string CnoFax { get; set; }

        public string CnoFax2 { get; set; }

        public string EMail1 { get; set; }

        public string EMail2 { get; set; }

        public string EMail3 { get; set; }

        public string Web { get; set; }


        /// <summary>
        /// The XmppAddress of the contact.
        /// </summary>
        public string XmppAddress { get; set; }

        public string SipAddress { get; set; }

        /// <summary>
        /// Nullable, so an empty birthday is representable and passes CheckDate.
        /// </summary>
        public DateTime? Birthday { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Gets or sets the picture from the contact or the picture that 
        /// should be assigned to the contact.
        /// </summary>
        public byte[] Picture { get; set; }

        #endregion


        #region Copy

        // They are used to update the WPF controls on UI side if
        // something from UI side should be copied to BaseContact.

        /// <summary>
        /// Loads contact data into WPF-wrapper which is then used in binding.
        /// </summary>
        internal void Load()
        {
            // Copies every field from EditContact into the form properties. It must list the same
            // fields as Save, otherwise a field is shown but never written back, or written back
            // without being loaded.
            DisplayName = EditContact.DisplayName;
            FirstName = EditContact.FirstName;
            Name = EditContact.Name;
            Title = EditContact.Title;
            Position = EditContact.Position;
            Salutation = EditContact.Salutation;
            Company = EditContact.Company;
            Department = EditContact.Department;
            Street = EditContact.Street;
            PostalCode = EditContact.PostalCode;
            City = EditContact.City;
            Country = EditContact.Country;
            CnoCompany = EditContact.CnoCompany;
            CnoMobile = EditContact.CnoMobile;
            CnoPrivate = EditContact.CnoPrivate;
            CnoOther = EditContact.CnoOther;
            CnoOther2 = EditContact.CnoOther2;
            CnoFax = EditContact.CnoFax;
            CnoFax2 = EditContact.CnoFax2;
            EMail1 = EditContact.EMail1;
            EMail2 = EditContact.EMail2;
            EMail3 = EditContact.EMail3;
            Web = EditContact.Web;
            XmppAddress = EditContact.XmppAddress;
            SipAddress = EditContact.SipAddress;
            Birthday = EditContact.Birthday;
            Note = EditContact.Note;
            Picture = EditContact.Picture;
        }

        /// <summary>
        /// Saves WPF-wrapper with user input to base contact.
        /// </summary>
        internal void Save()
        {
            // Writes the form values back into EditContact in the same field order as Load. Values
            // are written as they stand, so call it only after validation has passed.
            EditContact.DisplayName = DisplayName;
            EditContact.FirstName = FirstName;
            EditContact.Name = Name;
            EditContact.Title = Title;
            EditContact.Position = Position;
            EditContact.Salutation = Salutation;
            EditContact.Company = Company;
            EditContact.Department = Department;
            EditContact.Street = Street;
            EditContact.PostalCode = PostalCode;
            EditContact.City = City;
            EditContact.Country = Country;
            EditContact.CnoCompany = CnoCompany;
            EditContact.CnoMobile = CnoMobile;
            EditContact.CnoPrivate = CnoPrivate;
            EditContact.CnoOther = CnoOther;
            EditContact.CnoOther2 = CnoOther2;
            EditContact.CnoFax = CnoFax;
            EditContact.CnoFax2 = CnoFax2;
            EditContact.EMail1 = EMail1;
            EditContact.EMail2 = EMail2;
            EditContact.EMail3 = EMail3;
            EditContact.Web = Web;
            EditContact.XmppAddress = XmppAddress;
            EditContact.SipAddress = SipAddress;
            EditContact.Birthday = Birthday;
            EditContact.Note = Note;
            EditContact.Picture = Picture;
        }
        #endregion


        #region Validation

        /// <summary>
        /// Gets the error message from the errors in the user input.
        /// </summary>
        public string Error
        {
            // Field errors take priority. The required-field message appears only when every field
            // validates.
            get
            {
                // first check all fields
                if (HasAnyValidationErrors())
                {
                    ///The contact contains invalid data
                    return ResX.Ids_ContactEditor_AnyInvalidData;
                }

                // then check if any display value is set
                if (HasAnyDisplayValue())
                {
                    // The contact needs at least one of the properties: Displayname, 
                    // Firstname, Name or Company
                    return ResX.Ids_ContactEditor_RequiredFields;
                }

                // all okay
                return string.Empty;
            }
        }

        /// <summary>
        /// Validated the property with the given name.
        /// </summary>
        /// <param name="a_columnName">The name of the property.</param>
        /// <returns>The error.</returns>
        public string this[string a_columnName]
        {
            // Returns an empty string for a valid or unknown column and the generic invalid-data
            // text otherwise. There are no per-field messages.
            get
            {
                string ret = string.Empty;

                if (!IsValid(a_columnName))
                {
                    ret = ResX.Ids_ContactEditor_AnyInvalidData;
                }

                return ret;
            }
        }

        /// <summary>
        /// Checks if all of the display values are empty or whitespace.
        /// </summary>
        /// <returns>True if no display value is set.</returns>
        private bool HasAnyDisplayValue()
        {
            // Returns true only when DisplayName, FirstName, Name and Company are all null, empty
            // or whitespace. The Error getter reports the required-field message in exactly that
            // case.
            return new[]
            {
                DisplayName, FirstName, Name, Company
            }.All(string.IsNullOrWhiteSpace);
        }

        /// <summary>
        /// Checks if any of the properties have any error by running
        /// all the validators.
        /// </summary>
        /// <returns>True if any property has any validation error.</returns>
        public bool HasAnyValidationErrors()
        {
            try
            {
                // If any property has any error return true.
                if (m_validationDict.Any(a_validationCheckKv => !a_validationCheckKv.Value()))
                {
                    return true;
                }

            }
            catch (Exception)
            { }

            return false;
        }

        /// <summary>
        /// Is <c>true</c> if <see cref="BaseContact"/> does not exist in the VDir yet,
        /// i.e. its id is empty or it has no original distinguished name.
        /// </summary>
        public bool IsNewContact { get; private set; }

        /// <summary>
        /// Refreshes the value of the <see cref="IsNewContact"/>.
        /// </summary>
        private void RefreshIsNewContact()
        {
            bool new_val = false;

            // A CLSContact is new when its Id is Guid.Empty. Any other VDCContact is new when it
            // has no OriginalDistinguishedName.
            CLSContact contact = BaseContact as CLSContact;
            if (contact != null)
            {
                new_val = contact.Id == Guid.Empty;
            }
            else
            {
                new_val = string.IsNullOrEmpty(BaseContact.OriginalDistinguishedName);
            }

            IsNewContact = new_val;
        }

        /// <summary>
        /// Checks if the value of the property with the given name is valid.
        /// </summary>
        /// <param name="a_columnName">The name of the property.</param>
        /// <returns>True if the property has a valid value.</returns>
        private bool IsValid(string a_columnName)
        {
            /// Get the validation function for property from dictionary.
            /// If no validation function is defined return valid anyway.
            if (!m_validationDict.TryGetValue(a_columnName, out Func<bool> validate))
            {
                // Columns with no validator are accepted, so binding to unlisted properties never
                // shows an error.
                return true;
            }

            return validate();
        }

        /// <summary>
        /// Checks if the given phone number is a valid VDir phone number.
        /// </summary>
        /// <param name="a_value">The value of the phone number field in the wrapper contact.
        /// This can be null or empty which is then valid as well.</param>
        /// <returns>True if the phone number string is valid. 
        /// It can be converted to a <see cref="VDCFieldCallNumber"/>.</returns>
        private bool CheckPhoneNumber(string a_value)
        {
            // Allow null or empty
            if (string.IsNullOrEmpty(a_value))
            {
                // An empty number is allowed. Only non-empty input has to parse.
                return true;
            }

            // Only the success flag matters; the parsed field is discarded. The same pattern is
            // used for XMPP, SIP and e-mail below.
            var success = VDCFieldCallNumber.TryParse("test", a_value, out _);

            return success;
        }

        /// <summary>
        /// Checks if the given XMPP/Jabber address is a valid VDir XMPP address.
        /// </summary>
        /// <param name="a_value">The value of the XMPP/Jabber address field in the wrapper contact.
        /// This can be null or empty which is then valid as well.</param>
        /// <returns>True if the XMPP/Jabber address string is valid. 
        /// It can be converted to a <see cref="VDCFieldXmppAddress"/>.</returns>
        private bool CheckXmpp(string a_value)
        {
            // Allow null or empty
            if (string.IsNullOrEmpty(a_value))
            {
                return true;
            }

            var success = VDCFieldXmppAddress.TryParse("test", a_value, out _);
            return success;
        }

        /// <summary>
        /// Checks if the given SIP address is a valid VDir SIP address.
        /// </summary>
        /// <param name="a_value">The value of the SIP address field in the wrapper contact.
        /// This can be null or empty which is then valid as well.</param>
        /// <returns>True if the SIP address string is valid. 
        /// It can be converted to a <see cref="VDCFieldSipAddress"/>.</returns>
        private bool CheckSip(string a_value)
        {
            // Allow null or empty
            if (string.IsNullOrEmpty(a_value))
            {
                return true;
            }

            var success = VDCFieldSipAddress.TryParse("test", a_value, out _);
            return success;
        }

        /// <summary>
        /// Checks if the given EMail address is a valid VDir EMail address.
        /// </summary>
        /// <param name="a_value">The value of the EMail field in the wrapper contact.
        /// This can be null or empty which is then valid as well.</param>
        /// <returns>True if the EMail string is valid. 
        /// It can be converted to a <see cref="VDCFieldEMail"/>.</returns>
        private bool CheckEMail(string a_value)
        {
            // Allow null or empty
            if (string.IsNullOrEmpty(a_value))
            {
                return true;
            }

            var success = VDCFieldEMail.TryParse("test", a_value, out _);
            return success;

        }

        /// <summary>
        /// Checks if the given Date is a valid VDir Date.
        /// </summary>
        /// <param name="a_value">The value of the Date field in the wrapper contact.
        /// This can be null which is then valid as well.</param> 
        /// <returns>True if the Date value is valid. 
        /// It can be converted to a <see cref="DateTime"/>.</returns>
        private bool CheckDate(DateTime? a_value)
        {
            // allow null
            if (a_value.HasValue)
            {
                // The date is formatted with the invariant culture so the check does not depend on
                // the user's locale settings. A null date is accepted without parsing.
                var ret = VDCField<DateTime>.TryParse("test", 
                    a_value.Value.ToString(CultureInfo.InvariantCulture), 
                    out _);

                return ret;
            }

            return true;
        }

        #endregion


        #region INotifyPropertyChanged Members

        /// <summary>
        /// Invokes the PropertyChanged event with the given property name.
        /// </summary>
        /// <param name="a_name">The name of the property that has changed.</param>
        internal void OnPropertyChanged(string a_name)
        {
            try
            {
                // No lock needed as event is immutable
                var propertyChanged = PropertyChanged;
                propertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_name));
            }
            catch (Exception)
            {}
        }
        /// <summary>
        /// Is raised whenever a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
