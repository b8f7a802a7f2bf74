/*
 * Packs a recurrence pattern into a fixed 32-byte binary record and unpacks it again, and also
 * converts it to and from DataContract XML. ToBytes writes the layout described in the comment
 * below, little-endian, through BinaryWriter. FromBytes checks the version byte and the length,
 * then reads the same fields in the same order, so the two methods must change together. Clone
 * round-trips through these two methods, and ToDisplayString hands its formatting to
 * CalendarSyncHelperFunctions.printObject.
 */
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    public struct RecurrencePatternBlob_t
    {
        /// <summary>
        /// The layout totals 32 bytes: the version plus three reserved bytes (4), four single-byte
        /// enums (4), four Int32 values (16) and one Int64 end value (8). ToBytes writes into a
        /// buffer of exactly this size, and a MemoryStream over a fixed array cannot grow, so a
        /// longer layout would throw.
        /// </summary>
        public const int RECURRENCE_PATTERN_BLOB_BYTECOUNT = 32; // Size of binary recurrence pattern blob in Bytes.
        public const byte RECURRENCE_PATTERN_BLOB_VERSION = 1; // Version of binary recurrence pattern blob.

        //RPBOV1 - RES1 - RES2 - RES3 - RecurrenceType - RecurrenceEndKind - RecurrenceCalendarType - FirstDayOfWeek - RecurrencePeriod - RecurrenceTypeSpecificParameter1 - RecurrenceTypeSpecificParameter2 - RecurrenceTypeSpecificParameter3 - EndAfter[occurences, date, none]
        //RPBOV1: Recurrence Pattern BLOB format version 1
        //RES*:	Reserved bytes (3x) that have to be 0x00 for future compatibility.
        //RecurrenceType: RecurrenceType_t
        //RecurrenceEndKind: RecurrenceEndKind_t
        //RecurrenceCalendarType: CalendarType_t
        //FirstDayOfWeek: System.DayOfWeek as int.
        //RecurrencePeriod: zero means "no period"/period not defined
        //RecurrenceTypeSpecificParameter[1,2,3]: Depends on recurrence type:
        //Repeat_every_nth_day and Repeat_every_workingday: <none>
        //Repeat_on_DayOfMonth_of_every_nth_month: Param1 = DayOfMonth
        //Repeat_on_DayOfMonth_of_Month_every_nth_year: Param1 = DayOfMonth, Param2 = Month
        //Repeat_on_DaysOfWeek_of_every_nth_week: Param1 = CalendarDatabase.DayOfWeekMask value
        //Repeat_on_mth_DayOfWeek_in_Month_every_nth_year: Param1 = OccurenceOfDayOfWeekInMonth_t, Param2 = CalendarDatabase.DayOfWeekMask value, Param3 = Month
        //Repeat_on_mth_DayOfWeek_of_every_nth_month: Param1 = OccurenceOfDayOfWeekInMonth_t, Param2 = CalendarDatabase.DayOfWeekMask value
        //EndAfter[occurences, date, none]: if RecurrenceEndKind=EndAfterOccurences: End after (EndAfter) occurences; if RecurrenceEndKind=EndByDate: End at date (EndAfter = EndAfterDate.ToBinary()); if RecurrenceEndKind=NoEndDate: No end (EndAfter!=don't care).

        public RecurrenceType_t RecurrenceType { get; set; }
        public RecurrenceEndKind_t RecurrenceEndKind { get; set; }
        public CalendarType_t CalendarType { get; set; }
        public System.DayOfWeek FirstDayOfWeek { get; set; }
        public int RecurrencePeriod { get; set; }
        public int RecurrenceTypeSpecificParameter1 { get; set; }
        public int RecurrenceTypeSpecificParameter2 { get; set; }
        public int RecurrenceTypeSpecificParameter3 { get; set; }
        /// <summary>
        /// Only one of these two end values is stored, chosen by RecurrenceEndKind. The other one
        /// is not written, and after FromBytes it keeps its default.
        /// </summary>
        public int EndAfterNumberOfOccurrences { get; set; }
        public DateTime EndAfterDate { get; set; }

        public byte[] ToBytes()
        {
            // The array is the stream's backing store, so the writes land directly in blob, which
            // is returned after the writers are disposed.
            byte[] blob = new byte[RECURRENCE_PATTERN_BLOB_BYTECOUNT];
            using (MemoryStream MS = new MemoryStream(blob))
            {
                using (BinaryWriter BW = new BinaryWriter(MS))
                {
                    BW.Write(RECURRENCE_PATTERN_BLOB_VERSION);
                    BW.Write((byte)0);
                    BW.Write((byte)0);
                    BW.Write((byte)0);
                    // Each enum is narrowed to one byte, so values above 255 would lose their high
                    // bits.
                    BW.Write((byte)RecurrenceType);
                    BW.Write((byte)RecurrenceEndKind);
                    BW.Write((byte)CalendarType);
                    BW.Write((byte)FirstDayOfWeek);
                    BW.Write(RecurrencePeriod);
                    BW.Write(RecurrenceTypeSpecificParameter1);
                    BW.Write(RecurrenceTypeSpecificParameter2);
                    BW.Write(RecurrenceTypeSpecificParameter3);
                    // The last eight bytes depend on the end kind: the occurrence count widened to
                    // Int64, the date's ToBinary form (which keeps its DateTimeKind), or zero for
                    // any other kind.
                    switch (RecurrenceEndKind)
                    {
                        case RecurrenceEndKind_t.EndAfterOccurrences:
                            BW.Write((Int64)EndAfterNumberOfOccurrences);
                            break;
                        case RecurrenceEndKind_t.EndByDate:
                            BW.Write(EndAfterDate.ToBinary());
                            break;
                        default:
                            BW.Write((Int64)0);
                            break;
                    }
                }
            }
            return blob;
        }

        public static RecurrencePatternBlob_t FromBytes(byte[] a_PatternBlob)
        {
            if (a_PatternBlob == null) throw new ArgumentNullException("a_PatternBlob");
            byte blobVersion = 0;
            // An empty array leaves blobVersion at 0. That fails the version check and gives the
            // unknown-version exception rather than an index error.
            if (a_PatternBlob.Length > 0) blobVersion = a_PatternBlob[0];
            if (blobVersion == RECURRENCE_PATTERN_BLOB_VERSION)
            {
                // The length is checked only once the version matches. For example, a 31-byte
                // array starting with 1 throws here, while a 32-byte array starting with 2 falls
                // through to the unknown-version exception.
                if (a_PatternBlob.Length != RECURRENCE_PATTERN_BLOB_BYTECOUNT) throw new ArgumentException(string.Format("Recurrence Pattern BLOB must be {0} bytes long", RECURRENCE_PATTERN_BLOB_BYTECOUNT), "a_PatternBlob");
                RecurrencePatternBlob_t resultBlob = new RecurrencePatternBlob_t();
                using (MemoryStream MS = new MemoryStream(a_PatternBlob))
                {
                    using (BinaryReader BR = new BinaryReader(MS))
                    {
                        // Skips the version byte and the three reserved bytes without checking
                        // that the reserved ones are zero.
                        BR.ReadBytes(4);
                        resultBlob.RecurrenceType = (RecurrenceType_t)BR.ReadByte();
                        resultBlob.RecurrenceEndKind = (RecurrenceEndKind_t)BR.ReadByte();
                        resultBlob.CalendarType = (CalendarType_t)BR.ReadByte();
                        resultBlob.FirstDayOfWeek = (DayOfWeek)BR.ReadByte();
                        resultBlob.RecurrencePeriod = BR.ReadInt32();
                        resultBlob.RecurrenceTypeSpecificParameter1 = BR.ReadInt32();
                        resultBlob.RecurrenceTypeSpecificParameter2 = BR.ReadInt32();
                        resultBlob.RecurrenceTypeSpecificParameter3 = BR.ReadInt32();
                        // For an end kind outside the three known values, the trailing eight bytes
                        // are not read, and both end fields keep their defaults.
                        switch (resultBlob.RecurrenceEndKind)
                        {
                            case RecurrenceEndKind_t.EndAfterOccurrences:
                                resultBlob.EndAfterNumberOfOccurrences = (int)(BR.ReadInt64());
                                break;
                            case RecurrenceEndKind_t.EndByDate:
                                resultBlob.EndAfterDate = DateTime.FromBinary(BR.ReadInt64());
                                break;
                            case RecurrenceEndKind_t.NoEndDate:
                                BR.ReadInt64();
                                break;
                        }
                        return resultBlob;
                    }
                }
            }
            throw new ArgumentException(string.Format("Unknown {0} Version {1} (expected {2})", "RecurrencePatternBlob_t", blobVersion, RECURRENCE_PATTERN_BLOB_VERSION), "a_PatternBlob");
        }

        /// <summary>
        /// This copy goes through serialisation, so it carries only what the blob stores. For
        /// example, with EndByDate, EndAfterNumberOfOccurrences comes back as 0.
        /// </summary>
        public RecurrencePatternBlob_t Clone()
        {
            return RecurrencePatternBlob_t.FromBytes(ToBytes());
        }

        public string ToDisplayString()
        {
            StringBuilder sb = new StringBuilder();

            // Any exception from printObject is swallowed, and the method returns an empty string
            // instead.
            try
            {
                CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSyncHelperFunctions.printObject(sb, this, null, null, 0, 5);
                return sb.ToString();
            }
            catch
            {
            }
            return "";
        }

        public string ToXml()
        {
            // Serialises the struct with DataContractSerializer into an indented XML string;
            // FromXml reads the same form back.
            DataContractSerializer serializer = new DataContractSerializer(typeof(RecurrencePatternBlob_t));
            using (StringWriter SW = new StringWriter())
            {
                using (XmlTextWriter XTW = new XmlTextWriter(SW))
                {
                    XTW.Formatting = Formatting.Indented;
                    serializer.WriteObject(XTW, this);
                    return SW.ToString();
                }
            }
        }

        /// <summary>
        /// Returns null both for null input and for any parse or deserialisation failure, so
        /// callers cannot tell the two cases apart.
        /// </summary>
        public static RecurrencePatternBlob_t? FromXml(string a_xml)
        {
            if (a_xml == null) return null;
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(RecurrencePatternBlob_t));
                using (StringReader SR = new StringReader(a_xml))
                {
                    using (XmlTextReader XTR = new XmlTextReader(SR))
                    {
                        // With DTD processing prohibited, input that contains a DOCTYPE throws and
                        // so yields null. Clearing XmlResolver stops external resources from being
                        // fetched.
                        XTR.DtdProcessing = DtdProcessing.Prohibit;
                        XTR.XmlResolver = null;
                        return (RecurrencePatternBlob_t)serializer.ReadObject(XTR);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
