/*
 * Builds the JSON a Graph mailbox returns and the user-data argument the sync client starts with.
 * The JSON holds a single event, an all-day event, a daily series master carrying a recurrence and
 * a binary extended property, and that master's five instances. All times hang off tomorrow in
 * UTC, so the events always lie in the future. DailyWithMovedThird writes the master's binary
 * recurrence blob, which must agree with the JSON: the same first time, five occurrences, and the
 * third one moved.
 */
using System;
using System.IO;
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPhone.ClientSync;
using CALBEREL.XPhone.ClientSync.Calendar;
using Newtonsoft.Json.Linq;

namespace M365Sync.Tests
{
    /// <summary>
    /// A mailbox as Graph shows it: a single event, an all-day event and a daily series of five with the third
    /// occurrence moved (its MAPI recurrence blob written after the published [MS-OXOCAL] layout), from tomorrow on.
    /// </summary>
    public static class CalendarData
    {
        public const string ClientId = "0e9f6c1a-8a52-4b8e-9d39-3a1f2c7d4e11", Tenant = "aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee";
        public const string Mail = "anna@contoso.example", UserId = "11111111-2222-3333-4444-555555555555";
        /// <summary>
        /// The scopes come from a fresh user-data object, so tests request whatever that type asks
        /// for.
        /// </summary>
        public static readonly string[] Scopes = new ClientSyncCalendarUserData().PermissionsScope;

        /// <summary>
        /// This is computed on every read, so two reads on either side of UTC midnight give
        /// different days.
        /// </summary>
        public static DateTime Day1 => DateTime.UtcNow.Date.AddDays(1);

        public static JObject Event(string a_id, string a_type, string a_subject, DateTime a_start, DateTime a_end, bool a_allDay = false, string a_master = null)
        {
            // Start and end times are written without an offset, with seven fractional digits, and
            // the zone is given separately as UTC.
            var e = new JObject
            {
                ["id"] = a_id, ["type"] = a_type, ["subject"] = a_subject, ["isAllDay"] = a_allDay, ["showAs"] = "busy",
                ["start"] = new JObject { ["dateTime"] = a_start.ToString("yyyy-MM-ddTHH:mm:ss.fffffff"), ["timeZone"] = "UTC" },
                ["end"] = new JObject { ["dateTime"] = a_end.ToString("yyyy-MM-ddTHH:mm:ss.fffffff"), ["timeZone"] = "UTC" },
                ["lastModifiedDateTime"] = DateTime.UtcNow.ToString("o")
            };
            // Only series instances and exceptions get a seriesMasterId.
            if (a_master != null) e["seriesMasterId"] = a_master;
            return e;
        }

        public static JObject Mailbox()
        {
            // The series runs daily at 14:00 from tomorrow; moved is 16:00 on the third day, two
            // hours after that occurrence's original time.
            DateTime d = Day1, series = d.AddHours(14), moved = d.AddDays(2).AddHours(16);
            var master = Event("series-1", "seriesMaster", "Daily stand-up", series, series.AddMinutes(30));
            master["recurrence"] = new JObject
            {
                ["pattern"] = new JObject { ["type"] = "daily", ["interval"] = 1, ["firstDayOfWeek"] = "monday" },
                ["range"] = new JObject { ["type"] = "numbered", ["startDate"] = d.ToString("yyyy-MM-dd"), ["numberOfOccurrences"] = 5, ["recurrenceTimeZone"] = "UTC" }
            };
            // The blob is sent base64 encoded as the value of this single-value binary extended
            // property.
            master["singleValueExtendedProperties"] = new JArray(new JObject
            {
                ["id"] = GraphTaskDefines.CreateSingleValueBinaryNameId(0x8216),
                ["value"] = Convert.ToBase64String(DailyWithMovedThird(series, moved))
            });
            // The all-day event runs from midnight of day two to midnight of day three.
            var events = new JArray(
                Event("single-1", "singleInstance", "Project review", d.AddHours(10), d.AddHours(11)),
                Event("allday-1", "singleInstance", "Company holiday", d.AddDays(1), d.AddDays(2), true),
                master);
            // Index 2 becomes the exception "series-1-x" at the moved time. The other four are
            // occurrences series-1-0, 1, 3 and 4 at 14:00 on consecutive days.
            for (int i = 0; i < 5; i++)
                events.Add(i == 2 ? Event("series-1-x", "exception", "Daily stand-up (moved)", moved, moved.AddMinutes(30), a_master: "series-1")
                                  : Event("series-1-" + i, "occurrence", "Daily stand-up", series.AddDays(i), series.AddDays(i).AddMinutes(30), a_master: "series-1"));
            return new JObject
            {
                ["user"] = new JObject { ["id"] = UserId, ["mail"] = Mail, ["userPrincipalName"] = Mail, ["displayName"] = "Anna" },
                ["mailboxSettings"] = new JObject { ["timeZone"] = "UTC" },
                ["events"] = events
            };
        }

        /// <summary>The /ud argument: the user data as the main client hands it over.</summary>
        public static string UserData() => new ClientSyncCalendarUserData
        {
            UserGuid = ATGuid.Parse("9b7e2a55-1c3d-4e6f-8a9b-0c1d2e3f4a5b"),
            AppId = ATGuid.Parse(ClientId),
            TenantId = Tenant, Email = Mail
        }.Serialize();

        /// <summary>
        /// Converts a time to whole minutes since 1601-01-01. Any midnight gives a multiple of
        /// 1440.
        /// </summary>
        static int R(DateTime a_value) => (int)(a_value - new DateTime(1601, 1, 1)).TotalMinutes;

        /// <summary>
        /// BinaryWriter writes each value little-endian in the order given, so the order of the
        /// writes below is the layout of the blob.
        /// </summary>
        static byte[] DailyWithMovedThird(DateTime a_first, DateTime a_moved)
        {
            // This is the third occurrence's original start: two days after the first, still at
            // 14:00.
            DateTime original = a_first.AddDays(2);
            var s = new MemoryStream();
            var w = new BinaryWriter(s);
            foreach (ushort v in new ushort[] { 0x3004, 0x3004, 0x200A, 0x0000, 0 }) w.Write(v);       // versions, daily, Day pattern, calendar
            // a_first.Date is a midnight, so the first value is 0.
            foreach (int v in new[] { R(a_first.Date) % 1440, 1440, 0 }) w.Write(v);                    // first date time, period, sliding
            // The 5 matches the numbered range in the JSON. The third occurrence's original day
            // and its moved day each follow a 1. The range ends at the fifth day, four days after
            // the first.
            foreach (int v in new[] { 0x2022, 5, 0, 1, R(original.Date), 1, R(a_moved.Date), R(a_first.Date), R(a_first.Date.AddDays(4)) }) w.Write(v);
            // At 14:00 these are minute 840 and, 30 minutes later, minute 870 of the day.
            foreach (int v in new[] { 0x3006, 0x3008, a_first.Hour * 60 + a_first.Minute, a_first.Hour * 60 + a_first.Minute + 30 }) w.Write(v);
            w.Write((ushort)1);                                                                            // one exception
            // Gives the exception's new start, its new end and its original start, all in minutes
            // from R.
            foreach (int v in new[] { R(a_moved), R(a_moved.AddMinutes(30)), R(original) }) w.Write(v);
            w.Write((ushort)0);                                                                            // override flags
            foreach (int v in new[] { 0, 0, 0 }) w.Write(v);                                               // reserved block 1, extended: EE1, reserved block 2
            // Pushes the written bytes into the MemoryStream before ToArray copies its contents.
            w.Flush();
            return s.ToArray();
        }
    }
}
