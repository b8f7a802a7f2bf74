using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Factory class to handle coding issues of ExtendedSettings DataSet
    /// (CALBEREL.ServiceHost.*.xsd) easier
    /// </summary>
    public static class ATExtendedSettingsFactory
    {
        #region Constants

        /// <summary>
        /// Both ConvertExtendedSettings(DataSet, string) and UpdateExtendedSettingsInfo look tables
        /// up by these names, so renaming a table breaks those lookups.
        /// </summary>
        public const string TABLE_EXTENDEDSETTINGS = "ExtendedSettings";

        /// <summary>
        /// The name and value columns are read by position, not by header, because their headers
        /// come from localized resources. They must stay at positions 4 and 5 in
        /// CreateDataTableExtendedSettings.
        /// </summary>
        public const int TABLE_EXTENDEDSETTINGS_COLUMNINDEX_NAME = 4;

        public const int TABLE_EXTENDEDSETTINGS_COLUMNINDEX_VALUE = 5;

        public const string TABLE_EXTENDEDSETTINGSINFO  = "ExtendedSettingsInfo";

        #endregion

        #region Static Methods

        /// <summary>
        /// Converts a given ExtendedSettings DataSet to a string value
        /// </summary>
        /// <param name="dataSet">DataSet to convert</param>
        /// <returns>Serialized/Converted string represenation of <paramref name="dataSet"/></returns>
        public static string ConvertExtendedSettings(DataSet dataSet)
        {
            if (dataSet == null) return null;

            using (MemoryStream ms = new MemoryStream())
            {
                // The schema is written with the data so that ReadXml with ReadSchema can rebuild
                // the column types when the text is read back.
                dataSet.WriteXml(ms, XmlWriteMode.WriteSchema);
                // The XML bytes are Base64 encoded so that the settings travel as one plain
                // string. A null DataSet gives null, not an empty string.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Converts a given string value to a corresponding DataSet
        /// </summary>
        /// <param name="value">String value to convert</param>
        /// <returns>Deserialized DataSet represenation of <paramref name="value"/></returns>
        public static DataSet ConvertExtendedSettings(string value)
        {
            // Null, empty or whitespace input gives null, not an empty DataSet. Text that is not
            // valid Base64 throws FormatException from Convert.FromBase64String.
            if (string.IsNullOrWhiteSpace(value)) return null;

            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(value)))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(ms, XmlReadMode.ReadSchema);
                return ds;
            }
        }

        /// <summary>
        /// Converts a given ExtendedSettings DataSet to a key/value dictionary
        /// </summary>
        /// <param name="dataSet">DataSet to convert</param>
        /// <param name="keyPrefix">Key prefix to use</param>
        /// <returns>Dictionary of named values from ExtendedSettings table of <paramref name="dataSet"/></returns>
        public static Dictionary<string, string> ConvertExtendedSettings(DataSet dataSet, string keyPrefix)
        {
            DataTable table = null;
            DataRowCollection rows = null;
            // Any missing piece gives an empty dictionary, never null: no DataSet, no
            // ExtendedSettings table, fewer than six columns, or no rows. The column check makes
            // sure that index 5 exists before any row is read.
            if (dataSet == null ||
                (table = dataSet.Tables[TABLE_EXTENDEDSETTINGS]) == null ||
                table.Columns.Count < TABLE_EXTENDEDSETTINGS_COLUMNINDEX_VALUE + 1 ||
                (rows = table.Rows) == null ||
                rows.Count.Equals(0))
            {
                return new Dictionary<string, string>();
            }

            // The prefix is trimmed and ends with a dot only when it is not empty. For example,
            // prefix " grid " and name "Width" give the key "grid.Width".
            keyPrefix = (keyPrefix ?? string.Empty).Trim();
            if (!string.IsNullOrEmpty(keyPrefix)) keyPrefix += ".";

            // Names and values are trimmed, and null cells count as empty. Rows with an empty name
            // are dropped. Rows with the same name are joined with "\n" in row order, so the names
            // ("A","1"), ("A","2") give "A" -> "1\n2". Grouping makes the keys unique, so
            // ToDictionary cannot throw on a duplicate key. The name match is case-sensitive.
            return
                rows.Cast<DataRow>().
                    // Select rows to temporary objects
                    Select(r => new
                        {
                            name = ((string)(r.IsNull(TABLE_EXTENDEDSETTINGS_COLUMNINDEX_NAME) ? string.Empty : r[TABLE_EXTENDEDSETTINGS_COLUMNINDEX_NAME] ?? string.Empty)).Trim(),
                            value = ((string)(r.IsNull(TABLE_EXTENDEDSETTINGS_COLUMNINDEX_VALUE) ? string.Empty : r[TABLE_EXTENDEDSETTINGS_COLUMNINDEX_VALUE] ?? string.Empty)).Trim()
                        }).
                    // We want just valid name values
                    Where(i => i.name.Length > 0).
                    // Group similar names
                    GroupBy(i => i.name, i => i.value).
                    // Merge similar names to just one value
                    Select(g => new { name = g.Key, value = string.Join("\n", g) }).
                    // Return dictionary
                    ToDictionary(
                        i => (string.IsNullOrEmpty(keyPrefix) ? string.Empty : keyPrefix) + i.name,
                        i => i.value);
        }

        /// <summary>
        /// Create a new DataSet object and create ExtendedSettings and optional ExtendedSettingsInfo tables in it
        /// </summary>
        /// <param name="a_extendedSettingsInfo">ExtendedSettingsInfo table to add to DataSet</param>
        /// <returns>The created DataSet</returns>
        public static DataSet CreateDefaultExtendedSettings(DataTable a_extendedSettingsInfo = null)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(CreateDataTableExtendedSettings());
            // A caller-supplied info table is added as a copy. The caller's table may still belong
            // to another DataSet, and adding it directly would throw.
            if (a_extendedSettingsInfo == null)
                ds.Tables.Add(CreateDataTableExtendedSettingsInfo());
            else
                ds.Tables.Add(a_extendedSettingsInfo.Copy());
            return ds;
        }

        /// <summary>
        /// Create a new DataSet object and create ExtendedSettingsInfo table in it
        /// </summary>
        /// <returns>The created DataSet</returns>
        public static DataSet CreateDefaultExtendedSettingsInfo()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(CreateDataTableExtendedSettingsInfo());
            return ds;
        }

        /// <summary>
        /// Creates a new ExtendedSettings DataTable
        /// </summary>
        /// <returns>The created DataTable</returns>
        private static DataTable CreateDataTableExtendedSettings()
        {
            DataTable table = new DataTable(TABLE_EXTENDEDSETTINGS);
            table.Columns.Add(new DataColumn("Selected", typeof(bool)));
            table.Columns.Add(new DataColumn("ObjectID", typeof(string)));
            table.Columns.Add(new DataColumn("ParentID", typeof(string)));
            table.Columns.Add(new DataColumn("ObjectType", typeof(string)));
            // The name and value headers are localized, which is why readers use the column index
            // constants instead of these names.
            table.Columns.Add(new DataColumn(ResX.Ids_ExtendedSettingsName, typeof(string)));
            table.Columns.Add(new DataColumn(ResX.Ids_ExtendedSettingsValue, typeof(string)));
            return table;
        }

        /// <summary>
        /// Creates a new ExtendedSettingsInfo DataTable
        /// </summary>
        /// <returns>The created DataTable</returns>
        private static DataTable CreateDataTableExtendedSettingsInfo()
        {
            DataTable table = new DataTable(TABLE_EXTENDEDSETTINGSINFO);
            table.Columns.Add(new DataColumn("Name", typeof(string)));
            table.Columns.Add(new DataColumn("Description", typeof(string)));
            table.Columns.Add(new DataColumn("DefaultValue", typeof(string)));
            table.Columns.Add(new DataColumn("DescriptionPredefinedValues", typeof(string)));
            table.Columns.Add(new DataColumn("Help", typeof(string)));
            return table;
        }

        /// <summary>
        /// Updates given ExtendedSettings DataSets DescriptionName attribute in ExtendedSettingsInfos table with new value
        /// </summary>
        /// <param name="extendedSettings">The DataSet to change</param>
        /// <param name="extendedSettingsInfos">New values - example extendedSettingsInfos = new Tuple&lt;string, string&gt;[] { new Tuple&lt;string, string, string&gt;("myProperty1", "MyProperty1DescriptionText", "10"), new Tuple&lt;string, string, string&gt;("myProperty2", "MyProperty2DescriptionText", "true") } </param>
        public static void UpdateExtendedSettingsInfo(DataSet extendedSettings, Tuple<string, string, string>[] extendedSettingsInfos)
        {
            if (extendedSettings != null)
            {
                DataTable table = null;
                // Nothing happens when the DataSet is null or has no ExtendedSettingsInfo table.
                // If the DataSet exists, a null array throws in the foreach.
                if ((table = extendedSettings.Tables[TABLE_EXTENDEDSETTINGSINFO]) != null)
                {
                    DataRow[] rows = null;
                    foreach (var info in extendedSettingsInfos)
                    {
                        // Single quotes are doubled so that a name containing a quote still forms
                        // a valid Select filter expression. A null name is searched as an empty
                        // string.
                        if ((rows = table.Select("Name = '" + (info.Item1 ?? string.Empty).Replace("'", "''") + "'")) != null)
                        {
                            // new entry
                            if (rows.Length.Equals(0))
                            {
                                DataRow row = table.NewRow();
                                row["Name"] = info.Item1;
                                row["Description"] = info.Item2;
                                row["DefaultValue"] = info.Item3;
                                table.Rows.Add(row);
                            }
                            // update existing entry
                            else
                            {
                                // Only the first matching row is updated when several rows share a
                                // name. DescriptionPredefinedValues and Help are never touched
                                // here.
                                rows[0]["Description"] = info.Item2;
                                rows[0]["DefaultValue"] = info.Item3;
                            }
                        }
                    }

                    // Accepting the changes marks the added and updated rows as unchanged, so
                    // later change tracking does not see them as edits.
                    table.AcceptChanges();
                }
            }
        }

        #endregion
    }
}
