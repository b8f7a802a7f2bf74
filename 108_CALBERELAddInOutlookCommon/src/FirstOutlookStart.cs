/*
 * Detects whether Outlook is starting for the first time for the current user by checking for a
 * First-Run value under that Office version's HKCU Outlook Setup key. The result and any
 * diagnostics are reported through the callbacks.
 */
using Microsoft.Win32;
using System;

namespace CALBEREL.AddIn.Outlook.Common
{
    public static class FirstOutlookStart
    {
        private const string LogPrefix = "FirstOutlookStart - ";

        public static bool Try_Execute(string a_olVersion, Action<bool> out_firstStart, Action<string> out_debug, Action<string> out_errMsg)
        {
            bool ret = false;
            try
            {
                // Takes the major version from the first dot-separated part, so "16.0.4266" gives
                // "16" and the path Office\16.0\Outlook\Setup.
                Func<string> majorVersion = () => a_olVersion.Split('.')[0];

                bool exists = false;
                 ret = RegistryAccess.Try_Value_Exists(Registry.CurrentUser, string.Format("Software\\Microsoft\\Office\\{0}.0\\Outlook\\Setup", majorVersion()), "First-Run",
                    x => exists = x, out_errMsg);
                // This is reported even when the registry call failed, and in that case exists
                // stays false and a first start is signalled.
                out_firstStart(!exists);
                out_debug($"{LogPrefix}Try_Value_Exists succeeded: '{ret}' exists: '{exists}'");
            }
            catch (Exception e)
            {
                out_errMsg($"{LogPrefix}Exception: {e}");
            }
            // Returns whether the registry query succeeded, not whether this is a first start; an
            // exception gives false.
            return ret;
        }
    }

}
