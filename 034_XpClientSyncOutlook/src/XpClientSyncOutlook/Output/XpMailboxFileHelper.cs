/*
 * Provides static path helpers to subclasses that write output files. They resolve a folder (temp,
 * per-user local application data, or the executing assembly's folder), join it with a file name,
 * and then check, create or write the file. Most helpers catch their own exceptions, log them to
 * the given or default log, and answer null or false instead of throwing. XpSyncOutputXml uses
 * GetDefaultTraceDirectory, ExistsDirectory, CreateFullpath and WriteText in that order.
 */
#region Usings

using System;
using System.IO;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

#endregion

namespace XpClientSyncOutlook.Output
{
	public class XpMailboxFileHelper
	{
		#region Constants
		/// <summary>
		/// This relative path goes under the per-user local application data folder to form the
		/// default trace directory.
		/// </summary>
		public const string TraceOutputDir = "calberel\\calsync\\trace";
		#endregion

		#region Constructors

		/// <summary>
		/// Protected so only derived classes can make instances; all helpers are static.
		/// </summary>
		protected XpMailboxFileHelper()
		{

		}

		#endregion

		#region Protected Methods

		protected static string GetDefaultTraceDirectory(bool createIfNecessary)
		{
			return GetUserLocalDirectory(TraceOutputDir, createIfNecessary);
		}

		/// <summary>
		/// Returns a path only for a file that already exists beside the executing assembly; empty
		/// names, missing files and errors give null.
		/// </summary>
		protected static string GetLocalFullpath(string filename, IATLog useLog = null)
		{
			var log = ATLogVerifier.Verify(useLog);

			if (string.IsNullOrEmpty(filename))
				return null;

			try
			{
				var thisAssembly = Assembly.GetExecutingAssembly();


                var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);

				//Is always like "file:\\'"
				if (string.IsNullOrEmpty(dir))
					return null;

				// CodeBase is a URI, so its directory still starts with the file scheme prefix.
				// Stripping it leaves a plain file system path.
				const string fileIndicator = "file:\\";
				dir = dir.Replace(fileIndicator, "");

				var directory = Path.Combine(dir, filename);
				if (string.IsNullOrEmpty(directory))
					return null;


				if (File.Exists(directory))
					return directory;
				return null;
			}
			catch (Exception ex)
			{
				//Critical!
				log.ERROR(ex);
			}
			return null;
		}

		protected static string GetFullpath(string dir, string filename, IATLog useLog = null)
		{
			var log = ATLogVerifier.Verify(useLog);

			if (string.IsNullOrEmpty(dir))
				return null;

			if (string.IsNullOrEmpty(filename))
				return null;

			try
			{
				var full = Path.Combine(dir, filename);
				if (string.IsNullOrWhiteSpace(full))
					return null;

				if (File.Exists(full))
					return full;
				return null;
			}
			catch (Exception ex)
			{
				log.ERROR(ex);
			}
			return null;
		}

		protected static string CreateFullpath(string dir, string filename, IATLog useLog = null)
		{
			var log = ATLogVerifier.Verify(useLog);

			if (string.IsNullOrEmpty(dir))
				return null;

			if (string.IsNullOrEmpty(filename))
				return null;

			try
			{
				var full = Path.Combine(dir, filename);
				if (string.IsNullOrWhiteSpace(full))
					return null;

				// An existing file is returned as is, so a later write replaces its contents.
				if (File.Exists(full))
					return full;

				// Creates the empty file so the path exists, then closes the stream at once so the
				// caller can open it again.
				var fs = File.Create(full);
				if (fs == null)
					return null;
				fs.SafeDispose();

				return full;
			}
			catch (Exception ex)
			{
				log.ERROR(ex);
			}
			return null;
		}

		protected static string GetTempDirectory(string subdir, bool createIfNecessary, IATLog useLog = null)
		{
			var log = ATLogVerifier.Verify(useLog);

			try
			{
				//e.g.: C:\Users\<user>\AppData\Local\Temp
				var temp = Path.GetTempPath();
				if (string.IsNullOrEmpty(subdir))
					return temp;

				var dir = Path.Combine(temp, subdir);
				if (createIfNecessary)
				{
					ExistsDirectory(dir);
					return dir;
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
		/// With createIfNecessary, the folder is created and null returned if that fails. Without
		/// it, the joined path is returned whether or not it exists.
		/// </summary>
		protected static string GetUserLocalDirectory(string localSubdir, bool createIfNecessary, IATLog useLog = null)
		{
			var log = ATLogVerifier.Verify(useLog);

			try
			{
				//e.g.: C:\Users\<user>\AppData\Local
				if (string.IsNullOrWhiteSpace(localSubdir))
					return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

				var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), localSubdir);
				if (createIfNecessary)
				{
					if (ExistsDirectory(dir))
						return dir;

					return null;
				}
				return dir;
			}
			catch (Exception ex)
			{
				log.ERROR(ex);
			}
			return null;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns true once the folder exists or CreateDirectory returns without throwing. Any
		/// exception is logged and gives false.
		/// </summary>
		protected static bool ExistsDirectory(string dir, IATLog useLog = null)
		{
			if (string.IsNullOrEmpty(dir))
				return false;

			var log = ATLogVerifier.Verify(useLog);

			try
			{
				if (Directory.Exists(dir))
					return true;

				Directory.CreateDirectory(dir);

				//May still not exist? no permissions?
				return true;
			}
			catch (Exception ex)
			{
				log.ERROR(ex);
			}
			return false;
		}

		/// <summary>
		/// Creates or overwrites the file. Any exception is swallowed without logging and shows up
		/// only as false.
		/// </summary>
		protected static bool WriteText(string fullPath, string data)
		{
			try
			{

				var sw = File.CreateText(fullPath);
				sw.Write(data);
				sw.Close();

				return true;
			}
			catch (Exception) { }
			return false;
		}

		#endregion
	}
}
