using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GroupwareSync.Tests
{
    [Collection("Outlook")]
    public class XpClientSyncOutlookTests
    {
        [Fact]
        public void SyncWritesTheConvertedCalendarToTheOutputDirectory()
        {
            ComRelease.Enable();
            OutlookCalendar.Fill();
            string outDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GroupwareSync.Tests", Guid.NewGuid().ToString("N"))).FullName;
            typeof(XpClientSyncOutlook.XpSyncOptions).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-sd=7", "-of", "-vb", "-od=" + outDir } });

            string written = File.ReadAllText(Assert.Single(Directory.GetFiles(outDir)));
            Assert.Contains("SyncDays: 7", written);
            Assert.Contains("Appointments: (Count=3)", written);
            Assert.Matches(@"Subject\(Review\)(.|\n)*?AllDayEvent\(false\)", written);
            Assert.Matches(@"Subject\(Holiday\)(.|\n)*?AllDayEvent\(true\)", written);
            // the daily series (5 times) with its third instance moved to 13:00
            string standup = written.Substring(written.IndexOf("Subject(Standup)", StringComparison.Ordinal));
            Assert.Contains("RecurrenceType: Repeat_every_nth_day", standup);
            Assert.Contains("EndAfterNumberOfOccurrences: 5", standup);
            Assert.Contains("ChangedStartTime_TZ: 13:00:00", standup);
            Assert.Contains("OriginalDate: " + OutlookCalendar.Day1.AddDays(2), standup);
        }

        [Fact]
        public void HelpOptionPrintsTheOptionsInsteadOfSyncing()
        {
            var output = new StringWriter();
            TextWriter stdout = Console.Out;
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
            Assert.DoesNotContain("Create RDOSession", output.ToString());
        }
}
}
