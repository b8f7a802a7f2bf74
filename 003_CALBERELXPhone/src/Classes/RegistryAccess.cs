/*
 * Reads and writes registry keys without throwing. Every reading method opens the key read-only
 * through Try_OpenSubKey, which hands the key to a callback and disposes it afterwards, so
 * callbacks must not keep it. Any exception, including one thrown inside a callback, is caught
 * there, passed to out_errMsg as text and reported as a false result. Writes create any missing
 * keys along the path.
 */
using System;
using System.Linq;
using CALBEREL.Atlas.ClientConfig;
using Microsoft.Win32;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Registry helpers of the client: the Try_ methods report through callbacks and return whether
    /// the operation completed; failures go to out_errMsg instead of throwing.
    /// </summary>
    public static class RegistryAccess
    {
        /// <summary>
        /// The value of registryHive\keyPath\keyName, or null.
        /// </summary>
        public static object GetRegistryValue(RegistryHive a_registryHive, string a_keyPath, string a_keyName)
        {
            return CCHelper.GetRegistryValue(a_registryHive, a_keyPath, a_keyName);
        }

        public static bool Try_GetValue<T>(RegistryKey a_root, string a_path, string a_valName, Action<T> out_val, Action<string> out_errMsg)
        {
            return Try_OpenSubKey(a_root, a_path, false, a_key =>
            {
                object val = a_key.GetValue(a_valName);
                if (val == null)
                {
                    // The missing value is thrown so that Try_OpenSubKey turns it into an error
                    // message and a false result.
                    throw new ArgumentException($"Value '{a_valName}' does not exist in RegistryKey '{a_root}\\{a_path}'");
                }
                // Unboxing needs T to match the stored type exactly; a DWORD comes back as int, so
                // T = long throws InvalidCastException, which is reported as a failure.
                out_val((T)val);
            }, out_errMsg);
        }

        public static bool Try_GetValues<T>(RegistryKey a_root, string a_path, Action<string, T> out_name_2_val, Action<string> out_errMsg)
        {
            return Try_OpenSubKey(a_root, a_path, false, a_key =>
            {
                foreach (string valName in a_key.GetValueNames())
                {
                    object val = a_key.GetValue(valName);
                    // Values that read as null are skipped. A failed cast stops the loop after the
                    // earlier values have already been delivered, and the result is false.
                    if (val != null)
                    {
                        out_name_2_val(valName, (T)val);
                    }
                }
            }, out_errMsg);
        }

        public static bool Try_SetValue<T>(RegistryKey a_root, string a_path, string a_valName, T a_val, Action<string> out_errMsg)
        {
            try
            {
                // Opens the key writable and creates missing parts of the path; SetValue picks the
                // registry kind from the value's runtime type, for example int to DWORD.
                using (RegistryKey key = a_root.CreateSubKey(a_path))
                {
                    key.SetValue(a_valName, a_val);
                }
                return true;
            }
            catch (Exception exc)
            {
                out_errMsg($"Write to '{a_root}\\{a_path}' Entry: '{a_valName}' value: '{a_val}' throws Exception: {exc}");
                return false;
            }
        }

        public static bool CreateSubKey(RegistryKey a_root, string a_path, Action<string> out_errMsg)
        {
            try
            {
                // Only the creation matters, so the returned key is closed at once.
                a_root.CreateSubKey(a_path)?.Close();
                return true;
            }
            catch (Exception exc)
            {
                out_errMsg($"CreateSubKey '{a_root}\\{a_path}' throws Exception: {exc}");
                return false;
            }
        }

        /// <summary>
        /// A missing key reports false through out_exists; the result is always true.
        /// </summary>
        public static bool Try_SubKey_Exists(RegistryKey a_root, string a_path, Action<bool> out_exists, Action<string> out_errMsg)
        {
            // A failed open also reports its message through out_errMsg before out_exists(false)
            // is called.
            if (!Try_OpenSubKey(a_root, a_path, false, a_key => out_exists(true), out_errMsg))
                out_exists(false);
            return true;
        }

        /// <summary>
        /// A missing key reports false through out_exists.
        /// </summary>
        public static bool Try_Value_Exists(RegistryKey a_root, string a_path, string a_val, Action<bool> out_exists, Action<string> out_errMsg)
        {
            // Value names are compared with ordinal, case-sensitive equality.
            if (!Try_OpenSubKey(a_root, a_path, false, a_key => out_exists(a_key.GetValueNames().Contains(a_val)), out_errMsg))
            {
                out_exists(false);
                // Unlike Try_SubKey_Exists, this returns false when the key cannot be opened, so
                // callers can tell a missing key from a missing value.
                return false;
            }
            return true;
        }

        private static bool Try_OpenSubKey(RegistryKey a_root, string a_path, bool a_writeable, Action<RegistryKey> out_key, Action<string> out_errMsg)
        {
            try
            {
                using (RegistryKey key = a_root.OpenSubKey(a_path, a_writeable))
                {
                    // OpenSubKey returns null for a missing key rather than throwing.
                    if (key == null)
                    {
                        out_errMsg($"RegistryKey '{a_path}' does not exist.");
                        return false;
                    }
                    out_key(key);
                    return true;
                }
            }
            catch (Exception exc)
            {
                // Catches exceptions from opening the key and from the callback alike.
                out_errMsg($"OpenSubkey '{a_root}\\{a_path}' throws Exception: {exc}");
                return false;
            }
        }
    }
}
