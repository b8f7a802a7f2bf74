/*
 * Reads the calendar_sync mailbox create_listing section of the XML configuration into clamped
 * settings, and writes a mailbox listing file from a GraphMailboxList. ReadSettings first resets
 * every setting to its default and then fills the settings from the XPath navigator. Any exception
 * while reading resets them again, so listing stays disabled. Write picks the configured
 * directory, or a temp folder under the user profile, and tries up to three timestamped file
 * names. CheckAndWriteIfApplicable lets a write through only when the time settings allow it, and
 * both the stop window and the mailbox cap can clear the active flag so that later calls write
 * nothing. m_lock guards reading, clearing and cloning the settings, but Write itself takes no
 * lock.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using CALBEREL.XPGraphAPILibrary.Tracing;

namespace CALBEREL.Office365.CalendarSync.Config
{
    /// <summary>
    /// A new instance has listing disabled, MaxEntries at 1000 and every other number at zero,
    /// until ReadSettings or Clear runs.
    /// </summary>
    public class CalendarUserDataListing : CalendarConfigFunctions
    {
        
        /// <summary>
        ///     max entries (of mailboxes) in listing
        /// </summary>
        public const int MaxEntriesUpperTreshold = 5000;


        /// <summary>
        ///     min entries (of mailboxes) in listing
        /// </summary>
        public const int MaxEntriesLowerTreshold = 10;


        /// <summary>
        ///     default entries (of mailboxes) in listing
        /// </summary>
        public const int DefaultMaxEntries = 1000;

        public const int DefaultMaxFileEntries = 0;

        /// <summary>
        /// Clamping range for MaxMailboxes in both Write sub-nodes; under TimeSettings only values
        /// above InactiveWriteMaxMailboxes (0) are clamped, so 0 or below means no deactivation by
        /// count.
        /// </summary>
        public const int MaxWriteMaxMailboxes = 5000;
        public const int MinWriteMaxMailboxes = 10;
        public const int DefaultWriteMaxMailboxes = 500;
        public const int InactiveWriteMaxMailboxes = 0;

        /// <summary>
        /// Clamp range for the MailboxSettings IntervalInMailboxes attribute, e.g. 2 becomes 5 and
        /// 900 becomes 500.
        /// </summary>
        public const int MaxWriteIntervalInMailboxes = 500;
        public const int MinWriteIntervalInMailboxes = 5;

        /// <summary>
        /// Minutes that must pass after the last write before checkWriteTimeSettings allows
        /// another; read values are clamped to 3..60, and 5 is used when the attribute is absent.
        /// </summary>
        public const int MaxWriteIntervalInMinutes = 60;
        public const int MinWriteIntervalInMinutes = 3;
        public const int DefaultWriteIntervalInMinutes = 5;

        /// <summary>
        /// Length of the write window counted from m_firstWrite; read values clamp to 10..120, 30
        /// is used when absent, and once the window has passed the listing deactivates.
        /// </summary>
        public const int MaxWriteStopAfterMinutes = 120;
        public const int MinWriteStopAfterMinutes = 10;
        public const int DefaultWriteStopAfterMinutes = 30;


        /// <summary>
        ///     sub node of "mailbox"
        /// </summary>
        public const string FormatCalendarMailboxNode = "//configuration/calendar_sync/mailbox/{0}";

        /// <summary>
        /// Every enable check reads Enabled first and falls back to Enable only if Enabled could
        /// not be obtained, so Enabled wins when both are present.
        /// </summary>
        public const string AttrCalendarEnable = "Enable";
        public const string AttrCalendarEnabled = "Enabled";

        /// <summary>
        ///  listing ...
        ///  .../create_listing/...
        /// </summary>
        public const string FormatCalendarMailboxListingNode = "//configuration/calendar_sync/mailbox/create_listing/{0}";


        /// <summary>
        ///     create listing
        ///     .../create_listing
        /// </summary>
        public const string NodeCalendarMailboxListing = "create_listing";


        /// <summary>
        ///     file node
        ///     .../create_listing/File
        /// </summary>
        public const string NodeCalendarMailboxFile = "File";

        public const string AttrCalendarMaxFileEntries = "MaxFileEntries";
        public const string AttrCalendarMaxEntries = "MaxEntries";


        /// <summary>
        /// Child element whose text value names the output directory; getDirectory replaces it when
        /// it is blank or does not exist.
        /// </summary>
        public const string NodeCalendarMailboxDirectory = "Directory";


        /// <summary>
        ///  write mailoxes ...
        ///  .../create_listing/Write/...
        /// </summary>
        public const string NodeCalendarMailboxWrite = "Write";

        /// <summary>
        ///  time settings...
        ///  .../create_listing/Write/TimeSettings
        /// </summary>
        public const string NodeCalendarMailboxWriteTimeSettings = "Write/TimeSettings";

        /// <summary>
        /// Read only when Write/TimeSettings is enabled; otherwise the defaults set by
        /// clearMailboxListingSettings remain.
        /// </summary>
        public const string AttrCalendarMailboxWrite_StopAfterMinutes = "StopAfterMinutes";
        public const string AttrCalendarMailboxWrite_IntervalInMinutes = "IntervalInMinutes";


        /// <summary>
        ///  mailbox settings
        ///  .../create_listing/Write/MailboxSettings
        /// </summary>
        public const string NodeCalendarMailboxWriteMailboxSettings = "Write/MailboxSettings";

        /// <summary>
        /// Read from both Write/TimeSettings and Write/MailboxSettings, with different clamping
        /// rules in each.
        /// </summary>
        public const string AttrCalendarMailboxWrite_MaxMailboxes = "MaxMailboxes";
        public const string AttrCalendarMailboxWrite_IntervalInMailboxes = "IntervalInMailboxes";


        /// <summary>
        /// Guards ReadSettings, Clear, Clone, WriteSynchronized and the property getters, but not
        /// CheckAndWriteIfApplicable or Write; it is protected, so derived types can lock on it
        /// too.
        /// </summary>
        protected readonly object m_lock = new object();
        private bool m_createListing;
        private string m_listingFileName;
        /// <summary>
        /// Starts at DefaultMaxEntries and returns to it on every clear, while the other listing
        /// numbers start at zero.
        /// </summary>
        private int m_listingMaxEntries = DefaultMaxEntries;
        /// <summary>
        /// Taken from the File node's MaxEntries attribute and stored without clamping.
        /// </summary>
        private int m_listingMaxFileEntries;
        private string m_listingDirectory;

        private bool m_writeMailboxSettingsEnabled;
        /// <summary>
        /// Filled from Write/MailboxSettings only when that node is enabled, and copied by Clone.
        /// </summary>
        private int m_writeMailboxSettingsMaxMailboxes;
        private int m_writeMailboxSettingsIntervalInMailboxes;

        private bool m_writeTimeSettingsEnabled;
        private int m_writeTimeSettingsStopAfterMinutes;
        private int m_writeTimeSettingsIntervalInMinutes;
        /// <summary>
        /// Zero or below turns off count-based deactivation; positive values are kept within
        /// 10..5000.
        /// </summary>
        private int m_writeTimeSettingsMaxMailboxes;


        /// <summary>
        /// Set true only at the end of a read that throws nothing and has listing enabled. It is
        /// cleared when the time window ends or a write reaches the mailbox cap, after which
        /// CheckAndWriteIfApplicable returns false until the next ReadSettings.
        /// </summary>
        private bool m_active;
        /// <summary>
        /// Start of the write window; reset to now by every read and clear, so StopAfterMinutes
        /// counts from the last ReadSettings.
        /// </summary>
        private DateTime m_firstWrite = DateTime.UtcNow;
        /// <summary>
        /// Moved to now just before each time-gated write attempt, whether the write succeeds or
        /// not.
        /// </summary>
        private DateTime m_lastWrite = DateTime.UtcNow;


        /// <summary>
        /// Reflects the create_listing enable attribute, not m_active, so it stays true after the
        /// time window or cap has stopped writing.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                lock (m_lock)
                {
                    return m_createListing;
                }
            }
        }


        /// <summary>
        /// Raw configured value, null when absent or after a failed read; Write uses getDirectory
        /// instead, which may substitute the temp folder.
        /// </summary>
        public string Directory
        {
            get
            {
                lock (m_lock)
                {
                    return m_listingDirectory;
                }
            }
        }


        /// <summary>
        /// Replaces all settings under m_lock, so other locked readers never see a half-read state.
        /// Returns false when the section is missing, disabled or reading throws.
        /// </summary>
        public bool ReadSettings(XPathNavigator a_navigator)
        {
            lock (m_lock)
            {
                initMailboxCreateListing(a_navigator);

                return m_createListing;
            }
        }


        public void Clear()
        {
            lock (m_lock)
            {
                clearMailboxListingSettings();
            }
        }


        /// <summary>
        /// Its only caller, ReadSettings, holds m_lock. It reads the create_listing element, then
        /// its File, Directory, Write/TimeSettings and Write/MailboxSettings children in that
        /// order, and every child is optional.
        /// </summary>
        private void initMailboxCreateListing(XPathNavigator a_navigator)
        {
            try
            {
                // Clearing first means a setting missing from the new XML falls back to its
                // default instead of keeping a value from an earlier read.
                clearMailboxListingSettings();

                var listingXPath = string.Format(FormatCalendarMailboxNode, NodeCalendarMailboxListing);
                var navListingNode = a_navigator.SelectSingleNode(listingXPath);
                if (navListingNode == null)
                {
                    // no listing...
                    return;
                }

                // enable listing ?
                if (getAttribute(navListingNode, AttrCalendarEnabled, out bool enabled))
                {
                    // explicit "Enabled" attribute
                    m_createListing = enabled;
                }
                else if (getAttribute(navListingNode, AttrCalendarEnable, out enabled))
                {
                    // implicit "Enable" attribute
                    m_createListing = enabled;
                }
                // Without an enable attribute m_createListing stays false from the clear, so no
                // child node is read and m_active stays false.
                if (!m_createListing)
                {
                    return;
                }


                // listing attributes
                if (getAttribute(navListingNode, AttrCalendarMaxEntries, out int maxListingEntries))
                {
                    // Clamp example: 7 becomes 10 and 9000 becomes 5000; without the attribute the
                    // default 1000 stays.
                    m_listingMaxEntries = maxListingEntries;
                    // check bounds
                    if (m_listingMaxEntries > MaxEntriesUpperTreshold)
                    {
                        m_listingMaxEntries = MaxEntriesUpperTreshold;
                    }

                    if (m_listingMaxEntries < MaxEntriesLowerTreshold)
                    {
                        m_listingMaxEntries = MaxEntriesLowerTreshold;
                    }
                }


                // file contents...
                listingXPath = string.Format(FormatCalendarMailboxListingNode, NodeCalendarMailboxFile);
                navListingNode = a_navigator.SelectSingleNode(listingXPath);
                if (navListingNode != null)
                {
                    // A blank or missing text value leaves m_listingFileName null.
                    if (getValue(navListingNode, out string fileName) && !string.IsNullOrWhiteSpace(fileName))
                    {
                        m_listingFileName = fileName;
                    }

                    if (getAttribute(navListingNode, AttrCalendarMaxEntries, out int maxMailboxesInFile))
                    {
                        m_listingMaxFileEntries = maxMailboxesInFile;
                    }
                }



                // directory ...
                listingXPath = string.Format(FormatCalendarMailboxListingNode, NodeCalendarMailboxDirectory);
                navListingNode = a_navigator.SelectSingleNode(listingXPath);

                if (getValue(navListingNode, out string dirName))
                {
                    m_listingDirectory = dirName;
                }


                // Write Time-Settings...
                listingXPath = string.Format(FormatCalendarMailboxListingNode, NodeCalendarMailboxWriteTimeSettings);
                navListingNode = a_navigator.SelectSingleNode(listingXPath);
                // If TimeSettings is not enabled, CheckAndWriteIfApplicable never writes, because
                // checkWriteTimeSettings then returns (true, false).
                if (getAttribute(navListingNode, AttrCalendarEnabled, out enabled))
                {
                    // explicit "Enabled" attribute
                    m_writeTimeSettingsEnabled = enabled;
                }
                else if (getAttribute(navListingNode, AttrCalendarEnable, out enabled))
                {
                    // implicit "Enable" attribute
                    m_writeTimeSettingsEnabled = enabled;
                }
                // attributes
                if (m_writeTimeSettingsEnabled)
                {
                    // Clamp example: 5 becomes 10 and 200 becomes 120.
                    if (getAttribute(navListingNode, AttrCalendarMailboxWrite_StopAfterMinutes, out int stopAfterMinutes))
                    {
                        m_writeTimeSettingsStopAfterMinutes = stopAfterMinutes;

                        // check bounds
                        if (m_writeTimeSettingsStopAfterMinutes > MaxWriteStopAfterMinutes)
                        {
                            m_writeTimeSettingsStopAfterMinutes = MaxWriteStopAfterMinutes;
                        }

                        if (m_writeTimeSettingsStopAfterMinutes < MinWriteStopAfterMinutes)
                        {
                            m_writeTimeSettingsStopAfterMinutes = MinWriteStopAfterMinutes;
                        }
                    }

                    // Clamp example: 1 becomes 3 and 90 becomes 60.
                    if (getAttribute(navListingNode, AttrCalendarMailboxWrite_IntervalInMinutes, out int intervalInMinutes))
                    {
                        m_writeTimeSettingsIntervalInMinutes = intervalInMinutes;

                        // check bounds
                        if (m_writeTimeSettingsIntervalInMinutes > MaxWriteIntervalInMinutes)
                        {
                            m_writeTimeSettingsIntervalInMinutes = MaxWriteIntervalInMinutes;
                        }

                        if (m_writeTimeSettingsIntervalInMinutes < MinWriteIntervalInMinutes)
                        {
                            m_writeTimeSettingsIntervalInMinutes = MinWriteIntervalInMinutes;
                        }
                    }


                    // additionally max mailboxes
                    if (getAttribute(navListingNode, AttrCalendarMailboxWrite_MaxMailboxes, out int maxMailboxes))
                    {
                        m_writeTimeSettingsMaxMailboxes = maxMailboxes;
                        // Only positive values are clamped: -1 stays -1 and 0 stays 0 (no cap), 4
                        // becomes 10, and 7000 becomes 5000.
                        if (m_writeTimeSettingsMaxMailboxes > InactiveWriteMaxMailboxes)
                        {                            
                            // check bounds                            
                            if (m_writeTimeSettingsMaxMailboxes > MaxWriteMaxMailboxes)
                            {
                                m_writeTimeSettingsMaxMailboxes = MaxWriteMaxMailboxes;
                            }

                            if (m_writeTimeSettingsMaxMailboxes < MinWriteMaxMailboxes)
                            {
                                m_writeTimeSettingsMaxMailboxes = MinWriteMaxMailboxes;
                            }
                        }
                    }
                }



                // mailbox write...
                listingXPath = string.Format(FormatCalendarMailboxListingNode, NodeCalendarMailboxWriteMailboxSettings);
                navListingNode = a_navigator.SelectSingleNode(listingXPath);
                if (getAttribute(navListingNode, AttrCalendarEnabled, out enabled))
                {
                    // explicit "Enabled" attribute
                    m_writeMailboxSettingsEnabled = enabled;
                }
                else if (getAttribute(navListingNode, AttrCalendarEnable, out enabled))
                {
                    // implicit "Enable" attribute
                    m_writeMailboxSettingsEnabled = enabled;
                }
                // When present, MaxMailboxes here is clamped even when it is 0, so 0 becomes 10,
                // unlike under TimeSettings; when absent, the default 500 stays.
                if (m_writeMailboxSettingsEnabled)
                {
                    if (getAttribute(navListingNode, AttrCalendarMailboxWrite_MaxMailboxes, out int maxMailboxes))
                    {
                        m_writeMailboxSettingsMaxMailboxes = maxMailboxes;

                        // check bounds                            
                        if (m_writeMailboxSettingsMaxMailboxes > MaxWriteMaxMailboxes)
                        {
                            m_writeMailboxSettingsMaxMailboxes = MaxWriteMaxMailboxes;
                        }

                        if (m_writeMailboxSettingsMaxMailboxes < MinWriteMaxMailboxes)
                        {
                            m_writeMailboxSettingsMaxMailboxes = MinWriteMaxMailboxes;
                        }
                    }

                    if (getAttribute(navListingNode, AttrCalendarMailboxWrite_IntervalInMailboxes, out int maxIntervalMailboxes))
                    {
                        m_writeMailboxSettingsIntervalInMailboxes = maxIntervalMailboxes;

                        // check bounds                            
                        if (m_writeMailboxSettingsIntervalInMailboxes > MaxWriteIntervalInMailboxes)
                        {
                            m_writeMailboxSettingsIntervalInMailboxes = MaxWriteIntervalInMailboxes;
                        }

                        if (m_writeMailboxSettingsIntervalInMailboxes < MinWriteIntervalInMailboxes)
                        {
                            m_writeMailboxSettingsIntervalInMailboxes = MinWriteIntervalInMailboxes;
                        }
                    }
                }


                // ok
                if (m_createListing)
                {
                    // Reached only without an exception. The window and the interval start now, so
                    // the first time-gated write needs more than IntervalInMinutes to have passed.
                    m_active = true;
                    m_firstWrite = DateTime.UtcNow;
                    m_lastWrite = DateTime.UtcNow;
                }
            }
            catch
            {
                // on any error clear mailbox listing
                clearMailboxListingSettings();
            }
        }


        /// <summary>
        /// Restores the values used when a setting is absent, and also clears m_active and restarts
        /// both timestamps; callers hold m_lock.
        /// </summary>
        private void clearMailboxListingSettings()
        {
            m_createListing = false;
            m_listingFileName = null;
            m_listingMaxEntries = DefaultMaxEntries;
            m_listingMaxFileEntries = 0;
            m_listingDirectory = null;

            m_writeTimeSettingsEnabled = false;
            m_writeTimeSettingsIntervalInMinutes = DefaultWriteIntervalInMinutes;
            m_writeTimeSettingsStopAfterMinutes = DefaultWriteStopAfterMinutes;
            m_writeTimeSettingsMaxMailboxes = InactiveWriteMaxMailboxes;

            m_writeMailboxSettingsEnabled = false;
            m_writeMailboxSettingsIntervalInMailboxes = InactiveWriteMaxMailboxes; // default: inactive
            // 500 applies when MailboxSettings is enabled without a MaxMailboxes attribute.
            m_writeMailboxSettingsMaxMailboxes = DefaultWriteMaxMailboxes;


            // With m_active false, CheckAndWriteIfApplicable returns false until a successful read
            // sets it again.
            m_active = false;
            m_firstWrite = DateTime.UtcNow;
            m_lastWrite = DateTime.UtcNow;
        }


        /// <summary>
        /// Copies every setting and the write-window state, including m_active and both timestamps,
        /// while holding the source's lock. The copy gets its own m_lock from the field
        /// initializer, so the two objects lock independently afterwards.
        /// </summary>
        public CalendarUserDataListing Clone()
        {
            lock (m_lock)
            {
                return new CalendarUserDataListing()
                {
                    m_createListing = m_createListing,
                    m_listingDirectory = m_listingDirectory,
                    m_listingFileName = m_listingFileName,
                    m_listingMaxEntries = m_listingMaxEntries,
                    m_listingMaxFileEntries = m_listingMaxFileEntries,

                    m_writeMailboxSettingsEnabled = m_writeMailboxSettingsEnabled,
                    m_writeMailboxSettingsMaxMailboxes = m_writeMailboxSettingsMaxMailboxes,
                    m_writeMailboxSettingsIntervalInMailboxes = m_writeMailboxSettingsIntervalInMailboxes,

                    m_writeTimeSettingsEnabled = m_writeTimeSettingsEnabled,
                    m_writeTimeSettingsStopAfterMinutes = m_writeTimeSettingsStopAfterMinutes,
                    m_writeTimeSettingsIntervalInMinutes = m_writeTimeSettingsIntervalInMinutes,
                    m_writeTimeSettingsMaxMailboxes = m_writeTimeSettingsMaxMailboxes,

                    m_active = m_active,
                    m_firstWrite = m_firstWrite,
                    m_lastWrite = m_lastWrite
                };
            }
        }


        /// <summary>
        ///  write listing ...
        /// </summary>
        /// <param name="a_mailboxList"></param>
        /// <returns></returns>
        public bool Write(GraphMailboxList a_mailboxList)
        {
            // Null or empty lists return false without touching the file system.
            if (a_mailboxList == null)
            {
                return false;
            }
            if (a_mailboxList.Count < 1)
            {
                return false;
            }

            // An exception from getDirectory or the writer ends all remaining attempts and returns
            // false.
            try
            {
                var directory = getDirectory();


                // 3 retries
                for (int retry = 0; retry < 3; retry++)
                {
                    // Each attempt gets a fresh timestamp and a counter suffix of .count0, .count1
                    // or .count2, so a retry never reuses the name of the attempt before it, even
                    // within one millisecond.
                    string filename = createFilename(retry);

                    // A false result moves on to the next name; after three false results Write
                    // returns false.
                    if (GraphMailboxWriter.Write(directory, filename, a_mailboxList, false))
                    {
                        return true;
                    }
                }
            }
            catch
            {

            }

            return false;
        }


        /// <summary>
        /// Same as Write but holding m_lock, so it cannot overlap ReadSettings, Clear or Clone on
        /// this instance.
        /// </summary>
        public bool WriteSynchronized(GraphMailboxList a_mailboxList)
        {
            lock (m_lock)
            {
                return Write(a_mailboxList);
            }
        }


        /// <summary>
        /// Writes only through checkWriteTimeSettings, so with TimeSettings disabled it returns
        /// false without calling the provider. The provider runs only when the time gate allows a
        /// write. m_active and m_createListing are read here without m_lock.
        /// </summary>
        public bool CheckAndWriteIfApplicable(Func<GraphMailboxList> a_mailboxProviderFunc)
        {
            if (!m_active)
            {
                return false;
            }
            if (!m_createListing)
            {
                return false;
            }
            if (a_mailboxProviderFunc == null)
            {
                return false;
            }


            // maxMailboxesToWrite receives m_writeTimeSettingsMaxMailboxes; a provider exception
            // or a null list counts as no write.
            var resultTimeSettings = checkWriteTimeSettings((maxMailboxesToWrite) =>
            {
                GraphMailboxList mailboxList = null;
                try
                {
                    mailboxList = a_mailboxProviderFunc();
                }
                catch { }

                if (mailboxList == null)
                {
                    return false;
                }

                try
                {
                    int count = mailboxList == null ? 0 : mailboxList.Count; ;
                    // write listing ...
                    var doWrite = Write(mailboxList);
                    // Example: with a cap of 10, a successful write of 12 mailboxes sets m_active
                    // false and stops later writes, while 8 mailboxes keep writing on. A failed
                    // write never deactivates.
                    if (doWrite && maxMailboxesToWrite > 0)
                    {
                        // deactivate
                        if (count >= maxMailboxesToWrite)
                        {
                            m_active = false;
                        }
                    }
                    return doWrite;
                }
                catch
                {

                }
                return false;
            });


            var checkedOk = resultTimeSettings.Item1;
            var write = resultTimeSettings.Item2;

            // Item1 false means the time gate was evaluated and Item2 reports whether a write
            // happened; Item1 true (time settings disabled) yields false.
            if (!checkedOk)
            {
                return write;
            }

            return false;
        }


        /// <summary>
        /// Example with the defaults 5 and 30 after a read at 10:00: a call at 10:04 skips, and one
        /// at 10:06 writes and moves m_lastWrite. The next write then needs a call after 10:11, and
        /// any call after 10:30 clears m_active.
        /// </summary>
        protected Tuple<bool, bool> checkWriteTimeSettings(Func<int, bool> a_writeFunc)
        {
            if (!m_writeTimeSettingsEnabled)
            {
                return new Tuple<bool, bool>(true, false);
            }

            var now = DateTime.UtcNow;

            // bounds
            var upper = m_firstWrite.AddMinutes(m_writeTimeSettingsStopAfterMinutes);
            // Past the window writing stops until settings are read again, because ReadSettings is
            // the only place that sets m_active back to true.
            if (now > upper)
            {
                m_active = false;
                // no more writing
                return new Tuple<bool, bool>(false, false);
            }


            // inside ?
            var lower = m_lastWrite.AddMinutes(m_writeTimeSettingsIntervalInMinutes);
            // The call must come strictly later than m_lastWrite plus the interval; a call exactly
            // at that boundary writes nothing.
            if (now <= lower)
            {
                return new Tuple<bool, bool>(false, false);
            }


            var writeFunc = a_writeFunc;
            if (writeFunc == null)
            {
                return new Tuple<bool, bool>(false, false);
            }

            // Set before calling writeFunc, so a failed or throwing write still waits a full
            // interval before the next attempt.
            m_lastWrite = DateTime.UtcNow;
            try
            {
                // Passes the time-settings cap, m_writeTimeSettingsMaxMailboxes, as the
                // deactivation limit.
                var write = writeFunc(m_writeTimeSettingsMaxMailboxes);
                return new Tuple<bool, bool>(false, write);
            }
            catch
            {

            }

            return new Tuple<bool, bool>(false, false);
        }


        private string getDirectory()
        {
            return getDirectory(m_listingDirectory);
        }


        /// <summary>
        /// Uses the given directory only if it is non-blank and exists, and an exception from the
        /// existence check falls through. Otherwise it returns a temp subfolder of the user
        /// profile, which is neither created nor checked here.
        /// </summary>
        private static string getDirectory(string a_directory)
        {
            if (!string.IsNullOrWhiteSpace(a_directory))
            {
                try
                {
                    if (System.IO.Directory.Exists(a_directory))
                    {
                        return a_directory;
                    }
                }
                catch { }
            }

            // temp folder
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "temp");
        }


        /// <summary>
        /// The calendar name is fixed, so every listing file name starts with
        /// Office365.MailboxListing.
        /// </summary>
        private string createFilename(int a_counter)
        {
            return createFilename("Office365", a_counter);
        }


        /// <summary>
        /// Returns null for a blank calendar name or a formatting exception; no file extension is
        /// added.
        /// </summary>
        private static string createFilename(string a_calendarName, int a_counter)
        {
            if (string.IsNullOrWhiteSpace(a_calendarName))
            {
                return null;
            }

            try
            {
                string name = string.Format("{0}.MailboxListing", a_calendarName);

                // UTC time filename
                DateTime nowUTC = DateTime.UtcNow;
                // Milliseconds are appended unpadded right after the seconds: 7 ms ends the
                // timestamp with 7 and 123 ms with 123, followed by .count and the retry counter.
                return string.Format("{0}.ts{1}{2}.count{3}", name, nowUTC.ToString("yyyy-MM-dd-HH-mm-ss"), nowUTC.Millisecond, a_counter);
            }
            catch
            {

            }

            return null;
        }

    }




}
