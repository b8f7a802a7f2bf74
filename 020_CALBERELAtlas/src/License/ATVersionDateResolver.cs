/*
 * Searches for the newest date stamped with ATVersionDateAttribute, and holds a build date in
 * static fields for callers. TryFindBuildDate hooks the reflection-only resolve event and lets
 * FindBuildDate pass each group of candidate assemblies to an ATVersionDateComparer. It then
 * unhooks the event and returns the comparer's newest date, or MinValue. The comparer loads
 * candidates for reflection only, skips file names on an ignore list and keeps the strictly latest
 * date. Exceptions are caught at each stage and logged or dropped, so a failure shrinks the set of
 * candidates instead of ending the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.License
{
	public static class ATVersionDateResolver
	{
		/// <summary>
		/// Lock for the repeated check in GetCurrentBuildDateAsync, so concurrent first callers
		/// start at most one Task.Run.
		/// </summary>
		private static readonly object s_sync = new object();
		private static Nullable<DateTime> s_buildDate = DateTime.MinValue;
		private static Task<DateTime> s_getBuildDateTask = Task.FromResult(DateTime.MinValue);

		public static Task<DateTime> GetCurrentBuildDateAsync()
		{
			// Unlocked fast path. The check is repeated under the lock so that two threads which
			// both see null do not each start a task.
			if (s_getBuildDateTask != null)
			{
				return s_getBuildDateTask;
			}

			lock (s_sync)
			{
				if (s_getBuildDateTask != null)
				{
					return s_getBuildDateTask;
				}

				s_getBuildDateTask = Task.Run(() => DoGetCurrentBuildDate());

				return s_getBuildDateTask;
			}
		}

		public static DateTime GetCurrentBuildDate()
		{
			if (s_buildDate.HasValue)
			{
				return s_buildDate.Value;
			}

			return DoGetCurrentBuildDate();
		}

		private static DateTime DoGetCurrentBuildDate()
		{
			// Substitutes MinValue for a missing value, so callers get DateTime.MinValue as the
			// no-date result rather than null.
			if (s_buildDate == null)
			{
				s_buildDate = DateTime.MinValue;
			}

			return s_buildDate.Value;
		}

		private static bool TryFindBuildDate(out DateTime a_buildDate)
		{
			ATVersionDateComparer comparer = new ATVersionDateComparer();

			try
			{
				// Reflection-only loads do not resolve their dependencies on their own, so this
				// handler loads them by name during the search. It is removed in finally so it
				// does not stay attached to the AppDomain.
				AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += CurrentDomainOnReflectionOnlyAssemblyResolve;

				FindBuildDate(comparer);
			}
			catch (Exception e)
			{
                AtlasCltLog.Common.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug);
			}
			finally
			{
				AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= CurrentDomainOnReflectionOnlyAssemblyResolve;
			}

			// FoundADate is set only by a date later than MinValue, so the out value is MinValue
			// exactly when false is returned.
			if (comparer.FoundADate)
			{
				a_buildDate = comparer.NewestDate;
			}
			else
			{
				a_buildDate = DateTime.MinValue;
			}

			return comparer.FoundADate;
		}

		private static Assembly CurrentDomainOnReflectionOnlyAssemblyResolve(object a_sender, ResolveEventArgs a_args)
		{
			try
			{
				// Returning null tells the runtime the dependency could not be resolved, and the
				// load that needed it then fails.
				return Assembly.ReflectionOnlyLoad(a_args.Name);
			}
			catch (Exception)
			{
				// (may fail, because method accepts full name only and AssemblyLoad automatically uses current directory if no path was specified in constructor)
				return null;
			}
		}

		private static void FindBuildDate(ATVersionDateComparer a_comparer)
		{
			// Three passes run in order. First the entry, executing and calling assemblies; then
			// every .dll and .exe beside them outside the system and GAC folders; then the
			// assemblies they reference. Because only a strictly later date wins, the order
			// matters just for which identifier is kept on a tie.
			Assembly[] directAssemblys = CollectDirectAssemblys();
			a_comparer.FindAndSetBuildDateFromAssemblies(directAssemblys);

			String[] filePathArray = GetPathsFromAssemblys(directAssemblys);
			filePathArray = ExcludeSystemPaths(filePathArray);

			IEnumerable<String> assemblyFiles = GetAllAssemblyFilesFromPaths(filePathArray);
			a_comparer.FindAndSetBuildDateFromAssemblyFiles(assemblyFiles);

			a_comparer.FindAndSetBuildDateFromReferencedAssemblies(directAssemblys);
		}

		private static Assembly[] CollectDirectAssemblys()
		{
			#region Assemblies, die evtl. ATV-Version/BuildDatum enthalten

			// GetEntryAssembly can return null, and the set collapses duplicates such as the
			// executing and calling assembly being the same one. The null entry is removed below.
			HashSet<Assembly> assemblies = new HashSet<Assembly>
			{
				Assembly.GetEntryAssembly(),
				Assembly.GetExecutingAssembly(),
				Assembly.GetCallingAssembly()
			};

			if (assemblies.Contains(null))
			{
				assemblies.Remove(null);
			}

			return assemblies.ToArray();

			#endregion
		}

		private static string[] GetPathsFromAssemblys(IEnumerable<Assembly> a_assemblies)
		{
			HashSet<string> filePaths = new HashSet<string>();

			foreach (Assembly assembly in a_assemblies)
			{
				Assembly assemblyForLogging = assembly;
				AtlasCltLog.Common.TRACE(() => @"Überprüfe Assembly: " + assemblyForLogging.FullName, ATLogEventType.Auto, ATLogLevel.Debug);

				if (assembly != null)
				{
					String filePath = GetFilePathFromCodeBase(assembly.CodeBase);

					if (!String.IsNullOrEmpty(filePath))
					{
						filePaths.Add(filePath);
					}
				}
			}

			return filePaths.ToArray();
		}

		private static string[] ExcludeSystemPaths(IEnumerable<String> a_paths)
		{
			String[] excludePaths = { Environment.GetFolderPath(Environment.SpecialFolder.System), ATGacHelper.GetGacPath() };
			// An exclusion applies only when it is non-empty, since every string starts with an
			// empty one; otherwise an empty GAC path would exclude every directory. The prefix
			// test ignores case.
			return a_paths.Where(a_path => !excludePaths.Any(a_excludePath => a_path.StartsWith(a_excludePath, StringComparison.OrdinalIgnoreCase) && !String.IsNullOrEmpty(a_excludePath))).ToArray();
		}

		private static string GetFilePathFromCodeBase(String a_codebase)
		{
			try
			{
				Uri uri = new Uri(a_codebase);
				String uriPath = uri.LocalPath;

				return Path.GetDirectoryName(uriPath);
			}
			catch (Exception)
			{
				return String.Empty;
			}
		}

		private static IEnumerable<String> GetAllAssemblyFilesFromPaths(IEnumerable<String> a_paths)
		{
			List<String> assemblyFiles = new List<String>();

			try
			{
				foreach (var path in a_paths)
				{
					assemblyFiles.AddRange(GetAllAssemblyFilesFromPath(path));
				}
			}
			catch (Exception e)
			{
				AtlasCltLog.Common.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug);
			}

			return assemblyFiles;
		}

		private static IEnumerable<String> GetAllAssemblyFilesFromPath(String a_path)
		{
			IList<String> assemblyFiles = null;

			if (String.IsNullOrEmpty(a_path))
			{
				return new List<String>();
			}

			try
			{
				// A missing or unreadable directory throws here. The exception is logged, and the
				// finally block puts an empty list in place of the null.
				assemblyFiles = FindFilesByFilters(a_path, "*.dll", "*.exe");
			}
			catch (Exception e)
			{
				AtlasCltLog.Common.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug);
			}
			finally
			{
				if (assemblyFiles == null)
				{
					assemblyFiles = new List<String>();
				}
			}

			return assemblyFiles;
		}

		private static IList<String> FindFilesByFilters(string a_basePath, params String[] a_filters)
		{
			List<String> fileList = new List<String>();
			DirectoryInfo directoryInfo = new DirectoryInfo(a_basePath);

			foreach (String filter in a_filters)
			{
				// GetFiles with only a pattern searches this directory, not its subdirectories.
				FileInfo[] files = directoryInfo.GetFiles(filter);

				fileList.AddRange(files.Select(a_fileInfo => a_fileInfo.FullName));
			}

			return fileList;
		}
	}

	/// <summary>
	/// Accumulates the newest build date across the assemblies it is given, along with the code
	/// base or full name of the assembly that carried it. It starts at MinValue with FoundADate
	/// false, and the date only moves forward.
	/// </summary>
	internal class ATVersionDateComparer
	{
		public DateTime NewestDate { get; private set; }
		public String IdentifierForNewestDate { get; private set; }
		public Boolean FoundADate { get; private set; }

		/// <summary>
		/// Each entry is matched case-insensitively as a substring of the file name, so "System"
		/// skips any file whose name contains "system". The list applies only to files found in
		/// directories, not to directly given or referenced assemblies.
		/// </summary>
		private static readonly String[] s_ignoreFilenameIfContains = {
			"microsoft",
			"IVVoiceMailPlayerX", "libmp3lame", "PortTester", "Tapi2Tel", "TelExport",
			"TelHelper", "tx18", "XPhoneConnectTAPI", "XPhoneDialTAPI", "XPhoneServerTAPI",
			"XpTAPI", "System.Web", "System", "vshost", "CstaTel", "pthreadVC2"
		};

		#region Construction

		public ATVersionDateComparer()
		{
			NewestDate = DateTime.MinValue;
			IdentifierForNewestDate = String.Empty;
			FoundADate = false;
		}

		#endregion

		#region Internal Methods

		internal void FindAndSetBuildDateFromReferencedAssemblies(IEnumerable<Assembly> a_assemblies)
		{
			try
			{
				var assemblyNames = new HashSet<String>();

				foreach (var assembly in a_assemblies)
				{
					// Full names go into a set first, so an assembly referenced by several roots
					// is loaded and checked once.
					var referencedNames = assembly.GetReferencedAssemblies();

					foreach (var name in referencedNames)
					{
						assemblyNames.Add(name.FullName);
					}
				}

				FindAndSetBuildDateFromAssemblyNames(assemblyNames);
			}
			catch (Exception e)
			{
				AtlasCltLog.Common.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug);
			}
		}

		internal void FindAndSetBuildDateFromAssemblies(IEnumerable<Assembly> a_assemblies)
		{
			try
			{
				// An exception from one assembly leaves the loop, so the later assemblies in the
				// same call are not checked.
				foreach (Assembly assembly in a_assemblies)
				{
					FindAndSetBuildDateFromAssembly(assembly);
				}
			}
			catch (Exception e)
			{
				AtlasCltLog.Common.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug);
			}
		}

		internal void FindAndSetBuildDateFromAssemblyFiles(IEnumerable<String> a_assemblyFiles)
		{
			try
			{
				foreach (var assemblyFile in a_assemblyFiles)
				{
					Assembly assembly;

					if (!ShouldIgnoreFilename(assemblyFile) && TryLoadAssemblyByFile(assemblyFile, out assembly))
					{
						FindAndSetBuildDateFromAssembly(assembly);
					}
				}
			}
			catch (Exception e)
			{
				AtlasCltLog.Common.TRACE(e, null, ATLogEventType.Auto, ATLogLevel.Debug);
			}
		}

		#endregion

		#region Private Methods

		private void FindAndSetBuildDateFromAssemblyNames(IEnumerable<String> a_assemblyNames)
		{
			foreach (String assemblyName in a_assemblyNames)
			{
				Assembly assembly;

				if (TryLoadAssemblyByName(assemblyName, out assembly))
				{
					FindAndSetBuildDateFromAssembly(assembly);
				}
			}
		}

		private void FindAndSetBuildDateFromAssembly(Assembly a_assembly)
		{
			if (a_assembly != null)
			{
				DateTime assemblyDate;
				String assemblyIdentifier = GetIdentifier(a_assembly);

				if (ATVersionDateAttribute.TryFindBuildDateInAssembly(a_assembly, out assemblyDate))
				{
					AtlasCltLog.Common.INFO(@"Found BuildDate: {0} in assembly: {1}", new object[] { assemblyDate.ToShortDateString(), a_assembly.FullName }, ATLogLevel.Information);
					ComapareAndSetNewestDate(assemblyDate, assemblyIdentifier);
				}
			}
		}

		private static Boolean TryLoadAssemblyByFile(String a_assemblyFile, out Assembly a_assembly)
		{
			a_assembly = null;

			try
			{
				// Reflection-only loading reads metadata without running code from the file. A
				// failure, such as a native DLL or a file that is not an assembly, just yields
				// false.
				a_assembly = Assembly.ReflectionOnlyLoadFrom(a_assemblyFile);

				return true;
			}
			catch
			{}

			return false;
		}

		private static Boolean TryLoadAssemblyByName(String a_fullName, out Assembly a_assembly)
		{
			a_assembly = null;

			try
			{
				// Resolves by full display name in the reflection-only context; a reference that
				// cannot be found yields false.
				a_assembly = Assembly.ReflectionOnlyLoad(a_fullName);

				return true;
			}
			catch
			{}

			return false;
		}

		private static bool ShouldIgnoreFilename(String a_filename)
		{
			try
			{
				String onlyFilename = Path.GetFileName(a_filename);

				if (String.IsNullOrEmpty(onlyFilename))
				{
					return true;
				}

				onlyFilename = onlyFilename.ToLower();

				if (s_ignoreFilenameIfContains.Any(a_ignoreFilename => onlyFilename.Contains(a_ignoreFilename.ToLower())))
				{
					return true;
				}
			}
			catch (Exception)
			{
				return true;
			}

			return false;
		}

		private void ComapareAndSetNewestDate(DateTime a_dateToCompare, string a_identifier)
		{
			// The comparison is strict: an equal date keeps the earlier identifier, and MinValue
			// itself never sets FoundADate.
			if (a_dateToCompare > NewestDate)
			{
				NewestDate = a_dateToCompare;
				IdentifierForNewestDate = a_identifier;
				FoundADate = true;
			}
		}

		private string GetIdentifier(Assembly a_assembly)
		{
			if (String.IsNullOrEmpty(a_assembly.CodeBase))
			{
				return a_assembly.FullName;
			}

			return a_assembly.CodeBase;
		}

		#endregion
	}
}
