using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UMSMAPICalWrapper
{
    /// <summary>
    /// Reads PR_APPOINTMENT_RECUR, the AppointmentRecurrencePattern of [MS-OXOCAL]: a RecurrencePattern,
    /// the time offsets, ExceptionInfo and ExtendedException per changed instance. Little endian throughout.
    /// </summary>
    public partial class MAPICalParser
    {
        static readonly DateTime RTimeBase = new DateTime(1601, 1, 1);

        /// <summary>
        /// Returns the decoded pattern, or null when the buffer ends before the structure does
        /// </summary>
        public static CalAppointmentRecurrencePattern Parse(byte[] buffer)
        {
            // Only a buffer that is too short gives null. Other exceptions reach the caller, e.g.
            // from a null buffer, a negative block size or an RTime outside the DateTime range.
            try
            {
                return ReadAppointmentPattern(new BinaryReader(new MemoryStream(buffer)));
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }//end of Parse()

        /// <summary>
        /// RTime: minutes since 1601-01-01; an offset (minutes since midnight) gives a time on that day
        /// </summary>
        internal static DateTime FromRTime(int nRTime)
        {
            // Example: 1440 gives 1601-01-02 00:00; an offset of 540 gives 1601-01-01 09:00.
            return RTimeBase.AddMinutes(nRTime);
        }

        static CalAppointmentRecurrencePattern ReadAppointmentPattern(BinaryReader reader)
        {
            CalRecurrencePattern pattern = new CalRecurrencePattern();
            // Four bytes: the two 16-bit version numbers.
            reader.ReadInt32(); //ReaderVersion, WriterVersion
            int nFrequency = reader.ReadUInt16();
            // An undefined frequency becomes UDEF, so the enum never holds an undeclared value.
            pattern.RecurFrequency = Enum.IsDefined(typeof(CalRecurFrequency), nFrequency) ? (CalRecurFrequency)nFrequency : CalRecurFrequency.UDEF;
            int nPatternType = reader.ReadUInt16();
            // Types 0 to 4 and 10 to 12 are kept; any other value becomes Minute.
            bool bKnownType = (nPatternType <= 4) || (nPatternType >= 10 && nPatternType <= 12);
            pattern.PatternType = bKnownType ? (CalPatternType)nPatternType : CalPatternType.Minute;
            pattern.CalendarType = reader.ReadUInt16();
            pattern.FirstDateTime = FromRTime(reader.ReadInt32());
            pattern.Period = reader.ReadInt32();
            reader.ReadInt32(); //SlidingFlag

            // PatternTypeSpecific: none for daily, the day mask or day of month, plus N for the Nth types
            int nPattern = (nPatternType == 0) ? 0 : reader.ReadInt32();
            // N is present only for types 3 and 11.
            int nN = (nPatternType == 3 || nPatternType == 11) ? reader.ReadInt32() : 0;
            pattern.PatternTypeSpecific = new CalPatternTypeSpecific(nPattern, nN);

            pattern.EndType = reader.ReadInt32();
            pattern.OccurrenceCount = reader.ReadInt32();
            int nFirstDOW = reader.ReadInt32();
            // Values 1 to 6 are taken as they are; 0 and anything out of range give Sunday.
            pattern.FirstDOW = (nFirstDOW > 0 && nFirstDOW <= 6) ? (CalFirstDOW)nFirstDOW : CalFirstDOW.Sunday;
            // The deleted dates come before the modified dates. Each list has its own 4-byte
            // count; a count of zero or less gives an empty list.
            pattern.DeletedInstanceDates = ReadInstanceDates(reader);
            pattern.ModifiedInstanceDates = ReadInstanceDates(reader);
            pattern.StartDate = FromRTime(reader.ReadInt32());
            pattern.EndDate = FromRTime(reader.ReadInt32());

            CalAppointmentRecurrencePattern result = new CalAppointmentRecurrencePattern();
            result.RecurrencePattern = pattern;
            reader.ReadInt32(); //ReaderVersion2
            // Kept because it decides whether each ExtendedException starts with a ChangeHighlight
            // block.
            int nWriterVersion2 = reader.ReadInt32();
            result.StartTimeOffset = FromRTime(reader.ReadInt32());
            result.EndTimeOffset = FromRTime(reader.ReadInt32());
            int nExceptions = reader.ReadUInt16();
            result.ExceptionInfoList = new List<CalExceptionInfo>();
            for (int i = 0; i < nExceptions; i++)
            {
                result.ExceptionInfoList.Add(ReadExceptionInfo(reader));
            }
            // The ExtendedExceptions follow ReservedBlock1, one per ExceptionInfo and in the same
            // order. They depend on each info's flags, so every ExceptionInfo must be read first.
            SkipBlock(reader); //ReservedBlock1
            foreach (CalExceptionInfo info in result.ExceptionInfoList)
            {
                ReadExtendedException(reader, info, nWriterVersion2);
            }
            // Any bytes left after the last ExtendedException are not read.
            return result; //ReservedBlock2 holds nothing of use
        }//end of ReadAppointmentPattern()

        static List<CalInstanceDate> ReadInstanceDates(BinaryReader reader)
        {
            int nCount = reader.ReadInt32();
            List<CalInstanceDate> dates = new List<CalInstanceDate>();
            for (int i = 0; i < nCount; i++)
            {
                CalInstanceDate date = new CalInstanceDate();
                date.Value = FromRTime(reader.ReadInt32());
                dates.Add(date);
            }
            return dates;
        }

        static CalExceptionInfo ReadExceptionInfo(BinaryReader reader)
        {
            CalExceptionInfo info = new CalExceptionInfo();
            info.StartDateTime = FromRTime(reader.ReadInt32());
            info.EndDateTime = FromRTime(reader.ReadInt32());
            info.OriginalStartDate = FromRTime(reader.ReadInt32());
            int nFlags = info.OverrideFlags = reader.ReadUInt16();
            // A text has two lengths. The first counts the terminator and is skipped; the second
            // is the number of bytes read.
            if ((nFlags & AroOverrideFlags.Subject) != 0)
            {
                reader.ReadUInt16(); //SubjectLength (with the terminator)
                info.Subject = Encoding.Default.GetString(reader.ReadBytes(reader.ReadUInt16()));
            }
            // The field order is Subject, MeetingType, ReminderDelta, Reminder, Location,
            // BusyStatus, Attachment, SubType, ApptColor. The skip sets are split around Location
            // and BusyStatus to keep that order.
            SkipValues(reader, nFlags & (AroOverrideFlags.MeetingType | AroOverrideFlags.ReminderDelta | AroOverrideFlags.Reminder));
            if ((nFlags & AroOverrideFlags.Location) != 0)
            {
                reader.ReadUInt16(); //LocationLength (with the terminator)
                info.Location = Encoding.Default.GetString(reader.ReadBytes(reader.ReadUInt16()));
            }
            if ((nFlags & AroOverrideFlags.BusyStatus) != 0)
            {
                info.BusyStatus = reader.ReadInt32();
            }
            SkipValues(reader, nFlags & (AroOverrideFlags.Attachment | AroOverrideFlags.SubType | AroOverrideFlags.ApptColor));
            return info;
        }//end of ReadExceptionInfo()

        /// <summary>
        /// The extended exception carries subject and location as Unicode; they replace the 8-bit texts
        /// </summary>
        static void ReadExtendedException(BinaryReader reader, CalExceptionInfo info, int nWriterVersion2)
        {
            // ChangeHighlight is present only from writer version 0x3009 on.
            if (nWriterVersion2 >= 0x3009)
            {
                SkipBlock(reader); //ChangeHighlight
            }
            SkipBlock(reader); //ReservedBlockEE1
            int nFlags = info.OverrideFlags & (AroOverrideFlags.Subject | AroOverrideFlags.Location);
            // Without a subject or location override nothing follows ReservedBlockEE1, not even
            // ReservedBlockEE2.
            if (nFlags == 0)
            {
                return;
            }
            // Three 4-byte RTimes.
            reader.ReadBytes(12); //StartDateTime, EndDateTime, OriginalStartDate again
            if ((nFlags & AroOverrideFlags.Subject) != 0)
            {
                // The length counts UTF-16 characters, so 5 characters are 10 bytes.
                info.Subject = Encoding.Unicode.GetString(reader.ReadBytes(2 * reader.ReadUInt16()));
            }
            if ((nFlags & AroOverrideFlags.Location) != 0)
            {
                info.Location = Encoding.Unicode.GetString(reader.ReadBytes(2 * reader.ReadUInt16()));
            }
            SkipBlock(reader); //ReservedBlockEE2
        }//end of ReadExtendedException()

        /// <summary>
        /// Skips one 4-byte value per flag set
        /// </summary>
        static void SkipValues(BinaryReader reader, int nFlags)
        {
            // Clearing the lowest set bit each pass skips one value per flag. Example: 0x0E
            // becomes 0x0C, then 0x08, then 0, so three values are skipped.
            for (; nFlags != 0; nFlags &= nFlags - 1)
            {
                reader.ReadInt32();
            }
        }

        /// <summary>
        /// Skips a block given by its 4-byte size
        /// </summary>
        static void SkipBlock(BinaryReader reader)
        {
            int nSize = reader.ReadInt32();
            // ReadBytes returns a short array at the end of the stream instead of throwing. This
            // check turns a short read into the exception that makes Parse return null.
            if (reader.ReadBytes(nSize).Length < nSize)
            {
                throw new EndOfStreamException();
            }
        }

        /// <summary>
        /// Text of the decoded blob, one "name: value" line each; codes are printed as the blob has them
        /// </summary>
        private static string print(byte[] buffer)
        {
            CalAppointmentRecurrencePattern appointment = Parse(buffer);
            CalRecurrencePattern p = appointment.RecurrencePattern;
            StringBuilder text = new StringBuilder();
            // Codes that were not known show the substitute that ReadAppointmentPattern chose.
            text.AppendFormat("RecurFrequency: 0x{0:X4}\r\nPatternType: 0x{1:X4}\r\nCalendarType: {2}\r\n", (int)p.RecurFrequency, (int)p.PatternType, p.CalendarType);
            text.AppendFormat("FirstDateTime: {0}\r\nPeriod: {1}\r\n", Format(p.FirstDateTime), p.Period);
            text.AppendFormat("PatternTypeSpecific: {0} N: {1}\r\n", p.PatternTypeSpecific.WeekRecurrencePattern, p.PatternTypeSpecific.N);
            text.AppendFormat("EndType: 0x{0:X4}\r\nOccurrenceCount: {1}\r\nFirstDOW: {2}\r\n", p.EndType, p.OccurrenceCount, (int)p.FirstDOW);
            foreach (CalInstanceDate date in p.DeletedInstanceDates)
            {
                text.AppendFormat("DeletedInstanceDate: {0}\r\n", Format(date.Value));
            }
            foreach (CalInstanceDate date in p.ModifiedInstanceDates)
            {
                text.AppendFormat("ModifiedInstanceDate: {0}\r\n", Format(date.Value));
            }
            text.AppendFormat("StartDate: {0}\r\nEndDate: {1}\r\n", Format(p.StartDate), Format(p.EndDate));
            // Only the time is shown. An offset of 1500 minutes prints as 01:00 and loses the day.
            text.AppendFormat("StartTimeOffset: {0:HH:mm}\r\nEndTimeOffset: {1:HH:mm}\r\n", appointment.StartTimeOffset, appointment.EndTimeOffset);
            foreach (CalExceptionInfo info in appointment.ExceptionInfoList)
            {
                text.AppendFormat("Exception: {0} - {1} OriginalStartDate: {2} OverrideFlags: 0x{3:X4} Subject: {4} Location: {5} BusyStatus: {6}\r\n",
                    Format(info.StartDateTime), Format(info.EndDateTime), Format(info.OriginalStartDate), info.OverrideFlags, info.Subject, info.Location, info.BusyStatus);
            }
            return text.ToString();
        }//end of print()

        static string Format(DateTime value)
        {
            // The invariant culture keeps the text the same whatever the thread culture is.
            return value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }
    }//end of MAPICalParser

    /// <summary>
    /// Reads PidLidAppointmentTimeZoneDefinitionRecur, the TimeZoneDefinition of [MS-OXOCAL] with its TZRules
    /// </summary>
    public partial class MAPITZParser
    {
        /// <summary>
        /// Returns the decoded definition, or null when the buffer ends before the structure does
        /// </summary>
        public static CalTimeZoneDefinition Parse(byte[] buffer)
        {
            try
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(buffer));
                CalTimeZoneDefinition definition = new CalTimeZoneDefinition();
                definition.MajorVersion = reader.ReadByte();
                definition.MinorVersion = reader.ReadByte();
                // Two bytes cbHeader and two bytes Reserved.
                reader.ReadInt32(); //cbHeader, Reserved
                // The length counts UTF-16 characters.
                definition.KeyName = Encoding.Unicode.GetString(reader.ReadBytes(2 * reader.ReadUInt16()));
                int nRules = reader.ReadUInt16();
                definition.TZRules = new List<CalTZRule>();
                for (int i = 0; i < nRules; i++)
                {
                    CalTZRule rule = new CalTZRule();
                    rule.MajorVersion = reader.ReadByte();
                    rule.MinorVersion = reader.ReadByte();
                    reader.ReadUInt16(); //Reserved
                    rule.TZRuleFlags = reader.ReadUInt16();
                    rule.WYear = reader.ReadUInt16();
                    // Fourteen bytes that are not used are skipped.
                    reader.ReadBytes(14); //X, unused
                    rule.Bias = reader.ReadInt32();
                    rule.StandardBias = reader.ReadInt32();
                    rule.DaylightBias = reader.ReadInt32();
                    // The standard date comes before the daylight date in the blob.
                    rule.StandardDate = ReadSystemTime(reader, rule.WYear);
                    rule.DaylightDate = ReadSystemTime(reader, rule.WYear);
                    definition.TZRules.Add(rule);
                }
                return definition;
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }//end of Parse()

        /// <summary>
        /// A SYSTEMTIME of a rule: month 0 means no daylight time (default value); year 0 means
        /// "wDay-th wDayOfWeek of the month" (5 = the last), taken in the rule's year
        /// </summary>
        static DateTime ReadSystemTime(BinaryReader reader, int nRuleYear)
        {
            int nYear = reader.ReadUInt16(), nMonth = reader.ReadUInt16(), nDayOfWeek = reader.ReadUInt16(), nDay = reader.ReadUInt16();
            // The order is hour, minute, second, millisecond. All eight 16-bit fields are read
            // before any early return so the reader stays aligned.
            TimeSpan time = new TimeSpan(0, reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16());
            if (nMonth == 0)
            {
                // default(DateTime), 0001-01-01, stands for "no date".
                return new DateTime();
            }
            if (nYear != 0)
            {
                // Fields that form no valid date throw ArgumentOutOfRangeException, which Parse
                // does not catch.
                return new DateTime(nYear, nMonth, nDay).Add(time);
            }
            DateTime first = new DateTime(nRuleYear, nMonth, 1);
            // Example: April 2024 starts on a Monday (1). Sunday (0) with wDay 5 gives (0-1+7)%7 =
            // 6, so April 7, plus 28 days is May 5. The loop then steps back to April 28.
            DateTime day = first.AddDays((nDayOfWeek - (int)first.DayOfWeek + 7) % 7 + 7 * (nDay - 1));
            while (day.Month != nMonth)
            {
                day = day.AddDays(-7);
            }
            return day.Add(time);
        }//end of ReadSystemTime()
    }//end of MAPITZParser
}// end of namespace UMSMAPICalWrapper
