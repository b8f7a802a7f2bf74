/*
 * Reads the sync process command line and extra arguments from a fixed registry key. The
 * local-machine hive is checked before the current-user hive, and within each hive the 64-bit
 * registry view before the 32-bit one. The first place where either value is non-empty wins, and
 * both values are taken from that same place, so they are never mixed across hives or views. Read
 * errors are logged as warnings and treated as absent values, and HasValue on the returned object
 * tells whether anything was found.
 */
using System;
using Microsoft.Win32;

using CALBEREL.Atlas.Log;

namespace CALBEREL.XpSyncOutlookDotNet
{
    public class SyncProcessRegistry
    {
        #region constants

        public const string CommandLineName = @"CommandLine";
        public const string AdditionalArgsName = @"AdditionalArgs";

        public const string XpSyncKey = @"SOFTWARE\CALBEREL\XPhone50\XpSync\Outlook";

        #endregion

        #region properties

        protected string m_commandLineValue;
        protected string m_additionalArgsValue;

        protected SyncProcessRegistry() { }

        /// <summary>
        /// True when at least one of the two values is non-empty; a whitespace-only string counts
        /// as present here.
        /// </summary>
        public bool HasValue
        {
            get
            {
                if (!String.IsNullOrEmpty(m_commandLineValue))
                {
                    return true;
                }
                if (!String.IsNullOrEmpty(m_additionalArgsValue))
                {
                    return true;
                }
                return false;
            }
        }

        public string CommandLine => m_commandLineValue;

        public string AdditionalArgs => m_additionalArgsValue;

        #endregion

        #region methods

        /// <summary>
        /// Machine-wide settings take precedence; if the local-machine key gives neither value, the
        /// current-user result is returned as is, possibly with both values null.
        /// </summary>
        public static SyncProcessRegistry GetXpSyncValues()
        {
            var rv = GetXpSyncValues(RegistryHive.LocalMachine);
            if ((rv != null) && rv.HasValue)
            {
                return rv;
            }

            return GetXpSyncValues(RegistryHive.CurrentUser);
        }

        public static SyncProcessRegistry GetXpSyncValues(RegistryHive a_registryHive)
        {
            // Both values are read in one pass, so they come from the same hive and view.
            var (cml, additionalArgs) = GetValues(a_registryHive, XpSyncKey, CommandLineName, AdditionalArgsName);
            return new SyncProcessRegistry { m_commandLineValue = cml, m_additionalArgsValue = additionalArgs };
        }

        protected static (string, string) GetValues(RegistryHive a_registryHive, string a_registryKey, string a_value, string a_value2)
        {
            // Read the 64bit view first and use its values if any are present,
            // otherwise fall back to the 32bit view.
            var (result1, result2) = GetValues(a_registryHive, a_registryKey, RegistryView.Registry64, a_value, a_value2);

            // Either value being present is enough to stop here; e.g. a 64-bit key with only
            // AdditionalArgs set returns (null, args), and the 32-bit view is not consulted.
            if (!String.IsNullOrEmpty(result1))
            {
                return (result1, result2);
            }
            if (!String.IsNullOrEmpty(result2))
            {
                return (result1, result2);
            }

            return GetValues(a_registryHive, a_registryKey, RegistryView.Registry32, a_value, a_value2);
        }

        /// <summary>
        /// Opens the given hive in the given view and reads both named values from the subkey; a
        /// blank key path, both names empty, a missing subkey or any exception yields (null, null).
        /// </summary>
        protected static (string, string) GetValues(RegistryHive a_registryHive, string a_registryKey, RegistryView a_registryView, string a_value, string a_value2)
        {
            if (string.IsNullOrWhiteSpace(a_registryKey))
            {
                return (null, null);
            }

            // It is enough for one name to be given; an empty name is then rejected by GetValue
            // and its slot comes back null.
            if (string.IsNullOrEmpty(a_value) && string.IsNullOrEmpty(a_value2))
            {
                return (null, null);
            }

            try
            {
                // Both keys are disposed on every exit path, including the early return for a
                // missing subkey.
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(a_registryHive, a_registryView))
                {
                    using (RegistryKey subKey = baseKey.OpenSubKey(a_registryKey))
                    {
                        if (subKey == null)
                        {
                            return (null, null);
                        }

                        string cml = GetValue(subKey, a_value);
                        string additionalArgs = GetValue(subKey, a_value2);
                        return (cml, additionalArgs);
                    }
                }
            }
            catch (Exception x)
            {
                Logger.WARNING(x);
            }

            return (null, null);
        }

        /// <summary>
        /// Single-value counterpart of the reader above, with the view passed last; a blank key
        /// path, an empty name, a missing subkey, a missing value or an error all give null.
        /// </summary>
        protected static string GetValue(RegistryHive a_registryHive, string a_registryKey, string a_valueName, RegistryView a_registryView)
        {
            if (string.IsNullOrWhiteSpace(a_registryKey))
            {
                return null;
            }

            if (string.IsNullOrEmpty(a_valueName))
            {
                return null;
            }

            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(a_registryHive, a_registryView))
                {
                    using (RegistryKey subKey = baseKey.OpenSubKey(a_registryKey))
                    {
                        if (subKey == null)
                        {
                            return null;
                        }

                        object oValue = subKey.GetValue(a_valueName);
                        if (oValue == null)
                        {
                            return null;
                        }

                        // A value stored with a non-string type, such as a DWORD, comes back null
                        // rather than converted.
                        return oValue as string;
                    }
                }
            }
            catch (Exception x)
            {
                Logger.WARNING(x);
            }

            return null;
        }

        /// <summary>
        /// Reads one value from an already open key without disposing it; the caller keeps
        /// ownership of the key.
        /// </summary>
        protected static string GetValue(RegistryKey a_regKey, string a_valueName)
        {
            if (a_regKey == null)
            {
                return null;
            }

            // Unlike the checks above, a whitespace-only name is rejected here as well.
            if (string.IsNullOrWhiteSpace(a_valueName))
            {
                return null;
            }

            try
            {
                object oValue = a_regKey.GetValue(a_valueName);
                if (oValue == null)
                {
                    return null;
                }

                return oValue as string;
            }
            catch (Exception x)
            {
                Logger.WARNING(x);
            }

            return null;
        }

        #endregion

        #region logging

        /// <summary>
        /// Expression-bodied, so Log.Write is fetched again on every access.
        /// </summary>
        protected static IATLog Logger => Log.Write;

        #endregion
    }
}
