/*
 * Works out whether the installed Outlook is x86 or x64 and caches the answer for the life of the
 * process. On the first call it gets the Office version from OutlookVersion.Try_Get, falling back
 * to 14.0. It then reads the Bitness value from the plain HKLM Office path and from Wow6432Node if
 * that is empty. Both log events are optional and raised only when subscribed.
 */
using Microsoft.Win32;
using System;

namespace CALBEREL.AddIn.Outlook.Common
{
    public static class OutlookBitness
    {
        private const string LogPrefix = "Outlook.Common.OutlookBitness -";
        private static OutlookBitnesses? _bitness;
        public static event Action<string> Out_Log_Error;

        public static event Action<string> Out_Log_Debug;

        public static OutlookBitnesses Get()
        {
            // Once set, the cache is returned without touching the registry again.
            if (_bitness.HasValue && _bitness != null)
            {
                return _bitness.Value;
            }

            string version = OutlookVersions.V2010;
            if (!OutlookVersion.Try_Get(x => version = x,
                     x => Fire_Out_Log_Debug($"{LogPrefix} {x}"),
                     x => Fire_Out_Log_Debug($"{LogPrefix} {x}")))
            {
                Fire_Out_Log_Error($"{LogPrefix} Failed to get Outlook Version from Registry - use Version '{version}'");
            }
            Fire_Out_Log_Debug($"{LogPrefix} Read Outlook Version from Registry: '{version}'");

            string bitness = string.Empty;
            RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, $"SOFTWARE\\Microsoft\\Office\\{version}\\Outlook", "Bitness", x => bitness = x, errMsg => Fire_Out_Log_Error($"{LogPrefix} {errMsg}"));
            // The Wow6432Node path is tried only when the plain path gave no value.
            if (string.IsNullOrEmpty(bitness))
            {
                RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, $"SOFTWARE\\Wow6432Node\\Microsoft\\Office\\{version}\\Outlook", "Bitness", x => bitness = x, errMsg => Fire_Out_Log_Error($"{LogPrefix} {errMsg}"));
            }
            Fire_Out_Log_Debug($"{LogPrefix} Read Outlook Bitness from Registry: '{bitness}'");


            // The comparison ignores case, so "X86" gives x86; anything else, including an empty
            // or missing value, is treated as x64.
            _bitness = (bitness.ToLower() == "x86" ? OutlookBitnesses.x86 : OutlookBitnesses.x64);
            return _bitness.Value;
        }

        private static void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }

        private static void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }
    }
}
