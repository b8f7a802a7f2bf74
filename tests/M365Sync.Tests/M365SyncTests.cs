/*
 * Tests the Microsoft 365 calendar sync against a local Graph server set up once for the whole
 * class. The static constructor points the Graph, login and Teams URLs at it and signs the test
 * user in. Most tests start `XpClientSyncOffice365Calendar.exe` under mono with slash options and
 * check the appointment text it writes. Others check option parsing and help, XML round-tripping
 * of user data, and a delta sync run in this process through the task classes. The delta test
 * compares subjects pushed to a callback before and after the server's events change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Office365.CalendarSync;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Office365.ClientSync.Calendar;
using CALBEREL.XPGraphAPILibrary.Authorization;
using CALBEREL.XPGraphAPILibrary.Graph;
using SignIn = GraphLocal.SignIn;
using GraphStandIn = GraphLocal.GraphStandIn;
using GraphServiceClient = Microsoft.Graph.GraphServiceClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace M365Sync.Tests
{
    /// <summary>
    /// One Graph stand-in for the whole class; the parts read XPHONE_GRAPH_URL / XPHONE_LOGIN_URL once, so they are
    /// set before any of their types is touched, and the user is signed in (token cache) once.
    /// </summary>
    public partial class M365SyncTests
    {
        const int Port = 18237;
        static readonly string Url = $"http://127.0.0.1:{Port}/";
        static readonly GraphStandIn s_standIn;

        static M365SyncTests()
        {
            Environment.SetEnvironmentVariable("XPHONE_GRAPH_URL", Url);
            Environment.SetEnvironmentVariable("XPHONE_LOGIN_URL", Url);
            Environment.SetEnvironmentVariable("XPHONE_TEAMS_URL", Url);
            // The server serves the mailbox from `CalendarData`; `SetEvents` later replaces its
            // events and `Requests` records what it was asked.
            s_standIn = new GraphStandIn(Port, CalendarData.Mailbox());
            SignIn.Run(CalendarData.ClientId, CalendarData.Tenant, CalendarData.Mail, CalendarData.Scopes);
        }

        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "M365Sync.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Starts the sync program under mono and fails the test if it runs longer than 2 minutes.
        /// </summary>
        static void RunSyncProgram(string a_args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XpClientSyncOffice365Calendar.exe");
            // `UseShellExecute` must be false for the `EnvironmentVariables` set below to reach
            // the child.
            var start = new ProcessStartInfo("mono", $"\"{exe}\" {a_args}") { UseShellExecute = false };
            start.EnvironmentVariables["XPHONE_GRAPH_URL"] = Url;
            start.EnvironmentVariables["XPHONE_LOGIN_URL"] = Url;
            using (var process = Process.Start(start))
                Assert.True(process.WaitForExit(120000), "sync program did not end");
        }

        [Fact]
        public void SyncModeWritesTheCalendarOfTheNextDays()
        {
            string dir = NewDir();
            RunSyncProgram($"/sm /sd=7 /ud={CalendarData.UserData()} /of /od={dir} /vb");

            string text = File.ReadAllText(Directory.GetFiles(dir).Single());
            Assert.Contains("Appointments: (Count=3)", text);
            Assert.Contains("Subject(Project review)", text);
            // Expected times are in UTC, in the `MM/dd/yyyy HH:mm:ss` form: the review starts 10
            // hours into `Day1`.
            Assert.Contains($"StartTime({CalendarData.Day1.AddHours(10):MM/dd/yyyy HH:mm:ss} Utc)", text);
            Assert.Matches(@"Subject\(Company holiday\)(.|\n)*AllDayEvent\(true\)", text);
            // the series comes as one appointment with its pattern and the moved third occurrence
            Assert.Contains("RecurrenceType: Repeat_every_nth_day", text);
            Assert.Contains("EndAfterNumberOfOccurrences: 5", text);
            Assert.Contains("ChangedSubject: Daily stand-up (moved)", text);
            // The moved occurrence is the third one, two days after `Day1`, at 16:00.
            Assert.Contains($"ChangedDate: {CalendarData.Day1.AddDays(2).AddHours(16):MM/dd/yyyy HH:mm:ss} Utc", text);
        }

        [Fact]
        public void SyncModeCreatesAnOutputDirectoryThatIsNotThereYet()
        {
            string dir = Path.Combine(NewDir(), "out");
            RunSyncProgram($"/sm /sd=7 /ud={CalendarData.UserData()} /of /od={dir}");

            Assert.Contains("3. Appointments received.", File.ReadAllText(Directory.GetFiles(dir).Single()));
        }

        [Fact]
        public void HelpIsOfferedAndSyncWithoutUserDataStops()
        {
            // Only parses the options; `ShowHelp` hands the help text to the callback.
            O365SyncOptions options = O365SyncOptions.Match(new[] { "/h" });
            Assert.True(options.HelpRequested);
            string help = null;
            options.ShowHelp(text => help = text);
            Assert.Contains("SyncDays=", help);
            Assert.Contains("UserData=", help);

            string dir = NewDir();
            // Counting requests before and after shows the run without `/ud` never contacts the
            // server, and the empty directory shows it wrote nothing.
            int requests = s_standIn.Requests.Count;
            RunSyncProgram($"/sm /sd=7 /of /od={dir}");
            Assert.Empty(Directory.GetFiles(dir));
            Assert.Equal(requests, s_standIn.Requests.Count);
        }

        [Fact]
        public void UserDataXmlKeepsAnAddressWithAnAmpersand()
        {
            // The `&` must be escaped by `ToXml` and restored by `FromXml`; `?.` makes a null
            // result fail the equality check instead of throwing.
            var data = new CALBEREL.XPhone.ClientSync.Calendar.ClientSyncCalendarUserData { Email = "r&d@example.test" };
            Assert.Equal("r&d@example.test", CALBEREL.XPhone.ClientSync.Calendar.ClientSyncCalendarUserData.FromXml(data.ToXml())?.Email);
        }

        /// <summary>
        /// Keeps every appointment list passed to `OnTaskFinished` and answers true to every
        /// callback.
        /// </summary>
        class Pushes : ICalendarSynchronizerCallback
        {
            public readonly List<CalendarAppointmentListData> Lists = new List<CalendarAppointmentListData>();
            public bool OnBeforeExecuteTask(CalendarTaskBase a_task) => true;
            public bool OnAfterExecuteTask(CalendarTaskBase a_task) => true;
            public bool OnTaskFinished(CalendarAppointmentListData a_list) { Lists.Add(a_list); return true; }
            public bool OnTimeoutNotification(object a_arg) => true;
        }

        /// <summary>
        /// Hands the same client and converter to every task that asks.
        /// </summary>
        class ClientFactory : IGraphServiceClientFactory
        {
            public GraphServiceClient Client;
            public IGraphDataConverter Converter;
            public GraphServiceClient GetServiceClient() => Client;
            public IGraphDataConverter GetConverter() => Converter;
        }

        [Fact]
        public void DeltaSyncPushesAddedChangedAndDeletedEvents()
        {
            var helper = GraphClientHelperManager2.GetInstance(null);
            Assert.True(helper.CreateServiceClient(CALBEREL.Atlas.ATGuid.Parse(CalendarData.ClientId), CalendarData.Tenant, CalendarData.Scopes, CalendarData.Mail));
            // The converter type is not referenced directly, so it is loaded by name and created
            // with a null log.
            var converterType = typeof(O365SyncOptions).Assembly.GetType("CALBEREL.Office365.ClientSync.Calendar.O365CalendarDataConverter");
            var factory = new ClientFactory { Client = helper.GraphClient, Converter = (IGraphDataConverter)Activator.CreateInstance(converterType, (IATLog)null) };
            GraphUser user = Office365Functions.Convert(CALBEREL.XPhone.ClientSync.ClientSyncCalendarExtensions.Deserialize(null, CalendarData.UserData()));
            // The number of days to sync is set to 7 before any task uses the user.
            user.GroupWareSyncDays = 7;
            var subscriptions = new CalendarSubscriptionCollection();
            var pushes = new Pushes();
            // Runs one new delta task and finishes it. It returns null when no list was pushed, or
            // else the sorted subjects of the last pushed list.
            Func<IEnumerable<string>> sync = () =>
            {
                int before = pushes.Lists.Count;
                var task = new CalendarTaskSynchronizeDelta(factory, user);
                Assert.True(task.Execute(factory, subscriptions, pushes));
                task.FinishWork(pushes);
                return pushes.Lists.Count == before ? null : pushes.Lists.Last().ComplexAppointments.Select(a => a.Subject).OrderBy(a => a);
            };

            // the user is added as the delta starter does it (mailbox, categories, first full sync)
            CalendarTaskBase add = new CalendarSyncStarterDelta().CreateAddOrUpdateUserTasks(factory, null, user);
            // Adding the user makes the first full sync, so later runs of `sync` work from its
            // delta state.
            Assert.True(add.Execute(factory, subscriptions, pushes));
            ((ISyncTaskFinished)add).FinishWork(pushes);

            // The series comes as one appointment, so three subjects are pushed.
            Assert.Equal(new[] { "Company holiday", "Daily stand-up", "Project review" }, sync());
            Assert.Null(sync());   // nothing changed: nothing pushed

            // The holiday is removed, the review renamed and a new call added from 12:00 to 13:00,
            // then all of this replaces the server's events.
            var events = CalendarData.Mailbox()["events"].Cast<JObject>().Where(e => (string)e["id"] != "allday-1").ToList();
            events.First(e => (string)e["id"] == "single-1")["subject"] = "Project review (new room)";
            events.Add(CalendarData.Event("single-2", "singleInstance", "Customer call", CalendarData.Day1.AddHours(12), CalendarData.Day1.AddHours(13)));
            s_standIn.SetEvents(events);

            // The holiday is gone, the renamed review and the new call appear, and the unchanged
            // stand-up is still in the list.
            Assert.Equal(new[] { "Customer call", "Daily stand-up", "Project review (new room)" }, sync());
            // A request carrying `$deltatoken=` shows the later syncs asked only for changes.
            Assert.Contains(s_standIn.Requests, r => r.Contains("$deltatoken="));
        }
    }
}
