namespace CALBEREL.Atlas.ClientConfig
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Management;
    using Microsoft.Win32;

    /// <summary>
    /// Provides helper methods for <see cref="IReadOnlyDictionary{TKey,TValue}"/>.
    /// </summary>
    public class CCHelper
    {
        /// <summary>
        /// Returns the value for a key from an <see cref="IReadOnlyDictionary{TKey,TValue}"/>.
        /// If <c>aKey</c> is not found, the value of <c>aDefaultValue</c> is
        /// returned.
        /// </summary>
        /// <param name="aConfiguration">
        /// The source of the settings.
        /// </param>
        /// <param name="aKey">
        /// A key for a configuration setting.
        /// </param>
        /// <param name="aDefaultValue">
        /// Default value for the setting.
        /// </param>
        /// <returns>
        /// A <see cref="Boolean"/> value for configuration setting
        /// <c>aKey</c>.
        /// If <c>aKey</c> is not found, <c>aDefaultValue</c> is returned.
        /// </returns>
        public static bool GetBool(
            IReadOnlyDictionary<string, string>
                aConfiguration,
            string
                aKey,
            bool
                aDefaultValue)
        {
            // A null dictionary or a null or empty key returns the default instead of throwing, so
            // callers may pass an unset configuration.
            if (aConfiguration == null)
            {
                return aDefaultValue;
            }

            if (String.IsNullOrEmpty(aKey))
            {
                return aDefaultValue;
            }

            string
                tValue = String.Empty;

            if (! aConfiguration.TryGetValue(aKey, out tValue))
            {
                return aDefaultValue;
            }

            bool
                tResult;

            // bool.TryParse accepts "true" or "false" in any case, with surrounding white space.
            // Besides those, only the exact texts "1" and "0" map; "yes" or " 1" give the default.
            if (! bool.TryParse(tValue, out tResult))
            {
                // Try to interpret literals as ints and store them
                // as bools
                if (tValue == "1")
                {
                    return true;
                }
                else if (tValue == "0")
                {
                    return false;
                }

                return aDefaultValue;
            }

            return tResult;
        }

        /// <summary>
        /// Returns the value for a key from an <see cref="IReadOnlyDictionary{TKey,TValue}"/>.
        /// If <c>aKey</c> is not found, the value of <c>aDefaultValue</c> is
        /// returned.
        /// </summary>
        /// <param name="aConfiguration">
        /// The source of the settings.
        /// </param>
        /// <param name="aKey">
        /// A key for a configuration setting.
        /// </param>
        /// <param name="aDefaultValue">
        /// Default value for the setting.
        /// </param>
        /// <returns>
        /// A <see cref="Boolean"/> value for configuration setting
        /// <c>aKey</c>.
        /// If <c>aKey</c> is not found, <c>aDefaultValue</c> is returned.
        /// </returns>
        public static bool? GetBool(
            IReadOnlyDictionary<string, string>
                aConfiguration,
            string
                aKey,
            bool?
                aDefaultValue = null)
        {
            // Called without a default, this overload is chosen, and null then signals a missing
            // or unparsable value.
            if (aConfiguration == null)
            {
                return aDefaultValue;
            }

            if (string.IsNullOrEmpty(aKey))
            {
                return aDefaultValue;
            }

            string
                tValue = string.Empty;

            if (! aConfiguration.TryGetValue(aKey, out tValue))
            {
                return aDefaultValue;
            }

            bool
                tResult;

            // Same parsing rules as the non-nullable overload above.
            if (! bool.TryParse(tValue, out tResult))
            {
                // Try to interpret literals as ints and store them
                // as bools
                if (tValue == "1")
                {
                    return true;
                }
                else if (tValue == "0")
                {
                    return false;
                }

                return aDefaultValue;
            }

            return tResult;
        }

        /// <summary>
        /// Returns the value for a key from an <see cref="IReadOnlyDictionary{TKey,TValue}"/>.
        /// If <c>aKey</c> is not found, the value of <c>aDefaultValue</c> is
        /// returned.
        /// </summary>
        /// <param name="aConfiguration">
        /// The source of the settings.
        /// </param>
        /// <param name="aKey">
        /// A key for a configuration setting.
        /// </param>
        /// <param name="aDefaultValue">
        /// Default value for the setting.
        /// </param>
        /// <returns>
        /// A <see cref="Int32"/> value for configuration setting
        /// <c>aKey</c>.
        /// If <c>aKey</c> is not found, <c>aDefaultValue</c> is returned.
        /// </returns>
        public static int GetInt(
            IReadOnlyDictionary<string, string>
                aConfiguration,
            string
                aKey,
            int
                aDefaultValue)
        {
            if (aConfiguration == null)
            {
                return aDefaultValue;
            }
    
            if (String.IsNullOrEmpty(aKey))
            {
                return aDefaultValue;
            }
    
            string
                tValue = String.Empty;
    
            if (! aConfiguration.TryGetValue(aKey, out tValue))
            {
                return aDefaultValue;
            }
    
            // "0x1F" gives 31. AllowHexSpecifier reads the digits as raw bits, so "0xFFFFFFFF"
            // gives -1. An uppercase "0X" misses the prefix check and then fails the decimal
            // parse, so it gives the default.
            int
                tResult;
    
            // Check for hexadezimal representation
            if (tValue.StartsWith("0x") &&
                int.TryParse(tValue.Substring(2), NumberStyles.AllowHexSpecifier, null, out tResult))
            {
                return tResult;
            }
            else if (! int.TryParse(tValue, out tResult))
            {
                return aDefaultValue;
            }
            return tResult;
        }
    
        /// <summary>
        /// Returns the value for a key from an <see cref="IReadOnlyDictionary{TKey,TValue}"/>.
        /// If <c>aKey</c> is not found, the value of <c>aDefaultValue</c> is
        /// returned.
        /// </summary>
        /// <param name="aConfiguration">
        /// The source of the settings.
        /// </param>
        /// <param name="aKey">
        /// A key for a configuration setting.
        /// </param>
        /// <param name="aDefaultValue">
        /// Default value for the setting.
        /// </param>
        /// <returns>
        /// A <see cref="Int32"/> value for configuration setting
        /// <c>aKey</c>.
        /// If <c>aKey</c> is not found, <c>aDefaultValue</c> is returned.
        /// </returns>
        public static int? GetInt(
            IReadOnlyDictionary<string, string>
                aConfiguration,
            string
                aKey,
            int?
                aDefaultValue = null)
        {
            if (aConfiguration == null)
            {
                return aDefaultValue;
            }
    
            if (string.IsNullOrEmpty(aKey))
            {
                return aDefaultValue;
            }
    
            string
                tValue = string.Empty;
    
            if (! aConfiguration.TryGetValue(aKey, out tValue))
            {
                return aDefaultValue;
            }
    
            // Same hex and decimal rules as the non-nullable overload above.
            int
                tResult;
    
            // Check for hexadezimal representation
            if (tValue.StartsWith("0x") &&
                int.TryParse(tValue.Substring(2), NumberStyles.AllowHexSpecifier, null, out tResult))
            {
                return tResult;
            }
            else if (! int.TryParse(tValue, out tResult))
            {
                return aDefaultValue;
            }
            return tResult;
        }

        /// <summary>
        /// Returns the value for a key from an <see cref="IReadOnlyDictionary{TKey,TValue}"/>.
        /// If <c>aKey</c> is not found, the value of <c>aDefaultValue</c> is
        /// returned.
        /// </summary>
        /// <param name="aConfiguration">
        /// The source of the settings.
        /// </param>
        /// <param name="aKey">
        /// A key for a configuration setting.
        /// </param>
        /// <param name="aDefaultValue">
        /// Default value for the setting.
        /// </param>
        /// <returns>
        /// A <see cref="ATGuid"/> value for configuration setting
        /// <c>aKey</c>.
        /// If <c>aKey</c> is not found, <c>aDefaultValue</c> is returned.
        /// </returns>
        public static ATGuid? GetGuid(
            IReadOnlyDictionary<string, string>
                aConfiguration,
            string
                aKey,
            ATGuid?
                aDefaultValue = null)
        {
            if (aConfiguration == null)
            {
                return aDefaultValue;
            }

            if (string.IsNullOrEmpty(aKey))
            {
                return aDefaultValue;
            }

            string
                tValue = string.Empty;

            if (! aConfiguration.TryGetValue(aKey, out tValue))
            {
                return aDefaultValue;
            }

            ATGuid
                tResult;

            // A value ATGuid.TryParse rejects falls back to the default, like a missing key.
            if (! ATGuid.TryParse(tValue, out tResult))
            {
                return aDefaultValue;
            }
            return tResult;
        }

        /// <summary>
        /// Returns the value for a key from an <see cref="IReadOnlyDictionary{TKey,TValue}"/>.
        /// If <c>aKey</c> is not found, the value of <c>aDefaultValue</c> is
        /// returned.
        /// </summary>
        /// <param name="aConfiguration">
        /// The source of the settings.
        /// </param>
        /// <param name="aKey">
        /// A key for a configuration setting.
        /// </param>
        /// <param name="aDefaultValue">
        /// Default value for the setting.
        /// </param>
        /// <returns>
        /// A <see cref="DateTime"/> value for configuration setting
        /// <c>aKey</c>.
        /// If <c>aKey</c> is not found <c>aDefaultValue</c> is returned.
        /// </returns>
        public static DateTime? GetUtcDateTime(
            IReadOnlyDictionary<string, string>
                aConfiguration,
            string
                aKey,
            DateTime?
                aDefaultValue = null)
        {
            if (aConfiguration == null)
            {
                return aDefaultValue;
            }

            if (string.IsNullOrEmpty(aKey))
            {
                return aDefaultValue;
            }

            string
                tValue = string.Empty;

            if (! aConfiguration.TryGetValue(aKey, out tValue))
            {
                return aDefaultValue;
            }

            DateTime
                tResult;

            // Text without an offset is read as UTC. Text with one uses it: 14:00 at "+02:00"
            // becomes 12:00 UTC after the conversion below.
            if (! DateTime.TryParse(tValue, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out tResult))
            {
                return aDefaultValue;
            }

            // Parse returns local time even for UTC input, so this conversion makes every result a
            // Utc-kind value.
            if (tResult.Kind != DateTimeKind.Utc)
            {
                tResult = tResult.ToUniversalTime();
            }

            return tResult;
        }

        /// <summary>
        /// Returns the value for a key from an <see cref="IReadOnlyDictionary{TKey,TValue}"/>.
        /// If <c>aKey</c> is not found, the value of <c>aDefaultValue</c> is
        /// returned.
        /// </summary>
        /// <param name="aConfiguration">
        /// The source of the settings.
        /// </param>
        /// <param name="aKey">
        /// A key for a configuration setting.
        /// </param>
        /// <param name="aDefaultValue">
        /// Default value for the setting.
        /// </param>
        /// <returns>
        /// A <see cref="TimeSpan"/> value for configuration setting
        /// <c>aKey</c>.
        /// If <c>aKey</c> is not found, <c>aDefaultValue</c> is returned.
        /// </returns>
        public static TimeSpan? GetGuid(
            IReadOnlyDictionary<string, string>
                aConfiguration,
            string
                aKey,
            TimeSpan?
                aDefaultValue = null)
        {
            if (aConfiguration == null)
            {
                return aDefaultValue;
            }

            if (string.IsNullOrEmpty(aKey))
            {
                return aDefaultValue;
            }

            string
                tValue = string.Empty;

            if (! aConfiguration.TryGetValue(aKey, out tValue))
            {
                return aDefaultValue;
            }

            TimeSpan
                tResult;

            // TimeSpan.TryParse uses the current culture. "01:30:00" gives 90 minutes, while a
            // bare "5" is read as five days.
            if (! TimeSpan.TryParse(tValue, out tResult))
            {
                return aDefaultValue;
            }
            return tResult;
        }

        /// <summary>
        /// Returns the string value for a key from an
        /// <see cref="IReadOnlyDictionary{TKey,TValue}"/>.
        /// If <c>aKey</c> is not found, the value of <c>aDefaultValue</c> is
        /// returned.
        /// </summary>
        /// <param name="aConfiguration">
        /// The source of the settings.
        /// </param>
        /// <param name="aKey">
        /// A key for a configuration setting.
        /// </param>
        /// <param name="aDefaultValue">
        /// Default value for the setting.
        /// </param>
        /// <returns>
        /// A string value for configuration setting
        /// <c>aKey</c>.
        /// If <c>aKey</c> is not found, <c>aDefaultValue</c> is returned.
        /// </returns>
        public static string GetString(
            IReadOnlyDictionary<string, string>
                aConfiguration,
            string
                aKey,
            string
                aDefaultValue = null)
        {
            if (aConfiguration == null)
            {
                return aDefaultValue;
            }
    
            if (string.IsNullOrEmpty(aKey))
            {
                return aDefaultValue;
            }
    
            string
                tValue = string.Empty;
    
            if (! aConfiguration.TryGetValue(aKey, out tValue))
            {
                return aDefaultValue;
            }
    
            // The stored value is returned even when empty or null; the default applies only to a
            // missing key.
            return tValue;
        }

        #region Registry

        /// <summary>
        /// Get a registry key.
        /// </summary>
        /// <param name="registryHive">
        /// A predefined key.
        /// </param>
        /// <param name="keyPath">
        /// Subsection below the predefined key.
        /// </param>
        /// <returns>
        /// A section in the registry. <see langword="null"/> if the section was not found.
        /// </returns>
        public static RegistryKey GetRegistryKey(
            RegistryHive
                registryHive,
            string
                keyPath)
        {
            // On a 64-bit OS the 64-bit view is opened explicitly, so a 32-bit process reads the
            // same keys as a 64-bit one rather than the redirected WOW6432Node view.
            RegistryView
                registryView =
                    (Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            RegistryKey
                baseKey = RegistryKey.OpenBaseKey(registryHive, registryView);

            if (string.IsNullOrEmpty(keyPath))
            {
                return baseKey;
            }

            using (
                RegistryKey
                    regKey = baseKey)
            {
                // OpenSubKey opens read only and returns null when the path does not exist. A
                // subkey opened here is a separate handle that the caller must dispose.
                return regKey.OpenSubKey(keyPath);
            }
        }

        /// <summary>
        /// Returns a registry value.
        /// </summary>
        /// <param name="registryHive">
        /// A predefined key.
        /// </param>
        /// <param name="keyPath">
        /// Subsection below the predefined key.
        /// </param>
        /// <param name="keyName">
        /// A name of a value to be searched in subsection
        /// </param>
        /// <returns>
        /// Returns <c>registryHive/keyPath/keyName</c>.
        /// </returns>
        public static object GetRegistryValue(
            RegistryHive
                registryHive,
            string
                keyPath,
            string
                keyName)
        {
            object result = null;
            // The using disposes the key handed back by GetRegistryKey.
            using (RegistryKey regKey = GetRegistryKey(registryHive, keyPath))
            {
                if (regKey != null)
                {
                    // GetValue returns null for a missing value name and expands environment
                    // variables in REG_EXPAND_SZ values. A null or empty name reads the key's
                    // default value.
                    result = regKey.GetValue(keyName);
                }
            }

            return result;
        }

        #endregion
    }
}
