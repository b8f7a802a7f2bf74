/*
 * Takes a snapshot of selected members of an ATVisualParamObject and later reports which members
 * differ from it, as a yes/no answer, a list of value tuples or readable text. Init must run
 * first, because it fills originalValues from InspectCurrentValues. HasChanged, GetChangesAsList
 * and GetChanges each take a fresh snapshot the same way and walk both dictionaries side by side.
 * Each snapshot entry holds three strings: a display string used for comparison, a serialized
 * string and a formatter name. In the text report, the formatter name sends DataSet members, XML
 * extended settings and lists of them to their own diff writers, and other members print as old ->
 * new with password-like keys shown as ***.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.XPath;
using CALBEREL.Atlas.Visualization;
using Newtonsoft.Json;

namespace CALBEREL.Atlas
{
    [DataContract]
    public class ATVisualParamChangeListener : IExtensibleDataObject
    {
        /// <summary>
        /// Names passed to param.GetParamValue. The text after the first underscore becomes the
        /// snapshot key, so several names can map to the same key.
        /// </summary>
        [DataMember]
        string[] memberNames;

        [DataMember]
        string name;

        /// <summary>
        /// Snapshot set by Init, keyed like InspectCurrentValues, each value being {display string,
        /// serialized string, formatter name}. It stays empty until Init runs, so every comparison
        /// before then finds nothing.
        /// </summary>
        [DataMember]
        Dictionary<string, string[]> originalValues;

        /// <summary>
        /// Starts with an empty snapshot and the logging flag set; Init must be called with the
        /// object before any change can be reported.
        /// </summary>
        public ATVisualParamChangeListener(string name, string[] memberNames)
        {
            this.name = name;
            this.memberNames = memberNames;
            originalValues = new Dictionary<string, string[]>();
            LoggingEnabled = true;
        }

        /// <summary>
        /// Keeps data of contract members this type does not know, so an instance that is read and
        /// written back still carries them.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public bool LoggingEnabled { get; set; }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Builds a text report with one block per member whose display string differs from the
        /// snapshot. Entries are paired by position, not by key, which lines up only because both
        /// dictionaries come from InspectCurrentValues over the same memberNames. The walk stops at
        /// the shorter dictionary. The result is trimmed, so an unchanged object gives an empty
        /// string.
        /// </summary>
        public string GetChanges(ATVisualParamObject param)
        {
            StringBuilder sb = new StringBuilder();
            var currentValues = InspectCurrentValues(param);

            using (var currentEnumerator = currentValues.GetEnumerator())
            using (var originalEnumerator = originalValues.GetEnumerator())
            {
                while (currentEnumerator.MoveNext() && originalEnumerator.MoveNext())
                {
                    // Value[0] is the display string, and != compares the string contents.
                    if (currentEnumerator.Current.Value[0] != originalEnumerator.Current.Value[0])
                    {
                        ATVisualParamChangeFormatterTypes formatterType;
                        // Value[2] holds the formatter name written by InspectCurrentValues. A
                        // name that parses hands the member to a dedicated writer, and the
                        // continue then skips the generic line below.
                        if (!string.IsNullOrWhiteSpace(currentEnumerator.Current.Value[2]) && Enum.TryParse(currentEnumerator.Current.Value[2], out formatterType))
                        {
                            switch (formatterType)
                            {
                                case ATVisualParamChangeFormatterTypes.ExtendedSettings:
                                    GetChanges_ExtendedSettings(sb, currentEnumerator.Current, originalEnumerator.Current);
                                    break;
                                case ATVisualParamChangeFormatterTypes.ListOfExtendedSettings:
                                    GetChanges_ListOfExtendedSettings(sb, currentEnumerator.Current, originalEnumerator.Current);
                                    break;
                                case ATVisualParamChangeFormatterTypes.DataSet:
                                    GetChanges_DataSet(sb, currentEnumerator.Current, originalEnumerator.Current);
                                    break;
                            }
                            continue;
                        }

                        // Generic form, e.g. Baudrate: [9600] -> [19200], followed by a line
                        // break.
                        sb.Append(currentEnumerator.Current.Key);
                        sb.Append(": [");

                        if (GetChanges_ExtendedSettings_IsPassword(currentEnumerator.Current.Key))
                        {
                            // Password-like keys hide both values, giving Key: [***] -> [***].
                            sb.Append($"***] -> [***");
                        }
                        else
                        {
                            sb.Append(originalEnumerator.Current.Value[0]);
                            sb.Append("] -> [");
                            sb.Append(currentEnumerator.Current.Value[0]);
                        }

                        sb.Append("]");
                        sb.Append(Environment.NewLine);
                    }
                }
            }

            return sb.ToString().Trim();
        }

        /// <summary>
        /// Compares two members whose display strings are DataSet XML. If either string cannot be
        /// read back, nothing at all is written, not even the member key. Tables present in both go
        /// to GetChanges_DataTable. Tables only in the current snapshot print all their rows as
        /// inserted (+), and tables only in the original print all their rows as deleted (-).
        /// </summary>
        private void GetChanges_DataSet(StringBuilder changes, KeyValuePair<string, string[]> current, KeyValuePair<string, string[]> original)
        {
            var currentDataSet = ImportFromXml(current.Value[0]);
            if (currentDataSet == null) return;

            var originalDataSet = ImportFromXml(original.Value[0]);
            if (originalDataSet == null) return;

            var preFix = "  ";

            changes.Append(current.Key);
            changes.Append(":");
            foreach (DataTable currentTable in currentDataSet.Tables)
            {

                // The name indexer of DataTableCollection returns null for a missing table, which
                // marks a table that exists only in the current snapshot.
                if (originalDataSet.Tables[currentTable.TableName] == null)
                {
                    changes.Append($"{preFix}{currentTable.TableName}:");
                    foreach (DataRow row in currentTable.Rows)
                        PrintInsertedOrDeletedRow(preFix, changes, row, currentTable.Columns.Cast<DataColumn>().ToList(), true);

                    changes.Append(Environment.NewLine);
                    continue;
                }

                GetChanges_DataTable(preFix, changes, currentTable, originalDataSet.Tables[currentTable.TableName]);
                changes.Append(Environment.NewLine);
            }
            

            // This second pass only looks for tables dropped since the snapshot; tables found in
            // both were handled above.
            foreach (DataTable originalTable in originalDataSet.Tables)
            {

                if (currentDataSet.Tables[originalTable.TableName] == null)
                {
                    changes.Append($"{preFix}{originalTable.TableName}:");
                    foreach (DataRow row in originalTable.Rows)
                        PrintInsertedOrDeletedRow(preFix, changes, row, originalTable.Columns.Cast<DataColumn>().ToList(), false);

                    changes.Append(Environment.NewLine);
                    continue;
                }
            }
        }

        /// <summary>
        /// Reads XML into a new DataSet, inferring the schema. Any failure, including a null
        /// string, yields null, so callers can skip the member.
        /// </summary>
        private DataSet ImportFromXml(string xmlString)
        {
            try
            {
                using (TextReader reader = new StringReader(xmlString))
                {
                    var dataSet = new DataSet();
                    dataSet.ReadXml(reader);
                    return dataSet;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses the columns that identify a row for matching: the primary key; else every column
        /// whose name ends in Id or ID; else all columns. Example: columns ObjectID, Name and Value
        /// with no primary key give {ObjectID}, so a row with the same ObjectID but a new Name is
        /// reported as changed rather than as deleted plus inserted. When all columns are keys, any
        /// difference shows up as a delete plus an insert.
        /// </summary>
        private void GetChanges_DataTable(string preFix, StringBuilder changes, DataTable current, DataTable original)
        {
            List<DataColumn> columnsForRowIdentity = new List<DataColumn>(current.PrimaryKey).ToList() ?? new List<DataColumn>();

            if (columnsForRowIdentity.Count == 0)
            {
                //Column name ends with Id or ID
                foreach (DataColumn column in current.Columns)
                {
                    // EndsWith here is case-sensitive, so a name such as Objectid does not
                    // qualify.
                    if (column.ColumnName.EndsWith("Id") || column.ColumnName.EndsWith("ID"))
                        columnsForRowIdentity.Add(column);
                }
            }

            if (columnsForRowIdentity.Count == 0)
                columnsForRowIdentity = current.Columns.Cast<DataColumn>().ToList();

            PrintChangedRows(preFix, changes, current, original, columnsForRowIdentity);
        }

        /// <summary>
        /// Prints all changed rows of the DataTable.
        /// Inserted rows are printed with '+' before the row data.
        /// Deleted rows are printed with '-' before the row data.
        /// 
        /// Format:
        /// TableName:
        ///   [+|-] {
        ///     Row Data   
        ///   }
        ///  
        /// </summary>
        private void PrintChangedRows(string preFix, StringBuilder changes, DataTable current, DataTable original, List<DataColumn> keys)
        {
            // Row output is collected separately so the table header is written only when at least
            // one row differs.
            var changedRows = new StringBuilder();

            // Works on copies inside a scratch DataSet, so adding columns and relations never
            // touches the tables being compared.
            using (var dataSet = new System.Data.DataSet())
            {
                dataSet.Tables.AddRange(new System.Data.DataTable[] { current.Copy() });

                System.Data.DataTable dataTable2 = original.Copy();
                // A DataSet cannot hold two tables with the same name, so the copy of the original
                // gets a 2 suffix.
                dataTable2.TableName = dataTable2.TableName + "2";
                dataSet.Tables.Add(dataTable2);

                // Columns that are new in the current table are added to the original copy, with
                // DBNull in its existing rows, so every key column can be found by name on both
                // sides.
                foreach (DataColumn column in current.Columns)
                    if (!dataTable2.Columns.Contains(column.ColumnName))
                        dataTable2.Columns.Add(column.ColumnName, column.DataType);

                // One slot per key column, filled by name from each copy in the same order, so the
                // parent and child column lists line up.
                System.Data.DataColumn[] dataColumnArray = new System.Data.DataColumn[keys.Count];
                System.Data.DataColumn[] dataColumnArray1 = new System.Data.DataColumn[keys.Count];

                for (int i = 0; i < dataColumnArray.Length; i++)
                {
                    // Key columns are looked up by name in both copies; the original copy got the
                    // missing ones above.
                    dataColumnArray[i] = dataSet.Tables[0].Columns[keys[i].ColumnName];
                    dataColumnArray1[i] = dataSet.Tables[1].Columns[keys[i].ColumnName];
                }

                // createConstraints is false, so no unique or foreign key constraint is imposed
                // and duplicate or unmatched keys stay allowed. One relation points from current
                // to original and the other the reverse way, so each side finds its counterparts
                // through GetChildRows.
                System.Data.DataRelation dataRelation = new System.Data.DataRelation(string.Empty, dataColumnArray, dataColumnArray1, false);
                dataSet.Relations.Add(dataRelation);

                System.Data.DataRelation dataRelation1 = new System.Data.DataRelation(string.Empty, dataColumnArray1, dataColumnArray, false);
                dataSet.Relations.Add(dataRelation1);

                // For each current row: no match means inserted; exactly one match with any
                // differing column means changed. A key that matches several original rows is not
                // reported.
                foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
                {
                    System.Data.DataRow[] childRows = row.GetChildRows(dataRelation);

                    //No row contains the key - Row is added
                    if (childRows?.Length == 0)
                        PrintInsertedOrDeletedRow(preFix, changedRows, row, current.Columns.Cast<DataColumn>().ToList());

                    if (childRows?.Length == 1)
                    {
                        //One row contains the primary key - But other properties are not equal - Row is changed
                        for (int i = 0; i < current.Columns.Count; i++)
                        {
                            // Equals on the boxed cell values, and DBNull equals DBNull, so two
                            // missing values count as equal. Only the columns of the current table
                            // are checked.
                            if (row[current.Columns[i].ColumnName].Equals(childRows[0][current.Columns[i].ColumnName])) continue;

                            PrintChangedRow(preFix, changedRows, row, childRows[0], current.Columns.Cast<DataColumn>().ToList(), keys);
                            break;
                        }
                    }
                }

                // Original rows with no counterpart in the current copy print as deleted. They use
                // the current column list, which the original copy also has once the columns were
                // added above.
                foreach (System.Data.DataRow row1 in dataSet.Tables[1].Rows)
                {
                    System.Data.DataRow[] dataRowArray1 = row1.GetChildRows(dataRelation1);

                    //No row contains the key - Row is deleted
                    if (dataRowArray1?.Length == 0)
                        PrintInsertedOrDeletedRow(preFix, changedRows, row1, current.Columns.Cast<DataColumn>().ToList(), false);
                }

                // Tables without differing rows add nothing, not even their name.
                if (changedRows.Length > 0)
                {
                    changes.Append($"{preFix}{current.TableName}:");
                    changes.Append(changedRows.ToString());
                }
            }
        }

        /// <summary>
        /// Writes one row as " + {" or " - {". Each column follows on its own line as Name :
        /// [value], indented two steps past preFix, and the closing brace is indented one step.
        /// Example with a preFix of two spaces: " + {", then a new line with six spaces and Name :
        /// [Pump], then a new line with four spaces and }. Password-like column names show ***.
        /// </summary>
        private void PrintInsertedOrDeletedRow(string preFix, StringBuilder changes, DataRow row, List<DataColumn> columns, bool isInserted = true)
        {
            preFix += "  ";

            changes.Append($" {(isInserted ? "+" : "-")} {{");

            foreach (DataColumn column in columns)
            {
                changes.Append(Environment.NewLine + preFix + "  ");
                changes.Append(column.ColumnName + " : [");

                if (GetChanges_ExtendedSettings_IsPassword(column.ColumnName))
                    changes.Append("***");
                else
                    changes.Append(row[column.ColumnName]);

                changes.Append("]");
            }

            changes.Append(Environment.NewLine + preFix + "}");
        }

        /// <summary>
        /// Writes a changed row that opens with the literal &amp;ne;, the HTML entity for the
        /// not-equal sign. The key columns are listed first with their current values, so the row
        /// can be recognised. After them comes each column whose value differs, written as Name :
        /// [old] -&gt; [new].
        /// </summary>
        private void PrintChangedRow(string preFix, StringBuilder changes, DataRow currentRow, DataRow orginalRow, List<DataColumn> columns, List<DataColumn> keys)
        {
            preFix += "  ";

            changes.Append($" &ne; {{");

            if (keys.Count != columns.Count)
            {
                //If all columns are identifying the row - Then skip this part
                foreach (DataColumn column in keys)
                {
                    changes.Append(Environment.NewLine + preFix + "  ");
                    changes.Append(column.ColumnName + " = [");

                    if (GetChanges_ExtendedSettings_IsPassword(column.ColumnName))
                        changes.Append("***]");
                    else
                        changes.Append($"{currentRow[column.ColumnName]}]");
                }
            }


            // The column list is the current table's, so a column that only the original has is
            // never compared here.
            foreach (DataColumn column in columns)
            {
                if (currentRow[column.ColumnName].Equals(orginalRow[column.ColumnName])) continue;

                changes.Append(Environment.NewLine + preFix + "  ");
                changes.Append(column.ColumnName + " : [");

                if (GetChanges_ExtendedSettings_IsPassword(column.ColumnName))
                    changes.Append("***] -> [***");
                else
                    changes.Append($"{orginalRow[column.ColumnName]}] -> [{currentRow[column.ColumnName]}");

                changes.Append("]");
            }

            changes.Append(Environment.NewLine + preFix + "}");
        }

        /// <summary>
        /// Diffs two XML strings of ExtendedSettings rows, which
        /// GetChanges_ExtendedSettings_AsDictionary turns into key-value maps. After the Key:
        /// header it writes, each group sorted by key: added entries as "    + k = [v]", changed
        /// entries as "    &amp;ne; k: [old] -&gt; [new]" and removed entries as "    - k = [v]". A
        /// line break ends the block. An empty value array on either side writes nothing, but when
        /// both maps agree the header and line break are still written.
        /// </summary>
        private void GetChanges_ExtendedSettings(StringBuilder changes, KeyValuePair<string, string[]> current, KeyValuePair<string, string[]> original)
        {
            if (current.Value?.Length == 0 || original.Value?.Length == 0) return;

            var valuesCurrent = GetChanges_ExtendedSettings_AsDictionary(current.Value[0]);
            var valuesOriginal = GetChanges_ExtendedSettings_AsDictionary(original.Value[0]);

            changes.Append(current.Key);
            changes.Append(":");

            foreach (var inserted in valuesCurrent.Where(kvp => !valuesOriginal.ContainsKey(kvp.Key)).OrderBy(i => i.Key))
            {
                changes.Append(Environment.NewLine);
                changes.Append("    + ");
                changes.Append(inserted.Key);
                changes.Append(" = [");

                if (GetChanges_ExtendedSettings_IsPassword(inserted.Key))
                    changes.Append("***");
                else
                    changes.Append(inserted.Value);

                changes.Append("]");
            }

            // The join pairs keys present in both maps, and only pairs whose text differs are
            // listed.
            foreach (var changed in valuesCurrent
                .Join(valuesOriginal, kvp => kvp.Key, kvp => kvp.Key, (vn, vo) => new { Key = vn.Key, ValueCurrent = vn.Value, ValueOriginal = vo.Value })
                .Where(i => !i.ValueCurrent.Equals(i.ValueOriginal)).OrderBy(i => i.Key))
            {
                changes.Append(Environment.NewLine);
                changes.Append("    &ne; ");
                changes.Append(changed.Key);
                changes.Append(": [");

                if (GetChanges_ExtendedSettings_IsPassword(changed.Key))
                    changes.Append("***");
                else
                    changes.Append(changed.ValueOriginal);

                changes.Append("] -> [");

                if (GetChanges_ExtendedSettings_IsPassword(changed.Key))
                    changes.Append("***");
                else
                    changes.Append(changed.ValueCurrent);

                changes.Append("]");
            }

            foreach (var deleted in valuesOriginal.Where(kvp => !valuesCurrent.ContainsKey(kvp.Key)).OrderBy(i => i.Key))
            {
                changes.Append(Environment.NewLine);
                changes.Append("    - ");
                changes.Append(deleted.Key);
                changes.Append(" = [");

                if (GetChanges_ExtendedSettings_IsPassword(deleted.Key))
                    changes.Append("***");
                else
                    changes.Append(deleted.Value);

                changes.Append("]");
            }

            changes.Append(Environment.NewLine);
        }

        /// <summary>
        /// Expands both list display strings into per-entry maps. Each entry found on both sides
        /// goes to GetChanges_ExtendedSettings, whether or not its text changed. Entries present on
        /// only one side are not reported.
        /// </summary>
        private void GetChanges_ListOfExtendedSettings(StringBuilder changes, KeyValuePair<string, string[]> current, KeyValuePair<string, string[]> original)
        {
            // Value[0] here is the sorted "[key; value]" list that InspectCurrentValues builds for
            // enumerable members.
            var currentExtendedSettings = ParseListOfExtendedSettings(current.Key, current.Value[0]);
            var originalExtendedSettings = ParseListOfExtendedSettings(original.Key, original.Value[0]);

            foreach (var item in currentExtendedSettings)
            {
                if (originalExtendedSettings.ContainsKey(item.Key))
                    GetChanges_ExtendedSettings(changes, item, originalExtendedSettings.FirstOrDefault(x => x.Key.Equals(item.Key)));
            }
        }

        /// <summary>
        /// Reads back the "[key; value]" items that InspectCurrentValues joins with ", ". Example:
        /// key Visuals and "[A; x], [B; y]" give Visuals,A -&gt; {x, x, null} and Visuals,B -&gt;
        /// {y, y, null}, which is the shape of a snapshot entry that GetChanges_ExtendedSettings
        /// expects. An item without ';' or a repeated key throws inside the try, and the whole
        /// result is then an empty dictionary.
        /// </summary>
        private Dictionary<string, string[]> ParseListOfExtendedSettings(string key, string value)
        {
            try
            {
                var extendedSettings = new Dictionary<string, string[]>();
                var visualTuples = value?.Split(new string[] { ", " }, StringSplitOptions.None) ?? new string[0];

                foreach (var extendedSetting in visualTuples)
                {
                    //[Visual-Name;FriendlyName] 
                    var formated = extendedSetting.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
                    var actualKey = formated.Split(new char[] { ';' })?[0]?.Trim();
                    // Splitting with a count of 2 keeps any later ';' inside the value.
                    var actualValue = formated.Split(new char[] { ';' }, 2)?[1]?.Trim();

                    extendedSettings.Add($"{key},{actualKey}", new string[] { actualValue, actualValue, null });
                }

                return extendedSettings;
            }
            catch
            {
                return new Dictionary<string, string[]>();
            }
        }

        /// <summary>
        /// Maps each ExtendedSettings element under a NewDataSet element, the root name GetXml
        /// writes for a DataSet with the default name. The key is the text of the element's fifth
        /// child and the value is the text of its sixth, since XPath positions start at 1. Null or
        /// empty input gives an empty map. Malformed XML, an element with fewer than six children
        /// or a repeated key throws, because nothing here catches.
        /// </summary>
        private Dictionary<string, string> GetChanges_ExtendedSettings_AsDictionary(string value)
        {
            var dictionary = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(value)) return dictionary;

            using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(value)))
            {
                var xPath = new XPathDocument(stream);
                var navigator = xPath.CreateNavigator();

                var nodes = navigator.Select("//NewDataSet/ExtendedSettings");
                while (nodes.MoveNext())
                {
                    dictionary.Add(nodes.Current.SelectSingleNode($"*[{5}]").Value, nodes.Current.SelectSingleNode($"*[{6}]").Value);
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Treats a key as secret when it starts or ends, ignoring case, with one of the listed
        /// words. Matching is plain text, so AdminPassword and PinCode are masked, and so is any
        /// name that merely ends in pin or pw, such as Spin.
        /// </summary>
        private bool GetChanges_ExtendedSettings_IsPassword(string key)
        {
            return
                key.EndsWith("kennwort", StringComparison.InvariantCultureIgnoreCase) || key.StartsWith("kennwort", StringComparison.InvariantCultureIgnoreCase) ||
                key.EndsWith("pw", StringComparison.InvariantCultureIgnoreCase) || key.StartsWith("pw", StringComparison.InvariantCultureIgnoreCase) ||
                key.EndsWith("pwd", StringComparison.InvariantCultureIgnoreCase) || key.StartsWith("pwd", StringComparison.InvariantCultureIgnoreCase) ||
                key.EndsWith("passwd", StringComparison.InvariantCultureIgnoreCase) || key.StartsWith("passwd", StringComparison.InvariantCultureIgnoreCase) ||
                key.EndsWith("password", StringComparison.InvariantCultureIgnoreCase) || key.StartsWith("password", StringComparison.InvariantCultureIgnoreCase) ||
                key.EndsWith("passwort", StringComparison.InvariantCultureIgnoreCase) || key.StartsWith("passwort", StringComparison.InvariantCultureIgnoreCase) ||
                key.EndsWith("pin", StringComparison.InvariantCultureIgnoreCase) || key.StartsWith("pin", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Gets the changed members with their original and current serialized values.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public List<Tuple<string, string, string>> GetChangesAsList(ATVisualParamObject param)
        {
            // Detection compares the display strings in Value[0], but each tuple carries Value[1],
            // the serialized form, as (key, original, current). For lists that form is JSON.
            // Password-like keys get *** for both values.
            var list = new List<Tuple<string, string, string>>();
            var currentValues = InspectCurrentValues(param);

            using (var currentEnumerator = currentValues.GetEnumerator())
            using (var originalEnumerator = originalValues.GetEnumerator())
            {
                while (currentEnumerator.MoveNext() && originalEnumerator.MoveNext())
                {
                    if (currentEnumerator.Current.Value[0] != originalEnumerator.Current.Value[0])
                    {
                        if (GetChanges_ExtendedSettings_IsPassword(currentEnumerator.Current.Key))
                            list.Add(new Tuple<string, string, string> ( currentEnumerator.Current.Key, "***", "***"  ));
                        else
                            list.Add(new Tuple<string, string, string>(currentEnumerator.Current.Key, originalEnumerator.Current.Value[1], currentEnumerator.Current.Value[1]));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns true at the first member whose display string differs. Like GetChanges, it pairs
        /// entries by position, and it returns false before Init has filled the snapshot.
        /// </summary>
        public bool HasChanged(ATVisualParamObject param)
        {
            var currentValues = InspectCurrentValues(param);
            using (var currentEnumerator = currentValues.GetEnumerator())
            using (var originalEnumerator = originalValues.GetEnumerator())
            {
                while (currentEnumerator.MoveNext() && originalEnumerator.MoveNext())
                {
                    if (currentEnumerator.Current.Value[0] != originalEnumerator.Current.Value[0])
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a snapshot keyed by the part of each member name after its first underscore, e.g.
        /// Tab1_Baudrate gives Baudrate. When two names give the same key, only the first is read.
        /// A null value gives two empty strings. DataSet and DataTable values become filtered XML.
        /// Other non-string enumerables become a sorted list plus a JSON form. Everything else uses
        /// ToString for both strings.
        /// </summary>
        private Dictionary<string, string[]> InspectCurrentValues(ATVisualParamObject param)
        {
            var currentMembers = new Dictionary<string, string[]>();

            foreach (var member in memberNames)
            {
                var propNameInSwitchCase = member;
                var indexOfSplitter = -1;
                if ((indexOfSplitter = member.IndexOf("_")) != -1)
                    propNameInSwitchCase = member.Substring(indexOfSplitter + 1);

                if (currentMembers.ContainsKey(propNameInSwitchCase)) continue;

                // The full member name, not the shortened key, is used to read the value and its
                // attribute.
                var value = param.GetParamValue(member);

                var att = param.GetParamCustomAttribute<ATVisualParamChangeFormatterAttribute>(member);
                // The formatter is the enum name from an ATVisualParamChangeFormatterAttribute, or
                // empty when the member has none.
                var formatter = att == null ? string.Empty : Enum.GetName(typeof(ATVisualParamChangeFormatterTypes), att.FormatterType);


                var paramValueString = string.Empty;
                var paramValueSerialized = string.Empty;
                if (value != null)
                {
                    if (value is DataSet || value is DataTable)
                    {
                        // Without an attribute, DataSet and DataTable values fall back to the
                        // DataSet formatter; an attribute such as ExtendedSettings takes
                        // precedence.
                        if (att == null)
                            formatter = nameof(ATVisualParamChangeFormatterTypes.DataSet);

                        // Both strings hold the same XML, so the diff writers can read either.
                        paramValueSerialized = paramValueString = SerializeAsDataSet(value);
                    }
                    else if (value is System.Collections.IEnumerable && !(value is string))
                    {
                        var enumerator = ((System.Collections.IEnumerable)value).GetEnumerator();
                        var tmpList = new List<string>();
                        if (enumerator != null)
                        {
                            while (enumerator.MoveNext())
                            {
                                var current = enumerator.Current;
                                if (current != null)
                                {
                                    // Key-value items render as "[key; value]", the form
                                    // ParseListOfExtendedSettings reads back. A pair holding a
                                    // null DataSet renders its value as empty text. Null items are
                                    // skipped entirely.
                                    if (current is System.Collections.DictionaryEntry entry)
                                        tmpList.Add($"[{entry.Key ?? string.Empty}; {entry.Value ?? string.Empty}]");
                                    else if (current is KeyValuePair<string, DataSet> pair)
                                        tmpList.Add($"[{pair.Key ?? string.Empty}; {(pair.Value == null ? pair.Value?.ToString() ?? string.Empty : SerializeAsDataSet(pair.Value))}]");
                                    else if (current is ATVisualListItem listElement)
                                        tmpList.Add($"[{listElement.Key}, {listElement.Value}, {listElement.Selected}]");
                                    else
                                        tmpList.Add(current.ToString());
                                }
                            }
                        }
                        // Sorting makes the display string independent of enumeration order, so
                        // reordering alone is not a change.
                        paramValueString = string.Join(", ", tmpList.OrderBy(i => i).ToArray());
                        try
                        {
                            // If Json.NET cannot serialize the value, the display string is used
                            // as the serialized form.
                            paramValueSerialized = JsonConvert.SerializeObject(value);
                        }
                        catch
                        {
                            paramValueSerialized = paramValueString;
                        }
                    }
                    else
                    {
                        paramValueSerialized = paramValueString = value.ToString();
                    }
                }
                currentMembers.Add(propNameInSwitchCase, new string[] { paramValueString, paramValueSerialized, formatter });
            }

            return currentMembers;
        }

        /// <summary>
        /// Turns a DataSet, or a DataTable wrapped in a new DataSet, into XML, working on a copy so
        /// the caller's object is not altered. Rows whose ObjectID is the empty Guid are dropped.
        /// After that, empty tables and any table named ExtendedSettingsInfo are removed, so none
        /// of them appear in output or count as changes. Callers pass only DataSet or DataTable
        /// values; anything else fails the cast.
        /// </summary>
        private string SerializeAsDataSet(object paramValue)
        {
            System.Data.DataSet dataSet = null;
            if (paramValue is DataSet)
            {
                dataSet = ((DataSet)paramValue).Copy();

            }
            else
            {
                dataSet = new DataSet();
                dataSet.Tables.Add(((DataTable)paramValue).Copy());
            }

            foreach (DataTable table in dataSet.Tables)
            {
                // Only tables that have an ObjectID column are filtered.
                if (!(table?.Columns?.Contains("ObjectID") ?? false)) continue;

                //Remove default-rows which hold ObjectID=EmptyGuid
                var rows = table.Select($"ObjectID = '{Guid.Empty}'");
                foreach (var row in rows)
                    table.Rows.Remove(row);
            }

            //Remove empty tables and the ExtendedSettingsInfo table
            for (var tableIndex = dataSet.Tables.Count -1; tableIndex >= 0; tableIndex--)
            {
                // The loop runs backwards so RemoveAt does not shift tables not yet visited. A
                // table is kept only if it is not ExtendedSettingsInfo and has at least one row.
                if (dataSet.Tables[tableIndex]?.TableName != "ExtendedSettingsInfo" && !(dataSet.Tables[tableIndex]?.Rows?.Count ?? 0).Equals(0)) continue;

                dataSet.Tables.RemoveAt(tableIndex);
            }

            return dataSet.GetXml();
        }

        /// <summary>
        /// Stores the current state as the baseline. Call it before HasChanged, GetChanges or
        /// GetChangesAsList, and call it again to reset the baseline.
        /// </summary>
        internal void Init(ATVisualParamObject param)
        {
            originalValues = InspectCurrentValues(param);
        }
    }
}
