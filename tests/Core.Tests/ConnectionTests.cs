/*
 * Exercises the client connection layer with no server present: a connector pointed at a loopback
 * port nobody listens on, the saved-login store with its timestamp check, and the single sign-on
 * loop that asks a dialog handler for another server. It also covers smaller helpers: the
 * read-write memory stream, server address text, the contract implementation generator and the
 * child container. The dialog test pairs a recording handler with a discovery stub that finds
 * nothing, so every failed attempt falls back to the dialog.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.Connection.Discovery;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using Xunit;

namespace Core.Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Port 0 lets the system pick a free loopback port; the listener stops at once, so a
        /// connection to that port is refused rather than answered.
        /// </summary>
        private static int ClosedLoopbackPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void Custom_login_without_a_server_ends_not_connected_with_the_server_unavailable()
        {
            using (var connector = ATClientConnector.CreateWithCustomLogin<IATServiceBaseContract>("127.0.0.1", "user", "secret", false, false, a_serverPort: ClosedLoopbackPort()))
            {
                var result = connector.Open();

                // The result and the connector's own State must both say NotConnected, and the
                // cause is kept as the server-unavailable exception type.
                Assert.Equal(ATConnectionState.NotConnected, result.State);
                Assert.IsType<ATClientConnectorServerUnavailableException>(result.InternalException);
                Assert.Equal(ATConnectionState.NotConnected, connector.State);
            }
        }

        [Fact]
        public void Connection_settings_are_saved_and_read_back_and_a_stale_save_is_refused()
        {
            // The config manager is a shared instance, so the finally block clears what this test
            // saved before other tests read it.
            var config = ATClientConnectorUcSsoConfigManager.Instance;
            try
            {
                var login = new ATClientLoginData(ATClientLoginMode.WindowsWithUserCredentials, "uc.user") { WindowsDomain = "DOM", WindowsUsername = "win.user", SavePassword = true };
                login.Password = CALBEREL.Atlas.CredentialStore.CredentialStoreHelper.CreateSecureStringFromString("secret");
                config.SaveLastLoginData(login, new ATServerAddressData("srv.example.test:2240"), true);

                // LoadLastLoginData returns the timestamp of the last save, which the conditional
                // saves below compare against.
                string timestamp = config.LoadLastLoginData(out var loaded, out var server, true);
                Assert.Equal(ATClientLoginMode.WindowsWithUserCredentials, loaded.LoginMode);
                Assert.Equal(new[] { "uc.user", "DOM", "win.user" }, new[] { loaded.UcUsername, loaded.WindowsDomain, loaded.WindowsUsername });
                Assert.True(loaded.SavePassword);
                Assert.Equal("srv.example.test:2240", server.ServerAddress);
                Assert.Equal("uc.user", config.LoadLastUsername());

                // Another save changes the timestamp, so a save based on the old one is refused.
                config.SaveLastLoginData(new ATClientLoginData(ATClientLoginMode.Atlas, "other"), server, false);
                // After the save above, the timestamp from the first load is stale, so nothing is
                // written and the username stays "other".
                Assert.False(config.SaveLastLoginDataIfTimestampNotChanged(loaded, server, false, timestamp));
                Assert.Equal("other", config.LoadLastUsername());
                // SaveTimestamp is current, so this save is accepted and brings the first user
                // back.
                Assert.True(config.SaveLastLoginDataIfTimestampNotChanged(loaded, server, false, config.SaveTimestamp));
                Assert.Equal("uc.user", config.LoadLastUsername());
            }
            finally
            {
                config.ClearAllSettings();
            }
        }

        private class DialogHandler : IATConnectionDialogHandler
        {
            public readonly List<ATConnectionDialogInit> Shown = new List<ATConnectionDialogInit>();
            public Func<ATConnectionDialogInit, ATConnectionDialogResult> Answer;

            public ATConnectionDialogResult Show(ATConnectionDialogInit a_initData)
            {
                // Each call stores its own init object with a cloned address, so the final
                // assertion compares the addresses as they were shown.
                Shown.Add(new ATConnectionDialogInit { UiOptions = a_initData.UiOptions, ErrorMessage = a_initData.ErrorMessage, ServerAddress = a_initData.ServerAddress.Clone() });
                return Answer(a_initData);
            }
        }

        private class NoDiscovery : IATServerDiscoveryUiSupport
        {
            /// <summary>
            /// Finds no server, with or without the UDP search, so an address never comes from
            /// discovery.
            /// </summary>
            public Task<ATServerDiscoveryResultItem[]> FindServerAsync(bool a_includeUdpDiscovery = true, string a_mailAddress = "")
            {
                return Task.FromResult(new ATServerDiscoveryResultItem[0]);
            }

            public List<Task<IEnumerable<ATServerDiscoveryResultItem>>> GetFindServerTasks(string a_mailAddress = "")
            {
                return new List<Task<IEnumerable<ATServerDiscoveryResultItem>>>();
            }
        }

        [Fact]
        public void Single_sign_on_connecting_asks_for_another_server_and_ends_as_the_user_chose()
        {
            var dialog = new DialogHandler();
            // Counts the answers: the first call takes the Connect branch and every later call
            // cancels.
            int calls = 0;
            // First a second unreachable server is entered, then the user works offline.
            dialog.Answer = a_init => ++calls == 1
                ? new ATConnectionDialogResult { Button = ATConnectionDialogResultButton.Connect, LoginData = a_init.LoginData.Clone(), ServerAddress = new ATServerAddressData("127.0.0.1:" + ClosedLoopbackPort()) }
                : new ATConnectionDialogResult { Button = ATConnectionDialogResultButton.CancelAndWorkOffline };

            // The server check shares the same cache; its two delegates return null and ignore
            // what they are given.
            using (var cache = new ATConnectionInformationServiceClientCache())
            using (var connecting = new ATClientConnectorUcSsoConnecting<IATServiceBaseContract>(new NoDiscovery(), dialog, cache,
                       new ATClientConnectorUcSsoConnectingServerCheck<IATServiceBaseContract>(cache, () => null, a_cookie => { })))
            {
                // The whole loop runs before returning: the start server fails, a dialog, the
                // entered server fails, a second dialog, then cancel. That makes exactly two
                // recorded dialogs.
                var result = connecting.OpenConnection(new ATClientLoginData(ATClientLoginMode.Atlas, "user"),
                    new ATServerAddressData("127.0.0.1:" + ClosedLoopbackPort()), ATUcSsoSessionStateFlags.None);

                Assert.Equal(ATClientConnectingUcSsoResult.UserCanceled, result);
                Assert.Equal(2, dialog.Shown.Count);
                // The manual server answers no server information, so the dialog asks for a server each time.
                Assert.All(dialog.Shown, a_shown =>
                {
                    Assert.True(a_shown.UiOptions.HasFlag(ATConnectionDialogUiOptions.ShowGetServerAddress));
                    // The error is given as the resource key, not as translated text.
                    Assert.Equal("ids_ConnectionServerNotAvailable", a_shown.ErrorMessage);
                });
                // The two records must hold different addresses, so the second dialog does not
                // repeat the starting server.
                Assert.NotEqual(dialog.Shown[0].ServerAddress.ServerAddress, dialog.Shown[1].ServerAddress.ServerAddress);
            }
        }

        /// <summary>
        /// Three contracts stacked by inheritance, one method each, for the generator test below.
        /// </summary>
        public interface IBaseContract { void First(); }
        public interface IMiddleContract : IBaseContract { void Second(); }
        public interface ITopContract : IMiddleContract { void Third(); }

        [Fact]
        public void Read_write_stream_takes_more_data_after_its_content_and_reports_a_writer_timeout()
        {
            // Two bytes to start with, then one appended. After SetWritingFinished, a read of four
            // returns the three present bytes and leaves the last slot 0.
            using (var stream = new ATReadWriteMemoryStream(new byte[] { 1, 2 }))
            {
                stream.Write(new byte[] { 3 }, 0, 1);
                stream.SetWritingFinished();
                var read = new byte[4];
                Assert.Equal(3, stream.Read(read, 0, 4));
                Assert.Equal(new byte[] { 1, 2, 3, 0 }, read);
            }

            // With only a timeout and nothing written or finished, Read waits 100 ms and then
            // throws IOException.
            using (var stream = new ATReadWriteMemoryStream(TimeSpan.FromMilliseconds(100)))
            {
                Assert.Throws<IOException>(() => stream.Read(new byte[4], 0, 4));
            }
        }

        [Fact]
        public void Server_address_keeps_its_scheme_and_a_contract_chain_gets_one_implementation()
        {
            // For http both scheme and port remain; for net.tcp with port 2230 only the host is
            // left.
            Assert.Equal("http://srv1:8080", ATServerAddressHelper.GetUriStringWithoutDefaults(new Uri("http://srv1:8080")));
            Assert.Equal("srv1", ATServerAddressHelper.GetUriStringWithoutDefaults(new Uri("net.tcp://srv1:2230")));

            var type = ATWcfImplementContractGenerator.GetOrCreateType("TopContractImpl", typeof(object), new[] { typeof(ITopContract) });
            Assert.True(typeof(ITopContract).IsAssignableFrom(type));
            // The type must declare three methods, one for each contract in the chain, not only
            // Third.
            Assert.Equal(3, type.GetMethods().Count(m => m.DeclaringType == type));
        }

        [Fact]
        public void Child_container_gives_the_container_that_created_it_as_its_parent()
        {
            var unity = ATThreadSafeUnityContainer.Create();
            var child = unity.CreateChildContainer();
            // Assert.Same requires the parent to be the very instance that created the child.
            Assert.Same(unity, child.Parent);
        }
    }
}
