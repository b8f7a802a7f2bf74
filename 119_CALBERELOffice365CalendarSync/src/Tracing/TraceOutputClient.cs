/*
 * Writes calendar appointment data as XML text files into a local directory, by default a trace
 * folder under the user's local application data, optionally inside an o365 subfolder. A caller
 * constructs the client, calls Open to settle the target directory and make sure it exists, then
 * calls UpdateAppointments or one of the Write overloads. The instance overloads check the
 * directory and take the instance lock, then hand off to the static Write. That method serializes
 * the data, builds a time-stamped file name with CreateFullpath and retries with a higher counter
 * when that file already exists. Failures are logged and reported as false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Office365.CalendarSync.Tracing {
    // Its responsibility is very specific and has nothing to do with outlook or Office365.
    // Just write a xml to the local AppData folder.
    // Optional this implementation may determine the correct folder by itself.
    public class TraceOutputClient {
        /// <summary>
        /// Number of file name candidates tried per item, counters 0 through 4; after the last one
        /// the write gives up and returns false.
        /// </summary>
        public const int MaxRetries = 5;
        public const string OutSubdirectoryName = "o365";
        public const string DefaultFileSuffix = "xml";
        public const string TraceOutputDir = "trace";

        /// <summary>
        /// Uses the default trace directory with the o365 subfolder enabled; nothing is created on
        /// disk until Open is called.
        /// </summary>
        public TraceOutputClient(IATLog a_log) {
            m_log = ATLogVerifier.Verify(a_log);
            m_useOutSubdirectory = true;
            m_fileSuffix = DefaultFileSuffix;
            m_userDirectory = GetDefaultTraceDirectory();
        }

        /// <summary>
        /// A null, empty or whitespace directory falls back to the default trace directory.
        /// </summary>
        public TraceOutputClient(string a_userDir, bool a_useOutSubdir, IATLog a_log) {
            m_log = ATLogVerifier.Verify(a_log);
            m_useOutSubdirectory = a_useOutSubdir;
            m_fileSuffix = DefaultFileSuffix;
            m_userDirectory = a_userDir;

            if (string.IsNullOrWhiteSpace(m_userDirectory)) {
                m_userDirectory = GetDefaultTraceDirectory();
            }
        }

        public void Dispose() { }

        /// <summary>
        /// Stays null until Open or this setter fills it, and the Write methods refuse to run while
        /// it is blank; setting it before Open makes Open keep it instead of the constructor
        /// directory.
        /// </summary>
        public string TraceDirectory {
            get { return m_directory; }
            set { m_directory = value; }
        }

        public bool UseOutSubdirectory {
            get { return m_useOutSubdirectory; }
            protected set { m_useOutSubdirectory = value; }
        }

        public string FileSuffix {
            get { return m_fileSuffix; }
            set { m_fileSuffix = value; }
        }

        /// <summary>
        /// Must run before writing: it copies the constructor directory into TraceDirectory when
        /// that is unset, then checks or creates the target folder, including the o365 subfolder
        /// when enabled, and logs and returns false on error.
        /// </summary>
        public bool Open() {
            try {
                if (string.IsNullOrEmpty(m_directory)) {
                    m_directory = m_userDirectory;
                }
                return ExistsDirectory(m_directory, m_useOutSubdirectory, Logger);
            }
            catch (Exception ex) {
                Logger.ERROR(ex);
            }

            return false;
        }

        public bool UpdateAppointments(CalendarAppointmentListData a_data) {
            if (null == a_data)
                return false;
            return Write(a_data);
        }

        public bool Write(CalendarAppointmentListData a_appointmentData) {
            if (string.IsNullOrWhiteSpace(m_directory)) {
                Logger.WARNING("Write impossible. No directory provided.");
                return false;
            }

            // The lock keeps writes from this instance one at a time, so two calls cannot both see
            // the same candidate file name as free and race to create it.
            lock (m_lock) {
                if (Write(m_directory, m_fileSuffix, m_useOutSubdirectory, a_appointmentData, Logger)) {
                    return true;
                }
            }

            return false;
        }

        public bool Write(List<CalendarAppointmentListData> a_appointmentList) {
            if (string.IsNullOrWhiteSpace(m_directory)) {
                Logger.WARNING("Write impossible. No directory provided.");
                return false;
            }

            var list = a_appointmentList;
            if (null == list) {
                return false;
            }

            // An empty list counts as a failure, not as nothing to do.
            if (list.Count < 1) {
                return false;
            }

            lock (m_lock) {
                try {
                    var bSuccess = true;
                    // Every item is attempted even after an earlier failure; the result is true
                    // only if each one was written.
                    foreach (var d in list) {
                        var b = Write(m_directory, m_fileSuffix, m_useOutSubdirectory, d, Logger);
                        bSuccess &= b;
                    }

                    return bSuccess;
                }
                catch (Exception ex) {
                    Logger.ERROR(ex);
                }
            }

            return false;
        }

        protected static bool Write(string a_dir, string a_fileSuffix, bool a_useOutSubdir,
            CalendarAppointmentListData a_appointmentData, IATLog a_log = null) {
            if (string.IsNullOrEmpty(a_dir)) {
                return false;
            }

            if (null == a_appointmentData) {
                return false;
            }

            var log = ATLogVerifier.Verify(a_log);
            try {
                var s = a_appointmentData.ToXml();
                if (string.IsNullOrEmpty(s)) {
                    return false;
                }

                // We try to create a unique file name,
                // but we may loop multiple calls, in case the same
                // filename does occur.
                for (var i = 0; i < MaxRetries; ++i) {
                    var fullPath = CreateFullpath(a_dir, a_fileSuffix, a_useOutSubdir, a_appointmentData, i, log);
                    // A null path means the name could not be built, and trying another counter
                    // would not help.
                    if (string.IsNullOrEmpty(fullPath)) {
                        break;
                    }

                    // An existing file moves on to the next counter, and a failed write also falls
                    // through to the next counter.
                    if (File.Exists(fullPath))
                        continue;

                    if (writeFile(fullPath, s, null)) {
                        return true;
                    }
                }
            }
            catch (Exception ex) {
                log.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// File.CreateText creates or overwrites, which is why the caller checks for an existing
        /// file first.
        /// </summary>
        protected static bool writeFile(string a_fullPath, string a_data, IATLog a_log = null) {
            var log = ATLogVerifier.Verify(a_log);
            try {
                var f = File.CreateText(a_fullPath);
                f.Write(a_data);
                f.Close();
                return true;
            }
            catch (Exception ex) {
                log.ERROR(ex);
            }

            return false;
        }

        private static string createFilename(CalendarAppointmentListData a_appointmentData, int a_counter) {
            if (null == a_appointmentData)
                return null;

            try {
                var userGuid = a_appointmentData.UserGuid.ToString();
                var s1 = DateTime.UtcNow;
                // Example: counter 2 yields usr.<guid>.ts, then the UTC time as
                // year-month-day-hour-minute-second, then the milliseconds with no separator and
                // no zero padding, then .count2.
                return $"usr.{userGuid}.ts{s1.ToString("yyyy-MM-dd-HH-mm-ss")}{s1.Millisecond}.count{a_counter}";
            }
            catch {
            }

            return null;
        }

        protected static string CreateFullpath(string a_dir, string a_fileSuffix, bool a_useOutSubdir,
            CalendarAppointmentListData a_data, int a_counter, IATLog a_log = null) {
            var log = ATLogVerifier.Verify(a_log);
            try {
                var fileName = createFilename(a_data, a_counter);
                var dir = a_dir;

                // An empty directory falls back to the system temp path, although the instance
                // Write methods already reject a blank directory.
                if (string.IsNullOrEmpty(dir)) {
                    dir = Path.GetTempPath();
                }

                if (a_useOutSubdir) {
                    dir = Path.Combine(dir, OutSubdirectoryName);
                }

                var result = Path.Combine(dir, fileName);
                if (string.IsNullOrEmpty(a_fileSuffix)) {
                    return result;
                }

                // Empty or single-character suffixes are dropped, ".xml" is appended as is, and
                // "xml" gets a dot first, so both give name.xml.
                if (a_fileSuffix.Length < 2) {
                    return result;
                }

                if ('.' == a_fileSuffix[0]) {
                    return $"{result}{a_fileSuffix}";
                }

                return $"{result}.{a_fileSuffix}";
            }
            catch (Exception ex) {
                log.ERROR(ex);
            }

            return null;
        }

        protected static string GetDefaultTraceDirectory() {
            return GetUserLocalDirectory(TraceOutputDir);
        }

        protected static string GetUserLocalDirectory(string a_localSubdir) {
            try {
                if (string.IsNullOrWhiteSpace(a_localSubdir)) {
                    return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }

                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    a_localSubdir);
            }
            catch {
            }

            return null;
        }

        protected static string GetUserDirectory() {
            try {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            catch {
            }

            return null;
        }

        /// <summary>
        /// Returns true when the folder exists or was created; Directory.CreateDirectory also
        /// creates any missing parent folders.
        /// </summary>
        protected static bool ExistsDirectory(string a_dir, bool a_useSubdir, IATLog a_log = null) {
            if (string.IsNullOrEmpty(a_dir)) {
                return false;
            }

            var log = ATLogVerifier.Verify(a_log);
            try {
                var useDir = a_dir;
                if (a_useSubdir) {
                    useDir = Path.Combine(a_dir, OutSubdirectoryName);
                }

                if (Directory.Exists(useDir)) {
                    return true;
                }

                Directory.CreateDirectory(useDir);
                return true;
            }
            catch (Exception ex) {
                log.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Falls back to the shared module log when no log was stored.
        /// </summary>
        protected IATLog Logger => m_log ?? Log.Office365CalendarSync;

        private readonly IATLog m_log;
        private readonly object m_lock = new object();
        private readonly string m_userDirectory;
        private bool m_useOutSubdirectory;
        private string m_directory;
        private string m_fileSuffix;
    }
}
