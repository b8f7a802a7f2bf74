/*
 * A read-only contact view that answers property reads from the list of VDCField values it was
 * built with. When GetString is called without an argument, CallerMemberName supplies the calling
 * member's name. That name is translated through the static mapping table into a directory field
 * name, and the first field in the list with that exact name supplies the returned string. An
 * unmapped name, an absent field or any exception during the lookup all produce an empty string.
 * Every write through SetString throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.DashboardLibrary;
using System.Runtime.CompilerServices;

namespace CALBEREL.Atlas.VDir.VDClientSearch
{
    internal class DashboardContactSearchWrapper : DashboardContactWrapper
    {
        /// <summary>
        /// Searched linearly on every read. The constructor keeps the reference it is given, so
        /// later changes to that list are visible to later reads.
        /// </summary>
        private readonly IReadOnlyList<VDCField> _fields;

        public DashboardContactSearchWrapper(IReadOnlyList<VDCField> a_fields)
        {
            _fields = a_fields;
        }

        /// <summary>
        /// The member name selects the field: a caller named "FIRSTNAME" maps to "givenName", and
        /// the value of the field named "givenName" is returned.
        /// </summary>
        protected override string GetString([CallerMemberName] string a_callerMember = "")
        {
            try
            {
                string vdcFieldName = GetVDirFieldName(a_callerMember);
                // Names missing from the mapping table stop here, before the field list is
                // searched.
                if (string.IsNullOrEmpty(vdcFieldName))
                {
                    return string.Empty;
                }

                // The comparison is ordinal and case-sensitive. If several fields share a name,
                // only the first one in list order is ever read.
                VDCField field = _fields.FirstOrDefault(f => f.Name == vdcFieldName);
                if (field == null)
                {
                    return string.Empty;
                }

                // Call-number fields hold a structured value, so only its Number text is returned.
                // If Value is null, the exception is swallowed below and the result is empty.
                if (field is VDCFieldCallNumber callNumField)
                {
                    return callNumField.Value.Number;
                }
                return field.TryGetValueOrDefault<string>();
            }
            catch (Exception)
            {
            }
            // Reached only when an exception was caught, so callers cannot tell a failed lookup
            // from a genuinely empty value.
            return string.Empty;
        }

        protected override void SetString(string a_value = "",[CallerMemberName] string a_callerMember = "")
        {
            // Any setter routed through here fails, so instances of this wrapper can only be read.
            throw new NotSupportedException();
        }

        private string GetVDirFieldName(string a_dashboardName)
        {
            string ret;
            // The dictionary uses the default comparer, so keys match case-sensitively and
            // "FirstName" would not find "FIRSTNAME". A null name throws here, and GetString turns
            // that into an empty string.
            if (!s_fieldMapping.TryGetValue(a_dashboardName, out ret))
            {
                return string.Empty;
            }
            return ret;
        }

        /// <summary>
        /// Keys are the dashboard member names passed in by GetString, and values are directory
        /// field names. The initializer calls Add, so a repeated key would throw when the type is
        /// first used.
        /// </summary>
        private static readonly Dictionary<string, string> s_fieldMapping = new Dictionary<string, string>
        {
            {"DBAPPLICATION",               "dbApplication"},
            {"DBNATIVEID",                  "dbNativeId"},
            {"DBPARENTID",                  "dbParentId"},
            {"DBSERVER",                    "dbServer"},
            {"DBAPPVERSION",                "dbAppVersion"},
            {"DBINSTANCE",                  "dbInstance"},
            {"DBDATABASE",                  "dbDataBase"},
            {"DBENTITYTYPE",                "dbEntityType"},
            {"ID",                          "entryID"},
            {"NAME",                        "sn"},
            {"FIRSTNAME",                   "givenName"},
            {"TITLE",                       "title"},
            {"SALUTATION",                  "salutation"},
            {"CNOCOMPANY",                  "telephoneNumber"},
            {"CNOPRIVATE",                  "homePhone"},
            {"CNOMOBILE",                   "mobile"},
            {"CNOMAIN",                     "telephoneNumber2"},
            {"CNOOTHER",                    "telephoneNumber3"},
            {"CNOFAX",                      "facsimileTelephoneNumber"},
            {"CNOFAX2",                     "facsimileTelephoneNumber2"},
            {"EMAIL1",                      "mail"},
            {"EMAIL2",                      "mail2"},
            {"EMAIL3",                      "mail3"},
            {"WEB",                         "url"},
            {"COMPANY",                     "company"},
            {"COMPANY2",                    "company2"},
            {"DEPARTMENT",                  "department"},
            {"PRIVATE",                     "privatMark"},
            {"STREET1",                     "streetAddress"},
            {"ZIP1",                        "postalCode"},
            {"CITY1",                       "l"},
            {"COUNTRY1",                    "co"},
            {"STREET2",                     "otherAddressStreet"},
            {"ZIP2",                        "otherAddressPostalCode"},
            {"CITY2",                       "otherAddressCity"},
            {"COUNTRY2",                    "otherAddressCountry"},
            {"BIRTHDAY",                    "birthdate"},
            {"CUSTOMERNO",                  "customerID"},
            {"POSITION",                    "personalTitle"},
            {"NOTE",                        "notice"},
            {"CATEGORY",                    "businessCategory"},
            {"STATE1",                      "st"},
            {"STATE2",                      "otherAddressState"},
            {"USERDEF_1",                   "custom1"},
            {"USERDEF_2",                   "custom2"},
            {"USERDEF_3",                   "custom3"},
            {"USERDEF_4",                   "custom4"},
            {"USERDEF_5",                   "custom5"},
            {"USERDEF_6",                   "custom6"},
            {"USERDEF_7",                   "custom7"},
            {"USERDEF_8",                   "custom8"},
            {"USERDEF_9",                   "custom9"},
            {"USERDEF_10",                  "custom10"},
            {"USERDEF_11",                  "custom11"},
            {"USERDEF_12",                  "custom12"},
            {"USERDEF_13",                  "custom13"},
            {"USERDEF_14",                  "custom14"},
            {"USERDEF_15",                  "custom15"},
            {"USERDEF_16",                  "custom16"},
            {"USERDEF_17",                  "custom17"},
            {"USERDEF_18",                  "custom18"},
            {"USERDEF_19",                  "custom19"},
            {"USERDEF_20",                  "custom20"},
            {"DATASOURCE",                  "dataSource"},
            {"RECORDINFO",                  "recordInfo"},
            {"EDITINFO",                    "editInfo"},
            {"DOCREF",                      "docref"},
            {"ADAPTER",                     "adapter"},
            {"VDIR",                        "vdir"},
            {"DISTINGUISHEDNAME",           "distinguishedName"},
            {"ADAPTERCLASSIFICATION",       "adapterClassification"},
            {"PRIORITY",                    "priority"},
            {"FUZZYMATCH",                  "fuzzyMatch"},
            {"HASPHOTO",                    "hasPhoto"},
            {"AGGREGATEDMATCH",             "aggregatedMatch"},
            {"ICONINDEX",                   "iconIndex"},
            {"CREATENEWDATA",               "CREATENEWDATA" }
        };
    }
}
