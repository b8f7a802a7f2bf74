/*
 * Writes string values under HKEY_CURRENT_USER and reads values or tests for keys under a given
 * root, reporting problems through callbacks instead of throwing. Reads go through Try_OpenSubKey.
 * It opens the key read-only, hands it to a callback and closes it in its finally, so all work on
 * the key has to happen inside that callback and the key must not be kept.
 */
using System;
using Microsoft.Win32;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
    internal static class RegistryAccess
    {
        private const string LogPrefix = nameof(RegistryAccess) + " - ";
        /// <summary>
        /// Paths are relative to the root they are opened under; Write_2_Registry always uses
        /// Registry.CurrentUser.
        /// </summary>
        public const string SubKey_Ums_Registry_Root = @"Software\CALBEREL\XPhone50\Outlook";
        public const string RegKey_XpSendDotNetCreateNewFax = "XpSendDotNetCreateNewFax";

        /// <summary>
        /// CreateSubKey opens the key, or creates it along with any missing parents, with write
        /// access. Because a_val is a string it is stored as a string value. The finally closes the
        /// key on every path, including the early return.
        /// </summary>
        public static void Write_2_Registry(string a_subKey, string a_regKey, string a_val, Action<string> out_errMsg)
        {
            RegistryKey key = null;

            try
            {
                key = Registry.CurrentUser.CreateSubKey(subkey: a_subKey);

                if (key == null)
                {
                    return;
                }

                key.SetValue(
                    name: a_regKey,
                    value: a_val);
            }
            catch (Exception e)
            {
                out_errMsg(obj: $"{LogPrefix}Write_2_Registry Exception: {e}");
            }
            finally
            {
                key?.Close();
            }
        }

        /// <summary>
        /// Always returns true; the answer comes through out_exists. Try_OpenSubKey calls out_key
        /// only with a non-null key, so the callback reports true and a missing key reports false.
        /// A missing key still sends a message to out_errMsg.
        /// </summary>
        public static bool Try_SubKey_Exists(RegistryKey a_root, string a_path, Action<bool> out_exists, Action<string> out_errMsg)
        {
            if (!Try_OpenSubKey(
                a_root: a_root,
                a_path: a_path,
                out_key: key =>
                {
                    out_exists(obj: key != null);
                },
                out_errMsg: out_errMsg))
            {
                out_exists(obj: false);
            }

            // hilfreiche Log-Meldungen weiter oben im Callstack
            // return true wegen Fehlerfreiheit
            return true;
        }

        /// <summary>
        /// Reads a_valName inside the open-key callback; an empty name reads the key's default
        /// value. The (T) cast only unboxes, so reading a DWORD value with T as string throws
        /// InvalidCastException. Try_OpenSubKey catches and reports that, so the result is false. A
        /// missing key or value also gives false with a message.
        /// </summary>
        public static bool Try_GetValue<T>(RegistryKey a_root,
            string a_path,
            string a_valName,
            Action<T> out_val,
            Action<string> out_errMsg)
        {
            var succeeded = false;

            try
            {
                Try_OpenSubKey(
                    a_root: a_root,
                    a_path: a_path,
                    out_key: key =>
                    {
                        var val = key.GetValue(name: a_valName);
                        if (val == null)
                        {
                            if (! string.IsNullOrEmpty(value: a_valName))
                            {
                                out_errMsg(obj: $"Value '{a_valName}' does not exists in RegistryKey '{a_root}\\{a_path}'");
                            }
                            else
                            {
                                out_errMsg(obj: $"Defaultvalue does not exists in RegistryKey '{a_root}\\{a_path}'");
                            }

                            return;
                        }

                        out_val(obj: (T)val);
                        succeeded = true;
                    },
                    out_errMsg: out_errMsg);
            }               
            catch(Exception e)
            {
                out_errMsg(obj: $"Read from '{a_root}\\{a_path}' value: '{a_valName}' throws Exception: {e}");
            }

            return succeeded;
        }

        /// <summary>
        /// Convenience overload that always opens read-only.
        /// </summary>
        private static bool Try_OpenSubKey(RegistryKey a_root,
            string a_path,
            Action<RegistryKey> out_key,
            Action<string> out_errMsg)
        {
            return Try_OpenSubKey(a_root: a_root, a_path: a_path, a_writeable: false, out_key: out_key, out_errMsg: out_errMsg);
        }

        private static bool Try_OpenSubKey(RegistryKey a_root,
            string a_path,
            bool a_writeable,
            Action<RegistryKey> out_key,
            Action<string> out_errMsg)
        {
            RegistryKey key = null;
            var succeeded = false;
            
            try
            {
                // OpenSubKey returns null for a missing key. Access problems throw instead and go
                // to the catch.
                key = a_root.OpenSubKey(name: a_path, writable: a_writeable);
                if (key == null)
                {
                    out_errMsg(obj: $"RegistryKey '{a_path}' does not exits.");
                    return false;
                }

                out_key(obj: key);
                succeeded = true;
            }
            catch(Exception e)
            {
                out_errMsg(obj: $"OpenSubkey '{a_root}\\{a_path}' throws Exception: {e}");
            }
            finally
            {
                // Runs after out_key has returned, so the key passed to the callback is closed
                // once it finishes.
                Close_RegKey(a_key: key);
            }

            return succeeded;
        }

        private static void Close_RegKey(RegistryKey a_key)
        {
            a_key?.Close();
        }
    }
}
