using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.ClientConfig.Wcf;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UMS;
using CALBEREL.GetUMSettings.Atlas;
using Microsoft.Win32;
using Unity;

namespace FaxSms.Tests
{
    /// <summary>
    /// Plays the XPhone server in a program's domain: a connector with the logged-in user (no server runs here),
    /// whose configuration manager answers with the given settings, handed out by the UM settings' client
    /// connection (whose connection dialog is WPF, which Mono lacks: the class holding it does not load, so the
    /// connection is handed out in its place); and the Outlook profile with Redemption reachable by ProgID.
    /// </summary>
    internal static class PlayedServer
    {
        public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>
        {
            { "md/XmppAddress", "jdoe@example.com" }, { "md/FirstName", "John" }, { "md/LastName", "Doe" },
            { "fax/SmtpDomain", "fax.example.com" }, { "fax/AllowChangeCoverpage", "True" },
            { "sms/SmtpDomain", "sms.example.com" }, { "sms/MaxNumberOfCharacters", "160" }, { "sms/SenderNumber", "+49 171 9999" },
            { "ums/ClientSendMailMethod", "Mapi" },
        };

        public static void Start()
        {
            TestSupport.ComActivation.Enable();
            Microsoft.Office.Interop.Outlook.Application.Reset();
            GC.KeepAlive(typeof(Redemption64CALBEREL.RDOSession)); // the 64-bit Outlook, as without a "Bitness" value

            var connector = ATClientConnector.CreateWithCustomLogin(new ATClientConnectorWithCustomLoginParam(typeof(IUMSServicesContract)) { ServerHost = "localhost" });
            // the logged-in user, as the server's login answer sets it
            connector.ConnectionStateInfo.GetType().GetProperty("UserInfo").SetValue(connector.ConnectionStateInfo,
                new ATClientUserInfo(ATGuid.NewGuid(), "JDoe", "John Doe", CultureInfo.InvariantCulture));
            connector.Unity.RegisterInstance<ATContractWrapper<ICCConfigManagerContract, ICCConfigManagerCallbackContract>>(new ConfigServer());
            ClientConnection.ClientConnector = connector;
            // the configuration as the XPhone client keeps it from its last start
            var configuration = new CCUserSettings();
            configuration.Init(connector.Unity, CCUserSettings.InitFlag.Online | CCUserSettings.InitFlag.Synchronous);
            configuration.Start();
            var harmony = new HarmonyLib.Harmony("tests.playedserver");
            harmony.Patch(typeof(ClientConnection).GetMethod(nameof(ClientConnection.CreateWithNoParentAsync)),
                prefix: new HarmonyLib.HarmonyMethod(typeof(PlayedServer), nameof(Connection)));
            // Mono ignores Close() on a disabled form, which Windows closes (the fax dialog keeps its form disabled while it sends silently).
            harmony.Patch(typeof(System.Windows.Forms.Form).GetMethod(nameof(System.Windows.Forms.Form.Close)),
                prefix: new HarmonyLib.HarmonyMethod(typeof(PlayedServer), nameof(Close)));
        }

        private static void Close(System.Windows.Forms.Form __instance)
        {
            __instance.Enabled = true;
        }

        private static bool Connection(ref System.Threading.Tasks.Task<ATClientConnector> __result)
        {
            __result = System.Threading.Tasks.Task.FromResult(ClientConnection.ClientConnector);
            return false;
        }

        /// <summary>Outlook as default mail client and the XPhone Outlook integration with fax and SMS (HKLM, as root).</summary>
        public static IDisposable Registry(string a_workplaceFlags)
        {
            using (var mail = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Clients\Mail")) mail.SetValue(null, "Microsoft Outlook");
            using (var outlook = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\CALBEREL\XPhone50\Outlook"))
            {
                outlook.SetValue("FeatureFax", "1");
                outlook.SetValue("FeatureSms", "1");
            }
            using (var workplace = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\CALBEREL\XPhone50\Workplace"))
                foreach (string flag in a_workplaceFlags.Split(' '))
                    workplace.SetValue(flag.Split('=')[0], flag.Split('=')[1]);
            return new Cleanup();
        }

        private sealed class Cleanup : IDisposable
        {
            public void Dispose()
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Clients", false);
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\CALBEREL\XPhone50\Workplace", false);
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\CALBEREL", false);
            }
        }

        private class ConfigServer : ATContractWrapper<ICCConfigManagerContract, ICCConfigManagerCallbackContract>, ICCConfigManagerContract
        {
            public override ICCConfigManagerContract Interface => this;
            public override ATClientUserInfo UserInfo => new ATClientUserInfo(ATGuid.NewGuid(), "JDoe", "John Doe", CultureInfo.InvariantCulture);
            public override ATServerAddressData ServerInfo => new ATServerAddressData { ServerAddress = "localhost" };
            protected override void Release() { }

            public bool GetConfiguration(CCServerSectionType aServerSection, out Dictionary<string, string> aConfiguration)
            {
                aConfiguration = new Dictionary<string, string>(Settings);
                return true;
            }
            public bool SaveSection(CCServerSectionType aServerSection, Dictionary<string, string> aValues) => false;
            public CCProblemReport RequestProblemReport() => null;
            public DateTime ValidateDateTime(DateTime a_clientUtcNow) => a_clientUtcNow;
        }
    }
}
