/*
 * Reads three per-user settings, opening the registry key again on every call. A generic reader
 * converts the raw value to the requested type.
 */
using Microsoft.Win32;
using System;

namespace CALBEREL.Atlas.MsTeams
{
    /// <summary>
    /// Reads per-user values from HKCU\Software\CALBEREL\xp4teams. Any missing key, missing value or
    /// read error gives the default.
    /// </summary>
    internal static class RegistrySettings
    {
        internal static string GetAreaPrefix() => GetSetting<string>("AreaPrefix");

        public static bool GetEnableProxy() => GetSetting("EnableProxy", true);

        internal static bool GetForceSyncAll() => GetSetting("ForceSyncAll", false);

        /// <summary>
        /// Strings use ToString. Booleans come from a string through ConvertStringToBoolean or from
        /// a DWORD cast to int. Other types are cast directly. Any exception, including a failed
        /// cast or an unparseable string, gives a_default; a missing AreaPrefix gives null.
        /// </summary>
        private static T GetSetting<T>(string a_name, T a_default = default(T))
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\CALBEREL\xp4teams"))
                {
                    if (key != null)
                    {
                        object value = key.GetValue(a_name);
                        if (value != null)
                        {
                            if (typeof(T) == typeof(string)) return (T)(object)value.ToString();
                            if (typeof(T) == typeof(bool))
                            {
                                if (value is string)
                                {
                                    return (T)(object)ConvertStringToBoolean((string)value);
                                }
                                return (T)(object)Convert.ToBoolean((int)value);
                            }
                            return (T)value;
                        }
                    }
                }
            }
            catch {  } // ignore errors from registry and return a_default
            return a_default;
        }

        /// <summary>
        /// After trimming it accepts "1" and "0", and otherwise only what Convert.ToBoolean parses,
        /// "True" or "False" in any case. Example: " yes " throws FormatException, which GetSetting
        /// turns into the default.
        /// </summary>
        private static bool ConvertStringToBoolean(string a_valFromRegistry)
        {
            string val = a_valFromRegistry.Trim();
            if (val.Equals("1")) return true;
            if (val.Equals("0")) return false;
            return Convert.ToBoolean(val);
        }
    }
}
