/*
 * Provides static path and file helpers for output writers, reached only through derived classes
 * because the constructor is protected. They resolve a file beside the executing assembly and
 * check for or create a file in a directory. They also build temp or per-user local application
 * data folders, creating them on request through ExistsDirectory. Most helpers catch exceptions,
 * log them through a log passed through ATLogVerifier.Verify, and answer with null or false
 * instead of throwing, so callers test the result rather than catch.
 */
using System;
using System.IO;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.ClientSync.Calendar.Output
{
    public class O365MailboxFileHelper
    {
        /// <summary>
        /// This path is relative to the local application data folder, and the backslashes make it
        /// a Windows path.
        /// </summary>
        public const string TraceOutputDir = "calberel\\o365\\trace";

        protected O365MailboxFileHelper()
        {
        }

        /// <summary>
        /// Resolves the trace folder under local application data; when creation is requested, it
        /// returns null if the folder cannot be made.
        /// </summary>
        protected static string GetDefaultTraceDirectory(bool a_createIfNecessary)
        {
            return GetUserLocalDirectory(
                    TraceOutputDir,
                    a_createIfNecessary);
        }

        /// <summary>
        /// Returns the full path of a file in the executing assembly's folder only if that file
        /// exists; it returns null for an empty name, a missing file or any exception.
        /// </summary>
        protected static string GetLocalFullpath(string a_filename, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_filename))
            {
                return null;
            }

            try
            {
                var executingAssembly = Assembly.GetExecutingAssembly();

                var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                if (String.IsNullOrEmpty(dir))
                {
                    return null;
                }

                // The directory taken from the CodeBase URI still carries a 'file:\' prefix, which
                // is removed here to leave a plain file-system path.
                dir = dir.Replace("file:\\", "");

                var fullpath = Path.Combine(dir, a_filename);
                if (string.IsNullOrEmpty(fullpath))
                {
                    return null;
                }

                // verify its existance
                if (File.Exists(fullpath))
                {
                    return fullpath;
                }

                return null;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }

            return null;
        }

        /// <summary>
        /// Unlike CreateFullpath, this only looks the file up: it returns the combined path when
        /// the file already exists and null otherwise.
        /// </summary>
        protected static string GetFullpath(string a_dir, string a_filename, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            if (string.IsNullOrEmpty(a_dir))
            {
                return null;
            }

            if (string.IsNullOrEmpty(a_filename))
            {
                return null;
            }

            try
            {
                var filename = Path.Combine(a_dir, a_filename);

                if (string.IsNullOrWhiteSpace(filename))
                {
                    return null;
                }

                if (File.Exists(filename))
                {
                    return filename;
                }

                return null;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }

            return null;
        }

        /// <summary>
        /// Returns a path to a file that exists afterwards: an existing file is returned untouched,
        /// and a missing one is created empty. Null means bad input or a failed create.
        /// </summary>
        protected static string CreateFullpath(string a_dir, string a_filename, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            if (string.IsNullOrEmpty(a_dir))
            {
                return null;
            }

            if (string.IsNullOrEmpty(a_filename))
            {
                return null;
            }

            try
            {
                var filename = Path.Combine(a_dir, a_filename);
                if (string.IsNullOrWhiteSpace(filename))
                {
                    return null;
                }

                if (File.Exists(filename))
                {
                    return filename;
                }

                // File not exists
                var fileStream = File.Create(filename);
                if (fileStream == null)
                {
                    return null;
                }

                // Close file
                fileStream.SafeDispose();
                return filename;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }

            return null;
        }

        /// <summary>
        /// An empty subfolder returns the temp root itself; otherwise the combined path is returned
        /// whether or not creating the folder succeeded.
        /// </summary>
        protected static string GetTempDirectory(string a_subdir, bool a_createIfNecessary, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            try
            {
                var tempDir = Path.GetTempPath();

                if (string.IsNullOrEmpty(a_subdir))
                {
                    return tempDir;
                }

                var localDir = Path.Combine(tempDir, a_subdir);

                if (a_createIfNecessary)
                {
                    var result = ExistsDirectory(localDir);
                    return localDir;
                }
                else
                {
                    return localDir;
                }
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }

            return null;
        }

        /// <summary>
        /// A blank subfolder yields the local application data root. Otherwise
        /// 'calberel\o365\trace', for example, becomes that root plus the subfolder. With creation
        /// requested, null is returned if the folder cannot be made; without it, the path is
        /// returned unchecked.
        /// </summary>
        protected static string GetUserLocalDirectory(string a_localSubdir, bool a_createIfNecessary, IATLog a_log = null)
        {
            var log = ATLogVerifier.Verify(a_log);

            try
            {
                if (string.IsNullOrWhiteSpace(a_localSubdir))
                {
                    var localAppData = System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.LocalApplicationData);
                    return localAppData;
                }

                var localDir = Path.Combine(
                    System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.LocalApplicationData),
                    a_localSubdir);

                if (a_createIfNecessary)
                {
                    var result = ExistsDirectory(localDir);
                    if (result)
                    {
                        return localDir;
                    }

                    return null;
                }
                else
                {
                    return localDir;
                }
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }

            return null;
        }


        /// <summary>
        /// A missing directory is created here, so true means it existed or was created, and false
        /// means empty input or a logged failure.
        /// </summary>
        protected static bool ExistsDirectory(string a_dir, IATLog a_log = null)
        {
            if (string.IsNullOrEmpty(a_dir))
            {
                return false;
            }

            var log = ATLogVerifier.Verify(a_log);

            bool result = false;
            try
            {
                var dir = a_dir;
                if (Directory.Exists(dir))
                {
                    return true;
                    // Folder exists
                }

                result = false;
                Directory.CreateDirectory(dir);
                return true;
            }
            catch (Exception e)
            {
                log.ERROR(e);
            }

            return result;
        }

        /// <summary>
        /// File.CreateText creates or overwrites the file; any exception is swallowed and reported
        /// as false.
        /// </summary>
        protected static bool WriteText(string a_fullPath, string a_data)
        {
            try
            {
                var sw = File.CreateText(a_fullPath);
                sw.Write(a_data);
                sw.Close();
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
