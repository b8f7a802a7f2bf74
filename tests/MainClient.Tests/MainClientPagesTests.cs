/*
 * Checks the client's page views against the code that reads them by loading each view's XAML as
 * plain XML, where View finds the file, Named searches elements by local name and Resource
 * resolves x:Key references. List bindings, template selectors, behavior targets and context menus
 * are compared with selector and behavior source files read as text and matched by regular
 * expressions, and with selector types found through XamlTypes. Two tests run view models instead:
 * one waits for a team added to the model of the master view model that MainWindowJoinTests keeps,
 * and one executes SetContactCommand and captures the message it sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// The main client's pages (086) hold the lists, behaviors and selectors that their code looks up: the views are read
    /// as XML against the names and types of the code, and the view models' paths run.
    /// </summary>
    [Collection("Registry")]
    public class MainClientPagesTests
    {
        /// <summary>
        /// Instance, non-public members only: used for the model's private fields and for
        /// XPTeamList's non-public constructor.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        /// <summary>
        /// The XAML language namespace, needed to read x:Name and x:Key attributes, while element
        /// names are matched by local name only.
        /// </summary>
        private static readonly XNamespace s_x = "http://schemas.microsoft.com/winfx/2006/xaml";

        [Fact]
        public void Each_pages_list_uses_a_selector_whose_templates_its_resources_hold()
        {
            // The journal's selector finds its two templates by key.
            XDocument journal = View("CtrlJournal");
            // Single fails the test if the journal view has no XListBox or more than one.
            XElement journalList = Named(journal, "XListBox").Single();
            Assert.Equal("{Binding ComponentJournal.DisplayJournalEntries}", (string)journalList.Attribute("ItemsSource"));
            // The ItemTemplateSelector value is a StaticResource reference, and the element
            // declaring that key must be named after the selector type.
            Assert.Equal("JournalDataTemplateSelector", Resource(journal, (string)journalList.Attribute("ItemTemplateSelector")).Name.LocalName);
            string selectorCode = File.ReadAllText(Path.Combine(XamlTypes.RepositoryRoot, "129_CALBERELXPhoneDataTemplatesDataT/src/JournalDataTemplateSelector.cs"));
            // Each FindResource call with a literal key in the selector's source yields one key,
            // and exactly two are expected, so a third lookup or a key built from a variable
            // breaks the count.
            var keys = Regex.Matches(selectorCode, @"FindResource\(""(\w+)""\)").Cast<Match>().Select(a_m => a_m.Groups[1].Value).ToList();
            Assert.Equal(2, keys.Count);
            // Resource returns null when no element declares the key, so a template the selector
            // asks for but the view lacks fails here.
            Assert.All(keys, a_key => Assert.NotNull(Resource(journal, "{StaticResource " + a_key + "}")));
            // JournalScrollBehavior's date indicator, and the menu that Shift+F10 opens on the list.
            Assert.Single(Named(journal, "TextBlock"), a_e => (string)a_e.Attribute(s_x + "Name") == "ScrollingDateIndicator");
            // The menu sits in an XListBox.ContextMenu property element, whose only child must be
            // a CommandsContextMenu.
            Assert.Equal("CommandsContextMenu", journalList.Elements().Single(a_e => a_e.Name.LocalName == "XListBox.ContextMenu").Elements().Single().Name.LocalName);
            // JournalScrollBehavior adds to the list's SelectedItems, and the menu serves several selected entries at once.
            Assert.Equal("Extended", (string)journalList.Attribute("SelectionMode"));

            // The appointments: one list per tab, in the order the code reads them, each grouped by Item1.
            XDocument appointments = View("CtrlAppointments");
            // Each ItemsSource embeds a StaticResource reference inside a longer binding, so the
            // regex pulls out that reference and Resource finds the element it names, one per list
            // in document order.
            var views = Named(appointments, "XListBox").Select(a_l => Resource(appointments, Regex.Match((string)a_l.Attribute("ItemsSource"), @"\{StaticResource \w+\}").Value)).ToList();
            // The order matters: the three Source bindings must follow the lists' document order.
            Assert.Equal(new[] { "{Binding Contacts.Reminder.AppointmentEntries}", "{Binding Contacts.Reminder.ReminderEntries}", "{Binding ComponentJournal.MeetingEntries}" }, views.Select(a_v => (string)a_v.Attribute("Source")));
            // Each of those resources must contain exactly one PropertyGroupDescription, grouping
            // on Item1.
            Assert.All(views, a_v => Assert.Equal("Item1", (string)a_v.Descendants().Single(a_e => a_e.Name.LocalName == "PropertyGroupDescription").Attribute("PropertyName")));

            // Every template a selector offers is set to a template of the page.
            using (XamlTypes types = XamlTypes.Load())
            {
                foreach (string page in new[] { "CtrlAppointments", "CtrlContacts", "CtrlFederationContactRequests", "CtrlCallCenterMemberOverview" })
                {
                    XDocument view = View(page);
                    // Lists of both XListBox and ListBox type count, and each must name a selector
                    // resource, but only the first list's selector type is looked up below.
                    var selectors = Named(view, "XListBox").Concat(Named(view, "ListBox")).Select(a_l => Resource(view, (string)a_l.Attribute("ItemTemplateSelector"))).ToList();
                    // The selector type is found by the resource element's local name within one
                    // CLR namespace.
                    Type selectorType = types.Find("CALBEREL.XPhone.DataTemplates.DataTemplateSelectors", selectors[0].Name.LocalName);
                    // A selector offers the templates that are its public properties of a type
                    // named DataTemplate, and each page needs at least two.
                    var templates = selectorType.GetProperties().Where(a_p => a_p.PropertyType.Name == "DataTemplate").Select(a_p => a_p.Name).ToList();
                    Assert.True(templates.Count >= 2, page);
                    // For each template property, some selector element must set an attribute of
                    // that name to a resource that is a DataTemplate; the null-conditional covers
                    // an attribute that is missing or names no resource.
                    Assert.All(templates, a_t => Assert.Contains(selectors, a_s => Resource(view, (string)a_s.Attribute(a_t))?.Name.LocalName == "DataTemplate"));
                }
            }
        }

        [Fact]
        public void The_list_behaviors_subscribe_their_events_and_find_the_commands_menu_on_the_items_first_border()
        {
            // A behavior subscribes the events its Target names, of those its code knows (read when it is attached).
            Func<string, List<string>> known = a_behavior => Regex.Matches(File.ReadAllText(Path.Combine(XamlTypes.RepositoryRoot, "086_CALBERELXPhoneView/src/Behaviors", a_behavior + ".cs")),
                @"case ""(\w+)"":").Cast<Match>().Select(a_m => a_m.Groups[1].Value).ToList();
            // Target holds event names joined by '+', so "A+B" gives A and B, compared in order
            // with the case labels that known reads from the behavior's source.
            Func<XElement, string, string[]> target = (a_e, a_behavior) => ((string)a_e.Attributes().Single(a_a => a_a.Name.LocalName == a_behavior + ".Target")).Split('+');
            foreach (string page in new[] { "CtrlContacts", "CtrlFederationContactRequests", "CtrlCallCenterMemberOverview", "CtrlCallCenterSupervisorOverview" })
            {
                XDocument view = View(page);
                // Each page must have exactly one ListBoxBehavior whose Target equals the
                // behavior's case labels, in the same order.
                Assert.Equal(known("ListBoxBehavior"), target(Named(view, "ListBoxBehavior").Single(), "ListBoxBehavior"));
                // The first Border of the item (its container's template) carries the menu the behavior fills.
                XElement border = view.Descendants().Single(a_e => a_e.Name.LocalName == "ControlTemplate" && (string)a_e.Attribute("TargetType") == "ListBoxItem").Descendants().First(a_e => a_e.Name.LocalName == "Border");
                // The property element name is built from the Border's own XName, so it must be in
                // the Border's XML namespace.
                Assert.Equal("CommandsContextMenu", border.Element(border.Name + ".ContextMenu").Elements().Single().Name.LocalName);
            }
            // Contacts are dragged from the contacts list and dropped on the team panel.
            var drag = known("TeamPanelDragAndDropBehavior");
            // The first two case labels of the drag-and-drop behavior form the contacts list's
            // Target and the remaining ones the team panel's, so the case order in that source
            // decides which side gets which events.
            Assert.Equal(drag.Take(2), target(Named(View("CtrlContacts"), "TeamPanelDragAndDropBehavior").Single(), "TeamPanelDragAndDropBehavior"));
            XElement teamPanel = Named(View("TeamPanelMain"), "TeamPanel").Single();
            Assert.Equal(drag.Skip(2), target(teamPanel.Descendants().Single(a_e => a_e.Name.LocalName == "TeamPanelDragAndDropBehavior"), "TeamPanelDragAndDropBehavior"));
            // AllowDrop must be the literal string True on the TeamPanel element.
            Assert.Equal("True", (string)teamPanel.Attribute("AllowDrop"));
        }

        [Fact]
        public void The_team_panel_gets_the_teams_of_the_models_team_list()
        {
            // The master view model is created once and kept in a static field, so the model state
            // changed here stays for the other tests that use it.
            var master = MainWindowJoinTests.Master();
            object contactList = typeof(XPComponentContacts).GetField("m_contactList", Private).GetValue(master.Contacts);
            // With no team list yet, one is built through XPTeamList's non-public constructor with
            // the client model, so the team list read below is not null.
            if (((XPContactList)contactList).TeamList == null)
                typeof(XPContactList).GetProperty(nameof(XPContactList.TeamList)).SetValue(contactList, Activator.CreateInstance(typeof(XPTeamList), Private, null, new object[] { master.Model }, null));
            Assert.Equal("{Binding Teams}", (string)Named(View("TeamPanelMain"), "TeamPanel").Single().Attribute("Teams"));
            // Teams is read once, before the team is added, and this same collection must gain the
            // team afterwards.
            var teams = new TeamPanelMainViewModel().Teams;

            // A team the model's list gains.
            var team = Tuple.Create((CLSGroup)null, (ATReadOnlyObservableCollection<XPTeamItem>)null);
            ((ATObservableCollection<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>>)typeof(XPTeamList).GetField("m_teams", Private).GetValue(master.Contacts.TeamList)).Add(team);

            // The team can reach the view model's collection later, so this polls every 50 ms for
            // at most 100 rounds, about 5 seconds, before the final assertion.
            for (int i = 0; i < 100 && !teams.Contains(team); i++)
                Thread.Sleep(50);
            Assert.Contains(team, teams);
        }

        [Fact]
        public void Picking_a_contact_in_the_finder_sends_the_contact_selected_message_for_its_window()
        {
            XDocument finder = View("CtrlContactFinder");
            XElement list = Named(finder, "XListBox").Single();
            // Exactly a KeyBinding then a MouseBinding, in document order; any other count or
            // order fails.
            XElement[] inputs = list.Descendants().Where(a_e => a_e.Name.LocalName == "KeyBinding" || a_e.Name.LocalName == "MouseBinding").ToArray();
            Assert.Equal(new[] { "KeyBinding", "MouseBinding" }, inputs.Select(a_e => a_e.Name.LocalName));
            foreach (XElement input in inputs)
            {
                Assert.Contains("SetContactCommand", (string)input.Attribute("Command"));
                // The command parameter is the Window the list sits in, found by an ancestor
                // binding, and the message must carry that window.
                Assert.Equal("{Binding RelativeSource={RelativeSource AncestorType=Window}}", (string)input.Attribute("CommandParameter"));
            }
            Assert.Equal("{Binding ClearFilterCommand}", (string)Named(finder, "SearchBox").Single().Attribute("CancelCommand"));
            Assert.Equal("{Binding MakeCallCommand}", (string)Named(View("ContactFinderPopup"), "KeyBinding").Single().Attribute("Command"));

            var messages = new List<ContactSelectedMessage>();
            // This test instance is the recipient so that the finally block removes exactly this
            // handler.
            Messenger.Default.Register<ContactSelectedMessage>(this, a_m => messages.Add(a_m));
            try
            {
                // GetUninitializedObject skips the constructor, so the command must work with only
                // SelectedContact and SelectedNumber set.
                var viewModel = (CtrlContactFinderViewModel)FormatterServices.GetUninitializedObject(typeof(CtrlContactFinderViewModel));
                viewModel.SelectedContact = (XPContact)FormatterServices.GetUninitializedObject(typeof(XPContact));
                viewModel.SelectedNumber = (XPCallNumber)FormatterServices.GetUninitializedObject(typeof(XPCallNumber));
                var window = new Window();

                // The window is passed as the command parameter, as the bindings checked above
                // pass the ancestor window.
                viewModel.SetContactCommand.Execute(window);

                // Exactly one message is required, and the checks below want the same instances
                // the view model holds.
                ContactSelectedMessage message = Assert.Single(messages);
                Assert.Same(window, message.Window);
                Assert.Same(viewModel.SelectedContact, message.SelectedContact);
                Assert.Same(viewModel.SelectedNumber, message.SelectedNumber);
            }
            finally
            {
                // Unregistering in finally keeps this handler from collecting messages in later
                // tests that use the default messenger.
                Messenger.Default.Unregister(this);
            }
        }

        [Fact]
        public void The_main_window_holds_the_connection_info_whose_own_visibility_closing_asks_for()
        {
            Assert.Single(Named(View("Principal"), "CtrlConnectionInfo"));
            // Visibility is set by property element syntax, so the element is looked up in the WPF
            // presentation namespace, not the XAML language namespace.
            XElement visibility = View("CtrlConnectionInfo").Root.Element(XName.Get("UserControl.Visibility", "http://schemas.microsoft.com/winfx/2006/xaml/presentation"));
            Assert.Equal("ShowConnectionInfo", (string)visibility.Elements().Single().Attribute("Path"));
        }

        /// <summary>
        /// Each call loads the view afresh from the repository sources, without WPF; a missing file
        /// makes XDocument.Load throw.
        /// </summary>
        private static XDocument View(string a_name) => XDocument.Load(Path.Combine(XamlTypes.RepositoryRoot, "086_CALBERELXPhoneView/src/Views", a_name + ".xaml"));

        /// <summary>
        /// Matching by local name only, so elements of that name in any XML namespace count.
        /// </summary>
        private static IEnumerable<XElement> Named(XDocument a_view, string a_type) => a_view.Descendants().Where(a_e => a_e.Name.LocalName == a_type);

        /// <summary>The resource a {StaticResource Key} names.</summary>
        private static XElement Resource(XDocument a_view, string a_reference)
        {
            // A null reference gives a null key, and FirstOrDefault then returns null;
            // "{StaticResource Foo}" gives the key Foo.
            string key = a_reference == null ? null : Regex.Match(a_reference, @"^\{StaticResource (\w+)\}$").Groups[1].Value;
            // The first element in document order with that x:Key is returned, whatever resource
            // scope it belongs to.
            return a_view.Descendants().FirstOrDefault(a_e => key != null && (string)a_e.Attribute(s_x + "Key") == key);
        }
    }
}
