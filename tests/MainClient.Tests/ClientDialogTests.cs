/*
 * Checks that dialog views reach their view models. Each test reads a view's XAML from the
 * repository and then exercises the view-model types directly. This covers a binding path walked
 * by reflection, the DataContext type and login button bindings, and a command's CanExecute
 * refreshing after input.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Xml.Linq;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.ViewModels;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// The client's dialogs (086 views) reach their view models: read from the XAML, run through the view-model types.
    /// </summary>
    public class ClientDialogTests
    {
        /// <summary>
        /// Used to read x:Name attributes.
        /// </summary>
        private static readonly XNamespace s_xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// The views are loaded from the source tree, not from the built assembly.
        /// </summary>
        private static XElement View(string a_name) => XDocument.Load(Path.Combine(XamlTypes.RepositoryRoot, "086_CALBERELXPhoneView/src/Views", a_name + ".xaml")).Root;

        [Fact]
        public void A_number_typed_for_a_forwarding_reaches_the_models_forwarding()
        {
            // The path the option's edit box binds its text to.
            XElement box = View("ForwardingConfiguration").Descendants().Single(a_e => a_e.Name.LocalName == "XComboBox");
            // Takes the dotted path after "{Binding ", so "{Binding A.B, Mode=TwoWay}" gives ["A",
            // "B"].
            string[] path = Regex.Match((string)box.Attribute("Text"), @"^\{Binding ([\w.]+)").Groups[1].Value.Split('.');

            // XPForwarding is created through its non-public constructor taking true.
            var forwarding = (XPForwarding)Activator.CreateInstance(typeof(XPForwarding), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { true }, null);
            object target = new ForwardingConfigurationOption { ForwardingType = new ForwardingConfigurationType(forwarding) };
            // Walks every segment but the last through property getters, then sets the last one,
            // as the binding would.
            foreach (string name in path.Take(path.Length - 1))
                target = target.GetType().GetProperty(name).GetValue(target);
            target.GetType().GetProperty(path.Last()).SetValue(target, "0891234");

            Assert.Equal("0891234", forwarding.ForwardNumber.CallNumber.CallNumber);
        }

        [Fact]
        public void The_acd_login_dialog_creates_its_view_model_and_its_login_button_sends_the_window()
        {
            XElement view = View("AcdLogin");
            // The window's DataContext element must hold exactly one child, the view-model element
            // XAML creates.
            XElement viewModel = view.Elements().Single(a_e => a_e.Name.LocalName == "XWindow.DataContext").Elements().Single();
            Type type = typeof(AcdLoginViewModel);
            // The XML namespace must map to the type's CLR namespace and assembly, or XAML would
            // not resolve the element to that type.
            Assert.Equal("clr-namespace:" + type.Namespace + ";assembly=" + type.Assembly.GetName().Name, viewModel.Name.NamespaceName);
            Assert.Equal(type.Name, viewModel.Name.LocalName);
            // XAML can only create the view model if it has a public parameterless constructor.
            Assert.NotNull(type.GetConstructor(Type.EmptyTypes));

            // LoginCommand closes the window it is handed, with the agent name in its Tag (TeamPanel.SearchAndCommandToolbars.xaml.cs).
            XElement login = view.Descendants().Single(a_e => (string)a_e.Attribute(s_xaml + "Name") == "LoginButton");
            Assert.Equal("{Binding LoginCommand}", (string)login.Attribute("Command"));
            Assert.Equal("{Binding RelativeSource={RelativeSource AncestorType=Window}}", (string)login.Attribute("CommandParameter"));
        }

        [Fact]
        public void The_group_creators_create_button_enables_once_a_name_is_typed()
        {
            // The button asks its command again when WPF re-queries the commands after input (the stand-in's CommandManager).
            var viewModel = (GroupCreatorViewModel)FormatterServices.GetUninitializedObject(typeof(GroupCreatorViewModel));
            ICommand create = viewModel.CreateGroupCommand;
            bool enabled = create.CanExecute(null);
            // Re-reads CanExecute on every CanExecuteChanged, so enabled tracks what a bound
            // button would show.
            create.CanExecuteChanged += (a_sender, a_e) => enabled = create.CanExecute(null);
            Assert.False(enabled);

            viewModel.NewGroupName = "Team";
            // The assertion that follows relies on the handler having run by the time this call
            // returns.
            CommandManager.InvalidateRequerySuggested();

            Assert.True(enabled);
        }
    }
}
