/*
 * Wraps Windows registry access behind per-hive public entry points that all go through private
 * workers. TryGetRaw fetches the raw value, Convert turns it into the requested type, and TryRead
 * and Read add the default on top; Write and Remove open the key for writing. Each worker opens
 * the base key for the given hive and view on every call and disposes it, so no registry handle is
 * kept between calls. Exceptions caught in the workers are traced to the common log and turned
 * into false or the default.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Typed read and write of registry values below HKEY_CURRENT_USER and HKEY_LOCAL_MACHINE. Reads
    /// never throw: a missing key or value, or one that cannot be converted, gives the default. Bools
    /// and ints are stored as DWORD, enums and other values as their text, string arrays as MultiString.
    /// </summary>
    public static class ATRegistryHelper
    {
        public static T ReadCurrentUser<T>(string a_key, string a_valueName, T a_default = default(T), RegistryView a_view = RegistryView.Default)
        {
            return Read(RegistryHive.CurrentUser, a_key, a_valueName, a_default, a_view);
        }

        public static T ReadLocalMachine<T>(string a_key, string a_valueName, T a_default = default(T), RegistryView a_view = RegistryView.Default)
        {
            return Read(RegistryHive.LocalMachine, a_key, a_valueName, a_default, a_view);
        }

        /// <summary>
        /// The user's value wins; the machine's value is the fallback.
        /// </summary>
        public static T ReadFirstCurrentUserThenLocalMachine<T>(string a_key, string a_valueName, T a_default = default(T), RegistryView a_view = RegistryView.Default)
        {
            // A user value that exists but cannot be converted to T also counts as missing here,
            // so the machine value is tried next.
            T result;
            if (TryRead(RegistryHive.CurrentUser, a_key, a_valueName, a_view, out result))
                return result;
            return Read(RegistryHive.LocalMachine, a_key, a_valueName, a_default, a_view);
        }

        public static bool ExistsInLocalMachine(string a_key, string a_valueName, RegistryView a_view = RegistryView.Default)
        {
            object value;
            // Only checks that a non-null raw value is present; its type is not checked.
            return TryGetRaw(RegistryHive.LocalMachine, a_key, a_valueName, a_view, out value);
        }

        public static bool WriteCurrentUser<T>(string a_key, string a_valueName, T a_value, RegistryView a_view = RegistryView.Default, RegistryValueKind a_kind = RegistryValueKind.Unknown)
        {
            return Write(RegistryHive.CurrentUser, a_key, a_valueName, a_value, a_view, a_kind);
        }

        public static bool WriteLocalMachine<T>(string a_key, string a_valueName, T a_value, RegistryView a_view = RegistryView.Default, RegistryValueKind a_kind = RegistryValueKind.Unknown)
        {
            return Write(RegistryHive.LocalMachine, a_key, a_valueName, a_value, a_view, a_kind);
        }

        /// <summary>
        /// False when the value did not exist or could not be removed.
        /// </summary>
        public static bool RemoveCurrentUserValue(string a_key, string a_valueName, RegistryView a_view = RegistryView.Default)
        {
            return Remove(RegistryHive.CurrentUser, a_key, a_valueName, a_view);
        }

        public static bool RemoveLocalMachineValue(string a_key, string a_valueName, RegistryView a_view = RegistryView.Default)
        {
            return Remove(RegistryHive.LocalMachine, a_key, a_valueName, a_view);
        }

        private static bool Remove(RegistryHive a_hive, string a_key, string a_valueName, RegistryView a_view)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(a_hive, a_view))
                using (RegistryKey key = baseKey.OpenSubKey(a_key, true))
                {
                    // A missing key or value is reported as false before any delete, so true means
                    // a value was really there.
                    if (key == null || key.GetValue(a_valueName) == null)
                        return false;
                    key.DeleteValue(a_valueName, false);
                    return true;
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Common.TRACE(ex);
                return false;
            }
        }

        private static T Read<T>(RegistryHive a_hive, string a_key, string a_valueName, T a_default, RegistryView a_view)
        {
            T result;
            // The default covers both a missing value and one that failed to convert.
            return TryRead(a_hive, a_key, a_valueName, a_view, out result) ? result : a_default;
        }

        private static bool TryRead<T>(RegistryHive a_hive, string a_key, string a_valueName, RegistryView a_view, out T a_result)
        {
            a_result = default(T);
            object raw;
            // A missing key, a missing value and a read error all end here as false.
            if (!TryGetRaw(a_hive, a_key, a_valueName, a_view, out raw))
                return false;
            try
            {
                a_result = (T)Convert(raw, typeof(T));
                return true;
            }
            catch (Exception ex)
            {
                AtlasCltLog.Common.TRACE(ex);
                return false;
            }
        }

        private static bool TryGetRaw(RegistryHive a_hive, string a_key, string a_valueName, RegistryView a_view, out object a_value)
        {
            a_value = null;
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(a_hive, a_view))
                using (RegistryKey key = baseKey.OpenSubKey(a_key, false))
                {
                    if (key != null)
                        a_value = key.GetValue(a_valueName);
                }
            }
            catch (Exception ex)
            {
                AtlasCltLog.Common.TRACE(ex);
            }
            // GetValue gives null for a missing value, and a_value stays null when the key is
            // missing or an exception was caught.
            return a_value != null;
        }

        private static object Convert(object a_raw, Type a_type)
        {
            // A raw value that already has the target type, such as a DWORD read as int or a
            // MultiString read as string[], is returned unchanged.
            if (a_type.IsInstanceOfType(a_raw))
                return a_raw;
            // For a nullable target the underlying type is converted, and the boxed result still
            // casts to T.
            Type type = Nullable.GetUnderlyingType(a_type) ?? a_type;
            // Every other value goes through invariant text. A MultiString is joined with
            // Environment.NewLine, so reading {"a","b"} as string gives "a" and "b" on separate
            // lines.
            string text = a_raw is string[] ? string.Join(Environment.NewLine, (string[])a_raw) : System.Convert.ToString(a_raw, CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(bool))
            {
                int number;
                // Numeric text counts as true when non-zero, so DWORD 0 gives false and 5 gives
                // true. Other text goes to bool.Parse, and text like "yes" throws there, which
                // TryRead reports as a failed read.
                return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number != 0 : bool.Parse(text);
            }
            if (type == typeof(string[]))
                return text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            if (type == typeof(Guid))
                return Guid.Parse(text);
            // For example, a DWORD 42 read as long becomes the text "42" and then 42L.
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static bool Write<T>(RegistryHive a_hive, string a_key, string a_valueName, T a_value, RegistryView a_view, RegistryValueKind a_kind)
        {
            try
            {
                object value = a_value;
                RegistryValueKind kind = a_kind;
                if (value is bool)
                {
                    // Stored as 1 or 0, which the bool branch of Convert reads back; DWORD applies
                    // only when the caller gave no kind.
                    value = (bool)value ? 1 : 0;
                    if (kind == RegistryValueKind.Unknown)
                        kind = RegistryValueKind.DWord;
                }
                else if (value is Enum)
                {
                    // The name is stored, which Enum.Parse in Convert reads back.
                    value = value.ToString();
                }
                else if (value != null && !(value is int) && !(value is long) && !(value is string) && !(value is string[]) && !(value is byte[]))
                {
                    // Other types such as double or Guid are stored as invariant text, so Convert
                    // can parse them back with the same culture.
                    value = System.Convert.ToString(value, CultureInfo.InvariantCulture);
                }

                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(a_hive, a_view))
                using (RegistryKey key = baseKey.CreateSubKey(a_key))
                {
                    // Writing null removes the value instead; a value that is already absent
                    // raises no error.
                    if (value == null)
                        key.DeleteValue(a_valueName, false);
                    else if (kind == RegistryValueKind.Unknown)
                        key.SetValue(a_valueName, value);
                    else
                        key.SetValue(a_valueName, value, kind);
                }
                // True only when no step above threw.
                return true;
            }
            catch (Exception ex)
            {
                AtlasCltLog.Common.TRACE(ex);
                return false;
            }
        }
    }
}
