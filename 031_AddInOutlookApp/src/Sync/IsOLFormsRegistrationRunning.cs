using System;
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Win32;

namespace AddinOutlookApp.Sync
{
    /// <summary>
    /// Checks the Outlook Reg Key whether a forms registration is running
    /// </summary>
    internal class IsOLFormsRegistrationRunning
    {
        #region Constant Fields

        private const string LogPrefix = "AddinOutlookApp.Sync.IsOLFormsRegistrationRunning";

        private const string Reg_Key = @"Software\CALBEREL\XPhone50\Outlook";
        private const string Reg_Value = "RegisterForms";

        #endregion

        #region Event Handling

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<bool> Out_IsRunning;

        #endregion

        /// <summary>
        /// Set on the first check that finds the value "1"; the next check that still finds "1"
        /// treats the registration as hung.
        /// </summary>
        private bool m_retryMode;

        /// <summary>
        /// Out_IsRunning is raised exactly once per call, from the finally block, and reports false
        /// when the key or value is missing or an exception occurs.
        /// </summary>
        public void In_Execute()
        {
            RegistryKey regKeyHKCUOutlook = null;
            bool isRunning = false;

            try
            {
                /**
                  Generally, Registering Forms should not run longer than 5s.
                  
                  But this is not the case, if permissions on HKCU/HKLM registryhives are not granted properly. 
                  In that case Outlook forms registration would take very long.
                  
                  So on a second check we set the RegisterForms value to 0 and allow outlook to synchronize calendar items.
              */

                regKeyHKCUOutlook = Registry.CurrentUser.OpenSubKey(Reg_Key);

                if (regKeyHKCUOutlook == null)
                {
                    Out_Log_Debug?.Invoke($"{LogPrefix} '{$@"HKCU\{Reg_Key}"}' does not exists or operation to open RegKey failed. No registration is running.");
                    return;
                }

                var regValueValue = regKeyHKCUOutlook.GetValue(Reg_Value);
                if (regValueValue == null)
                {
                    Out_Log_Debug?.Invoke($"{LogPrefix} value '{Reg_Value}' from '{$@"HKCU\{Reg_Key}"}' does not exists. No registration is running.");
                    return;
                }

                var value = regValueValue.ToString();
                
                // On a repeat hit the value is forced to "0" even if the registry write fails, so
                // sync is unblocked for this check either way.
                if (m_retryMode && value == "1")
                {
                    Out_Log_Error?.Invoke("Setting RegisterForms to '0' to enable automatic calendar sync, OutlookForms might not be installed correctly!");
                    
                    if (FormsRegistrySettings.Try_Write(FormsRegistryValues.RegisterForms, "0", ex => { Out_Log_Error?.Invoke($"{LogPrefix} Write HKCU\\RegisterForm Value '0' Exception: {ex}"); }))
                    {
                        Out_Log_Debug?.Invoke($"{LogPrefix} Outlook Sync: Registry Flag '{FormsRegistryValues.RegisterForms}' set successfully to '0'");
                    }

                    value = "0";
                }

                if (value == "1")
                {
                    if (!m_retryMode)
                    {
                        m_retryMode = true;
                    }
                }

                // Only the exact string "1" counts as running; any other stored value means not
                // running.
                isRunning = value == "1";

                Out_Log_Debug?.Invoke($"{LogPrefix} RegisterForms value: " + value);
            }
            catch (Exception exception)
            {
                Out_Log_Error?.Invoke($"{LogPrefix} Exception: {exception}");
            }
            finally
            {
                // Closing the key in finally releases it on early returns and exceptions too.
                regKeyHKCUOutlook?.Close();
                Out_IsRunning?.Invoke(isRunning);
            }
        }
    }
}
