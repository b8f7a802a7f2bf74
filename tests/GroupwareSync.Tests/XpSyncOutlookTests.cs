/*
 * Tests the COM-facing Outlook sync server and the code that picks and starts its sync program.
 * The factory's server is started with registry values under `XpSyncKey` that name the program and
 * extra arguments, and an `Events` sink records the start and stop callbacks it raises.
 * `SyncProcessStarter` is checked for its choice of executable and arguments by Outlook bitness
 * and registry contents. Further tests cover the Redemption conversion of an unreadable start zone
 * and a private wait for a connection that can never succeed. Tests touching the registry share
 * one collection and delete the key afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.Atlas.XPhoneConnector;
using CALBEREL.XpSyncOutlookDotNet;
using Microsoft.Win32;
using Xunit;

namespace GroupwareSync.Tests
{
    [Collection("Registry")]
    public class XpSyncOutlookTests
    {
        /// <summary>
        /// These values are read from under `HKEY_CURRENT_USER`; every test that writes them
        /// deletes the key again in `finally`.
        /// </summary>
        private const string XpSyncKey = @"SOFTWARE\CALBEREL\XPhone50\XpSync\Outlook";

        /// <summary>
        /// Records each callback in arrival order. `Stopped` is set on `OnStopped` so the test can
        /// block until the sync run started by `Start` has ended.
        /// </summary>
        private class Events : IC4BGroupWareSyncEvents
        {
            public readonly List<string> Seen = new List<string>();
            public readonly ManualResetEventSlim Stopped = new ManualResetEventSlim();

            public void OnStarted(EnCALBERELGroupWareSyncFlags a_flags, object a_options) => Seen.Add("started " + a_flags);

            public void OnStopped(int a_new, int a_changed, int a_deleted, object a_options)
            {
                Seen.Add($"stopped {a_new} {a_changed} {a_deleted}");
                Stopped.Set();
            }
        }

        [Fact]
        public void FactoryCreatesTheComServerWhoseStartRunsTheSyncProgramAndReportsStartAndStop()
        {
            TestSupport.ComActivation.Enable();
            Assert.NotNull(typeof(CALBEREL.XpSyncOutlookDotNet.CAppSync));
            string outDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GroupwareSync.Tests", Guid.NewGuid().ToString("N"))).FullName;
            using (var key = Registry.CurrentUser.CreateSubKey(XpSyncKey))
            {
                // the command line that the registry may name instead of XpSyncOutlookRedemption32|64.exe
                key.SetValue("CommandLine", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XpClientSyncOutlook.exe"));
                // These arguments are added to the program's own; here they send its file output
                // to the temp directory checked below.
                key.SetValue("AdditionalArgs", "-of -od=" + outDir);
            }
            try
            {
                IC4BGroupWareSync sync = CALBERELXpSyncFactory.CreateGroupWareSync(EnCALBERELGroupWareSync.Outlook);
                var events = new Events();
                // `Advise` returns a non-zero cookie when the sink is registered.
                Assert.NotEqual(0, sync.Advise(events));
                Assert.True(sync.Start(EnCALBERELGroupWareSyncFlags.NoUI, null));

                // Waits up to 2 minutes for `OnStopped`; a timeout fails the test before the order
                // of events is compared.
                Assert.True(events.Stopped.Wait(TimeSpan.FromMinutes(2)));
                Assert.Equal(new[] { "started NoUI", "stopped 0 0 0" }, events.Seen);
                // the sync program ran with the day count (at least 1) and the arguments from the registry
                Assert.Contains("SyncDays: 1", File.ReadAllText(Assert.Single(Directory.GetFiles(outDir))));
                // After the stop event the server no longer reports itself as started.
                Assert.False(sync.IsStarted);
            }
            finally
            {
                // Passing false makes the delete a no-op when the key is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(XpSyncKey, false);
                // `OpenSubKey` returns null when the key is absent, hence `?.`; the value is
                // removed so it does not carry into other runs.
                using (var request = Registry.CurrentUser.OpenSubKey(@"Software\CALBEREL\XPhone50\UserPresence\Outlook", true))
                    request?.DeleteValue("CalendarSyncRequested", false);
            }
        }

        [Fact]
        public void SyncProgramIsTheOneOfOutlooksBitnessWithTheDaysUnlessTheRegistryNamesOne()
        {
            // Clearing the key first means only the defaults decide the executable here.
            Registry.CurrentUser.DeleteSubKeyTree(XpSyncKey, false);
            var x86 = SyncProcessStarter.CreateProcess(OutlookBitnesses.x86, 0).StartInfo;
            // A day count of 0 is passed as "1", so the program never gets fewer than one day.
            Assert.Equal(("XpSyncOutlookRedemption32.exe", "1"), (x86.FileName, x86.Arguments));
            Assert.Equal("XpSyncOutlookRedemption64.exe", SyncProcessStarter.CreateProcess(OutlookBitnesses.x64, 7).StartInfo.FileName);
            try
            {
                // extra arguments alone keep the program of the bitness and switch to the option form
                Registry.CurrentUser.CreateSubKey(XpSyncKey).SetValue("AdditionalArgs", "-t");
                var withArgs = SyncProcessStarter.CreateProcess(OutlookBitnesses.x64, 7).StartInfo;
                // With extra arguments the days become an option: `-sd=7` followed by the
                // registry's `-t`.
                Assert.Equal(("XpSyncOutlookRedemption64.exe", "-sd=7 -t"), (withArgs.FileName, withArgs.Arguments));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(XpSyncKey, false);
            }
        }

        [Fact]
        public void AppointmentWhoseStartZoneCannotBeReadHasNoZone()
        {
            var profile = new Microsoft.Office.Interop.Outlook.Application().Session;
            var item = (Microsoft.Office.Interop.Outlook.AppointmentItem)profile.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderDrafts).Items.Add(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem);
            item.Subject = "Review";
            item.StartTimeZone = null;
            item.Save();
            // Sharing the Outlook session lets Redemption open the saved item by its `EntryID`.
            var session = new RedemptionCALBEREL.RDOSession { MAPIOBJECT = profile };

            Assert.Null(RedemptionConversion.GetStartTimeZoneId((RedemptionCALBEREL.IRDOAppointmentItem)session.GetMessageFromID(item.EntryID)));
        }

        [Fact]
        public void WaitForTheConnectionEndsWhenTheServerCannotBeReached()
        {
            // Binding to port 0 gets a free port from the system. Stopping the listener leaves
            // that port closed, so connecting to it is refused.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var connector = CALBEREL.Atlas.Connection.ATClientConnector.CreateWithCustomLogin<CALBEREL.Atlas.Connection.IATServiceBaseContract>("127.0.0.1", "user", "secret", false, a_serverPort: closedPort))
            {
                // `Open` returns at once with the state `NotConnected` rather than throwing.
                Assert.Equal(CALBEREL.Atlas.Connection.ATConnectionState.NotConnected, connector.Open().State);
                // The method is private and static, so it is reached by reflection and invoked
                // with a null target.
                var wait = typeof(CAppSync).Assembly.GetType("CALBEREL.XpSyncOutlookDotNet.ModSync")
                    .GetMethod("WaitForConnectionStateConnected", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                // The test passes only if the wait returns within 30 seconds despite the
                // connection never being made.
                Assert.True(System.Threading.Tasks.Task.Run(() => wait.Invoke(null, new object[] { connector })).Wait(TimeSpan.FromSeconds(30)));
            }
        }
}
}
