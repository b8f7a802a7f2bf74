/*
 * Static path and file helpers for writing EWS output. They resolve file paths next to the
 * assembly or in a given directory, create empty files, and resolve temporary and per-user local
 * application data directories, creating directories on demand. Every helper catches its own
 * exceptions, logs them where a logger is available, and reports failure as null or false instead
 * of throwing. EWSOutputXml builds on CreateFullpath, WriteText and GetDefaultTraceDirectory to
 * place trace files under the local application data folder.
 */
using System;
using System.IO;
using System.Reflection;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.ClientSync.EWS.Output
{
    /// <summary>
    /// File helper for EWS outputs.
    /// </summary>
    public class EWSOutputFileHelper
    {
        public const string TraceOutputDir = @"calberel\calsync\trace";

        #region Helper

        /// <summary>
        /// Returns a path only when the file already exists beside the executing assembly; an empty
        /// name, a missing file or any exception gives null.
        /// </summary>
        protected static string GetLocalFullpath(string a_filename, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);
            
            if (string.IsNullOrEmpty(a_filename))
                return null;
            try
            {
                Assembly a = Assembly.GetExecutingAssembly();
                var localpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                if (string.IsNullOrEmpty(localpath))
                    return null;

                // CodeBase is a URI, so its directory name keeps a "file:\" prefix that is
                // stripped here before use as a local path.
                localpath = localpath.Replace("file:\\", "");
                var fullpath = Path.Combine(localpath, a_filename);
                if (string.IsNullOrEmpty(fullpath))
                    return null;
                if (File.Exists(fullpath))
                    return fullpath;
                return null;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Same existence check as GetLocalFullpath, but for an explicit directory.
        /// </summary>
        protected static string GetFullpath(string a_dir, string a_filename, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);

            if (string.IsNullOrEmpty(a_dir))
                return null;
            if (string.IsNullOrEmpty(a_filename))
                return null;
            try
            {
                var fullpath = Path.Combine(a_dir, a_filename);
                if (string.IsNullOrWhiteSpace(fullpath))
                    return null;
                if (File.Exists(fullpath))
                    return fullpath;
                return null;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Unlike GetFullpath, a missing file is created empty and then closed, so callers receive
        /// a path that exists. An existing file is returned untouched, not truncated.
        /// </summary>
        protected static string CreateFullpath(string a_dir, string a_filename, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);

            if (string.IsNullOrEmpty(a_dir))
                return null;
            if (string.IsNullOrEmpty(a_filename))
                return null;

            try
            {
                var fullpath = Path.Combine(a_dir, a_filename);
                if (string.IsNullOrWhiteSpace(fullpath))
                    return null;
                if (File.Exists(fullpath))
                    return fullpath;
                var file = File.Create(fullpath);
                if (file == null)
                    return null;
                file.SafeDispose();
                return fullpath;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// With no subdirectory the system temp path is returned. With one, the combined path is
        /// returned only when creation is requested, otherwise null.
        /// </summary>
        protected static string GetTempDirectory(string a_subdir, bool a_createIfNecessary, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                var di = Path.GetTempPath();
                if (string.IsNullOrEmpty(a_subdir))
                    return di;

                var subdi = Path.Combine(di, a_subdir);
                if (a_createIfNecessary)
                {
                    ExistsDirectory(subdi);
                    return subdi;
                }

                return null;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            return null;
        }


        /// <summary>
        /// A blank subdirectory yields the LocalApplicationData root. Otherwise, when creation is
        /// requested, the combined path is returned only if it exists or could be created, else
        /// null. Without creation it is returned unchecked.
        /// </summary>
        protected static string GetUserLocalDirectory(string a_localSubdir, bool a_createIfNecessary, IATLog a_log = null)
        {
            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                if (string.IsNullOrWhiteSpace(a_localSubdir))
                    return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var di = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), a_localSubdir);
                if (a_createIfNecessary)
                {
                    if (ExistsDirectory(di))
                        return di;
                    return null;
                }
                return di;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            return null;
        }

        /// <summary>
        /// Checks whether a directory exists and creates it if necessary.
        /// </summary>
        /// <param name="a_dir"></param>
        /// <returns></returns>
        protected static bool ExistsDirectory(string a_dir, IATLog a_log = null)
        {
            // An empty directory name returns false before any logger is resolved.
            if (string.IsNullOrEmpty(a_dir))
                return false;

            IATLog log = ATLogVerifier.Verify(a_log);

            try
            {
                var di = a_dir;
                if (Directory.Exists(di))
                    return true;

                // CreateDirectory also creates any missing parent folders, so a nested path like
                // the trace directory is built in one call.
                Directory.CreateDirectory(di);
                return true;
            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// File.CreateText creates the file or truncates an existing one, so prior content is
        /// replaced; any exception yields false with nothing logged.
        /// </summary>
        protected static bool WriteText(string a_fullPath, string a_data)
        {
            // Create a file to write to.
            try
            {
                var sw = File.CreateText(a_fullPath);
                sw.Write(a_data);
                sw.Close();
                return true;
            }
            catch (Exception) { } // E X C E P T I O N  I G N O R E D
            return false;
        }

        #endregion // Helper

        #region Constructor/Destructors

        /// <summary>
        /// Constructor.
        /// </summary>
        protected EWSOutputFileHelper()
        {
            // EMPTY.
        }

        /// <summary>
        /// Resolves LocalApplicationData combined with TraceOutputDir, ending in
        /// calberel\calsync\trace, and creates it only when asked.
        /// </summary>
        protected static string GetDefaultTraceDirectory(bool a_createIfNecessary)
        {
            return GetUserLocalDirectory(TraceOutputDir, a_createIfNecessary);
        }

        #endregion // Constructor/Destructors
    }
}
