/*
 * Exposes a directory contact (VDCContact) to the dashboard library as a read-only contact
 * wrapper. GetString gets the calling member's name through [CallerMemberName] and translates it
 * with s_fieldMapping into a directory field name. It then reads that field from the wrapped
 * contact. An unmapped name or any exception becomes an empty string instead of an error, and
 * every write is refused with NotSupportedException. The contact is fixed at construction, given
 * either directly or as the base contact of an XPContact.
 */
using System;
using System.Collections.Generic;
using CALBEREL.XPhone.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.DashboardLibrary;
using System.Runtime.CompilerServices;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.ViewModel.Dashboard
{
    public class DashboardXPContactWrapper : CALBEREL.DashboardLibrary.DashboardContactWrapper
    {
        /// <summary>
        /// Source of every field read; it is set once in a constructor and never reassigned.
        /// Neither constructor checks it for null, so a null contact makes each GetString call
        /// throw inside its try block, log the error and return an empty string.
        /// </summary>
        private readonly VDCContact m_contact;

        public DashboardXPContactWrapper(VDCContact a_contact)
        {
            m_contact = a_contact;
        }

        /// <summary>
        /// Keeps the XPContact's BaseContact, not the XPContact itself. A null a_xpContact throws
        /// NullReferenceException here, before the wrapper exists.
        /// </summary>
        public DashboardXPContactWrapper(XPContact a_xpContact)
        {
            m_contact = a_xpContact.BaseContact;
        }

        /// <summary>
        /// When a member calls this without an argument, the compiler passes that member's name,
        /// which is the lookup key. The result comes in three steps: map the name, fetch the field,
        /// then read a URI field's raw value or convert any other field to string.
        /// </summary>
        protected override string GetString([CallerMemberName] String a_callerMember = "")
        {
            try
            {
                // A name missing from s_fieldMapping comes back as an empty string rather than
                // null.
                var vdirName = GetVDirFieldName(a_callerMember);

                // Checked before GetData so an unmapped name never reaches the contact as an empty
                // field name. For example, a caller named "Name" matches no key, because the keys
                // are upper case and compared exactly.
                if (String.IsNullOrEmpty(vdirName))
                {
                    return String.Empty;
                }

                var field = m_contact.GetData(vdirName);

                // Fields of type VDCFieldUri are read through RawValue instead of the generic
                // conversion below.
                var urlField = field as VDCFieldUri;
                if (urlField != null)
                {
                    return urlField.RawValue;
                }

                // The fallback passed is null, not String.Empty. This path can therefore yield
                // null, where the other paths yield an empty string.
                return field.TryGetValueOrDefault<string>((string)null);
            }
            catch (Exception ex)
            {
                // Any failure, including a null contact, is traced and swallowed, so a dashboard
                // read never throws to its caller.
                MasterViewModel.Instance.Logger.TRACE(ex);
            }

            // Reached only after an exception has been logged.
            return String.Empty;
        }

        protected override void SetString(string a_value = "", [CallerMemberName] String a_callerMember = "")
        {
            // Writes are rejected for every member, which keeps the wrapper read-only whatever the
            // base class expects.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the mapped directory field name, or an empty string when a_dashboardName has no
        /// entry. GetString relies on that empty string to skip the contact lookup.
        /// </summary>
        private string GetVDirFieldName(string a_dashboardName)
        {
            string vdirName;
            // TryGetValue uses the dictionary's default comparer, which is ordinal and
            // case-sensitive. A null key would throw ArgumentNullException here, which GetString
            // catches.
            if (!s_fieldMapping.TryGetValue(a_dashboardName, out vdirName))
            {
                return String.Empty;
            }

            return vdirName;
        }


        /// <summary>
        /// Translates dashboard member names (left) to directory field names (right). Example: a
        /// caller named CNOMOBILE reads the field "mobile", CITY1 reads "l" and USERDEF_7 reads
        /// "custom7". Keys must stay unique, because a duplicate makes this initializer throw when
        /// the class's static fields are first initialized. That would break every use of the
        /// wrapper. A new readable field needs an entry here, or it silently reads as empty.
        /// </summary>
        private static readonly Dictionary<string, string> s_fieldMapping = new Dictionary<string, string>
                                                                                {
                                                                                    { "DBAPPLICATION", "dbApplication" },
                                                                                    { "DBNATIVEID", "dbNativeId" },
                                                                                    { "DBPARENTID", "dbParentId" },
                                                                                    { "DBSERVER", "dbServer" },
                                                                                    { "DBAPPVERSION", "dbAppVersion" },
                                                                                    { "DBINSTANCE", "dbInstance" },
                                                                                    { "DBDATABASE", "dbDataBase" },
                                                                                    { "DBENTITYTYPE", "dbEntityType" },
                                                                                    { "ID", "entryID" },
                                                                                    { "NAME", "sn" },
                                                                                    { "FIRSTNAME", "givenName" },
                                                                                    { "TITLE", "title" },
                                                                                    { "SALUTATION", "salutation" },
                                                                                    { "CNOCOMPANY", "telephoneNumber" },
                                                                                    { "CNOPRIVATE", "homePhone" },
                                                                                    { "CNOMOBILE", "mobile" },
                                                                                    { "CNOMAIN", "telephoneNumber2" },
                                                                                    { "CNOOTHER", "telephoneNumber3" },
                                                                                    { "CNOFAX", "facsimileTelephoneNumber" },
                                                                                    { "CNOFAX2", "facsimileTelephoneNumber2" },
                                                                                    { "EMAIL1", "mail" },
                                                                                    { "EMAIL2", "mail2" },
                                                                                    { "EMAIL3", "mail3" },
                                                                                    { "WEB", "url" },
                                                                                    { "COMPANY", "company" },
                                                                                    { "COMPANY2", "company2" },
                                                                                    { "DEPARTMENT", "department" },
                                                                                    { "PRIVATE", "privatMark" },
                                                                                    { "STREET1", "streetAddress" },
                                                                                    { "ZIP1", "postalCode" },
                                                                                    { "CITY1", "l" },
                                                                                    { "COUNTRY1", "co" },
                                                                                    { "STREET2", "otherAddressStreet" },
                                                                                    { "ZIP2", "otherAddressPostalCode" },
                                                                                    { "CITY2", "otherAddressCity" },
                                                                                    { "COUNTRY2", "otherAddressCountry" },
                                                                                    { "BIRTHDAY", "birthdate" },
                                                                                    { "CUSTOMERNO", "customerID" },
                                                                                    { "POSITION", "personalTitle" },
                                                                                    { "NOTE", "notice" },
                                                                                    { "CATEGORY", "businessCategory" },
                                                                                    { "STATE1", "st" },
                                                                                    { "STATE2", "otherAddressState" },
                                                                                    { "USERDEF_1", "custom1" },
                                                                                    { "USERDEF_2", "custom2" },
                                                                                    { "USERDEF_3", "custom3" },
                                                                                    { "USERDEF_4", "custom4" },
                                                                                    { "USERDEF_5", "custom5" },
                                                                                    { "USERDEF_6", "custom6" },
                                                                                    { "USERDEF_7", "custom7" },
                                                                                    { "USERDEF_8", "custom8" },
                                                                                    { "USERDEF_9", "custom9" },
                                                                                    { "USERDEF_10", "custom10" },
                                                                                    { "USERDEF_11", "custom11" },
                                                                                    { "USERDEF_12", "custom12" },
                                                                                    { "USERDEF_13", "custom13" },
                                                                                    { "USERDEF_14", "custom14" },
                                                                                    { "USERDEF_15", "custom15" },
                                                                                    { "USERDEF_16", "custom16" },
                                                                                    { "USERDEF_17", "custom17" },
                                                                                    { "USERDEF_18", "custom18" },
                                                                                    { "USERDEF_19", "custom19" },
                                                                                    { "USERDEF_20", "custom20" },
                                                                                    { "DATASOURCE", "dataSource" },
                                                                                    { "RECORDINFO", "recordInfo" },
                                                                                    { "EDITINFO", "editInfo" },
                                                                                    { "DOCREF", "docref" },
                                                                                    { "ADAPTER", "adapter" },
                                                                                    { "VDIR", "vdir" },
                                                                                    { "DISTINGUISHEDNAME", "distinguishedName" },
                                                                                    { "ADAPTERCLASSIFICATION", "adapterClassification" },
                                                                                    { "PRIORITY", "priority" },
                                                                                    { "FUZZYMATCH", "fuzzyMatch" },
                                                                                    { "HASPHOTO", "hasPhoto" },
                                                                                    { "AGGREGATEDMATCH", "aggregatedMatch" },
                                                                                    { "ICONINDEX", "iconIndex" }
                                                                                };
    }
}
