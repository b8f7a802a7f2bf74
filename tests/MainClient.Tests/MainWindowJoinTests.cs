using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.ClientSync;
using CALBEREL.XPhone.Commander;
using CALBEREL.XPhone.Commander.Api;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.View.Controllers;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.CommandProviders;
using CALBEREL.XPhone.ViewModel.MessengerArgs;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Unity;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// The main window's messages reach their handlers: closing, searches handed in from outside, the Office 365 meeting.
    /// WPF does not run on Mono, so the view models and the view controller run without their windows.
    /// </summary>
    [Collection("Registry")]
    public class MainWindowJoinTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;
        private static readonly ConferenceServer s_conferences = new ConferenceServer();
        private static MasterViewModel s_master;
        private static PrincipalViewModel s_closed;
        private static ATUri[] s_searched;

        public MainWindowJoinTests() => Master();

        /// <summary>The master view model the tests of this collection share.</summary>
        internal static MasterViewModel Master()
        {
            // Started off the test thread: the connector puts its container into the logical call context, which Mono
            // cannot hand across the test runner's app domains.
            if (s_master == null)
                s_master = Task.Run(() => StartMaster(s_conferences)).Result;
            return s_master;
        }

        public void Dispose() => Messenger.Default.Unregister(this);

        [Fact]
        public void Closing_the_main_window_reaches_the_principal_view_models_close_handling()
        {
            // CloseWindow hides the WPF main window; here it only notes which view model was asked.
            new HarmonyLib.Harmony("tests.mainwindow").Patch(typeof(PrincipalViewModel).GetMethod("CloseWindow", Private),
                prefix: new HarmonyLib.HarmonyMethod(typeof(MainWindowJoinTests).GetMethod(nameof(NoteClose), Private)));
            var principal = (PrincipalViewModel)FormatterServices.GetUninitializedObject(typeof(PrincipalViewModel));

            // The message the App sends when the main window closes, to the handler the view model registers for it.
            typeof(PrincipalViewModel).GetMethod("HandleViewControllerMessages", Private).Invoke(principal, new object[] { ViewControllerMessage.HideMainWindow() });

            Assert.Same(principal, s_closed);
        }

        private static bool NoteClose(PrincipalViewModel __instance)
        {
            s_closed = __instance;
            return false;
        }

        [Fact]
        public void A_tel_link_with_a_name_becomes_the_contact_lists_filter_and_an_empty_name_changes_nothing()
        {
            var requests = new List<string>();
            Messenger.Default.Register<string>(this, MessengerToken.CommandLineSearchRequest, a_search => { lock (requests) requests.Add(a_search); });
            // The active device is in service (the telephony server's line state).
            typeof(XPComponentTelephony).GetProperty(nameof(XPComponentTelephony.ActiveDeviceOnline)).SetValue(s_master.Telephony, true);
            var contacts = new CtrlContactsViewModel();
            DispatcherHelper.Initialize();
            var mainWindow = new Window();
            (Application.Current ?? new Application()).MainWindow = mainWindow;
            Window activated = null;
            // The command-line handler as PrincipalViewModel creates it, with the window activation it hands in.
            Type helperType = typeof(MasterViewModel).Assembly.GetType("CALBEREL.XPhone.ViewModel.Classes.CommandLineHelper", true);
            using ((IDisposable)Activator.CreateInstance(helperType, Private | BindingFlags.Public, null, new object[] { new Action<Window, bool>((a_window, a_flag) => activated = a_window) }, null))
            {
                CommandLineArgsEvaluator.Evaluate(new[] { "tel:Meier" });
                Assert.True(WaitFor(() => contacts.Filter == "Meier"));

                CommandLineArgsEvaluator.Evaluate(new[] { "tel:" });
                Assert.True(WaitFor(() => requests.Count == 2));
            }
            Assert.Equal(new[] { "Meier", "" }, requests);
            Assert.Equal("Meier", contacts.Filter);
            // The client template brings the main window to the front for a search.
            Assert.Same(mainWindow, activated);
            contacts.Cleanup();
        }

        [Fact]
        public void A_uri_list_search_of_the_commander_api_runs_the_models_uri_search_and_its_contacts_show_on_the_contacts_page()
        {
            new HarmonyLib.Harmony("tests.urisearch").Patch(typeof(XPContactSearch).GetMethod(nameof(XPContactSearch.SearchAsync),
                    new[] { typeof(ATUri[]), typeof(IEnumerable<IVDCAdapter>), typeof(CancellationToken?), typeof(Dictionary<Tuple<VDCProvider, IVDCAdapter>, object>) }),
                prefix: new HarmonyLib.HarmonyMethod(typeof(MainWindowJoinTests).GetMethod(nameof(FindInDirectories), Private)));
            // Mono's dispatcher has no InvokeAsync: the window work runs at once.
            new HarmonyLib.Harmony("tests.urisearch").Patch(typeof(Dispatcher).GetMethod(nameof(Dispatcher.InvokeAsync), new[] { typeof(Action) }),
                prefix: new HarmonyLib.HarmonyMethod(typeof(MainWindowJoinTests).GetMethod(nameof(RunAtOnce), Private)));
            var requests = new List<ApplicationControllerArgs>();
            Messenger.Default.Register<ApplicationControllerArgs>(this, a_r => { lock (requests) requests.Add(a_r); });
            s_master.ApplicationController = s_master.ApplicationController ?? (ApplicationController)FormatterServices.GetUninitializedObject(typeof(ApplicationController));
            var contacts = new CtrlContactsViewModel();
            DispatcherHelper.Initialize();
            (Application.Current ?? new Application()).MainWindow = new Window();
            var uris = new[] { ATUri.Parse("mailto:anna.meier@example.com"), ATUri.Parse("tel:+49 711 4711") };

            // The Commander API's request (Outlook's contact search), as its WCF host hands it in.
            var api = (XPhoneApiImpl)FormatterServices.GetUninitializedObject(typeof(XPhoneApiImpl));
            api.UIAutomationAsync(CommanderUIElements.SearchContact, Tuple.Create("Outlook", uris)).Wait();

            Assert.True(WaitFor(() => contacts.Data?.Count == 1 && !contacts.IsSearchInProgress));
            Assert.Equal(uris, s_searched);
            Assert.Equal("Anna Meier", contacts.Data[0].Item2.DisplayName);
            // The main window comes to the front on the contacts page.
            Assert.Equal(ApplicationControllerState.BringIntoFront, Assert.Single(requests).State);
            Assert.Equal("MainWindowWithContacts", requests[0].Value);
            contacts.Cleanup();
        }

        private static bool RunAtOnce(object[] __args)
        {
            ((Action)__args[0])();
            return false;
        }

        /// <summary>The directories the model's URI search asks: one contact found, handed back as the search hands back its responses.</summary>
        private static bool FindInDirectories(XPContactSearch __instance, ATUri[] a_searchValue, ref Task<VDCSearchResponse> __result)
        {
            s_searched = a_searchValue;
            var found = new VDCSearchResponse(VDCSearchState.Success, new[] { XPContact.CreateFromUri(s_master.Model, a_searchValue[0], "Anna Meier").BaseContact });
            __result = Task.FromResult((VDCSearchResponse)typeof(XPContactSearchResponse).GetMethod("Create", Private).Invoke(null, new object[] { found, __instance }));
            return false;
        }

        [Fact]
        public void The_office_365_meeting_command_creates_one_server_conference_and_hands_it_to_the_calendar_sync_once()
        {
            var meetings = new List<Office365XPhoneMeetingData>();
            // The calendar sync process (its pipe host does not run on Mono) is running and takes the meeting.
            Messenger.Default.Register<BoolCallbackMessage>(this, a_m =>
            {
                if (a_m.State == ViewControllerMessageState.IsOffice365ClientCalendarSyncProcessRunning)
                    a_m.CallBack(true);
            });
            Messenger.Default.Register<ViewControllerMessage>(this, a_m =>
            {
                if (a_m.State == ViewControllerMessageState.CreateOffice365Meeting)
                    lock (meetings) meetings.Add(a_m.Office365XPhoneMeetingData);
            });
            // The view controller's handler of view messages, registered as its constructor registers it (the constructor
            // and the other handlers need WPF).
            var views = FormatterServices.GetUninitializedObject(typeof(MessengerViewController));
            Messenger.Default.Register(views, (Action<ViewControllerMessage>)Delegate.CreateDelegate(typeof(Action<ViewControllerMessage>), views,
                typeof(MessengerViewController).GetMethod("HandleViewControllerMessage", Private)));
            // The user's language (the test process has none; the meeting takes its culture from it).
            CultureInfo language = CultureInfo.DefaultThreadCurrentUICulture;
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en");
            try
            {
                // The command's own action (the code keeps the command hidden).
                typeof(CommandProvider).GetMethod("ExecuteCreateOffice365Meeting", Private).Invoke(null, new object[] { null });

                Assert.True(WaitFor(() => meetings.Count > 0));
                Thread.Sleep(500);
                var conference = Assert.Single(s_conferences.Created);
                Assert.Equal(conference.DBGuid, Assert.Single(meetings).ConferenceGuid);
                Assert.Equal(conference.Subject, meetings[0].Subject);
            }
            finally
            {
                Messenger.Default.Unregister(views);
                CultureInfo.DefaultThreadCurrentUICulture = language;
            }
        }

        [Fact]
        public void A_contact_without_a_fax_number_picked_in_the_commander_apis_dialog_is_dialled()
        {
            var contact = XPContact.CreateFromUri(s_master.Model, ATUri.Parse("tel:+49 711 4711"), "Anna Meier");

            var picked = new ActionDlgHelper().CreateVdcContactfromActionDlg(new CommanderActionDialogMode { Flags = CommanderActionDialogModeFlags.DialNumber }, contact, "+49 711 4711");

            Assert.Equal("+497114711", picked.Item2);
        }

        [Fact]
        public void A_manual_office_365_sync_that_cannot_start_is_reported_each_time_it_is_asked_for()
        {
            var errors = new List<string>();
            Messenger.Default.Register<string>(this, MessengerToken.ShowError, a_error => { lock (errors) errors.Add(a_error); });
            // The calendar sync's monitor as the App creates it; no app id or tenant can be read.
            using (new XPOffice365SyncProcessMonitor(ATLogFactory.GetOrCreateClientLog("CALBEREL.XPhone.Commander")))
            {
                Messenger.Default.Send(ViewControllerMessage.StartO365ClientCalendarSync());
                Messenger.Default.Send(ViewControllerMessage.StartO365ClientCalendarSync());
            }

            Assert.Equal(2, errors.Count);
        }

        private static bool WaitFor(Func<bool> a_condition)
        {
            for (int i = 0; i < 100 && !a_condition(); i++)
                Thread.Sleep(50);
            return a_condition();
        }

        /// <summary>
        /// The master view model as MasterViewModel.Initialize leaves it, without its WPF steps: the connector to the server
        /// that the test plays and the client model on it.
        /// </summary>
        private static MasterViewModel StartMaster(ConferenceServer a_conferences)
        {
            ATWeakEventManagerServices.UseWPFImplementation = false;
            // The container as StartUp.RunApp creates it.
            var unity = ATThreadSafeUnityContainer.Create();
            unity.RegisterInstance<ATContractWrapper<IConferenceContract, object>>(a_conferences);
            var connector = new ATClientConnector(typeof(IATServiceBaseContract), new ConnectedServer(), unity);
            var master = (MasterViewModel)FormatterServices.GetUninitializedObject(typeof(MasterViewModel));
            typeof(MasterViewModel).GetField("<Logger>k__BackingField", Private).SetValue(master, ATLogFactory.GetOrCreateClientLog("CALBEREL.XPhone.ViewModel"));
            typeof(MasterViewModel).GetProperty("ClientConnector", Private).SetValue(master, connector);
            // The client model as MasterViewModel.CreateModel creates it (not started).
            typeof(MasterViewModel).GetProperty(nameof(MasterViewModel.Model)).SetValue(master, new XPhoneClient(connector.Unity));
            typeof(MasterViewModel).GetProperty(nameof(MasterViewModel.Instance)).SetValue(null, master);
            typeof(MasterViewModel).GetProperty(nameof(MasterViewModel.ClientConfiguration)).SetValue(master, new ClientConfiguration());
            return master;
        }

        /// <summary>The server connection, logged in.</summary>
        private sealed class ConnectedServer : IATClientConnector
        {
            public IATServiceBaseContract Connection => null;
            public ATClientConnectorInfoFlags ConnectorInfo => ATClientConnectorInfoFlags.None;
            public bool? WasConnectedBeforeOnThisMachine => true;
            public string UcUsername => "sip:jdoe@example.com";
            public ATServerAddressData ServerInfo => new ATServerAddressData { ServerAddress = "localhost" };
            public ATConnectionState ConnectionState => ATConnectionState.Connected;
            public ATClientVersionInfo ClientVersion => ATClientVersionInfo.Version_Current;
            public ATClientUserInfo LoggedInUserInfo => new ATClientUserInfo(ATGuid.NewGuid(), UcUsername, "John Doe", CultureInfo.InvariantCulture);
            public bool IsOnlineMode => true;
            public event EventHandler<ATConnectionStateChangedEventArgs> ConnectionStateChanged { add { } remove { } }
            public OpenConnectionResult Open() => throw new NotSupportedException();
            public void Close(string a_disconnectReason = "", bool a_sendDeinitializeToServer = true) { }
            public void SwitchToOnlineOrOffline(bool a_isOnline) { }
            public void SetClientInfo(ATClientInfo a_clientInfo) { }
            public void Dispose() { }
        }

        /// <summary>The server's conference service: a conference set up is kept and returned with its PIN and dial-in data.</summary>
        private sealed class ConferenceServer : ATContractWrapper<IConferenceContract, object>
        {
            public readonly List<ATTSetupConference> Created = new List<ATTSetupConference>();

            public override IConferenceContract Interface => (IConferenceContract)new Contract(this).GetTransparentProxy();

            protected override void Release() { }

            private sealed class Contract : RealProxy
            {
                private readonly ConferenceServer m_server;

                public Contract(ConferenceServer a_server) : base(typeof(IConferenceContract)) => m_server = a_server;

                public override IMessage Invoke(IMessage a_message)
                {
                    var call = (IMethodCallMessage)a_message;
                    if (call.MethodName != nameof(IConferenceContract.SetConferenceAsync))
                        throw new NotSupportedException(call.MethodName);
                    var conference = (ATTSetupConference)call.Args[0];
                    lock (m_server.Created)
                        m_server.Created.Add(conference);
                    conference.Password = "4711";
                    conference.Members[0].DialInData = new ATTConferenceDialInData();
                    return new ReturnMessage(Task.FromResult(conference), null, 0, call.LogicalCallContext, call);
                }
            }
        }
    }
}
