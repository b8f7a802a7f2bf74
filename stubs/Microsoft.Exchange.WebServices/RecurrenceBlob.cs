// Stand-in for the EWS managed API (Exchange is a server that is not here): the recurrence properties that a server
// sends with every recurring master, built from the master's pattern, its exceptions and deleted occurrences:
// PidLidAppointmentRecur (0x8216, the AppointmentRecurrencePattern of [MS-OXOCAL]) and
// PidLidAppointmentTimeZoneDefinitionRecur (0x8260, the TimeZoneDefinition of its zone, with the daylight-time changes
// of the series' first year). The times in them are wall-clock times of the series' zone, as minutes since 1601-01-01;
// weeks start on Sunday, as the patterns count them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Exchange.WebServices.Data
{
    internal static class RecurrenceBlob
    {
        private static readonly Guid AppointmentSet = new Guid("00062002-0000-0000-c000-000000000046");
        private static readonly DateTime RTimeBase = new DateTime(1601, 1, 1);

        /// <summary>Sets both properties on the master unless the calendar file gave them.</summary>
        internal static void Add(Appointment master, List<Appointment> exceptions)
        {
            var recur = new ExtendedPropertyDefinition(AppointmentSet, 0x8216, MapiPropertyType.Binary);
            var zone = new ExtendedPropertyDefinition(AppointmentSet, 0x8260, MapiPropertyType.Binary);
            if (master.ExtendedProperties.All(p => p.PropertyDefinition != recur))
                master.SetExtendedProperty(recur, Pattern(master, exceptions));
            if (master.StartTimeZone != null && master.ExtendedProperties.All(p => p.PropertyDefinition != zone))
                master.SetExtendedProperty(zone, ZoneDefinition(master.StartTimeZone, master.Recurrence.StartDate.Year));
        }

        private static int R(DateTime wall) => (int)(wall - RTimeBase).TotalMinutes;

        private static byte[] Pattern(Appointment master, List<Appointment> exceptions)
        {
            Recurrence r = master.Recurrence;
            TimeZoneInfo tz = master.StartTimeZone ?? TimeZoneInfo.Utc;
            DateTime Wall(DateTime value) => TimeZoneInfo.ConvertTimeFromUtc(ExchangeService.Utc(value), tz);
            int interval = (r as Recurrence.IntervalPattern)?.Interval ?? 1;
            bool sliding = r.GetType().Name.Contains("Regeneration");
            // frequency, pattern type, period (minutes for days, else weeks or months), pattern-specific value, N
            (int frequency, int type, int period, int specific, int n) = r switch
            {
                Recurrence.DailyPattern or Recurrence.DailyRegenerationPattern => (0x200A, 0, interval * 1440, 0, 0),
                Recurrence.WeeklyRegenerationPattern => (0x200A, 0, interval * 7 * 1440, 0, 0),
                Recurrence.WeeklyPattern weekly => (0x200B, 1, interval, weekly.DaysOfTheWeek.Aggregate(0, (mask, d) => mask | DayMask(d)), 0),
                Recurrence.MonthlyPattern m => (0x200C, 2, interval, m.DayOfMonth, 0),
                Recurrence.MonthlyRegenerationPattern => (0x200C, 2, interval, r.StartDate.Day, 0),
                Recurrence.RelativeMonthlyPattern m => (0x200C, 3, interval, DayMask(m.DayOfTheWeek), (int)m.DayOfTheWeekIndex + 1),
                Recurrence.YearlyPattern y => (0x200D, 2, 12, y.DayOfMonth, 0),
                Recurrence.YearlyRegenerationPattern => (0x200D, 2, 12 * interval, r.StartDate.Day, 0),
                Recurrence.RelativeYearlyPattern y => (0x200D, 3, 12, DayMask(y.DayOfTheWeek), (int)y.DayOfTheWeekIndex + 1),
                _ => throw new NotSupportedException(r.GetType().Name),
            };
            DateTime start = r.StartDate.Date;
            int firstDateTime = type == 0 ? R(start) % period
                : type == 1 ? R(start.AddDays(-(int)start.DayOfWeek)) % (period * 7 * 1440)
                : R(RTimeBase.AddMonths(((start.Year - 1601) * 12 + start.Month - 1) % period));
            List<DateTime> days = r.HasEnd ? r.Days(r.EndDate ?? DateTime.MaxValue.Date).ToList() : null;
            DateTime startWall = Wall(master.Start);
            int startOffset = (int)startWall.TimeOfDay.TotalMinutes;
            List<Appointment> changed = exceptions.OrderBy(x => ExchangeService.Utc(x.OriginalStart)).ToList();

            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            foreach (int v in new[] { 0x3004, 0x3004, frequency, type, 0 }) // versions, frequency, type, Gregorian calendar
                w.Write((ushort)v);
            w.Write(firstDateTime);
            w.Write(period);
            w.Write(sliding ? 1 : 0);
            if (type != 0)
                w.Write(specific);
            if (type == 3)
                w.Write(n);
            w.Write(r.EndDate.HasValue ? 0x2021 : r.NumberOfOccurrences.HasValue ? 0x2022 : 0x2023);
            w.Write(days?.Count ?? 10);
            w.Write(0); // FirstDOW: Sunday
            WriteDates(w, changed.Select(x => x.OriginalStart).Concat(master.DeletedOccurrences.Select(d => d.OriginalStart)).Select(Wall));
            WriteDates(w, changed.Select(x => Wall(x.Start)));
            w.Write(R(start));
            w.Write(days != null && days.Count > 0 ? R(days[days.Count - 1]) : 0x5AE980DF); // no end: 4500-12-31 23:59
            w.Write(0x3006);
            w.Write(0x3009);
            w.Write(startOffset);
            w.Write(startOffset + (int)(ExchangeService.Utc(master.End) - ExchangeService.Utc(master.Start)).TotalMinutes);
            w.Write((ushort)changed.Count);
            var flags = new List<int>();
            foreach (Appointment x in changed)
            {
                int f = (x.Subject != master.Subject ? 0x01 : 0) | (x.Location != master.Location ? 0x10 : 0)
                    | (x.LegacyFreeBusyStatus != master.LegacyFreeBusyStatus ? 0x20 : 0) | (x.IsAllDayEvent != master.IsAllDayEvent ? 0x80 : 0);
                flags.Add(f);
                w.Write(R(Wall(x.Start)));
                w.Write(R(Wall(x.End)));
                w.Write(R(Wall(x.OriginalStart)));
                w.Write((ushort)f);
                if ((f & 0x01) != 0)
                    WriteAnsi(w, x.Subject);
                if ((f & 0x10) != 0)
                    WriteAnsi(w, x.Location);
                if ((f & 0x20) != 0)
                    w.Write(x.LegacyFreeBusyStatus == LegacyFreeBusyStatus.WorkingElsewhere ? 4 : (int)x.LegacyFreeBusyStatus);
                if ((f & 0x80) != 0)
                    w.Write(x.IsAllDayEvent ? 1 : 0);
            }
            w.Write(0); // ReservedBlock1
            for (int i = 0; i < changed.Count; i++)
            {
                w.Write(4); // ChangeHighlight: size, value
                w.Write(0);
                w.Write(0); // ReservedBlockEE1
                if ((flags[i] & 0x11) == 0)
                    continue;
                w.Write(R(Wall(changed[i].Start)));
                w.Write(R(Wall(changed[i].End)));
                w.Write(R(Wall(changed[i].OriginalStart)));
                if ((flags[i] & 0x01) != 0)
                    WriteUnicode(w, changed[i].Subject);
                if ((flags[i] & 0x10) != 0)
                    WriteUnicode(w, changed[i].Location);
                w.Write(0); // ReservedBlockEE2
            }
            w.Write(0); // ReservedBlock2
            return stream.ToArray();
        }

        /// <summary>Day bits from Sunday (bit 0) to Saturday (bit 6).</summary>
        private static int DayMask(DayOfTheWeek day) => day switch
        {
            DayOfTheWeek.Day => 0x7F,
            DayOfTheWeek.Weekday => 0x3E,
            DayOfTheWeek.WeekendDay => 0x41,
            _ => 1 << (int)day,
        };

        /// <summary>A count and the days (midnight) in ascending order.</summary>
        private static void WriteDates(BinaryWriter w, IEnumerable<DateTime> walls)
        {
            List<int> dates = walls.Select(d => R(d.Date)).OrderBy(d => d).ToList();
            w.Write(dates.Count);
            dates.ForEach(w.Write);
        }

        private static void WriteAnsi(BinaryWriter w, string text)
        {
            byte[] bytes = Encoding.Default.GetBytes(text ?? string.Empty);
            w.Write((ushort)(bytes.Length + 1));
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }

        private static void WriteUnicode(BinaryWriter w, string text)
        {
            w.Write((ushort)(text ?? string.Empty).Length);
            w.Write(Encoding.Unicode.GetBytes(text ?? string.Empty));
        }

        /// <summary>The zone's id and its rule for the year: standard offset, daylight offset and the year's two changes.</summary>
        private static byte[] ZoneDefinition(TimeZoneInfo tz, int year)
        {
            // the changes of the year, found half-hourly, as local standard (to daylight) and daylight (to standard) time
            DateTime? toDaylight = null, toStandard = null;
            TimeSpan delta = TimeSpan.Zero;
            for (var u = new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Utc); u.Year == year; u = u.AddMinutes(30))
            {
                bool before = tz.IsDaylightSavingTime(u), after = tz.IsDaylightSavingTime(u.AddMinutes(30));
                if (before == after)
                    continue;
                delta = tz.GetUtcOffset(before ? u : u.AddMinutes(30)) - tz.BaseUtcOffset;
                if (after)
                    toDaylight = u.AddMinutes(30) + tz.BaseUtcOffset;
                else
                    toStandard = u.AddMinutes(30) + tz.BaseUtcOffset + delta;
            }
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write((byte)2);
            w.Write((byte)1);
            w.Write((ushort)(6 + 2 * tz.Id.Length));
            w.Write((ushort)2);
            w.Write((ushort)tz.Id.Length);
            w.Write(Encoding.Unicode.GetBytes(tz.Id));
            w.Write((ushort)1);
            w.Write((byte)2);
            w.Write((byte)1);
            w.Write((ushort)0x3E);
            w.Write((ushort)3); // the zone's current rule, in effect
            w.Write((ushort)year);
            w.Write(new byte[14]);
            w.Write(-(int)tz.BaseUtcOffset.TotalMinutes);
            w.Write(0);
            w.Write(-(int)delta.TotalMinutes);
            WriteSystemTime(w, toStandard);
            WriteSystemTime(w, toDaylight);
            return stream.ToArray();
        }

        /// <summary>A SYSTEMTIME of a given day (all zero where the zone has no daylight time).</summary>
        private static void WriteSystemTime(BinaryWriter w, DateTime? time)
        {
            DateTime t = time.GetValueOrDefault();
            foreach (int v in time == null ? new int[8] : new[] { t.Year, t.Month, (int)t.DayOfWeek, t.Day, t.Hour, t.Minute, 0, 0 })
                w.Write((ushort)v);
        }
    }
}
