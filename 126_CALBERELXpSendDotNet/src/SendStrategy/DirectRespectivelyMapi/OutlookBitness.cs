/*
 * Determines whether the installed Outlook is 32- or 64-bit from its Bitness registry value and
 * caches the answer for the life of the process. The Office version key to read comes from
 * OutlookVersion.Try_Get. That method checks the 16.0, 15.0 and 14.0 keys in that order and
 * accepts one only if it also holds a Bitness value. Log output goes through static events, which
 * are raised only when they have subscribers.
 */
using System;
using System.Linq;

using Microsoft.Win32;


namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
    internal static class OutlookBitness
    {
        private const string LogPrefix = "Outlook.Common.OutlookBitness -";
        /// <summary>
        /// Null until the first Get completes. After that, every call returns this value without
        /// touching the registry.
        /// </summary>
        private static OutlookBitnesses? _bitness;

        public static event Action<string> Out_Log_Error;
        public static event Action<string> Out_Log_Debug;

        public static OutlookBitnesses Get()
        {
            if (_bitness.HasValue)
            {
                return _bitness.Value;
            }

            // a) get Outlook Version from Registry
            string version = OutlookVersions.V2010;
            // If no version is found, an error is logged and the V2010 default is kept. The
            // bitness lookup still goes on with that default.
            if (!OutlookVersion.Try_Get((string x) => { version = x; return; }, (string x) => { Fire_Out_Log_Debug(string.Format("{0} {1}", LogPrefix, x)); return; }, (string x) => { Fire_Out_Log_Error(string.Format("{0} {1}", LogPrefix, x)); return; }))
            {
                Fire_Out_Log_Error(string.Format("{0} Failed to get Outlook Version from Registry - use Version '{1}'", LogPrefix, version));
            }
            Fire_Out_Log_Debug(string.Format("{0} Read Outlook Version from Registry: '{1}'", LogPrefix, version));

            // b) get Outlook Bitness from Registry
            string bitness = string.Empty;
            RegistryAccess.Try_GetValue<string>
            (
                Registry.LocalMachine
            ,   string.Format("SOFTWARE\\Microsoft\\Office\\{0}\\Outlook", version)
            ,   "Bitness"
            ,   (string x) => { bitness = x; return; }
            ,   (string errMsg) => { Fire_Out_Log_Error(string.Format("{0} {1}", LogPrefix, errMsg)); return; }
            );
            // When the native key lacks the value, the 32-bit view under Wow6432Node is tried with
            // the same version.
            if (string.IsNullOrEmpty(bitness))
            {
                RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, string.Format("SOFTWARE\\Wow6432Node\\Microsoft\\Office\\{0}\\Outlook", version), "Bitness", (string x) => { bitness = x; return; }, (string errMsg) => { Fire_Out_Log_Error(string.Format("{0} {1}", LogPrefix, errMsg)); return; });
            }
            Fire_Out_Log_Debug(string.Format("{0} Read Outlook Bitness from Registry: '{1}'", LogPrefix, bitness));

            // Only a case-insensitive "x86" gives x86. An empty or unreadable value falls through
            // to x64, and that result is cached as well.
            _bitness = ((bitness.ToLower() == "x86") ? OutlookBitnesses.x86 : OutlookBitnesses.x64);

            return _bitness.Value;
        }

        private static void Fire_Out_Log_Debug(string a_msg)
        {
            if (null != Out_Log_Debug)
            {
                Out_Log_Debug(a_msg);
            }
        }
        private static void Fire_Out_Log_Error(string a_msg)
        {
            if (null != Out_Log_Error)
            {
                Out_Log_Error(a_msg);
            }
        }
    }
}
