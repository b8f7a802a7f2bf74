/*
 * Runs the object-model sync program's entry point in this process against the calendar filled by
 * `OutlookCalendar.Fill`. With `-dt` it reads the program's console output, and with `-of` it
 * reads the file written to a new directory. It also checks that parsing `-h` only marks help as
 * requested and keeps the option descriptions `ShowHelp` prints.
 */
using System;
using System.IO;
using Xunit;

namespace GroupwareSync.Tests
{
    [Collection("Outlook")]
    public class XpSyncOutlookOMTests
    {
        [Fact]
        public void DebugTestModeWritesTheConvertedCalendarToTheConsole()
        {
            TestSupport.ComActivation.Enable();
            ComRelease.Enable();
            OutlookCalendar.Fill();
            var output = new StringWriter();
            TextWriter stdout = Console.Out;
            TextReader stdin = Console.In;
            Console.SetOut(output);
            // An empty reader gives end-of-input at once, so any console read in debug-test mode
            // returns instead of blocking the test.
            Console.SetIn(new StringReader(""));
            try
            {
                typeof(CALBEREL.XpSyncOutlookOM.CAppSync).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-sd=7", "-dt" } });
            }
            finally
            {
                Console.SetOut(stdout);
                // Both console streams are restored in `finally` so a failing run does not leave
                // later tests writing to this buffer.
                Console.SetIn(stdin);
            }
            string written = output.ToString();
            Assert.Contains("3. AppointmentItems found for user@example.invalid", written);
            // The recurring Standup lists its one exception; the two single appointments are not
            // recurring.
            Assert.Contains("Standup  Recurring(True) Exceptions(1)", written);
            Assert.Contains("Review  Recurring(False)", written);
            Assert.Contains("Holiday  Recurring(False)", written);
        }

        [Fact]
        public void FileOutputCreatesAnOutputDirectoryThatIsNotThereYet()
        {
            TestSupport.ComActivation.Enable();
            ComRelease.Enable();
            OutlookCalendar.Fill();
            // Only the path is built; the program must create both the GUID directory and `out`.
            string outDir = Path.Combine(Path.GetTempPath(), "GroupwareSync.Tests", Guid.NewGuid().ToString("N"), "out");
            typeof(CALBEREL.XpSyncOutlookOM.CAppSync).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-sd=7", "-of", "-od=" + outDir } });

            Assert.Contains("3. Appointments received.", File.ReadAllText(Assert.Single(Directory.GetFiles(outDir))));
        }

        [Fact]
        public void HelpOptionKeepsTheOptionDescriptionsForTheHelpMessage()
        {
            // `Match` only parses the arguments; nothing is synced.
            var options = CALBEREL.XpSyncOutlookOM.XpSyncOptions.Match(new[] { "-h" });
            Assert.True(options.HelpRequested);
            var help = new StringWriter();
            options.ShowHelp(help);
            Assert.Contains("sync days.", help.ToString());
            Assert.Contains("enable debug test mode.", help.ToString());
        }
    }
}
