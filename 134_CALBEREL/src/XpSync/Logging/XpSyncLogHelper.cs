using CALBEREL.Atlas.Log;
using System;
using System.IO;


namespace CALBEREL.XpSync.Logging
{


    /// <summary>
    /// Pom log helper.
    /// </summary>
    class XpSyncLogHelper
    {

        /// <summary>
        /// Default end of log file.
        /// </summary>
        public const string DefaultSuffix = "xpsync.test.txt";



        /// <summary>
        /// Creates unique file name. Format: name.tsyyyy-MM-dd-HH-mm-ssMillisecond.countCounter
        /// </summary>
        public static string CreateFilename(string a_name, int a_counter)
        {
            // Null, empty or whitespace names give null, which CreateTestFullpath then hands to
            // Path.Combine and ends in a null result.
            if (string.IsNullOrWhiteSpace(a_name))
            {
                return null;
            }

            try
            {
                var f1 = a_name;
                var f2 = DateTime.UtcNow;
                // Example: name "EwsTest", counter 0 at 12:05:09.007 UTC gives
                // "EwsTest.ts2024-01-02-12-05-097.count0"; milliseconds are not zero padded, so 7
                // and 70 differ in length.
                return string.Format("{0}.ts{1}{2}.count{3}", f1, f2.ToString("yyyy-MM-dd-HH-mm-ss"), f2.Millisecond, a_counter);
            }
            catch
            {


            }

            return null;
        }


        /// <summary>
        /// Creates filename and combines it with directory. If the directory is null, temp directory is used.
        /// </summary>
        public static string CreateTestFullpath(string a_dir, string a_name, string a_fileSuffix, int a_counter)
        {
            try
            {
                string fileName = CreateFilename(a_name, a_counter);

                //get and fix dir
                var dir = a_dir;
                // Empty or null directory falls back to the OS temp folder.
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.GetTempPath();
                }

                //combine dir + file
                var combined = Path.Combine(dir, fileName);

                //suffix
                if (string.IsNullOrEmpty(a_fileSuffix))
                {
                    return combined;
                }

                // A one character suffix is ignored, so "x" or "." adds nothing.
                if (a_fileSuffix.Length < 2)
                {
                    return combined;
                }

                // A leading dot is kept as is; otherwise one is inserted, so "txt" and ".txt" give
                // the same path.
                if ('.' == a_fileSuffix[0])
                {
                    return string.Format("{0}{1}", combined, a_fileSuffix);

                }
                else
                {
                    //no dot
                    return string.Format("{0}.{1}", combined, a_fileSuffix);

                }

            }
            catch
            {

            }

            // Any failure, including a null file name from CreateFilename, returns null.
            return null;

        }



        /// <summary>
        /// Creates filename and combines it with directory. If the directory is null, temp directory is used.
        /// </summary>
        public static string CreateTestFullpath(string a_dir, string a_name, int a_counter = 0)
        {
            return CreateTestFullpath(a_dir, a_name, DefaultSuffix, a_counter);
        }

        /// <summary>
        /// Creates filename and combines it with the default test directory.
        /// </summary>
        public static string CreateTestFullpath(string a_name, int a_counter = 0)
        {
            string dir = GetDefaultTestDirectory();
            return CreateTestFullpath(dir, a_name, DefaultSuffix, a_counter);
        }



        /// <summary>
        /// Gets directory used for tests: OS temp directory + "test".
        /// If the directory does not exist it is created.
        /// </summary>
        public static string GetDefaultTestDirectory(IATLog a_log = null)
        {
            // Verify supplies a log to use when none is passed, so the error below can always be
            // written.
            IATLog log = ATLogVerifier.Verify(a_log);

            //get temp dir + test
            try
            {
                string retv = Path.Combine(Path.GetTempPath(), "test");

                if (Directory.Exists(retv))
                {
                    return retv;
                }
                else
                {
                    // CreateDirectory also builds missing parents; a failure is logged and falls
                    // through to the relative fallback.
                    Directory.CreateDirectory(retv);
                    return retv;
                }


            }
            catch (Exception ex)
            {
                log.ERROR(ex);
            }
          

            // Fallback is the current working directory, so logs may land wherever the process was
            // started.
            return "./";
        }






    }
}
