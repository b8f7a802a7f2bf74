/*
 * Loads calendar-sync settings from an XML configuration file and exposes them through one shared
 * process-wide instance or through standalone instances. The static entry points (CreateInstance,
 * Instance, TryLoadConfig) build an object and call initialize, which works out a file name and
 * passes it to initializeByConfigFile. That method clears all state, parses the document with
 * XPath, and runs the trace, watchdog, output and mailbox-listing readers in turn before calling a
 * virtual hook for derived classes. Creating the shared instance and the load paths are serialized
 * on a static lock, while the per-instance getters lock m_lock and return copies. Output targets
 * are kept as a bit set of CalendarSyncOutputType values.
 */
using System;
using System.IO;
using System.Xml.XPath;

namespace CALBEREL.Office365.CalendarSync.Config
{
    public class CalendarSyncConfig : CalendarSyncTraceConfig
    {
        /// <summary>
        /// Hours used as the single timeout by createDefaultTimeoutConfig.
        /// </summary>
        public const int DefaultCalendarSyncWatchdogTimeoutInHours = 12;

        /// <summary>
        /// Builds a new shared instance every time, dropping any existing one, and loads it from
        /// the file named after the process name the delegate returns; a null delegate falls back
        /// to the default file name.
        /// </summary>
        public static CalendarSyncConfig CreateInstance(Func<string> a_fnGetProcessname)
        {
            return getInstance(a_fnGetProcessname, true);
        }

        /// <summary>
        /// Returns the shared instance and creates it from the default configuration file on first
        /// use; later calls return the same object without reloading.
        /// </summary>
        public static CalendarSyncConfig Instance
        {
            get
            {
                return getInstance(null, false);
            }
        }

        /// <summary>
        /// Uses double-checked creation: the unlocked read of s_instance skips the lock once an
        /// instance exists. With a_clearInstance set, the cached value is ignored and s_instance is
        /// reset inside the lock, so a new object is built. The result of initialize is not
        /// checked, so the stored instance exists even when loading returned false.
        /// </summary>
        private static CalendarSyncConfig getInstance(Func<string> a_fnGetProcessname, bool a_clearInstance)
        {
            CalendarSyncConfig result = s_instance;

            if (a_clearInstance)
            {
                result = null;
            }
            if (result == null)
            {
                lock (s_lock)
                {
                    // Reset inside the lock so the null check below forces a new object to be
                    // built.
                    if (a_clearInstance)
                    {
                        s_instance = null;
                    }
                    Func<string> processnameFunction = a_fnGetProcessname;

                    // Another thread may have created the instance between the first check and
                    // taking the lock.
                    if (s_instance == null)
                    {
                        s_instance = new CalendarSyncConfig();
                        if (processnameFunction == null)
                        {
                            s_instance.initialize();
                        }
                        else
                        {
                            s_instance.initialize(processnameFunction);
                        }
                    }
                    result = s_instance;
                }
            }

            return result;
        }

        /// <summary>
        /// Loads a standalone configuration from the default file without touching the shared
        /// instance; the out value stays null unless loading succeeded.
        /// </summary>
        public static bool TryLoadConfig(out CalendarSyncConfig a_calendarConfig)
        {
            a_calendarConfig = null;
            lock (s_lock)
            {
                CalendarSyncConfig calendarConfig = new CalendarSyncConfig();
                bool result = calendarConfig.initialize();

                if (result)
                {
                    a_calendarConfig = calendarConfig;
                }
                return result;
            }
        }

        /// <summary>
        /// Same as the overload above, but the file name comes from the process-name delegate.
        /// </summary>
        public static bool TryLoadConfig(Func<string> a_fnGetProcessname, out CalendarSyncConfig a_calendarConfig)
        {
            a_calendarConfig = null;
            lock (s_lock)
            {
                CalendarSyncConfig calendarConfig = new CalendarSyncConfig();
                bool result = calendarConfig.initialize(a_fnGetProcessname);

                if (result)
                {
                    a_calendarConfig = calendarConfig;
                }
                return result;
            }
        }

        /// <summary>
        /// Creates an unloaded configuration with only the given output types set; no file is read,
        /// so every other setting keeps its field default.
        /// </summary>
        public static CalendarSyncConfig CreateConfig(CalendarSyncOutputType outputType)
        {
            return new CalendarSyncConfig() { m_outputTypes = outputType };
        }

        /// <summary>
        /// cloneT copies the trace settings; the output state is copied here, and the mailbox
        /// listing is duplicated through its own Clone so the two objects do not share it.
        /// </summary>
        public CalendarSyncConfig Clone()
        {
            CalendarSyncConfig clone = base.cloneT<CalendarSyncConfig>();
            clone.m_outputEnabled = m_outputEnabled;
            clone.m_outputTypes = m_outputTypes;
            if (m_mailboxListing != null)
            {
                clone.m_mailboxListing = m_mailboxListing.Clone();
            }
            return clone;
        }

        public bool IsOutputEnabled
        {
            get
            {
                return m_outputEnabled;
            }
        }

        public CalendarSyncOutputType OutputType
        {
            get
            {
                return m_outputTypes;
            }
        }

        public bool IsOutputTypeEnabled(CalendarSyncOutputType a_outputType)
        {
            return IsOutputTypeEnabled(m_outputTypes, a_outputType);
        }

        public void AddOutputType(CalendarSyncOutputType a_outputTypeToAdd)
        {
            m_outputTypes = AddOutputType(m_outputTypes, a_outputTypeToAdd);
        }

        public void ClearOutputType(CalendarSyncOutputType a_outputTypeToClear)
        {
            m_outputTypes = ClearOutputType(m_outputTypes, a_outputTypeToClear);
        }

        public void ClearOutputType()
        {
            lock (m_lock)
            {
                m_outputTypes = CalendarSyncOutputType.Disabled;
            }
        }

        /// <summary>
        /// Returns a copy made under m_lock, so callers cannot change the stored timeout; null when
        /// no valid watchdog timeout was read.
        /// </summary>
        public CalendarSyncTimeoutConfig SyncTaskTimeoutAllMailboxes
        {
            get
            {
                lock (m_lock)
                {
                    if (m_syncTimeoutAllMailboxes != null)
                    {
                        return m_syncTimeoutAllMailboxes.Clone();
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns a copy made under m_lock; null when the listing could not be read.
        /// </summary>
        public CalendarUserDataListing MailboxListing
        {
            get
            {
                lock (m_lock)
                {
                    if (m_mailboxListing != null)
                    {
                        return m_mailboxListing.Clone();
                    }
                    return null;
                }
            }
        }

        public static bool IsOutputTypeEnabled(CalendarSyncOutputType a_outputTypesSet, CalendarSyncOutputType a_outputType)
        {
            return CalendarSyncOutput.IsOutputTypeEnabled(a_outputTypesSet, a_outputType);
        }

        /// <summary>
        /// Combines with bitwise OR; adding Disabled returns the set unchanged. For example, a set
        /// of 1 with 2 added gives 1 | 2 = 3.
        /// </summary>
        public static CalendarSyncOutputType AddOutputType(CalendarSyncOutputType a_outputTypesSet, CalendarSyncOutputType a_outputTypeToAdd)
        {
            if ((int)a_outputTypeToAdd == (int)CalendarSyncOutputType.Disabled)
            {
                return a_outputTypesSet;
            }
            int outputTypeToAddValue = (int)a_outputTypeToAdd;
            return (CalendarSyncOutputType)((int)a_outputTypesSet | outputTypeToAddValue);
        }

        /// <summary>
        /// Removes bits with AND NOT; clearing Disabled returns the set unchanged. For example, a
        /// set of 3 with 2 cleared gives 3 &amp; ~2 = 1.
        /// </summary>
        public static CalendarSyncOutputType ClearOutputType(CalendarSyncOutputType a_outputTypesSet, CalendarSyncOutputType a_outputTypeToClear)
        {
            if ((int)a_outputTypeToClear == (int)CalendarSyncOutputType.Disabled)
            {
                return a_outputTypesSet;
            }
            int invOutputTypeToClearValue = ~(int)a_outputTypeToClear;
            return (CalendarSyncOutputType)((int)a_outputTypesSet & invOutputTypeToClearValue);
        }

        protected bool initialize()
        {
            return initializeByConfigFile(getConfigFilename());
        }

        protected string getConfigFilename()
        {
            return createFullpathFromExecutable(true);
        }

        /// <summary>
        /// Derives the config file from the process name. A name already ending in .config.xml
        /// (compared in lower case) is used as it is; otherwise the suffix is appended, so
        /// MyService becomes MyService.config.xml. A null delegate, a blank name, a blank resolved
        /// path or any exception returns false without reading a file.
        /// </summary>
        protected bool initialize(Func<string> a_fnGetProcessname)
        {
            Func<string> processNameFunction = a_fnGetProcessname;
            if (processNameFunction == null)
            {
                return false;
            }
            try
            {
                string uriFilename = null;
                string processName = processNameFunction();
                if (string.IsNullOrWhiteSpace(processName))
                {
                    return false;
                }

                if (processName.ToLower().EndsWith(".config.xml"))
                {
                    uriFilename = processName;
                }
                else
                {
                    uriFilename = processName + ".config.xml";
                }
                string configFilename = createFullpathFromExecutable(uriFilename);
                if (string.IsNullOrWhiteSpace(configFilename))
                {
                    return false;
                }

                return initializeByConfigFile(configFilename);
            }
            catch (Exception)
            {
                //--nothing to do
            }
            return false;
        }

        /// <summary>
        /// Restores defaults before a load: output stays enabled but has no types, and there is no
        /// watchdog timeout.
        /// </summary>
        protected override void clear()
        {
            base.clear();
            m_outputEnabled = true;
            m_outputTypes = CalendarSyncOutputType.Disabled;
            m_syncTimeoutAllMailboxes = null;
        }

        /// <summary>
        /// Hook for derived classes, called last in initializeByConfigFile so it sees the settings
        /// already read; its return value does not change the load result.
        /// </summary>
        protected virtual bool initialize(XPathNavigator navigator)
        {
            return true;
        }

        /// <summary>
        /// Clears first so that values from an earlier load cannot survive. The XPathDocument
        /// constructor throws on a missing or malformed file; that exception, or any exception that
        /// escapes a reader, clears the state again and returns false.
        /// </summary>
        protected bool initializeByConfigFile(string sConfigFile)
        {
            clear();
            try
            {
                XPathDocument cXpathDoc = new XPathDocument(sConfigFile);
                XPathNavigator nav = cXpathDoc.CreateNavigator();

                initTraceMailboxSettings(nav);
                initTraceSerializationSettings(nav);
                initWatchdogSettings(nav);
                initOutputSettings(nav);
                initMailboxCreateListing(nav);
                initialize(nav);
                return true;
            }
            catch
            {
                clear();
            }
            return false;
        }

        /// <summary>
        /// Reads the global output switch and then one switch per output target, trying the Enabled
        /// attribute before Enable each time. The type set is reset to Disabled first, so only the
        /// targets enabled in this file remain; an exception stops the reading and keeps whatever
        /// was set so far.
        /// </summary>
        protected void initOutputSettings(XPathNavigator a_navigator)
        {
            try
            {
                string sSubnode = String.Format(FormatCalendarSyncNode, NodeCalendarSyncOutput);
                bool enable;

                XPathNavigator subNav = a_navigator.SelectSingleNode(sSubnode);
                if (!getAttribute(subNav, AttrCalendarSyncEnabled, out enable))
                {
                    getAttribute(subNav, AttrCalendarSyncEnable, out enable);
                }
                m_outputEnabled = enable;
                m_outputTypes = CalendarSyncOutputType.Disabled;

                sSubnode = String.Format(FormatCalendarSyncOutputNode, NodeCalendarSyncOutputUserPresence);
                subNav = a_navigator.SelectSingleNode(sSubnode);
                if (!getAttribute(subNav, AttrCalendarSyncEnabled, out enable))
                {
                    getAttribute(subNav, AttrCalendarSyncEnable, out enable);
                }
                if (enable)
                {
                    this.AddOutputType(CalendarSyncOutputType.UserPresence);
                }

                sSubnode = String.Format(FormatCalendarSyncOutputNode, NodeCalendarSyncOutputXmlFile);
                subNav = a_navigator.SelectSingleNode(sSubnode);
                if (!getAttribute(subNav, AttrCalendarSyncEnabled, out enable))
                {
                    getAttribute(subNav, AttrCalendarSyncEnable, out enable);
                }
                if (enable)
                {
                    this.AddOutputType(CalendarSyncOutputType.XMLFile);
                }
            }
            catch
            {
                //--nothing todo
            }
        }

        /// <summary>
        /// Reads the sync task timeout node. The node's value feeds the single-timeout fallback,
        /// and each day/night attribute has two accepted names. The result is stored only if Create
        /// returns a config that passes IsValid; otherwise, or when the task node is missing, the
        /// timeout stays null.
        /// </summary>
        protected void initWatchdogSettings(XPathNavigator a_navigator)
        {
            XPathNavigator ourNav = a_navigator;
            string subnode;

            m_syncTimeoutAllMailboxes = null;
            int eventTimeout, dayStart, dayEnd, timeoutDay, timeoutNight;

            subnode = String.Format(FormatCalendarWatchdogNode, NodeCalendarSyncTask);
            XPathNavigator subNav = ourNav.SelectSingleNode(subnode);
            if (subNav != null)
            {
                XPathNavigator sub2Nav = subNav.SelectSingleNode(NodeCalendarSyncTimeout);
                getValue(sub2Nav, out eventTimeout);

                if (!getAttribute(sub2Nav, AttrCalendarSyncDayStart, out dayStart))
                {
                    getAttribute(sub2Nav, AttrCalendarSyncDayStartHour, out dayStart);
                }

                if (!getAttribute(sub2Nav, AttrCalendarSyncDayEnd, out dayEnd))
                {
                    getAttribute(sub2Nav, AttrCalendarSyncDayEndHour, out dayEnd);
                }

                if (!getAttribute(sub2Nav, AttrCalendarSyncDay, out timeoutDay))
                {
                    getAttribute(sub2Nav, AttrCalendarSyncDayTimeout, out timeoutDay);
                }

                if (!getAttribute(sub2Nav, AttrCalendarSyncNight, out timeoutNight))
                {
                    getAttribute(sub2Nav, AttrCalendarSyncNightTimeout, out timeoutNight);
                }
                CalendarSyncTimeoutConfig syncTimeoutConfig = CalendarSyncTimeoutConfig.Create(dayStart, dayEnd, timeoutDay, timeoutNight, eventTimeout);
                if ((syncTimeoutConfig != null) && (syncTimeoutConfig.IsValid()))
                {
                    m_syncTimeoutAllMailboxes = syncTimeoutConfig;
                }
            }
        }

        /// <summary>
        /// Builds a new listing from the document; if ReadSettings throws, the listing is set to
        /// null instead of being kept half-read.
        /// </summary>
        private void initMailboxCreateListing(XPathNavigator a_navigator)
        {
            try
            {
                clearMailboxListingSettings();
                m_mailboxListing = new CalendarUserDataListing();
                m_mailboxListing.ReadSettings(a_navigator);
            }
            catch
            {
                clearMailboxListingSettings();
            }
        }


        private void clearMailboxListingSettings()
        {
            m_mailboxListing = null;
        }

        private CalendarSyncTimeoutConfig createDefaultTimeoutConfig()
        {
            return CalendarSyncTimeoutConfig.Create(0, 0, 0, 0, DefaultCalendarSyncWatchdogTimeoutInHours);
        }

        /// <summary>
        /// Guards the creation of s_instance and the TryLoadConfig paths.
        /// </summary>
        private static readonly object s_lock = new object();

        protected bool m_outputEnabled = true;
        protected CalendarSyncOutputType m_outputTypes;

        /// <summary>
        /// Valid watchdog timeout read from the file, or null.
        /// </summary>
        private CalendarSyncTimeoutConfig m_syncTimeoutAllMailboxes;
        private CalendarUserDataListing m_mailboxListing;

        private static CalendarSyncConfig s_instance;
    }
}
