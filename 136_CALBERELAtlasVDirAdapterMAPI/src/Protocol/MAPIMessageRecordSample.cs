/*
 * Carries a sample of table records as a protocol-buffers message. Each ColumnSample entry is one
 * record: a MAPIMessageCols whose columns hold property tags and string values. It round-trips
 * through protobuf-net with the same bool/out and null-returning methods as the column types, and
 * prints a nested text dump. MAPIMessageConverter turns a sample into a DataTable with one string
 * column per distinct tag and one row per record.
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
    public class MAPIMessageRecordSample
    {
        /// <summary>
        /// List order is the order in which the converter adds table rows.
        /// </summary>
        [ProtoMember(1)] public List<MAPIMessageCols> ColumnSample { get; set; }

        public int Count
        {
            get
            {
                if (ColumnSample == null) return 0;
                return ColumnSample.Count;
            }
        }
        /// <summary>
        /// Returns null when the list is null or i is at or past the end. Only the upper bound is
        /// checked, so i must not be negative. GetRecord behaves the same way.
        /// </summary>
        public MAPIMessageCols this[int i]
        {
            get
            {
                var rv = ColumnSample;
                if (rv == null) return null;
                if (i >= rv.Count) return null;
                return rv[i];
            }
        }
        public MAPIMessageCols GetRecord(int i)
        {
            var rv = ColumnSample;
            if (rv == null) return null;
            if (i >= rv.Count) return null;
            return rv[i];
        }

        /// <summary>
        /// Nested records and their columns are encoded inside the same stream. Any serializer
        /// exception gives false and a null output.
        /// </summary>
        public static bool Serialize(MAPIMessageRecordSample sample, out byte[] serializedSample)
        {
            serializedSample = null;
            if (sample == null) return false;

            bool rv = false;
            MemoryStream ms = new MemoryStream();
            try
            {
                Serializer.Serialize(ms, sample);
                serializedSample = ms.ToArray();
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
            byte[] serializedSample = null;
            if (MAPIMessageRecordSample.Serialize(this, out serializedSample))
            {
                return serializedSample;
            }
            return null;
        }

        /// <summary>
        /// Returns false for null input, a read exception or a null result from the serializer.
        /// </summary>
        public static bool Deserialize(byte[] serializedSample, out MAPIMessageRecordSample sample)
        {
            sample = null;
            if (serializedSample == null)
                return false;

            bool rv = false;
            try
            {
                MemoryStream ms = new MemoryStream(serializedSample);
                ms.Seek(0L, SeekOrigin.Begin);
                sample = Serializer.Deserialize<MAPIMessageRecordSample>(ms);
                if (sample != null)
                    rv = true;
            }
            catch (Exception)
            {
                rv = false;
            }
            return rv;
        }

        /// <summary>
        /// Folds every failure of the bool overload into a null return.
        /// </summary>
        public static MAPIMessageRecordSample Deserialize(byte[] serializedSample)
        {
            MAPIMessageRecordSample arv = null;
            if (MAPIMessageRecordSample.Deserialize(serializedSample, out arv))
            {
                return arv;
            }
            return null;
        }

        public string ToDisplayString()
        {
            return toDisplayString(this);
        }
        /// <summary>
        /// A null list writes a marker and stops. Otherwise each record's dump, which itself
        /// contains numbered column labels, sits between two identical "record (n)" lines. n counts
        /// records from zero.
        /// </summary>
        static string toDisplayString(MAPIMessageRecordSample recordSample)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            string line = $"RecordSample.Object.begin";
            sb.AppendLine(line);

            if (recordSample.ColumnSample == null)
            {
                line = $"RecordSample: <null>\n";
                sb.AppendLine(line);
                return sb.ToString();
            }
            int nCount = 0;
            foreach (MAPIMessageCols cols in recordSample.ColumnSample)
            {
                string recStr = cols.ToDisplayString();
                if (recStr != null)
                {
                    sb.AppendLine();
                    line = $"record ({nCount})";
                    sb.AppendLine(line);
                    sb.Append(recStr);
                    sb.Append(line);
                    sb.AppendLine();
                    nCount += 1;
                }
            }

            line = $"RecordSample.Object.end";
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

    }
}
