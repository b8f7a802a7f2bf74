/*
 * Wraps registry reads, writes and deletes in methods that return success as a bool and pass
 * results and error messages out through callbacks rather than exceptions. Every reader goes
 * through Try_OpenSubKey, which opens the subkey under a_root, hands it to a lambda and closes it
 * afterwards, so results must be copied out inside that lambda. Writing uses CreateSubKey, which
 * also creates missing keys.
 */
using Microsoft.Win32;
using System;
using System.Linq;

namespace CALBEREL.AddIn.Word.Common
{
	/// <summary>
	/// This class reads/writes values from/to the registry.
	/// </summary>
	public class RegistryAccess
	{
		public static bool Try_GetDefaultValue<T>(RegistryKey a_root, string a_path, Action<T> out_val, Action<string> out_errMsg)
		{
			// A null value name makes GetValue read the key's unnamed default value.
			return Try_GetValue(a_root, a_path, null, out_val, out_errMsg);
		} // method

		public static bool Try_GetValue<T>(RegistryKey a_root, string a_path, string a_valName, Action<T> out_val, Action<string> out_errMsg)
		{
			bool succeeded = false;

			try {
				// succeeded is set only inside the callback, so a missing key leaves it false, and
				// Try_OpenSubKey has already reported the message.
				Try_OpenSubKey(a_root, a_path, key => {
					var value = key.GetValue(a_valName);
					if (value != null) {
						// A stored type that does not match T throws here, and the catch below
						// reports it, so the method returns false.
						out_val((T)value);
						succeeded = true;
						return;
					} // if

					// A null or empty name means the default value was requested, so the message
					// refers to it that way.
					if (!string.IsNullOrEmpty(a_valName)) {
						out_errMsg(
							$"Value '{a_valName}' does not exist in RegistryKey '{a_root}\\{a_path}'");
						return;
					} // if

					out_errMsg($"Defaultvalue does not exist in RegistryKey '{a_root}\\{a_path}'");
				}, out_errMsg);
			} // try
			catch (Exception ex) {
				out_errMsg($"Read from '{a_root}\\{a_path}' value: '{a_valName}' throws Exception: {ex}");
			} // catch

			return succeeded;
		} // method

		public static bool Try_GetValues<T>(RegistryKey a_root, string a_path, Action<string, T> out_name_2_val,
																				Action<string> out_errMsg)
		{
			bool succeeded = false;

			try {
				Try_OpenSubKey(a_root, a_path, key => {
					var valNames = key.GetValueNames();

					// Values that read as null are skipped, and a failed cast stops the loop and
					// leaves succeeded false even if some values were already passed out.
					valNames.ToList().ForEach(valName => {
						var value = key.GetValue(valName);
						if (value != null) {
							out_name_2_val(valName, (T)value);
						} // if
					});

					succeeded = true;
				}, out_errMsg);
			} // try
			catch (Exception ex) {
				out_errMsg($"Read values from '{a_root}\\{a_path}' throws Exception: {ex}");
			} // catch

			return succeeded;
		} // method

		public static bool Try_DeleteValue(RegistryKey a_root, string a_path, string a_value, Action<string> out_errMsg)
		{
			bool succeeded = false;

			try {
				// The key is opened writable because DeleteValue needs write access, and a value
				// that is not there still counts as success.
				Try_OpenSubKey(a_root, a_path, true, x => {
					var valNames = x.GetValueNames();

					if (valNames.ToList().Contains(a_value)) {
						x.DeleteValue(a_value);
					} // if

					succeeded = true;
				}, out_errMsg);
			} // try
			catch (Exception ex) {
				succeeded = false;
				out_errMsg($"Read values from '{a_root}\\{a_path}' throws Exception: {ex}");
			} // catch

			return succeeded;
		} // method

		public static bool Try_SetValue<T>(RegistryKey a_root, string a_path, string a_valName, T a_val,
																			Action<string> out_errMsg)
		{
			RegistryKey key = null;
			bool succeeded = false;

			try {
				// Opens the key and creates any missing part of the path; a null result returns
				// false without any message.
				key = a_root.CreateSubKey(a_path);
				if (key == null) {
					return false;
				} // if

				key.SetValue(a_valName, a_val);
				succeeded = true;
			} // try
			catch (Exception ex) {
				out_errMsg($"Write to '{a_root}\\{a_path}' Entry: '{a_valName}' value: '{a_val}' throws Exception: {ex}");
			} // catch
			finally {
				// Runs on every exit path, and Close_RegKey skips a null key, so the early return
				// above needs no special handling.
				Close_RegKey(key);
			}

			return succeeded;
		} // method

		public static bool Try_SubKey_Exists(RegistryKey a_root, string a_path, Action<bool> out_exists, Action<string> out_errMsg)
		{
			// A missing key reports false to out_exists and its message through out_errMsg.
			if (!Try_OpenSubKey(a_root, a_path, x => {
				out_exists(x != null);
			}, out_errMsg))
				out_exists(false);

			return true;
		} // method

		public static bool Try_Value_Exists(RegistryKey a_root, string a_path, string a_val, Action<bool> out_exists, Action<string> out_errMsg)
		{
			bool succeeded = false;
			try {
				var ret = Try_OpenSubKey(a_root, a_path, x => {
					var names = x.GetValueNames();
					// out_exists is called at most once: here when the key opens, or with false
					// below when it does not.
					out_exists(names.Contains(a_val));
				}, out_errMsg);

				if (!ret) {
					out_exists(false);
					return succeeded;
				}

				succeeded = true;
			} // try
			catch (Exception ex) {
				out_errMsg($"OpenSubkey '{a_root}\\{a_path}' throws Exception: {ex}");
			} // catch

			return succeeded;
		} // method

		static bool Try_OpenSubKey(RegistryKey a_root, string a_path, Action<RegistryKey> out_key,
			Action<string> out_errMsg)
		{
			return Try_OpenSubKey(a_root, a_path, false, out_key, out_errMsg);
		} // method

		static bool Try_OpenSubKey(RegistryKey a_root, string a_path, bool a_writeable, Action<RegistryKey> out_key,
															 Action<string> out_errMsg)
		{
			RegistryKey key = null;
			bool succeeded = false;

			try {
				// The key is closed in the finally block as soon as out_key returns, so callbacks
				// must not keep it.
				key = a_root.OpenSubKey(a_path, a_writeable);
				if (key == null) {
					out_errMsg($"RegistryKey '{a_path}' does not exist.");
					return succeeded;
				} // if

				out_key(key);
				succeeded = true;
			} // try
			catch (Exception ex) {
				out_errMsg($"OpenSubkey '{a_root}\\{a_path}' throws Exception: {ex}");
			} // catch
			finally {
				Close_RegKey(key);
			}

			return succeeded;
		} // method

		static void Close_RegKey(RegistryKey a_key)
		{
			if (a_key != null) {
				a_key.Close();
			}
		} // method
	} // class
} // namespace
