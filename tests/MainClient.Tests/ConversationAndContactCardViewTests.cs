/*
 * Checks WPF views against their view models and the client model without running WPF. View loads
 * a XAML file as XML, Named finds an element by x:Name or x:Key, and BindingPath reads the path
 * out of a {Binding ...} attribute. That path is then either compared with a property name or run
 * on real objects by Evaluate. Commands are observed by registering a Provider on the shared
 * command manager, running the view model's command, and polling with WaitFor until the provider's
 * callback has noted its context; the provider is unregistered in finally. Master builds the
 * master view model once, through reflection, and the tests share it. The Registry collection
 * keeps these tests from running in parallel with other classes in that xUnit collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Edit;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// The call toast, the conversation and the contact card reach what their view models and model offer. WPF does not
    /// run here: the views are read as XML, and the view models run on the client model without their windows.
    /// </summary>
    [Collection("Registry")]
    public class ConversationAndContactCardViewTests
    {
        /// <summary>
        /// Non-public instance and static members; used for the Logger backing field and, together
        /// with Public, for the card's constructor.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;
        /// <summary>
        /// The XAML namespace that x:Name and x:Key attributes live in.
        /// </summary>
        private static readonly XNamespace s_xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        [Fact]
        public void The_call_toasts_toolbar_holds_the_models_accept_command_that_its_accept_button_runs()
        {
            var accepted = new List<object>();
            // Records the context of every ChatAccept run.
            var provider = new Provider<XPCToast>(ATCommandId.ChatAccept, a_context => accepted.Add(a_context));
            // Registered on the command manager shared through Master, so the finally block must
            // remove it or later tests would see its command.
            Master().Model.Main.CommandManager.RegisterCommandProvider(provider);
            try
            {
                // Creates the toast without running its constructor, so no window is made.
                var toast = (XPCToast)FormatterServices.GetUninitializedObject(typeof(XPCToast));
                var viewModel = new ConversationToasterViewModel();
                viewModel.InitializeViewModel(null, toast);

                // The toolbar of the toast as the model declares it, in the toolbar the view shows; the accept button runs its accept command.
                XDocument view = View("ConversationToaster.xaml");
                // Compared with nameof, so a renamed view model property fails here instead of
                // only breaking the binding at run time.
                Assert.Equal(nameof(viewModel.MediaToolbarCommands), BindingPath(Named(view, "Toolbar"), "ItemsSource"));
                Assert.Equal(nameof(viewModel.AcceptChatCommand), BindingPath(Named(view, "AcceptChatButton"), "Command"));
                // The toolbar is filled from the registered providers, so Provider's ChatAccept
                // command has to show up in it.
                Assert.Contains(viewModel.MediaToolbarCommands, a_c => a_c.CommandId == ATCommandId.ChatAccept);
                viewModel.AcceptChatCommand.Execute(null);

                // The command may run its provider asynchronously, so the test waits up to about
                // five seconds for the callback.
                Assert.True(WaitFor(() => accepted.Count == 1));
                // The context handed to the provider is the toast passed to InitializeViewModel.
                Assert.Same(toast, accepted[0]);
            }
            finally
            {
                Master().Model.Main.CommandManager.UnregisterCommandProvider(provider);
            }
        }

        [Theory]
        [InlineData("ConversationToaster.xaml")]
        [InlineData("JournalToaster.xaml")]
        [InlineData("MeetingToast.xaml")]
        [InlineData("InfoWhenAvailableToaster.xaml")]
        public void Hovering_a_toasts_text_reaches_the_close_button_in_the_last_column_of_its_row(string a_file)
        {
            // LastColumnElementOpacityBehavior changes the button of its element's row in the last column of the element's grid.
            XDocument view = View(a_file);
            // The behavior sits inside a collection element under the hovered element, so the
            // second Parent is the element itself.
            XElement hovered = view.Descendants().Single(a_e => a_e.Name.LocalName == "LastColumnElementOpacityBehavior").Parent.Parent;
            XElement grid = hovered.Parent;
            XElement close = Named(view, "BtnClose");
            Assert.Same(grid, close.Parent);
            // An absent Grid.Row counts as row 0 on both sides, matching WPF's default.
            Assert.Equal((string)hovered.Attribute("Grid.Row") ?? "0", (string)close.Attribute("Grid.Row") ?? "0");
            // With three column definitions the last index is 2, and the close button must state
            // Grid.Column="2".
            int lastColumn = grid.Elements().Single(a_e => a_e.Name.LocalName == "Grid.ColumnDefinitions").Elements().Count() - 1;
            // The close button has to set Grid.Column explicitly; an absent attribute reads as
            // null and fails even when there is only one column.
            Assert.Equal(lastColumn.ToString(), (string)close.Attribute("Grid.Column"));
        }

        [Fact]
        public void The_conversation_header_gets_the_conversation_and_the_dashboard_the_behavior_that_starts_its_search()
        {
            // The conversation view model holds WPF hosts that do not load on Mono: its types are read from the built assemblies.
            XDocument view = View("CtrlConversation.xaml");
            // XamlTypes is disposed after use, so the loaded types are only used inside this
            // block.
            using (var types = XamlTypes.Load())
            {
                Type viewModel = types.Find("CALBEREL.XPhone.ViewModel.ViewModels", "CtrlConversationViewModel");
                Type header = types.Find("CALBEREL.XPhone.Controls", "ConversationHeader");
                string path = BindingPath(Named(view, "ConversationHeader"), "Conversation");
                Assert.Equal("NavigationItem.Conversation", path);
                // Walks the path from the view model's type, property by property (NavigationItem,
                // then Conversation), and requires the final type to equal the header's
                // Conversation property type.
                Assert.Equal(header.GetProperty("Conversation").PropertyType, path.Split('.').Aggregate(viewModel, (a_type, a_name) => a_type.GetProperty(a_name).PropertyType));

                // The behavior is attached to the control type it serves.
                XElement dashboard = Named(view, "DashboardCtrl");
                // The single descendant whose name ends in Behavior is resolved by that name in
                // the behaviors namespace.
                Type behavior = types.Find("CALBEREL.XPhone.View.Behaviors", dashboard.Descendants().Single(a_e => a_e.Name.LocalName.EndsWith("Behavior")).Name.LocalName);
                Assert.Equal("DashboardBehavior", behavior.Name);
                // The behavior's base type must be generic; its first type argument has to carry
                // the dashboard element's name.
                Assert.Equal(dashboard.Name.LocalName, behavior.BaseType.GetGenericArguments()[0].Name);
            }
        }

        [Fact]
        public void The_contact_cards_edit_button_opens_the_editor_on_the_contact_and_a_number_of_its_details_runs_its_dial_command()
        {
            var dialed = new List<object>();
            // Records the number context of every Dial run.
            var provider = new Provider<XPCallNumber>(ATCommandId.Dial, a_number => dialed.Add(a_number));
            MasterViewModel master = Master();
            master.Model.Main.CommandManager.RegisterCommandProvider(provider);
            try
            {
                // A contact as a directory search hands it in.
                var contact = XPContact.Create(master.Model, new VDCContact(VDCAdapter.Temporary, new Dictionary<string, object>
                    { ["displayName"] = "Anna Meier", ["telephoneNumber"] = "+49 711 4711", ["distinguishedName"] = VDCAdapter.BuildTemporaryDistinguishedName() }));
                // Extensions and its Add method are reached by reflection on the runtime types,
                // and the contact is given a VDCContactEditExtension.
                object extensions = typeof(VDCContact).GetProperty("Extensions").GetValue(contact.BaseContact);
                extensions.GetType().GetMethod("Add").Invoke(extensions, new object[] { new VDCContactEditExtension(null) });
                // The card's constructor is looked up among public and non-public ones and takes
                // the contacts component, the init data from CardData, and false.
                var card = (XPContactCard)Activator.CreateInstance(typeof(XPContactCard), Private | BindingFlags.Public, null,
                    new[] { master.Model.GetComponentThrow<XPComponentContacts>(), CardData(contact), false }, null);
                var viewModel = new ContactCardViewModel(card);
                XDocument view = View("ContactCard.xaml");

                // The button the card's code looks for by its name starts editing; the editor shows the contact being edited.
                Assert.Equal(nameof(viewModel.StartEditContactCommand), BindingPath(Named(view, "EditButton"), "Command"));
                // Running the command must switch the card itself into edit mode.
                viewModel.StartEditContactCommand.Execute(null);
                Assert.True(card.IsInEditMode);
                XElement editor = view.Descendants().Single(a_e => a_e.Name.LocalName == "CtrlContactEditor");
                XElement fields = View("CtrlContactEditor.xaml").Descendants().Single(a_e => a_e.Attribute("DataContext") != null);
                // Follows the chain of bindings: the editor's DataContext path on the card view
                // model, then the editor fields' DataContext path on that result, and finally the
                // first XTextBox's Text path, which must yield the display name.
                object editable = Evaluate(Evaluate(viewModel, BindingPath(editor, "DataContext")), BindingPath(fields, "DataContext"));
                Assert.Equal("Anna Meier", Evaluate(editable, BindingPath(fields.Descendants().First(a_e => a_e.Name.LocalName == "XTextBox"), "Text")));

                // A number of the contact's details: its item template's ButtonTextBox (which the code runs on Enter) binds the item's command.
                XElement template = Named(View("CtrlContactCardContactDetails.xaml"), "ContactCardContactDetailItemDataTemplate", "Key");
                XElement link = template.Descendants().Single(a_e => a_e.Name.LocalName == nameof(ButtonTextBox));
                // The first detail that carries a command, which the phone number given at
                // creation is expected to provide.
                XPContactCardContactDetailItem number = card.ContactDetails.First(a_i => a_i.Command != null);
                ((System.Windows.Input.ICommand)Evaluate(number, BindingPath(link, "Command"))).Execute(null);

                Assert.True(WaitFor(() => dialed.Count == 1));
                // The dial provider receives exactly the context object the item's command holds.
                Assert.Same(number.Command.CommandContext, dialed[0]);
            }
            finally
            {
                master.Model.Main.CommandManager.UnregisterCommandProvider(provider);
            }
        }

        [Fact]
        public void Offering_the_contact_editor_groups_without_a_favourites_group_leaves_its_group_unselected()
        {
            var contact = XPContact.CreateFromUri(Master().Model, ATUri.Parse("tel:+49 711 4711"), "Anna Meier");
            object extensions = typeof(VDCContact).GetProperty("Extensions").GetValue(contact.BaseContact);
            extensions.GetType().GetMethod("Add").Invoke(extensions, new object[] { new VDCContactEditExtension(null) });
            var editor = new CALBEREL.XPhone.ViewModel.Classes.ContactEditor(new XPContactEditor(contact, null));
            // The only group offered is a plain one named Team, with no favourites group among
            // them.
            editor.Groups = new[] { new CALBEREL.Atlas.ContactList.CLSGroup(Guid.NewGuid(), "Team") };
            Assert.Null(editor.SelectedGroup);
        }

        private static object CardData(XPContact a_contact)
        {
            // The init data type is internal, so it is resolved by name; the true argument makes
            // GetType throw if it is missing.
            Type type = typeof(XPContactCard).Assembly.GetType("CALBEREL.XPhone.Model.XPContactCardInitData", true);
            // new object[] { null } passes one null constructor argument, not an empty argument
            // list.
            object data = Activator.CreateInstance(type, new object[] { null });
            type.GetProperty("OfflineContact").SetValue(data, a_contact);
            return data;
        }

        /// <summary>A command provider of the model: the command for its id in every toolbar that declares it, noting its runs.</summary>
        private sealed class Provider<TContext> : IXPCommandProvider<TContext> where TContext : class
        {
            private readonly ATCommandId m_id;
            private readonly Action<TContext> m_run;

            public Provider(ATCommandId a_id, Action<TContext> a_run)
            {
                m_id = a_id;
                m_run = a_run;
            }

            /// <summary>
            /// Reports its one id for every context type.
            /// </summary>
            public IReadOnlyList<ATCommandId> GetSupportedCommands(Type a_contextType) => new[] { m_id };

            /// <summary>
            /// Ignores a_commandId and always adds the command for m_id; when run, the command
            /// ignores its data, calls m_run with the context it was added for, and completes with
            /// true.
            /// </summary>
            public void AddCommand(ATCommandId a_commandId, TContext a_context, IXPCommandToolbar a_toolbar) =>
                a_toolbar.AddCommand(new ATCommand(m_id, a_data =>
                {
                    m_run(a_context);
                    return Task.FromResult(true);
                }), a_context, a_strongReference: true);
        }

        private static XDocument View(string a_file) =>
            XDocument.Load(Path.Combine(XamlTypes.RepositoryRoot, "086_CALBERELXPhoneView", "src", "Views", a_file));

        /// <summary>
        /// Single throws when no element or more than one element has the name, so a duplicate or
        /// missing name fails the test.
        /// </summary>
        private static XElement Named(XDocument a_view, string a_name, string a_attribute = "Name") =>
            a_view.Descendants().Single(a_e => (string)a_e.Attribute(s_xaml + a_attribute) == a_name);

        /// <summary>The path of a {Binding Path} attribute.</summary>
        private static string BindingPath(XElement a_element, string a_attribute)
        {
            // A missing attribute reads as null and fails the StartsWith check below.
            string value = (string)a_element.Attribute(a_attribute);
            Assert.StartsWith("{Binding ", value);
            // For "{Binding NavigationItem.Conversation, Mode=OneWay}" the text after "{Binding "
            // is cut at the first comma or brace, giving "NavigationItem.Conversation".
            return value.Substring("{Binding ".Length).Split(',', '}')[0].Trim();
        }

        /// <summary>A binding path run on its source: its properties one after the other.</summary>
        private static object Evaluate(object a_source, string a_path) =>
            a_path.Split('.').Aggregate(a_source, (a_value, a_name) => a_value.GetType().GetProperty(a_name).GetValue(a_value));

        /// <summary>
        /// Polls every 50 ms at most 100 times (about five seconds), then returns one last check of
        /// the condition.
        /// </summary>
        private static bool WaitFor(Func<bool> a_condition)
        {
            for (int i = 0; i < 100 && !a_condition(); i++)
                Thread.Sleep(50);
            return a_condition();
        }

        /// <summary>
        /// The master view model as MasterViewModel.Initialize leaves it, without its WPF steps: the client model on a connector
        /// that is not connected (the one of another test when it made one).
        /// </summary>
        private static MasterViewModel Master()
        {
            // Reuses any master that already has a model, including one set up by another test.
            if (MasterViewModel.Instance?.Model != null)
                return MasterViewModel.Instance;
            // Switches weak events away from the WPF implementation, since WPF does not run here.
            ATWeakEventManagerServices.UseWPFImplementation = false;
            // A custom-login connector pointed at localhost; only its Unity container is used, and
            // nothing connects.
            var unity = ATClientConnector.CreateWithCustomLogin(new ATClientConnectorWithCustomLoginParam(typeof(IATServiceBaseContract)) { ServerHost = "localhost" }).Unity;
            // Created without its constructor, which would run the WPF steps.
            var master = (MasterViewModel)FormatterServices.GetUninitializedObject(typeof(MasterViewModel));
            // Sets Logger through its backing field, since Logger is not set through a setter
            // here.
            typeof(MasterViewModel).GetField("<Logger>k__BackingField", Private).SetValue(master, ATLogFactory.GetOrCreateClientLog("CALBEREL.XPhone.ViewModel"));
            typeof(MasterViewModel).GetProperty(nameof(MasterViewModel.Model)).SetValue(master, new XPhoneClient(unity));
            // Setting the static Instance is what lets later Master calls and code that reads
            // Instance find this master.
            typeof(MasterViewModel).GetProperty(nameof(MasterViewModel.Instance)).SetValue(null, master);
            return master;
        }
    }
}
