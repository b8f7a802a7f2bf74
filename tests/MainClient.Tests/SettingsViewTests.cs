/*
 * Checks the settings dialog's views against their view models and code-behind files. One test
 * builds the voicemail greeting editor's view model without its constructor and feeds it a server
 * key list through private methods. It then uses Evaluate to resolve the Text and IsEnabled
 * bindings of the first ten keypad boxes against that object. The other test scans every
 * code-behind file for converter lookups by key and checks that the matching view declares that
 * key with a type implementing the interface the code casts to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CALBEREL.Atlas.UMS;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// The settings dialog's views (016) against the code that fills and reads them.
    /// </summary>
    public class SettingsViewTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly XNamespace s_xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// The settings views' folder in the repository, used both for the XAML files and for their
        /// .xaml.cs code-behind files.
        /// </summary>
        private static string Views => Path.Combine(XamlTypes.RepositoryRoot, "016_CALBERELXPhone", "src", "Views");

        [Fact]
        public void The_greeting_editors_keypad_box_of_a_key_shows_and_edits_the_number_the_server_gives_that_key()
        {
            // The true argument makes GetType throw when the type cannot be loaded, rather than
            // return null.
            Type type = Type.GetType("CALBEREL.XPhone.ViewModels.VoicemailGreetingEditorViewModel, CALBEREL.XPhone", true);
            object viewModel = FormatterServices.GetUninitializedObject(type);
            // ResetExtendedKeys runs on the constructor-less object before CheckDtmfKeyLists takes
            // the server's key list.
            type.GetMethod("ResetExtendedKeys", Private).Invoke(viewModel, null);
            // The central announcement's key 3 transfers to a number of the user's own choice.
            var keys = new List<UMSDtmfKey> { new UMSDtmfKey("3", "transfer", true) { Destination = "0301" } };
            type.GetMethod("CheckDtmfKeyLists", Private).Invoke(viewModel, new object[] { keys, true });

            // The keypad boxes are the text boxes whose edits mark the greeting unsaved: keys 0-9 first.
            var boxes = XDocument.Load(Path.Combine(Views, "VoicemailGreetingEditor.xaml")).Descendants()
                .Where(a_e => a_e.Name.LocalName == "XTextBox" && (string)a_e.Attribute("TextChanged") == "TextBoxBase_OnTextChanged").Take(10).ToList();
            // Fewer than ten matching boxes fails the test, Take(10) ignores any after the tenth,
            // and a box's index is its key digit.
            Assert.Equal(10, boxes.Count);
            for (int key = 0; key < 10; key++)
            {
                // Only key 3 has a destination, so every other box must read an empty string and
                // be disabled.
                Assert.Equal(key == 3 ? "0301" : "", Evaluate(viewModel, (string)boxes[key].Attribute("Text")));
                Assert.Equal(key == 3, Evaluate(viewModel, (string)boxes[key].Attribute("IsEnabled")));
            }
        }

        [Fact]
        public void Each_converter_a_settings_page_looks_up_is_declared_on_that_page_with_the_interface_its_code_casts_to()
        {
            // Group 1 is the key and group 2 the interface, with any namespace prefix dropped:
            // TryFindResource("K") as System.Windows.Data.IValueConverter gives K and
            // IValueConverter.
            var lookup = new Regex(@"TryFindResource\(""(\w+)""\)\s+(?:is|as)\s+(?:[\w.]+\.)?(I\w*ValueConverter)\b");
            var found = new List<string>();
            using (var types = XamlTypes.Load())
            {
                foreach (string codeBehind in Directory.GetFiles(Views, "*.xaml.cs"))
                {
                    XDocument view = null;
                    foreach (Match match in lookup.Matches(File.ReadAllText(codeBehind)))
                    {
                        // The view is the code-behind path without ".cs", loaded only once a
                        // lookup is found.
                        view = view ?? XDocument.Load(codeBehind.Substring(0, codeBehind.Length - 3));
                        string key = match.Groups[1].Value;
                        XElement resource = view.Descendants().FirstOrDefault(a_e => (string)a_e.Attribute(s_xaml + "Key") == key);
                        Assert.True(resource != null, Path.GetFileName(codeBehind) + " looks up " + key + ", which its view does not declare");
                        // The element namespace is a clr-namespace mapping, and the text before
                        // the first ';' is the CLR namespace, which drops any assembly part.
                        string clrNamespace = resource.Name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0];
                        Type converter = types.Find(clrNamespace, resource.Name.LocalName);
                        // The interface is compared by simple name with every interface the
                        // converter type implements.
                        Assert.Contains(match.Groups[2].Value, converter.GetInterfaces().Select(a_i => a_i.Name));
                        found.Add(key);
                    }
                }
            }
            // These two keys must be among those found, so the scan cannot pass by matching
            // nothing.
            Assert.Contains("AupAgentStateActionToStringConverter", found);
            Assert.Contains("MailForwardingSourceToStringConverter", found);
        }

        /// <summary>The value of a binding's property path on its source.</summary>
        private static object Evaluate(object a_source, string a_binding)
        {
            // "{Binding Keys.Item, Mode=OneWay}" gives the path Keys.Item, so only plain dotted
            // property paths are handled.
            string path = a_binding.Substring("{Binding ".Length).TrimEnd('}').Split(',')[0].Trim();
            // Each segment is read as a public property of the current object; a name that matches
            // no property makes GetProperty return null and the call then throws.
            return path.Split('.').Aggregate(a_source, (a_o, a_name) => a_o.GetType().GetProperty(a_name).GetValue(a_o));
        }
    }
}
