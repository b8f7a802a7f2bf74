using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.ClientConfig.Wcf;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using Microsoft.Win32;
using Unity;
using Xunit;

namespace Settings.Tests
{
    /// <summary>Plays the connector's state (the logged-in user and server) that CCUserSettings resolves from Unity.</summary>
    internal class TestConnectionState : IATClientConnectionStateInfo
    {
        public TestConnectionState(string a_user, string a_server)
        {
            // Both name fields get a_user, and every instance gets a new guid, so two states built
            // with the same user still have different user ids.
            UserInfo = new ATClientUserInfo(ATGuid.NewGuid(), a_user, a_user, CultureInfo.InvariantCulture);
            ServerInfo = new ATServerAddressData { ServerAddress = a_server };
        }
        public ATClientUserInfo UserInfo { get; }
        public ATServerAddressData ServerInfo { get; }
        public CultureInfo UserLanguage => CultureInfo.InvariantCulture;
        public ATConnectionState ConnectionState => ATConnectionState.NotConnected;
        public string ConnectionStateDescription => "";
        public string ClientSessionId { get; set; }
        public ATClientVersionInfo ClientVersion => ATClientVersionInfo.Version_Current;
        public bool IsOnlineMode => false;
        /// <summary>
        /// Add and remove do nothing and the events are never raised, so subscribers wait for no
        /// connection change.
        /// </summary>
        public event EventHandler<ATBeforeConnectedEventArgs> BeforeConnectedStateChanged { add { } remove { } }
        public event EventHandler<ATConnectionStateChangedEventArgs> ConnectionStateChanged { add { } remove { } }
        public event EventHandler<ATConnectionStateChangedEventArgs> AfterConnectedStateChanged { add { } remove { } }
        public event EventHandler<IATClientUserLanguageChangedEventArgs> UserLanguageChanged { add { } remove { } }
        public ATClientVersionCompareResult CheckClientVersionPossible() => ATClientVersionCompareResult.Ok;
        /// <summary>
        /// Always reports that no callback queue exists, so callers must cope with a null queue.
        /// </summary>
        public bool TryGetCallbackTaskQueue(string a_syncContextName, out ATTaskQueue a_taskQueue) { a_taskQueue = null; return false; }

        /// <summary>
        /// Each call makes a new container holding just this one registration, so tests do not
        /// share state through it.
        /// </summary>
        public static IUnityContainer Container(string a_user, string a_server)
        {
            var unity = new UnityContainer();
            unity.RegisterInstance<IATClientConnectionStateInfo>(new TestConnectionState(a_user, a_server));
            return unity;
        }
    }

    /// <summary>Mono keeps user.config under XDG_DATA_HOME/XDG_CONFIG_HOME: the tests get a fresh folder of their own.</summary>
    public sealed class UserConfigFolder : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each fixture gets a folder name
        /// of its own. The folder is not created here; it appears only if something writes
        /// user.config into it.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "settings-tests-" + Guid.NewGuid().ToString("N"));

        public UserConfigFolder()
        {
            // Environment variables are process-wide, so every test in the process sees this
            // folder while the fixture lives.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_folder);
        }

        public void Dispose()
        {
            // The existence check is needed because the folder exists only if a test wrote there.
            // The delete is recursive and also removes the files inside.
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }
    }

    /// <summary>
    /// xUnit creates one UserConfigFolder for every test class in this collection and does not run
    /// those classes in parallel with each other.
    /// </summary>
    [CollectionDefinition("Registry")]
    public class UserConfigCollection : ICollectionFixture<UserConfigFolder> { }

    /// <summary>Plays the server's configuration manager (ICCConfigManagerContract) behind the connector's contract wrapper.</summary>
    internal class TestConfigServer : ATContractWrapper<ICCConfigManagerContract, ICCConfigManagerCallbackContract>, ICCConfigManagerContract
    {
        /// <summary>
        /// Tests fill this map. GetConfiguration hands it back for every section alike.
        /// </summary>
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        public override ICCConfigManagerContract Interface => this;
        /// <summary>
        /// Each read builds a new user info with a new guid, while the name matches the "JDoe" used
        /// in Container.
        /// </summary>
        public override ATClientUserInfo UserInfo => new ATClientUserInfo(ATGuid.NewGuid(), "JDoe", "JDoe", CultureInfo.InvariantCulture);
        public override ATServerAddressData ServerInfo => new ATServerAddressData { ServerAddress = "Srv01" };
        protected override void Release() { }

        public bool GetConfiguration(CCServerSectionType aServerSection, out Dictionary<string, string> aConfiguration)
        {
            // A copy, so a caller that changes the returned map leaves Settings as it was.
            aConfiguration = new Dictionary<string, string>(Settings);
            return true;
        }
        /// <summary>
        /// Nothing is stored, and the save always reports failure.
        /// </summary>
        public bool SaveSection(CCServerSectionType aServerSection, Dictionary<string, string> aValues) => false;
        public CCProblemReport RequestProblemReport() => null;
        public DateTime ValidateDateTime(DateTime a_clientUtcNow) => a_clientUtcNow;

        public IUnityContainer Container()
        {
            // The connection state uses the same user and server that UserInfo and ServerInfo
            // report.
            var unity = TestConnectionState.Container("JDoe", "Srv01");
            unity.RegisterInstance<ATContractWrapper<ICCConfigManagerContract, ICCConfigManagerCallbackContract>>(this);
            return unity;
        }
    }

    /// <summary>Removes the keys below HKCU that a test created (the first one that was missing takes the later ones with it).</summary>
    internal sealed class UserRegistryKeys : IDisposable
    {
        /// <summary>
        /// Holds only the subkeys that were missing at construction. Keys that already existed are
        /// never deleted.
        /// </summary>
        private readonly List<string> m_created = new List<string>();

        public UserRegistryKeys(params string[] a_subKeys)
        {
            // For example, with "Software\A" present and "Software\A\B" missing, only
            // "Software\A\B" is recorded.
            foreach (var subKey in a_subKeys)
                using (var key = Registry.CurrentUser.OpenSubKey(subKey))
                    if (key == null)
                        m_created.Add(subKey);
        }

        public void Dispose()
        {
            // Keys are deleted in the order they were passed. With false, a key that an earlier
            // deleted parent already took along raises no error.
            foreach (var key in m_created)
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
        }
    }
}
