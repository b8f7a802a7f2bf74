/*
 * Finds the installed Outlook version by probing HKLM Office paths from version 20.0 down to 14.0.
 * The first path that exists and has a readable Bitness value wins. The list of paths is built
 * once, on first use, and kept in a static list. Version strings have the form "16.0". A separate
 * helper maps a file version string to the same constants.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.AddIn.Outlook.Common
{
    public static class OutlookVersion
    {
        private const string LogPrefix = "OutlookVersion - ";

        private sealed class PathAndVersion
        {
            public string RegPath { get; private set; }
            public string Version { get; private set; }

            public PathAndVersion(string regPath, string version)
            {
                RegPath = regPath;
                Version = version;
            }
        }

        /// <summary>
        /// Holds the ordered probe list: fourteen entries, two per version for versions 20 to 14.
        /// </summary>
        private static class RegPathsToOutlook
        {
            private const int Version2010 = 14;

            private static readonly List<PathAndVersion> Paths = new List<PathAndVersion>();

            // Versions from 20 down to 14 (2010), each with the Wow6432Node path first
            public static IReadOnlyList<PathAndVersion> GetPathsAndVersions()
            {
                // Filled only while empty, so later calls reuse the same fourteen entries.
                if (Paths.Count == 0)
                {
                    for (var v = 20; v >= Version2010; v--)
                    {
                        // Within one version the Wow6432Node path is probed before the plain path.
                        var wow6432 = $@"SOFTWARE\Wow6432Node\Microsoft\Office\{v}.0\Outlook";
                        var local = $@"SOFTWARE\Microsoft\Office\{v}.0\Outlook";
                        var version = GetVersion(v);

                        var path = new PathAndVersion(wow6432, version);
                        Paths.Add(path);

                        path = new PathAndVersion(local, version);
                        Paths.Add(path);
                    }
                }
                return Paths;
            }

            private static string GetVersion(int version)
            {
                return $"{version}.0";
            }
        }

        /// <summary>
        /// Uses the text before the first dot, so "16.0.5000.1000" gives "16" and then V2016; an
        /// unknown major number gives an empty string.
        /// </summary>
        public static string CheckOutlookVersionFromFileVersionInfo(string a_fileVersionInfo)
        {
            switch (a_fileVersionInfo.Split('.').First())
            {
                case "14":
                    return OutlookVersions.V2010;
                case "15":
                    return OutlookVersions.V2013;
                case "16":
                    return OutlookVersions.V2016;
                case "17":
                    return OutlookVersions.V17;
                case "18":
                    return OutlookVersions.V18;
                case "19":
                    return OutlookVersions.V19;
                case "20":
                    return OutlookVersions.V20;
                default:
                    return string.Empty;
            }
        }

        public static bool Try_Get(Action<string> out_Version, Action<string> out_DbgMsg, Action<string> out_ErrMsg)
        {
            var success = false;
            try
            {
                var paths = RegPathsToOutlook.GetPathsAndVersions();
                // Because the list runs from highest to lowest, the newest installed version is
                // returned when several are present.
                foreach (PathAndVersion path in paths)
                {
                    if (Try_Check_Subkey_Exists(path.RegPath, path.Version, out_DbgMsg, out_ErrMsg))
                    {
                        out_Version(path.Version);
                        success = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                out_ErrMsg($"{LogPrefix}Exception: {e}");
            }
            // Logged after success and after exception alike; a caught exception leaves success
            // false.
            out_DbgMsg($"{LogPrefix}succeeded: '{success}'");
            return success;
        }

        private static bool Try_Check_Subkey_Exists(string a_regPath, string a_version2Check, Action<string> out_DbgMsg, Action<string> out_ErrMsg)
        {
            var subKeyExists = false;
            var ret = false;

            out_DbgMsg($"{LogPrefix}Check if subkey exists '{Get_Path(a_regPath)}'");
            // A failed existence check gives false for this path, and the search moves on to the
            // next one.
            if (RegistryAccess.Try_SubKey_Exists(Registry.LocalMachine, a_regPath, x => subKeyExists = x, out_DbgMsg))
            {
                // The Bitness value is read only to prove that it exists; its content is thrown
                // away.
                if (subKeyExists && RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, a_regPath, "Bitness", x => { }, out_ErrMsg) //it wont work without the bitness value
                                 )
                {
                    out_DbgMsg($"{LogPrefix}subkey '{Get_Path(a_regPath)}' exists => return '{a_version2Check}'");
                    ret = true;
                }
            }
            return ret;
        }

        private static string Get_Path(string a_regPath)
        {
            return $"{Registry.LocalMachine}\\{a_regPath}";
        }
    }
}
