using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// The controls (022) that look up their default style by their own type find it in the assembly's theme dictionary,
    /// with the parts their code looks up.
    /// </summary>
    public class ControlThemeTests
    {
        [Fact]
        public void Every_control_that_overrides_its_default_style_key_has_a_style_in_the_generic_theme()
        {
            string part = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../022_CALBERELXPhoneControls");
            var overriding = Directory.GetFiles(Path.Combine(part, "src"), "*.cs")
                .SelectMany(a_file => Regex.Matches(File.ReadAllText(a_file), @"DefaultStyleKeyProperty\.OverrideMetadata\s*\(\s*typeof\s*\(\s*(\w+)\s*\)").Cast<Match>())
                .Select(a_match => a_match.Groups[1].Value).Distinct().ToList();
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var keyed = XDocument.Load(Path.Combine(part, "src/Themes/Generic.xaml")).Root.Elements().Where(a_e => a_e.Name.LocalName == "Style")
                .Select(a_e => (string)a_e.Attribute(x + "Key")).ToList();

            Assert.True(overriding.Count > 25);
            Assert.All(overriding, a_type => Assert.Contains("{x:Type local:" + a_type + "}", keyed));

            // WPF finds the dictionary as themes/generic.baml among the assembly's resources.
            using (var resources = new ResourceReader(Assembly.Load("CALBEREL.XPhone.Controls").GetManifestResourceStream("CALBEREL.XPhone.Controls.g.resources")))
                Assert.Contains("themes/generic.baml", resources.Cast<DictionaryEntry>().Select(a_e => (string)a_e.Key));
        }

        [Fact]
        public void Every_name_a_control_looks_up_in_its_template_stands_there_and_the_window_caption_sends_the_window_commands()
        {
            string part = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../022_CALBERELXPhoneControls");
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            XElement theme = XDocument.Load(Path.Combine(part, "src/Themes/Generic.xaml")).Root;
            var styles = theme.Elements().Where(a_e => a_e.Name.LocalName == "Style").ToDictionary(a_e => Regex.Match((string)a_e.Attribute(x + "Key"), @"local:(\w+)").Groups[1].Value);
            // The names in a style, with those of the shared templates it takes.
            Func<string, string[]> names = a_type => styles[a_type].Descendants().Attributes()
                .Select(a_a => Regex.Match(a_a.Value, @"^\{StaticResource (\w+)\}$").Groups[1].Value).Where(a_k => a_k != "")
                .SelectMany(a_k => theme.Elements().Where(a_r => (string)a_r.Attribute(x + "Key") == a_k)).Concat(new[] { styles[a_type] })
                .SelectMany(a_e => a_e.DescendantsAndSelf()).Select(a_e => (string)a_e.Attribute(x + "Name")).Where(a_n => a_n != null).ToArray();
            // Lookups in another control's template (the control handed to FindName): that control's style holds the name;
            // a WPF menu item's template is WPF's own.
            var others = new Dictionary<string, string> { ["forwardingSelector"] = "ForwardingSelector", ["toggleButton"] = "XToggleButton", ["mi"] = null, ["a_menuItem"] = null };

            int found = 0;
            foreach (string file in Directory.GetFiles(Path.Combine(part, "src"), "*.cs"))
            {
                string code = File.ReadAllText(file);
                // The control a file belongs to: a styled class it declares, else the styled control its name begins with.
                var owners = Regex.Matches(code, @"class (\w+)").Cast<Match>().Select(a_m => a_m.Groups[1].Value).Where(styles.ContainsKey).ToList();
                if (owners.Count == 0)
                    owners = styles.Keys.Where(a_t => Path.GetFileName(file).StartsWith(a_t)).OrderByDescending(a_t => a_t.Length).Take(1).ToList();
                if (owners.Count == 0)
                    continue;
                foreach (Match lookup in Regex.Matches(code, @"GetTemplateChild\(\s*""(\w+)""\s*\)|Template\??\.FindName\(\s*""(\w+)""\s*,\s*([\w.]+)\s*\)"))
                {
                    string name = lookup.Groups[1].Success ? lookup.Groups[1].Value : lookup.Groups[2].Value;
                    if (others.TryGetValue(lookup.Groups[3].Value, out string other))
                    {
                        if (other != null)
                            Assert.Contains(name, names(other));
                        continue;
                    }
                    Assert.True(owners.Any(a_t => names(a_t).Contains(name)), Path.GetFileName(file) + ": " + name);
                    found++;
                }
            }
            Assert.True(found > 50);

            // The caption sends each of the window's commands; maximizing with a false parameter (XWindow asks the caption's Tag).
            var commands = Regex.Matches(File.ReadAllText(Path.Combine(part, "src/XWindow.xaml.cs")), @"public static readonly RoutedCommand (\w+);").Cast<Match>().Select(a_m => a_m.Groups[1].Value).ToList();
            var buttons = styles["WindowCaption"].Descendants().Where(a_e => a_e.Attribute("Command") != null).ToList();
            Assert.Equal(3, commands.Count);
            Assert.All(commands, a_c => Assert.Contains(buttons, a_b => (string)a_b.Attribute("Command") == "{x:Static local:XWindow." + a_c + "}"));
            XElement maximize = buttons.Single(a_b => ((string)a_b.Attribute("Command")).Contains("MaximizeCommand"));
            Assert.Equal("False", maximize.Descendants().Single(a_e => a_e.Name.LocalName == "Boolean").Value);
        }
    }
}
