/*
 * Static path helpers for subclasses that resolve, check and create files and folders beside the
 * running assembly, under the temp folder and under the user's local application data. Each method
 * catches exceptions, logs them through the optional logger, and then returns null or false, so
 * callers test the result instead of catching. The lookups return a path only when the file
 * already exists, while the create variants make the missing file or folder first.
 * GetDefaultTraceDirectory builds on GetUserLocalDirectory, which relies on ExistsDirectory to
 * create the folder.
 */
using System;
using System.IO;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

namespace XpClientSyncOutlook.Output
{
	public class XpMailboxFileHelper
	{
		public const string TraceOutputDir = @"calberel\calsync\trace";

		/// <summary>
		/// Protected, so the helpers are reached only through a subclass.
		/// </summary>
		protected XpMailboxFileHelper()
		{
		}

		protected static string GetDefaultTraceDirectory(bool a_createIfNecessary)
		{
			return GetUserLocalDirectory(TraceOutputDir, a_createIfNecessary);
		}

		/// <summary>
		/// Resolves a file name beside the running assembly and returns the path only if that file
		/// exists.
		/// </summary>
		protected static string GetLocalFullpath(string a_filename, IATLog a_log = null)
		{
			IATLog logger = ATLogVerifier.Verify(a_log);
			if (string.IsNullOrEmpty(a_filename))
			{
				return null;
			}

			try
			{
				Assembly info = Assembly.GetExecutingAssembly();
				string pathdir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
				if (string.IsNullOrEmpty(pathdir))
				{
					return null;
				}

				//file:\
				pathdir = pathdir.Replace("file:\\", "");

				var fullpath = Path.Combine(pathdir, a_filename);

				if (string.IsNullOrEmpty(fullpath))
				{
					return null;
				}

				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			catch (Exception ex)
			{
				logger.ERROR(ex);
			}

			return null;
		}

		protected static string GetFullpath(string a_dir, string a_filename, IATLog a_log = null)
		{
			IATLog logger = ATLogVerifier.Verify(a_log);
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
				var fullpath = Path.Combine(a_dir, a_filename);
				if (string.IsNullOrWhiteSpace(fullpath))
				{
					return null;
				}

				if (File.Exists(fullpath))
				{
					return fullpath;
				}
			}
			catch (Exception ex)
			{
				logger.ERROR(ex);
			}

			return null;
		}

		/// <summary>
		/// Works like GetFullpath, but when the file is missing it creates an empty one and closes
		/// the stream, so a non-null result names an existing file.
		/// </summary>
		protected static string CreateFullpath(string a_dir, string a_filename, IATLog a_log = null)
		{
			IATLog logger = ATLogVerifier.Verify(a_log);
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
				var fullpath = Path.Combine(a_dir, a_filename);
				if (string.IsNullOrWhiteSpace(fullpath))
				{
					return null;
				}

				if (File.Exists(fullpath))
				{
					return fullpath;
				}

				FileStream fileStream = File.Create(fullpath);
				if (fileStream == null)
				{
					return null;
				}

				fileStream.SafeDispose();

				return fullpath;
			}
			catch (Exception ex)
			{
				logger.ERROR(ex);
			}

			return null;
		}

		protected static string GetTempDirectory(string a_subdir, bool a_createIfNecessary, IATLog a_log = null)
		{
			IATLog logger = ATLogVerifier.Verify(a_log);
			try
			{
				string pathUserAppdata = Path.GetTempPath();
				// An empty subfolder yields the system temp root, and nothing is created.
				if (string.IsNullOrEmpty(a_subdir))
				{
					return pathUserAppdata;
				}

				string fullpath = Path.Combine(pathUserAppdata, a_subdir);
				if (a_createIfNecessary)
				{
					ExistsDirectory(fullpath);
					return fullpath;
				}

				return null;
			}
			catch (Exception ex)
			{
				logger.ERROR(ex);
			}

			return null;
		}

		protected static string GetUserLocalDirectory(string a_localSubdir, bool a_createIfNecessary, IATLog a_log = null)
		{
			IATLog logger = ATLogVerifier.Verify(a_log);
			try
			{
				if (string.IsNullOrWhiteSpace(a_localSubdir))
				{
					return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				}

				string userpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), a_localSubdir);
				// When creation is requested, the path is returned only if the folder now exists
				// or could be made; otherwise the result is null.
				if (a_createIfNecessary)
				{
					if (ExistsDirectory(userpath))
					{
						return userpath;
					}

					return null;
				}

				return userpath;
			}
			catch (Exception ex)
			{
				logger.ERROR(ex);
			}

			return null;
		}

		/// <summary>
		/// Returns true when the folder already exists or is created here, and false on empty input
		/// or when creation throws.
		/// </summary>
		protected static bool ExistsDirectory(string a_dir, IATLog a_log = null)
		{
			if (string.IsNullOrEmpty(a_dir))
			{
				return false;
			}

			IATLog logger = ATLogVerifier.Verify(a_log);
			try
			{
				var fullpath = a_dir;
				if (Directory.Exists(fullpath))
				{
					return true;
				}

				Directory.CreateDirectory(fullpath);
				return true;
			}
			catch (Exception ex)
			{
				logger.ERROR(ex);
			}

			return false;
		}

		/// <summary>
		/// Creates or overwrites the file with the text; any failure is swallowed and reported only
		/// as false.
		/// </summary>
		protected static bool WriteText(string a_fullPath, string a_data)
		{
			try
			{
				StreamWriter fileWriter = File.CreateText(a_fullPath);
				fileWriter.Write(a_data);
				fileWriter.Close();
				return true;
			}
			catch (Exception)
			{
			}

			return false;
		}
	}
}
