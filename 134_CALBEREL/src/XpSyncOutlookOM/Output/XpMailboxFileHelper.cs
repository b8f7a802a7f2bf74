/*
 * Locates and prepares files and folders for the sync output: a file next to the running assembly,
 * a file in a given folder, the user's temp folder, the local application data folder, and a trace
 * folder beneath the latter. The helpers are static and protected, so derived classes reach them;
 * the constructor is protected as well. Most of them log exceptions through the optional logger,
 * or a default one when none is passed. They report failure by returning null or false instead of
 * throwing. GetUserLocalDirectory and GetTempDirectory rely on ExistsDirectory, which creates a
 * missing folder.
 */
namespace CALBEREL.XpSyncOutlookOM.Output
{
  using System;
  using System.IO;
  using System.Windows.Forms;

  using CALBEREL.Atlas;
  using CALBEREL.Atlas.Log;
  using System.Reflection;

  public class XpMailboxFileHelper
  {
    /// <summary>
    /// Relative path that GetDefaultTraceDirectory combines with the local application data folder.
    /// </summary>
    public const string TraceOutputDir = @"calberel\calsync\trace";

    protected XpMailboxFileHelper()
    { }

    protected static string GetDefaultTraceDirectory(bool a_createIfNecessary)
    {
      return GetUserLocalDirectory(TraceOutputDir, a_createIfNecessary);
    }

    /// <summary>
    /// Returns the path of a_filename in the folder of the executing assembly only if that file
    /// already exists; otherwise, or on any error, it returns null.
    /// </summary>
    protected static string GetLocalFullpath(string a_filename, IATLog a_log = null)
    {
      var log = ATLogVerifier.Verify(a_log);

      if (string.IsNullOrEmpty(a_filename))
      { return null; }

      try
      {
        // Local synchstore path of the....exe
        var xpCalSyncExe = Assembly.GetExecutingAssembly();
        var localDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
        if (string.IsNullOrEmpty(localDir))
        {
          return null;
        }
        localDir = localDir.Replace(@"file:\", "");
        var localFullpath = Path.Combine(localDir, a_filename);
        if (string.IsNullOrEmpty(localFullpath))
        {
          return null;
        }

        if (File.Exists(localFullpath))
          return localFullpath;

      }
      catch (Exception ex)
      {
        log.ERROR(ex);
      }
      return null;
    }

    /// <summary>
    /// Returns a_dir combined with a_filename only when both are non-empty and the file exists; no
    /// file is created.
    /// </summary>
    protected static string GetFullpath(string a_dir, string a_filename, IATLog a_log = null)
    {
      var log = ATLogVerifier.Verify(a_log);

      if (string.IsNullOrEmpty(a_dir))
      { return null; }

      if (string.IsNullOrEmpty(a_filename))
      { return null; }

      try
      {
        var fullFilename = Path.Combine(a_dir, a_filename);
        if (string.IsNullOrWhiteSpace(fullFilename))
        {
          return null;
        }

        if (File.Exists(fullFilename))
          return fullFilename;
      }
      catch (Exception ex)
      {
        log.ERROR(ex);
      }
      return null;
    }

    /// <summary>
    /// Makes the same checks as GetFullpath, but a missing file is created empty, so the caller
    /// gets an existing path back. If creation throws, for example for a missing folder or no write
    /// access, it logs the error and returns null.
    /// </summary>
    protected static string CreateFullpath(string a_dir, string a_filename, IATLog a_log = null)
    {
      var log = ATLogVerifier.Verify(a_log);

      if (string.IsNullOrEmpty(a_dir))
      { return null; }

      if (string.IsNullOrEmpty(a_filename))
      { return null; }

      try
      {
        var fullFilename = Path.Combine(a_dir, a_filename);
        if (string.IsNullOrWhiteSpace(fullFilename))
        {
          return null;
        }

        if (File.Exists(fullFilename))
          return fullFilename;

        // else create a stream to file ...
        var fs = File.Create(fullFilename);
        if (fs == null) { return null; }
        // Closes the handle at once so the new empty file is not held open against later writers.
        fs.SafeDispose();
        return fullFilename;
      }
      catch (Exception ex)
      {
        log.ERROR(ex);
      }
      return null;
    }

    /// <summary>
    /// With no a_subdir, the user's temp folder itself is returned. With a subfolder and
    /// a_createIfNecessary set, the combined path is returned after an attempt to create it.
    /// </summary>
    protected static string GetTempDirectory(string a_subdir, bool a_createIfNecessary, IATLog a_log = null)
    {
      var log = ATLogVerifier.Verify(a_log);

      try
      {
        var tempDir = Path.GetTempPath();

        // if no subdir given return the users temp directory
        if (string.IsNullOrEmpty(a_subdir))
          return tempDir;

        var calSyncTempDir = Path.Combine(tempDir, a_subdir);
        if (a_createIfNecessary)
        {
          ExistsDirectory(calSyncTempDir);
          return calSyncTempDir;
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
    /// With a_createIfNecessary, the folder is created if missing, and null is returned when that
    /// fails. Without it, the combined path is returned whether or not it exists; for example,
    /// TraceOutputDir gives &lt;LocalAppData&gt;\calberel\calsync\trace.
    /// </summary>
    protected static string GetUserLocalDirectory(string a_localSubdir, bool a_createIfNecessary, IATLog a_log = null)
    {
      var log = ATLogVerifier.Verify(a_log);
      try
      {
        if (string.IsNullOrWhiteSpace(a_localSubdir))
          return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        var calSyncTemp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), a_localSubdir);
        if (a_createIfNecessary)
        {
          if (ExistsDirectory(calSyncTemp))
            return calSyncTemp;
          return null;
        }
        return calSyncTemp;
      }
      catch (Exception ex)
      {
        log.ERROR(ex);
      }
      return null;
    }

    /// <summary>
    /// Returns true when the folder exists or could be created, and false for an empty name or when
    /// creation throws.
    /// </summary>
    protected static bool ExistsDirectory(string a_dir, IATLog a_log = null)
    {
      if (string.IsNullOrEmpty(a_dir))
      { return false; }

      var log = ATLogVerifier.Verify(a_log);

      try
      {
        var dir = a_dir;
        if (Directory.Exists(dir))
        {
          return true;
        }
        Directory.CreateDirectory(dir);
        return true;
      }
      catch (Exception ex)
      {
        log.ERROR(ex);
      }
      return false;
    }

    protected static bool WriteText(string a_fullPath, string a_data)
    {
      try
      {
        // CreateText overwrites an existing file; any error, including a bad path, is swallowed
        // and reported only as false.
        StreamWriter w = File.CreateText(a_fullPath);

        w.Write(a_data);
        w.Close();
        return true;
      }
      catch (Exception)
      {
      }
      return false;
    }

  }
}
