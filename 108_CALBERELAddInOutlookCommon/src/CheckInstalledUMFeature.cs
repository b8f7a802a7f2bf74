/*
 * Reports which optional features are installed by reading string values under HKLM. Each of the
 * four properties picks the registry path from OutlookBitness.Get(): the plain Software path when
 * Outlook is x86, and the Wow6432Node path otherwise. Read errors are discarded by the empty error
 * callbacks, so a missing key or value leaves the local at string.Empty and the check reports
 * false. The properties cache nothing, so every access goes to the registry again, apart from the
 * bitness, which OutlookBitness caches.
 */
using Microsoft.Win32;

namespace CALBEREL.AddIn.Outlook.Common
{
    public static class CheckInstalledUMFeature
    {
        /// <summary>
        /// True when the InstallPath value exists and is non-empty; the content of the path is not
        /// checked.
        /// </summary>
        public static bool IsInstalledCommander
        {
            get
            {
                string value = string.Empty;
                // An x86 Outlook reads the plain path and any other bitness reads the Wow6432Node
                // path. The same choice is repeated in every property below.
                if (OutlookBitness.Get() == OutlookBitnesses.x86)
                {
                    RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, "Software\\CALBEREL\\XPhone50", "InstallPath", x => value = x, errMsg => { });
                }
                else
                {
                    RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\CALBEREL\\XPhone50", "InstallPath", x => value = x, errMsg => { });
                }

                // Null and empty both count as not installed, which covers a failed read that
                // never called the setter.
                return !string.IsNullOrEmpty(value);
            }
        }

        public static bool IsInstalledFax
        {
            get
            {
                string value = string.Empty;
                if (OutlookBitness.Get() == OutlookBitnesses.x86)
                {
                    RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, "Software\\CALBEREL\\XPhone50\\Outlook", "FeatureFax", x => value = x, errMsg => { });
                }
                else
                {
                    RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\CALBEREL\\XPhone50\\Outlook", "FeatureFax", x => value = x, errMsg => { });
                }

                // Only the exact string "1" counts as installed; "01", "true" or a missing value
                // all give false.
                return value == "1";
            }
        }

        public static bool IsInstalledSMS
        {
            get
            {
                string value = string.Empty;
                if (OutlookBitness.Get() == OutlookBitnesses.x86)
                {
                    RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, "Software\\CALBEREL\\XPhone50\\Outlook", "FeatureSMS", x => value = x, errMsg => { });
                }
                else
                {
                    RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\CALBEREL\\XPhone50\\Outlook", "FeatureSMS", x => value = x, errMsg => { });
                }

                // Same rule as the fax check: only the string "1" enables SMS.
                return value == "1";
            }
        }


        public static bool IsInstalledVoice
        {
            get
            {
                string value = string.Empty;
                if (OutlookBitness.Get() == OutlookBitnesses.x86)
                {
                    RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, "Software\\CALBEREL\\XPhone50\\Outlook", "FeatureVoice", x => value = x, errMsg => { });
                }
                else
                {
                    RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, "SOFTWARE\\Wow6432Node\\CALBEREL\\XPhone50\\Outlook", "FeatureVoice", x => value = x, errMsg => { });
                }

                // Same rule: only the string "1" enables voice.
                return value == "1";
            }
        }
    }

}
