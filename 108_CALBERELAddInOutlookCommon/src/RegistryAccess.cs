/*
 * Wraps registry reads, writes and existence checks so that none of them throws: each returns a
 * bool and delivers results and error text through callbacks. Reads and deletes go through
 * Try_OpenSubKey. It opens the subkey, runs the caller's callback on it and closes the key in a
 * finally block, so a callback must not keep the RegistryKey it receives. An exception inside a
 * callback, such as a failed cast, is caught there and reported through out_errMsg, and the method
 * then returns false. Writes open or create the key themselves.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace CALBEREL.AddIn.Outlook.Common {
    public class RegistryAccess {

        public static bool Try_GetDefaultValue<T>(
            RegistryKey a_root, 
            string a_path, 
            Action<T> out_val,
            Action<string> out_errMsg) {
            // Passing null as the value name makes RegistryKey.GetValue read the key's unnamed
            // default value.
            return Try_GetValue<T>(a_root, a_path, null, out_val, out_errMsg);
        }

        /// <summary>
        /// Delivers the value only if it exists and unboxes to T. A DWORD comes back boxed as int,
        /// so T = int turns a stored 3 into out_val(3), while T = long throws InvalidCastException.
        /// That exception is caught in Try_OpenSubKey, which leaves succeeded false.
        /// </summary>
        public static bool Try_GetValue<T>(
            RegistryKey a_root, 
            string a_path, 
            string a_valName,
            Action<T> out_val,
            Action<string> out_errMsg) {
            var succeeded = false;
            try {
                Try_OpenSubKey(a_root, a_path, key => {
                    var val = key.GetValue(a_valName);
                    // A missing value gets its own message, depending on whether a name or the
                    // default value was asked for. A missing key never reaches this point.
                    if (val == null) {
                        if (!string.IsNullOrEmpty(a_valName)) {
                            out_errMsg($"Value '{a_valName}' does not exist in RegistryKey '{a_root}\\{a_path}'");
                            return;
                        }
                        out_errMsg($"Defaultvalue does not exist in RegistryKey '{a_root}\\{a_path}'");
                        return;
                    }
                    out_val((T)val);
                    succeeded = true;
                },
                out_errMsg);
            } catch (Exception exc) {
                out_errMsg($"Read from '{a_root}\\{a_path}' value: '{a_valName}' throws Exception: {exc}");
            }
            return succeeded;
        }

        /// <summary>
        /// Passes every non-null value to the callback in name order. That includes the default
        /// value, whose name is "", if it is set. If one value fails the cast, enumeration stops,
        /// pairs already delivered stay delivered, and the method returns false.
        /// </summary>
        public static bool Try_GetValues<T>(
            RegistryKey a_root, 
            string a_path, 
            Action<string, T> out_name_2_val,
            Action<string> out_errMsg) {
            var succeeded = false;
            try {
                Try_OpenSubKey(a_root, a_path, key => {
                    key.GetValueNames().ToList().ForEach(valName => {
                        var val = key.GetValue(valName);
                        if (val != null) {
                            out_name_2_val(valName, (T)val);
                        }
                    });
                    succeeded = true;
                },
                out_errMsg);
            }
            catch (Exception exc) {
                out_errMsg($"Read values from '{a_root}\\{a_path}' throws Exception: {exc}");
            }
            return succeeded;
        }

        /// <summary>
        /// Opens the key writable. A value that is already absent still counts as success, but a
        /// missing key returns false.
        /// </summary>
        public static bool Try_DeleteValue(
            RegistryKey a_root, string a_path, string a_value,
            Action<string> out_errMsg) {
            var succeeded = false;
            try {
                Try_OpenSubKey(a_root, a_path, true, x => {
                    if (x.GetValueNames().ToList().Contains(a_value)) {
                        x.DeleteValue(a_value);
                    }
                    succeeded = true;
                },
                out_errMsg);
            }
            catch (Exception exc) {
                succeeded = false;
                out_errMsg($"Read values from '{a_root}\\{a_path}' throws Exception: {exc}");
            }
            return succeeded;
        }

        /// <summary>
        /// CreateSubKey opens the path or creates it, along with any missing parent keys. SetValue
        /// picks the registry type from a_val's runtime type, for example int as DWORD and string
        /// as a string value. A null key returns false without any error message, and the finally
        /// block closes the key in every case.
        /// </summary>
        public static bool Try_SetValue<T>(
            RegistryKey a_root,
            string a_path,
            string a_valName,
            T a_val,
            Action<string> out_errMsg) {
            RegistryKey key = null;
            var succeeded = false;
            try {
                key = a_root.CreateSubKey(a_path);
                if (key == null) { return false; }
                key.SetValue(a_valName, a_val);
                succeeded = true;
            }
            catch (Exception exc) {
                out_errMsg($"Write to '{a_root}\\{a_path}' Entry: '{a_valName}' value: '{a_val}' throws Exception: {exc}");
            }
            finally {
                Close_RegKey(key);
            }
            return succeeded;
        }

        /// <summary>
        /// The return value is always true. The answer arrives only through out_exists, which is
        /// called exactly once. The key passed to the callback is never null.
        /// </summary>
        public static bool Try_SubKey_Exists(
            RegistryKey a_root,
            string a_path,
            Action<bool> out_exists,
            Action<string> out_errMsg) {
            // A missing key reports false, and the error callback gets the message.
            if (!Try_OpenSubKey(a_root, a_path,
                key => out_exists(key != null),
                out_errMsg))
                out_exists(false);
            return true;
        }

        /// <summary>
        /// Reports whether a_val is among the key's value names. If the key is missing,
        /// out_exists(false) is called and the method returns false.
        /// </summary>
        public static bool Try_Value_Exists(
            RegistryKey a_root,
            string a_path,
            string a_val,
            Action<bool> out_exists,
            Action<string> out_errMsg) {
            var succeeded = false;
            try {
                if (!Try_OpenSubKey(a_root, a_path,
                    key => out_exists(key.GetValueNames().Contains(a_val)),
                    out_errMsg)) {
                    out_exists(false);
                    return succeeded;
                }
                succeeded = true;
            }
            catch (Exception exc) {
                out_errMsg($"OpenSubkey '{a_root}\\{a_path}' throws Exception: {exc}");
            }
            return succeeded;
        }

        private static bool Try_OpenSubKey(
            RegistryKey a_root, 
            string a_path, 
            Action<RegistryKey> out_key,
            Action<string> out_errMsg) {
            return Try_OpenSubKey(a_root, a_path, false, out_key, out_errMsg);
        }

        /// <summary>
        /// If the key is missing, the message names only a_path, not the root.
        /// </summary>
        private static bool Try_OpenSubKey(
            RegistryKey a_root, 
            string a_path, 
            bool a_writeable, 
            Action<RegistryKey> out_key,
            Action<string> out_errMsg) {
            RegistryKey key = null;
            var succeeded = false;
            try {
                key = a_root.OpenSubKey(a_path, a_writeable);
                if (key == null) {
                    out_errMsg($"RegistryKey '{a_path}' does not exist.");
                    return succeeded;
                }
                out_key(key);
                succeeded = true;
            }
            catch (Exception exc) {
                out_errMsg($"OpenSubkey '{a_root}\\{a_path}' throws Exception: {exc}");
            }
            finally {
                // The key is closed after out_key returns, so it is only valid inside the
                // callback.
                Close_RegKey(key);
            }
            return succeeded;
        }

        private static void Close_RegKey(RegistryKey a_key) {
            if (a_key != null) {
                a_key.Close();
            }
        }
    }
}
