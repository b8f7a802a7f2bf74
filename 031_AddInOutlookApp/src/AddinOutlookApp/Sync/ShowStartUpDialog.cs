/*
 * Shows the start-up form unless a per-user registry flag suppresses it, and sets that flag when
 * the user asks. In_Execute first reads the flag under HKCU. It then shows the modal form, which
 * hands the checkbox state back through a callback into a field. If that field is true, it writes
 * "1". Registry errors are reported through Out_Log_Error, and a failed read counts as "show the
 * dialog".
 */
using Microsoft.Win32;
using System;

namespace AddinOutlookApp.Sync
{
    internal class ShowStartUpDialog
    {
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        private const string LogPrefix = "AddinOutlookApp.Sync.ShowStartUpDialog - ";
        private const string Reg_SubKey_Outlook = @"Software\CALBEREL\XPhone50\UserPresence\Outlook";
        private const string Reg_Val_NoStartupDialog = "NoStartupDialog";
        /// <summary>
        /// Only the form's OK handler sets this, before ShowDialog returns. If the form is closed
        /// any other way, it stays as it was and nothing new is written.
        /// </summary>
        private bool _doNotShowOnNextStart;
        public void In_Execute()
        {
            if (DoNotShowStartUpDialog()) return;

            Out_Log_Debug.Invoke($"{LogPrefix}Execute show frmStartUp");
            new frmStartUp(x => { _doNotShowOnNextStart = x; }).ShowDialog();
            Out_Log_Debug.Invoke($"{LogPrefix}ShowDialogOnNextStart: '{_doNotShowOnNextStart}'");

            if (_doNotShowOnNextStart)
                Write2Registry_DoNotShowOnNextStartUp();
        }

        private bool DoNotShowStartUpDialog()
        {
            RegistryKey rk = null;
            bool doNotShow = false;
            try
            {
                rk = Registry.CurrentUser.OpenSubKey(Reg_SubKey_Outlook);
                if (rk is null)
                {
                    Out_Log_Debug($"{LogPrefix}RegistryKey 'HKCU\\{Reg_SubKey_Outlook}' not found");
                    // A missing key means the user never opted out, so the dialog is shown.
                    return false;
                }
                var greg = rk.GetValue(Reg_Val_NoStartupDialog, null, RegistryValueOptions.None);
                if (greg is null) return false;

                Out_Log_Debug($"{LogPrefix}DoNotShowStartUpDialog NotStartUpDialog Value: '{greg}'");
                // Only text equal to "1" suppresses the dialog. A DWORD 1 also matches because its
                // ToString is "1", while "01" or "true" does not.
                doNotShow = greg.ToString() == "1" ? true : false;
            }
            catch (Exception ex)
            {
                Out_Log_Error($"{LogPrefix}DoNotShowStartUpDialog Exception: {ex}");
            }
            finally { rk?.Close(); }
            return doNotShow;
        }

        private void Write2Registry_DoNotShowOnNextStartUp()
        {
            RegistryKey rk = null;
            try
            {
                // CreateSubKey opens the key writable or creates the whole path if it is absent.
                rk = Registry.CurrentUser.CreateSubKey(Reg_SubKey_Outlook);
                if (rk is null)
                {
                    Out_Log_Debug($"{LogPrefix}RegistryKey 'HKCU\\{Reg_SubKey_Outlook}' not found");
                    return;
                }
                // Stored as a string, which the "1" comparison in DoNotShowStartUpDialog accepts
                // on the next start.
                rk.SetValue(Reg_Val_NoStartupDialog, "1");
            }
            catch (Exception ex)
            {
                Out_Log_Error($"{LogPrefix}Write2Registry_DoNotShowOnNextStartUp Exception: {ex}");
            }
            finally { rk?.Close(); }
        }

    }
}
