namespace CALBEREL.Dashboard.Actions.Sap
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Values of the executor's XML config file beside the plug-in assembly, one element per
    /// attribute, e.g. &lt;ActionExecutorConfig&gt;&lt;SYSTEM&gt;PRD&lt;/SYSTEM&gt;&lt;/ActionExecutorConfig&gt;.
    /// An empty element sets no value.
    /// </summary>
    internal class ActionExecutorConfig
    {
        private const string RootElement = "ActionExecutorConfig";

        private readonly Dictionary<string, string> _values;

        private ActionExecutorConfig(Dictionary<string, string> values)
        {
            _values = values;
        }

        public static bool IsMissing(string fileName)
        {
            return !File.Exists(GetPath(fileName));
        }

        /// <summary>
        /// Writes a file with an empty element for each attribute.
        /// </summary>
        public static void Create(List<string> attributes, string fileName)
        {
            new XDocument(new XElement(RootElement, attributes.Select(a => new XElement(a, string.Empty)))).Save(GetPath(fileName));
        }

        public static ActionExecutorConfig Load(string fileName)
        {
            return new ActionExecutorConfig(XDocument.Load(GetPath(fileName)).Root.Elements()
                .GroupBy(e => e.Name.LocalName).ToDictionary(g => g.Key, g => g.First().Value.Trim()));
        }

        public bool TryGetValue(string name, out string value)
        {
            return _values.TryGetValue(name, out value) && !string.IsNullOrEmpty(value);
        }

        private static string GetPath(string fileName)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(ActionExecutorConfig).Assembly.Location), fileName);
        }
    }
}
