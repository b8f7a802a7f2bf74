/*
 * Tells whether forms registration is flagged as in progress by reading the RegisterForms value
 * from HKCU and comparing it to "1", with a failed read giving false.
 */
using System;
using Microsoft.Win32;

namespace CALBEREL.AddIn.Outlook.Common
{
    public static class FormsRegistrationInProgress
    {
        public static bool In_Execute(Action<string> out_debug, Action<Exception> out_exception)
        {
            var val = string.Empty;
            if (!FormsRegistrySettings.Try_Read
                (Registry.CurrentUser, FormsRegistryValues.RegisterForms, 
                x => val = x, 
                out_debug, out_exception)) return false;

            return val == "1";
        }
    }

}
