/*
 * Builds UMAddInContact records from three sources: an Outlook contact, an Exchange directory
 * user, or a bare fax or mobile number. Text fields are normalised so that a missing value is
 * stored as an empty string rather than null. For Exchange users, fields that ExchangeUser does
 * not expose as properties are fetched in one PropertyAccessor call into a dictionary keyed by
 * property name, then read back from it. Each Create ends by putting the fax number into the fax
 * selection list and the mobile number into the SMS selection list, which is where
 * Get_Clean_Numbers reads numbers from.
 */
using AddInOutlookApp.UM.UMAddInContactData;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;

namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
    #region CreateUMAddInContactFromXYZ

    /// <summary>
    /// Creates <see cref="UMAddInContact"/> from contacts, Exchange users and numbers.
    /// </summary>
    static class CreateUMAddInContactFromXYZ
    {
        /// <summary>
        /// Create <see cref="UMAddInContact"/> from <see cref="ContactItem"/>.
        /// </summary>
        /// <param name="a_olContactItem"><see cref="ContactItem"/>.</param>
        /// <param name="a_umType"><see cref="UMType"/>.</param>
        /// <returns><see cref="UMAddInContact"/></returns>
        public static UMAddInContact Create(ContactItem a_olContactItem, UMType a_umType)
        {
            var umAddInContact = new UMAddInContact();

            umAddInContact.XPDB_Konto = GetValueSave(a_olContactItem.Account);
            // A birthday in year 4501 is stored as empty. Any other date becomes its short date
            // text in the current culture, so the stored format follows the machine's regional
            // settings.
            umAddInContact.XPDB_Geburtstag = a_olContactItem.Birthday.Year == 4501 ? string.Empty : GetValueSave(a_olContactItem.Birthday.ToShortDateString());
            umAddInContact.XPDB_Ort = GetValueSave(a_olContactItem.BusinessAddressCity);
            umAddInContact.XPDB_Ort_Privat = GetValueSave(a_olContactItem.HomeAddressCity);
            // The callback and car numbers fill the two extra phone slots; of all phone fields,
            // only the mobile number later reaches the SMS list.
            umAddInContact.XPDB_Rufnummer_Dienst = GetValueSave(a_olContactItem.BusinessTelephoneNumber);
            umAddInContact.XPDB_Rufnummer_Privat = GetValueSave(a_olContactItem.HomeTelephoneNumber);
            umAddInContact.XPDB_Rufnummer_Mobil = GetValueSave(a_olContactItem.MobileTelephoneNumber);
            umAddInContact.XPDB_Rufnummer_Weitere_1 = GetValueSave(a_olContactItem.CallbackTelephoneNumber);
            umAddInContact.XPDB_Rufnummer_Weitere_2 = GetValueSave(a_olContactItem.CarTelephoneNumber);
            umAddInContact.XPDB_Firma = GetValueSave(a_olContactItem.CompanyName);
            umAddInContact.XPDB_Land = GetValueSave(a_olContactItem.BusinessAddressCountry);
            umAddInContact.XPDB_Land_Privat = GetValueSave(a_olContactItem.HomeAddressCountry);
            umAddInContact.XPDB_Kundennummer = GetValueSave(a_olContactItem.CustomerID);
            umAddInContact.XPDB_Abteilung = GetValueSave(a_olContactItem.Department);
            // E-mail addresses pass through GetEMailSave, so an address whose type is set to
            // anything other than SMTP is stored as empty.
            umAddInContact.XPDB_EMail = GetEMailSave(a_olContactItem.Email1Address, a_olContactItem.Email1AddressType);
            umAddInContact.XPDB_EMail_Privat = GetEMailSave(a_olContactItem.Email2Address, a_olContactItem.Email2AddressType);
            umAddInContact.XPDB_EMail_Weitere = GetEMailSave(a_olContactItem.Email3Address, a_olContactItem.Email3AddressType);
            // Business, home and other fax numbers are all stored, but only the business fax is
            // added to the fax selection list below.
            umAddInContact.XPDB_Fax = GetValueSave(a_olContactItem.BusinessFaxNumber);
            umAddInContact.XPDB_Fax_Privat = GetValueSave(a_olContactItem.HomeFaxNumber);
            umAddInContact.XPDB_Fax_Weitere = GetValueSave(a_olContactItem.OtherFaxNumber);
            umAddInContact.XPDB_Vorname = GetValueSave(a_olContactItem.FirstName);
            umAddInContact.XPDB_Name = GetValueSave(a_olContactItem.LastName);
            // The whole item body is copied into the note field.
            umAddInContact.XPDB_Notiz = GetValueSave(a_olContactItem.Body);
            umAddInContact.XPDB_Position = GetValueSave(a_olContactItem.JobTitle);
            umAddInContact.XPDB_Anrede = GetValueSave(a_olContactItem.Title);
            umAddInContact.XPDB_Bundesland = GetValueSave(a_olContactItem.BusinessAddressState);
            umAddInContact.XPDB_Bundesland_Privat = GetValueSave(a_olContactItem.HomeAddressState);
            umAddInContact.XPDB_Straße = GetValueSave(a_olContactItem.BusinessAddressStreet);
            umAddInContact.XPDB_Straße_Privat = GetValueSave(a_olContactItem.HomeAddressStreet);
            umAddInContact.XPDB_Benutzerdef_1 = GetValueSave(a_olContactItem.User1);
            umAddInContact.XPDB_Benutzerdef_2 = GetValueSave(a_olContactItem.User2);
            umAddInContact.XPDB_Benutzerdef_3 = GetValueSave(a_olContactItem.User3);
            umAddInContact.XPDB_Benutzerdef_4 = GetValueSave(a_olContactItem.User4);
            umAddInContact.XPDB_Web_Seite = GetValueSave(a_olContactItem.WebPage);
            umAddInContact.XPDB_Plz = GetValueSave(a_olContactItem.BusinessAddressPostalCode);
            umAddInContact.XPDB_Plz_Privat = GetValueSave(a_olContactItem.HomeAddressPostalCode);

            // Only a non-empty business fax goes into XPSEL_FAXNrs, and only a non-empty mobile
            // number into XPSEL_SMSNrs. A contact with neither gets nothing added to either list,
            // so recipient assignment finds no numbers for it.
            if (!string.IsNullOrEmpty(umAddInContact.XPDB_Fax))
            {
                umAddInContact.OtherFields.XPSEL_FAXNrs.Add(umAddInContact.XPDB_Fax);
            }
            if (!string.IsNullOrEmpty(umAddInContact.XPDB_Rufnummer_Mobil))
            {
                umAddInContact.OtherFields.XPSEL_SMSNrs.Add(umAddInContact.XPDB_Rufnummer_Mobil);
            }

            return umAddInContact;
        }
        /// <summary>
        /// Create <see cref="UMAddInContact"/> from <see cref="ExchangeUser"/>.
        /// </summary>
        /// <param name="a_exchangeUser"><see cref="ExchangeUser"/>.</param>
        /// <param name="a_umType"><see cref="UMType"/></param>
        /// <returns><see cref="UMAddInContact"/></returns>
        public static UMAddInContact Create(ExchangeUser a_exchangeUser, UMType a_umType)
        {
            // Fields that ExchangeUser exposes directly are read first; the rest come from the
            // property dictionary below.
            var umAddInContact = new UMAddInContact();

            // Stores the directory entry ID in XPDB_ID, which the contact-item overload does not
            // set.
            umAddInContact.XPDB_ID = GetValueSave(a_exchangeUser.ID);
            umAddInContact.XPDB_Ort = GetValueSave(a_exchangeUser.City);
            umAddInContact.XPDB_Rufnummer_Dienst = GetValueSave(a_exchangeUser.BusinessTelephoneNumber);
            umAddInContact.XPDB_Rufnummer_Mobil = GetValueSave(a_exchangeUser.MobileTelephoneNumber);
            umAddInContact.XPDB_Firma = GetValueSave(a_exchangeUser.CompanyName);
            umAddInContact.XPDB_Abteilung = GetValueSave(a_exchangeUser.Department);
            umAddInContact.XPDB_Vorname = GetValueSave(a_exchangeUser.FirstName);
            umAddInContact.XPDB_Name = GetValueSave(a_exchangeUser.LastName);
            umAddInContact.XPDB_Position = GetValueSave(a_exchangeUser.JobTitle);
            umAddInContact.XPDB_Bundesland = GetValueSave(a_exchangeUser.StateOrProvince);
            umAddInContact.XPDB_Straße = GetValueSave(a_exchangeUser.StreetAddress);
            umAddInContact.XPDB_Plz = GetValueSave(a_exchangeUser.PostalCode);

            // Reads all extra properties in one call; if that call throws, the exception leaves
            // Create without a result.
            var mapiProp2Value = GetAvailableProperties(a_exchangeUser);
            // Each lookup key must be spelled exactly as in GetAvailableProperties; otherwise
            // GetValueSave returns an empty string without any error.
            umAddInContact.XPDB_Ort_Privat = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A59001F");
            umAddInContact.XPDB_Rufnummer_Privat = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A09001F");
            umAddInContact.XPDB_Land = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A26001F");
            umAddInContact.XPDB_Land_Privat = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A5A001F");
            // Unlike the Outlook contact path, e-mail values here skip the SMTP type check and are
            // stored as returned.
            umAddInContact.XPDB_EMail = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
            umAddInContact.XPDB_EMail_Privat = GetValueSave(mapiProp2Value, "urn:schemas:contacts:email2");
            umAddInContact.XPDB_EMail_Weitere = GetValueSave(mapiProp2Value, "urn:schemas:contacts:email3");
            umAddInContact.XPDB_Fax = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A23001F");
            umAddInContact.XPDB_Fax_Privat = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A24001F");
            umAddInContact.XPDB_Anrede = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A45001F");
            umAddInContact.XPDB_Bundesland_Privat = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A5C001F");
            umAddInContact.XPDB_Straße_Privat = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A5D001F");
            umAddInContact.XPDB_Web_Seite = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A51001F");
            umAddInContact.XPDB_Plz_Privat = GetValueSave(mapiProp2Value, "http://schemas.microsoft.com/mapi/proptag/0x3A5B001F");

            // Same selection-list rule as for Outlook contacts: the business fax goes to the fax
            // list and the mobile number to the SMS list.
            if (!string.IsNullOrEmpty(umAddInContact.XPDB_Fax))
            {
                umAddInContact.OtherFields.XPSEL_FAXNrs.Add(umAddInContact.XPDB_Fax);
            }
            if (!string.IsNullOrEmpty(umAddInContact.XPDB_Rufnummer_Mobil))
            {
                umAddInContact.OtherFields.XPSEL_SMSNrs.Add(umAddInContact.XPDB_Rufnummer_Mobil);
            }

            return umAddInContact;
        }
        /// <summary>
        /// Create <see cref="UMAddInContact"/> from a fax or mobile number.
        /// </summary>
        /// <param name="a_number">Fax or mobile number.</param>
        /// <param name="a_umType"><see cref="UMType"/></param>
        /// <returns><see cref="UMAddInContact"/></returns>
        public static UMAddInContact Create(string a_number, UMType a_umType)
        {
            // UMType.Fax fills only the fax list. Every other type fills the SMS list and also
            // sets the mobile field. No name fields are set, and an empty or null number gives a
            // contact with no numbers.
            var umAddInContact = new UMAddInContact();

            if (a_umType == UMType.Fax)
            {
                if (!string.IsNullOrEmpty(a_number))
                {
                    umAddInContact.OtherFields.XPSEL_FAXNrs.Add(a_number);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(a_number))
                {
                    umAddInContact.OtherFields.XPSEL_SMSNrs.Add(a_number);
                    umAddInContact.XPDB_Rufnummer_Mobil = a_number;
                }
            }

            return umAddInContact;
        }

        /// <summary>
        /// Requests fifteen properties by name and maps them back by position, because
        /// PropertyAccessor.GetProperties returns an array whose entries follow the order of the
        /// requested names. Adding, removing or reordering a name therefore requires changing the
        /// matching index below.
        /// </summary>
        private static Dictionary<string, string> GetAvailableProperties(ExchangeUser a_exchangeUser)
        {
            var props = new Dictionary<string, string>();

            var mapiProps = new List<string>()
            {
                "http://schemas.microsoft.com/mapi/proptag/0x3A59001F" // Ort privat
                ,"http://schemas.microsoft.com/mapi/proptag/0x3A09001F"  // Telefon privat
                ,"http://schemas.microsoft.com/mapi/proptag/0x3A26001F" // Land
                ,"http://schemas.microsoft.com/mapi/proptag/0x3A5A001F" // Land Privat
                ,"http://schemas.microsoft.com/mapi/proptag/0x39FE001E" // Mailadresse
                ,"urn:schemas:contacts:email2" // mail privat
                ,"urn:schemas:contacts:email3" // mail weitere
                ,"http://schemas.microsoft.com/mapi/proptag/0x3A23001F" // Fax
                ,"http://schemas.microsoft.com/mapi/proptag/0x3A24001F" // Fax privat
                ,"http://schemas.microsoft.com/mapi/proptag/0x3A45001F" // Anrede
                ,"http://schemas.microsoft.com/mapi/proptag/0x3A5C001F" // Bundesland Privat
                ,"http://schemas.microsoft.com/mapi/proptag/0x3A5D001F" // Straße Privat
                ,"http://schemas.microsoft.com/mapi/proptag/0x3A51001F" // Web Seite
                ,"http://schemas.microsoft.com/mapi/proptag/0x3A5B001F" // Plz Privat
                ,"http://schemas.microsoft.com/mapi/proptag/0x0E090102" // Geburtstag
            };

            // The returned object is cast to object[]; a result that is not an array would throw
            // InvalidCastException here.
            object[] olPropValues = (object[])a_exchangeUser.PropertyAccessor.GetProperties(mapiProps.ToArray());

            // A null entry becomes an empty string; any other value is stored as its ToString
            // text, including values that are not strings.
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A59001F", (olPropValues[0] == null ? string.Empty : olPropValues[0].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A09001F", (olPropValues[1] == null ? string.Empty : olPropValues[1].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A26001F", (olPropValues[2] == null ? string.Empty : olPropValues[2].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A5A001F", (olPropValues[3] == null ? string.Empty : olPropValues[3].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x39FE001E", (olPropValues[4] == null ? string.Empty : olPropValues[4].ToString()));
            props.Add("urn:schemas:contacts:email2", (olPropValues[5] == null ? string.Empty : olPropValues[5].ToString()));
            props.Add("urn:schemas:contacts:email3", (olPropValues[6] == null ? string.Empty : olPropValues[6].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A23001F", (olPropValues[7] == null ? string.Empty : olPropValues[7].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A24001F", (olPropValues[8] == null ? string.Empty : olPropValues[8].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A45001F", (olPropValues[9] == null ? string.Empty : olPropValues[9].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A5C001F", (olPropValues[10] == null ? string.Empty : olPropValues[10].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A5D001F", (olPropValues[11] == null ? string.Empty : olPropValues[11].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A51001F", (olPropValues[12] == null ? string.Empty : olPropValues[12].ToString()));
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x3A5B001F", (olPropValues[13] == null ? string.Empty : olPropValues[13].ToString()));
            // Dictionary.Add throws on a repeated key, so each name in the list must appear only
            // once.
            props.Add("http://schemas.microsoft.com/mapi/proptag/0x0E090102", (olPropValues[14] == null ? string.Empty : olPropValues[14].ToString()));

            return props;
        }
        /// <summary>
        /// Returns string.Empty for null or empty input and the value unchanged otherwise, so
        /// callers never store null.
        /// </summary>
        private static string GetValueSave(string a_value)
        {
            if (string.IsNullOrEmpty(a_value)) return string.Empty;

            return a_value;
        }
        /// <summary>
        /// A property missing from the dictionary yields an empty string, so an unknown name fails
        /// without any error.
        /// </summary>
        private static string GetValueSave(Dictionary<string, string> a_mapiProp2Value, string a_mapiProp)
        {
            if (!a_mapiProp2Value.ContainsKey(a_mapiProp)) return string.Empty;

            // A value whose text begins with "-214" is treated as missing and yields an empty
            // string; every other value, including an empty one, is returned as stored.
            if (a_mapiProp2Value[a_mapiProp].StartsWith("-214"))
            {
                return string.Empty;
            }

            return a_mapiProp2Value[a_mapiProp];
        }
        /// <summary>
        /// Example: ("x", "SMTP") returns "x" because the type comparison ignores case; ("x", "EX")
        /// returns empty; ("x", null) returns "x"; a null or empty address returns empty whatever
        /// the type.
        /// </summary>
        private static string GetEMailSave(string a_eMail, string a_eMailType)
        {
            if (string.IsNullOrEmpty(a_eMail)) return string.Empty;
            if (string.IsNullOrEmpty(a_eMailType)) return a_eMail;
            if (string.Compare(a_eMailType, "smtp", StringComparison.InvariantCultureIgnoreCase) != 0) return string.Empty;

            return a_eMail;
        }
    }
    #endregion
}
