/*
 * Decides whether forms must be unregistered, registered or left alone, then emits that decision
 * once through Out_Required_Action. The machine and user version sets can arrive in either tuple
 * slot, and each is picked by its RegistrySource. Checks run in a fixed order: empty HKLM versions
 * mean Unregister; otherwise a ForceInstall argument means Register; otherwise empty HKCU versions
 * mean a first start and Register. In the remaining case, any Fax, Sms or Voice version that
 * differs between HKCU and HKLM also means Register.
 */
using System;
using CALBEREL.EBCPatterns;

namespace CALBEREL.Outlook.Forms.Core.Register
{
    internal class GetRequiredRegistrationAction
    {
        private const string LogPrefix = "GetRequiredRegistrationAction - ";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<RequiredRegistrationAction> Out_Required_Action;

        public void In_Execute(CALBERELTuple<string[],       // Console args
                                        FormVersionsFromRegistry,  // Version - Fax, Sms, Voice      
                                        FormVersionsFromRegistry>  // Version - Fax, Sms, Voice   
                                a_data)
        {
            var requiredAction = RequiredRegistrationAction.Nothing;
            // Each variable falls back to Component3 when Component2 has the other source, so the
            // slots need no fixed order; for example, Component2 from HKCU gives user = Component2
            // and hklm = Component3.
            var user_FormVersionsHKCU = FormVersionRegistrySource.HKCU == a_data.Component2.RegistrySource ? a_data.Component2 : a_data.Component3;
            var hklm_FormVersionsHKLM = FormVersionRegistrySource.HKLM == a_data.Component2.RegistrySource ? a_data.Component2 : a_data.Component3;

            // Empty HKLM version entries mean the UM features are uninstalled => no Outlook Forms required
            if (this.Are_UM_Features_Uninstalled(hklm_FormVersionsHKLM))
            {
                Out_Log_Debug($"{LogPrefix}Unregister required - HKLM Fax: '{hklm_FormVersionsHKLM.Fax}', Sms: '{hklm_FormVersionsHKLM.Sms}' Voice: '{hklm_FormVersionsHKLM.Voice}'");
                requiredAction = RequiredRegistrationAction.Unregister;
            }
            else if (CmdLineArgs.Is_ForceInstall(a_data.Component1))
            {
                Out_Log_Debug($"{LogPrefix}Argument 'ForceInstall' - Register Forms");
                requiredAction = RequiredRegistrationAction.Register;
            }
            else
            {
                Out_Log_Debug($"{LogPrefix}HKCU Version Fax: '{user_FormVersionsHKCU.Fax}', Version Sms: '{user_FormVersionsHKCU.Sms}' Version Voice: '{user_FormVersionsHKCU.Voice}'");
                Out_Log_Debug($"{LogPrefix}HKLM Version Fax: '{hklm_FormVersionsHKLM.Fax}', Version Sms: '{hklm_FormVersionsHKLM.Sms}' Version Voice: '{hklm_FormVersionsHKLM.Voice}'");

                // First start. 
                if (this.Is_First_Start(user_FormVersionsHKCU))
                {
                    requiredAction = RequiredRegistrationAction.Register;
                    Out_Log_Debug($"All HKCU version registry entries are emtpy => first start");
                }

                // Normal start - Check if the user already has the current Form version registered 
                else
                {
                    // All three comparisons run, and none ends the others early, so one mismatch
                    // is enough. For example, Fax 1.2 vs 1.2 and Sms 1.0 vs 1.1 give Register.
                    if (this.User_Has_Old_Form_Version(user_FormVersionsHKCU.Fax, hklm_FormVersionsHKLM.Fax))
                        requiredAction = RequiredRegistrationAction.Register;
                    if (this.User_Has_Old_Form_Version(user_FormVersionsHKCU.Sms, hklm_FormVersionsHKLM.Sms))
                        requiredAction = RequiredRegistrationAction.Register;
                    if (this.User_Has_Old_Form_Version(user_FormVersionsHKCU.Voice, hklm_FormVersionsHKLM.Voice))
                        requiredAction = RequiredRegistrationAction.Register;
                }
            }

            Out_Log_Debug($"{LogPrefix}Returns: '{requiredAction}'");
            // Out_Required_Action is invoked without a null check, so a subscriber must be
            // attached before In_Execute.
            this.Out_Required_Action(requiredAction);
        }

        private bool Are_UM_Features_Uninstalled(FormVersionsFromRegistry a_FormVersions_HKLM)
        {
            return a_FormVersions_HKLM.IsEmpty();
        }

        private bool Is_First_Start(FormVersionsFromRegistry a_FormVersion_HKCU)
        {
            return a_FormVersion_HKCU.IsEmpty();
        }

        /// <summary>
        /// Both strings are parsed with System.Version, and null or empty stays 0.0, so an empty
        /// HKCU value against HKLM "2.1" counts as old. Any difference, higher or lower, returns
        /// true. A string that fails to parse is logged and also returns true, which forces
        /// registration.
        /// </summary>
        internal bool User_Has_Old_Form_Version(string a_version_hkcu,
                                                string a_version_hklm)
        {
            var version_hkcu = new Version();
            var version_hklm = new Version();

            try
            {
                if (!String.IsNullOrEmpty(a_version_hkcu))
                    version_hkcu = new Version(a_version_hkcu);

                if (!String.IsNullOrEmpty(a_version_hklm))
                    version_hklm = new Version(a_version_hklm);
            }
            catch (Exception ex)
            {
                Out_Log_Error($"{LogPrefix}User_Has_Old_Form_Version Exception: {ex}");
                return true;
            }

            return version_hkcu.CompareTo(version_hklm) != 0;
        }
    }
}
