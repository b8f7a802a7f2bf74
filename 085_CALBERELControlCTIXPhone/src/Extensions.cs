/*
 * Turns contact records into XML text for the phone client. One method builds a Context document
 * with a ShowHits marker followed by one Contact element per contact. Another builds a search
 * request from the first contact's first e-mail address. ToXElement is the shared step that maps
 * each contact field onto a child element, and ToXPhoneXML calls it once per non-null contact, in
 * input order. Nothing is kept between calls; each method works only on the sequence it receives.
 */
using CALBEREL.Component.contracts.ControlCTI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CALBEREL.ControlCTI.XPhone
{
    internal static class Extensions
    {
        /// <summary>
        /// Produces Context with an empty ShowHits element first, then the contacts, written out
        /// with XElement.ToString, which indents the output. An empty sequence still yields the
        /// Context and ShowHits pair, and null entries are skipped rather than written as empty
        /// Contact elements.
        /// </summary>
        public static string ToXPhoneXML(this IEnumerable<ContactCTI> a_contacts)
        {
            var doc = new XElement("Context",
                    new XElement("ShowHits")
                    );
            // ToList materializes the sequence so it is walked a single time; a null sequence
            // throws here.
            a_contacts.ToList().ForEach(cnt => {
                if (cnt != null) {
                    doc.Add(cnt.ToXElement());
                }
            });
            return doc.ToString();
        }

        /// <summary>
        /// Only the first contact is used and any others are ignored. The e-mail value is placed
        /// into the text by string interpolation, so this result is built without XElement.
        /// </summary>
        public static string ToXPhoneXMLSearch(this IEnumerable<ContactCTI> a_contacts)
        {
            var ret = string.Empty;
            // An empty sequence gives an empty string rather than a Context element, so callers
            // must treat empty text as no search.
            if (a_contacts.Count() <= 0) {
                return ret;
            }
            ret = $"<Context><Search><EMail>{a_contacts.ElementAt(0).EMAIL1}</EMail></Search></Context>";
            return ret;
        }

        /// <summary>
        /// Each field that is neither null nor empty becomes one child element, in the fixed order
        /// of the checks below, so element order does not follow the field names alphabetically.
        /// For example, a contact with only NAME "Example" and CNO3 "0170" gives Contact holding
        /// Mobile_number 0170 followed by Name Example, because CNO3 is checked first. A contact
        /// with no filled fields gives an empty Contact element. Values are passed to XElement as
        /// content, so it escapes them on output.
        /// </summary>
        internal static XElement ToXElement(this ContactCTI a_contact)
        {
            var ret = new XElement("Contact");

            if (!string.IsNullOrEmpty(a_contact.ACCOUNT))
                ret.Add(new XElement("Account", a_contact.ACCOUNT));
            if (!string.IsNullOrEmpty(a_contact.BIRTHDATE))
                ret.Add(new XElement("Date_of_birth", a_contact.BIRTHDATE));
            if (!string.IsNullOrEmpty(a_contact.CATEGORY))
                ret.Add(new XElement("Category", a_contact.CATEGORY));
            if (!string.IsNullOrEmpty(a_contact.CITY1))
                ret.Add(new XElement("City", a_contact.CITY1));
            if (!string.IsNullOrEmpty(a_contact.CITY2))
                ret.Add(new XElement("City_x0028_private_x0029_", a_contact.CITY2));
            if (!string.IsNullOrEmpty(a_contact.CNO1))
                ret.Add(new XElement("Office_number", a_contact.CNO1));
            if (!string.IsNullOrEmpty(a_contact.CNO2))
                ret.Add(new XElement("Private_number", a_contact.CNO2));
            if (!string.IsNullOrEmpty(a_contact.CNO3))
                ret.Add(new XElement("Mobile_number", a_contact.CNO3));
            if (!string.IsNullOrEmpty(a_contact.CNO4))
                ret.Add(new XElement("Other_number_1", a_contact.CNO4));
            if (!string.IsNullOrEmpty(a_contact.CNO5))
                ret.Add(new XElement("Other_number_2", a_contact.CNO5));
            if (!string.IsNullOrEmpty(a_contact.COMPANY))
                ret.Add(new XElement("Company", a_contact.COMPANY));
            if (!string.IsNullOrEmpty(a_contact.COUNTRY1))
                ret.Add(new XElement("Country", a_contact.COUNTRY1));
            if (!string.IsNullOrEmpty(a_contact.COUNTRY2))
                ret.Add(new XElement("Country_x0028_private_x0029_", a_contact.COUNTRY2));
            if (!string.IsNullOrEmpty(a_contact.CUSTOMERNO))
                ret.Add(new XElement("Customer_ID", a_contact.CUSTOMERNO));
            if (!string.IsNullOrEmpty(a_contact.DEPARTMENT))
                ret.Add(new XElement("Department", a_contact.DEPARTMENT));
            if (!string.IsNullOrEmpty(a_contact.EMAIL1))
                ret.Add(new XElement("E-Mail", a_contact.EMAIL1));
            if (!string.IsNullOrEmpty(a_contact.EMAIL2))
                ret.Add(new XElement("E-mail_x0028_private_0x0029_", a_contact.EMAIL2));
            if (!string.IsNullOrEmpty(a_contact.EMAIL3))
                ret.Add(new XElement("E-Mail_0x0028_others_0x0029_", a_contact.EMAIL3));
            if (!string.IsNullOrEmpty(a_contact.FAX1))
                ret.Add(new XElement("Fax", a_contact.FAX1));
            if (!string.IsNullOrEmpty(a_contact.FAX2))
                ret.Add(new XElement("Fax_0x0028_private_0x0029_", a_contact.FAX2));
            if (!string.IsNullOrEmpty(a_contact.FIRSTNAME))
                ret.Add(new XElement("Firstname", a_contact.FIRSTNAME));
            if (!string.IsNullOrEmpty(a_contact.NAME))
                ret.Add(new XElement("Name", a_contact.NAME));
            if (!string.IsNullOrEmpty(a_contact.NOTE))
                ret.Add(new XElement("Note", a_contact.NOTE));
            if (!string.IsNullOrEmpty(a_contact.POSITION))
                ret.Add(new XElement("Position", a_contact.POSITION));
            if (!string.IsNullOrEmpty(a_contact.SALUTATION))
                ret.Add(new XElement("Salutation", a_contact.SALUTATION));
            if (!string.IsNullOrEmpty(a_contact.STATE1))
                ret.Add(new XElement("State", a_contact.STATE1));
            if (!string.IsNullOrEmpty(a_contact.STATE2))
                ret.Add(new XElement("State_0x0028_private_0x0029_", a_contact.STATE2));
            if (!string.IsNullOrEmpty(a_contact.STREET1))
                ret.Add(new XElement("Street", a_contact.STREET1));
            if (!string.IsNullOrEmpty(a_contact.STREET2))
                ret.Add(new XElement("Street_0x0028_private_0x0029_", a_contact.STREET2));
            if (!string.IsNullOrEmpty(a_contact.USER1))
                ret.Add(new XElement("User_Field_1", a_contact.USER1));
            if (!string.IsNullOrEmpty(a_contact.USER2))
                ret.Add(new XElement("User_Field_2", a_contact.USER2));
            if (!string.IsNullOrEmpty(a_contact.USER3))
                ret.Add(new XElement("User_Field_3", a_contact.USER3));
            if (!string.IsNullOrEmpty(a_contact.USER4))
                ret.Add(new XElement("User_Field_4", a_contact.USER4));
            if (!string.IsNullOrEmpty(a_contact.WEB))
                ret.Add(new XElement("Web_site", a_contact.WEB));
            if (!string.IsNullOrEmpty(a_contact.ZIP1))
                ret.Add(new XElement("Zip", a_contact.ZIP1));
            if (!string.IsNullOrEmpty(a_contact.ZIP2))
                ret.Add(new XElement("Zip_0x0028_private_0x0029_", a_contact.ZIP2));
            // DATASOURCE and ID are added last, after all the display fields.
            if (!string.IsNullOrEmpty(a_contact.DATASOURCE))
                ret.Add(new XElement("DATASOURCE", a_contact.DATASOURCE));
            if (!string.IsNullOrEmpty(a_contact.ID))
                ret.Add(new XElement("ID", a_contact.ID));
            return ret;
        }

    }
}
