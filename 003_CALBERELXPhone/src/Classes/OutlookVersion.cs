/*
 * Detects installed Outlook desktop versions by probing fixed HKEY_LOCAL_MACHINE install paths,
 * and detects new-Outlook use from a value under HKEY_CURRENT_USER. Every probe goes through
 * RegistryHelpers, which opens the 64-bit registry view on a 64-bit OS and the 32-bit view
 * otherwise, and treats a missing key or a missing value alike as null.
 * GetOutlookVersionAndBitnessInfos collects every match, while GetOutlookVersionInfos walks the
 * same keys in the same order and reports only the first one through callbacks. The versions
 * probed are 10.0, 11.0, 12.0 and 14.0 through 18.0. Only IsNewOutlook catches registry
 * exceptions.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using Microsoft.Win32; 

namespace CALBEREL.XPhone.Classes
{
    public static class OutlookVersion
    {
        /// <summary>
        /// Used for a logging prefix
        /// </summary>
        private const string LogPrefix = "OutlookVersion - ";

        /// <summary>   
        /// Gets a System.Tuple of Outlook version numbers, _is_supported, 32bit or 64bit bitness.
        /// </summary>   
        /// <returns>Returns a System.Tuple of Outlook version numbers, _is_supported, 32bit or 64bit bitness. 
        /// if Outlook can't be found, returned collection will be empty.</returns>   
        public static List<Tuple<string, string, bool>> GetOutlookVersionAndBitnessInfos()
        {
            // Each tuple holds (version, bitness, supported): Item1 is the version string, Item2
            // is "x86" or "x64", and Item3 is the supported flag. This is not the order given in
            // the summary.
            List<Tuple<string, string, bool>> list_out = new List<Tuple<string, string, bool>>();

            // Only the presence of the "Path" value is tested, never its content. Because the
            // 64-bit view is opened on a 64-bit OS, the Wow6432Node path must be named explicitly
            // to reach the 32-bit install, and a hit there is labelled "x86".
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\10.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("10.0", "x86", false));
            }
            // A hit under the plain path is labelled "x64". The label comes from the path alone,
            // not from checking the OS, and both bitnesses of one version can be added.
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\10.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("10.0", "x64", false));
            }

            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\11.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("11.0", "x86", false));
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\11.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("11.0", "x64", false));
            }

            // 12.0 is the last version probed with the supported flag set to false. The list is
            // built in ascending version order with x86 before x64, and callers relying on that
            // order depend on this sequence of checks.
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\12.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("12.0", "x86", false));
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\12.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("12.0", "x64", false));
            }

            // From 14.0 onward, every entry gets the supported flag true.
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\14.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("14.0", "x86", true));
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\14.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("14.0", "x64", true));
            }

            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\15.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("15.0", "x86", true));
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\15.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("15.0", "x64", true));
            }

            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\16.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("16.0", "x86", true));
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\16.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("16.0", "x64", true));
            }

            // 17.0 and 18.0 are probed the same way. A machine without those keys simply adds
            // nothing here.
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\17.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("17.0", "x86", true));
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\17.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("17.0", "x64", true));
            }

            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\18.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("18.0", "x86", true));
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\18.0\Outlook\InstallRoot", "Path") != null)
            {
                list_out.Add(Tuple.Create("18.0", "x64", true));
            }

            // The list is empty when no key matches. For example, a 32-bit 14.0 plus a 64-bit 16.0
            // install yields [("14.0","x86",true), ("16.0","x64",true)]. A registry exception from
            // any probe propagates to the caller, because no probe here is wrapped in a try.
            return list_out;
        }


        /// <summary>   
        /// Reports the first Outlook version number found, whether it is supported, and its 32bit or 64bit bitness
        /// through the given callbacks.   
        /// </summary>   
        /// <remarks>If no version is found, empty strings and <c>false</c> are reported.</remarks>   
        public static void GetOutlookVersionInfos(Action<string> out_Version, Action<bool> out_IsSupported, Action<string> out_Bitness)
        {
            // Uses the same probe order as the list method but returns on the first hit, so the
            // oldest version found wins. With the example installs above, it reports 14.0, true
            // and x86, not 16.0.
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\10.0\Outlook\InstallRoot", "Path") != null)
            {
                // On each path, every callback is invoked exactly once and always in the order
                // version, supported, bitness, so callers can rely on all three values being set.
                out_Version("10.0");
                out_IsSupported(false);
                out_Bitness("x86");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\10.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("10.0");
                out_IsSupported(false);
                out_Bitness("x64");
                return;
            }

            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\11.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("11.0");
                out_IsSupported(false);
                out_Bitness("x86");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\11.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("11.0");
                out_IsSupported(false);
                out_Bitness("x64");
                return;
            }

            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\12.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("12.0");
                out_IsSupported(false); 
                out_Bitness("x86");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\12.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("12.0");
                out_IsSupported(false);
                out_Bitness("x64");
                return;
            }

            // From this version on, the supported flag reported is true.
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\14.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("14.0");
                out_IsSupported(true);
                out_Bitness("x86");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\14.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("14.0");
                out_IsSupported(true);
                out_Bitness("x64");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\15.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("15.0");
                out_IsSupported(true);
                out_Bitness("x86");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\15.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("15.0");
                out_IsSupported(true);
                out_Bitness("x64");
                return;
            }
            // 16.0 is reported only if none of the older paths above matched, even when it is the
            // install actually in use.
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\16.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("16.0");
                out_IsSupported(true);
                out_Bitness("x86");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\16.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("16.0");
                out_IsSupported(true);
                out_Bitness("x64");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\17.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("17.0");
                out_IsSupported(true);
                out_Bitness("x86");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\17.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("17.0");
                out_IsSupported(true);
                out_Bitness("x64");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Wow6432Node\Microsoft\Office\18.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("18.0");
                out_IsSupported(true);
                out_Bitness("x86");
                return;
            }
            if (RegistryHelpers.GetRegistryValue(@"SOFTWARE\Microsoft\Office\18.0\Outlook\InstallRoot", "Path") != null)
            {
                out_Version("18.0");
                out_IsSupported(true);
                out_Bitness("x64");
                return;
            }

            // Reached only when none of the probed keys carries a "Path" value, so callers receive
            // empty strings and false rather than no callbacks at all.
            out_Version("");
            out_IsSupported(false);
            out_Bitness("");
        }

        /// <summary>   
        /// Gets is new outlook true or false.   
        /// </summary>   
        /// <returns>Returns bool.</returns>   
        public static bool IsNewOutlook()
        {
            // Any exception from opening keys or reading values is swallowed by the empty catch
            // below, so a registry failure reads as false, the same as "not found".
            try
            {
                // Prüfe für mehrere Outlook-Versionen:
                if (RegistryHelpers.GetRegistryValueCurrentUser(@"SOFTWARE\Wow6432Node\Microsoft\Office\14.0\Outlook\Preferences", "NewOutlookStartTries") != null)
                    return true;
                // The presence of "NewOutlookStartTries" under any version's Preferences key
                // counts as true; its stored value is never read or interpreted.
                if (RegistryHelpers.GetRegistryValueCurrentUser(@"SOFTWARE\Wow6432Node\Microsoft\Office\15.0\Outlook\Preferences", "NewOutlookStartTries") != null)
                    return true;
                if (RegistryHelpers.GetRegistryValueCurrentUser(@"SOFTWARE\Wow6432Node\Microsoft\Office\16.0\Outlook\Preferences", "NewOutlookStartTries") != null)
                    return true;
                if (RegistryHelpers.GetRegistryValueCurrentUser(@"SOFTWARE\Wow6432Node\Microsoft\Office\17.0\Outlook\Preferences", "NewOutlookStartTries") != null)
                    return true;
                if (RegistryHelpers.GetRegistryValueCurrentUser(@"SOFTWARE\Wow6432Node\Microsoft\Office\18.0\Outlook\Preferences", "NewOutlookStartTries") != null)
                    return true;


                // This second pass repeats the five versions without Wow6432Node. Because each
                // check returns on its first hit, the order of the two passes only affects how
                // many reads happen, not the result.
                if (RegistryHelpers.GetRegistryValueCurrentUser(@"SOFTWARE\Microsoft\Office\14.0\Outlook\Preferences", "NewOutlookStartTries") != null)
                    return true;
                if (RegistryHelpers.GetRegistryValueCurrentUser(@"SOFTWARE\Microsoft\Office\15.0\Outlook\Preferences", "NewOutlookStartTries") != null)
                    return true;
                if (RegistryHelpers.GetRegistryValueCurrentUser(@"SOFTWARE\Microsoft\Office\16.0\Outlook\Preferences", "NewOutlookStartTries") != null)
                    return true;
                if (RegistryHelpers.GetRegistryValueCurrentUser(@"SOFTWARE\Microsoft\Office\17.0\Outlook\Preferences", "NewOutlookStartTries") != null)
                    return true;
                if (RegistryHelpers.GetRegistryValueCurrentUser(@"SOFTWARE\Microsoft\Office\18.0\Outlook\Preferences", "NewOutlookStartTries") != null)
                    return true;
            }
            catch { }

            // Reached when no probed Preferences key holds the value, or when a read threw before
            // any hit.
            return false;
        }
    }
}
