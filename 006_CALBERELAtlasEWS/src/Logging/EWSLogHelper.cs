using CALBEREL.Atlas.Log;
using System;
using System.Diagnostics;
using System.IO;

namespace CALBEREL.Atlas.EWS.Logging
{
//===================================================================
internal class
EWSLogHelper
{
    // Constants

    public const string
    DefaultSuffix = "ews.lib.txt";

    // Operations

    /** <summary>Create a base filename.</summary>
     *  <returns>Return a unique filename for logging.</returns>
     */
    public static string
    CreateFilename(string a_name, int a_counter, IATLog a_logger = null)
    {
        // A blank name yields null. CreateTestFullpath then hands null to Path.Combine, which
        // throws, and that method returns null from its catch.
        if (string.IsNullOrWhiteSpace(a_name))
        {
            return null;
        }

        IATLog logger = ATLogVerifier.Verify(a_logger);
        try
        {
            // Get a uniq filename
            string filename = a_name;
            int processId = Process.GetCurrentProcess().Id;
            DateTime now = DateTime.UtcNow;
            // For name "EwsLib", process id 1234 and counter 5 the tail is ".count12345". The
            // milliseconds follow the seconds with no separator and no zero padding, so 7 ms adds
            // "7" and 70 ms adds "70".
            return
                string.Format("{0}.ts{1}{2}.count{3}{4}",
                    filename,
                    now.ToString("yyyy-MM-dd-HH-mm-ss"),
                    now.Millisecond,
                    processId,
                    a_counter);
        }
        catch(Exception ex)
        {
            logger.ERROR(ex, null, ATLogLevel.Error);
        }

        return null;
    }

    /** <summary>Get test directory.</summary>
     *  <returns>Return full pathname to the logfile, null on errors.</returns>
     *  <remarks>If no suffix provided, default will be used.</remarks>
     */
    public static string
    CreateTestFullpath(string a_dir, string a_name, string a_fileSuffix, int a_counter, IATLog a_logger = null)
    {
        IATLog logger = ATLogVerifier.Verify(a_logger);
        try
        {
            string filename = CreateFilename(a_name, a_counter);
            string directory = a_dir;
            // A null or empty directory falls back to the system temp path itself, not its "lib"
            // subfolder.
            if (string.IsNullOrEmpty(directory))
            {
                // Use system temp directory
                directory = Path.GetTempPath();
            }

            string                                                                                                                                                                                                                          temp = Path.Combine(directory, filename);
            if (string.IsNullOrEmpty(a_fileSuffix))
            {
                return temp;
            }

            // Append a suffix
            if (a_fileSuffix.Length < 2)
            {
                return temp;
            }
            // ".log" is appended as given, while "txt" becomes ".txt".
            if ('.' == a_fileSuffix[0])
            {
                // Well formated
                return string.Format("{0}{1}", temp, a_fileSuffix);
            }

            // No '.', add one
            return string.Format("{0}.{1}", temp, a_fileSuffix);
        }
        catch(Exception ex)
        {
            logger.ERROR(ex, null, ATLogLevel.Error);
        }

        return null;
    }

    /** <summary>Get test directory.</summary>
     *  <returns>Return full pathname to the logfile, null on errors.</returns>
     *  <remarks>Default is used for logfile suffix.</remarks>
     */
    public static string
    CreateTestFullpath(string a_dir, string a_name, int a_counter = 0)
    {
        // DefaultSuffix has no leading dot, so the result ends in ".ews.lib.txt".
        return CreateTestFullpath(a_dir, a_name, DefaultSuffix, a_counter);
    }

    /** <summary>Get default test directory and filename.</summary>
     *  <returns>Return full pathname to the logfile, null on errors.</returns>
     *  <remarks>Default is used for logfile name and suffix.</remarks>
     */
    public static string
    CreateTestFullpath(string a_name, int a_counter = 0)
    {
        string dir = GetDefaultTestDirectory();

        return CreateTestFullpath(dir, a_name, DefaultSuffix, a_counter);
    }

    /** <summary>Get default test directory.</summary>
     *  <returns>Return the directory path, or "./" on error.</returns>
     */
    public static string
    GetDefaultTestDirectory(IATLog a_logger = null)
    {
        IATLog logger = ATLogVerifier.Verify(a_logger);
        try
        {   // Make sure that the directory exists
            // The folder is created on first use. If that fails, the caller gets "./", which is
            // relative to the process working directory.
            var temp = System.IO.Path.GetTempPath();
            var path = System.IO.Path.Combine(temp, "lib");

            if (Directory.Exists(path))
            {
                return path;
            }
            Directory.CreateDirectory(path);

            return path;
        }
        catch(Exception ex)
        {
            logger.ERROR(ex);
        }
        return "./";
    }
}
}   // namespace CALBEREL.Atlas.EWS.Logging
