using System.Data;
using System.Linq;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Definitions shared by the VDir client export and its users.
    /// </summary>
    public static class VDirCltDefines
    {
        /// <summary>
        /// The table columns of an application link (XPS endpoint) query result.
        /// </summary>
        public static class AppLinkColumns
        {
            private const string Photo = "JPEGPHOTO";

            private static readonly string[] s_all =
            {
                "COMPANY", "COMPANY2", "DEPARTMENT", "FIRSTNAME", "NAME", "TITLE", "POSITION", "SALUTATION", "CUSTOMERNO", "DISPLAYNAME",
                "CITY1", "STREET1", "ZIP1", "COUNTRY1", "STATE1", "CITY2", "STREET2", "ZIP2", "COUNTRY2", "STATE2",
                "CNOCOMPANY", "CNOMOBILE", "CNOPRIVATE", "CNOMAIN", "CNOOTHER", "CNOFAX", "CNOFAX2", "EMAIL1", "EMAIL2", "EMAIL3",
                "WEB", "BIRTHDAY", "CATEGORY", "NOTE",
                "USERDEF_1", "USERDEF_2", "USERDEF_3", "USERDEF_4", "USERDEF_5", "USERDEF_6", "USERDEF_7", "USERDEF_8", "USERDEF_9", "USERDEF_10",
                "USERDEF_11", "USERDEF_12", "USERDEF_13", "USERDEF_14", "USERDEF_15", "USERDEF_16", "USERDEF_17", "USERDEF_18", "USERDEF_19", "USERDEF_20",
                "ADAPTERCLASSIFICATION", "PRIORITY", "FUZZYMATCH", "AGGREGATEDMATCH", "ICONINDEX", "HASPHOTO", Photo, "ID", "EDITINFO", "RECORDINFO",
                "DATASOURCE", "ADAPTER", "ADAPTERDISPLAYNAME", "ADAPTERTYPE", "ADAPTERID", "DOCREF", "DISTINGUISHEDNAME", "VDIR",
                "DBAPPVERSION", "DBAPPLICATION", "DBDATABASE", "DBENTITYTYPE", "DBINSTANCE", "DBNATIVEID", "DBPARENTID", "DBSERVER", "INTUSERGUID"
            };

            /// <summary>
            /// All columns.
            /// </summary>
            public static string[] GetArrayAll()
            {
                return (string[])s_all.Clone();
            }

            /// <summary>
            /// The columns of a result list: all but the photo.
            /// </summary>
            public static string[] GetArrayCommon()
            {
                return s_all.Where(c => c != Photo).ToArray();
            }

            /// <summary>
            /// An empty result table with all columns.
            /// </summary>
            public static DataTable CreateTable()
            {
                var table = new DataTable();
                foreach (var column in s_all)
                    table.Columns.Add(column, typeof(string));
                return table;
            }
        }
    }
}
