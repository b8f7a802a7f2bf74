/*
 * Publishes each .oft template in the install path's OutlookForms folder to the user's personal
 * forms registry through Outlook automation, reporting progress to a listener. In_Execute drives a
 * fixed order: collect templates, announce the step count, get an Outlook instance, log on, allow
 * all ActiveX controls on forms, raise Out_Unregister_Forms and publish each template. It then
 * copies the machine form versions and a timestamp into per-user settings and restores the ActiveX
 * value if one was read. The _olApp and _olNamespace fields carry the session across these steps,
 * and the finally block logs off and releases them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.GetUMSettings.Atlas;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace CALBEREL.Outlook.Forms.Core.Register
{
    internal class RegisterForms
    {
        private const string LogPrefix = "RegisterForms - ";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event System.Action Out_Unregister_Forms;
        public event Action<int> Out_Before_Register_Forms;
        public event Action<RegistrationProgressState, string> Out_Registration_Progress;

        /// <summary>
        /// Set by Try_Create_Ol_App, either to the shared Main.OutlookApp or to a new COM instance;
        /// every later Outlook call goes through it.
        /// </summary>
        private _Application _olApp;
        /// <summary>
        /// Set only by Try_Logon when no shared Outlook instance exists; otherwise it stays null,
        /// which the finally block checks before calling Logoff.
        /// </summary>
        private NameSpace _olNamespace;
        /// <summary>
        /// Missing.Value fills the optional COM parameters of Logon, CreateItemFromTemplate and
        /// PublishForm.
        /// </summary>
        private readonly Missing _missing;

        public RegisterForms()
        {
            this._missing = Missing.Value;
        }

        public void In_Execute(string a_profile,
            string a_olVersion)
        {
            bool isStartingOl = false;
            try
            {
                if (Main.OutlookApp == null)
                    ReleaseComObjectSafe.Execute(this._olApp, this._olNamespace);

                List<string> paths2OftFiles = new List<string>();
                // On failure the error text is sent as a Finished progress state so the listener
                // can end its display, and the method returns. The finally block still runs, with
                // isStartingOl still false, so there is no wait.
                if (!this.Try_Get_Oft_Files(
                    (x) => paths2OftFiles = x,
                    (errMsg) =>
                        {
                            Out_Registration_Progress.Invoke(RegistrationProgressState.Finished, errMsg);
                        }
                    ))
                    return;

                // One step per template plus two for Try_Create_Ol_App and Try_Logon, which each
                // report one Running state; for example, 3 templates give 5. The lambda reads
                // paths2OftFiles after the callback has replaced it.
                Func<int> progressStepCount = () => paths2OftFiles.Count + 2;

                // This event, like the other events of this class, is raised without a null check,
                // so all of them need subscribers before In_Execute runs.
                Out_Before_Register_Forms(progressStepCount.Invoke());
                // This must be read before Try_Create_Ol_App, or the instance created there would
                // itself count as a running Outlook.
                isStartingOl = !Is_Ol_Running();
                if (!this.Try_Create_Ol_App())
                    return;

                bool firstStart = false;
                // The per-user FirstOutlookStart value is written, as "1" or "0", only when the
                // check itself succeeded.
                if (FirstOutlookStart.Try_Execute(this._olApp.Version,
                    x => firstStart = x,
                    dbg => Out_Log_Debug(dbg),
                    err => Out_Log_Error(err)))
                    AddIn.Outlook.Common.RegistryAccess.Try_SetValue(Registry.CurrentUser, @"Software\CALBEREL\XPhone50\Outlook", "FirstOutlookStart", firstStart ? "1" : "0",
                        (err) => Out_Log_Error(err));

                if (!Try_Logon(a_profile))
                    return;

                // InstallForms is "0" while templates are published and becomes "Installed" only
                // after the loop and the version updates, so a run that stops earlier leaves it at
                // "0".
                const string deactivate_registration = "0";
                FormsRegistrySettings.Try_Write(FormsRegistryValues.InstallForms,
                    deactivate_registration, (ex) => Out_Log_Error($"{LogPrefix} Write HKCU\\InstallForms Exception: {ex}"));

                // The default is "allow all"; the read callback replaces it, and
                // origValueIsDefined decides at the end whether any original value is written
                // back.
                var origValue_AllowActiveX = AllowActiveXOnOffForms_Values.Allow_all_ActiveX_controls;
                var origValueIsDefined = AllowActiveXOnOffFormsRegistrySettings.Try_Read(a_olVersion,
                    x => origValue_AllowActiveX = x,
                    (ex) => Out_Log_Error($"{LogPrefix} Read AllowActiveXOnOffForms Exception: {ex}"));

                // Publishing runs with all ActiveX controls allowed for forms of this Outlook
                // version; the original value is written back only on the path that reaches the
                // end of the loop.
                AllowActiveXOnOffFormsRegistrySettings.Try_Write(a_olVersion, AllowActiveXOnOffForms_Values.Allow_all_ActiveX_controls,
                    ex => Out_Log_Error($"{LogPrefix} Write AllowActiveXOnOffForms Exception: {ex}"));

                Out_Unregister_Forms();
                // Register_Form catches its own errors, so a failing template does not stop the
                // loop, and each template still reports exactly one Running step.
                paths2OftFiles.ForEach(x =>
                {
                    this.Register_Form(x);
                    Out_Registration_Progress(RegistrationProgressState.Running, String.Empty);
                });

                // Copies the HKLM form versions into the per-user values that
                // GetRequiredRegistrationAction later compares against HKLM.
                this.Update_Users_Form_Versions();
                this.Update_Forms_UpdateTimeStamp();
                FormsRegistrySettings.Try_Write(FormsRegistryValues.InstallForms, "Installed",
                    (ex) => Out_Log_Error($"{LogPrefix}ProcessFormsSettings.Try_Write HKCU_Installed Exception: {ex}"));

                if (origValueIsDefined)
                    AllowActiveXOnOffFormsRegistrySettings.Try_Write(a_olVersion, origValue_AllowActiveX,
                        ex => Out_Log_Error($"{LogPrefix} Read AllowActiveXOnOffForms Exception: {ex}"));

                Out_Registration_Progress(RegistrationProgressState.Finished, ResX.MsgBox_Msg_Registration_Succeeded);
            }
            finally
            {
                // Logoff happens only for a session this class logged on itself; with a shared
                // instance, _olNamespace stays null.
                if (this._olNamespace != null)
                    this._olNamespace.Logoff();

                // COM objects are released only when this class created the Outlook instance; a
                // shared Main.OutlookApp is left to whoever supplied it.
                if (Main.OutlookApp == null)
                    ReleaseComObjectSafe.Execute(this._olApp, this._olNamespace);

                // nur wenn Outlook gestartet wurde darf auf das Beenden gewartet werden
                if (isStartingOl)
                {
                    var waitTotalTimeoutMiliSec = 20000;
                    Out_Log_Debug($"{LogPrefix}Start to wait maximal '{waitTotalTimeoutMiliSec}' msec until Outlook is closed");
                    // Runs the check with the arguments 20 and 1000, which matches the logged
                    // 20000 ms limit. The lambda returns true once no process name contains
                    // "outlook" in any letter case.
                    new RetrySomething(20, 1000)
                        .In_Execute(() =>
                        {
                            var isOlClosed =
                                Process.GetProcesses()
                                    .Where(prc => prc.ProcessName.ToLower().Contains("outlook"))
                                    .Count() == 0;
                            if (isOlClosed)
                                Out_Log_Debug($"{LogPrefix}Outlook is closed");
                            return isOlClosed;
                        });
                }
            }
        }

        /// <summary>
        /// Any process whose lowercased name contains "outlook" counts, not only a process named
        /// exactly Outlook.
        /// </summary>
        private static bool Is_Ol_Running()
        {
            int cntOutlooks = Process.GetProcesses()
                    .Where(prc => prc.ProcessName.ToLower().Contains("outlook"))
                    .Count();
            return cntOutlooks > 0;
        }

        /// <summary>
        /// Reports one Running step first, even when creation then fails. It reuses Main.OutlookApp
        /// when that is set and otherwise creates Outlook from its ProgID. If the cast does not
        /// give an _Application, _olApp is null and the method returns false; any exception is
        /// logged and also returns false.
        /// </summary>
        private bool Try_Create_Ol_App()
        {
            bool result = false;
            try
            {
                this.Out_Registration_Progress(RegistrationProgressState.Running, String.Empty);
                if (Main.OutlookApp != null)
                {
                    this._olApp = Main.OutlookApp;
                    Out_Log_Debug($"{LogPrefix}OutlookSession übergeben: {this._olApp.Name}");
                }
                else
                {
                    Out_Log_Debug($"{LogPrefix}OutlookSession NICHT übergeben");
                    var type = Type.GetTypeFromProgID("Outlook.Application");
                    this._olApp = Activator.CreateInstance(type) as _Application;
                }

                result = this._olApp != null;
            }
            catch (System.Exception ex)
            {
                Out_Log_Error($"{LogPrefix}Try_Create_Ol_App Exception: {ex}");
            }

            return result;
        }

        /// <summary>
        /// Reports one Running step. With a shared Outlook instance no logon is made and the result
        /// is true; otherwise it logs on to the MAPI namespace with the given profile, and any
        /// exception is logged and returns false.
        /// </summary>
        private bool Try_Logon(string a_profile)
        {
            bool result = false;
            try
            {
                this.Out_Registration_Progress(RegistrationProgressState.Running, String.Empty);
                if (Main.OutlookApp == null)
                {
                    this._olNamespace = this._olApp.GetNamespace("MAPI");
                    this._olNamespace.Logon(a_profile, this._missing, this._missing, this._missing);
                }

                result = true;
            }
            catch (System.Exception ex)
            {
                Out_Log_Error($"{LogPrefix} Try_Logon Profile: '{a_profile}' Exception: {ex}");
            }

            return result;
        }

        /// <summary>
        /// Searches only the top level of &lt;install path&gt;\OutlookForms for *.oft files. A
        /// missing install path or an empty folder returns false with a message through out_errMsg.
        /// An exception, such as a missing folder, is logged and also reported. The list goes out
        /// through out_Path2Files only on success.
        /// </summary>
        private bool Try_Get_Oft_Files(Action<List<string>> out_Path2Files,
            Action<string> out_errMsg)
        {
            bool result = false;
            try
            {
                var a_installPath = AccessCheck.GetXphoneInstallPath();
                if (string.IsNullOrEmpty(a_installPath))
                {
                    Out_Log_Debug($"InstallPath not found");
                    out_errMsg($"InstallPath not found.");
                    return false;
                }

                var dirPath = Path.Combine(a_installPath, "OutlookForms");
                var paths2OftFiles = Directory.GetFiles(dirPath, "*.oft")
                    .ToList();
                if (paths2OftFiles.Count == 0)
                {
                    Out_Log_Debug($"{LogPrefix} no *.oft files found in '{dirPath}'");
                    out_errMsg(string.Format(ResX.MsgBox_Msg_Registratioin_Failed_Oft_Files_Missing, dirPath));
                    return result;
                }

                out_Path2Files(paths2OftFiles);
                result = true;
            }
            catch (System.Exception ex)
            {
                Out_Log_Error($"{LogPrefix}Try_Get_Oft_Files Exception: {ex}");
                out_errMsg(string.Format(ResX.MsgBox_Msg_Registration_Failed_Exception, ex));
            }

            return result;
        }

        /// <summary>
        /// Opens the template as a MailItem, renames action prefixes on a non-German Outlook, sets
        /// DisplayName by form kind, publishes to the personal forms registry and closes the item.
        /// Every failure is logged and swallowed, and the finally block releases both COM objects
        /// on every path.
        /// </summary>
        private void Register_Form(string a_path2Form)
        {
            MailItem olMailItem = null;
            FormDescription olFormDescription = null;
            bool wasRegistrationSuccessful = false;

            try
            {
                Out_Log_Debug("*******************************************************");
                Out_Log_Debug($"{LogPrefix} Start Register Form '{a_path2Form}'");
                // A template that does not open as a MailItem makes the cast yield null; this is
                // logged, and the form is skipped without publishing.
                olMailItem = this._olApp.CreateItemFromTemplate(a_path2Form, this._missing) as MailItem;
                if (olMailItem == null)
                {
                    Out_Log_Error($"{LogPrefix} OutlookApp.CreateItemFromTemplate returned 'null'");
                    return;
                }

                if (this.Is_Not_German_Outlook())
                {
                    Out_Log_Debug($"{LogPrefix} Set MailItems Action prefix to EN");
                    Set_MailItems_Action_Prefix_To_EN(olMailItem);
                }

                olFormDescription = olMailItem.FormDescription;
                if (olFormDescription == null)
                {
                    Out_Log_Error($"{LogPrefix} MailItems FormDescription is 'null'");
                    return;
                }
                Out_Log_Debug($"{LogPrefix} FormDescriptions.CategorySub: '{olFormDescription.CategorySub}'");

                // The checks run in the order Fax, Sms, Voice, Report, and the first match sets
                // the name; a form matching none becomes "Other".
                if (olFormDescription.Is_Fax())
                    olFormDescription.DisplayName = "Fax";
                else if (olFormDescription.Is_Sms())
                    olFormDescription.DisplayName = "Sms";
                else if (olFormDescription.Is_Voice())
                    olFormDescription.DisplayName = "Voice";
                else if (olFormDescription.Is_Report())
                    olFormDescription.DisplayName = "Report";
                else
                    olFormDescription.DisplayName = "Other";

                Out_Log_Debug($"{LogPrefix} FormDescriptions.DisplayName: '{olFormDescription.DisplayName}' - FormDescription.Name: '{olFormDescription.Name}'");

                Out_Log_Debug($"{LogPrefix} Invoke FormDescription.PublishForm");
                olFormDescription.PublishForm(OlFormRegistry.olPersonalRegistry, this._missing);
                Out_Log_Debug($"{LogPrefix} FormDescription.PublishForm finished");

                // olDiscard closes the item without saving changes.
                olMailItem.Close(OlInspectorClose.olDiscard);

                wasRegistrationSuccessful = true;
            }
            catch (System.Exception ex)
            {
                Out_Log_Error($"{LogPrefix} Failed to publish Form '{a_path2Form}' Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olMailItem, olFormDescription);
                Out_Log_Debug($"{LogPrefix} Form '{a_path2Form}' succeeded: '{wasRegistrationSuccessful}'");
                Out_Log_Debug("*******************************************************");
            }
        }

        /// <summary>
        /// Returns true only when the UI language ID was read and differs from 1031. On an
        /// exception it returns false, so the prefixes stay unchanged.
        /// </summary>
        private bool Is_Not_German_Outlook()
        {
            bool result = false;
            Microsoft.Office.Core.LanguageSettings olLanguageSettings = null;
            int languageId = 1031; // German
            try
            {
                olLanguageSettings = this._olApp.LanguageSettings;
                languageId = olLanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI);
                result = languageId != 1031;
                Out_Log_Debug($"{LogPrefix} Outlook.LanguageID: '{languageId}' - {nameof(Is_Not_German_Outlook)} returns '{result}'");
            }
            catch (System.Exception ex)
            {
                Out_Log_Error($"{LogPrefix} {nameof(Is_Not_German_Outlook)} Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olLanguageSettings);
            }

            return result;
        }

        /// <summary>
        /// Walks the 1-based Actions collection and releases the previous Action before fetching
        /// the next, so only one is held at a time. It changes the prefix "WG" to "FW" and "AW" to
        /// "RE". The last Action and the collection are released in the finally block.
        /// </summary>
        private static void Set_MailItems_Action_Prefix_To_EN(MailItem a_olMailItem)
        {
            Actions olActions = null;
            Microsoft.Office.Interop.Outlook.Action olAction = null;
            try
            {
                olActions = a_olMailItem.Actions;
                for (int i = 1; i <= olActions.Count; ++i)
                {
                    ReleaseComObjectSafe.Execute(olAction);

                    olAction = olActions[i];

                    if (olAction.Prefix == "WG")
                        olAction.Prefix = "FW";

                    if (olAction.Prefix == "AW")
                        olAction.Prefix = "RE";
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olActions, olAction);
            }
        }

        /// <summary>
        /// Each version starts as an empty string and is replaced only through its read callback;
        /// whatever results is then written to the matching per-user value, and each write is
        /// logged on success.
        /// </summary>
        private void Update_Users_Form_Versions()
        {
            var hklm_version_fax = String.Empty;
            FormsRegistrySettings.Try_Read(
                Registry.LocalMachine,
                FormsRegistryValues.FormVersionFax,
                x => hklm_version_fax = x,
                (dbg) => Out_Log_Debug($"{LogPrefix}{dbg}"),
                ex => this.Out_Log_Error($"{LogPrefix}FormsRegistrySettings.Try_Read HKLM_Version_Fax Exception: {ex}"));

            var hklm_version_sms = String.Empty;
            FormsRegistrySettings.Try_Read(
                Registry.LocalMachine,
                FormsRegistryValues.FormVersionSMS,
                x => hklm_version_sms = x,
                (dbg) => Out_Log_Debug($"{LogPrefix}{dbg}"),
                ex => this.Out_Log_Error($"{LogPrefix}FormsRegistrySettings.Try_Read HKLM_Version_Sms Exception: {ex}"));

            var hklm_version_voice = String.Empty;
            FormsRegistrySettings.Try_Read(
                Registry.LocalMachine,
                FormsRegistryValues.FormVersionVoice,
                x => hklm_version_voice = x,
                (dbg) => Out_Log_Debug($"{LogPrefix}{dbg}"),
                ex => this.Out_Log_Error($"{LogPrefix}FormsRegistrySettings.Try_Read HKLM_Version_Voice Exception: {ex}"));

            bool success = FormsRegistrySettings.Try_Write(FormsRegistryValues.FormVersionFax, hklm_version_fax,
                (ex) => this.Out_Log_Error($"{LogPrefix}FormsRegistrySettings.Try_Write HKCU_Version_Fax Exception: {ex}"));
            if (success)
                Out_Log_Debug($"{LogPrefix}Update HKCU_Version_Fax with '{hklm_version_fax}' succeeded.");

            success = FormsRegistrySettings.Try_Write(FormsRegistryValues.FormVersionSMS, hklm_version_sms,
                (ex) => this.Out_Log_Error($"{LogPrefix}FormsRegistrySettings.Try_Write HKCU_Version_Sms Exception: {ex}"));
            if (success)
                Out_Log_Debug($"{LogPrefix}Update HKCU_Version_SMS with '{hklm_version_sms}' succeeded.");

            success = FormsRegistrySettings.Try_Write(FormsRegistryValues.FormVersionVoice, hklm_version_voice,
                (ex) => this.Out_Log_Error($"{LogPrefix}FormsRegistrySettings.Try_Write HKCU_Version_Voice Exception: {ex}"));
            if (success)
                Out_Log_Debug($"{LogPrefix}Update HKCU_Version_Voice with '{hklm_version_voice}' succeeded.");
        }

        /// <summary>
        /// All three install-time values get one identical local timestamp in yyyyMMddHHmmss form,
        /// 14 digits from year to second.
        /// </summary>
        private void Update_Forms_UpdateTimeStamp()
        {
            var updateTimeStamp = $"{DateTime.Now.ToString("yyyyMMddHHmmss")}";
            FormsRegistrySettings.Try_Write(FormsRegistryValues.FormsInstallTimeFax, updateTimeStamp,
                (ex) => this.Out_Log_Error($"{LogPrefix} Write HKCU\\FormsInstallTimeFax Value '0' Exception: {ex}"));
            FormsRegistrySettings.Try_Write(FormsRegistryValues.FormsInstallTimeSMS, updateTimeStamp,
                (ex) => this.Out_Log_Error($"{LogPrefix} Write HKCU\\FormsInstallTimeSms Value '0' Exception: {ex}"));
            FormsRegistrySettings.Try_Write(FormsRegistryValues.FormsInstallTimeVoice, updateTimeStamp,
                (ex) => this.Out_Log_Error($"{LogPrefix} Write HKCU\\FormsInstallTimeVoice Value '0' Exception: {ex}"));
        }
    }
}
