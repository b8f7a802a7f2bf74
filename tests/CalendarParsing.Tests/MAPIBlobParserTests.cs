/*
 * Builds recurrence and time-zone blobs byte by byte with a little-endian writer and checks what
 * MAPICalParser and MAPITZParser read back from them. Blob chains writes of 8, 16 and 32-bit
 * fields, and R turns a date into minutes since 1601-01-01. Tail appends what follows each
 * recurrence pattern: the version fields, the start and end time offsets and the exception count.
 * Daily and MonthlyNthWithException are shared by the parsing and printing tests. The last test
 * cuts bytes off the daily blob to check that both parsers give null for input that ends early.
 */
using System;
using System.IO;
using System.Text;
using UMSMAPICalWrapper;
using Xunit;

namespace CalendarParsing.Tests
{
    /// <summary>
    /// Blobs written field by field after the published [MS-OXOCAL] layout (little endian).
    /// </summary>
    public class MAPIBlobParserTests
    {
        /// <summary>
        /// Each write helper truncates its int arguments to the field width and returns the same
        /// Blob, so fields can be chained in layout order.
        /// </summary>
        class Blob
        {
            readonly MemoryStream m_stream = new MemoryStream();
            readonly BinaryWriter m_writer;
            public Blob() { m_writer = new BinaryWriter(m_stream); }
            public Blob U8(params int[] values) { foreach (int v in values) m_writer.Write((byte)v); return this; }
            public Blob U16(params int[] values) { foreach (int v in values) m_writer.Write((ushort)v); return this; }
            public Blob U32(params int[] values) { foreach (int v in values) m_writer.Write(v); return this; }
            public Blob Bytes(byte[] bytes) { m_writer.Write(bytes); return this; }
            /// <summary>
            /// Flushes the writer so the stream holds every written field before it is copied out.
            /// </summary>
            public byte[] ToArray() { m_writer.Flush(); return m_stream.ToArray(); }
        }

        /// <summary>
        /// Whole minutes from 1601-01-01 to the value, cast to int; for example, 1601-01-01 09:00
        /// gives 540 and 1601-01-07 gives 6 × 1440 = 8640.
        /// </summary>
        static int R(DateTime value) => (int)(value - new DateTime(1601, 1, 1)).TotalMinutes;

        /// <summary>
        /// Writes 0x3006, the writer version, the start and end offsets in minutes after midnight,
        /// and a 16-bit exception count; the exception blob passes 0x3009, for which it also writes
        /// ChangeHighlight.
        /// </summary>
        static Blob Tail(Blob blob, int writerVersion2, int startOffset, int endOffset, int exceptions) =>
            blob.U32(0x3006, writerVersion2, startOffset, endOffset).U16(exceptions);

        /// <summary>
        /// A pattern repeating every 1440 minutes, with ten occurrences from 2024-03-04 to
        /// 2024-03-13, running 09:00 to 09:30 (offsets 540 and 570) and having no exceptions. The
        /// closing two zeros are the empty reserved block sizes around the exception data.
        /// </summary>
        static byte[] Daily() =>
            Tail(new Blob().U16(0x3004, 0x3004, 0x200A, 0x0000, 0).U32(R(new DateTime(1601, 1, 1, 9, 0, 0)), 1440, 0)
                .U32(0x2022, 10, 1, 0, 0, R(new DateTime(2024, 3, 4)), R(new DateTime(2024, 3, 13))), 0x3008, 540, 570, 0)
            .U32(0, 0).ToArray();

        [Fact]
        public void ParsesDailyAndEveryTwoWeeksPatterns()
        {
            CalAppointmentRecurrencePattern daily = MAPICalParser.Parse(Daily());
            CalRecurrencePattern d = daily.RecurrencePattern;
            Assert.Equal(CalRecurFrequency.ORB_DAILY, d.RecurFrequency);
            Assert.Equal(CalPatternType.Minute, d.PatternType);
            Assert.Equal(1440, d.Period);
            Assert.Equal((int)CalEndType.endtype_count, d.EndType);
            Assert.Equal(10, d.OccurrenceCount);
            Assert.Equal(CalFirstDOW.Monday, d.FirstDOW);
            Assert.Equal(new DateTime(2024, 3, 4), d.StartDate);
            Assert.Equal(new DateTime(2024, 3, 13), d.EndDate);
            // The end offset of 570 minutes is read as 09:30.
            Assert.Equal(new TimeSpan(9, 30, 0), daily.EndTimeOffset.TimeOfDay);
            Assert.Empty(daily.ExceptionInfoList);

            // Mon|Wed|Fri every 2 weeks, no end
            byte[] weeklyBlob = Tail(new Blob().U16(0x3004, 0x3004, 0x200B, 0x0001, 0).U32(R(new DateTime(1601, 1, 7)), 2, 0, 0x2A)
                .U32(0x2023, 10, 0, 0, 0, R(new DateTime(2024, 3, 4)), 0x5AE980DF), 0x3008, 480, 540, 0).U32(0, 0).ToArray();
            // 0x2A sets bits 1, 3 and 5, which the test expects as Monday, Wednesday and Friday; a
            // FirstDOW of 0 gives Sunday, and the period of 2 counts weeks.
            CalRecurrencePattern w = MAPICalParser.Parse(weeklyBlob).RecurrencePattern;
            Assert.Equal(CalRecurFrequency.ORB_WEEKLY, w.RecurFrequency);
            Assert.Equal(CalPatternType.Week, w.PatternType);
            Assert.Equal(2, w.Period);
            Assert.Equal(CalPatternTypeSpecific.rdfMon | CalPatternTypeSpecific.rdfWed | CalPatternTypeSpecific.rdfFri, w.PatternTypeSpecific.WeekRecurrencePattern);
            Assert.Equal(CalFirstDOW.Sunday, w.FirstDOW);
            // The end type used for no end, together with its end value, is expected to come back
            // as 4500-12-31 23:59.
            Assert.Equal(new DateTime(4500, 12, 31, 23, 59, 0), w.EndDate);
        }

        /// <summary>
        /// The exception fields follow the override flags in flag order. Subject and location are
        /// each written as a length plus one, the plain length and the 8-bit bytes, followed by
        /// reminder delta 15 and busy status 2. The extended part repeats the three times and
        /// carries the texts as UTF-16 with character counts 11 and 6.
        /// </summary>
        static byte[] MonthlyNthWithException()
        {
            // The original date is written as the pattern's one deleted instance and the new date
            // as its one modified instance.
            DateTime original = new DateTime(2024, 4, 9, 10, 0, 0), moved = new DateTime(2024, 4, 10, 14, 0, 0);
            byte[] ansiSubject = Encoding.ASCII.GetBytes("Moved"), ansiLocation = Encoding.ASCII.GetBytes("Room 1");
            const int flags = AroOverrideFlags.Subject | AroOverrideFlags.ReminderDelta | AroOverrideFlags.Location | AroOverrideFlags.BusyStatus;
            // 2nd Tuesday every month until 2024-12-10; the April instance moved to the 10th
            Blob blob = Tail(new Blob().U16(0x3004, 0x3004, 0x200C, 0x0003, 0).U32(R(new DateTime(1601, 1, 1)), 1, 0, CalPatternTypeSpecific.rdfTue, CalPatternTypeSpecific.rpn2nd)
                .U32(0x2021, 9, 1, 1, R(original.Date), 1, R(moved.Date), R(new DateTime(2024, 3, 12)), R(new DateTime(2024, 12, 10))), 0x3009, 600, 660, 1)
                .U32(R(moved), R(moved.AddHours(1)), R(original)).U16(flags)
                .U16(ansiSubject.Length + 1, ansiSubject.Length).Bytes(ansiSubject).U32(15)
                .U16(ansiLocation.Length + 1, ansiLocation.Length).Bytes(ansiLocation).U32(2)
                .U32(0) // ReservedBlock1
                .U32(4, 0, 0) // ChangeHighlight (WriterVersion2 0x3009), ReservedBlockEE1
                .U32(R(moved), R(moved.AddHours(1)), R(original))
                .U16(11).Bytes(Encoding.Unicode.GetBytes("Verschoben\u00FC")).U16(6).Bytes(Encoding.Unicode.GetBytes("Raum 1"))
                .U32(0, 0); // ReservedBlockEE2, ReservedBlock2
            return blob.ToArray();
        }

        [Fact]
        public void ParsesMonthlyNthPatternWithException()
        {
            CalAppointmentRecurrencePattern monthly = MAPICalParser.Parse(MonthlyNthWithException());
            CalRecurrencePattern p = monthly.RecurrencePattern;
            Assert.Equal(CalRecurFrequency.ORB_MONTHLY, p.RecurFrequency);
            Assert.Equal(CalPatternType.MonthNth, p.PatternType);
            Assert.Equal(CalPatternTypeSpecific.rdfTue, p.PatternTypeSpecific.DayOfWeek);
            Assert.Equal(CalPatternTypeSpecific.rpn2nd, p.PatternTypeSpecific.N);
            Assert.Equal((int)CalEndType.endtype_enddate, p.EndType);
            // The deleted and modified lists hold dates only, taken from the day values written
            // into the pattern.
            Assert.Equal(new DateTime(2024, 4, 9), Assert.Single(p.DeletedInstanceDates).Value);
            Assert.Equal(new DateTime(2024, 4, 10), Assert.Single(p.ModifiedInstanceDates).Value);
            Assert.Equal(new DateTime(2024, 12, 10), p.EndDate);
            // 600 minutes after midnight, as passed to Tail.
            Assert.Equal(new TimeSpan(10, 0, 0), monthly.StartTimeOffset.TimeOfDay);

            CalExceptionInfo info = Assert.Single(monthly.ExceptionInfoList);
            Assert.Equal(new DateTime(2024, 4, 10, 14, 0, 0), info.StartDateTime);
            Assert.Equal(new DateTime(2024, 4, 10, 15, 0, 0), info.EndDateTime);
            Assert.Equal(new DateTime(2024, 4, 9, 10, 0, 0), info.OriginalStartDate);
            Assert.Equal(2, info.BusyStatus);
            // the Unicode texts of the extended exception replace the 8-bit ones
            Assert.Equal("Verschoben\u00FC", info.Subject);
            Assert.Equal("Raum 1", info.Location);
        }

        [Fact]
        public void ParsesTimeZoneDefinitionWithDaylightRules()
        {
            // The header length 6 + 2 × name length covers the reserved field, the name length,
            // the UTF-16 name and the rule count. cbRule 0x3E (62) covers the rule's bytes after
            // that field: flags, year, 14 reserved bytes, three 4-byte biases and two 16-byte
            // dates.
            const string keyName = "W. Europe Standard Time";
            // rule 2007: daylight from the last Sunday of March 02:00, standard from the last Sunday of October 03:00
            byte[] blob = new Blob().U8(2, 1).U16(6 + 2 * keyName.Length, 2, keyName.Length).Bytes(Encoding.Unicode.GetBytes(keyName)).U16(1)
                .U8(2, 1).U16(0x3E, 0x0002, 2007).Bytes(new byte[14]).U32(-60, 0, -60)
                .U16(0, 10, 0, 5, 3, 0, 0, 0)
                .U16(0, 3, 0, 5, 2, 0, 0, 0).ToArray();

            // Day 5 with weekday 0 is taken as the last Sunday of the month in the rule's year,
            // which is October 28 and March 25 in 2007.
            CalTimeZoneDefinition definition = MAPITZParser.Parse(blob);
            Assert.Equal(keyName, definition.KeyName);
            CalTZRule rule = Assert.Single(definition.TZRules);
            Assert.Equal(0x0002, rule.TZRuleFlags);
            Assert.Equal(2007, rule.WYear);
            Assert.Equal(-60, rule.Bias);
            Assert.Equal(-60, rule.DaylightBias);
            Assert.Equal(new DateTime(2007, 10, 28, 3, 0, 0), rule.StandardDate);
            Assert.Equal(new DateTime(2007, 3, 25, 2, 0, 0), rule.DaylightDate);
        }

        [Fact]
        public void PrintsBlobAsTextAndTruncatedBlobsGiveNull()
        {
            // Print renders the same blob as text; the flags 0x0035 shown in the output are the OR
            // of the four override flags set in the blob.
            string text = MAPICalParser.Print(MonthlyNthWithException());
            Assert.Contains("RecurFrequency: 0x200C", text);
            Assert.Contains("PatternTypeSpecific: 4 N: 2", text);
            Assert.Contains("DeletedInstanceDate: 2024-04-09 00:00", text);
            Assert.Contains("Exception: 2024-04-10 14:00 - 2024-04-10 15:00 OriginalStartDate: 2024-04-09 10:00 OverrideFlags: 0x0035 Subject: Verschoben\u00FC Location: Raum 1 BusyStatus: 2", text);

            // Dropping the last five bytes cuts into the closing reserved block sizes, so reading
            // runs past the end; both Parse and Print must return null rather than throw.
            byte[] daily = Daily(), truncated = new byte[daily.Length - 5];
            Array.Copy(daily, truncated, truncated.Length);
            Assert.Null(MAPICalParser.Parse(truncated));
            Assert.Null(MAPICalParser.Print(truncated));
            // Three bytes hold only the two version bytes and half of the header length, so the
            // time-zone parser gives null too.
            Assert.Null(MAPITZParser.Parse(new byte[] { 2, 1, 0 }));
        }
    }
}
