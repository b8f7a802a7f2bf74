/*
 * Resolves folder and file paths (the per-user local application data folder, the executing
 * assembly's folder, the temp folder) and reads or writes whole text files. The directory helpers
 * go through ExistsDirectory, which creates a missing folder, so asking for a subfolder can create
 * it on disk. The public members take an optional log and pass it through ATLogVerifier. On any
 * exception they log it and return null or false instead of throwing. TryGetFullpath chains
 * GetLocalDirectory and GetTempDirectory to locate a bare file name.
 */
#region USING_DIRECTIVES
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

using CALBEREL.Atlas.Log;
#endregion USING_DIRECTIVES


namespace CALBEREL.Atlas.EWS
{
    public class EWSFile
    {
        #region construction/access of access
        protected EWSFile()
        {
        }
        #endregion construction/access of access

        #region protectedFunctions
        /// <summary>
        /// Despite returning a plain bool, this creates the folder when it is missing: true means
        /// it existed or was just created, false means an empty path or a failure that was logged.
        /// </summary>
        protected static bool ExistsDirectory(string a_dir, IATLog a_log = null)
        {
            if (string.IsNullOrEmpty(a_dir)) { return false; }


            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                string fullPath = a_dir;
                if (Directory.Exists(fullPath)) { return true; }

                Directory.CreateDirectory(fullPath);
                return true;
            }
            catch (Exception e) { logger.ERROR(e); }
            return false;
        }

        /// <summary>
        /// A blank subfolder returns the LocalApplicationData folder itself and creates nothing.
        /// Otherwise the combined path is returned; when a_createIfNecessary is true the folder is
        /// created, and null comes back if that fails.
        /// </summary>
        public static string GetUserLocalDirectory(string a_localSubdir, bool a_createIfNecessary, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                if (string.IsNullOrWhiteSpace(a_localSubdir)) { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }

                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), a_localSubdir);
                if (a_createIfNecessary == true)
                {
                    return ExistsDirectory(path) == true ? path : null;
                }
                else
                {
                    return path;
                }
            }
            catch (Exception e) { logger.ERROR(e); }
            return null;
        }

        /// <summary>
        /// Resolves the assembly folder like the public overload below, then appends an optional
        /// subfolder, creating it if missing; null when it cannot be created.
        /// </summary>
        protected static string GetLocalDirectory(string a_subdir, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                Assembly.GetExecutingAssembly();
                string fullPathExecutable = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                if (string.IsNullOrEmpty(fullPathExecutable)) { return null; }

                fullPathExecutable = fullPathExecutable.Replace("file:\\", "");
                if (string.IsNullOrEmpty(a_subdir)) { return fullPathExecutable; }

                string subDir = Path.Combine(fullPathExecutable, a_subdir);
                if (ExistsDirectory(subDir) == true) { return subDir; }
            }
            catch (Exception e) { logger.ERROR(e); }
            return null;
        }

        public static string GetLocalDirectory(IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                Assembly.GetExecutingAssembly();
                string fullPathExecutable = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                if (string.IsNullOrEmpty(fullPathExecutable)) { return null; }

                fullPathExecutable = fullPathExecutable.Replace("file:\\", "");
                return fullPathExecutable;
            }
            catch (Exception e) { logger.ERROR(e); }
            return null;
        }

        /// <summary>
        /// Returns the system temp path, or null if it comes back empty or the call throws.
        /// </summary>
        public static string GetTempDirectory(IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                string path = System.IO.Path.GetTempPath();
                return string.IsNullOrEmpty(path) == true ? null : path;
            }
            catch (Exception e) { logger.ERROR(e); }
            return null;
        }


        /// <summary>
        /// Blank names give null before any logging setup. With bCheckExists false, the combined
        /// path is returned without touching the disk; with true, it must name an existing file or
        /// null is returned.
        /// </summary>
        public static string GetFullpath(string a_dir, string a_file, bool bCheckExists, IATLog a_log = null)
        {
            if (string.IsNullOrWhiteSpace(a_dir)) { return null; }
            if (string.IsNullOrWhiteSpace(a_file)) { return null; }


            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                // Path.Combine returns a_file alone when it is already rooted, so an absolute file
                // name ignores a_dir.
                string path = Path.Combine(a_dir, a_file);
                if (bCheckExists == false) { return path; }
                return File.Exists(path) == true ? path : null;
            }
            catch (Exception e) { logger.ERROR(e); }
            return null;
        }

        public static string GetFullpath(string a_dir, string a_file, IATLog a_log = null)
        {
            return GetFullpath(a_dir, a_file, false, a_log);
        }

        public static string GetExistingFullpath(string a_dir, string a_file, IATLog a_log = null)
        { 
            return GetFullpath(a_dir, a_file, true, a_log); 
        }

        /// <summary>
        /// Overwrites any existing file at a_fullpath; false for an empty path or an IO error,
        /// which is logged.
        /// </summary>
        public static bool WriteText(string a_fullpath, string a_data, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                if (string.IsNullOrEmpty(a_fullpath)) { return false; }
                File.WriteAllText(a_fullpath, a_data);
                return true;
            }
            catch (Exception e) { logger.ERROR(e); }
            return false;
        }

        /// <summary>
        /// The result may be an empty string for an empty file; null means an empty path or a read
        /// error.
        /// </summary>
        public static string ReadText(string a_fullpath, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                if (string.IsNullOrEmpty(a_fullpath)) { return null; }
                return File.ReadAllText(a_fullpath);
            }
            catch (Exception e) { logger.ERROR(e); }
            return null;
        }

        /// <summary>
        /// Accepts either a bare name, looked up first in the assembly folder and then in the temp
        /// folder, or a path with a drive colon, which is only checked for existence.
        /// </summary>
        public static string TryGetFullpath(string a_fileOrFullpath, IATLog a_log = null)
        {
            if (string.IsNullOrWhiteSpace(a_fileOrFullpath)) { return null; }


            IATLog logger = ATLogVerifier.Verify(a_log);
            try
            {
                // A colon at index 1 or later marks a full path such as 'C:\data.xml' (colon at
                // 1); 'data.xml' gives -1 and takes the search branch.
                if (a_fileOrFullpath.IndexOf(":") < 1)
                {                                             
                    string localDir = Path.Combine(GetLocalDirectory(logger),      a_fileOrFullpath);
                    if (File.Exists(localDir))                                  { return localDir; }

                    string tempDir   = Path.Combine(GetTempDirectory(logger),       a_fileOrFullpath);
                    if (File.Exists(tempDir))                                   { return tempDir; }
                    return null;
                }
                else 
                {
                    if (File.Exists(a_fileOrFullpath))  { return a_fileOrFullpath; }
                    return null;
                }
            }
            catch (Exception e) { logger.ERROR(e); }
            return null;
        }




        /// <summary>
        /// Unlike ReadText, an existing but empty file counts as failure: true only when the
        /// content is non-empty. Every exception is swallowed without logging, leaving a_data null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch general exceptions here.")]
        protected static bool ReadFile(string a_fullPath, out string a_data)
        {
            a_data = null;
            try
            {
                StreamReader reader = File.OpenText(a_fullPath);
                string data = reader.ReadToEnd();
                reader.Close();
                if (!string.IsNullOrEmpty(data))
                {
                    a_data = data;
                    return true;
                }
            }
            catch { }
            return false;
        }
        #endregion protectedFunctions

    }
}
