/*
 * Supplies the Unity setup that the SDK tests hand to the clients in place of a real connector.
 * TestConnectionState answers every connection-state query with a fixed state: connected, online
 * and current version, for one user and one server. Its events accept handlers and drop them, so
 * it never raises a state change. Container registers that state, registers a ContractFake's proxy
 * as the operation contract and maps the contract wrapper type to CurrentWrapper. Wire and WaitFor
 * are shared helpers for serializer round trips and for polling.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using Unity;
using Xunit;

namespace Sdk.Tests
{
    /// <summary>The connector's state (logged-in user and server) that the SDK clients resolve from Unity.</summary>
    internal class TestConnectionState : IATClientConnectionStateInfo
    {
        public TestConnectionState(string a_user, string a_server)
        {
            // Each instance gets a new random id; the user string serves as both names, and the
            // invariant culture keeps the results the same on every machine.
            UserInfo = new ATClientUserInfo(ATGuid.NewGuid(), a_user, a_user, CultureInfo.InvariantCulture);
            ServerInfo = new ATServerAddressData { ServerAddress = a_server };
        }
        public ATClientUserInfo UserInfo { get; }
        public ATServerAddressData ServerInfo { get; }
        public CultureInfo UserLanguage => CultureInfo.InvariantCulture;
        public ATConnectionState ConnectionState => ATConnectionState.Connected;
        public string ConnectionStateDescription => "";
        /// <summary>
        /// The only settable member; nothing here sets it, so it stays null until a client assigns
        /// it.
        /// </summary>
        public string ClientSessionId { get; set; }
        public ATClientVersionInfo ClientVersion => ATClientVersionInfo.Version_Current;
        public bool IsOnlineMode => true;
        /// <summary>
        /// Empty accessors: a subscription is accepted and then discarded, because the state never
        /// changes.
        /// </summary>
        public event EventHandler<ATBeforeConnectedEventArgs> BeforeConnectedStateChanged { add { } remove { } }
        public event EventHandler<ATConnectionStateChangedEventArgs> ConnectionStateChanged { add { } remove { } }
        public event EventHandler<ATConnectionStateChangedEventArgs> AfterConnectedStateChanged { add { } remove { } }
        public event EventHandler<IATClientUserLanguageChangedEventArgs> UserLanguageChanged { add { } remove { } }
        public ATClientVersionCompareResult CheckClientVersionPossible() => ATClientVersionCompareResult.Ok;
        /// <summary>
        /// Always reports that there is no callback queue, with the out value set to null.
        /// </summary>
        public bool TryGetCallbackTaskQueue(string a_syncContextName, out ATTaskQueue a_taskQueue) { a_taskQueue = null; return false; }

        /// <summary>Container with the state and the server contract fake behind a connected wrapper of the current version.</summary>
        public static IUnityContainer Container<TOperation, TCallback>(ContractFake<TOperation> a_server, string a_user = "JDoe", string a_serverAddress = "Srv01")
            where TOperation : class where TCallback : class
        {
            var unity = new UnityContainer();
            // Registered under the interface type, so anything that resolves
            // IATClientConnectionStateInfo gets this fixed state.
            unity.RegisterInstance<IATClientConnectionStateInfo>(new TestConnectionState(a_user, a_serverAddress));
            // The transparent proxy is registered as TOperation, the property's type, so every
            // call made on it arrives in the fake's Invoke.
            unity.RegisterInstance(a_server.Contract);
            // Any request for the wrapper type is answered with a CurrentWrapper, which reports
            // the current version.
            unity.RegisterType<ATContractWrapper<TOperation, TCallback>, CurrentWrapper<TOperation, TCallback>>();
            return unity;
        }

        /// <summary>Passes a value through the data contract serializer, as WCF does on the wire.</summary>
        public static T Wire<T>(T a_value)
        {
            // The serializer is fixed to T, so a runtime type derived from T that is not a known
            // type of T makes WriteObject throw.
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, a_value);
                // Rewinds the stream, because ReadObject would otherwise start at the end of what
                // was just written.
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        public static void WaitFor(Func<bool> a_condition)
        {
            // Polls up to 200 times, 25 ms apart, so for about five seconds at most, and stops as
            // soon as the condition holds.
            for (int i = 0; (i < 200) && !a_condition(); i++)
                Thread.Sleep(25);
            // Checked once more after the loop, so a condition that is still false after the last
            // sleep fails the test.
            Assert.True(a_condition());
        }
    }

    /// <summary>Connected wrapper of a server of the current version.</summary>
    public class CurrentWrapper<TOperation, TCallback> : ConnectedWrapper<TOperation, TCallback>
        where TOperation : class where TCallback : class
    {
        public CurrentWrapper(TCallback a_callback, TOperation a_contract) : base(a_callback, a_contract) { }

        public override ATClientVersionInfo ClientVersion => ATClientVersionInfo.Version_Current;
        /// <summary>
        /// A new user object with a new id is built on every read; the name and server match the
        /// defaults of Container.
        /// </summary>
        public override ATClientUserInfo UserInfo => new ATClientUserInfo(ATGuid.NewGuid(), "JDoe", "JDoe", CultureInfo.InvariantCulture);
        public override ATServerAddressData ServerInfo => new ATServerAddressData { ServerAddress = "Srv01" };
    }
}
