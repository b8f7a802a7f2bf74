using System;

using Microsoft.Win32;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
    /// <summary>
    /// Class takes care of checking the installed Outlook Version.
    /// The version is checked by investigating the corresponding sub key within the registry.
    /// For each Office version the registry is checked for the corresponding sub key.
    /// </summary>
    public static class OutlookVersion
    {
        /// <summary>
        /// Registry keys under HKLM for each supported Outlook version.
        /// </summary>
        private static class RegPaths_2_Outlook
        {
            public const string V2010 = @"SOFTWARE\Microsoft\Office\14.0\Outlook";
            public const string V2013 = @"SOFTWARE\Microsoft\Office\15.0\Outlook";
            public const string V2016 = @"SOFTWARE\Microsoft\Office\16.0\Outlook";
        }
        private const string LogPrefix = "OutlookVersion - ";

        /// <summary>
        /// Method for checking the Outlook Version.
        /// </summary>
        /// <returns>
        /// Returns a boolean value to investigate, if the Retrieval operation has been successful.
        /// Returns outbound the Version string.
        /// </returns>
        public static bool Try_Get(Action<string> out_Version, Action<string> out_DbgMsg, Action<string> out_ErrMsg)
        {
            bool success = false;
            try
            {
                // Newest version is checked first, so when several are installed the highest wins.
                if (Try_Check_Subkey_Exists(RegPaths_2_Outlook.V2016, OutlookVersions.V2016, out_DbgMsg, out_ErrMsg))
                {
                    out_Version(OutlookVersions.V2016);
                    success = true;
                }
                else if (Try_Check_Subkey_Exists(RegPaths_2_Outlook.V2013, OutlookVersions.V2013, out_DbgMsg, out_ErrMsg))
                {
                    out_Version(OutlookVersions.V2013);
                    success = true;
                }
                else if (Try_Check_Subkey_Exists(RegPaths_2_Outlook.V2010, OutlookVersions.V2010, out_DbgMsg, out_ErrMsg))
                {
                    out_Version(OutlookVersions.V2010);
                    success = true;
                }
            }
            catch (System.Exception exc)
            {
                out_ErrMsg(string.Format("{0}Exception: {1}", LogPrefix, exc));
            }
            // Logged whether or not a version was found; out_Version is not called when none
            // matches.
            out_DbgMsg(string.Format("{0}succeeded: '{1}'", LogPrefix, success));
            return success;
        }

        private static bool Try_Check_Subkey_Exists(string a_regPath, string a_version2Check, Action<string> out_DbgMsg, Action<string> out_ErrMsg)
        {
            bool exists = false;
            bool success = false;

            out_DbgMsg(string.Format("{0}Check if subkey exists '{1}'", LogPrefix, Get_Path(a_regPath)));
            if (RegistryAccess.Try_SubKey_Exists(Registry.LocalMachine, a_regPath, (bool x) => { exists = x; return; }, out_ErrMsg))
            {
                if (exists)
                {
                    // A key counts as a match only if it also holds a readable "Bitness" value;
                    // the value itself is discarded here.
                    if (RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, a_regPath, "Bitness", (string x) => { return; }, out_ErrMsg))
                    {
                        out_DbgMsg(string.Format("{0}subkey '{1}' exists => return '{2}'", LogPrefix, Get_Path(a_regPath), a_version2Check));
                        success = true;
                    }
                }
            }
            return success;
        }

        private static string Get_Path(string a_regPath)
        {
            // Used for log text only; formats the hive name and path, e.g.
            // "HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\16.0\Outlook".
            return string.Format("{0}\\{1}", Registry.LocalMachine, a_regPath);
        }
    }
}
