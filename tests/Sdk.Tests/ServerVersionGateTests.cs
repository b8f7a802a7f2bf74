/*
 * Checks that a contract wrapper reporting version 9.0 passes on only the server calls of that
 * version. Server90 replaces the usual wrapper for two fakes. Token creation reaches the base
 * service, while the clock query throws before any request is sent. The user settings answer the
 * date check and the problem report without contacting the config server, whose Calls list stays
 * empty.
 */
using System;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.ClientConfig.Wcf;
using CALBEREL.Atlas.Connection;
using Unity;
using Xunit;

namespace Sdk.Tests
{
    public class ServerVersionGateTests
    {
        /// <summary>Connected wrapper of a server of version 9.0.</summary>
        public class Server90<TOperation, TCallback> : CurrentWrapper<TOperation, TCallback>
            where TOperation : class where TCallback : class
        {
            public Server90(TCallback a_callback, TOperation a_contract) : base(a_callback, a_contract) { }
            /// <summary>
            /// The only difference from CurrentWrapper is the version that the gating code sees.
            /// </summary>
            public override ATClientVersionInfo ClientVersion => ATClientVersionInfo.Version_90;
        }

        [Fact]
        public void AServerIsAskedOnlyForTheCallsOfItsVersion()
        {
            var server = new ContractFake<IATServiceBaseContract>();
            server.Handlers["CreateCurrentUserAuthorizationToken"] = a => "token";
            var unity = TestConnectionState.Container<IATServiceBaseContract, IATServiceBaseCallbackContract>(server);
            unity.RegisterType<ATContractWrapper<IATServiceBaseContract, IATServiceBaseCallbackContract>, Server90<IATServiceBaseContract, IATServiceBaseCallbackContract>>();

            using (var tokens = new ATClientConnectionIdentityToken(unity))
                Assert.Equal("token", tokens.CreateAuthorizationToken(TimeSpan.FromSeconds(30)));
            // The server clock comes with 9.1.
            Assert.Throws<InvalidOperationException>(() => ATClientServerClockSync.GetClientToServerClockDifference(unity));
            // The clock query is refused before anything goes out, so the fake records no
            // GetServerTime call.
            Assert.DoesNotContain(server.Calls, c => c.Item1 == "GetServerTime");

            var config = new ContractFake<ICCConfigManagerContract>();
            // This answer is an hour off, so the true result below shows that it was never used.
            config.Handlers["ValidateDateTime"] = a => DateTime.UtcNow.AddHours(1);
            var configUnity = TestConnectionState.Container<ICCConfigManagerContract, ICCConfigManagerCallbackContract>(config);
            configUnity.RegisterType<ATContractWrapper<ICCConfigManagerContract, ICCConfigManagerCallbackContract>, Server90<ICCConfigManagerContract, ICCConfigManagerCallbackContract>>();
            using (var settings = new CCUserSettings())
            {
                settings.Init(configUnity, CCUserSettings.InitFlag.Web);
                Assert.True(settings.IsClientDateTimeValid());
                Assert.Throws<NotImplementedException>(() => settings.RequestProblemReport());
            }
            // No call reached the config server during Init, the date check or the problem report.
            Assert.Empty(config.Calls);
        }
    }
}
