/*
 * Gathers what an Outlook add-in needs to decide which unified messaging and telephony features to
 * offer, and talks to the server to set the message waiting indicator. AccessCheck combines local
 * machine registry values, read through RegistryAccess's callback helpers, with server-side user
 * settings to answer per-feature questions, and it also inspects the Windows version, Outlook's
 * manifest and an imaging DLL version. ClientConnection keeps one static server connector and its
 * client version. SetMWI reads that version to choose between the shared connector and its own
 * extra connector. ReleaseCOMObjectSafe releases COM references without throwing, and Extensions
 * turns settings objects into single log lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using CALBEREL.Component.contracts.GetUMSettings;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UMS;


namespace CALBEREL.GetUMSettings.Atlas
{
	//=========================================================================
	public static class OutlookInstance
	{
		/// <summary>
		/// Process-wide slot for the Outlook application object; it is typed as Object, so readers
		/// must cast it, and any code in the process can replace it.
		/// </summary>
		public static Object OutlookApp { get; set; }
	}

	//=========================================================================
	public class AccessCheck
	{
		private const String LogPrefix = "AddinOutlookApp.AccessCheck";
		/// <summary>
		/// All paths are HKLM subkeys. Paths containing Wow6432Node address the 32-bit registry
		/// view on 64-bit Windows, and the others address the native view. The Outlook feature
		/// switches are read from the 32-bit view only.
		/// </summary>
		private const String XPhoneOutlookPath = @"Software\Wow6432Node\CALBEREL\XPhone50\Outlook";
		private const String XPhoneV4UmPathx86 = @"Software\Wow6432Node\CALBEREL\XPhone40\UM";
		private const String XPhoneV4UmPathx64 = @"Software\CALBEREL\XPhone40\UM";
		private const String XPhoneV5InstallPath86 = @"Software\Wow6432Node\CALBEREL\Xphone50";
		private const String XPhoneV5InstallPath64 = @"Software\CALBEREL\Xphone50";

		/// <summary>
		/// Check if XPhone Commander is installed
		/// </summary>
		/// <returns>true if XPhone Commander is installed else returns false</returns>

		public static bool IsXPhoneCommanderInstalled()
		{
			// Either view counts: a non-empty InstallPath in the native or the 32-bit view means
			// installed. A missing key or value reads as empty, so no exception reaches the
			// caller.
			var xphone64BitPath = GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV5InstallPath64, "InstallPath");
			var xphone32BitPath = GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV5InstallPath86, "InstallPath");
			return !string.IsNullOrEmpty(xphone64BitPath) || !string.IsNullOrEmpty(xphone32BitPath);
		}

		/// <summary>
		/// Returns the directory of the executable named in InstallPath, preferring the native
		/// view; e.g. "...\Dir\CALBEREL.XPhone.Commander.exe" becomes "...\Dir". A value without
		/// that exact, case-sensitive file name is returned unchanged, and the result is empty when
		/// neither view has the value.
		/// </summary>
		public static string GetXphoneInstallPath()
		{
			var xphone64BitPath = GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV5InstallPath64, "InstallPath");
			var xphone32BitPath = GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV5InstallPath86, "InstallPath");
			
			if (!string.IsNullOrEmpty(xphone64BitPath))
				return xphone64BitPath.Replace(@"\" + "CALBEREL.XPhone.Commander.exe", "");

			if (!string.IsNullOrEmpty(xphone32BitPath))
				return xphone32BitPath.Replace(@"\" + "CALBEREL.XPhone.Commander.exe", "");

			return string.Empty;
		}

		/// <summary>
		/// Check if feature CTI usage is permitted
		/// </summary>
		/// <returns>true if feature CTI usage is permitted</returns>
		public static bool AllowCtiUsage()
		{
			// All three must hold: the server permits CTI, no V4 CTI add-in value exists, and a V5
			// install path is present. Evaluation short-circuits, so the registry is only read
			// when the server setting is true.
			return
				UserSettings.UmSettings.GeneralSettings.AllowCTIUsage &&
				!IsV4CtiInstalled() && IsXPhoneCommanderInstalled();
		}

		/// <summary>
		/// Plain flag defaulting to false; nothing here derives it from the registry or the server
		/// settings, so whoever relies on it must set it.
		/// </summary>
		public static bool AllowSyncUsage { get; set; } = false;
		/// <summary>
		/// Check if feature Conference usage is permitted
		/// </summary>
		/// <returns>true if feature Conference usage is permitted</returns>
		public static bool AllowConferenceUsage()
		{
			// Both server flags must be true; no local registry switch applies to conferencing.
			return
				UserSettings.UmSettings.GeneralSettings.AllowConferenceUsage &&
				UserSettings.UmSettings.GeneralSettings.AllowConferenceAddInUsage;
		}

		/// <summary>
		/// Check if Um (Voice, SMS or Fax) can be used
		/// </summary>
		/// <returns>true if Um (Voice, SMS or Fax) can be used</returns>
		public static bool AllowUmUsage()
		{
			// True when at least one of fax, voice or SMS is allowed and no V4 UM add-in value
			// exists. The three checks run in that order and stop at the first true one.
			return (AllowFaxUsage() || AllowVoiceUsage() || AllowSmsUsage()) && !IsV4UmInstalled();
		}

		/// <summary>
		/// Check if SMS password reset is possible
		/// </summary>
		/// <returns>true if SMS password reset is possible</returns>

		public static bool AllowSmsUsage()
		{
			// A local value of exactly "0" vetoes SMS regardless of the server. A missing or empty
			// value, or anything else such as "1" or "00", leaves the decision to the server
			// setting. The fax and voice checks below follow the same rule with their own value
			// names.
			var value = GetFeatureFromRegistry(Registry.LocalMachine, XPhoneOutlookPath, "FeatureSMS");
			if (!string.IsNullOrEmpty(value) && value.Equals("0"))
				return false;
			return UserSettings.UmSettings.GeneralSettings.AllowSMSUsage;
		}

		/// <summary>
		/// Check if FAX usage is permitted
		/// </summary>
		/// <returns>true if FAX usage is permitted</returns>

		public static bool AllowFaxUsage()
		{
			var value = GetFeatureFromRegistry(Registry.LocalMachine, XPhoneOutlookPath, "FeatureFax");
			if (!string.IsNullOrEmpty(value) && value.Equals("0"))
				return false;
			return UserSettings.UmSettings.GeneralSettings.AllowFaxUsage;
		}

		/// <summary>
		/// Check if Voice usage is permitted
		/// </summary>
		/// <returns>true if Voice usage is permitted</returns>

		public static bool AllowVoiceUsage()
		{
			var value = GetFeatureFromRegistry(Registry.LocalMachine, XPhoneOutlookPath, "FeatureVoice");
			if (!string.IsNullOrEmpty(value) && value.Equals("0"))
				return false;
			return UserSettings.UmSettings.GeneralSettings.AllowVoiceUsage;
		}

		/// <summary>
		/// Check if allow calendar sync usage is permitted
		/// </summary>
		/// <returns>true if allow calendar sync usage is permitted</returns>
		public static bool AllowCalendarSyncUsage()
		{
			return UserSettings.UmSettings.GeneralSettings.AllowCalendarSyncUsage;
		}

		/// <summary>
		/// Reads CurrentMajorVersionNumber as a DWORD, and "Windows10;" is returned only for major
		/// 10 with minor 0. Any other case, e.g. major 10 with minor 1, or a missing DWORD, falls
		/// back to the CurrentVersion string value, or to an empty string if that value is also
		/// absent.
		/// </summary>
		public static String GetWindowsVersion(Action<string> a_outDbgMsg)
		{
			var key = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
			var dword = GetRegistryDWordFeature(key, "CurrentMajorVersionNumber");
			// Note management here: Win11 still has CurrentMajorVersionNumber 10
			// which sucks. That's why we have to get an additional minor-value
			if (!string.IsNullOrEmpty(dword) && dword.Equals("10"))
			{
				var dwordMinor = GetRegistryDWordFeature(key, "CurrentMinorVersionNumber");
				if (!string.IsNullOrEmpty(dwordMinor) && dwordMinor.Equals("0"))
					return "Windows10;";
			}

			// Fallback
			var regEntry = GetFeatureFromRegistry(Registry.LocalMachine, key, "CurrentVersion");
			if (!string.IsNullOrEmpty(regEntry))
				return regEntry;

			return "";
		}

		/// <summary>
		/// Finds the install directory, letting the native-view path win when both views have one,
		/// and reads the file version of the imaging DLL beside the executable. A major version of
		/// 6 or lower gives false, e.g. 6.x gives false and 7.x gives true. No install path, or no
		/// DLL, also gives true.
		/// </summary>
		private static bool IsVintasoftWindows10Compatible(Action<string> a_outDbgMsg)
		{
			var xpInstallPath86 = GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV5InstallPath86, "InstallPath");
			var xpInstallPath64 = GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV5InstallPath64, "InstallPath");
			var strInstallPath = string.Empty;

			if (!string.IsNullOrEmpty(xpInstallPath86))
				strInstallPath = xpInstallPath86;

			if (!string.IsNullOrEmpty(xpInstallPath64))
				strInstallPath = xpInstallPath64;

			if (!string.IsNullOrEmpty(strInstallPath))
			{
				// Cuts InstallPath at its last backslash to get the directory, then appends the
				// DLL name.
				var windowsVintasoftImaging = Path.Combine(
					strInstallPath.Substring(0, strInstallPath.LastIndexOf("\\", StringComparison.Ordinal)),
					"Vintasoft.Imaging.dll");
				if (File.Exists(windowsVintasoftImaging))
				{
					var vintasoftImaging = FileVersionInfo.GetVersionInfo(windowsVintasoftImaging);
					if (vintasoftImaging.FileMajorPart <= 6)
					{
						a_outDbgMsg($"Vintasoft Component is NOT Windows 10 compatible. Version is '{vintasoftImaging.FileVersion}'");
						return false;
					}
					a_outDbgMsg($"Vintasoft Component is Windows 10 compatible. Version is '{vintasoftImaging.FileVersion}'");
				}
			}

			return true;
		}

		/// <summary>
		/// a_outlookVersion is the Office version segment of the registry path, e.g. "16.0" gives
		/// SOFTWARE\Microsoft\Office\16.0\Outlook\InstallRoot. The result is true at the first
		/// manifest line that matches the fixed supportedOS element. File.ReadLines reads the file
		/// lazily, so reading stops at that match. A missing path, a missing file or no matching
		/// line gives false.
		/// </summary>
		private static bool IsManifestWindows10SupportEnabled(string a_outlookVersion, Action<string> a_outDbgMsg)
		{
			var xpathOutlookInstallRoot = @"SOFTWARE\Microsoft\Office\" + a_outlookVersion + @"\Outlook\InstallRoot";
			var outlookInstallPath = GetFeatureFromRegistry(Registry.LocalMachine, xpathOutlookInstallRoot, "Path");
			if (!string.IsNullOrEmpty(outlookInstallPath))
			{
				a_outDbgMsg($"Found Outlook InstallPath '{outlookInstallPath}'");
				var outlookManifestFile = Path.Combine(outlookInstallPath, "Outlook.exe.manifest");
				if (File.Exists(outlookManifestFile))
				{
					a_outDbgMsg($"File exists {outlookManifestFile}");
					foreach (string line in File.ReadLines(outlookManifestFile))
					{
						try
						{
							// Braces are stripped first, so an Id written with or without braces
							// matches the same text. After that the comparison is ordinal and
							// case-sensitive, so any other difference in spacing, quoting or
							// attribute form does not match.
							if (line.TrimStart().TrimEnd().Replace("{", String.Empty).Replace("}", String.Empty).Equals(@"<supportedOS Id=""8e0f7a12-bfb3-4fe8-b9a5-48fd50a15a9a""></supportedOS>"))
							{
								return true;
							}
						}
						catch (Exception e)
						{
							// An exception on one line is logged, and the loop continues with the
							// next line.
							a_outDbgMsg(string.Format(e.ToString()));
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// True only when GetWindowsVersion reports "Windows10;", the Outlook manifest declares the
		/// supportedOS entry, and the imaging DLL check reports false. The manifest is checked
		/// first, so the DLL is only inspected when the manifest matches.
		/// </summary>
		public static bool OutlookManifestWindows10SupportEnabled(string a_outlookversion, Action<string> a_outDbgMsg)
		{
			if (!GetWindowsVersion(a_outDbgMsg).Equals("Windows10;"))
				return false;

			if(IsManifestWindows10SupportEnabled(a_outlookversion, a_outDbgMsg) && !IsVintasoftWindows10Compatible(a_outDbgMsg))
				return true;
			
			return false;
		}
		/// <summary>
		/// Check for the unsupported Version XPhone V4
		/// </summary>
		/// <returns>true if XPhone V4 installed otherwise false</returns>
		public static bool IsV4UmInstalled()
		{
			// The 32-bit view is queried first, and if it is non-empty it is read a second time
			// for the result; otherwise the native view decides. The net effect is true when
			// either view has a non-empty OutlookAddinUM value.
			return !string.IsNullOrEmpty(
				!string.IsNullOrEmpty(GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV4UmPathx86, "OutlookAddinUM")) ?
				GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV4UmPathx86, "OutlookAddinUM") :
				GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV4UmPathx64, "OutlookAddinUM"));
		}

		/// <summary>
		/// Check for the unsupported Version XPhone V4
		/// </summary>
		/// <returns>true if XPhone V4 installed otherwise false</returns>
		public static bool IsV4CtiInstalled()
		{
			// Same lookup as IsV4UmInstalled with the OutlookAddinCTI value; both views use the
			// same V4 UM subkey.
			return !string.IsNullOrEmpty(
				!string.IsNullOrEmpty(GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV4UmPathx86, "OutlookAddinCTI")) ?
				GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV4UmPathx86, "OutlookAddinCTI") :
				GetFeatureFromRegistry(Registry.LocalMachine, XPhoneV4UmPathx64, "OutlookAddinCTI"));
		}

		/// <summary>
		/// Read a regitry entry as string
		/// </summary>
		/// <param name="a_baseKey"></param>
		/// <param name="a_path"></param>
		/// <param name="a_feature"></param>
		/// <returns>regitry val as string</returns>
		internal static string GetFeatureFromRegistry(RegistryKey a_baseKey, string a_path, string a_feature)
		{
			// Returns an empty string when the key or value is missing or the value cannot be read
			// as a string. Any exception from the lookup is swallowed, so callers always get a
			// string and never null from here.
			var returnValue = string.Empty;
			try
			{
				// The success callback stores the value. No error callback is passed, so failure
				// details are dropped, and the boolean result is only turned into a string and
				// discarded.
				RegistryAccess.Try_GetValue<string>(a_baseKey, a_path, a_feature,
					// Success
					(string a_x) => { returnValue = a_x; },
					// Failure
					null).ToString();
			}
			catch
			{ }
			return returnValue;
		}

		/// <summary>
		/// Only REG_DWORD values, which the registry API returns as int, are converted; e.g. a
		/// DWORD of 10 gives "10". A missing key, a missing value or any other value kind gives an
		/// empty string.
		/// </summary>
		private static String GetRegistryDWordFeature(String a_subkeyPath, String a_subkey)
		{
			using (var key = Registry.LocalMachine.OpenSubKey(a_subkeyPath))
			{
				if (key != null)
				{
					if (!(key.GetValue(a_subkey) is int ret)) return String.Empty;
					return ret.ToString();
				}
			}

			return String.Empty;
		}
	}

	/// <summary>
	/// Holds one process-wide server connector, the events through which it reports, and the client
	/// version last reported by the server.
	/// </summary>
	public static class ClientConnection
	{
		private static String _moduleName = "CALBEREL.GetUMSettings.Atlas.ClientConnection";

		private static ATClientConnector _clientConnector = null;
		/// <summary>
		/// Defaults to the current version until a connection reports otherwise. It is refreshed
		/// after each open and on every connection state change, and SetMWI compares it against
		/// Version_50 to pick its connection strategy.
		/// </summary>
		private static ATClientVersionInfo _clientVersion = ATClientVersionInfo.Version_Current;

		public static event Action<string> Out_Log_Error;
		public static event Action<string> Out_Log_Debug;
		public static event EventHandler<ATConnectionStateChangedEventArgs> Out_ConnectionStateChanged;

		/// <summary>
		/// The setter replaces the connector without closing the previous one or moving its event
		/// subscriptions.
		/// </summary>
		public static ATClientConnector ClientConnector { get { return _clientConnector; } set { _clientConnector = value; } }
		public static ATClientVersionInfo ClientVersion { get { return _clientVersion; } }

		/// <summary>
		/// Creates a single-sign-on connector with a parentless dialog handler and registers the
		/// client as DesktopOutlook with the assembly's informational version. It then subscribes
		/// the state handlers and awaits the open on the thread pool. Errors are logged, not
		/// thrown, so the returned connector may be null or not connected, and callers must check
		/// its state.
		/// </summary>
		public static async Task<ATClientConnector> CreateWithNoParentAsync()
		{
			try
			{
				// A live connector is reused; one in the NotConnected state is closed, disposed and
				// then replaced.
				if (ClientConnected())
				{
					return _clientConnector;
				}

				_clientConnector =
					ATClientConnector.CreateWithUcSingleSignOn<IXPhoneContract>(
						ConnectionDialogHandler.CreateWithNoParent(), true);
				_clientConnector.SetClientInfo(
				  new ATClientInfo(ATClientType.DesktopOutlook, ATAssemblyInfo.InformationalVersion));

				// Removing each handler before adding it keeps a handler from being attached twice
				// to the same state-info object.
				_clientConnector.ConnectionStateInfo.ConnectionStateChanged -= Out_ConnectionStateChanged;
				_clientConnector.ConnectionStateInfo.ConnectionStateChanged += Out_ConnectionStateChanged;
				_clientConnector.ConnectionStateInfo.ConnectionStateChanged -= ConnectionStateChanged;
				_clientConnector.ConnectionStateInfo.ConnectionStateChanged += ConnectionStateChanged;

				await _clientConnector.OpenAsync().ContinueWithThreadPool();
				// Read only after OpenAsync completes, so the version reflects what the opened
				// connection reports.
				_clientVersion = ClientConnector.ConnectionStateInfo.ClientVersion;
				Out_Log_Debug?.Invoke($"{_moduleName}.{System.Reflection.MethodBase.GetCurrentMethod().Name} ConnectionState: {_clientConnector.State}");
			}
			catch (Exception x)
			{
				Out_Log_Error?.Invoke($"{_moduleName}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {x}");
			}

			return _clientConnector;
		}

		private static void ConnectionStateChanged(object sender, ATConnectionStateChangedEventArgs e)
		{
			// Keeps the cached version in step with whatever the connector now reports, e.g. after
			// a reconnect.
			_clientVersion = ClientConnector.ConnectionStateInfo.ClientVersion;
		}

		/// <summary>
		/// Requires a connector to exist. It only detaches both state handlers and writes to the
		/// console; the connector stays assigned and is neither closed nor disposed here.
		/// </summary>
		public static void CloseConnection()
		{
			_clientConnector.ConnectionStateInfo.ConnectionStateChanged -= ConnectionStateChanged;
			_clientConnector.ConnectionStateInfo.ConnectionStateChanged -= Out_ConnectionStateChanged;
			Console.WriteLine("Connection Closed.");
		}

		/// <summary>
		/// Null gives false. NotConnected closes and disposes the old connector before returning
		/// false, so the caller builds a new one. Any other state value counts as connected, and
		/// the connector is reused.
		/// </summary>
		private static Boolean ClientConnected()
		{
			try
			{
				if (null == _clientConnector)
				{
					return false;
				}
				if (_clientConnector.State == ATConnectionState.NotConnected)
				{
					_clientConnector.Close("");
					_clientConnector.Dispose();
					return false;
				}
				return true;
			}
			catch (Exception x)
			{
				Out_Log_Error($"{_moduleName}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {x}");
			}
			return false;
		}
	}
	//=========================================================================
	public class RegistryAccess
	{
		// GetDefaultValue
		public static Boolean Try_GetDefaultValue<T>(
			RegistryKey a_root, string a_path,
			Action<T> out_val,
			Action<string> out_errMsg)
		{
			// A null value name makes RegistryKey.GetValue read the key's unnamed default value.
			return Try_GetValue<T>(a_root, a_path, null, out_val, out_errMsg);
		}

		// GetValue
		public static Boolean Try_GetValue<T>(
			RegistryKey a_root, string a_path, string a_valName,
			Action<T> out_val,
			Action<string> out_errMsg)
		{
			// Returns true only after a non-null value was cast and passed to out_val. An invalid
			// cast to T, e.g. a DWORD read as string, throws inside the callback; Try_OpenSubKey
			// catches and reports it, and the result stays false.
			Boolean succeeded = false;
			try
			{
				Try_OpenSubKey(a_root, a_path, (RegistryKey key) =>
				{
					object o = key.GetValue(a_valName);
					if (null == o)
					{
						if (!String.IsNullOrEmpty(a_valName))
							out_errMsg?.Invoke(String.Format("Value '{0}' does not exists in RegistryKey '{1}\\{2}'", a_valName, a_root, a_path));
						else
							out_errMsg?.Invoke(String.Format("Defaultvalue does not exists in RegistryKey '{0}\\{1}'", a_root, a_path));
						return;
					}
					out_val((T)o);
					succeeded = true;
				}, out_errMsg);
			}
			catch (Exception x)
			{
				out_errMsg(String.Format("Read from '{0}\\{1}' value: '{2}' throws Exception: {3}", a_root, a_path, a_valName, x));
			}
			return succeeded;
		}

		// GetValues
		public static Boolean Try_GetValues<T>(
			RegistryKey a_root, string a_path,
			Action<string, T> out_name_2_val,
			Action<string> out_errMsg)
		{
			// Opens the key read-only and passes every non-null value with its name. The result is
			// true once enumeration finishes, even for a key with no values. An invalid cast stops
			// the enumeration at that value and leaves the result false.
			Boolean succeeded = false;
			try
			{
				Try_OpenSubKey(a_root, a_path, (RegistryKey key) =>
				{
					key.GetValueNames().ToList().ForEach((string valName) =>
					{
						object o = key.GetValue(valName);
						if (null != o)
							out_name_2_val(valName, (T)o);
					});
					succeeded = true;
				}, out_errMsg);
			}
			catch (Exception x)
			{
				out_errMsg(String.Format("Read values from '{0}\\{1}' throws Exception: {2}", a_root, a_path, x));
			}
			return succeeded;
		}

		// DeleteValue
		public static Boolean Try_DeleteValue(RegistryKey a_root, string a_path, string a_value, Action<string> out_errMsg)
		{
			// Opens the key writable. Deleting a value name that is absent still counts as
			// success, and the call fails only when the key cannot be opened for writing.
			Boolean succeeded = false;
			try
			{
				Try_OpenSubKey(a_root, a_path, true, (RegistryKey x) =>
				{
					if (x.GetValueNames().ToList().Contains(a_value))
						x.DeleteValue(a_value);
					succeeded = true;
				}, out_errMsg);
			}
			catch (Exception x)
			{
				succeeded = false;
				out_errMsg(String.Format("Read values from '{0}\\{1}' throws Exception: {2}", a_root, a_path, x));
			}
			return succeeded;
		}

		// SetValue
		public static Boolean Try_SetValue<T>(RegistryKey a_root, string a_path, string a_valName, T a_val, Action<string> out_errMsg)
		{
			// CreateSubKey opens the key writable and creates missing levels, so writing does not
			// depend on the key already existing. The key is closed in finally on every path,
			// including the early return.
			RegistryKey key = null;
			Boolean succeeded = false;
			try
			{
				key = a_root.CreateSubKey(a_path);
				if (null == key)
					return false;
				// SetValue picks the registry kind from the runtime type of a_val, e.g. an int
				// becomes a DWORD and a string a string value.
				key.SetValue(a_valName, a_val);
				succeeded = true;
			}
			catch (Exception x)
			{
				out_errMsg(String.Format("Write to '{0}\\{1}' Entry: '{2}' value: '{3}' throws Exception: {4}", a_root, a_path, a_valName, a_val, x));
			}
			finally
			{
				Close_RegKey(key);
			}
			return succeeded;
		}

		// SubKey_Exists
		public static Boolean Try_SubKey_Exists(RegistryKey a_root, string a_path,
									Action<Boolean> out_exists,
									Action<string> out_errMsg)
		{
			// A missing key reports false. The method returns true whatever happens.
			if (false == Try_OpenSubKey(a_root, a_path, (RegistryKey x) => { out_exists(x != null); }, out_errMsg))
				out_exists(false);
			return true;
		}

		// Value_Exists
		public static Boolean Try_Value_Exists(RegistryKey a_root, string a_path, string a_val,
											Action<Boolean> out_exists,
											Action<string> out_errMsg)
		{
			// Reports through out_exists whether the opened key lists a value with that exact
			// name. It returns true only when the key opened and the check ran.
			Boolean isSuccess = false;
			try
			{
				if (false == Try_OpenSubKey(a_root, a_path, (RegistryKey x) => { out_exists(x.GetValueNames().Contains(a_val)); }, out_errMsg))
				{
					if (null != out_errMsg)
						out_exists(false);
					return isSuccess;
				}
				isSuccess = true;
			}
			catch (Exception x)
			{
				out_errMsg(String.Format("OpenSubkey '{0}\\{1}' throws Exception: {2}", a_root, a_path, x));
			}
			return isSuccess;
		}

		// OpenSubKey
		private static Boolean Try_OpenSubKey(RegistryKey a_root, string a_path, Action<RegistryKey> out_key, Action<string> out_errMsg)
		{
			return Try_OpenSubKey(a_root, a_path, false, out_key, out_errMsg);
		}

		/// <summary>
		/// Central opener for the read and delete helpers: the key is opened, handed to out_key and
		/// closed in finally, so callbacks must finish with the key before returning. A missing key
		/// and an exception, including one thrown by out_key, are reported through out_errMsg if
		/// given, and both give false.
		/// </summary>
		private static Boolean Try_OpenSubKey(RegistryKey a_root, string a_path, Boolean a_writeable, Action<RegistryKey> out_key, Action<string> out_errMsg)
		{
			RegistryKey key = null;
			Boolean succeeded = false;
			try
			{
				key = a_root.OpenSubKey(a_path, a_writeable);
				if (key == null)
				{
					out_errMsg?.Invoke(String.Format("RegistryKey '{0}' does not exist.", a_path));
					return succeeded;
				}
				out_key(key);
				succeeded = true;
			}
			catch (Exception x)
			{
				out_errMsg?.Invoke(String.Format("OpenSubkey '{0}\\{1}' throws Exception: {2}", a_root, a_path, x));
			}
			finally
			{
				Close_RegKey(key);
			}
			return succeeded;
		}

		// Close
		private static void Close_RegKey(RegistryKey a_key)
		{
			if (null != a_key)
				a_key.Close();
		}
	}
	//=========================================================================
	internal static class ReleaseCOMObjectSafe
	{
		//---------------------------------------------------------------------
		public static void Execute(params object[] a_comObject)
		{
			// Each argument is handled in its own try, so a failure on one does not stop the rest;
			// a null array is ignored.
			if (null == a_comObject)
				return;

			foreach (object o in a_comObject)
			{
				try
				{
					if (null == o)
						continue;

					// COM objects are released as a whole even when they are enumerable. Only
					// managed collections are walked, one level deep, and each element is
					// released.
					if (!Marshal.IsComObject(o) && o is System.Collections.IEnumerable enumerable)
					{
						var e = enumerable.GetEnumerator();
						while (e.MoveNext())
							Release(e.Current);
					}
					else
					{
						Release(o);
					}
				}
				catch (Exception) { }
			}
		}

		//---------------------------------------------------------------------
		private static void Release(object a_comObj)
		{
			if (null == a_comObj)
				return;
			if (Marshal.IsComObject(a_comObj) == false)
				return;
			try
			{
				// Decrements the runtime-callable wrapper's reference count once; values that are
				// not COM objects were skipped above.
				Marshal.ReleaseComObject(a_comObj);
			}
			catch (Exception) { }
		}
	}

	/// <summary>
	/// Sets or clears the message waiting indicator through the server's Outlook client interface,
	/// and reports the outcome through Out_Result.
	/// </summary>
	internal class SetMWI
	{
		private const String LogPrefix = "GetUMSettings.Atlas.SetMWI";
		/// <summary>
		/// Static, so all SetMWI instances share this extra connector; closing it through one
		/// instance clears it for all.
		/// </summary>
		private static ATClientConnector m_clientConnector;
		/// <summary>
		/// Keeps the last non-null interface obtained, because it is never set back to null.
		/// </summary>
		private IUMSOutlookClient m_outlookClient;


		public event Action<string> Out_Log_Error;
		public event Action<string> Out_Log_Debug;
		public event Action<bool> Out_Result;

		/// <summary>
		/// Declared async void, so callers cannot await it. The outcome always arrives through
		/// Out_Result, and it is false after any exception.
		/// </summary>
		public async void In_Execute(bool a_on)
		{
			var result = false;
			try
			{
				var useExtraConnection = false;

				ATContractWrapper<IUMSOutlookClient> uCOutlook = null;
				// Servers at Version_50 or lower get a dedicated connector built on
				// IUMSServicesContract, which is closed again after the call. Newer servers reuse
				// the shared ClientConnection connector, which is reopened when it is missing or
				// not Connected.
				if (ClientConnection.ClientVersion <= ATClientVersionInfo.Version_50) // 5.0
				{
					Out_Log_Debug?.Invoke($@"{LogPrefix}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {"Using the multiple connection implementation for MWI"}");
					useExtraConnection = true;
					m_clientConnector = await CreateWithNoParentAsync().ContinueWithThreadPool();
					uCOutlook = ATContractWrapper<IUMSOutlookClient>.Create(m_clientConnector.Unity);
				}
				else // 10.1
				{
					Out_Log_Debug?.Invoke($@"{LogPrefix}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {"Using the single connection implementation for MWI"}");
					if (ClientConnection.ClientConnector == null || ClientConnection.ClientConnector.State != ATConnectionState.Connected)
					{
						await ClientConnection.CreateWithNoParentAsync().ContinueWithThreadPool();
					}

					uCOutlook = ATContractWrapper<IUMSOutlookClient>.Create(ClientConnection.ClientConnector.Unity);
				}

				if (null != uCOutlook)
					if (null != uCOutlook.Interface)
						m_outlookClient = uCOutlook.Interface;

				// If no interface was obtained, the indicator is left unchanged, nothing is
				// logged and the result is false.
				result = m_outlookClient?.SetMWI(a_on) == true;


				// Only the dedicated connector is closed; the shared one stays open for later
				// calls.
				if (useExtraConnection)
					CloseConnection();
			}
			catch (Exception x)
			{
				Out_Log_Error?.Invoke($@"{LogPrefix}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {x}");
			}
			Out_Result?.Invoke(result);
		}


		/// <summary>
		/// Uses the same reuse rule as ClientConnection, but sets no client info and attaches no
		/// state handlers. Errors are logged, and the connector is returned as it stands, possibly
		/// unopened or null.
		/// </summary>
		public async Task<ATClientConnector> CreateWithNoParentAsync()
		{
			try
			{
				if (ClientConnected())
				{
					return m_clientConnector;
				}

				m_clientConnector =
					ATClientConnector.CreateWithUcSingleSignOn<IUMSServicesContract>(ConnectionDialogHandler.CreateWithNoParent(), true);
				await m_clientConnector.OpenAsync().ContinueWithThreadPool();
			}
			catch (Exception x)
			{
				Out_Log_Error?.Invoke($@"{LogPrefix}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {x}");
			}

			return m_clientConnector;
		}

		/// <summary>
		/// Any state other than NotConnected counts as connected, so a connector still opening is
		/// reused.
		/// </summary>
		private Boolean ClientConnected()
		{
			try
			{
				if (null == m_clientConnector)
				{
					return false;
				}
				// A connector that is not connected is only reported as such; the caller then
				// replaces it.
				if (m_clientConnector.State == ATConnectionState.NotConnected)
				{
					return false;
				}

				return true;
			}
			catch (Exception x)
			{
				Out_Log_Error?.Invoke($@"{LogPrefix}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {x}");
			}
			return false;
		}

		/// <summary>
		/// Starts the asynchronous close without awaiting it, then disposes the connector and
		/// clears the shared field so the next call creates a new one.
		/// </summary>
		public void CloseConnection()
		{
			try
			{
				// Close only extra connection
				if (null != m_clientConnector)
				{
					m_clientConnector.CloseAsync("");
					m_clientConnector.Dispose();
					m_clientConnector = null;
				}
			}
			catch (Exception x)
			{
				Out_Log_Error(String.Format("{0}.{1} {2}", LogPrefix, System.Reflection.MethodBase.GetCurrentMethod().Name, x));
			}
		}

		/// <summary>
		/// Runs on the finalizer thread. It closes the shared dedicated connector only if the
		/// cached client version is still Version_50 or lower at that moment.
		/// </summary>
		~SetMWI()
		{
			if (ClientConnection.ClientVersion <= ATClientVersionInfo.Version_50) // 5.0
				CloseConnection();
		}
	}

	/// <summary>
	/// Current info to log
	/// </summary>
	internal static class Extensions
	{
		/// <summary>
		/// Each overload formats one settings object into a single line of quoted name-value pairs
		/// for logging. Null properties print as empty text, because String.Format writes nothing
		/// for null arguments.
		/// </summary>
		public static String ToString4Log(this GeneralSettings a_settings)
		{
			return
String.Format(@"GENERALSETTINGS AllowFaxUsage: '{0}' AllowSMSUsage: '{1}' AllowVoiceUsage: '{2}' ClientSendMailMethod: '{3}' ExternalMailServerType: '{4}' InternalMailServerType: '{5}' UserSettingsURL: '{6}'",
a_settings.AllowFaxUsage,
a_settings.AllowSMSUsage,
a_settings.AllowVoiceUsage,
a_settings.ClientSendMailMethod,
a_settings.ExternalMailServerType,
a_settings.InternalMailServer,
a_settings.UserSettingsURL);
		}

		public static String ToString4Log(this VoiceMailSettings a_settings)
		{
			return
String.Format(@"VOICEMAILSETTINGS - VoiceDomain: '{0}' VoicePort: '{1}'",
a_settings.VoiceDomain,
a_settings.VoicePort);
		}

		public static String ToString4Log(this SMSSettings a_settings)
		{
			return
String.Format(@"SMSSETTINGS - IsConfirmationOnFailure: '{0}' IsConfirmationOnSuccess: '{1}' SMSDomain: '{2}' SMSSenderNumber: '{3}'",
a_settings.IsConfirmationOnFailure,
a_settings.IsConfirmationOnSuccess,
a_settings.SMSDomain,
a_settings.SMSSenderNumber);
		}

		public static String ToString4Log(this FAXSettings a_settings)
		{
			return
String.Format(@"FAXSETTINGS - FaxDomain: '{0}' FaxFormat: '{1}' IsConfigFailedFax: '{2}' IsConfigSuccessFax: '{3}' IsEditCoverPage: '{4}' IsEditFaxCopyConfirmation: '{5}' IsEditFaxFormat: '{6}' IsFaxCopyConfirmation: '{7}'",
a_settings.FaxDomain,
a_settings.FaxFormat,
a_settings.IsConfigFailedFax,
a_settings.IsConfigSuccessFax,
a_settings.IsEditCoverPage,
a_settings.IsEditFaxCopyConfirmation,
a_settings.IsEditFaxFormat,
a_settings.IsFaxCopyConfirmation);
		}

		public static String ToString4Log(this PersonalSettings a_settings)
		{
			return
String.Format(@"PERSONALSETTINGS - FullName: '{0}' Language: '{1}'",
a_settings.FullName,
a_settings.Language);
		}

		public static String ToString4Log(this FAXCoverPage a_coverPage)
		{
			return
String.Format(@"FAXCOVERPAGE - Name: '{0}' Description: '{1}' Guid: '{2}' IsDefaultCoverPage: '{3}'",
a_coverPage.Name,
a_coverPage.Description,
a_coverPage.Guid,
a_coverPage.IsDefaultCoverPage);
		}
	}
}
