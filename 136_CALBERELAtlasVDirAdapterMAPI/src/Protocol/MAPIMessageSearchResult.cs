/*
 * Defines three protobuf-net messages for search results: a single tag and string value pair, a
 * result holding a list of such pairs with a result code, and a result set holding a list of
 * results plus a message id, timestamp and result code. Each type has the same static Serialize
 * and Deserialize pair, which reports failure through a bool and a null output, plus overloads
 * that return the bytes or the object, or null. Count and the indexers give null-tolerant access
 * to the lists. The dumps nest: the set calls each result's ToDisplayString, and each result calls
 * each value's.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ProtoBuf;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    /// <summary>
    /// One property of a found object. CLTMAPIMessageResultEncoder.Decode turns TagValue into a
    /// DateTime for PT_SYSTIME, into a byte array for PT_BINARY, and leaves it as the hex string
    /// for entry ids and all other types.
    /// </summary>
    [ProtoContract]
    public class MAPIMessageSearchResultValue
    {
        /// <summary>
        /// IsRequired makes the tag always written, even when it is 0.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public int TagName { get; set; }

        [ProtoMember(2)]
        public string TagValue { get; set; }



        /// <summary>
        /// Returns false with a null output for a null value or when protobuf-net throws; the
        /// exception is discarded.
        /// </summary>
        public static bool Serialize(MAPIMessageSearchResultValue value, out byte[] serializedValue)
        {
            bool succeeded = false;

            serializedValue = null;

            if (value == null) { return false; }

            var stream = new MemoryStream();

            try
            {
                ProtoBuf.Serializer.Serialize<MAPIMessageSearchResultValue>(stream, value);
                serializedValue = stream.ToArray();
                succeeded = true;
            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        /// <summary>
        /// Returns null on failure rather than throwing.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] serializedValue = null;

            if (Serialize(this, out serializedValue))
            {
                return serializedValue;
            }

            return null;
        }


        /// <summary>
        /// Gives false for null input, for a parse exception, or for a null result; after an
        /// exception, resultValue stays null.
        /// </summary>
        public static bool Deserialize(byte[] serializedValue, out MAPIMessageSearchResultValue resultValue)
        {
            resultValue = null;

            if (serializedValue == null) { return false; }

            bool succeeded = false;

            try
            {
                var stream = new MemoryStream(serializedValue);
                stream.Seek(0, SeekOrigin.Begin);

                resultValue = Serializer.Deserialize<MAPIMessageSearchResultValue>(stream);

                if (resultValue != null)
                {
                    succeeded = true;
                }

            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        public static MAPIMessageSearchResultValue Deserialize(byte[] serializedValue)
        {
            MAPIMessageSearchResultValue resultValue = null;

            if (Deserialize(serializedValue, out resultValue)) { return resultValue; }

            return null;
        }

        public string ToDisplayString()
        {
            return toDisplayString(this);
        }

        private static string toDisplayString(MAPIMessageSearchResultValue value)
        {

            var sb = new StringBuilder();

            sb.AppendLine();

            string s;

            // The cast never fails: an int with no matching MapiTagNames member prints as its
            // number through the enum's ToString.
            var tagName = (MapiTagNames)value.TagName;
            // "X" gives uppercase hex without padding, e.g. 255 prints as 0xFF; a negative tag
            // prints as the eight hex digits of its bit pattern.
            s = String.Format("TagName: 0x{0}  ({1})", value.TagName.ToString("X"), tagName.ToString());
            sb.AppendLine(s);

            var sv = value.TagValue;
            // Only null is replaced with a marker; an empty value prints as nothing after
            // "TagValue: ".
            if (sv == null) { sv = "<null>"; }


            s = String.Format("TagValue: {0}", sv);
            sb.AppendLine(s);

            return sb.ToString();
        }


    }


    [ProtoContract]
    public class MAPIMessageSearchResult
    {
        /// <summary>
        /// Opens and closes each result's dump, so consecutive results in a result set stand apart.
        /// </summary>
        const string newObjectSeparator = "----------------------------------------------------------------------";


        [ProtoMember(1)]
        public List<MAPIMessageSearchResultValue> ResultValues { get; set; }

        [ProtoMember(2)]
        public int ResultCode { get; set; }


        /// <summary>
        /// Returns 0 when the list is null, so callers can loop from 0 to Count without a null
        /// check.
        /// </summary>
        public int Count
        {
            get
            {
                var list = this.ResultValues;

                if (list == null) { return 0; }

                return list.Count;
            }
        }

        /// <summary>
        /// Returns null for a missing list or for an index at or past the end; negative indices are
        /// not checked here and go straight to the list indexer, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public MAPIMessageSearchResultValue this[int i]
        {
            get
            {
                var list = this.ResultValues;

                if (list == null) { return null; }
                if (i >= list.Count) { return null; }

                return list[i];
            }
        }

        /// <summary>
        /// Same failure rules as the value's Serialize: a null input or a serializer exception
        /// gives false and a null array.
        /// </summary>
        public static bool Serialize(MAPIMessageSearchResult result, out byte[] serializedResult)
        {
            bool succeeded = false;

            serializedResult = null;

            if (result == null) { return false; }

            var stream = new MemoryStream();

            try
            {
                ProtoBuf.Serializer.Serialize<MAPIMessageSearchResult>(stream, result);
                serializedResult = stream.ToArray();
                succeeded = true;
            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        public byte[] Serialize()
        {
            byte[] serializedResult = null;

            if (Serialize(this, out serializedResult))
            {
                return serializedResult;
            }

            return null;
        }


        /// <summary>
        /// Gives false for null input, an exception, or a null result, leaving result null.
        /// </summary>
        public static bool Deserialize(byte[] serializedResult, out MAPIMessageSearchResult result)
        {
            result = null;

            if (serializedResult == null) { return false; }

            bool succeeded = false;

            try
            {
                var stream = new MemoryStream(serializedResult);
                stream.Seek(0, SeekOrigin.Begin);

                result = Serializer.Deserialize<MAPIMessageSearchResult>(stream);

                if (result != null)
                {
                    succeeded = true;
                }

            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        public static MAPIMessageSearchResult Deserialize(byte[] serializedResult)
        {
            MAPIMessageSearchResult result = null;

            if (Deserialize(serializedResult, out result)) { return result; }

            return null;
        }



        public string ToDisplayString()
        {
            return toDisplayString(this);
        }

        /// <summary>
        /// With a null list the method returns right after the begin line, so neither the end line
        /// nor the closing separator appears.
        /// </summary>
        private static string toDisplayString(MAPIMessageSearchResult result)
        {
            var sb = new StringBuilder();

            sb.AppendLine();

            sb.AppendLine(newObjectSeparator);


            string s = String.Format("MAPIMessageSearchResult.Object.begin");
            sb.AppendLine(s);

            if (result.ResultValues == null)
            {
                s = String.Format("ResultValues: <null>\n");
                sb.AppendLine(s);

                return sb.ToString();
            }

            int index = 0;

            // Null entries are skipped without advancing index, so the labels count printed values
            // only: for [a, null, b] they are "value (0)" and "value (1)".
            foreach (var t in result.ResultValues)
            {
                if (t == null) { continue; }

                s = String.Format("value ({0})", index);
                sb.AppendLine(s);

                // Each value's dump begins with its own blank line.
                s = t.ToDisplayString(); //<--
                sb.AppendLine(s);

                index++;
            }


            s = String.Format("MAPIMessageSearchResult.Object.end");
            sb.AppendLine(s);

            sb.AppendLine(newObjectSeparator);

            return sb.ToString();
        }

    }


    /// <summary>
    /// The outer message: a list of per-object results together with an id, a timestamp and an
    /// overall result code.
    /// </summary>
    [ProtoContract]
    public class MAPIMessageSearchResultSet
    {
        [ProtoMember(1)]
        public List<MAPIMessageSearchResult> SearchResults { get; set; }

        /// <summary>
        /// MessageId and MessageTimestamp have the same names and types as fields 7 and 8 of
        /// MAPIMessageSearchConfig.
        /// </summary>
        [ProtoMember(2)]
        public int MessageId { get; set; }

        [ProtoMember(3)]
        public long MessageTimestamp { get; set; }

        [ProtoMember(4)]
        public int ResultCode { get; set; }


        /// <summary>
        /// Returns 0 when SearchResults is null.
        /// </summary>
        public int Count
        {
            get
            {
                var list = this.SearchResults;

                if (list == null) { return 0; }

                return list.Count;
            }
        }

        /// <summary>
        /// Same rules as the result's indexer: null for a missing list or an index at or past the
        /// end; negative indices are not caught here.
        /// </summary>
        public MAPIMessageSearchResult this[int i]
        {
            get
            {
                var list = this.SearchResults;

                if (list == null) { return null; }
                if (i >= list.Count) { return null; }

                return list[i];
            }
        }


        /// <summary>
        /// A null set or a serializer exception gives false and a null array.
        /// </summary>
        public static bool Serialize(MAPIMessageSearchResultSet resultSet, out byte[] serializedResultSet)
        {
            bool succeeded = false;

            serializedResultSet = null;

            if (resultSet == null) { return false; }

            var stream = new MemoryStream();

            try
            {
                ProtoBuf.Serializer.Serialize<MAPIMessageSearchResultSet>(stream, resultSet);
                serializedResultSet = stream.ToArray();
                succeeded = true;
            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        public byte[] Serialize()
        {
            byte[] serializedResultSet = null;

            if (Serialize(this, out serializedResultSet))
            {
                return serializedResultSet;
            }

            return null;
        }


        /// <summary>
        /// Gives false for null input, an exception, or a null result; after an exception,
        /// resultSet stays null.
        /// </summary>
        public static bool Deserialize(byte[] serializedResultSet, out MAPIMessageSearchResultSet resultSet)
        {
            resultSet = null;

            if (serializedResultSet == null) { return false; }

            bool succeeded = false;

            try
            {
                var stream = new MemoryStream(serializedResultSet);
                stream.Seek(0, SeekOrigin.Begin);

                resultSet = Serializer.Deserialize<MAPIMessageSearchResultSet>(stream);

                if (resultSet != null)
                {
                    succeeded = true;
                }

            }
            catch (Exception)
            {
                succeeded = false;
            }

            return succeeded;
        }

        public static MAPIMessageSearchResultSet Deserialize(byte[] serializedResultSet)
        {
            MAPIMessageSearchResultSet resultSet = null;

            if (Deserialize(serializedResultSet, out resultSet)) { return resultSet; }

            return null;
        }




        public string ToDisplayString()
        {
            return toDisplayString(this);
        }

        /// <summary>
        /// Unlike a single result, the set writes no separator lines of its own; each nested result
        /// supplies them.
        /// </summary>
        private static string toDisplayString(MAPIMessageSearchResultSet resultSet)
        {
            var sb = new StringBuilder();

            sb.AppendLine();

            string s = String.Format("MAPIMessageSearchResultSet.Object.begin");
            sb.AppendLine(s);


            s = String.Format("MessageId: {0}", resultSet.MessageId);
            sb.AppendLine(s);

            s = String.Format("MessageTimestamp: {0}", resultSet.MessageTimestamp);
            sb.AppendLine(s);

            s = String.Format("ResultCode: {0}", resultSet.ResultCode);
            sb.AppendLine(s);

            sb.AppendLine();

            // A null list ends the dump early, without the end line.
            if (resultSet.SearchResults == null)
            {
                s = String.Format("SearchResults: <null>\n");
                sb.AppendLine(s);

                return sb.ToString();
            }

            int index = 0;

            // Same skipping rule as for values: null results are skipped and do not use up an
            // index.
            foreach (var t in resultSet.SearchResults)
            {
                if (t == null) { continue; }

                s = String.Format("SearchResult ({0})", index);
                sb.AppendLine(s);

                s = t.ToDisplayString();//<--
                sb.AppendLine(s);

                index++;
            }



            s = String.Format("MAPIMessageSearchResultSet.Object.end");
            sb.AppendLine(s);

            return sb.ToString();
        }

    }
}
