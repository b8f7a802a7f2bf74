/*
 * Static two-way lookup between schema attribute names and table column names. The static
 * constructor fills the forward dictionary once from a fixed list, then builds the reverse
 * dictionary by swapping each pair, so both directions hold the same pairs. Both lookups use the
 * default case-sensitive string comparer and return null when a name is not in the table. A null
 * argument makes TryGetValue throw ArgumentNullException.
 */
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
	public static class FieldMapper
	{
		/// <summary>
		/// Example: "sn" gives "NAME", while "SN" or an unknown name gives null.
		/// </summary>
		public static string SchemaIdToTableColumn(string a_schemaId)
			{
			if (ms_schema2Table.TryGetValue(a_schemaId, out string ret))
				return ret;
			return null;
			}

		/// <summary>
		/// Inverse of SchemaIdToTableColumn: "NAME" gives "sn" and "POSITION" gives
		/// "personalTitle"; a lower-case "name" gives null.
		/// </summary>
		public static string TableColumnToSchemaId(string a_tableColumn)
			{
			if (ms_table2Schema.TryGetValue(a_tableColumn, out string ret))
				return ret;
			return null;
			}

		/// <summary>
		/// Runs once before the first use of either lookup; an exception here, such as a duplicate
		/// key from Add, would make the type unusable through a TypeInitializationException.
		/// </summary>
		static FieldMapper()
			{
			// Both dictionaries must exist before the Add calls below and the reverse pass at the
			// end.
			ms_schema2Table = new Dictionary<string, string>();
			ms_table2Schema = new Dictionary<string, string>();

			// Every key and every column name in this list must be unique: the forward Add throws
			// on a repeated schema name and the reverse Add further down throws on a repeated
			// column name.
			ms_schema2Table.Add("company",                            "COMPANY");
			ms_schema2Table.Add("company2",                           "COMPANY2");
			ms_schema2Table.Add("department",                         "DEPARTMENT");
			ms_schema2Table.Add("givenName",                          "FIRSTNAME");
			ms_schema2Table.Add("sn",                                 "NAME");
			ms_schema2Table.Add("title",                              "TITLE");
			ms_schema2Table.Add("personalTitle",                      "POSITION");
			ms_schema2Table.Add("salutation",                         "SALUTATION");
			ms_schema2Table.Add("customerID",                         "CUSTOMERNO");
			ms_schema2Table.Add("displayName",                        "DISPLAYNAME");
			// Short schema names such as "l", "co" and "st" are matched exactly as written; the
			// columns ending in 1 pair with these names and the columns ending in 2 with the
			// privateAddress names below.
			ms_schema2Table.Add("l",                                  "CITY1");
			ms_schema2Table.Add("streetAddress",                      "STREET1");
			ms_schema2Table.Add("postalCode",                         "ZIP1");
			ms_schema2Table.Add("co",                                 "COUNTRY1");
			ms_schema2Table.Add("st",                                 "STATE1");
			ms_schema2Table.Add("privateAddressCity",                 "CITY2");
			ms_schema2Table.Add("privateAddressStreet",               "STREET2");
			ms_schema2Table.Add("privateAddressPostalCode",           "ZIP2");
			ms_schema2Table.Add("privateAddressCountry",              "COUNTRY2");
			ms_schema2Table.Add("privateAddressState",                "STATE2");
			// Phone attributes map to CNO-prefixed columns; a new phone attribute needs its own
			// unique column name.
			ms_schema2Table.Add("telephoneNumber",                    "CNOCOMPANY");
			ms_schema2Table.Add("mobile",                             "CNOMOBILE");
			ms_schema2Table.Add("homePhone",                          "CNOPRIVATE");
			ms_schema2Table.Add("telephoneNumber2",                   "CNOMAIN");
			ms_schema2Table.Add("telephoneNumber3",                   "CNOOTHER");
			ms_schema2Table.Add("facsimileTelephoneNumber",           "CNOFAX");
			ms_schema2Table.Add("facsimileTelephoneNumber2",          "CNOFAX2");
			ms_schema2Table.Add("mail",                               "EMAIL1");
			ms_schema2Table.Add("mail2",                              "EMAIL2");
			ms_schema2Table.Add("mail3",                              "EMAIL3");
			ms_schema2Table.Add("url",                                "WEB");
			ms_schema2Table.Add("birthdate",                          "BIRTHDAY");
			ms_schema2Table.Add("businessCategory",                   "CATEGORY");
			ms_schema2Table.Add("notice",                             "NOTE");
			// custom1 to custom20 map one to one onto USERDEF_1 to USERDEF_20 by number.
			ms_schema2Table.Add("custom1",                            "USERDEF_1");
			ms_schema2Table.Add("custom2",                            "USERDEF_2");
			ms_schema2Table.Add("custom3",                            "USERDEF_3");
			ms_schema2Table.Add("custom4",                            "USERDEF_4");
			ms_schema2Table.Add("custom5",                            "USERDEF_5");
			ms_schema2Table.Add("custom6",                            "USERDEF_6");
			ms_schema2Table.Add("custom7",                            "USERDEF_7");
			ms_schema2Table.Add("custom8",                            "USERDEF_8");
			ms_schema2Table.Add("custom9",                            "USERDEF_9");
			ms_schema2Table.Add("custom10",                           "USERDEF_10");
			ms_schema2Table.Add("custom11",                           "USERDEF_11");
			ms_schema2Table.Add("custom12",                           "USERDEF_12");
			ms_schema2Table.Add("custom13",                           "USERDEF_13");
			ms_schema2Table.Add("custom14",                           "USERDEF_14");
			ms_schema2Table.Add("custom15",                           "USERDEF_15");
			ms_schema2Table.Add("custom16",                           "USERDEF_16");
			ms_schema2Table.Add("custom17",                           "USERDEF_17");
			ms_schema2Table.Add("custom18",                           "USERDEF_18");
			ms_schema2Table.Add("custom19",                           "USERDEF_19");
			ms_schema2Table.Add("custom20",                           "USERDEF_20");
			ms_schema2Table.Add("adapterClassification",              "ADAPTERCLASSIFICATION");
			ms_schema2Table.Add("priority",                           "PRIORITY");
			ms_schema2Table.Add("fuzzyMatch",                         "FUZZYMATCH");
			ms_schema2Table.Add("aggregatedMatch",                    "AGGREGATEDMATCH");
			ms_schema2Table.Add("iconIndex",                          "ICONINDEX");
			ms_schema2Table.Add("hasPhoto",                           "HASPHOTO");
			ms_schema2Table.Add("jpegPhoto",                          "JPEGPHOTO");
			// entryID maps to the plain ID column, so TableColumnToSchemaId("ID") returns
			// "entryID".
			ms_schema2Table.Add("entryID",                            "ID");
			ms_schema2Table.Add("editInfo",                           "EDITINFO");
			ms_schema2Table.Add("recordInfo",                         "RECORDINFO");
			ms_schema2Table.Add("dataSource",                         "DATASOURCE");
			ms_schema2Table.Add("adapter",                            "ADAPTER");
			ms_schema2Table.Add("adapterDisplayName",                 "ADAPTERDISPLAYNAME");
			ms_schema2Table.Add("adapterType",                        "ADAPTERTYPE");
			ms_schema2Table.Add("adapterId",                          "ADAPTERID");
			ms_schema2Table.Add("docref",                             "DOCREF");
			ms_schema2Table.Add("distinguishedName",                  "DISTINGUISHEDNAME");
			ms_schema2Table.Add("vdir",                               "VDIR");

			ms_schema2Table.Add("dbAppVersion",                       "DBAPPVERSION");
			ms_schema2Table.Add("dbApplication",                      "DBAPPLICATION");
			ms_schema2Table.Add("dbDataBase",                         "DBDATABASE");
			ms_schema2Table.Add("dbEntityType",                       "DBENTITYTYPE");
			ms_schema2Table.Add("dbInstance",                         "DBINSTANCE");
			ms_schema2Table.Add("dbNativeId",                         "DBNATIVEID");
			ms_schema2Table.Add("dbParentId",                         "DBPARENTID");
			ms_schema2Table.Add("dbServer",                           "DBSERVER");
            // Key and value differ only in case here ("intuserguid" and "INTUSERGUID"), so each
            // lookup needs its own spelling.
            ms_schema2Table.Add("intuserguid",                        "INTUSERGUID");
			
			// The reverse table is built from the finished forward table, so any pair added above
			// is available in both directions; a pair added to ms_table2Schema alone would not be.
			foreach(KeyValuePair<string, string> kv in ms_schema2Table)
				ms_table2Schema.Add(kv.Value, kv.Key);
			}

		/// <summary>
		/// Keyed by schema attribute name; written only in the static constructor and read
		/// afterward.
		/// </summary>
		static Dictionary<string, string> ms_schema2Table;
		/// <summary>
		/// Keyed by table column name, holding the same pairs as ms_schema2Table with key and value
		/// swapped.
		/// </summary>
		static Dictionary<string, string> ms_table2Schema;
		}
}
