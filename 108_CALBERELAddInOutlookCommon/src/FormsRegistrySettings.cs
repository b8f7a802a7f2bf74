/*
 * Reads and writes the forms-related values under the Outlook subkey. Try_Read opens the key
 * read-only, checks by name that the value exists, hands its text to the callback and closes the
 * key in finally. A read from HKLM on a 64-bit OS with x64 Outlook is redirected to the
 * Wow6432Node path. Try_Write always targets HKCU and creates the key when needed.
 */
using System;
using System.Linq;
using CALBEREL.AddIn.Common;
using Microsoft.Win32;

namespace CALBEREL.AddIn.Outlook.Common
{
    public static class FormsRegistrySettings
    {
        private const string LogPrefix = "FormsRegistrySettings ";

        /// <summary>
        /// Reads a value on the path Software\CALBEREL\XPhone50\Outlook of the given hive
        /// </summary>
        public static bool Try_Read(RegistryKey a_HKLM_or_HKCU, FormsRegistryValues a_regVal, 
            Action<string> out_val,
            Action<string> out_LogDbg, Action<Exception> out_Exception)
        {
            var success = false;
            RegistryKey regKey = null;
            try
            {
                string subKey = "Software\\CALBEREL\\XPhone50\\Outlook";
                var is64Bit = false;
                // If the OS bitness cannot be determined, the read stops before any key is opened.
                if (!Enviroment.Try_Is64BitOperatingSystem(x => is64Bit = x, out_Exception)) return false;

                out_LogDbg($"{LogPrefix}Is64BitOS: '{is64Bit}' - Outlook Bitness: '{OutlookBitness.Get()}'");
                // Only HKLM reads use the redirected path; HKCU always uses the plain subkey.
                if (AccessSetupValues(a_HKLM_or_HKCU))
                {
                    if (is64Bit && OutlookBitness.Get() == OutlookBitnesses.x64)
                    {
                        subKey = "SOFTWARE\\Wow6432Node\\CALBEREL\\XPhone50\\Outlook";
                    }
                }

                out_LogDbg($"{LogPrefix}Try open Subkey: '{a_HKLM_or_HKCU}\\{subKey}'");
                regKey = a_HKLM_or_HKCU.OpenSubKey(subKey);
                if (regKey == null)
                {
                    out_LogDbg($"{LogPrefix}OpenSubKey '{a_HKLM_or_HKCU}\\{subKey}' failed; null returned.");
                    return false;
                }

                // Checking the name first makes a missing value return false instead of passing a
                // null on to ToString below.
                if (!regKey.GetValueNames().Contains(a_regVal.ToString()))
                {
                    out_LogDbg($"{LogPrefix}Key '{regKey}' does not contains entry '{a_regVal}'");
                    return false;
                }
                // Non-string values are turned into text, so a DWORD 1 arrives as "1", which is
                // the form that callers compare against.
                var val = regKey.GetValue(a_regVal.ToString()).ToString();
                out_LogDbg($"{LogPrefix}Entry '{a_regVal}' has value '{val}'");
                out_val(val);
                success = true;
            }
            catch (Exception e)
            {
                out_Exception(e);
            }
            finally
            {
                // The key is closed on every path, including the early returns and exceptions; the
                // null check covers the case where OpenSubKey never succeeded.
                regKey?.Close();
            }
            return success;
        }

        /// <summary>
        /// HKLM holds the setup-written values that are subject to the bitness redirection.
        /// </summary>
        private static bool AccessSetupValues(RegistryKey a_HKLM_or_HKCU)
        {
            return a_HKLM_or_HKCU == Registry.LocalMachine;
        }

        /// <summary>
        /// Writes a value on the path HKCU\Software\CALBEREL\XPhone50\Outlook
        /// </summary>
        public static bool Try_Write(FormsRegistryValues a_regVal, string a_val, Action<Exception> out_Exception)
        {
            var success = false;
            RegistryKey regKey = null;
            try
            {
                // CreateSubKey opens the key writable and creates it if it is missing.
                regKey = Registry.CurrentUser.CreateSubKey("Software\\CALBEREL\\XPhone50\\Outlook");
                if (regKey == null) return false;

                // Stored as a string value, so Try_Read gets the text back unchanged.
                regKey.SetValue(a_regVal.ToString(), a_val);
                success = true;
            }
            catch (Exception e)
            {
                out_Exception(e);
            }
            finally
            {
                regKey?.Close();
            }
            return success;
        }
    }

}
