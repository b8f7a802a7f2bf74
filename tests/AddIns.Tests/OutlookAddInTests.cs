/*
 * Drives the Outlook add-in end to end without a real Outlook session or server. OutlookHost plays
 * both sides: its configuration and UMS fakes answer the add-in's server calls, and Start runs the
 * add-in through Outlook's load sequence. RunningOutlook is an xUnit class fixture that writes
 * Settings and registry values, starts the add-in once and waits until both modules report
 * initialized. The tests then raise ribbon events, Outlook events and private methods by
 * reflection, and assert on what reached Outlook or the fakes. State shared across tests lives in
 * static members: Settings, the Mwi record and ClientConnection.ClientConnector.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AddinExpress.MSO;
using AddinOutlookApp.Conference;
using AddInOutlookApp.Conference;
using AddInOutlookApp.Conference.WebApi;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.ClientConfig.Wcf;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.UMS;
using CALBEREL.GetUMSettings.Atlas;
using Microsoft.Win32;
using Unity;
using Xunit;
using static CALBEREL.ClientSDK.Model.MeetingPlanningService;
using Ol = Microsoft.Office.Interop.Outlook;

namespace AddIns.Tests
{
    /// <summary>
    /// Plays Outlook's part for the Outlook add-in, as Outlook does through Add-in Express: creates the module by its
    /// ProgID, connects it to Outlook, completes the startup and loads the explorer ribbon. The XPhone server is played
    /// by a connector whose configuration manager answers with Settings. Outlook loads an add-in once per process.
    /// </summary>
    public static class OutlookHost
    {
        /// <summary>
        /// ConfigServer hands out a copy of this dictionary on every GetConfiguration call. Keys
        /// written before the add-in asks, such as the feature lists RunningOutlook adds, therefore
        /// reach it. Keys are section-prefixed, as in "md/Language".
        /// </summary>
        public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>
        {
            { "md/XmppAddress", "jdoe@example.com" }, { "md/FirstName", "John" }, { "md/LastName", "Doe" }, { "md/Language", "en" },
            { "fax/SmtpDomain", "fax.example.com" }, { "sms/SmtpDomain", "sms.example.com" },
        };

        /// <summary>
        /// Runs once, before the first use of Settings or Start. Under both application data
        /// folders it deletes every directory whose name starts with "AddIns.Tests", at any depth,
        /// with its contents.
        /// </summary>
        static OutlookHost()
        {
            // Each run starts from a new user profile: no client settings cached by an earlier run.
            foreach (var folder in new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.LocalApplicationData })
                if (System.IO.Directory.Exists(Environment.GetFolderPath(folder)))
                    foreach (var dir in System.IO.Directory.GetDirectories(Environment.GetFolderPath(folder), "AddIns.Tests*", System.IO.SearchOption.AllDirectories))
                        System.IO.Directory.Delete(dir, true);
        }

        /// <summary>
        /// Order matters: the fakes, the static connector and both patches must all be in place
        /// before OnConnection, because the add-in's connection and version checks go through them.
        /// After that the calls follow Outlook's own order: connect, startup complete, then
        /// explorer ribbon load.
        /// </summary>
        public static ADXAddinModule Start(Ol.Application a_outlook)
        {
            // The add-in's connector resolves server contracts from this Unity container by
            // wrapper type. Each fake must be registered under exactly the generic wrapper type
            // the client asks for.
            var unity = new UnityContainer();
            unity.RegisterInstance<ATContractWrapper<ICCConfigManagerContract, ICCConfigManagerCallbackContract>>(new ConfigServer());
            unity.RegisterInstance<ATContractWrapper<IUMSOutlookClient, object>>(new UmsServer());
            var connector = new ATClientConnector(typeof(IUMSServicesContract), new ConnectedServer(), unity);
            // The patched CreateWithNoParentAsync hands back whatever connector is stored here.
            // RunningOutlook therefore shares this connector with every test.
            ClientConnection.ClientConnector = connector;
            // The Harmony instance id only tags the patches; the prefixes are applied globally to
            // the process.
            var harmony = new HarmonyLib.Harmony("tests.outlookhost");
            // Connection becomes a prefix of CreateWithNoParentAsync; because it returns false,
            // the original method never runs.
            harmony.Patch(typeof(ClientConnection).GetMethod(nameof(ClientConnection.CreateWithNoParentAsync)),
                prefix: new HarmonyLib.HarmonyMethod(typeof(OutlookHost), nameof(Connection)));
            // The add-in reads Outlook's version from the file version of its host process, here the test runner.
            harmony.Patch(typeof(CALBEREL.AddIn.Outlook.Common.OutlookVersion).GetMethod(nameof(CALBEREL.AddIn.Outlook.Common.OutlookVersion.CheckOutlookVersionFromFileVersionInfo)),
                prefix: new HarmonyLib.HarmonyMethod(typeof(OutlookHost), nameof(HostFileVersion)));

            // Outlook loads the assembly the ProgID is registered with.
            GC.KeepAlive(typeof(AddinOutlookApp.AddinModule));
            // If the ProgID isn't registered, GetTypeFromProgID returns null and CreateInstance
            // throws, so the add-in must be registered on the machine running the tests.
            var module = (ADXAddinModule)Activator.CreateInstance(Type.GetTypeFromProgID("AddinOutlookApp.AddinModule"));
            // An empty array for the custom parameter, passed by ref to each lifecycle call.
            Array custom = new object[0];
            module.OnConnection(a_outlook, 0, null, ref custom);
            module.OnStartupComplete(ref custom);
            // Only the explorer ribbon is loaded, with an empty customUI document; inspector
            // ribbons are never raised here.
            module.RaiseRibbonLoad("Microsoft.Outlook.Explorer", "<customUI/>", null);
            return module;
        }

        /// <summary>
        /// A Harmony prefix that returns void: the original method still runs, but with its
        /// argument overwritten by a fixed version string. Harmony binds the argument by name, so
        /// the parameter name must stay identical to the patched method's parameter.
        /// </summary>
        private static void HostFileVersion(ref string a_fileVersionInfo)
        {
            a_fileVersionInfo = "16";
        }

        /// <summary>
        /// __result is Harmony's name for the patched method's return value. Returning false skips
        /// the original. The task sleeps 300 ms on the thread pool, then yields the connector
        /// stored by Start.
        /// </summary>
        private static bool Connection(ref System.Threading.Tasks.Task<ATClientConnector> __result)
        {
            // The server answers after the ribbon is loaded, as a real connection does.
            __result = System.Threading.Tasks.Task.Run(() => { System.Threading.Thread.Sleep(300); return ClientConnection.ClientConnector; });
            return false;
        }

        /// <summary>Message-waiting indicator states the server was asked to set.</summary>
        public static readonly List<bool> Mwi = new List<bool>();

        /// <summary>
        /// The fake implements the UMS contract itself, so Interface returns the wrapper.
        /// </summary>
        private class UmsServer : ATContractWrapper<IUMSOutlookClient, object>, IUMSOutlookClient
        {
            public override IUMSOutlookClient Interface => this;
            /// <summary>
            /// Every read returns a new user info with a new GUID; callers can't compare identities
            /// across reads.
            /// </summary>
            public override ATClientUserInfo UserInfo => new ATClientUserInfo(ATGuid.NewGuid(), "JDoe", "John Doe", CultureInfo.InvariantCulture);
            public override ATServerAddressData ServerInfo => new ATServerAddressData { ServerAddress = "localhost" };
            protected override void Release() { }
            /// <summary>
            /// Agrees to the highest version the client offers, for example 3 from { 1, 2, 3 }. An
            /// empty array makes Max throw InvalidOperationException.
            /// </summary>
            public int QueryVersion(int[] a_clientVersions) => a_clientVersions.Max();
            /// <summary>
            /// The add-in calls this from its own tasks while tests read and clear Mwi, so every
            /// access takes the list's lock.
            /// </summary>
            public bool SetMWI(bool a_on)
            {
                lock (Mwi)
                    Mwi.Add(a_on);
                return true;
            }
        }

        /// <summary>
        /// Answers the add-in's configuration requests from Settings; the callback side of the
        /// contract is unused.
        /// </summary>
        private class ConfigServer : ATContractWrapper<ICCConfigManagerContract, ICCConfigManagerCallbackContract>, ICCConfigManagerContract
        {
            public override ICCConfigManagerContract Interface => this;
            public override ATClientUserInfo UserInfo => new ATClientUserInfo(ATGuid.NewGuid(), "JDoe", "John Doe", CultureInfo.InvariantCulture);
            public override ATServerAddressData ServerInfo => new ATServerAddressData { ServerAddress = "localhost" };
            protected override void Release() { }

            public bool GetConfiguration(CCServerSectionType aServerSection, out Dictionary<string, string> aConfiguration)
            {
                // A copy, so the add-in's changes don't reach Settings, and later changes to
                // Settings don't reach a dictionary already handed out.
                aConfiguration = new Dictionary<string, string>(Settings);
                return true;
            }
            /// <summary>
            /// Saving is refused, so any section the add-in tries to store stays as Settings has
            /// it.
            /// </summary>
            public bool SaveSection(CCServerSectionType aServerSection, Dictionary<string, string> aValues) => false;
            public CCProblemReport RequestProblemReport() => null;
            /// <summary>
            /// Echoing the client's time means the server never reports a clock difference.
            /// </summary>
            public DateTime ValidateDateTime(DateTime a_clientUtcNow) => a_clientUtcNow;
        }
    }

    /// <summary>
    /// Outlook as the user has it for all the tests of a class: XPhone installed (server licence and workplace with CTI,
    /// fax, SMS and voicemail; fax through Outlook), started once with the add-in loaded and both modules up.
    /// </summary>
    public sealed class RunningOutlook : IDisposable
    {
        /// <summary>
        /// Set and Track calls collect here; it is disposed last, after the add-in has shut down.
        /// </summary>
        private readonly TestRegistry m_registry = new TestRegistry();

        /// <summary>
        /// Settings and registry values are written before the add-in starts, since the add-in
        /// reads them while loading. Because Settings is static, these keys stay in place for later
        /// fixtures too.
        /// </summary>
        public RunningOutlook()
        {
            // Both sections get the same list: "Count" becomes "4" and the keys /Features/0 to
            // /Features/3 name the features in order.
            foreach (var section in new[] { "lic", "wp" })
            {
                var features = new[] { "CtiAndTeamPanel", "Fax", "Sms", "VoiceMail" };
                OutlookHost.Settings[section + "/Features/Count"] = features.Length.ToString();
                for (int i = 0; i < features.Length; i++)
                    OutlookHost.Settings[section + "/Features/" + i] = features[i];
            }
            // Each of the four integration type keys gets the same value.
            foreach (var type in new[] { "Fax", "Sms", "Voicemail", "Telephony" })
                OutlookHost.Settings["wp/IntegrationType" + type] = "2";
            m_registry.Set(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\CALBEREL\XPhone50", "InstallPath", @"C:\XPhone\CALBEREL.XPhone.Commander.exe");
            m_registry.Set(Registry.LocalMachine, @"Software\CALBEREL\XPhone50\Outlook", "FeatureFax", "1");
            m_registry.Set(Registry.CurrentUser, @"Software\CALBEREL\XPhone50\Workplace", "Outlook_Fax", "1");
            m_registry.Set(Registry.CurrentUser, @"Software\CALBEREL\XPhone50\Workplace", "XPhone_Fax", "0");
            m_registry.Track(Registry.CurrentUser, @"Software\CALBEREL\XPhone50\Outlook");
            m_registry.Set(Registry.CurrentUser, @"Software\Clients\Mail", "", "Microsoft Outlook");

            Ol.Application.Reset();
            // typeof on both session types loads their assemblies before the add-in starts.
            GC.KeepAlive(typeof(Redemption64CALBEREL.RDOSession));
            GC.KeepAlive(typeof(RedemptionCALBEREL.RDOSession));
            Outlook = new Ol.Application();
            // Returns as soon as the ribbon is loaded; the connection completes later on the
            // thread pool, hence the wait that follows.
            AddIn = OutlookHost.Start(Outlook);
            // With a new profile no settings are cached: the add-in retries for the server's master data (5 x 10 s)
            // before it loads its modules.
            OutlookAddInTests.Until(() => OutlookAddInTests.Field<bool>(AddIn, "m_isCtiModuleInitialized") && OutlookAddInTests.Field<bool>(AddIn, "m_isUmModuleInitialized"), 180);
        }

        public Ol.Application Outlook { get; }
        public ADXAddinModule AddIn { get; }

        /// <summary>Outlook closes: the add-in shuts down.</summary>
        public void Dispose()
        {
            // Same order as Outlook uses on close: begin shutdown first, then disconnection. The
            // registry is disposed afterwards so shutdown still sees the values.
            Array none = new object[0];
            AddIn.OnBeginShutdown(ref none);
            AddIn.OnDisconnection(1, ref none);
            m_registry.Dispose();
        }
    }

    /// <summary>
    /// xUnit runs classes in the same named collection one after another, so tests that share
    /// registry values never run in parallel with each other.
    /// </summary>
    [Collection("Registry")]
    public class OutlookAddInTests : IClassFixture<RunningOutlook>
    {
        /// <summary>
        /// Finds only non-public instance members. Public members, and private fields declared on a
        /// base class, are not found with these flags.
        /// </summary>
        private const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        private readonly Ol.Application m_outlook;
        private readonly ADXAddinModule m_addin;

        /// <summary>
        /// xUnit creates one RunningOutlook per class and passes the same instance to every test,
        /// so all tests share one add-in and one Outlook.
        /// </summary>
        public OutlookAddInTests(RunningOutlook a_running)
        {
            m_outlook = a_running.Outlook;
            m_addin = a_running.AddIn;
        }

        /// <summary>A service of the add-in's dependencies (AddinModule.DI).</summary>
        private static T Dependency<T>(object a_addin, string a_getter)
        {
            // DI is a private property. The getter is looked up as a public parameterless method.
            // If that name doesn't exist, GetMethod returns null and the Invoke call throws.
            var di = a_addin.GetType().GetProperty("DI", Private).GetValue(a_addin);
            return (T)di.GetType().GetMethod(a_getter).Invoke(di, null);
        }

        /// <summary>Waits for the add-in as Outlook's UI thread does: pumping its window messages.</summary>
        internal static void Until(Func<bool> a_condition, int a_seconds = 60)
        {
            // Checks the condition about every 100 ms, pumping messages in between, so add-in work
            // posted to the UI thread can run. The final assert evaluates the condition once more:
            // a condition that turns true right at the deadline passes, and one with side effects
            // runs an extra time.
            var end = DateTime.Now.AddSeconds(a_seconds);
            while (DateTime.Now < end && !a_condition())
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            Assert.True(a_condition());
        }

        /// <summary>
        /// The field must be declared on the runtime type of a_object itself, since private fields
        /// of base classes aren't visible here.
        /// </summary>
        internal static T Field<T>(object a_object, string a_name) => (T)a_object.GetType().GetField(a_name, Private).GetValue(a_object);

        // Its log is switched on apart from the client's common log.
        [Fact]
        public void Addin_logs_under_the_ui_accessible_category() =>
            Assert.Equal("UiAccessible", TestSupport.LogCategory.Of(Dependency<object>(m_addin, "GetLogger")));

        /// <summary>
        /// The contact has two numbers, so the dial menu should offer exactly two buttons.
        /// </summary>
        [Fact]
        public void Dial_menu_of_the_selected_contact_lists_its_numbers_and_a_click_dials()
        {
            var contacts = m_outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderContacts);
            var contact = (Ol.ContactItem)contacts.Items.Add(Ol.OlItemType.olContactItem);
            contact.FirstName = "Anna";
            contact.LastName = "Berg";
            contact.BusinessTelephoneNumber = "+49 30 1234";
            contact.MobileTelephoneNumber = "+49 171 5678";
            contact.Save();
            var explorer = m_outlook.Explorers.Add(contacts);
            explorer.AddToSelection(contact);
            var dialed = new List<string>();
            var cti = Dependency<CALBEREL.Component.contracts.ControlCTI.IControlCTI>(m_addin, "GetControlCTI");
            // The CTI component's debug log shows the dial request. The handler may run on another
            // thread, so it adds under a lock.
            cti.Out_Log_Debug += x => { lock (dialed) dialed.Add(x); };

            // Outlook asks for the dial menu's content when the user opens it, then for the contact's submenu.
            var dialMenu = Field<ADXRibbonMenu>(m_addin, "adxRbnMenu_exp_dial_contact");
            // The menu content is built on demand. The single ADXRibbonMenu child is the selected
            // contact's submenu; Single also asserts that exactly one contact is offered.
            dialMenu.RaiseOnCreate(explorer);
            var nameMenu = dialMenu.Controls.OfType<ADXRibbonMenu>().Single();
            nameMenu.RaiseOnCreate(explorer);
            var numbers = nameMenu.Controls.OfType<ADXRibbonButton>().ToList();
            Assert.Equal(2, numbers.Count);

            // The button whose caption contains "171" is the mobile number.
            numbers.First(x => x.Caption.Contains("171")).RaiseOnClick(explorer);
            // Polls up to 50 x 100 ms, five seconds, without pumping messages: dialing is expected
            // to finish off the UI thread.
            for (int i = 0; i < 50 && !dialed.Any(x => x.Contains("In_Execute")); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Contains(dialed, x => x.Contains("In_DialOrSearch.In_Execute called with") && x.Contains("171"));
            explorer.Close();
        }

        [Fact]
        public void New_fax_for_the_selected_contact_opens_the_fax_compose_form_region()
        {
            var contacts = m_outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderContacts);
            var contact = (Ol.ContactItem)contacts.Items.Add(Ol.OlItemType.olContactItem);
            contact.FirstName = "Anna";
            contact.LastName = "Berg";
            contact.BusinessFaxNumber = "+49 30 1299";
            contact.Save();
            var explorer = m_outlook.Explorers.Add(contacts);
            explorer.AddToSelection(contact);
            // Counted before the click, so that the compose window shows up as exactly one more
            // inspector.
            int inspectors = m_outlook.Inspectors.Count;

            Field<ADXRibbonButton>(m_addin, "adxRbnBtn_exp_contact_fax").RaiseOnClick(m_outlook.ActiveExplorer());

            Until(() => m_outlook.Inspectors.Count == inspectors + 1);
            var fax = (Ol.MailItem)m_outlook.ActiveInspector().CurrentItem;
            Assert.Equal("IPM.Note.CALBEREL.FAX", fax.MessageClass);
            // "+49 30 1299" must appear as "301299" in To, so the recipient is built from the
            // number without its spaces.
            Assert.Contains("301299", fax.To);
            // The last form instance belongs to the inspector just opened.
            var form = Field<AddinExpress.OL.ADXOlFormsCollectionItem>(m_addin, "adxOlFrmColItem_fax").FormInstances.Last();
            Assert.Same(m_outlook.ActiveInspector(), form.InspectorObj);
            // The form region found the new fax's wrapper: a new fax starts with the default cover page.
            Assert.True(((AddInOutlookApp.UM.MailItems.Fax.adxFrmFax)form).Fax_DisplayDefaultCoverPageOnStartup);

            // Outlook's UI thread goes on pumping: the fax view still takes the settings it asked the server for.
            var end = DateTime.Now.AddSeconds(3);
            // The condition becomes true only after three seconds, so this simply pumps messages
            // for that long; the assert that follows can't fail.
            Until(() => DateTime.Now > end);
            // The form is disposed before the explorer closes so no form instance outlives the
            // test.
            form.Dispose();
            explorer.Close();
        }

        [Fact]
        public void New_fax_takes_the_selected_contacts_after_an_item_that_is_no_contact()
        {
            var task = (Ol.TaskItem)m_outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderTasks).Items.Add(Ol.OlItemType.olTaskItem);
            task.Save();
            var contacts = m_outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderContacts);
            var contact = (Ol.ContactItem)contacts.Items.Add(Ol.OlItemType.olContactItem);
            contact.LastName = "Lind";
            contact.BusinessFaxNumber = "+49 30 1377";
            contact.Save();
            var explorer = m_outlook.Explorers.Add(contacts);
            // The task goes in first, so the selection's first item isn't a contact; the fax must
            // still go to the contact.
            explorer.AddToSelection(task);
            explorer.AddToSelection(contact);
            int inspectors = m_outlook.Inspectors.Count;

            Field<ADXRibbonButton>(m_addin, "adxRbnBtn_exp_contact_fax").RaiseOnClick(m_outlook.ActiveExplorer());

            Until(() => m_outlook.Inspectors.Count == inspectors + 1);
            Assert.Contains("301377", ((Ol.MailItem)m_outlook.ActiveInspector().CurrentItem).To);
            // Only the newest fax form is disposed; earlier tests dispose their own.
            Field<AddinExpress.OL.ADXOlFormsCollectionItem>(m_addin, "adxOlFrmColItem_fax").FormInstances.Last().Dispose();
            explorer.Close();
        }

        [Fact]
        public void Idle_stop_waits_until_the_model_in_use_is_free()
        {
            // The model the settings dialog created; an action (the dialog) still holds the model semaphore.
            CALBEREL.Atlas.Model.ATWeakEventManagerServices.UseWPFImplementation = false;
            // Only the container of this connector is used, to build a client model like the one
            // the settings dialog creates.
            var unity = ATClientConnector.CreateWithCustomLogin(new ATClientConnectorWithCustomLoginParam(typeof(IATServiceBaseContract)) { ServerHost = "localhost" }).Unity;
            var model = new CALBEREL.XPhone.Model.XPhoneClient(unity, CALBEREL.XPhone.Model.XPComponentType.Main, CALBEREL.XPhone.Model.XPComponentFlags.Empty);
            // Stored in the add-in's private field as if the add-in had created it.
            m_addin.GetType().GetField("m_xphoneModel", Private).SetValue(m_addin, model);
            var inUse = Field<System.Threading.SemaphoreSlim>(m_addin, "m_xphoneModelSync");
            // Taking the semaphore plays an action that still uses the model. This works only
            // while the count is 1; had it been 0, Wait would block the test.
            inUse.Wait();

            // The stop must not release the model while the semaphore is held.
            m_addin.GetType().GetMethod("StopXPhoneModel", Private).Invoke(m_addin, null);
            // After a second the field must still hold the same model.
            System.Threading.Thread.Sleep(1000);
            Assert.Same(model, Field<object>(m_addin, "m_xphoneModel"));

            inUse.Release();
            // Once the semaphore is free, the stop goes ahead and clears the field.
            Until(() => Field<object>(m_addin, "m_xphoneModel") == null);
        }

        /// <summary>A voicemail (with a_twoVoicemails, it and a second one) selected in an explorer of its own folder, then
        /// the given item deleted (by the user).</summary>
        private List<bool> Mwi_after_deleting(Func<Ol.MailItem, Ol.MailItem, Ol.MailItem> a_which, bool a_twoVoicemails = false)
        {
            // A new folder with a unique name per call keeps each test's items apart from those of
            // other tests.
            var folder = m_outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderInbox).Folders.Add("Voicemail " + Guid.NewGuid());
            var voicemail = (Ol.MailItem)folder.Items.Add(Ol.OlItemType.olMailItem);
            // The message class makes this item a voicemail; the mail keeps the default class.
            voicemail.MessageClass = "IPM.Note.CALBEREL.VoiceIn";
            voicemail.Subject = "Voicemail";
            voicemail.Save();
            var mail = (Ol.MailItem)folder.Items.Add(Ol.OlItemType.olMailItem);
            mail.Subject = "Mail";
            mail.Save();

            // The record starts empty, whatever an earlier test left in it. The user opens the folder and selects the voicemail.
            lock (OutlookHost.Mwi)
                OutlookHost.Mwi.Clear();
            var explorer = m_outlook.Explorers.Add(folder);
            // The second voicemail exists only in this branch and isn't passed to a_which, so
            // a_which can only delete the first voicemail or the mail.
            if (a_twoVoicemails)
            {
                // The user selects the mail, adds both voicemails to the selection, then unselects the mail: the add-in
                // looks at a selection again when its first item changes.
                var second = (Ol.MailItem)folder.Items.Add(Ol.OlItemType.olMailItem);
                second.MessageClass = voicemail.MessageClass;
                second.Save();
                explorer.AddToSelection(mail);
                explorer.AddToSelection(voicemail);
                explorer.AddToSelection(second);
                explorer.RemoveFromSelection(mail);
            }
            else
                explorer.AddToSelection(voicemail);
            // Selecting a voicemail in the preview sets the indicator (HasMailsPreselected) on a task of its own.
            Until(() => { lock (OutlookHost.Mwi) return OutlookHost.Mwi.Count > 0; });
            // Cleared again so that only calls caused by the deletion are returned.
            lock (OutlookHost.Mwi)
                OutlookHost.Mwi.Clear();

            a_which(voicemail, mail).Delete();
            // Stops at the first recorded call, after at most five seconds. When no call comes, as
            // two of the tests expect, it waits the full five seconds.
            for (int i = 0; i < 50 && OutlookHost.Mwi.Count == 0; i++)
                System.Threading.Thread.Sleep(100);
            // The explorer closes before the record is read, so calls that arrive while closing
            // are included in the result.
            explorer.Close();
            lock (OutlookHost.Mwi)
                return OutlookHost.Mwi.ToList();
        }

        [Fact]
        public void Deleting_the_selected_voicemail_switches_the_waiting_indicator_off()
        {
            // Exactly one call, switching the indicator off.
            Assert.Equal(new[] { false }, Mwi_after_deleting((voicemail, mail) => voicemail));
        }

        [Fact]
        public void Deleting_another_item_leaves_the_waiting_indicator_alone()
        {
            // Deleting the mail causes no call.
            Assert.Empty(Mwi_after_deleting((voicemail, mail) => mail));
        }

        [Fact]
        public void Deleting_one_of_two_selected_voicemails_leaves_the_waiting_indicator_alone()
        {
            // With a second voicemail still selected, no call is expected.
            Assert.Empty(Mwi_after_deleting((voicemail, mail) => voicemail, true));
        }

        [Fact]
        public void Setting_the_waiting_indicator_reports_the_servers_result()
        {
            var mwi = Dependency<CALBEREL.Component.contracts.GetUMSettings.IControlMWI>(m_addin, "GetControlMWI");
            var results = new System.Collections.Concurrent.BlockingCollection<bool>();
            // Subscribed before the request so that a result raised at once is not missed.
            mwi.Out_SetMWI_Result += results.Add;
            try
            {
                mwi.In_SetMWI(CALBEREL.Component.contracts.GetUMSettings.MWIStates.On);
                // Waits up to five seconds; the test needs both that a result arrives and that it
                // is true, as UmsServer's SetMWI returns.
                Assert.True(results.TryTake(out var result, 5000) && result);
            }
            finally
            {
                // Unsubscribed in finally: the add-in is shared by the whole class, and a handler
                // left attached would keep adding to this collection during later tests.
                mwi.Out_SetMWI_Result -= results.Add;
            }
        }

        /// <summary>The meeting server (REST API) can't be had: the test answers the conference manager's server calls.</summary>
        private class MeetingServer : IConferenceManager
        {
            /// <summary>
            /// Accept decides what UpdateMeetingAsync reports. Updated holds the last data sent.
            /// Activated lists the meeting GUIDs of activated updates, under its own lock because
            /// updates may come from other threads.
            /// </summary>
            public bool Accept;
            public ConferenceMeetingData Updated;
            public readonly List<string> Activated = new List<string>();
            public MeetingService MeetingService => null;
            /// <summary>
            /// Returns the data it is given, so reading a meeting back yields what the test
            /// supplied.
            /// </summary>
            public Task<ConferenceMeetingData> GetMeetingAsync(ConferenceMeetingData a_data) => Task.FromResult(a_data);
            public Task<bool> UpdateMeetingAsync(ConferenceMeetingData a_data)
            {
                Updated = a_data;
                lock (Activated)
                    if (a_data.IsActivated)
                        Activated.Add(a_data.MeetingGuid);
                return Task.FromResult(Accept);
            }
            public void ReleaseConference(string a_conferenceId) { }
            public void CheckDeletedConferenceCollection() { }
        }

        [Fact]
        public async Task Saved_meeting_options_reach_the_appointment_only_when_the_server_accepts_them()
        {
            var appointment = (Ol.AppointmentItem)m_outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderCalendar).Items.Add(Ol.OlItemType.olAppointmentItem);
            appointment.Save();
            // Planned times go to the server as Unix milliseconds; the end is the start plus one
            // hour, 3,600,000 ms later.
            var start = new DateTimeOffset(2030, 5, 6, 8, 0, 0, TimeSpan.Zero);
            var data = new ConferenceMeetingData
            {
                MeetingGuid = "M-1", OwnerGuid = "O-1", Language = "de",
                FormSettings = new PlannedMeetingFormSettings { PlannedStartTime = start.ToUnixTimeMilliseconds(), PlannedEndTime = start.AddHours(1).ToUnixTimeMilliseconds() },
                XphoneSettings = new PlannedMeetingXphoneSettings { Language = "fr" },
            };
            var server = new MeetingServer();

            // With Accept false the update fails and the appointment gets no conference marker.
            Assert.False(await Conference.UpdateConferenceAppointment(server, appointment, data, false));
            Assert.Null(appointment.UserProperties.Find("x-c4bisconference"));

            // With Accept true the same data is written to the appointment.
            server.Accept = true;
            Assert.True(await Conference.UpdateConferenceAppointment(server, appointment, data, false));
            Assert.False(server.Updated.IsActivated); // not sent yet
            // The Unix millisecond times come back as the appointment's UTC start and end.
            Assert.Equal(start.UtcDateTime, appointment.StartUTC);
            Assert.Equal(start.AddHours(1).UtcDateTime, appointment.EndUTC);
            Assert.Equal(true, appointment.UserProperties.Find("x-c4bisconference").Value);
            Assert.Equal("M-1", ConferenceHelper.GetConferenceId(appointment));
            Assert.Equal("O-1", ConferenceHelper.GetOwnerGuid(appointment));
            // data.Language is "de" while XphoneSettings.Language is "fr"; the appointment takes
            // "fr".
            Assert.Equal("fr", ConferenceHelper.GetLanguage(appointment).Name);
            // The original entry ID recorded is the appointment's own.
            Assert.Equal(appointment.EntryID, ConferenceHelper.GetOriginalEntryId(appointment));
        }

        [Fact]
        public async Task Sending_an_invitation_activates_only_its_own_conference()
        {
            // Two conferences are open in Outlook; the user sends the invitation of the first.
            var server = new MeetingServer { Accept = true };
            // Both conferences are live at once, so the send handler has two it could activate.
            var conferences = new List<Conference>();
            foreach (var guid in new[] { "M-2", "M-3" })
            {
                var appointment = (Ol.AppointmentItem)m_outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderCalendar).Items.Add(Ol.OlItemType.olAppointmentItem);
                appointment.Save();
                var data = new ConferenceMeetingData { MeetingGuid = guid, OwnerGuid = "O-1", Language = "de", FormSettings = new PlannedMeetingFormSettings(), XphoneSettings = new PlannedMeetingXphoneSettings() };
                Assert.True(await Conference.UpdateConferenceAppointment(server, appointment, data, false));
                conferences.Add(await Conference.CreateFromExistingConference(server, appointment));
            }
            // The invitation carries the conference marker and the first meeting's GUID, and
            // nothing else links it to an appointment.
            var invitation = new Ol.MeetingItem();
            ConferenceHelper.AddUserProperty(invitation.UserProperties, "x-c4bisconference", true);
            ConferenceHelper.AddUserProperty(invitation.UserProperties, "x-c4bconferenceguid", "M-2");

            // Invokes the add-in's private ItemSend handler directly, as Outlook's send event
            // would.
            m_addin.GetType().GetMethod("adxOutlookEvents_ItemSend", Private).Invoke(m_addin, new object[] { invitation, new ADXOlItemSendEventArgs(invitation) });
            Until(() => { lock (server.Activated) return server.Activated.Count > 0; });
            // The extra half second gives a second, wrong activation time to arrive before the
            // check.
            System.Threading.Thread.Sleep(500);
            // Disposed before the assert so their background work stops.
            conferences.ForEach(x => x.Dispose());
            lock (server.Activated)
                Assert.Equal(new[] { "M-2" }, server.Activated);
        }

        /// <summary>The server's conference service: the stored conference has another owner and the user (JDoe) as moderator.</summary>
        private sealed class ConferenceServer : ATContractWrapper<CALBEREL.Atlas.Conference.IConferenceContract, object>
        {
            /// <summary>
            /// Each read returns a new transparent proxy; every call on it goes to Contract.Invoke.
            /// </summary>
            public override CALBEREL.Atlas.Conference.IConferenceContract Interface => (CALBEREL.Atlas.Conference.IConferenceContract)new Contract().GetTransparentProxy();
            protected override void Release() { }

            private sealed class Contract : System.Runtime.Remoting.Proxies.RealProxy
            {
                public Contract() : base(typeof(CALBEREL.Atlas.Conference.IConferenceContract)) { }

                /// <summary>
                /// Only GetConferenceAsync is answered; any other method throws
                /// NotSupportedException to the caller. The return value is a completed task, with
                /// no out arguments.
                /// </summary>
                public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage a_message)
                {
                    var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)a_message;
                    if (call.MethodName != nameof(CALBEREL.Atlas.Conference.IConferenceContract.GetConferenceAsync))
                        throw new NotSupportedException(call.MethodName);
                    // The owner's XMPP address is a mail address; the moderator's is the login
                    // name "JDoe", which matches the login in the fakes' UserInfo.
                    var conference = new ATTSetupConference(null, new List<ATTSetupConferenceMember>
                    {
                        new ATTSetupConferenceMember(null, new ATUri("owner@example.com", ATUri.UriKind.Mailto), ATTSetupConferenceUser.XPhoneOwner) { XpXmppAddress = "owner@example.com" },
                        new ATTSetupConferenceMember(null, new ATUri("jdoe@example.com", ATUri.UriKind.Mailto), ATTSetupConferenceUser.XPhoneModerator) { XpXmppAddress = "JDoe" },
                    });
                    return new System.Runtime.Remoting.Messaging.ReturnMessage(Task.FromResult(conference), null, 0, call.LogicalCallContext, call);
                }
            }
        }

        [Fact]
        public async Task A_conference_the_user_moderates_reads_back_as_moderated_by_the_user()
        {
            // Registered in the shared connector's container, so it stays in place for the later
            // tests of the class.
            ClientConnection.ClientConnector.Unity.RegisterInstance<ATContractWrapper<CALBEREL.Atlas.Conference.IConferenceContract, object>>(new ConferenceServer());

            // A new meeting ID on each run; the fake contract ignores the arguments.
            var result = await new ConferenceProxy().GetConferenceAsync(new CALBEREL.Component.contracts.Conference.ConferenceData { MeetingId = ATGuid.NewGuid() });

            // The state message is shown if the assert fails.
            Assert.True(result.Data.IsModerator, result.StateMessage);
        }

        [Fact]
        public void Reading_conference_headers_leaves_an_open_item_without_them_open()
        {
            // The user has an appointment and an invitation open; neither came with conference headers.
            var appointment = (Ol.AppointmentItem)m_outlook.Session.GetDefaultFolder(Ol.OlDefaultFolders.olFolderCalendar).Items.Add(Ol.OlItemType.olAppointmentItem);
            appointment.Save();
            // Associated with the appointment, so both items refer to the same meeting.
            var invitation = new Ol.MeetingItem { AssociatedAppointment = appointment };
            appointment.Display();
            invitation.Display();
            // Counted after both are displayed; a closed item would lower the count.
            int inspectors = m_outlook.Inspectors.Count;

            var headers = new TransportMessageHeadersToUserProperties();
            headers.TryTransportMessageHeadersToUserProperties(appointment, true);
            headers.TryTransportMessageHeadersToUserProperties(invitation, false);

            // An unchanged count means neither open item was closed while its headers were read.
            Assert.Equal(inspectors, m_outlook.Inspectors.Count);
            // Both are closed with olDiscard, so no changes are saved.
            invitation.Close(Ol.OlInspectorClose.olDiscard);
            appointment.Close(Ol.OlInspectorClose.olDiscard);
        }
    }
}
