/*
 * Keeps the client's adapter settings on disk and edits adapter XML held as strings. Config files
 * are named after the adapter id, so reading parses the file name back into an ATGuid and writing
 * rebuilds the path from the id. The deactivated list is a text file with one id per line; each
 * change reads the whole file, edits it in memory and rewrites it. The XML helpers parse a string,
 * change the first Datasource element or every state element, and return unformatted XML for
 * WriteAdapterConfig to store. Nothing is cached, and each path is built again from the user's
 * local application data folder on every access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir
{
    using Directory = System.IO.Directory;

    /// <summary>
    /// The client's VDir configuration on disk (user's local application data, CALBEREL\VDirClient):
    /// one XML file per adapter (&lt;adapter id&gt;.xml, root Configuration with one Datasource), the
    /// list of deactivated adapters, and the adapters' Lucene index folders.
    /// </summary>
    internal static class ConfigFileServices
    {
        private const string DeactivatedAdaptersFileName = "DeactivatedAdapters.txt";
        /// <summary>
        /// Element name; ModifyAdapterStateToCheckIndex rewrites every element with this name
        /// wherever it sits in the document.
        /// </summary>
        private const string AdapterStateToCheckIndexRebuild = "AdapterStateToCheckIndexRebuild";

        private static string LocalDataDirectory
        {
            // Root of both VDirClient (configs) and LuceneIndex (index folders), which sit side by
            // side.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CALBEREL"); }
        }

        private static string ConfigDirectory
        {
            get { return Path.Combine(LocalDataDirectory, "VDirClient"); }
        }

        private static string DeactivatedAdaptersFile
        {
            get { return Path.Combine(ConfigDirectory, DeactivatedAdaptersFileName); }
        }

        #region Adapter config files

        public static List<Tuple<ATGuid, string>> ReadAdapterConfigs()
        {
            var configs = new List<Tuple<ATGuid, string>>();
            // A missing folder gives an empty list; reading never creates it.
            if (!Directory.Exists(ConfigDirectory))
            {
                return configs;
            }
            foreach (string file in Directory.GetFiles(ConfigDirectory, "*.xml"))
            {
                try
                {
                    // If parsing the file name or reading the file throws, the file is logged and
                    // skipped, so one bad file does not drop the others.
                    configs.Add(Tuple.Create(ATGuid.Parse(Path.GetFileNameWithoutExtension(file)), File.ReadAllText(file)));
                }
                catch (Exception e)
                {
                    Log.Common.ERROR(e);
                }
            }
            return configs;
        }

        public static bool WriteAdapterConfig(string a_xmlConfig, ATGuid a_adapterId)
        {
            try
            {
                // The folder may not exist before the first write; CreateDirectory does nothing
                // when it already exists.
                Directory.CreateDirectory(ConfigDirectory);
                // Overwrites an existing config of the same adapter; errors are logged and
                // returned as false rather than thrown.
                File.WriteAllText(GetAdapterConfigFile(a_adapterId), a_xmlConfig);
                return true;
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
                return false;
            }
        }

        public static void RemoveAdapterConfig(ATGuid a_adapterId)
        {
            // Unlike WriteAdapterConfig, no exception is caught here; it reaches the caller.
            File.Delete(GetAdapterConfigFile(a_adapterId));
        }

        private static string GetAdapterConfigFile(ATGuid a_adapterId)
        {
            // The id's ToString is the text ReadAdapterConfigs parses back from the file name, so
            // both must use the same format.
            return Path.Combine(ConfigDirectory, a_adapterId.ToString() + ".xml");
        }

        #endregion

        #region Deactivated adapters

        public static List<ATGuid> GetDeactivatedAdapterIds()
        {
            if (!File.Exists(DeactivatedAdaptersFile))
            {
                return new List<ATGuid>();
            }
            // Lines are trimmed and blank ones skipped; nothing here catches an exception from
            // ATGuid.Parse on a malformed line.
            return File.ReadAllLines(DeactivatedAdaptersFile).Where(l => l.Trim().Length > 0).Select(l => ATGuid.Parse(l.Trim())).ToList();
        }

        public static void WriteDeactivatedAdapter(ATGuid a_adapterId)
        {
            List<ATGuid> ids = GetDeactivatedAdapterIds();
            // Read, change, rewrite: an id already listed is not added twice and the file is left
            // untouched.
            if (!ids.Contains(a_adapterId))
            {
                ids.Add(a_adapterId);
                WriteDeactivatedAdapterIds(ids);
            }
        }

        public static void RemoveDeactivatedAdapter(ATGuid a_adapterId)
        {
            List<ATGuid> ids = GetDeactivatedAdapterIds();
            // Remove drops only the first match; since WriteDeactivatedAdapter avoids duplicates
            // there is normally just one. The file is rewritten only when something was removed.
            if (ids.Remove(a_adapterId))
            {
                WriteDeactivatedAdapterIds(ids);
            }
        }

        private static void WriteDeactivatedAdapterIds(List<ATGuid> a_ids)
        {
            Directory.CreateDirectory(ConfigDirectory);
            // Replaces the whole file, one id per line.
            File.WriteAllLines(DeactivatedAdaptersFile, a_ids.Select(id => id.ToString()));
        }

        #endregion

        /// <summary>
        /// Deletes the index folders of the adapter (named &lt;adapter type&gt;_&lt;adapter id&gt;, the
        /// id's dashes as underscores).
        /// </summary>
        public static void RemoveLuceneIndexDirectory(ATGuid a_adapterId)
        {
            string indexDirectory = Path.Combine(LocalDataDirectory, "LuceneIndex");
            if (!Directory.Exists(indexDirectory))
            {
                return;
            }
            // Example: an id written "a1b2-c3d4" gives the pattern "*_a1b2_c3d4", matching a
            // folder such as "TYPE_a1b2_c3d4"; each match is deleted with its contents.
            foreach (string directory in Directory.GetDirectories(indexDirectory, "*_" + a_adapterId.ToString().Replace('-', '_')))
            {
                Directory.Delete(directory, true);
            }
        }

        #region Adapter config XML

        public static Tuple<string, string> GetNameAndDisplayName(string a_xmlConfig)
        {
            XElement datasource = GetDatasource(XDocument.Parse(a_xmlConfig));
            // The string cast of a missing element yields null, so a missing Datasource, Name or
            // Displayname gives an empty string; invalid XML throws from XDocument.Parse.
            return Tuple.Create((string)datasource?.Element("Name") ?? string.Empty, (string)datasource?.Element("Displayname") ?? string.Empty);
        }

        public static string GetDisplayName(string a_xmlConfig)
        {
            return GetNameAndDisplayName(a_xmlConfig).Item2;
        }

        /// <summary>
        /// The adapter's state for the index check at its next start is "Start": an existing index
        /// is kept.
        /// </summary>
        public static string ModifyAdapterStateToCheckIndex(string a_xmlConfig)
        {
            XDocument document = XDocument.Parse(a_xmlConfig);
            foreach (XElement state in document.Descendants(AdapterStateToCheckIndexRebuild))
            {
                // Every such element is changed, not only those under Datasource.
                state.Value = "Start";
            }
            return document.ToString(SaveOptions.DisableFormatting);
        }

        public static string SetAdapterAutostartOption(string a_xmlConfig, bool a_autostart)
        {
            XDocument document = XDocument.Parse(a_xmlConfig);
            // SetElementValue adds Autostart when absent and replaces it otherwise; with no
            // Datasource the document comes back unchanged apart from formatting.
            GetDatasource(document)?.SetElementValue("Autostart", a_autostart ? "true" : "false");
            return document.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// A new adapter for the contacts of the default Outlook contacts folder; the adapter type
        /// fills in the rest of its configuration.
        /// </summary>
        public static string GetAdapterDefaultOutlookContacts(string a_displayName)
        {
            // The result has no Name element, so GetNameAndDisplayName on it returns an empty
            // name.
            return new XElement("Configuration",
                new XElement("Datasource", new XAttribute("type", "CLTMAPICONTACTS"),
                    new XElement("Displayname", a_displayName),
                    new XElement("Autostart", "true"))).ToString(SaveOptions.DisableFormatting);
        }

        private static XElement GetDatasource(XDocument a_document)
        {
            // Only the first Datasource in document order is ever read or changed.
            return a_document.Descendants("Datasource").FirstOrDefault();
        }

        #endregion
    }
}
