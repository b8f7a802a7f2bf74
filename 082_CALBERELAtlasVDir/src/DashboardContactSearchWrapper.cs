/*
 * Presents a read-only list of VDC fields as a dashboard contact, so that a dashboard action can
 * read contact values from it. Each read comes in through GetString with the name of the calling
 * member. That name is translated through the static key map into a directory field name. The
 * first field with that name supplies the value. VDServerSearchClient builds one of these per add,
 * with a CREATENEWDATA field first, and passes it inside a DashboardContext to the "NewContact"
 * action. Writes are rejected, and any missing or failing lookup yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.DashboardLibrary;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// A wrapper class when we try to new contact
    /// </summary>
    public class DashboardContactSearchWrapper : DashboardContactWrapper
    {
        /// <summary>
        /// Fields are searched by name on every read, in list order; the list is stored as passed,
        /// with no null check.
        /// </summary>
        private readonly IReadOnlyList<VDCField> _fields;

        // Mapping von Dashboard Keys zu CALBERELSearchFields
        private static readonly Dictionary<string, string> s_fieldMapping = new Dictionary<string, string>
        {
            {"DBAPPLICATION", "dbApplication"},
            {"DBNATIVEID", "dbNativeId"},
            {"DBPARENTID", "dbParentId"},
            {"DBSERVER", "dbServer"},
            {"DBAPPVERSION", "dbAppVersion"},
            {"DBINSTANCE", "dbInstance"},
            {"DBDATABASE", "dbDataBase"},
            {"DBENTITYTYPE", "dbEntityType"},
            {"ID", "entryID"},
            {"NAME", "sn"},
            {"FIRSTNAME", "givenName"},
            {"TITLE", "title"},
            {"SALUTATION", "salutation"},
            {"CNOCOMPANY", "telephoneNumber"},
            {"CNOPRIVATE", "homePhone"},
            {"CNOMOBILE", "mobile"},
            {"CNOMAIN", "telephoneNumber2"},
            {"CNOOTHER", "telephoneNumber3"},
            {"CNOFAX", "facsimileTelephoneNumber"},
            {"CNOFAX2", "facsimileTelephoneNumber2"},
            {"EMAIL1", "mail"},
            {"EMAIL2", "mail2"},
            {"EMAIL3", "mail3"},
            {"WEB", "url"},
            {"COMPANY", "company"},
            {"COMPANY2", "company2"},
            {"DEPARTMENT", "department"},
            {"PRIVATE", "privatMark"},
            {"STREET1", "streetAddress"},
            {"ZIP1", "postalCode"},
            {"CITY1", "l"},
            {"COUNTRY1", "co"},
            {"STREET2", "otherAddressStreet"},
            {"ZIP2", "otherAddressPostalCode"},
            {"CITY2", "otherAddressCity"},
            {"COUNTRY2", "otherAddressCountry"},
            {"BIRTHDAY", "birthdate"},
            {"CUSTOMERNO", "customerID"},
            {"POSITION", "personalTitle"},
            {"NOTE", "notice"},
            {"CATEGORY", "businessCategory"},
            {"STATE1", "st"},
            {"STATE2", "otherAddressState"},
            {"USERDEF_1", "custom1"},
            {"USERDEF_2", "custom2"},
            {"USERDEF_3", "custom3"},
            {"USERDEF_4", "custom4"},
            {"USERDEF_5", "custom5"},
            {"USERDEF_6", "custom6"},
            {"USERDEF_7", "custom7"},
            {"USERDEF_8", "custom8"},
            {"USERDEF_9", "custom9"},
            {"USERDEF_10", "custom10"},
            {"USERDEF_11", "custom11"},
            {"USERDEF_12", "custom12"},
            {"USERDEF_13", "custom13"},
            {"USERDEF_14", "custom14"},
            {"USERDEF_15", "custom15"},
            {"USERDEF_16", "custom16"},
            {"USERDEF_17", "custom17"},
            {"USERDEF_18", "custom18"},
            {"USERDEF_19", "custom19"},
            {"USERDEF_20", "custom20"},
            {"DATASOURCE", "dataSource"},
            {"RECORDINFO", "recordInfo"},
            {"EDITINFO", "editInfo"},
            {"DOCREF", "docref"},
            {"ADAPTER", "adapter"},
            {"VDIR", "vdir"},
            {"DISTINGUISHEDNAME", "distinguishedName"},
            {"ADAPTERCLASSIFICATION", "adapterClassification"},
            {"PRIORITY", "priority"},
            {"FUZZYMATCH", "fuzzyMatch"},
            {"HASPHOTO", "hasPhoto"},
            {"AGGREGATEDMATCH", "aggregatedMatch"},
            {"ICONINDEX", "iconIndex"},
            {"CREATENEWDATA", "CREATENEWDATA"},
        };

        /// <summary>
        /// A null list is not rejected here; the first read then throws inside GetString's try and
        /// returns an empty string.
        /// </summary>
        public DashboardContactSearchWrapper(IReadOnlyList<VDCField> a_fields)
        {
            _fields = a_fields;
        }

        /// <summary>
        /// CallerMemberName fills a_callerMember with the name of the calling member. For example,
        /// a caller named "CITY1" maps to "l", and the value of the first field named "l" is
        /// returned. Map keys are compared case-sensitively by the default dictionary comparer, so
        /// "City1" would find nothing.
        /// </summary>
        protected override string GetString([CallerMemberName] string a_callerMember = "")
        {
            try
            {
                var dbaKey = GetVDirFieldName(a_callerMember);
                // A member name with no entry in the map gives an empty string without touching
                // the field list.
                if (string.IsNullOrEmpty(dbaKey)) return string.Empty;

                // find the value for the mapped name
                var sValue = _fields.FirstOrDefault(f => f.Name == dbaKey);
                // No field with the mapped name gives an empty string; with duplicate names,
                // FirstOrDefault makes the earliest field win.
                if (sValue == null) return string.Empty;

                // Call-number fields yield their Number, and all other fields go through
                // TryGetValueOrDefault with a null default, so this method can return null as well
                // as empty.
                string sResult = string.Empty;

                // get the string we have
                if (sValue is VDCFieldCallNumber callNumber)
                    sResult = callNumber.Value.Number;
                else
                    sResult = sValue.TryGetValueOrDefault<string>((string)null);

                // return the result - use it
                return sResult;
            }
            catch (Exception)
            {
                // ok -whatever 
            }
            // Reached only after an exception in the lookup, which is swallowed without logging.
            return string.Empty;
        }

        /// <summary>
        /// Every setter call on this wrapper throws NotSupportedException, so an action that writes
        /// back to the contact fails.
        /// </summary>
        protected override void SetString(
            string a_value = "", [CallerMemberName] string a_callerMember = "")
        {
            // not valid - should not happen - if we have a search, then no edit should take place
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the mapped directory field name, or an empty string when the dashboard key is
        /// unknown; "CREATENEWDATA" maps to itself, so it matches the field that
        /// VDServerSearchClient adds under that exact name.
        /// </summary>
        private string GetVDirFieldName(string a_dashboardName)
        {
            if (!s_fieldMapping.TryGetValue(a_dashboardName, out var vdcFieldName))
                // string.empty is the acknowledge - that we have no info
                return string.Empty;

            // return what we found
            return vdcFieldName;
        }
    }
}
