/*
 * Builds file names and full paths for test log files. CreateFilename stamps a name with the
 * current UTC time, its milliseconds and a counter. CreateTestFullpath places that name in a
 * directory, using the temp path when none is given, and appends a suffix. The shorter overloads
 * supply the default suffix, and the name-only form also supplies a "test" folder under the temp
 * path, which GetDefaultTestDirectory creates when it is missing. Failures are swallowed and
 * surface as null, or as "./" for the directory.
 */
using System;
using System.IO;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.CalendarSync.Logging
{
    /// <summary>
    /// Helper functions to create test log file names and paths
    /// </summary>
    internal class O365LogHelper
    {
        public const string DefaultSuffix = "o365.test.txt";

        public static string CreateFilename(string a_name, int a_counter)
        {
            if (string.IsNullOrWhiteSpace(a_name))
            {
                return null;
            }

            try
            {
                var prefix = a_name;
                var now = DateTime.UtcNow;
                // Milliseconds are appended without padding; for example, name "sync" at
                // 12:05:09.042 UTC with counter 3 gives "sync.ts<yyyy-MM-dd>-12-05-0942.count3".
                var result = $"{prefix}.ts{now.ToString("yyyy-MM-dd-HH-mm-ss")}{now.Millisecond}.count{a_counter}";
                return result;
            }
            catch
            {
            }

            return null;
        }

        public static string CreateTestFullpath(string a_dir, string a_name, string a_fileSuffix, int a_counter)
        {
            try
            {
                // A blank name makes fileName null, and Path.Combine throws on a null part, so the
                // catch below returns null.
                var fileName = CreateFilename(a_name, a_counter);

                var dir = a_dir;
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.GetTempPath();
                }
                var result = Path.Combine(dir, fileName);
                if (string.IsNullOrEmpty(a_fileSuffix))
                {
                    return result;
                }

                // One-character suffixes such as "x" or "." are dropped.
                if (a_fileSuffix.Length < 2)
                {
                    //not a valid file suffix => ignore it!
                    return result;
                }

                // A leading dot is kept as is, while "txt" becomes ".txt". The default suffix
                // therefore ends a path with ".count0.o365.test.txt".
                if ('.' == a_fileSuffix[0])
                {
                    return $"{result}{a_fileSuffix}";
                }

                return $"{result}.{a_fileSuffix}";
            }
            catch
            {
            }

            return null;
        }

        public static string CreateTestFullpath(string a_dir, string a_name, int a_counter = 0)
        {
            return CreateTestFullpath(a_dir, a_name, DefaultSuffix, a_counter);
        }

        public static string CreateTestFullpath(string a_name, int a_counter = 0)
        {
            return CreateTestFullpath(GetDefaultTestDirectory(null), a_name, DefaultSuffix, a_counter);
        }

        public static string GetDefaultTestDirectory(IATLog a_log = null)
        {
            var logger = a_log.Verify();
            try
            {
                // Directory.CreateDirectory below is reached only when the folder is missing.
                var result = Path.Combine(Path.GetTempPath(), "test");
                if (Directory.Exists(result))
                {
                    return result;
                }

                Directory.CreateDirectory(result);
                return result;
            }
            catch (Exception e)
            {
                logger.ERROR(e);
            }

            // A relative current-directory path is returned when the folder cannot be created.
            return "./";
        }
    }
}
