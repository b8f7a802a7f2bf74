/*
 * Groups the columns of one record as a protocol-buffers message and round-trips it through
 * protobuf-net with the same bool/out and null-returning pattern as the other protocol types.
 * Count and the indexers treat a missing list as no columns. ToMap indexes columns by tag, keeping
 * the first of any duplicates. ToDisplayString nests each column's own dump between numbered
 * labels. The converter uses one instance as the column set of a config and as one record of a
 * sample.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using ProtoBuf;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    [ProtoContract]
    public class MAPIMessageCols
    {
        /// <summary>
        /// Every reader in this class tests for a null list before using it.
        /// </summary>
        [ProtoMember(1)] public List<MAPIMessageCol> Columns { get; set; }

        public int Count
        {
            get
            {
                if (Columns == null) return 0;
                return Columns.Count;
            }
        }
        /// <summary>
        /// Returns null when Columns is null or i is at or past the end. Only the upper bound is
        /// checked, so i must not be negative. GetColumn behaves the same way.
        /// </summary>
        public MAPIMessageCol this[int i]
        {
            get
            {
                var rv = Columns;
                if (rv == null) return null;
                if (i >= rv.Count) return null;
                return rv[i];
            }
        }
        public MAPIMessageCol GetColumn(int i)
        {
            var rv = Columns;
            if (rv == null) return null;
            if (i >= rv.Count) return null;
            return rv[i];
        }

        /// <summary>
        /// Has no ProtoMember attribute, so it is not part of the encoded bytes. ToMap builds a new
        /// dictionary and does not fill this property.
        /// </summary>
        public Dictionary<uint, MAPIMessageCol> ColumnMap { get; set; }
        public Dictionary<uint, MAPIMessageCol> ToMap()
        {
            return toMap(this.Columns);
        }

        /// <summary>
        /// Returns false with a null output for null input or any serializer exception.
        /// </summary>
        public static bool Serialize(MAPIMessageCols cols, out byte[] serializedCols)
        {
            serializedCols = null;
            if (cols == null) return false;

            bool rv = false;
            MemoryStream ms = new MemoryStream();
            try
            {
                Serializer.Serialize(ms, cols);
                serializedCols = ms.ToArray();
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
            byte[] serializedCols = null;
            if (MAPIMessageCols.Serialize(this, out serializedCols))
            {
                return serializedCols;
            }
            return null;
        }

        /// <summary>
        /// Returns false for null input, a read exception or a null result from the serializer.
        /// </summary>
        public static bool Deserialize(byte[] serializedCols, out MAPIMessageCols cols)
        {
            cols = null;
            if (serializedCols == null)
                return false;

            bool rv = false;
            try
            {
                MemoryStream ms = new MemoryStream(serializedCols);
                ms.Seek(0L, SeekOrigin.Begin);
                cols = Serializer.Deserialize<MAPIMessageCols>(ms);
                if (cols != null)
                    rv = true;
            }
            catch (Exception)
            {
                rv = false;
            }
            return rv;
        }

        public static MAPIMessageCols Deserialize(byte[] serializedCols)
        {
            MAPIMessageCols cols = null;
            if (MAPIMessageCols.Deserialize(serializedCols, out cols))
            {
                return cols;
            }
            return null;
        }

        public string ToDisplayString()
        {
            return toDisplayString(this);
        }
        /// <summary>
        /// A null list writes a marker and returns early. Otherwise each column's dump is preceded
        /// and followed by the same "column (n)" label, where n counts dumped columns from zero.
        /// </summary>
        static string toDisplayString(MAPIMessageCols cols)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            string line = $"Columns.Object.begin";
            sb.AppendLine(line);

            if (cols.Columns == null)
            {
                line = $"columns: <null>\n";
                sb.AppendLine(line);
                return sb.ToString();
            }
            int nCount = 0;
            foreach (MAPIMessageCol colx in cols.Columns)
            {
                string colStr = colx.ToDisplayString();
                if (colStr != null)
                {
                    sb.AppendLine();
                    line = $"column ({nCount})";
                    sb.AppendLine(line);
                    sb.Append(colStr);
                    sb.Append(line);
                    sb.AppendLine();
                    nCount += 1;
                }
            }

            line = $"Columns.Object.end";
            sb.AppendLine(line);
            return sb.ToString();
        }
        static string toDisplayString(string s)
        {
            if (s == null)
                return "<null>";
            if (string.IsNullOrEmpty(s))
                return "<empty>";
            return s;
        }
        /// <summary>
        /// Returns null for a null list and an empty map for an empty one. Null columns are
        /// skipped, and the first column for each tag wins. For example, tags 5, 5, 7 give two
        /// entries, with 5 mapped to the first column.
        /// </summary>
        static Dictionary<uint, MAPIMessageCol> toMap(List<MAPIMessageCol> cols)
        {
            if (cols == null)
                return null;
            Dictionary<uint, MAPIMessageCol> rv = new Dictionary<uint, MAPIMessageCol>();
            foreach (MAPIMessageCol col in cols)
            {
                if (col == null)
                    continue;
                uint tag = (uint)col.GetPropTag();
                if (rv.ContainsKey(tag))
                    continue;
                rv.Add(tag, col);
            }
            return rv;
        }

    }
}
