using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AddinExpress.MSO;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.ClientConfig.Wcf;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UMS;
using CALBEREL.GetUMSettings.Atlas;
using Microsoft.Win32;
using Unity;
using Xunit;
using Ol = Microsoft.Office.Interop.Outlook;

namespace AddIns.Tests
{
    /// <summary>
    /// Plays Outlook's part for the Outlook add-in, as Outlook does through Add-in Express: creates the module by its
    /// ProgID, connects it to Outlook, completes the startup and loads the explorer ribbon. The XPhone server is played
    /// by a connector whose configuration manager answers with Settings.
    /// </summary>
    public static class OutlookHost
    {
        public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>
        {
            { "md/XmppAddress", "jdoe@example.com" }, { "md/FirstName", "John" }, { "md/LastName", "Doe" }, { "md/Language", "en" },
            { "fax/SmtpDomain", "fax.example.com" }, { "sms/SmtpDomain", "sms.example.com" },
        };

        static OutlookHost()
        {
            // Each run starts from a new user profile: no client settings cached by an earlier run.
            foreach (var folder in new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.LocalApplicationData })
                if (System.IO.Directory.Exists(Environment.GetFolderPath(folder)))
                    foreach (var dir in System.IO.Directory.GetDirectories(Environment.GetFolderPath(folder), "AddIns.Tests*", System.IO.SearchOption.AllDirectories))
                        System.IO.Directory.Delete(dir, true);
        }

        private static ADXAddinModule s_started;

        public static ADXAddinModule Start(Ol.Application a_outlook)
        {
            // Outlook was closed after the previous test: its add-in shut down (and closed its connection) first.
            if (s_started != null)
            {
                var previous = ClientConnection.ClientConnector;
                Array none = new object[0];
                s_started.OnBeginShutdown(ref none);
                s_started.OnDisconnection(1, ref none);
                for (int i = 0; i < 100 && previous.State == ATConnectionState.Connected; i++)
                    System.Threading.Thread.Sleep(100);
                System.Threading.Thread.Sleep(500);
            }
            var unity = new UnityContainer();
            unity.RegisterInstance<ATContractWrapper<ICCConfigManagerContract, ICCConfigManagerCallbackContract>>(new ConfigServer());
            unity.RegisterInstance<ATContractWrapper<IUMSOutlookClient, object>>(new UmsServer());
            var connector = new ATClientConnector(typeof(IUMSServicesContract), new ConnectedServer(), unity);
            ClientConnection.ClientConnector = connector;
            var harmony = new HarmonyLib.Harmony("tests.outlookhost");
            harmony.Patch(typeof(ClientConnection).GetMethod(nameof(ClientConnection.CreateWithNoParentAsync)),
                prefix: new HarmonyLib.HarmonyMethod(typeof(OutlookHost), nameof(Connection)));
            // The add-in reads Outlook's version from the file version of its host process, here the test runner.
            harmony.Patch(typeof(CALBEREL.AddIn.Outlook.Common.OutlookVersion).GetMethod(nameof(CALBEREL.AddIn.Outlook.Common.OutlookVersion.CheckOutlookVersionFromFileVersionInfo)),
                prefix: new HarmonyLib.HarmonyMethod(typeof(OutlookHost), nameof(HostFileVersion)));

            // Outlook loads the assembly the ProgID is registered with.
            GC.KeepAlive(typeof(AddinOutlookApp.AddinModule));
            var module = (ADXAddinModule)Activator.CreateInstance(Type.GetTypeFromProgID("AddinOutlookApp.AddinModule"));
            Array custom = new object[0];
            module.OnConnection(a_outlook, 0, null, ref custom);
            module.OnStartupComplete(ref custom);
            module.RaiseRibbonLoad("Microsoft.Outlook.Explorer", "<customUI/>", null);
            return s_started = module;
        }

        private static void HostFileVersion(ref string a_fileVersionInfo)
        {
            a_fileVersionInfo = "16";
        }

        private static bool Connection(ref System.Threading.Tasks.Task<ATClientConnector> __result)
        {
            // The server answers after the ribbon is loaded, as a real connection does.
            __result = System.Threading.Tasks.Task.Run(() => { System.Threading.Thread.Sleep(300); return ClientConnection.ClientConnector; });
            return false;
        }

        /// <summary>Message-waiting indicator states the server was asked to set.</summary>
        public static readonly List<bool> Mwi = new List<bool>();

        private class UmsServer : ATContractWrapper<IUMSOutlookClient, object>, IUMSOutlookClient
        {
            public override IUMSOutlookClient Interface => this;
            public override ATClientUserInfo UserInfo => new ATClientUserInfo(ATGuid.NewGuid(), "JDoe", "John Doe", CultureInfo.InvariantCulture);
            public override ATServerAddressData ServerInfo => new ATServerAddressData { ServerAddress = "localhost" };
            protected override void Release() { }
            public int QueryVersion(int[] a_clientVersions) => a_clientVersions.Max();
            public bool SetMWI(bool a_on)
            {
                lock (Mwi)
                    Mwi.Add(a_on);
                return true;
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

    [Collection("Registry")]
    public class OutlookAddInTests
    {
        private const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

        /// <summary>Server licence and workplace with CTI, fax, SMS and voicemail; XPhone installed (HKLM).</summary>
        private static TestRegistry Installed()
        {
            foreach (var section in new[] { "lic", "wp" })
            {
                var features = new[] { "CtiAndTeamPanel", "Fax", "Sms", "VoiceMail" };
                OutlookHost.Settings[section + "/Features/Count"] = features.Length.ToString();
                for (int i = 0; i < features.Length; i++)
                    OutlookHost.Settings[section + "/Features/" + i] = features[i];
            }
            foreach (var type in new[] { "Fax", "Sms", "Voicemail", "Telephony" })
                OutlookHost.Settings["wp/IntegrationType" + type] = "2";
            var registry = new TestRegistry();
            registry.Set(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\CALBEREL\XPhone50", "InstallPath", @"C:\XPhone\CALBEREL.XPhone.Commander.exe");
            return registry;
        }

        /// <summary>A service of the add-in's dependencies (AddinModule.DI).</summary>
        private static T Dependency<T>(object a_addin, string a_getter)
        {
            var di = a_addin.GetType().GetProperty("DI", Private).GetValue(a_addin);
            return (T)di.GetType().GetMethod(a_getter).Invoke(di, null);
        }

        /// <summary>Waits for the add-in as Outlook's UI thread does: pumping its window messages.</summary>
        private static void Until(Func<bool> a_condition)
        {
            for (int i = 0; i < 600 && !a_condition(); i++)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            Assert.True(a_condition());
        }

        private static T Field<T>(object a_object, string a_name) => (T)a_object.GetType().GetField(a_name, Private).GetValue(a_object);

        [Fact]
        public void Dial_menu_of_the_selected_contact_lists_its_numbers_and_a_click_dials()
        {
            using (Installed())
            {
                Ol.Application.Reset();
                var outlook = new Ol.Application();
                var contacts = outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderContacts);
                var contact = (Ol.ContactItem)contacts.Items.Add(Ol.OlItemType.olContactItem);
                contact.FirstName = "Anna";
                contact.LastName = "Berg";
                contact.BusinessTelephoneNumber = "+49 30 1234";
                contact.MobileTelephoneNumber = "+49 171 5678";
                contact.Save();
                var explorer = outlook.Explorers.Add(contacts);
                explorer.AddToSelection(contact);

                var addin = OutlookHost.Start(outlook);
                Until(() => Field<bool>(addin, "m_isCtiModuleInitialized"));
                var dialed = new List<string>();
                var cti = Dependency<CALBEREL.Component.contracts.ControlCTI.IControlCTI>(addin, "GetControlCTI");
                cti.Out_Log_Debug += x => { lock (dialed) dialed.Add(x); };

                // Outlook asks for the dial menu's content when the user opens it, then for the contact's submenu.
                var dialMenu = Field<ADXRibbonMenu>(addin, "adxRbnMenu_exp_dial_contact");
                dialMenu.RaiseOnCreate(explorer);
                var nameMenu = dialMenu.Controls.OfType<ADXRibbonMenu>().Single();
                nameMenu.RaiseOnCreate(explorer);
                var numbers = nameMenu.Controls.OfType<ADXRibbonButton>().ToList();
                Assert.Equal(2, numbers.Count);

                numbers.First(x => x.Caption.Contains("171")).RaiseOnClick(explorer);
                for (int i = 0; i < 50 && !dialed.Any(x => x.Contains("In_Execute")); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Contains(dialed, x => x.Contains("In_DialOrSearch.In_Execute called with") && x.Contains("171"));
            }
        }

        [Fact]
        public void New_fax_for_the_selected_contact_opens_the_fax_compose_form_region()
        {
            using (var registry = Installed())
            {
                registry.Set(Registry.CurrentUser, @"Software\CALBEREL\XPhone50\Workplace", "Outlook_Fax", "1");
                registry.Set(Registry.CurrentUser, @"Software\CALBEREL\XPhone50\Workplace", "XPhone_Fax", "0");
                registry.Track(Registry.CurrentUser, @"Software\CALBEREL\XPhone50\Outlook");
                registry.Set(Registry.CurrentUser, @"Software\Clients\Mail", "", "Microsoft Outlook");
                registry.Set(Registry.LocalMachine, @"Software\CALBEREL\XPhone50\Outlook", "FeatureFax", "1");
                Ol.Application.Reset();
                var outlook = new Ol.Application();
                var contacts = outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderContacts);
                var contact = (Ol.ContactItem)contacts.Items.Add(Ol.OlItemType.olContactItem);
                contact.FirstName = "Anna";
                contact.LastName = "Berg";
                contact.BusinessFaxNumber = "+49 30 1299";
                contact.Save();
                outlook.Explorers.Add(contacts).AddToSelection(contact);

                var addin = OutlookHost.Start(outlook);
                Until(() => Field<bool>(addin, "m_isUmModuleInitialized"));

                Field<ADXRibbonButton>(addin, "adxRbnBtn_exp_contact_fax").RaiseOnClick(outlook.ActiveExplorer());

                Until(() => outlook.Inspectors.Count == 1);
                var fax = (Ol.MailItem)outlook.ActiveInspector().CurrentItem;
                Assert.Equal("IPM.Note.CALBEREL.FAX", fax.MessageClass);
                Assert.Contains("301299", fax.To);
                var form = Field<AddinExpress.OL.ADXOlFormsCollectionItem>(addin, "adxOlFrmColItem_fax").FormInstances.Single();
                Assert.Same(outlook.ActiveInspector(), form.InspectorObj);
                // The form region found the new fax's wrapper: a new fax starts with the default cover page.
                Assert.True(((AddInOutlookApp.UM.MailItems.Fax.adxFrmFax)form).Fax_DisplayDefaultCoverPageOnStartup);

                // Outlook's UI thread goes on pumping: the fax view still takes the settings it asked the server for.
                var end = DateTime.Now.AddSeconds(3);
                Until(() => DateTime.Now > end);
                form.Dispose();
            }
        }

        /// <summary>A voicemail selected in the inbox explorer, then the given item deleted (by the user).</summary>
        private static List<bool> Mwi_after_deleting(Func<Ol.MailItem, Ol.MailItem, Ol.MailItem> a_which)
        {
            using (Installed())
            {
                Ol.Application.Reset();
                GC.KeepAlive(typeof(Redemption64CALBEREL.RDOSession));
                GC.KeepAlive(typeof(RedemptionCALBEREL.RDOSession));
                var outlook = new Ol.Application();
                var inbox = outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderInbox);
                var voicemail = (Ol.MailItem)inbox.Items.Add(Ol.OlItemType.olMailItem);
                voicemail.MessageClass = "IPM.Note.CALBEREL.VoiceIn";
                voicemail.Subject = "Voicemail";
                voicemail.Save();
                var mail = (Ol.MailItem)inbox.Items.Add(Ol.OlItemType.olMailItem);
                mail.Subject = "Mail";
                mail.Save();

                var addin = OutlookHost.Start(outlook);
                Until(() => Field<bool>(addin, "m_isUmModuleInitialized"));
                // The user opens the inbox and selects the voicemail.
                var explorer = outlook.Explorers.Add(inbox);
                explorer.AddToSelection(voicemail);
                System.Threading.Thread.Sleep(1500);
                lock (OutlookHost.Mwi)
                    OutlookHost.Mwi.Clear();

                a_which(voicemail, mail).Delete();
                System.Threading.Thread.Sleep(1500);
                lock (OutlookHost.Mwi)
                    return OutlookHost.Mwi.ToList();
            }
        }

        [Fact]
        public void Deleting_the_selected_voicemail_switches_the_waiting_indicator_off()
        {
            Assert.Equal(new[] { false }, Mwi_after_deleting((voicemail, mail) => voicemail));
        }

        [Fact]
        public void Deleting_another_item_leaves_the_waiting_indicator_alone()
        {
            Assert.Empty(Mwi_after_deleting((voicemail, mail) => mail));
        }
    }
}

