/*
 * Gathers the fax, SMS and voice form version strings from one registry hive into a
 * FormVersionsFromRegistry and hands that object out through an event. In_Execute chooses HKCU or
 * HKLM and makes three FormsRegistrySettings.Try_Read calls. Their value callbacks fill the
 * result, and their debug and error text is routed to the log events. Out_Versions is then raised
 * once with whatever was read. Every version starts empty, so one that is absent or fails to read
 * stays empty, and IsEmpty tells whether none was found.
 */
using System;
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Win32;

namespace CALBEREL.Outlook.Forms.Core.Register
{
    internal class FormVersionsFromRegistry
    {
        public string Fax { get; set; }
        public string Sms { get; set; }
        public string Voice { get; set; }
        public FormVersionRegistrySource RegistrySource { get; set; }

        public FormVersionsFromRegistry()
        {
            Fax = string.Empty;
            Sms = string.Empty;
            Voice = string.Empty;

            // HKCU is only the default; In_Execute replaces it with the hive actually read.
            RegistrySource = FormVersionRegistrySource.HKCU;
        }

        /// <summary>
        /// True only when all three versions are null or empty; a single found version makes it
        /// false.
        /// </summary>
        public bool IsEmpty()
        {
            return 
                string.IsNullOrEmpty(Fax) &&
                string.IsNullOrEmpty(Sms) &&
                string.IsNullOrEmpty(Voice);
        }
    }

    internal class ReadFormVersionFromRegistry
    {
        private const string LogPrefix = "ReadFormVersionFromRegistry - ";

        public void In_Execute(FormVersionRegistrySource a_registrySource)
        {
            var result = new FormVersionsFromRegistry { RegistrySource = a_registrySource };

            // Any source other than HKCU reads from LocalMachine.
            var regKey = a_registrySource == FormVersionRegistrySource.HKCU
                ? Registry.CurrentUser
                : Registry.LocalMachine;

            FormsRegistrySettings.Try_Read(
                regKey,
                FormsRegistryValues.FormVersionFax,
                (val) => { result.Fax = val; },
                (dbg) => { Out_Log_Debug(LogPrefix + dbg); },
                (ex) => { Out_Log_Error(regKey + "Try_Read " + LogPrefix + "_Version_Fax Exception: " + ex); }
                );

            FormsRegistrySettings.Try_Read(
                regKey,
                FormsRegistryValues.FormVersionSMS,
                (val) => { result.Sms = val; },
                (dbg) => { Out_Log_Debug(LogPrefix + dbg); },
                (ex) => { Out_Log_Error(regKey + "Try_Read " + LogPrefix + "_Version_Sms Exception: " + ex); }
                );

            FormsRegistrySettings.Try_Read(
                regKey,
                FormsRegistryValues.FormVersionVoice,
                (val) => { result.Voice = val; },
                (dbg) => { Out_Log_Debug(LogPrefix + dbg); },
                (ex) => { Out_Log_Error(regKey + "Try_Read " + LogPrefix + "_Version_Voice Exception: " + ex); }
                );

            // Raised on every call, even after failed reads, and tagged with its source. It is
            // invoked directly, so it needs a subscriber before In_Execute runs.
            Out_Versions(result);
        }

        public event Action<string> Out_Log_Debug;

        public event Action<string> Out_Log_Error;

        public event Action<FormVersionsFromRegistry> Out_Versions;
    }
}
