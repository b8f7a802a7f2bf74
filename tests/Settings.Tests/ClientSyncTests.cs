/*
 * Checks the process connector that starts a calendar sync helper, and the host that such a helper
 * opens. A shell script written to a temporary folder is started as the helper and writes its
 * arguments to a file. The first test compares the command line that the connector passes with the
 * pipe address of a host built from those arguments. The second checks that a helper that exits is
 * reported through ProcessAborted. CalendarSyncCallback and CalendarSyncService fill the contract
 * types with empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ExternalProcess.Server;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.XPhone.ClientSync;
using CALBEREL.XPhone.ClientSync.Calendar;
using CALBEREL.XPhone.ClientSync.ExternalProcess.Client;
using CALBEREL.XPhone.ClientSync.ExternalProcess.Process;
using Xunit;

namespace Settings.Tests
{
    public class ClientSyncTests
    {
        [Fact]
        public void ConnectorStartsTheHelperWhoseHostListensOnTheAddressTheConnectorUses()
        {
            // The helper process: a script that notes the command line it was started with.
            var folder = Path.Combine(Path.GetTempPath(), "clientsync-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var argsFile = Path.Combine(folder, "args.txt");
            var helper = Path.Combine(folder, "XpClientSyncOffice365Calendar");
            File.WriteAllText(helper, "#!/bin/sh\necho \"$@\" > '" + argsFile + "'\n");
            // Marks the script as executable; the test relies on chmod and /bin/sh being present.
            Process.Start("chmod", "+x " + helper).WaitForExit();
            try
            {
                // The connector retries every 10 ms, so the failing connect below ends quickly.
                var pipe = new ATWcfNamedPipeConnector<IClientCalendarSynchronizationService>(new CalendarSyncCallback()) { TimeBetweenRetriesInMs = 10 };
                // The last argument, 30, is passed on to the helper after the connection name.
                using (var connector = new XpProcessConnector<IClientCalendarSynchronizationService>(null, new ATProcessStarter(null, folder, "XpClientSyncOffice365Calendar"), pipe, "30"))
                {
                    // No helper answers on the pipe (and Mono has no duplex named pipes), so connecting fails.
                    Assert.ThrowsAny<Exception>(() => connector.Start());
                    Assert.False(connector.IsConnected);

                    // Waits up to 100 × 50 ms = 5 s, because the script writes its file and exits
                    // in its own process.
                    for (int i = 0; i < 100 && !(File.Exists(argsFile) && connector.IsProcessAborted); i++)
                        Thread.Sleep(50);
                    var args = File.ReadAllText(argsFile).Trim();
                    // The helper receives the connection name base, then 30, separated by a space.
                    Assert.Equal(connector.ConnectionNameBase + " 30", args);
                    Assert.True(connector.IsProcessAborted);

                    // Splitting the recorded line gives the arguments a helper receives, and the
                    // host built from them must listen where the connector looks.
                    using (var host = new ProbeHost(args.Split(' ')))
                    {
                        host.Open();
                        Assert.Equal(new Uri("net.pipe://localhost/AtlasExtProc" + connector.ConnectionNameBase), host.Endpoint);
                        Assert.Equal(ATExternalProcessHelper.CreateAddress(connector.ConnectionNameBase, null), host.Endpoint.ToString());
                    }
                }
                // ProbeHost opens with the same null first argument, so it is the empty argument
                // list that is refused here.
                Assert.Throws<ArgumentNullException>(() => new XpProcessHost<IClientCalendarSynchronizationService>(null, new string[0], typeof(CalendarSyncService)));
            }
            finally
            {
                // Removes the script and its output even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Connector_built_from_a_starter_reports_a_helper_that_ended()
        {
            var folder = Path.Combine(Path.GetTempPath(), "clientsync-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var helper = Path.Combine(folder, "XpClientSyncOffice365Calendar");
            File.WriteAllText(helper, "#!/bin/sh\nexit 0\n");
            Process.Start("chmod", "+x " + helper).WaitForExit();
            try
            {
                var starter = new ATProcessStarter(null, folder, "XpClientSyncOffice365Calendar");
                using (var aborted = new ManualResetEventSlim())
                using (var connector = new XpProcessConnector<IClientCalendarSynchronizationService>(null, starter, null, "30"))
                {
                    connector.ProcessAborted += (s, e) => aborted.Set();
                    starter.Start("");
                    Assert.True(aborted.Wait(5000));
                    Assert.True(connector.IsProcessAborted);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private class ProbeHost : XpProcessHost<IClientCalendarSynchronizationService>
        {
            public ProbeHost(string[] a_args) : base(null, a_args, typeof(CalendarSyncService)) { }
            /// <summary>
            /// Reads the first endpoint of the service host kept by the base class; the test reads
            /// it after Open.
            /// </summary>
            public Uri Endpoint => m_serviceHost.Description.Endpoints[0].Address.Uri;
        }
    }

    public class CalendarSyncCallback : IClientCalendarSynchronizationServiceCallback
    {
        public void OnSyncError(string a_errorMessage) { }
        public void RequestReRegisterAllUsers() { }
    }

    public class CalendarSyncService : IClientCalendarSynchronizationService
    {
        public bool IsConnectionAlive() => true;
        public void Initialize(ClientSyncCalendarUserData a_userData, int a_syncDays) { }
        public string GetUsername() => "";
        public void RegisterOrUpdateUser(ClientSyncCalendarUserData a_userData) { }
        public void UnregisterUser(ATGuid a_userGuid) { }
        public void StartSynchronizeCategories(ATGuid a_userGuid, ClientSyncCalendarUserData a_userSettings) { }
        public void ForceUpdate() { }
        public Task<string> CreateEvent(Office365XPhoneMeetingData a_data) => Task.FromResult("");
        public Task<string> CreateCallNotificationMail(Office365CallNotificationData a_data) => Task.FromResult("");
        public Task SyncCategories(List<string> a_xphoneCategories) => Task.FromResult(0);
        public void Deinitialize() { }
    }
}
