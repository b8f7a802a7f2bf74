/*
 * Keeps a static registry of extra contact fields, currently one call-number field for voicemail,
 * and maps contact field names to short localized labels. The registry is filled once by a static
 * constructor and exposed read-only. The label lookup is an extension method that works on any
 * VDCField, including ones from this registry.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Internal;

namespace CALBEREL.XPhone.Model
{
    public static class XPContactFields
    {
        public const string xp_voicemailnumber = "xp_voicemailnumber";

        static readonly Dictionary<string, VDCField> m_fields;

        /// <summary>
        /// Runs once, before the first use of Fields. Every field is added first and only then has
        /// MakeExtensionsReadonly called, so a field added after that loop would stay unlocked.
        /// </summary>
        static XPContactFields()
        {
            m_fields = new Dictionary<string, VDCField>();
            m_fields.Add(xp_voicemailnumber, new VDCFieldCallNumber(xp_voicemailnumber));

            // ToList is needed because ForEach is a List method that dictionary Values lacks.
            m_fields.Values.ToList().ForEach(x => x.MakeExtensionsReadonly());
        }

        public static IReadOnlyDictionary<string, VDCField> Fields
        {
            // Hands out the live dictionary through a read-only interface rather than a copy.
            get { return m_fields; }
        }
    }

    public static class XPContactFieldsExtensions
    {
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static string GetShortDisplayName(this VDCField a_field)
        {
            if (a_field == null)
                return "";

            switch (a_field.Name)
            {
                case "telephoneNumber": return ResX.Ids_Number_Office;
                case "telephoneNumber2": return ResX.Ids_Number_HomeOffice;
                case "telephoneNumber3": return ResX.Ids_Number_Additional;
                case "homePhone": return ResX.Ids_Number_Private;
                case "mobile": return ResX.Ids_Number_Mobile;
                case "facsimileTelephoneNumber": return ResX.Ids_Contact_Fax;
                case "facsimileTelephoneNumber2": return ResX.Ids_Contact_FaxAdditional;
                case "mail": return ResX.Ids_Contact_Mail;
                case "mail2": return ResX.Ids_Contact_MailPrivate;
                case "mail3": return ResX.Ids_Contact_MailAdditional;
                case "l": return ResX.Ids_Contact_Location;
                case "streetAddress": return ResX.Ids_Contact_Street;
                case "postalCode": return ResX.Ids_Contact_PostalCode;
                case "co": return ResX.Ids_Contact_Country;
                // All four web address fields share one website label.
                case "contactUrl":
                case "url":
                case "contactUrl2":
                case "contactUrl3": return ResX.Ids_Contact_Website;
                case "xmppAddress": return ResX.Ids_Contact_XmppAddress;
                case "sipAddress": return ResX.Ids_Contact_SipAddress;
                case "displayName": return ResX.Ids_Contact_DisplayName;
                case "sn": return ResX.Ids_Contact_Name;
                case "givenName": return ResX.Ids_Contact_FirstName;
                case "salutation": return ResX.Ids_Contact_Salutation;
                case "title": return ResX.Ids_Contact_Title;
                case "personalTitle": return ResX.Ids_Contact_Position;
                case "company": return ResX.Ids_Contact_Company;
                case "department": return ResX.Ids_Contact_Department;
                case "birthdate": return ResX.Ids_Contact_DateOfBirth;
                case "notice": return ResX.Ids_Contact_Remark;

                // Unlisted names, such as xp_voicemailnumber, fall back to the field's own
                // DisplayName.
                default:
                    return a_field.DisplayName;
            }
        }
    }
}
