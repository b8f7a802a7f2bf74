/*
 * Translates between the protobuf message types of this namespace and the adapter-side types:
 * MAPIMessage, MAPIFolders, IMAPIColumn columns, and a DataTable carried by
 * CLTMAPISampleRowArguments. Message and folder conversions copy scalar fields one to one, cast
 * integers to enums, and recurse into nested lists, dropping items that convert to null. Column
 * conversions pick the concrete column class from the column kind and key dictionaries by tag,
 * keeping the first of duplicates. A record sample becomes a table in two passes: first the union
 * of all tags sets the string columns, then each record adds one row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    /// <summary>
    /// Converts types defined in MAPIProtocolMessage to types called "MAPIMessage*"
    /// </summary>
    public class MAPIMessageConverter
    {
        /* Protocol Message Conversion -> AdapterMAPI : MAPIMessage* - types */
        /// <summary>
        /// Convert 
        /// protocol message to               protocol type
        /// MAPIMessage                    <- MAPIProtocolMessage
        /// </summary>
        public static MAPIMessage Convert(MAPIProtocolMessage protoMessage)
        {
            // Null input gives null. Integer fields are cast to their enums without a range check,
            // and the hex entry-id strings are copied unchanged, not decoded.
            if (protoMessage == null) return null;
            MAPIMessage rv = new MAPIMessage();
            rv.ObjectType = (eMapiObjectType)protoMessage.ObjectType;
            rv.IsWLink = protoMessage.IsWLink;
            rv.Subject = protoMessage.Subject;
            rv.MessageClass = protoMessage.MessageClass;
            rv.StoreId = protoMessage.hexStoreEntryId;
            rv.FolderId = protoMessage.hexFolderEntryId;
            rv.WLinkType = (eWLinkType)protoMessage.WLinkType;
            rv.WLinkFlags = protoMessage.WLinkFlags;
            rv.WLinkEntryId = protoMessage.hexWLinkEntryId;
            rv.WLinkStoreId = protoMessage.hexWLinkStoreId;
            rv.ProfileName = protoMessage.ProfileName;
            rv.MessageUse = (eMAPIMessageUse)protoMessage.MessageUse;

            // With no nested list, rv.MessageList is left as the new MAPIMessage sets it.
            // Otherwise each child is converted recursively, so the nesting depth sets the
            // recursion depth. Null results are skipped, so the new list can be shorter than the
            // source.
            var protoList = protoMessage.MessageList;
            if (protoList == null)
                return rv;

            ArrayList messageList = new ArrayList();
            foreach (MAPIProtocolMessage x in protoList)
            {
                MAPIMessage msgx = Convert(x);
                if (msgx != null)
                    messageList.Add(msgx);
            }
            rv.MessageList = messageList;
            return rv;
        }
        /// <summary>
        /// Convert 
        /// protocol type to                  protocol message
        ///                                MAPIProtocolMessage
        /// MAPIMessage -> 
        /// </summary>
        public static MAPIProtocolMessage Convert(MAPIMessage mapiMessage)
        {
            // Mirror of the conversion above: enums go back to int and ids are copied as strings.
            if (mapiMessage == null) return null;
            MAPIProtocolMessage rv = new MAPIProtocolMessage();
            rv.ObjectType = (int)mapiMessage.ObjectType;
            rv.IsWLink = mapiMessage.IsWLink;
            rv.Subject = mapiMessage.Subject;
            rv.MessageClass = mapiMessage.MessageClass;
            rv.hexFolderEntryId = mapiMessage.FolderId;
            rv.hexStoreEntryId = mapiMessage.StoreId;
            rv.WLinkType = (int)mapiMessage.WLinkType;
            rv.WLinkFlags = mapiMessage.WLinkFlags;
            rv.hexWLinkEntryId = mapiMessage.WLinkEntryId;
            rv.hexWLinkStoreId = mapiMessage.WLinkStoreId;
            rv.ProfileName = mapiMessage.ProfileName;
            rv.MessageUse = (int)mapiMessage.MessageUse;

            var mapiList = mapiMessage.MessageList;
            if (mapiList == null)
                return rv;

            List<MAPIProtocolMessage> protoMessageList = new List<MAPIProtocolMessage>();
            // The ArrayList is untyped. Items that are not MAPIMessage become null through the as
            // cast and are dropped.
            foreach (object x in mapiList)
            {
                MAPIProtocolMessage protoMsgX = Convert(x as MAPIMessage);
                if (protoMsgX != null)
                    protoMessageList.Add(protoMsgX);
            }
            rv.MessageList = protoMessageList;
            return rv;
        }

        /* Protocol Message Conversion -> AdapterMAPI : MAPIMessageFolders - types */

        /// <summary>
        /// Convert 
        /// protocol message to               protocol message
        /// MAPIFolders                    <- MAPIMessageFolders
        /// </summary>
        public static MAPIFolders Convert(MAPIMessageFolders messageFolders)
        {
            // ParentFolder and every SubFolders entry are converted by the same method
            // recursively. The parent chain and the subfolder tree are therefore both walked in
            // full, and their depth sets the recursion depth.
            if (messageFolders == null) return null;
            var rv = new MAPIFolders();
            rv.ObjectType = (eMapiObjectType)messageFolders.ObjectType;
            rv.Type = messageFolders.FolderType;

            rv.ProfileName = messageFolders.ProfileName;
            rv.StoreId = messageFolders.hexStoreEntryId;
            rv.FolderId = messageFolders.hexFolderEntryId;
            rv.ParentId = messageFolders.hexParentEntryId;
            rv.ContainerClass = messageFolders.ContainerClass;
            rv.DisplayName = messageFolders.DisplayName;
            rv.ProviderName = messageFolders.ProviderName;
            rv.MAPIAttributes = messageFolders.MAPIAttributes;
            rv.SortColumn = messageFolders.SortColumn;
            rv.HasSubfolders = messageFolders.HasSubfolders;
            rv.ParentFolder = Convert(messageFolders.ParentFolder);
            var subFolders = messageFolders.SubFolders;

            if (subFolders == null)
                return rv;

            ArrayList msgSubFolders = new ArrayList();
            // Each entry is cast to MAPIMessageFolders by the foreach, and null conversions are
            // left out of the new list.
            foreach (MAPIMessageFolders x in subFolders)
            {
                MAPIFolders msgx = Convert(x);
                if (msgx != null)
                    msgSubFolders.Add(msgx);
            }
            rv.SubFolders = msgSubFolders;
            return rv;
        }

        /// <summary>
        /// Convert 
        /// protocol type to                  protocol message
        ///                                MAPIMessageFolders
        /// MAPIMessage -> 
        /// </summary>
        public static MAPIMessageFolders Convert(MAPIFolders folders)
        {
            // Mirror of the folder conversion above: Type maps to FolderType, ObjectType goes back
            // to int, and the parent and subfolders are converted recursively.
            if (folders == null) return null;
            MAPIMessageFolders rv = new MAPIMessageFolders();
            rv.FolderType = folders.Type;
            rv.ObjectType = (int)folders.ObjectType;

            rv.ProfileName = folders.ProfileName;
            rv.hexParentEntryId = folders.ParentId;
            rv.hexFolderEntryId = folders.FolderId;
            rv.hexStoreEntryId = folders.StoreId;
            rv.ContainerClass = folders.ContainerClass;
            rv.DisplayName = folders.DisplayName;
            rv.ProviderName = folders.ProviderName;
            rv.MAPIAttributes = folders.MAPIAttributes;
            rv.SortColumn = folders.SortColumn;
            rv.HasSubfolders = folders.HasSubfolders;
            rv.ParentFolder = Convert(folders.ParentFolder);

            var mapiSubFolders = folders.SubFolders;

            if (mapiSubFolders == null)
                return rv;

            List<MAPIMessageFolders> msgSubFolders = new List<MAPIMessageFolders>();
            // Entries that are not MAPIFolders become null through as, convert to null, and are
            // skipped.
            foreach (object x in mapiSubFolders)
            {
                MAPIMessageFolders msgx = Convert(x as MAPIFolders);
                if (msgx != null)
                    msgSubFolders.Add(msgx);
            }
            rv.SubFolders = msgSubFolders;
            return rv;
        }

        /* Protocol Message Conversion -> MAPIColumn-types that are used by CAdapter :  IMAPIColumn - types */

        /// <summary>
        /// Convert 
        /// protocol type to               protocol type
        /// IMAPIColumn                 <- MAPIMessageCol 
        /// </summary>
        public static IMAPIColumn Convert(MAPIMessageCol msgCol)
        {
            // Null gives null. Only ColType equal to Pid builds a named-property column from the
            // guid, tag, tag type and value. Every other ColType, including values outside the
            // enum, builds a plain MAPICol. PropTag is reinterpreted as unsigned in both cases.
            if (msgCol == null) return null;
            MAPIMessageColumnType columnType = (MAPIMessageColumnType)msgCol.ColType;

            if (MAPIMessageColumnType.Pid == columnType)
            {
                return new MAPIPidCol(msgCol.NameIdGuid, (uint)msgCol.PropTag, (uint)msgCol.NameIdTagType, msgCol.PropValue);
            }

            return new MAPICol((uint)msgCol.PropTag, msgCol.PropValue);
        }
        /// <summary>
        /// Convert protocol message                         CAdpater
        /// MAPIMessageCols                                  MAPIColumns
        /// </summary>
        public static bool Convert(MAPIMessageCols msgCols, out Dictionary<uint, IMAPIColumn> a_cols)
        {
            // Returns false with a null map for null input or zero columns. Otherwise it returns
            // true even if every column was null. Entries are keyed by the tag the built column
            // reports, and the first column per tag wins.
            a_cols = null;

            if (msgCols == null)
                return false;

            int nCount = msgCols.Count;
            if (nCount < 1)
                return false;

            Dictionary<uint, IMAPIColumn> rv = new Dictionary<uint, IMAPIColumn>();
            for (int i = 0; i < nCount; i++)
            {
                MAPIMessageCol msgCol = msgCols[i];
                if (msgCol != null)
                {
                    IMAPIColumn iCol = Convert(msgCol);
                    if (iCol != null)
                    {
                        uint tag = iCol.GetTag();
                        if (!rv.ContainsKey(tag))
                        {
                            rv.Add(tag, iCol);
                        }
                    }
                }
            }
            a_cols = rv;
            return true;
        }

        /* Protocol Message Conversion -> MAPIColumn-types that are used by CAdapter : IMAPIColumn - types */

        public static MAPIMessageCol Convert(IMAPIColumn icol)
        {
            // For a PidLid column, PropTag, NameId and NameIdLID all take the pid, the kind is set
            // to MNID_ID, and PropValue is left unset. Any other column type is read as a MAPICol,
            // and its tag and value are copied as a Default column.
            if (icol == null)
                return null;
            MAPIColumnType colType = icol.ColumnType;

            MAPIMessageCol rv = new MAPIMessageCol();

            if (MAPIColumnType.PidLid == colType)
            {
                MAPIPidCol pidCol = icol as MAPIPidCol;
                rv.ColType = (int)MAPIMessageColumnType.Pid;
                rv.PropTag = (int)pidCol.GetPid();
                rv.NameIdTagType = (int)pidCol.GetPidType();
                rv.NameIdGuid = pidCol.GetGuid();

                rv.NameId = (int)pidCol.GetPid();
                rv.NameIdLID = (int)pidCol.GetPid();
                rv.NameIdKind = NameIdKindTypes.MNID_ID;

                return rv;
            }

            MAPICol mapiCol = icol as MAPICol;

            rv.ColType = (int)MAPIMessageColumnType.Default;
            rv.PropTag = (int)mapiCol.GetTag();
            rv.PropValue = mapiCol.Value;
            return rv;
        }
        /// <summary>
        /// Convert                                          CAdpater             protocol message
        /// Dictionary<uint, IMAPIColumn>   Dictionary<uint, MAPIMessageCol>     MAPIMessageCols
        /// </summary>
        public static bool Convert(Dictionary<uint, IMAPIColumn> colMap, out MAPIMessageCols a_cols)
        {
            // Null input returns false. An empty map returns true but leaves a_cols null, so
            // callers must check a_cols as well as the result. Map keys are not used; each output
            // tag comes from the column itself.
            a_cols = null;
            if (colMap == null)
                return false;

            if (colMap.Count < 1)
                return true;

            List<MAPIMessageCol> cols = new List<MAPIMessageCol>();
            foreach (var kvp in colMap)
            {
                uint tag = kvp.Key;
                IMAPIColumn icol = kvp.Value;
                if (icol != null)
                {
                    MAPIMessageCol outCol = Convert(icol);
                    if (outCol != null)
                    {
                        cols.Add(outCol);
                    }
                }
            }
            a_cols = new MAPIMessageCols();
            a_cols.Columns = cols;
            return true;
        }

        /* Protocol Message Conversion -> MAPIColumn-types that are used by CAdapter : LDAPMessage - types */

        public static RfcSearchResultEntry Convert(MAPIMessageSearchResult sr)
        {
            return null;
        }


        /// <summary>
        /// The table is created, or its rows are cleared, before the sample is checked. A null
        /// sample or record list therefore still returns false with an empty table. DataTable.Clear
        /// removes only rows, and setTableColumns then replaces the columns. Columns must be set
        /// before rows, because rows address cells by column name.
        /// </summary>
        public static bool Convert(MAPIMessageRecordSample sample, CLTMAPISampleRowArguments a_args)
        {

            if (a_args == null)
                return false;

            if (a_args.Table == null)
                a_args.Table = new System.Data.DataTable();

            else
                a_args.Table.Clear();

            if (sample == null)
                return false;

            List<MAPIMessageCols> cols = sample.ColumnSample;
            if (cols == null)
                return false;

            setTableColumns(cols, a_args);
            addTableRows(cols, a_args);

            return true;
        }

        /* helper */

        static ArrayList toArray<T>(List<T> listT)
        {
            if (listT == null)
                return null;
            ArrayList rv = new ArrayList();
            foreach (T x in listT)
            {
                rv.Add(x);
            }
            return rv;
        }

        /// <summary>
        /// Removes the existing table columns, then builds the union of column definitions over all
        /// records, keyed by tag with the first definition seen winning. For example, records with
        /// tags {1,2} and {2,3} yield three table columns.
        /// </summary>
        static void setTableColumns(List<MAPIMessageCols> a_cols, CLTMAPISampleRowArguments a_args)
        {
            if (a_cols == null)
                return;
            if (a_args == null)
                return;
            if (a_args.Table == null)
                a_args.Table = new DataTable();

            DataTable table = a_args.Table;
            table.Columns.Clear();

            Dictionary<uint, MAPIMessageCol> unionCols = new Dictionary<uint, MAPIMessageCol>();
            foreach (MAPIMessageCols xcol in a_cols)
            {
                if (xcol == null)
                    continue;

                append(unionCols, xcol);
            }
            setTableColumns(unionCols, table);
        }
        /// <summary>
        /// Every column is typed as string. ColumnName is the unsigned tag in decimal, and Caption
        /// is the display name. For example, tag 4096 with no enum member gets the name "4096" and
        /// the caption "0x1000". Names cannot repeat, because the dictionary keys are distinct
        /// tags.
        /// </summary>
        static void setTableColumns(Dictionary<uint, MAPIMessageCol> a_cols, DataTable a_table)
        {
            if (a_cols == null)
                return;
            if (a_table == null)
                return;
            DataTable table = a_table;

            foreach (var kvp in a_cols)
            {
                MAPIMessageCol col = kvp.Value;
                if (col == null)
                    continue;
                string displayName = col.DisplayName;
                if (displayName == null)
                    continue;
                string colName = col.GetName().ToString();
                if (colName == null)
                    continue;
                DataColumn tableColumn = new DataColumn();

                tableColumn.DataType = System.Type.GetType("System.String");
                tableColumn.ColumnName = colName;
                tableColumn.AutoIncrement = false;
                tableColumn.Caption = displayName;
                tableColumn.ReadOnly = false;
                tableColumn.Unique = false;
                table.Columns.Add(tableColumn);
            }


        }
        /// <summary>
        /// Adds each non-null column whose tag is not yet present, so an earlier record's
        /// definition is kept over a later one's.
        /// </summary>
        static void append(Dictionary<uint, MAPIMessageCol> a_target, MAPIMessageCols a_add)
        {
            if (a_target == null)
                return;
            if (a_add == null)
                return;
            List<MAPIMessageCol> cols = a_add.Columns;
            if (cols == null)
                return;

            foreach (MAPIMessageCol col in cols)
            {
                if (col == null)
                    continue;
                uint uiName = (uint)col.GetPropTag();
                if (a_target.ContainsKey(uiName))
                    continue;
                a_target.Add(uiName, col);
            }
        }
        /// <summary>
        /// Adds one row per non-null record, in list order. A record whose Columns list is null
        /// adds no row, while an empty list adds a row of nulls.
        /// </summary>
        static void addTableRows(List<MAPIMessageCols> a_cols, CLTMAPISampleRowArguments a_args)
        {
            if (a_cols == null)
                return;
            if (a_args == null)
                return;
            if (a_args.Table == null)
                a_args.Table = new DataTable();

            DataTable table = a_args.Table;
            foreach (MAPIMessageCols xcol in a_cols)
            {
                if (xcol == null)
                    continue;
                addTableRow(xcol, table);
            }
        }
        /// <summary>
        /// A null value is stored as an empty string. When no table column has the tag's name, the
        /// indexer throws; the catch drops just that value and the row is still added. If a record
        /// repeats a tag, the later value overwrites the earlier one in the row.
        /// </summary>
        static void addTableRow(MAPIMessageCols a_cols, DataTable a_table)
        {
            if (a_cols == null)
                return;
            if (a_table == null)
                return;
            DataTable table = a_table;

            List<MAPIMessageCol> cols = a_cols.Columns;
            if (cols == null)
                return;

            DataRow row = table.NewRow();
            foreach (MAPIMessageCol col in cols)
            {
                if (col == null)
                    continue;
                int tag = col.GetPropTag();
                string val = col.PropValue;
                if (val == null)
                    val = "";
                string colName = col.GetName().ToString();
                if (colName == null)
                    continue;
                try
                {
                    row[colName] = val;
                }
                catch (Exception x)
                {
                    string xx = x.Message;
                }
            }
            table.Rows.Add(row);
        }
    }
}
