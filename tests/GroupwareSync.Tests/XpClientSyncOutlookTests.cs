/*
 * Runs the Outlook sync program against a prepared calendar and checks the text file it writes
 * into the `-od` directory. That file holds the appointment count, all-day flags and the recurring
 * series with its exceptions. Most tests call the program's entry point in this process after
 * `OutlookCalendar.Fill`. One test instead starts the executable under mono and gives it a profile
 * XML file named by an environment variable. Two smaller tests check that an unreadable start zone
 * yields null and that `-h` prints help without opening a session.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GroupwareSync.Tests
{
    /// <summary>
    /// Tests of one xUnit collection run one after another, which matters here because each test
    /// refills the same calendar.
    /// </summary>
    [Collection("Outlook")]
    public class XpClientSyncOutlookTests
    {
        [Fact]
        public void SyncWritesTheConvertedCalendarToTheOutputDirectory()
        {
            ComRelease.Enable();
            OutlookCalendar.Fill();
            // A new GUID-named directory per run keeps earlier output out of it, so
            // `Assert.Single` sees only the file this run wrote.
            string outDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GroupwareSync.Tests", Guid.NewGuid().ToString("N"))).FullName;
            // `Invoke` takes the method's arguments as an object array, so the `string[]` for
            // `Main` is wrapped as its single element.
            typeof(XpClientSyncOutlook.XpSyncOptions).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-sd=7", "-of", "-vb", "-od=" + outDir } });

            string written = File.ReadAllText(Assert.Single(Directory.GetFiles(outDir)));
            Assert.Contains("SyncDays: 7", written);
            Assert.Contains("Appointments: (Count=3)", written);
            // `.` does not match a line break, so `(.|\n)*?` spans lines; being lazy, it ties
            // Review to the first `AllDayEvent` after it rather than a later appointment's.
            Assert.Matches(@"Subject\(Review\)(.|\n)*?AllDayEvent\(false\)", written);
            Assert.Matches(@"Subject\(Holiday\)(.|\n)*?AllDayEvent\(true\)", written);
            // the daily series (5 times) with its third instance moved to 13:00
            string standup = written.Substring(written.IndexOf("Subject(Standup)", StringComparison.Ordinal));
            // These checks search only the text from the Standup subject on, so they cannot match
            // another appointment written before it.
            Assert.Contains("RecurrenceType: Repeat_every_nth_day", standup);
            Assert.Contains("EndAfterNumberOfOccurrences: 5", standup);
            Assert.Contains("ChangedStartTime_TZ: 13:00:00", standup);
            // `Day1.AddDays(2)` is the third instance, the one moved to 13:00; its default
            // `ToString` must match the text the program wrote.
            Assert.Contains("OriginalDate: " + OutlookCalendar.Day1.AddDays(2), standup);
        }

        [Fact]
        public void SyncCreatesAnOutputDirectoryThatIsNotThereYet()
        {
            ComRelease.Enable();
            OutlookCalendar.Fill();
            // Neither the GUID directory nor its `out` child exists yet, so the program has to
            // create the whole path before writing.
            string outDir = Path.Combine(Path.GetTempPath(), "GroupwareSync.Tests", Guid.NewGuid().ToString("N"), "out");
            typeof(XpClientSyncOutlook.XpSyncOptions).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-sd=7", "-of", "-od=" + outDir } });

            Assert.Contains("SyncDays: 7", File.ReadAllText(Assert.Single(Directory.GetFiles(outDir))));
        }

        [Fact]
        public void AppointmentWhoseStartZoneCannotBeReadHasNoZone()
        {
            var profile = new Microsoft.Office.Interop.Outlook.Application().Session;
            var item = (Microsoft.Office.Interop.Outlook.AppointmentItem)profile.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderDrafts).Items.Add(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem);
            item.Subject = "Review";
            // A null start zone is saved so that reading the zone back through the other session
            // fails.
            item.StartTimeZone = null;
            item.Save();
            // Setting `MAPIOBJECT` to the Outlook session makes the RDO session work on the same
            // store, so the saved item can be opened by its `EntryID`.
            var session = new Redemption64CALBEREL.RDOSession { MAPIOBJECT = profile };

            Assert.Null(XpClientSyncOutlook.Redemption.SyncExtensions.GetStartTimeZoneId((Redemption64CALBEREL.IRDOAppointmentItem)session.GetMessageFromID(item.EntryID)));
        }

        [Fact]
        public void ProgramStartedWithAProfileFileWritesItsAppointments()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GroupwareSync.Tests", Guid.NewGuid().ToString("N"))).FullName;
            // Writes local wall time without an offset, as the plain `Start`/`End` attributes
            // expect.
            string T(DateTime a_value) => a_value.ToString("yyyy-MM-ddTHH:mm:ss");
            TimeZoneInfo berlin = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin");
            // The wall time is first marked Unspecified, so `GetUtcOffset` reads it as Berlin time
            // and the `DateTimeOffset` constructor accepts a non-local offset. For example, 08:00
            // on a summer day gives an offset of +02:00.
            string Berlin(DateTime a_wall) => new DateTimeOffset(a_wall = DateTime.SpecifyKind(a_wall, DateTimeKind.Unspecified), berlin.GetUtcOffset(a_wall)).ToString("yyyy-MM-ddTHH:mm:sszzz");
            DateTime day1 = OutlookCalendar.Day1;
            // The Standup series runs daily from 08:00 to 08:15 for 5 occurrences. Its third day
            // is moved to 14:00–14:30 and its fourth is deleted, which the asserts below expect as
            // `ChangedDuration` 00:30:00 and `Cancelled`.
            File.WriteAllText(Path.Combine(dir, "profile.xml"), $@"<Profile>
  <Appointment Subject=""Review"" Start=""{T(day1.AddHours(9))}"" End=""{T(day1.AddHours(10.5))}""/>
  <Appointment Subject=""Holiday"" Start=""{T(day1.AddDays(1))}"" End=""{T(day1.AddDays(2))}"" AllDayEvent=""true""/>
  <Appointment Subject=""Standup"" Start=""{Berlin(day1.AddHours(8))}"" End=""{Berlin(day1.AddHours(8.25))}"" StartTimeZone=""Europe/Berlin"">
    <RecurrencePattern RecurrenceType=""olRecursDaily"" NoEndDate=""false"" Occurrences=""5"" PatternEndDate=""{T(day1.AddDays(4))}""/>
    <Exception OriginalDate=""{T(day1.AddDays(2))}"" Start=""{Berlin(day1.AddDays(2).AddHours(14))}"" End=""{Berlin(day1.AddDays(2).AddHours(14.5))}""/>
    <Exception OriginalDate=""{T(day1.AddDays(3))}"" Deleted=""true""/>
  </Appointment>
</Profile>");
            string outDir = Directory.CreateDirectory(Path.Combine(dir, "out")).FullName;
            // `UseShellExecute` must be false for `EnvironmentVariables` to reach the child
            // process.
            var start = new System.Diagnostics.ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XpClientSyncOutlook.exe")}\" -sd=7 -of -vb -od={outDir}") { UseShellExecute = false };
            // This variable names the profile file the program reads instead of a live calendar.
            start.EnvironmentVariables["OUTLOOK_STANDIN_PROFILE"] = Path.Combine(dir, "profile.xml");
            // The test waits up to 120000 ms, that is 2 minutes, for the program to exit before
            // failing.
            using (var process = System.Diagnostics.Process.Start(start))
                Assert.True(process.WaitForExit(120000), "sync program did not end");

            string written = File.ReadAllText(Assert.Single(Directory.GetFiles(outDir)));
            // The series counts as one appointment, so Review, Holiday and Standup make 3.
            Assert.Contains("Appointments: (Count=3)", written);
            Assert.Matches(@"Subject\(Holiday\)(.|\n)*?AllDayEvent\(true\)", written);
            string standup = written.Substring(written.IndexOf("Subject(Standup)", StringComparison.Ordinal));
            Assert.Contains("EndAfterNumberOfOccurrences: 5", standup);
            Assert.Contains("ChangedStartTime_TZ: 14:00:00", standup); // in the series' zone, whatever this machine's
            Assert.Contains("ChangedDuration: 00:30:00", standup);
            Assert.Contains("OriginalDate: " + day1.AddDays(3), standup); // the deleted occurrence
            Assert.Contains("Cancelled: True", standup);
        }

        [Fact]
        public void HelpOptionPrintsTheOptionsInsteadOfSyncing()
        {
            var output = new StringWriter();
            TextWriter stdout = Console.Out;
            // Help text goes to `Console.Out`, so it is caught in a `StringWriter`. The `finally`
            // block restores the real writer even if the entry point throws.
            Console.SetOut(output);
            try
            {
                typeof(XpClientSyncOutlook.XpSyncOptions).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-h" } });
            }
            finally
            {
                Console.SetOut(stdout);
            }
            Assert.Contains("sync days.", output.ToString());
            // The absence of this line shows that `-h` ends the run before any session is created.
            Assert.DoesNotContain("Create RDOSession", output.ToString());
        }
}
}
