using System;
using Microsoft.Win32;

namespace CALBEREL.XPhone.Classes
{
    public static class RegistryHelpers
    {
        /// <summary>   
        /// Gets registry key.   
        /// </summary>   
        /// <returns>Returns a registry key.</returns>   
        public static RegistryKey GetRegistryKey()
        {
            // Returns the open base key itself, which the caller must dispose.
            return GetRegistryKey(null);
        }

        /// <summary>   
        /// Gets registry key.   
        /// </summary>   
        /// <returns>Returns a registry key.</returns>   
        public static RegistryKey GetRegistryKey(string keyPath)
        {
            RegistryKey regKey;

            // The view follows the OS bitness, not the process bitness. A 32-bit process on 64-bit
            // Windows therefore still reads the 64-bit view and must name Wow6432Node explicitly.
            RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            // A null or empty path returns the base key undisposed. Otherwise the base key is
            // disposed after opening the subkey, which keeps its own handle. The subkey is
            // read-only and is null if it is missing.
            if (string.IsNullOrEmpty(keyPath))
                return localMachine;

            using (localMachine)
            {
                regKey = localMachine.OpenSubKey(keyPath);
            }

            return regKey;
        }

        /// <summary>   
        /// Gets registry value.   
        /// </summary>   
        /// <param name="keyPath">Registry key path</param>   
        /// <param name="keyName">Key name.</param>   
        /// <returns>Returns the registry value.</returns>   
        public static object GetRegistryValue(string keyPath, string keyName)
        {
            object result = null;

            // The key is disposed after reading, including the base key when the path is empty.
            // The result is null if the key or value is missing. Access errors propagate to the
            // caller.
            using (RegistryKey key = GetRegistryKey(keyPath))
            {
                if (key != null)
                {
                    result = key.GetValue(keyName);
                }
            }

            return result;
        }

        /// <summary>   
        /// Gets HKEY_CURRENT_USER registry key.   
        /// </summary>   
        /// <returns>Returns a registry key.</returns>   
        public static RegistryKey GetRegistryKeyCurrentUser(string keyPath)
        {
            RegistryKey regKey;

            // Same view rule as for LocalMachine.
            RegistryKey currentUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            if (string.IsNullOrEmpty(keyPath))
                return currentUser;

            using (currentUser)
            {
                regKey = currentUser.OpenSubKey(keyPath);
            }

            return regKey;
        }

        /// <summary>   
        /// Gets registry value for HKEY_CURRENT_USER.   
        /// </summary>   
        /// <param name="keyPath">Registry key path</param>   
        /// <param name="keyName">Key name.</param>   
        /// <returns>Returns the registry value.</returns>   
        public static object GetRegistryValueCurrentUser(string keyPath, string keyName)
        {
            object result = null;

            // Same null and dispose rules as GetRegistryValue.
            using (RegistryKey key = GetRegistryKeyCurrentUser(keyPath))
            {
                if (key != null)
                {
                    result = key.GetValue(keyName);
                }
            }

            return result;
        }
    }
}
