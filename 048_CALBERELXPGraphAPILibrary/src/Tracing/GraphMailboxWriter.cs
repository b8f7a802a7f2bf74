/*
 * Serializes GraphMailboxList objects to XML and writes them to files, either through a configured
 * directory, suffix and out-subdirectory flag or through static overloads that take explicit
 * paths. The instance Write methods take the lock and delegate to the static overload that makes
 * timestamped file names, trying up to MaxRetries counter-numbered names and skipping names that
 * already exist. Each Write overload reports failure as false instead of throwing; exceptions are
 * swallowed or, when the directory is set from a config path, logged as warnings.
 */
using System;
using System.IO;

namespace CALBEREL.XPGraphAPILibrary.Tracing
{

    public class GraphMailboxWriter
    {
        /// <summary>
        /// Bounds both the immediate rewrite attempts on one fixed path and the number of
        /// counter-numbered names tried for generated file names.
        /// </summary>
        public const int MaxRetries = 5;
        public const string OutSubdirectoryName = "out";

        /// <summary>
        /// Serializes the instance methods so directory changes and writes made through one writer
        /// do not interleave.
        /// </summary>
        private readonly object m_lock = new object();

        private bool m_useOutSubdirectory = false;
        private string m_directory;
        private string m_fileSuffix;

        public GraphMailboxWriter()
        {
        }

        public string Directory
        { 
            get
            {
                return m_directory;
            }
            set
            {
                m_directory = value;
            }
        }
        public bool UseOutSubdirectory
        {
            get
            {
                return m_useOutSubdirectory;
            }
            set
            {
                m_useOutSubdirectory = value;
            }
        }
        public string FileSuffix
        {
            get
            {
                return m_fileSuffix;
            }
            set
            {
                m_fileSuffix = value;
            }
        }

        /// <summary>
        /// The directory is cleared before validation, so a null, empty or unresolvable path leaves
        /// no directory and later instance writes return false.
        /// </summary>
        public bool SetDirectoryByConfigfile(string a_fullPath)
        {
            lock (m_lock)
            {                
                m_directory = null;
                if (string.IsNullOrEmpty(a_fullPath))
                {
                    return false;
                }

                try
                {
                    // A relative path resolves against the current directory, and only its
                    // directory part is kept: "cfg/app.config" becomes the absolute path of "cfg".
                    string fullPath = Path.GetFullPath(a_fullPath);
                    m_directory = Path.GetDirectoryName(fullPath);
                    return true;
                }
                catch (Exception exc)
                {
                    Log.GraphAPI.WARNING(exc);
                }
            }
            return false;
        }

        public bool Write(GraphMailboxList a_mailboxData)
        {
            if (string.IsNullOrEmpty(m_directory))
            {
                return false;
            }
            lock (m_lock)
            {
                if (Write(m_directory, m_fileSuffix, m_useOutSubdirectory, a_mailboxData))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null or empty list returns false before anything is written.
        /// </summary>
        public bool Write(System.Collections.Generic.List<GraphMailboxList> a_mailboxList)
        {
            if (string.IsNullOrEmpty(m_directory))
            {
                return false;
            }
            var list = a_mailboxList;
            if (list == null) { return false; }
            if (list.Count < 1) { return false; }

            lock (m_lock)
            {
                try
                {
                    bool added;
                    bool allWritten = true;
                    foreach (var item in list)
                    {
                        // Writing continues after a failed item; the &= makes the result true only
                        // when every item in the list was written.
                        added = Write(m_directory, m_fileSuffix, m_useOutSubdirectory, item);
                        allWritten &= added;
                    }
                    return allWritten;
                }
                catch
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Writes an already prepared string; null or empty data, a missing directory or an
        /// existing file without overwrite permission all give false before any write.
        /// </summary>
        public static bool Write(string a_dir, string a_fileName, string a_data, bool a_overwriteExisting)
        {
            if (string.IsNullOrEmpty(a_dir))
            {
                return false;
            }
            if (string.IsNullOrEmpty(a_fileName))
            {
                return false;
            }
            if (a_data == null)
            {
                return false;
            }
            if (a_data.Length < 1)
            {
                return false;
            }
            try
            {
                if (!System.IO.Directory.Exists(a_dir))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                string xmlStr = a_data;

                string fullFilename = Path.Combine(a_dir, a_fileName);
                if (string.IsNullOrEmpty(fullFilename))
                {
                    return false;
                }
                if (!a_overwriteExisting && File.Exists(fullFilename))
                {
                    return false;
                }

                // The same path is rewritten up to MaxRetries times in a row with no pause, and
                // the method stops at the first successful write.
                for (int i = 0; i < MaxRetries; i++)
                {
                    if (writeFile(fullFilename, xmlStr))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        public static bool Write(string a_dir, string a_fileName, GraphMailboxList a_mailboxData, bool a_overwriteExisting)
        {
            if (string.IsNullOrEmpty(a_dir))
            {
                return false;
            }
            if (string.IsNullOrEmpty(a_fileName))
            {
                return false;
            }
            if (a_mailboxData == null)
            {
                return false;
            }
            try
            {
                if (!System.IO.Directory.Exists(a_dir))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            try
            {
                // Serialization happens before the path checks, so a list whose XML comes out
                // empty is rejected without touching the file.
                string xmlStr = a_mailboxData.ToXml();
                if (string.IsNullOrEmpty(xmlStr))
                {
                    return false;
                }

                string fullFilename = Path.Combine(a_dir, a_fileName);
                if (string.IsNullOrEmpty(fullFilename))
                {
                    return false;
                }
                if (!a_overwriteExisting && File.Exists(fullFilename))
                {
                    return false;
                }

                for (int i = 0; i < MaxRetries; i++)
                {
                    if (writeFile(fullFilename, xmlStr))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Builds the file name itself from a timestamp and attempt counter instead of taking one,
        /// so a caller never has to choose unique names.
        /// </summary>
        public static bool Write(string a_dir, string a_fileSuffix, bool a_useOutSubdir, GraphMailboxList a_mailboxData)
        {
            if (string.IsNullOrEmpty(a_dir))
            {
                return false;
            }
            if (a_mailboxData == null)
            {
                return false;
            }

            try
            {
                string xmlStr = a_mailboxData.ToXml();
                if (string.IsNullOrEmpty(xmlStr))
                {
                    return false;
                }

                string fullFilename;
                for (int i = 0; i < MaxRetries; i++)
                {
                    // Each attempt uses its loop index as the counter, so attempt 0 gives
                    // ".count0" and attempt 1 ".count1"; the timestamp is also taken again each
                    // time.
                    fullFilename = createFullpath(a_dir, a_fileSuffix, a_useOutSubdir, a_mailboxData, i);
                    if (string.IsNullOrEmpty(fullFilename))
                    {
                        // A null path means name building threw, and a retry would not help, so
                        // the loop ends and false is returned.
                        break;
                    }
                    // Existing files are never overwritten here; a name collision just moves on to
                    // the next counter.
                    if (File.Exists(fullFilename))
                    {
                        continue;
                    }
                    if (writeFile(fullFilename, xmlStr))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        public static bool Write(string a_fullPath, GraphMailboxList a_mailboxData, bool a_overwriteExisting)
        {
            if (a_mailboxData == null)
            {
                return false;
            }
            try
            {
                // The existence check comes before serialization, so with overwrite off and the
                // file present, ToXml is never called.
                if (File.Exists(a_fullPath) && !a_overwriteExisting)
                {
                    return false;
                }
                string xmlStr = a_mailboxData.ToXml();
                if (string.IsNullOrEmpty(xmlStr))
                {
                    return false;
                }
                return writeFile(a_fullPath, xmlStr);
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// The short form always overwrites an existing file.
        /// </summary>
        public static bool Write(string a_fullPath, GraphMailboxList a_mailboxData)
        {
            return Write(a_fullPath, a_mailboxData, true);
        }


        private static bool writeFile(string a_fullPath, string a_data)
        {
            try
            {
                // File.CreateText creates or truncates the file; a missing directory, including an
                // absent "out" subdirectory, throws here and is reported as false.
                StreamWriter txtWriter = File.CreateText(a_fullPath);
                txtWriter.Write(a_data);
                txtWriter.Close();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        private static string createFilename(GraphMailboxList a_mailboxData, int a_counter)
        {
            if (a_mailboxData == null)
            {
                return null;
            }
            try
            {
                string baseTypeName = typeof(GraphMailboxList).FullName;

                DateTime utcNow = DateTime.UtcNow;
                // The name holds the list type's full name, the UTC time to the second followed by
                // the millisecond count, and the counter; no extension is added here.
                return string.Format("usr.{0}.ts{1}{2}.count{3}", baseTypeName, utcNow.ToString("yyyy-MM-dd-HH-mm-ss"), utcNow.Millisecond, a_counter);
            }
            catch 
            {
            }
            return null;
        }

        private static string createFullpath(string a_dir, string a_fileSuffix, bool a_useOutSubdir, GraphMailboxList a_data, int a_counter)
        {
            try
            {
                string filename = createFilename(a_data, a_counter);
                string dir = a_dir;
                if (string.IsNullOrEmpty(dir))
                {
                    // An empty directory falls back to the system temp folder, though the public
                    // static caller rejects an empty directory before reaching this point.
                    dir = Path.GetTempPath();
                }
                if (a_useOutSubdir)
                {
                    // The "out" subdirectory is only combined into the path, not created.
                    dir = Path.Combine(dir, OutSubdirectoryName);
                }

                string fullPath = Path.Combine(dir, filename);
                if (string.IsNullOrEmpty(a_fileSuffix))
                {
                    return fullPath;
                }

                // A one-character suffix is ignored: "x" adds nothing, while "xml" becomes ".xml"
                // and ".xml" is appended unchanged.
                if (a_fileSuffix.Length < 2)
                {
                    return fullPath;
                }
                if ('.' ==  a_fileSuffix[0])
                {
                    return string.Format("{0}{1}", fullPath, a_fileSuffix);
                }
                else 
                {
                    return string.Format("{0}.{1}", fullPath, a_fileSuffix);
                }
            }
            catch 
            { 
            }
            return null;
        }
    }
} // NS: CALBEREL.XPGraphAPILibrary.Tracing
