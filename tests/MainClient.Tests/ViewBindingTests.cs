/*
 * Resolves every `{Binding}` path in the client's XAML views against the CLR type of its data
 * context, reading types through a MetadataLoadContext so no WPF runtime is needed. The test
 * gathers the XAML files of each listed part, checks each one with a new XamlBindingChecker that
 * shares one XamlTypes, and asserts that no failure lines came back. XamlTypes finds the
 * repository root, loads the built and framework reference assemblies, and looks types up by
 * namespace and name. Each checker walks its document twice: the first walk records which item
 * types keyed templates, styles and selectors are used with, and the second uses them and reports
 * unresolved paths, two-way bindings without a path and bindings with no known data context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// WPF does not run here, and a binding whose path its data context lacks fails silently at run time. Every
    /// <c>{Binding}</c> path of the main client's views is resolved here on the type of its data context, read from the
    /// built assemblies (a metadata-only load, so WPF-typed members resolve too).
    /// </summary>
    public class ViewBindingTests
    {
        /// <summary>The parts whose XAML the main client shows.</summary>
        private static readonly string[] s_viewParts = { "016_CALBERELXPhone", "022_CALBERELXPhoneControls", "051_CALBERELDashboardClient", "070_CALBERELAtlasConnection", "086_CALBERELXPhoneView", "102_CALBERELGUIWindows" };

        [Fact]
        public void Every_binding_path_of_the_client_views_resolves_on_its_data_contexts_type()
        {
            // The XamlTypes is disposed only after every file is checked, because the checkers
            // hold Type objects that belong to its load context.
            using (var types = XamlTypes.Load())
            {
                var failures = new List<string>();
                // Files are sorted by full path so the failure lines come out in a stable order;
                // each listed part must have a src folder, or Directory.GetFiles throws before any
                // check runs.
                foreach (string file in s_viewParts.SelectMany(a_part => Directory.GetFiles(Path.Combine(XamlTypes.RepositoryRoot, a_part, "src"), "*.xaml", SearchOption.AllDirectories)).OrderBy(a_f => a_f))
                    failures.AddRange(new XamlBindingChecker(types, file).Check());
                // The message joins every failure on its own line, each as "file.xaml:line: text",
                // so one run shows all broken bindings at once.
                Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
            }
        }
    }

    /// <summary>The built assemblies of the test's folder and the framework's reference assemblies, loaded for reading.</summary>
    internal sealed class XamlTypes : IDisposable
    {
        /// <summary>
        /// Owns every assembly in m_assemblies; the Type objects handed out stay usable only while
        /// it is undisposed.
        /// </summary>
        private readonly MetadataLoadContext m_context;
        /// <summary>
        /// Search order for Find: the built assemblies first, then the three WPF assemblies, then
        /// the core assembly, and the first match wins.
        /// </summary>
        private readonly List<Assembly> m_assemblies;

        private XamlTypes(MetadataLoadContext a_context, List<Assembly> a_assemblies)
        {
            m_context = a_context;
            m_assemblies = a_assemblies;
        }

        /// <summary>
        /// Walks up from the test's output folder until it finds the folder that holds the solution
        /// file, which the view parts and the sources are read relative to.
        /// </summary>
        public static string RepositoryRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "Client.slnx")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return dir;
            }
        }

        public static XamlTypes Load()
        {
            // A text file in the output folder holds the path of the framework reference assembly
            // folder; Trim drops a trailing newline.
            string referenceDir = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReferenceAssemblies.txt")).Trim();
            // The Facades subfolder is read too and must exist, since Directory.GetFiles throws on
            // a missing folder.
            var framework = Directory.GetFiles(referenceDir, "*.dll").Concat(Directory.GetFiles(Path.Combine(referenceDir, "Facades"), "*.dll")).ToList();
            var names = new HashSet<string>(framework.Select(Path.GetFileName), StringComparer.OrdinalIgnoreCase);
            // Built DLLs whose file name matches a reference assembly (case-insensitively) are
            // left out, so framework types are defined only by the reference assemblies.
            var built = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll").Where(a_f => !names.Contains(Path.GetFileName(a_f))).ToList();
            // The resolver sees the framework and built files together; "mscorlib" names the core
            // assembly that defines System.Object and the other primitive types.
            var context = new MetadataLoadContext(new PathAssemblyResolver(framework.Concat(built)), "mscorlib");
            var assemblies = new List<Assembly>();
            foreach (string file in built)
            {
                // Files that are not .NET assemblies, such as native DLLs, throw
                // BadImageFormatException and are skipped.
                try { assemblies.Add(context.LoadFromAssemblyPath(file)); }
                catch (BadImageFormatException) { }
            }
            // The WPF assemblies are loaded by name through the resolver, because their copies in
            // the output folder, if any, were filtered out with the other framework files.
            assemblies.Add(context.LoadFromAssemblyName("PresentationFramework"));
            assemblies.Add(context.LoadFromAssemblyName("PresentationCore"));
            assemblies.Add(context.LoadFromAssemblyName("WindowsBase"));
            // Adding the core assembly lets clr-namespace:System types such as String be found by
            // Find.
            assemblies.Add(context.CoreAssembly);
            return new XamlTypes(context, assemblies);
        }

        /// <summary>
        /// Returns the first type with this namespace-qualified name across m_assemblies, or null;
        /// nested types are not found, since the name is joined with "." rather than "+".
        /// </summary>
        public Type Find(string a_namespace, string a_name)
        {
            foreach (Assembly assembly in m_assemblies)
            {
                Type type = assembly.GetType(a_namespace + "." + a_name, false);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>The WPF type of a name in the default XAML namespace (TextBlock, ListBox, ...).</summary>
        public Type FindPresentation(string a_name)
        {
            // Namespaces are tried in this order and the first match wins, so "Button" comes from
            // System.Windows.Controls even if another listed namespace had one.
            foreach (string ns in new[] { "System.Windows.Controls", "System.Windows", "System.Windows.Controls.Primitives", "System.Windows.Documents", "System.Windows.Shapes", "System.Windows.Data", "System.Windows.Media", "System.Windows.Shell", "System.Windows.Input" })
            {
                Type type = Find(ns, a_name);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>
        /// After this, Type objects read from the context must no longer be used.
        /// </summary>
        public void Dispose() => m_context.Dispose();
    }

    /// <summary>
    /// Walks one XAML file and resolves each binding path on the type of its data context: the view model that the view
    /// creates (<c>&lt;X.DataContext&gt;</c>) or that its code sets (<c>d:DataContext="{d:DesignInstance ...}"</c>), a
    /// <c>DataContext="{Binding ...}"</c> of an element, a template's <c>DataType</c>, and a list's item type (of its items, of
    /// the keyed CollectionViewSource it shows, or of its selected item) for its item template, its <c>DisplayMemberPath</c>,
    /// and the keyed templates its template selector or <c>ItemTemplate</c> names.
    /// Bindings to other elements or to a relative source are left out.
    /// </summary>
    internal sealed class XamlBindingChecker
    {
        /// <summary>
        /// The three XML namespaces that matter: WPF elements, XAML language attributes (x:Key,
        /// x:Class) and designer attributes (d:DataContext).
        /// </summary>
        private static readonly XNamespace s_presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace s_xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly XNamespace s_design = "http://schemas.microsoft.com/expression/blend/2008";
        /// <summary>The WPF properties that bind two-way by default, by the type that registers them.</summary>
        private static readonly Dictionary<string, string[]> s_twoWayDefaults = new Dictionary<string, string[]>
        {
            ["System.Windows.Controls.TextBox"] = new[] { "Text" },
            ["System.Windows.Controls.Primitives.ToggleButton"] = new[] { "IsChecked" },
            ["System.Windows.Controls.MenuItem"] = new[] { "IsChecked" },
            ["System.Windows.Controls.Primitives.Selector"] = new[] { "SelectedItem", "SelectedIndex", "SelectedValue" },
            ["System.Windows.Controls.ListBoxItem"] = new[] { "IsSelected" },
            ["System.Windows.Controls.TabItem"] = new[] { "IsSelected" },
            ["System.Windows.Controls.TreeViewItem"] = new[] { "IsSelected", "IsExpanded" },
            ["System.Windows.Controls.Expander"] = new[] { "IsExpanded" },
            ["System.Windows.Controls.Primitives.Popup"] = new[] { "IsOpen" },
            ["System.Windows.Controls.ContextMenu"] = new[] { "IsOpen" },
            ["System.Windows.Controls.ToolTip"] = new[] { "IsOpen" },
            ["System.Windows.Controls.ComboBox"] = new[] { "IsDropDownOpen" },
            ["System.Windows.Controls.Primitives.RangeBase"] = new[] { "Value" },
        };
        /// <summary>The project's own dependency properties registered BindsTwoWayByDefault ("Owner.Property"), read from its sources.</summary>
        private static readonly HashSet<string> s_customTwoWayDefaults = new HashSet<string>(
            Directory.GetFiles(XamlTypes.RepositoryRoot, "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText).Where(a_text => a_text.Contains("BindsTwoWayByDefault"))
                .SelectMany(a_text => Regex.Matches(a_text, @"Register(?:Attached)?\(\s*(?:nameof\((\w+)\)|""(\w+)"")\s*,\s*typeof\([^;]*?\)\s*,\s*typeof\((\w+)\)[^;]*?BindsTwoWayByDefault").Cast<Match>())
                .Select(a_match => a_match.Groups[3].Value + "." + a_match.Groups[1].Value + a_match.Groups[2].Value));

        /// <summary>
        /// Shared across files; the checker only reads types through it.
        /// </summary>
        private readonly XamlTypes m_types;
        private readonly string m_file;
        private readonly XDocument m_document;
        /// <summary>
        /// Check hands this list out directly, so its contents are those of the second walk.
        /// </summary>
        private readonly List<string> m_failures = new List<string>();
        /// <summary>The item types that each keyed template or selector is used with.</summary>
        private readonly Dictionary<string, List<Type>> m_keyContexts = new Dictionary<string, List<Type>>();
        /// <summary>
        /// The data context type worked out for each visited element, null where unknown. It is not
        /// cleared between walks, so in the second walk an element can read the context of a
        /// CollectionViewSource or ancestor recorded earlier, including one that comes later in the
        /// document.
        /// </summary>
        private readonly Dictionary<XElement, Type> m_contexts = new Dictionary<XElement, Type>();

        public XamlBindingChecker(XamlTypes a_types, string a_file)
        {
            m_types = a_types;
            m_file = a_file;
            // Line info is kept so Fail can cast elements to IXmlLineInfo and report line numbers;
            // without it every LineNumber would be 0.
            m_document = XDocument.Load(a_file, LoadOptions.SetLineInfo);
        }

        public IEnumerable<string> Check()
        {
            // Two rounds: the first notes which item types the keyed templates and selectors get, the second checks them.
            Walk(m_document.Root, null, false);
            // First-walk failures are dropped: a keyed template that appears before the list that
            // uses it had no item type yet, and would be reported wrongly.
            m_failures.Clear();
            Walk(m_document.Root, null, true);
            return m_failures;
        }

        /// <summary>
        /// a_context is the data context type inherited from the parent, or null when unknown;
        /// a_report is false in the first walk, so Fail records nothing there.
        /// </summary>
        private void Walk(XElement a_element, Type a_context, bool a_report)
        {
            // A keyed template or style takes the item type it is used with; any other resource has no data context of its own.
            Type context = a_context;
            bool isTemplate = a_element.Name.LocalName == "DataTemplate" || a_element.Name.LocalName == "HierarchicalDataTemplate";
            bool isTemplateOrStyle = isTemplate || a_element.Name.LocalName == "ControlTemplate" || a_element.Name.LocalName == "Style" || a_element.Name.LocalName == "ItemsPanelTemplate";
            // A keyed template or style takes the first item type noted for its key; in the first
            // walk a template placed before its user still gets null here.
            if (isTemplateOrStyle && IsKeyedResource(a_element))
                context = KeyContext((string)a_element.Attribute(s_xaml + "Key"));
            else if (a_element.Parent != null && a_element.Parent.Name.LocalName.EndsWith(".Resources") && a_element.Name.LocalName != "CollectionViewSource")
                context = null;
            // An explicit DataType wins when it resolves, and otherwise the inherited or keyed
            // context stays.
            if (isTemplate && a_element.Attribute("DataType") != null)
                context = TypeOfMarkup((string)a_element.Attribute("DataType")) ?? context;

            // The element's own data context.
            XAttribute designContext = a_element.Attribute(s_design + "DataContext");
            // An unresolvable d:DataContext leaves the element with no context (null), so its
            // bindings are reported as having no known data context.
            if (designContext != null)
                context = TypeOfMarkup(designContext.Value) ?? Fail(a_element, "unknown design data context " + designContext.Value, a_report);
            // A property element such as
            // `<UserControl.DataContext><vm:Main/></UserControl.DataContext>` makes the created
            // object's type the context.
            XElement dataContextElement = a_element.Elements().FirstOrDefault(a_e => a_e.Name.LocalName == a_element.Name.LocalName + ".DataContext");
            if (dataContextElement != null && dataContextElement.Elements().Any())
                context = TypeOfElement(dataContextElement.Elements().First()) ?? context;
            XAttribute dataContextBinding = a_element.Attribute("DataContext");
            // A bound DataContext is resolved on the parent's context (a_context), not on the
            // context being replaced, and its result type becomes the new context.
            if (dataContextBinding != null && IsBinding(dataContextBinding.Value))
                context = CheckBinding(a_element, dataContextBinding, a_context, a_report);

            // Stored before the attributes are checked, so a RelativeSource Self binding on this
            // same element can already read it.
            m_contexts[a_element] = context;
            foreach (XAttribute attribute in a_element.Attributes())
            {
                // Only unprefixed attributes are checked, and the DataContext attribute is skipped
                // because it was checked above with the parent's context.
                if (attribute != dataContextBinding && attribute.Name.Namespace == XNamespace.None && IsBinding(attribute.Value))
                    CheckBinding(a_element, attribute, context, a_report);
            }
            // A `<Binding>` element takes the context of the property element that holds it.
            if (a_element.Name.LocalName == "Binding" && a_element.Name.Namespace == s_presentation)
                CheckBindingElement(a_element, context, a_report);

            // A list's items: its item template, DisplayMemberPath and the keyed templates it names.
            Type itemType = ItemType(a_element, context);
            // Only elements whose ItemsSource resolves to an item type reach this;
            // DisplayMemberPath and SelectedValuePath are paths on each item, not on the list's
            // context.
            if (itemType != null)
            {
                foreach (string path in new[] { "DisplayMemberPath", "SelectedValuePath" }.Select(a_n => (string)a_element.Attribute(a_n)).Where(a_p => !string.IsNullOrEmpty(a_p)))
                    Resolve(a_element, itemType, path, a_report);
                // Each keyed resource named by these attributes records the item type, for its
                // check in the second walk.
                foreach (string name in new[] { "ItemTemplate", "ItemTemplateSelector", "ItemContainerStyle", "ItemContainerStyleSelector" })
                    NoteKeyContext(StaticResourceKey((string)a_element.Attribute(name)), itemType);
            }
            // A ContentTemplate key records the type of the bound Content, when it can be found.
            NoteKeyContext(StaticResourceKey((string)a_element.Attribute("ContentTemplate")), ContentType(a_element, context));

            foreach (XElement child in a_element.Elements())
            {
                // The DataContext property element is skipped: its child is the context object
                // itself and was used above.
                if (child == dataContextElement)
                    continue;
                string local = child.Name.LocalName;
                // A ListView's View (GridView columns) binds each row's item.
                bool itemsProperty = local.EndsWith(".ItemTemplate") || local.EndsWith(".ItemContainerStyle") || local.EndsWith(".View");
                // A property element such as ListBox.ItemTemplate binds each item, so it gets the
                // item type, which is null when no item type could be found.
                Type childContext = itemsProperty ? itemType : context;
                // A ContentTemplate property element binds the content, so it gets the Content's
                // type instead.
                if (local.EndsWith(".ContentTemplate"))
                    childContext = ContentType(a_element, context);
                Walk(child, childContext, a_report);
            }
        }

        private static bool IsKeyedResource(XElement a_element) => a_element.Attribute(s_xaml + "Key") != null;

        /// <summary>
        /// Only the first noted type is used, so a template used with several item types is checked
        /// against the first one.
        /// </summary>
        private Type KeyContext(string a_key) => a_key != null && m_keyContexts.TryGetValue(a_key, out List<Type> types) ? types[0] : null;

        /// <summary>A keyed selector hands its item types on to the templates and styles it names.</summary>
        private void NoteKeyContext(string a_key, Type a_type)
        {
            // The `Contains` check below also stops the recursion when resources name each other
            // in a cycle.
            if (a_key == null || a_type == null)
                return;
            if (!m_keyContexts.TryGetValue(a_key, out List<Type> types))
                m_keyContexts[a_key] = types = new List<Type>();
            if (types.Contains(a_type))
                return;
            types.Add(a_type);
            // The first element anywhere in the document with this x:Key is taken as the resource.
            XElement resource = m_document.Descendants().FirstOrDefault(a_e => (string)a_e.Attribute(s_xaml + "Key") == a_key);
            // Templates and styles are checked in the walk; any other keyed object, such as a
            // template selector, passes the type on to every resource its attributes name, e.g.
            // `Selector.TemplateA="{StaticResource A}"` gives A the same item type.
            if (resource != null && !(resource.Name.Namespace == s_presentation && (resource.Name.LocalName.EndsWith("Template") || resource.Name.LocalName == "Style")))
            {
                foreach (XAttribute attribute in resource.Attributes())
                    NoteKeyContext(StaticResourceKey(attribute.Value), a_type);
            }
        }

        /// <summary>
        /// "{StaticResource RowTemplate}" gives "RowTemplate"; DynamicResource is treated the same,
        /// and any other value gives null.
        /// </summary>
        private static string StaticResourceKey(string a_value)
        {
            if (a_value == null || !a_value.StartsWith("{StaticResource ") && !a_value.StartsWith("{DynamicResource "))
                return null;
            return a_value.Substring(a_value.IndexOf(' ') + 1).TrimEnd('}').Trim();
        }

        private Type ItemType(XElement a_element, Type a_context)
        {
            XAttribute source = a_element.Attribute("ItemsSource");
            // Lists without a bound ItemsSource, or without a known context, get no item type, and
            // their item templates stay unchecked.
            if (source == null || !IsBinding(source.Value) || a_context == null)
                return null;
            Dictionary<string, string> binding = ParseMarkup(source.Value);
            // `ItemsSource="{Binding Source={StaticResource View}}"` names a CollectionViewSource:
            // its items are the element type of its own Source binding path, resolved on the
            // context recorded for that resource element.
            if (binding.TryGetValue("Source", out string sourceKey) && !binding.ContainsKey("Path"))
            {
                // A view of the keyed CollectionViewSource: the items of its Source.
                XElement view = m_document.Descendants().FirstOrDefault(a_e => a_e.Name.LocalName == "CollectionViewSource" && (string)a_e.Attribute(s_xaml + "Key") == StaticResourceKey(sourceKey));
                // If that resource was never walked (no entry in m_contexts) or has no known
                // context, the list gets no item type.
                return view == null || !IsBinding((string)view.Attribute("Source")) || !m_contexts.TryGetValue(view, out Type viewContext) || viewContext == null
                    ? null : ElementType(ResolveQuiet(viewContext, ParseMarkup((string)view.Attribute("Source")).TryGetValue("Path", out string viewPath) ? viewPath : ""));
            }
            // ElementName, RelativeSource and Source bindings have no item type this checker can
            // find.
            if (binding.Keys.Any(a_k => a_k == "ElementName" || a_k == "RelativeSource" || a_k == "Source"))
                return null;
            // For `{Binding Orders}` on a context whose Orders is `List<Order>`, the item type is
            // Order; a non-generic collection gives null.
            Type itemType = ElementType(ResolveQuiet(a_context, binding.TryGetValue("Path", out string path) ? path : ""));
            // A collection view names no item type: the selected item, one of the items, does.
            XAttribute selected = a_element.Attribute("SelectedItem");
            // When the items type gives nothing, the type of the bound SelectedItem path stands
            // in, since it is one of the items.
            return itemType ?? (IsBinding(selected?.Value) && ParseMarkup(selected.Value).TryGetValue("Path", out string selectedPath) ? ResolveQuiet(a_context, selectedPath) : null);
        }

        private Type ContentType(XElement a_element, Type a_context)
        {
            XAttribute content = a_element.Attribute("Content");
            // For `Content="{TemplateBinding Header}"` the content type is the Header property's
            // type on the nearest enclosing ControlTemplate's TargetType.
            if (content != null && content.Value.StartsWith("{TemplateBinding "))
            {
                // The templated control's property, on the control template's target type.
                XElement template = a_element.Ancestors().FirstOrDefault(a_e => a_e.Name == s_presentation + "ControlTemplate" && a_e.Attribute("TargetType") != null);
                Type target = template == null ? null : TypeOfMarkup((string)template.Attribute("TargetType"));
                return target == null ? null : FindProperty(target, ParseMarkup(content.Value)["Path"])?.PropertyType;
            }
            // A Content bound through ElementName, RelativeSource or Source, or not bound at all,
            // gives no content type.
            if (content == null || !IsBinding(content.Value) || a_context == null)
                return null;
            Dictionary<string, string> binding = ParseMarkup(content.Value);
            return binding.Keys.Any(a_k => a_k == "ElementName" || a_k == "RelativeSource" || a_k == "Source") ? null : ResolveQuiet(a_context, binding.TryGetValue("Path", out string path) ? path : "");
        }

        /// <summary>
        /// Returns T of the first `IEnumerable&lt;T&gt;` among the type itself, its interfaces and
        /// its base types, or null; a string gives Char. Names are compared by FullName because the
        /// types come from the load context and are not equal to the runtime's own typeof.
        /// </summary>
        private Type ElementType(Type a_type)
        {
            if (a_type == null)
                return null;
            foreach (Type candidate in new[] { a_type }.Concat(a_type.GetInterfaces()).Concat(BaseTypes(a_type)))
            {
                if (candidate.IsGenericType && candidate.GetGenericTypeDefinition().FullName == "System.Collections.Generic.IEnumerable`1")
                    return candidate.GetGenericArguments()[0];
            }
            return null;
        }

        private static IEnumerable<Type> BaseTypes(Type a_type)
        {
            for (Type type = a_type.BaseType; type != null; type = type.BaseType)
                yield return type;
        }

        /// <summary>
        /// Accepts "{Binding}", "{Binding Path}" and "{Binding, ...}" but not other extensions
        /// whose name starts with Binding, nor MultiBinding; null gives false.
        /// </summary>
        private static bool IsBinding(string a_value) => a_value != null && (a_value.StartsWith("{Binding}") || a_value.StartsWith("{Binding ") || a_value.StartsWith("{Binding,"));

        /// <summary>
        /// For an attribute binding the target property is the attribute's name on the element's
        /// own class.
        /// </summary>
        private Type CheckBinding(XElement a_element, XAttribute a_attribute, Type a_context, bool a_report)
        {
            Dictionary<string, string> binding = ParseMarkup(a_attribute.Value);
            CheckTwoWayWithoutPath(a_element, binding, ElementClass(a_element), a_attribute.Name.LocalName, "", a_report);
            return CheckBinding(a_element, binding, a_context, a_report);
        }

        /// <summary>
        /// The `&lt;Binding&gt;` element's unprefixed attributes become the argument dictionary, so
        /// its path comes only from a Path attribute.
        /// </summary>
        private void CheckBindingElement(XElement a_element, Type a_context, bool a_report)
        {
            var binding = a_element.Attributes().Where(a_a => a_a.Name.Namespace == XNamespace.None).ToDictionary(a_a => a_a.Name.LocalName, a_a => a_a.Value);
            // The target property: the property element holding the binding, or holding its MultiBinding (whose Mode its children don't take).
            bool multiBindingChild = a_element.Parent.Name.LocalName == "MultiBinding";
            XElement property = multiBindingChild ? a_element.Parent.Parent : a_element.Parent;
            // The two-way check runs only when the binding sits in a property element such as
            // TextBox.Text: the property name is the part after the last dot, and its owner is the
            // property element's parent.
            if (property.Name.LocalName.Contains("."))
                CheckTwoWayWithoutPath(a_element, binding, ElementClass(property.Parent), property.Name.LocalName.Substring(property.Name.LocalName.LastIndexOf('.') + 1), multiBindingChild ? " (MultiBinding child)" : "", a_report);
            CheckBinding(a_element, binding, a_context, a_report);
        }

        /// <summary>A binding without Path or XPath that is two-way (its own Mode, else its target property's default) throws when the view loads.</summary>
        private void CheckTwoWayWithoutPath(XElement a_element, Dictionary<string, string> a_binding, Type a_owner, string a_property, string a_note, bool a_report)
        {
            // A path or XPath binding can be two-way; only path-less ones are checked.
            if (a_binding.ContainsKey("Path") || a_binding.ContainsKey("XPath"))
                return;
            // An explicit Mode decides alone; otherwise the owner and its base types are searched,
            // so a CheckBox's IsChecked counts as two-way through ToggleButton, and project
            // properties match on the short "Owner.Property" name.
            bool twoWay = a_binding.TryGetValue("Mode", out string mode) ? mode == "TwoWay" : a_owner != null && new[] { a_owner }.Concat(BaseTypes(a_owner))
                .Any(a_t => s_twoWayDefaults.TryGetValue(a_t.FullName, out string[] names) && names.Contains(a_property) || s_customTwoWayDefaults.Contains(a_t.Name + "." + a_property));
            if (twoWay)
                Fail(a_element, "binding without Path on " + (a_owner?.Name ?? "?") + "." + a_property + " is two-way" + a_note, a_report);
        }

        /// <summary>
        /// Returns the type the path resolves to, which Walk uses as the new context when the
        /// binding is a DataContext; null means unresolved or not checked.
        /// </summary>
        private Type CheckBinding(XElement a_element, Dictionary<string, string> a_binding, Type a_context, bool a_report)
        {
            string path = a_binding.TryGetValue("Path", out string p) ? p : "";
            // A RelativeSource binding is checked only when nothing else names its source.
            if (a_binding.TryGetValue("RelativeSource", out string relative) && !a_binding.ContainsKey("ElementName") && !a_binding.ContainsKey("Source"))
                return CheckRelativeBinding(a_element, relative, path, a_report);
            // ElementName and Source bindings are not checked, and return no type.
            if (a_binding.Keys.Any(a_k => a_k == "ElementName" || a_k == "RelativeSource" || a_k == "Source"))
                return null;
            // With no path, as in `{Binding}`, the resolved type is the context itself.
            if (a_context == null)
                return Fail(a_element, "binding '" + path + "' has no known data context", a_report);
            return Resolve(a_element, a_context, path, a_report);
        }

        /// <summary>
        /// A binding to the element itself or to an ancestor of this file: on the element's type (the code-behind class
        /// for the root), and a path through the ancestor's DataContext on that ancestor's data context.
        /// </summary>
        private Type CheckRelativeBinding(XElement a_element, string a_relative, string a_path, bool a_report)
        {
            // "{RelativeSource Self}" parses to a positional argument, which ParseMarkup stores
            // under "Path".
            Dictionary<string, string> relative = ParseMarkup(a_relative);
            XElement source = null;
            if (relative.TryGetValue("Path", out string mode) && mode == "Self")
                source = a_element;
            else if (relative.TryGetValue("AncestorType", out string ancestorType) && !relative.ContainsKey("AncestorLevel"))
            {
                Type wanted = TypeOfMarkup(ancestorType);
                source = wanted == null ? null : a_element.Ancestors().FirstOrDefault(a_e => ElementClass(a_e) is Type t && wanted.IsAssignableFrom(t));
            }
            // Other relative modes, an unknown ancestor type or no matching ancestor leave the
            // binding unchecked.
            if (source == null)
                return null;
            // "DataContext.Items" resolves "Items" on the ancestor's recorded data context;
            // "DataContext" alone resolves to that context itself.
            if (a_path == "DataContext" || a_path.StartsWith("DataContext."))
            {
                m_contexts.TryGetValue(source, out Type sourceContext);
                if (sourceContext == null)
                    return Fail(a_element, "binding '" + a_path + "' reaches an ancestor with no known data context", a_report);
                return Resolve(a_element, sourceContext, a_path.Substring("DataContext".Length).TrimStart('.'), a_report);
            }
            // Any other path is resolved on the source element's class, e.g. a Window's
            // code-behind properties for the root.
            return Resolve(a_element, ElementClass(source), a_path, a_report);
        }

        /// <summary>An element's type: the code-behind class for the root.</summary>
        private Type ElementClass(XElement a_element)
        {
            // The x:Class name is split at its last dot: "App.Views.MainWindow" is looked up as
            // namespace "App.Views" and name "MainWindow".
            string xClass = (string)a_element.Attribute(s_xaml + "Class");
            if (xClass != null)
                return m_types.Find(xClass.Substring(0, xClass.LastIndexOf('.')), xClass.Substring(xClass.LastIndexOf('.') + 1));
            // Property elements (names with a dot) have no class of their own.
            return a_element.Name.LocalName.Contains(".") ? null : TypeOfElement(a_element);
        }

        private Type Resolve(XElement a_element, Type a_type, string a_path, bool a_report)
        {
            // The message names the path and the starting type, and Fail returns null, so a failed
            // path yields no type.
            Type type = ResolvePath(a_element, a_type, a_path, out string error);
            return error == null ? type : Fail(a_element, "'" + a_path + "' on " + a_type.FullName + ": " + error, a_report);
        }

        /// <summary>
        /// Used where a failure is not the binding's fault (item and content types): errors are
        /// dropped, and prefixes are looked up on the root element's namespace declarations.
        /// </summary>
        private Type ResolveQuiet(Type a_type, string a_path) => ResolvePath(null, a_type, a_path, out string _);

        /// <summary>Resolves a property path: properties, indexers and (prefix:Type.Property) casts and attached properties.</summary>
        private Type ResolvePath(XElement a_element, Type a_type, string a_path, out string a_error)
        {
            a_error = null;
            Type type = a_type;
            foreach (string segment in SplitPath(a_path))
            {
                string name = segment;
                string indexer = null;
                // "Items[0]" is split into the property "Items" and the indexer "[0]";
                // parenthesised segments keep their brackets.
                int bracket = name.IndexOf('[');
                if (bracket >= 0 && !name.StartsWith("("))
                {
                    indexer = name.Substring(bracket);
                    name = name.Substring(0, bracket);
                }
                // "(local:Grid.Row)" names an owner type and a member: either a CLR property of
                // that type or a static GetRow method, as attached properties use; the property
                // wins when both exist.
                if (name.StartsWith("("))
                {
                    string qualified = name.Trim('(', ')');
                    int dot = qualified.LastIndexOf('.');
                    Type owner = TypeOfName(a_element ?? m_document.Root, qualified.Substring(0, dot));
                    if (owner == null)
                    {
                        a_error = "unknown type in " + name;
                        return null;
                    }
                    string member = qualified.Substring(dot + 1);
                    PropertyInfo cast = FindProperty(owner, member);
                    MethodInfo getter = owner.GetMethod("Get" + member, BindingFlags.Public | BindingFlags.Static);
                    if (cast == null && getter == null)
                    {
                        a_error = owner.FullName + " has no property " + member;
                        return null;
                    }
                    type = cast != null ? cast.PropertyType : getter.ReturnType;
                }
                else if (name.Length > 0)
                {
                    PropertyInfo property = FindProperty(type, name);
                    if (property == null)
                    {
                        a_error = type.FullName + " has no public property " + name;
                        return null;
                    }
                    type = property.PropertyType;
                }
                if (indexer != null)
                {
                    // The first public one-parameter indexer on the type, its bases or interfaces
                    // gives the type; otherwise the element type of the collection. The index
                    // value itself is never checked.
                    PropertyInfo item = AllTypes(type).SelectMany(a_t => a_t.GetProperties(BindingFlags.Public | BindingFlags.Instance)).FirstOrDefault(a_p => a_p.GetIndexParameters().Length == 1);
                    type = item?.PropertyType ?? ElementType(type);
                    if (type == null)
                    {
                        a_error = "no indexer for " + segment;
                        return null;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Order matters for FindProperty: the type, then its bases from nearest up, then its
        /// interfaces.
        /// </summary>
        private static IEnumerable<Type> AllTypes(Type a_type) => new[] { a_type }.Concat(BaseTypes(a_type)).Concat(a_type.GetInterfaces());

        private static PropertyInfo FindProperty(Type a_type, string a_name)
        {
            foreach (Type type in AllTypes(a_type))
            {
                // DeclaredOnly makes the nearest declaring type win; interfaces are searched too,
                // because GetProperties on an interface does not return the members of the
                // interfaces it extends.
                PropertyInfo property = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(a_p => a_p.Name == a_name && a_p.GetIndexParameters().Length == 0);
                if (property != null)
                    return property;
            }
            return null;
        }

        private static IEnumerable<string> SplitPath(string a_path)
        {
            // Splits at dots outside parentheses and brackets: "A.(local:T.P).B[x.y]" gives "A",
            // "(local:T.P)" and "B[x.y]".
            int depth = 0, start = 0;
            for (int i = 0; i < a_path.Length; i++)
            {
                char c = a_path[i];
                if (c == '(' || c == '[')
                    depth++;
                else if (c == ')' || c == ']')
                    depth--;
                else if (c == '.' && depth == 0)
                {
                    yield return a_path.Substring(start, i - start).Trim();
                    start = i + 1;
                }
            }
            string last = a_path.Substring(start).Trim();
            // An empty path gives no segments, so the resolved type is the starting type itself.
            if (last.Length > 0 && last != ".")
                yield return last;
        }

        /// <summary>The arguments of a markup extension: the positional one as "Path", nested extensions kept whole.</summary>
        private static Dictionary<string, string> ParseMarkup(string a_markup)
        {
            // "{Binding Items, Mode=TwoWay}" gives Path=Items and Mode=TwoWay; "{Binding}" has
            // nothing after its name and gives an empty dictionary.
            var result = new Dictionary<string, string>();
            string body = a_markup.Trim().Substring(1, a_markup.Trim().Length - 2);
            // The extension name ends at the first space or comma; everything after it is the
            // argument list.
            int space = body.IndexOfAny(new[] { ' ', ',' });
            body = space < 0 ? "" : body.Substring(space + 1);
            int depth = 0, start = 0;
            var parts = new List<string>();
            for (int i = 0; i < body.Length; i++)
            {
                // Brace depth keeps a nested extension, such as RelativeSource={RelativeSource
                // AncestorType=...}, in one part with its commas.
                if (body[i] == '{')
                    depth++;
                else if (body[i] == '}')
                    depth--;
                else if (body[i] == ',' && depth == 0)
                {
                    parts.Add(body.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(body.Substring(start));
            foreach (string part in parts.Select(a_p => a_p.Trim()).Where(a_p => a_p.Length > 0))
            {
                int equals = part.IndexOf('=');
                int brace = part.IndexOf('{');
                // A part with no "=", or with a brace before its first "=", is the positional
                // argument; "Source={StaticResource K}" has "=" first and becomes a named one.
                if (equals < 0 || (brace >= 0 && brace < equals))
                    result["Path"] = part;
                else
                    result[part.Substring(0, equals).Trim()] = part.Substring(equals + 1).Trim();
            }
            return result;
        }

        /// <summary>The type of {x:Type p:T}, {d:DesignInstance p:T} or {d:DesignInstance Type=p:T}.</summary>
        private Type TypeOfMarkup(string a_value)
        {
            // A plain "local:Foo" name is resolved with the root element's namespace prefixes.
            if (!a_value.StartsWith("{"))
                return TypeOfName(m_document.Root, a_value);
            Dictionary<string, string> args = ParseMarkup(a_value);
            // A Type= argument wins over the positional one; "{d:DesignInstance Type={x:Type
            // local:Foo}}" recurses into the nested extension.
            string name = args.TryGetValue("Type", out string t) ? t : args.TryGetValue("Path", out string p) ? p : null;
            if (name == null)
                return null;
            return name.StartsWith("{") ? TypeOfMarkup(name) : TypeOfName(m_document.Root, name);
        }

        private Type TypeOfElement(XElement a_element) => TypeOfName(a_element, a_element.Name);

        private Type TypeOfName(XElement a_scope, string a_prefixedName)
        {
            // An unprefixed name takes the scope's default namespace; an undeclared prefix yields
            // a null namespace and so a null type.
            int colon = a_prefixedName.IndexOf(':');
            XNamespace ns = colon < 0 ? a_scope.GetDefaultNamespace() : a_scope.GetNamespaceOfPrefix(a_prefixedName.Substring(0, colon));
            return ns == null ? null : TypeOfName(a_scope, ns + a_prefixedName.Substring(colon + 1));
        }

        private Type TypeOfName(XElement a_scope, XName a_name)
        {
            string ns = a_name.NamespaceName;
            // Names in the WPF namespace are looked up among the WPF namespaces in
            // FindPresentation's order.
            if (ns == s_presentation.NamespaceName)
                return m_types.FindPresentation(a_name.LocalName);
            if (!ns.StartsWith("clr-namespace:"))
                return null;
            // "clr-namespace:App.Models;assembly=Models" gives "App.Models"; the assembly part is
            // ignored and every loaded assembly is searched. Any other XML namespace gives null.
            string clrNamespace = ns.Substring("clr-namespace:".Length).Split(';')[0];
            return m_types.Find(clrNamespace, a_name.LocalName);
        }

        private Type Fail(XElement a_element, string a_message, bool a_report)
        {
            // Records a message only in the reporting walk, as "View.xaml:42: text"; callers write
            // `return Fail(...)` because it always returns null.
            if (a_report)
                m_failures.Add(Path.GetFileName(m_file) + ":" + ((System.Xml.IXmlLineInfo)a_element).LineNumber + ": " + a_message);
            return null;
        }
    }
}
