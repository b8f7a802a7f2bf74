/*
 * Maps a configuration section to typed, read-only properties. The section holds an enable switch,
 * a folder and a file name as attributes. Its nameless default collection turns each nested add
 * element into one category entry, keyed by its Category text. The collection enumerates those
 * entries already typed, so callers can use foreach or LINQ on them without casting.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// The ClientLog/Settings section of the application configuration read by ATClientLogManagerMemory:
    /// <c>&lt;Settings Enabled="true" LogFolder="..." LogFilename="..."&gt;&lt;add Category="All" TraceLevel="Verbose"/&gt;&lt;/Settings&gt;</c>.
    /// </summary>
    public class ATClientLogManagerMemorySettings : ConfigurationSection
    {
        /// <summary>
        /// When the attribute is missing, the section reads as disabled.
        /// </summary>
        [ConfigurationProperty("Enabled", DefaultValue = false)]
        public bool Enabled => (bool)this["Enabled"];

        /// <summary>
        /// An empty string, not null, is returned when the attribute is missing, so callers have to
        /// test for empty.
        /// </summary>
        [ConfigurationProperty("LogFolder", DefaultValue = "")]
        public string LogFolder => (string)this["LogFolder"];

        [ConfigurationProperty("LogFilename", DefaultValue = "")]
        public string LogFilename => (string)this["LogFilename"];

        /// <summary>
        /// The empty property name together with IsDefaultCollection lets the add elements sit
        /// directly inside the section element, with no wrapping collection element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(ATClientLogManagerMemorySettingsLogCategoryCollection))]
        public ATClientLogManagerMemorySettingsLogCategoryCollection LogCategories => (ATClientLogManagerMemorySettingsLogCategoryCollection)this[""];
    }

    public class ATClientLogManagerMemorySettingsLogCategoryCollection : ConfigurationElementCollection, IEnumerable<ATClientLogManagerMemorySettingsLogCategory>
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ATClientLogManagerMemorySettingsLogCategory();
        }

        protected override object GetElementKey(ConfigurationElement a_element)
        {
            // Entries are keyed by their category name, so the collection holds one element per
            // distinct Category value.
            return ((ATClientLogManagerMemorySettingsLogCategory)a_element).Category;
        }

        /// <summary>
        /// Hides the base class's non-generic enumerator, so a foreach over this collection yields
        /// typed category elements. It casts each element that the base collection holds.
        /// </summary>
        public new IEnumerator<ATClientLogManagerMemorySettingsLogCategory> GetEnumerator()
        {
            return ((System.Collections.IEnumerable)this).Cast<ATClientLogManagerMemorySettingsLogCategory>().GetEnumerator();
        }
    }

    /// <summary>
    /// Level of one category ("All" sets every category first).
    /// </summary>
    public class ATClientLogManagerMemorySettingsLogCategory : ConfigurationElement
    {
        [ConfigurationProperty("Category", IsRequired = true, IsKey = true)]
        public string Category => (string)this["Category"];

        /// <summary>
        /// The level is kept as raw text and is not parsed or checked here; a missing attribute
        /// reads as "Off".
        /// </summary>
        [ConfigurationProperty("TraceLevel", DefaultValue = "Off")]
        public string TraceLevel => (string)this["TraceLevel"];
    }
}
