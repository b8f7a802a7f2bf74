using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace CALBEREL.AddIn.Word.Common
{
	/// <summary>
	/// Determines the version of the installed MS Word.
	/// </summary>
	public static class WordVersion
	{
		const string LogPrefix = "WordVersion - ";

		public static bool Try_Get(Action<string> out_Version, Action<string> out_DbgMsg, Action<string> out_ErrMsg)
		{
			bool exists = false;

			try {
				// Paths come newest first, so the highest installed version wins.
				var pathsToWord = RegPathsToWord.GetPathsAndVersions();

				foreach (var reg in pathsToWord) {
					if (Try_Check_Subkey_Exists(reg.RegPath, reg.Version, out_DbgMsg, out_ErrMsg)) {
						out_Version(reg.Version);
						exists = true;
						break;
					}
				} // foreach
			}
			catch (Exception ex) {
				out_ErrMsg($"{LogPrefix}Exception: {ex}");
			}

			out_DbgMsg($"{LogPrefix}succeeded: '{exists}'");
			return exists;
		} // Try_Get


		static bool Try_Check_Subkey_Exists(string a_regPath, string a_version2Check, Action<string> out_DbgMsg, Action<string> out_ErrMsg)
		{
			bool exists = false;
			bool succeeded = false;

			out_DbgMsg($"{LogPrefix}Check if subkey exists '{GetPath(a_regPath)}'");
			// Debug output is passed as the error sink, so a missing key is logged as debug text
			// rather than as an error.
			if (RegistryAccess.Try_SubKey_Exists(Registry.LocalMachine, a_regPath, x => exists = x, out_DbgMsg) && exists) {
				// The key alone is not enough; it must also hold a "Path" value. Only that check
				// matters, so the value is discarded.
				if (RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, a_regPath, "Path", x => {}, out_DbgMsg)) {
					out_DbgMsg($"{LogPrefix}subkey '{GetPath(a_regPath)}' exists => return '{a_version2Check}'");
					succeeded = true;
				}
			}

			return succeeded;
		} // Try_Check_Subkey_Exists

		static string GetPath(string a_regPath) => $"{Registry.LocalMachine}\\{a_regPath}";
		
		/// <summary>
		/// Stores a path to word and its version.
		/// </summary>
		sealed class PathAndVersion
		{
			/// <summary>
			/// A path into the windows registry.
			/// </summary>
			public string RegPath { get; private set; }

			/// <summary>
			/// The word version. Likely being something liek '14.0'.
			/// </summary>
			public string Version { get; private set; }

			/// <param name="regPath">The path into the windows registry.</param>
			/// <param name="version">The word version. Likely being something liek '14.0'.</param>
			public PathAndVersion(string regPath, string version)
			{
				RegPath = regPath;
				Version = version;
			} // ctor
		} // class

		/// <summary>
		/// Some static stuff <-> keeps functionality, but reduces number of classes.
		/// </summary>
		static class RegPathsToWord
		{
			// So versions 14.0 and above are to support.
			const int Version2010 = 14;
			static readonly List<PathAndVersion> Paths = new List<PathAndVersion>();

			/// <summary>
			/// Constructs a collection of paths to word from version 20.0 down to 14.0.
			/// </summary>
			public static IReadOnlyList<PathAndVersion> GetPathsAndVersions()
			{
				// Built once and cached in a shared static list; this check and fill are not
				// guarded against concurrent callers.
				if (Paths.Count == 0) {
					// 20 down to 14 gives seven entries, e.g.
					// SOFTWARE\Microsoft\Office\16.0\Word\InstallRoot with version "16.0".
					for (int version = 20; version >= Version2010; version--) {
						var regPath = $@"SOFTWARE\Microsoft\Office\{version}.0\Word\InstallRoot";
						var vers = GetVersion(version);
						var pathToWord = new PathAndVersion(regPath, vers);
						Paths.Add(pathToWord);
					} // for
				}

				return Paths;
			}

			static string GetVersion(int version) => $"{version}.0";
		} // class

	} // class
}
