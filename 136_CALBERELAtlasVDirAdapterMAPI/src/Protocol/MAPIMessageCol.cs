/*
 * Describes one MAPI property column as a protocol-buffers message: its kind, a property tag, its
 * value as a string, and optional named-property fields. Besides round-tripping through
 * protobuf-net, it derives a readable name for the tag through an enum lookup and produces a
 * multi-line text dump for logging. MAPIMessageConverter reads these members to build adapter
 * columns and the columns of sample tables.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using ProtoBuf;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    public class NameIdKindTypes
    {
        /// <summary>
        /// Use NameIdLID element.
        /// </summary>
        public const int MNID_ID = 0;
        /// <summary>
        /// These are the values written to NameIdKind. The converter sets MNID_ID on every
        /// named-property column it builds from an adapter column.
        /// </summary>
        public const int MNID_STRING = 1;

    }
    [ProtoContract]
    public class MAPIMessageCol
    {
        /// <summary>
        /// The converter treats the Pid value of MAPIMessageColumnType as a named-property column
        /// and any other value as a plain tag/value column.
        /// </summary>
        [ProtoMember(1, IsRequired = true)] public int ColType { get; set; }
        [ProtoMember(2)] public int PropTag { get; set; }
        [ProtoMember(3)] public string PropValue { get; set; }

        // optional entries to support bulk-loading PID XY from C++ MAPI GetIDsFromNames
        [ProtoMember(4)] public int NameId { get; set; }
        [ProtoMember(5)] public int NameIdTagType { get; set; }
        [ProtoMember(6)] public string NameIdGuid { get; set; }
        [ProtoMember(7)] public int NameIdKind { get; set; }
        [ProtoMember(8)] public int NameIdLID { get; set; }

        public int GetPropTag()
        {
            return PropTag;
        }
        /// <summary>
        /// Reinterprets the signed tag as unsigned with the same bit pattern. A tag stored as
        /// int.MinValue comes back as 0x80000000. The converter uses the decimal text of this value
        /// as the sample table column name.
        /// </summary>
        public uint GetName()
        {
            return (uint)GetPropTag();
        }
        /// <summary>
        /// Used by the converter as the caption of sample table columns.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return tag2Name((MapiTagNames)GetPropTag());
            }
        }



        /// <summary>
        /// Returns false with a null output for a null column or any serializer exception.
        /// </summary>
        public static bool Serialize(MAPIMessageCol col, out byte[] serializedCol)
        {
            serializedCol = null;
            if (col == null) return false;

            bool rv = false;
            MemoryStream ms = new MemoryStream();
            try
            {
                Serializer.Serialize(ms, col);
                serializedCol = ms.ToArray();
                rv = true;
            }
            catch (Exception)
            {
                rv = false;
            }
            return rv;
        }

        public byte[] Serialize()
        {
            byte[] serializedCol = null;
            if (MAPIMessageCol.Serialize(this, out serializedCol))
            {
                return serializedCol;
            }
            return null;
        }

        /// <summary>
        /// Returns false for null input, a read exception or a null result. col stays null in the
        /// first two cases.
        /// </summary>
        public static bool Deserialize(byte[] serializedCol, out MAPIMessageCol col)
        {
            col = null;
            if (serializedCol == null)
                return false;

            bool rv = false;
            try
            {
                MemoryStream ms = new MemoryStream(serializedCol);
                ms.Seek(0L, SeekOrigin.Begin);
                col = Serializer.Deserialize<MAPIMessageCol>(ms);
                if (col != null)
                    rv = true;
            }
            catch (Exception)
            {
                rv = false;
            }
            return rv;
        }

        public static MAPIMessageCol Deserialize(byte[] serializedCol)
        {
            MAPIMessageCol col = null;
            if (MAPIMessageCol.Deserialize(serializedCol, out col))
            {
                return col;
            }
            return null;
        }

        public string ToDisplayString()
        {
            return toDisplayString(this);
        }
        /// <summary>
        /// Writes a blank line, a begin marker, one line per field and an end marker. String fields
        /// pass through the helper so that null and empty values look different in the output.
        /// </summary>
        static string toDisplayString(MAPIMessageCol column)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            string line = $"Column.Object.begin";
            sb.AppendLine(line);

            line = $"ColType: {column.ColType}";
            sb.AppendLine(line);
            line = $"PropTag: {column.PropTag}";
            sb.AppendLine(line);
            line = $"PropValue: {toDisplayString(column.PropValue)}";
            sb.AppendLine(line);
            line = $"NameId: {column.NameId}";
            sb.AppendLine(line);
            line = $"NameIdTagType: {column.NameIdTagType}";
            sb.AppendLine(line);
            line = $"NameIdGuid: {toDisplayString(column.NameIdGuid)}";
            sb.AppendLine(line);
            line = $"NameIdKind: {column.NameIdKind}";
            sb.AppendLine(line);
            line = $"NameIdLID: {column.NameIdLID}";
            sb.AppendLine(line);

            line = $"Column.Object.end";
            sb.AppendLine(line);
            return sb.ToString();
        }
        /// <summary>
        /// Maps null to "&lt;null&gt;" and "" to "&lt;empty&gt;", and passes other text through
        /// unchanged.
        /// </summary>
        static string toDisplayString(string s)
        {
            if (s == null)
                return "<null>";
            if (string.IsNullOrEmpty(s))
                return "<empty>";
            return s;
        }
        /// <summary>
        /// Enum ToString gives the member name for a defined value and the decimal number
        /// otherwise. A leading digit marks the second case, which is rewritten as hex. For
        /// example, 4096 with no enum member first gives "4096" and is returned as "0x1000".
        /// </summary>
        static string tag2Name(MapiTagNames a_tag)
        {
            uint uiName = (uint)a_tag;
            string name = a_tag.ToString();
            if (name.Length < 1)
                return name;
            if (!char.IsNumber(name[0]))
                return name;
            return $"0x{uiName.ToString("X")}";

        }

    }
}
