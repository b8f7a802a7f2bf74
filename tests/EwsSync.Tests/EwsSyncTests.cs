/*
 * Runs the sync program's entry point in-process against a calendar XML file written to a temp
 * folder, whose path goes to the service through EWS_STANDIN_URL, and checks the one file the run
 * writes. Static initialisation builds the calendar once from Day1 and the Berlin zone. A test
 * that points the variable elsewhere or changes the machine zone restores both afterwards. Other
 * tests cover option parsing, the saved user data and which service provider each auth type gets.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CALBEREL.Atlas;
using CALBEREL.Atlas.EWS.Logging;
using CALBEREL.ClientSync.EWS;
using CALBEREL.ClientSync.EWS.ExchangeAccess;
using CALBEREL.XpSyncOutlookEWS;
using Xunit;

namespace EwsSync.Tests
{
    /// <summary>
    /// XpSyncOutlookEWS and its libraries against the EWS stand-in, which serves the calendar file that
    /// EWS_STANDIN_URL names (built here in its element format, in the zone Europe/Berlin: a single, an all-day and a daily meeting whose third
    /// instance moved and got longer and whose fourth is deleted, and one 10 days ahead).
    /// </summary>
    public class EwsSyncTests
    {
        /// <summary>
        /// Tomorrow at midnight UTC, so every appointment lies ahead and fits a 7-day sync window.
        /// </summary>
        static readonly DateTime Day1 = DateTime.UtcNow.Date.AddDays(1);
        /// <summary>
        /// The zone is looked up by its IANA id, the name the Linux time zone database uses.
        /// </summary>
        static readonly TimeZoneInfo Berlin = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin");
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "EwsSync.Tests." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initialisers run in textual order, so Day1, Berlin and Dir are set before
        /// WriteCalendar reads them. Moving this line above them would write the file too early.
        /// </summary>
        static readonly string CalendarFile = WriteCalendar();

        /// <summary>A Berlin wall-clock time as the calendar file writes it (with its offset).</summary>
        static string Z(DateTime wall) => new DateTimeOffset(Wall(wall), Berlin.GetUtcOffset(Wall(wall))).ToString("yyyy-MM-ddTHH:mm:sszzz");

        /// <summary>
        /// Day1 has Kind Utc, and a DateTimeOffset built from a Utc-kind value only accepts offset
        /// zero. Clearing the kind lets Z read the clock as a Berlin time with Berlin's offset, so
        /// Day1 plus 9 hours is written as T09:00:00+01:00 in winter or +02:00 in summer.
        /// </summary>
        static DateTime Wall(DateTime value) => DateTime.SpecifyKind(value, DateTimeKind.Unspecified);

        static string WriteCalendar()
        {
            Directory.CreateDirectory(Dir);
            // The daily series starts at day 0, so day 2 is its third instance and day 3 its
            // fourth.
            DateTime original = Day1.AddDays(2).AddHours(8), moved = Day1.AddDays(2).AddHours(14), deleted = Day1.AddDays(3).AddHours(8);
            string path = Path.Combine(Dir, "calendar.xml");
            File.WriteAllText(path, $@"<Calendar>
  <Appointment Id=""single1"" Subject=""Review"" Start=""{Z(Day1.AddHours(9))}"" End=""{Z(Day1.AddHours(10.5))}"" StartTimeZone=""Europe/Berlin"">
    <Organizer Name=""Ann"" Address=""ann@example.test""/>
  </Appointment>
  <Appointment Id=""later1"" Subject=""Later"" Start=""{Z(Day1.AddDays(9))}"" End=""{Z(Day1.AddDays(9).AddHours(1))}"" StartTimeZone=""Europe/Berlin""/>
  <Appointment Id=""allday1"" Subject=""Holiday"" Start=""{Z(Day1.AddDays(1))}"" End=""{Z(Day1.AddDays(2))}"" StartTimeZone=""Europe/Berlin"" IsAllDayEvent=""true""/>
  <Appointment Id=""series1"" Subject=""Standup"" Start=""{Z(Day1.AddHours(8))}"" End=""{Z(Day1.AddHours(8).AddMinutes(15))}"" StartTimeZone=""Europe/Berlin"">
    <DailyPattern Interval=""1"" NumberOfOccurrences=""5""/>
    <Exception OriginalStart=""{Z(original)}"" Start=""{Z(moved)}"" End=""{Z(moved.AddMinutes(30))}""/>
    <DeletedOccurrence OriginalStart=""{Z(deleted)}""/>
  </Appointment>
</Calendar>");
            // The service reads the calendar path from this variable. Touching CalendarFile, as
            // the tests do first, makes this run before the entry point starts.
            Environment.SetEnvironmentVariable("EWS_STANDIN_URL", path);
            return path;
        }

        /// <summary>Runs XpSyncOutlookEWS.exe's Main and returns the one file it wrote.</summary>
        static string RunSync(params string[] options)
        {
            Assert.True(File.Exists(CalendarFile));
            // Each run gets a new folder, so Assert.Single sees only the file this run wrote.
            string outDir = Directory.CreateDirectory(Path.Combine(Dir, Guid.NewGuid().ToString("N"))).FullName;
            // The test's options come first, followed by -of and the output folder.
            typeof(XpSyncOptions).Assembly.EntryPoint.Invoke(null, new object[] { options.Concat(new[] { "-of", "-od=" + outDir }).ToArray() });
            return File.ReadAllText(Assert.Single(Directory.GetFiles(outDir)));
        }

        [Fact]
        public void SyncWritesTheCalendarOfTheNextDaysToTheOutputDirectory()
        {
            string written = RunSync("-sd=7");
            Assert.Contains("SyncDays: 7", written);
            Assert.Contains("3. Appointments received.", written); // single, all-day, one series; not the one in 10 days
        }

        [Fact]
        public void SyncCreatesAnOutputDirectoryThatIsNotThereYet()
        {
            Assert.True(File.Exists(CalendarFile));
            // Neither folder level exists yet, so the run has to create both.
            string outDir = Path.Combine(Dir, Guid.NewGuid().ToString("N"), "out");
            typeof(XpSyncOptions).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-sd=7", "-of", "-od=" + outDir } });
            Assert.Contains("SyncDays: 7", File.ReadAllText(Assert.Single(Directory.GetFiles(outDir))));
        }

        [Fact]
        public void SeriesOfAnotherZoneComesOutAsSinglesWithItsMovedAndDeletedOccurrences()
        {
            string written = RunSync("-sd=7", "-vb", "-c2s");
            // Splits the output into one block per appointment and keeps the UTC start and the
            // duration of each Standup.
            string[] standups = written.Split(new[] { "CalendarSourceAppointment" }, StringSplitOptions.None).Where(a => a.Contains("Subject(Standup)"))
                .Select(a => Regex.Match(a, @"StartTime\(([^)]*) Utc\)(.|\n)*Duration\((\d+)\)")).Select(m => m.Groups[1].Value + " " + m.Groups[3].Value).ToArray();
            // the 3rd moved to 14:00-14:30 Berlin time, the 4th deleted
            string[] expected = new[] { 0, 1, 2, 4 }.Select(d => TimeZoneInfo.ConvertTimeToUtc(Wall(Day1.AddDays(d).AddHours(d == 2 ? 14 : 8)), Berlin) + (d == 2 ? " 30" : " 15")).ToArray();
            // Days 0, 1, 2 and 4 remain: day 2 at 14:00 Berlin for 30 minutes, the others at 08:00
            // for 15. Day 3 is left out.
            Assert.Equal(expected, standups);
            Assert.Contains($"StartTime({TimeZoneInfo.ConvertTimeToUtc(Wall(Day1.AddHours(9)), Berlin)} Utc)", written); // the single
            // the all-day event from Berlin's midnight to the next
            Assert.Matches($@"Subject\(Holiday\)(.|\n)*?StartTime\({Regex.Escape(TimeZoneInfo.ConvertTimeToUtc(Wall(Day1.AddDays(1)), Berlin) + " Utc")}\)"
                + $@"\r?\nEndTime\({Regex.Escape(TimeZoneInfo.ConvertTimeToUtc(Wall(Day1.AddDays(2)), Berlin) + " Utc")}\)(.|\n)*?AllDayEvent\(true\)", written);
        }

        [Fact]
        public void AllDaySeriesOfTheUtcZoneKeepsItsDaysOnAMachineEastOfUtc()
        {
            string path = Path.Combine(Dir, "allday-utc.xml");
            File.WriteAllText(path, $@"<Calendar>
  <Appointment Id=""allday2"" Subject=""Training"" Start=""{Day1:yyyy-MM-dd}T00:00:00Z"" End=""{Day1.AddDays(1):yyyy-MM-dd}T00:00:00Z"" StartTimeZone=""UTC"" IsAllDayEvent=""true"">
    <DailyPattern Interval=""1"" NumberOfOccurrences=""3""/>
  </Appointment>
</Calendar>");
            string written;
            Environment.SetEnvironmentVariable("EWS_STANDIN_URL", path);
            // On Linux, TZ makes the local zone UTC+9, and clearing the cache makes
            // TimeZoneInfo.Local read it again.
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                written = RunSync("-sd=7", "-vb", "-c2s");
            }
            finally
            {
                // Restores the local zone and points the service back at the main calendar for the
                // tests that follow.
                Environment.SetEnvironmentVariable("TZ", null);
                TimeZoneInfo.ClearCachedData();
                Environment.SetEnvironmentVariable("EWS_STANDIN_URL", CalendarFile);
            }
            string[] starts = Regex.Matches(written, @"Subject\(Training\)(.|\n)*?StartTime\(([^)]*)\)").Cast<Match>().Select(m => m.Groups[2].Value).ToArray();
            // Each start stays at midnight UTC of its own day; the machine's nine hours ahead of
            // UTC don't move it to another day.
            Assert.Equal(new[] { 0, 1, 2 }.Select(d => Day1.AddDays(d) + " Utc"), starts);
        }

        [Fact]
        public void UnknownOptionIsLeftOutAndAMalformedOneFailsTheParseWithAWarning()
        {
            var log = new EWSTextLogger();
            // The unknown -bogus is skipped without a log entry, and -of sets the WriteFile output
            // option.
            XpSyncOptions options = XpSyncOptions.Match(new[] { "-sd=7", "-of", "-bogus" }, log);
            Assert.Equal(7, options.SyncDays);
            Assert.Equal(XpSyncOutputOptions.WriteFile, options.OutputOptions);
            Assert.Equal("", log.ToDisplayString());

            // A non-numeric day count makes Match return null and log a warning.
            Assert.Null(XpSyncOptions.Match(new[] { "-sd=abc", "-of" }, log));
            Assert.Contains("WARN: XpSyncOptions.ParseArgs failed. Args passed(2).", log.ToDisplayString());
            Assert.Equal(0, XpSyncOptions.Match(new[] { "-sd=20000" }, log).SyncDays); // out of range: the run ends
        }

        [Fact]
        public void SavedUserDataKeepsANameWithAnAmpersand()
        {
            // The ampersands must survive XML escaping on write and read back unchanged.
            var data = new EWSCalendarUserData { Email = "r&d@example.test", UserName = "Smith & Jones" };
            Assert.True(EWSCalendarUserDataFunctions.WriteCalendarUserData(Dir, "user.xml", data, null));
            EWSCalendarUserData read = EWSCalendarUserDataFunctions.ReadCalendarUserData(Dir, "user.xml", null);
            Assert.Equal("Smith & Jones", read?.UserName);
            Assert.Equal("r&d@example.test", read.Email);
        }

        [Fact]
        public void ServiceProviderFollowsTheAuthTypeOfTheUserData()
        {
            Assert.True(File.Exists(CalendarFile));
            var log = new EWSTextLogger();
            EWSCalendarUserData Data(EWSAuthType type, string tenant) =>
                new EWSCalendarUserData { AuthType = (int)type, Email = "ann@example.test", TenantId = tenant, AppId = new ATGuid(Guid.NewGuid()) };

            // DefaultCredentials gives the default provider, whose service uses the path from
            // EWS_STANDIN_URL as a file URI.
            using (IEWSExchangeServiceProvider windows = EWSServiceCreator.CreateServiceProvider(Data(EWSAuthType.DefaultCredentials, null), log))
            {
                Assert.IsType<EWSDefaultServiceProvider>(windows);
                var service = windows.GetService();
                Assert.True(service.UseDefaultCredentials);
                Assert.Equal(new Uri(CalendarFile), service.Url);
            }
            // NetworkCredentials has no provider, so the call returns null and logs why.
            Assert.Null(EWSServiceCreator.CreateServiceProvider(Data(EWSAuthType.NetworkCredentials, null), log));
            Assert.Contains("AuthType.NetworkCredentials not supported yet.", log.ToDisplayString());
            // O365 gets its provider only with a tenant id; without one the call returns null.
            Assert.IsType<EWSO365ServiceProvider>(EWSServiceCreator.CreateServiceProvider(Data(EWSAuthType.O365, "tenant.example"), log));
            Assert.Null(EWSServiceCreator.CreateServiceProvider(Data(EWSAuthType.O365, null), log));
        }
    }
}
