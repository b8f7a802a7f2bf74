using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

namespace CALBEREL.Dashboard.Actions
{
    /// <summary>
    /// Options of an action executor from an XML file in the plug-in folder, one element per
    /// option under the root, e.g. &lt;ActionExecutor&gt;&lt;appid&gt;...&lt;/appid&gt;&lt;/ActionExecutor&gt;.
    /// A missing file means no options. The option "browser" names the program that opens urls.
    /// </summary>
    public class OptionalConfigFile
    {
        private const string OptionBrowser = "browser";
        private readonly Dictionary<string, string> m_options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OptionalConfigFile(string a_fileName)
        {
            string path = Path.Combine(ActionFactory.PlugInFolder, a_fileName);
            try
            {
                if (!File.Exists(path))
                    return;

                foreach (XElement element in XDocument.Load(path).Root.Elements())
                {
                    m_options[element.Name.LocalName] = element.Value.Trim();
                }
            }
            catch (Exception ex)
            {
                Log.Common.ERROR("Failed to read config file '{0}': {1}", new List<object> { path, ex });
            }
        }

        /// <summary>
        /// True only for an option that is present and not empty.
        /// </summary>
        public bool TryGetOption(string a_name, out string a_value)
        {
            return m_options.TryGetValue(a_name, out a_value) && !string.IsNullOrEmpty(a_value);
        }

        /// <summary>
        /// Opens the url with the configured browser, or with the program the shell has for it.
        /// </summary>
        public void OpenUrl(string a_url)
        {
            string browser;
            if (TryGetOption(OptionBrowser, out browser))
            {
                // Trailing backslashes are doubled so they do not escape the closing quote.
                string url = a_url.Replace("\"", string.Empty);
                Process.Start(browser, "\"" + url + new string('\\', url.Length - url.TrimEnd('\\').Length) + "\"");
                return;
            }
            Process.Start(a_url);
        }
    }
}
