using System;
using System.Collections;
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
    /// The controls (022) that look up their default style by their own type find it in the assembly's theme dictionary.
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
    }
}
