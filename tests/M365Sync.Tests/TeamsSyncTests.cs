/*
 * Runs the Teams presence sync end to end. The presence the service answers with is set in
 * s_standIn.Data, and every request the sync sends is read back from s_standIn.Reports.
 * TeamsUserToken signs in through MSAL and hands over the serialized token cache. XPhone builds a
 * mocked connection that raises a presence and then Connected when it is started. RunTeamsSync
 * switches the proxy off in the registry, runs PresenceSync until a condition holds or about 30
 * seconds have passed, then stops it and removes the registry key. The other tests drive
 * TeamsConnection directly (overlapping stops, a stop during start) or check the priority of the
 * in-a-call appointment.
 */
using System;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.MsTeams;
using CALBEREL.Atlas.MsTeams.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPGraphAPILibrary.Access;
using Microsoft.Identity.Client;
using Microsoft.Win32;
using Moq;
using Newtonsoft.Json.Linq;
using Xunit;
using TeamsLog = CALBEREL.Atlas.MsTeams.Log.Log;

namespace M365Sync.Tests
{
    /// <summary>
    /// The Teams presence sync (078) as XP4TeamsSyncModel joins it: PresenceSync with its state machine on the Teams
    /// connection, which signs in and reads the presence at the stand-in (XPHONE_TEAMS_URL), and the XPhone side.
    /// </summary>
    public partial class M365SyncTests
    {
        /// <summary>The Teams user token as the main client keeps it: MSAL's cache after a sign-in of the Teams app.</summary>
        static byte[] TeamsUserToken()
        {
            // Filled by the after-access callback, so it holds the last serialization of the
            // cache; it stays null if the cache is never accessed.
            byte[] cache = null;
            var app = PublicClientApplicationBuilder.Create("00000000-0000-0000-0000-000000000000")
                .WithAuthority("https://login.microsoftonline.com/organizations", true)
                .WithHttpClientFactory(GraphLoginHttpClientFactory.Create()).Build();
            app.UserTokenCache.SetAfterAccess(a => cache = a.TokenCache.SerializeMsalV3());
            // GetAwaiter().GetResult() blocks until sign-in completes and rethrows a failure as
            // its own exception instead of an AggregateException.
            app.AcquireTokenByUsernamePassword(new[] { "https://api.spaces.skype.com/.default" }, CalendarData.Mail, "standin").ExecuteAsync().GetAwaiter().GetResult();
            return cache;
        }

        /// <summary>The XPhone side: connected, with the given presence, once the sync starts it.</summary>
        static Mock<IXPhoneConnection> XPhone(XPhoneAvailabilityStatus a_presence)
        {
            var xphone = new Mock<IXPhoneConnection>();
            // Both events are raised from the Start callback, presence first, so the sync already
            // has the presence when the connection reports Connected.
            xphone.Setup(x => x.Start()).Callback(() =>
            {
                xphone.Raise(x => x.PresenceStateChanged += null, new ATEventArg<XPhoneAvailabilityStatus>(a_presence));
                xphone.Raise(x => x.ConnectionStateChanged += null, new ATEventArg<ATConnectionState>(ATConnectionState.Connected));
            });
            return xphone;
        }

        static void RunTeamsSync(string a_availability, string a_activity, IXPhoneConnection a_xphone, Func<bool> a_done)
        {
            // The availability and activity the service returns when the sync reads the Teams
            // user's presence.
            s_standIn.Data["teamsPresence"] = new JObject { ["availability"] = a_availability, ["activity"] = a_activity };
            // without a proxy the sign-in takes the connection's own HTTP client too
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\CALBEREL\xp4teams")) key.SetValue("EnableProxy", 0);
            try
            {
                var sync = new PresenceSync(new TeamsLog(XP4TeamsLogEntry.Sources.Synchronization), new TeamsConnection(new TeamsLog(XP4TeamsLogEntry.Sources.TeamsConnection)), a_xphone);
                sync.Start(IntPtr.Zero, TeamsUserToken(), XP4TeamsSyncModel.SyncFlags.SyncAll);
                // Polls every 100 ms at most 300 times, so a condition that never holds ends after
                // about 30 seconds and shows up in the test's assertions, not as a hang.
                for (int i = 0; i < 300 && !a_done(); i++)
                    Thread.Sleep(100);
                // Waiting for the stop lets the sync's end-of-run work, such as deleting its
                // appointment, finish before the caller asserts.
                sync.StopAsync().Wait();
            }
            finally
            {
                // The false argument keeps the cleanup from throwing when the key is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\CALBEREL\xp4teams", false);
            }
        }

        [Fact]
        public void TeamsCallBecomesTheInACallAppointment()
        {
            var xphone = XPhone(XPhoneAvailabilityStatus.Available);
            var appointment = new Mock<IAUPAppointment>().Object;
            int created = 0;
            // Counts every call and answers with the appointment, false and Busy.
            xphone.Setup(x => x.CreateInATeamsCallAppointmentAsync()).Callback(() => created++).ReturnsAsync((appointment, false, XPhoneAvailabilityStatus.Busy));

            // Teams reports Busy/InACall; the run ends as soon as the first appointment is
            // created.
            RunTeamsSync("Busy", "InACall", xphone.Object, () => created > 0);

            // Exactly one, even though the sync keeps running until it is stopped after the first
            // creation.
            Assert.Equal(1, created);
            xphone.Verify(x => x.DeleteAppointmentAsync(appointment));   // taken back when the sync ends
        }

        [Fact]
        public void TeamsInACallAppointmentOutranksAnOrdinaryOne()
        {
            var xphone = XPhoneConnection.CreateFromXPhoneClient(null, new TeamsLog(XP4TeamsLogEntry.Sources.XPhoneConnection), null);
            var appointment = new AUPAppointment();
            // Invokes the non-public setup on a fresh appointment with a null second argument,
            // then compares it against the priority of a default appointment.
            typeof(XPhoneConnection).GetMethod("SetupInATeamsCallAppointment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(xphone, new object[] { appointment, null });

            Assert.True(appointment.Priority > new AUPAppointment().Priority);
        }

        [Fact]
        public void SecondStopDuringAStopLeavesTheFirstToFinish()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\CALBEREL\xp4teams")) key.SetValue("EnableProxy", 0);
            try
            {
                var teams = new TeamsConnection(new TeamsLog(XP4TeamsLogEntry.Sources.TeamsConnection));
                // Starts with a real signed-in cache and polls for up to 30 seconds until the
                // connection reports Connected.
                teams.Start(IntPtr.Zero, TeamsUserToken());
                for (int i = 0; i < 300 && teams.ConnectionState != ATConnectionState.Connected; i++)
                    Thread.Sleep(100);
                // Setting a presence gives the service an endpoint for the first stop to remove.
                Assert.True(teams.SetEndpointPresenceAsync((TeamsConnection.Availabilities.Available, TeamsConnection.Activities.Available)).Result);

                // the first stop removes the endpoint at the service while the second comes in
                System.Threading.Tasks.Task.WaitAll(teams.StopAsync(), teams.StopAsync());
                Assert.Equal(ATConnectionState.NotConnected, teams.ConnectionState);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\CALBEREL\xp4teams", false);
            }
        }

        [Fact]
        public void StopWhileTheStartWaitsToSignInEndsClosed()
        {
            var teams = new TeamsConnection(new TeamsLog(XP4TeamsLogEntry.Sources.TeamsConnection));
            // Starts with no token; the stop below comes right after, while the start has not
            // finished.
            teams.Start(IntPtr.Zero, null);

            // the stop cancels the start's sign-in while that waits for the lock the stop holds
            teams.StopAsync().Wait();
            Assert.Equal(ATConnectionState.NotConnected, teams.ConnectionState);
        }

        [Fact]
        public void XPhoneDndIsSentAsTeamsPresence()
        {
            // ToArray takes a fresh snapshot on each call, so each poll and the final assertion
            // see the reports as they stand then.
            Func<string[]> reports = () => s_standIn.Reports.ToArray();
            // Teams itself reports Available; only the mocked side's DoNotDisturb can cause a
            // forceavailability request.
            RunTeamsSync("Available", "Available", XPhone(XPhoneAvailabilityStatus.DoNotDisturb).Object, () => reports().Any(r => r.StartsWith("forceavailability")));

            // The exact request line, with availability and activity both set to DoNotDisturb in
            // the JSON body.
            Assert.Contains("forceavailability PUT {\"availability\":\"DoNotDisturb\",\"activity\":\"DoNotDisturb\"}", reports());
        }
    }
}
