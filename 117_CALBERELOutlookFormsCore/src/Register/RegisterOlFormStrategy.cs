/*
 * Drives Outlook form registration as a chain of event-linked components wired together in the
 * constructor. In_Execute stores the arguments and asks for the Outlook profile. A non-empty
 * profile feeds the arguments into a three-input join and triggers HKCU and HKLM version reads,
 * whose results fill the join's other two inputs. The joined tuple decides whether to unregister
 * through UnregisterOlFormStrategy or to look up the Outlook version and register forms for the
 * profile. Registration events drive a progress window and, unless the arguments ask for silent
 * mode, a closing message box.
 */
using System.Windows.Forms;
using CALBEREL.EBCPatterns;
using CALBEREL.EBCPatterns.flow;


namespace CALBEREL.Outlook.Forms.Core.Register
{
    internal class RegisterOlFormStrategy : IProcessOlFormStrategy
    {
        private readonly Core.Unregister.UnregisterOlFormStrategy _unregisterStrategy;
        private readonly frmProgress _frmProgress;

        private readonly GetOutlookProfile _getOutlookProfile;
        private readonly GetOutlookVersion _getOutlookVersion;
        private readonly GetRequiredRegistrationAction _getRequiredRegistrationAction;
        private readonly ReadFormVersionFromRegistry _readFormVersionFromRegistry;
        /// <summary>
        /// Input1 takes the arguments, Input2 the HKCU versions and Input3 the HKLM versions.
        /// Output passes the combined tuple to the required-action check.
        /// </summary>
        private readonly Join<string[], FormVersionsFromRegistry, FormVersionsFromRegistry, CALBERELTuple<string[], FormVersionsFromRegistry, FormVersionsFromRegistry>> _join;
        private readonly RegisterForms _registerForms;


        /// <summary>
        /// Set by the profile callback and read later, when the Outlook version arrives; each
        /// In_Execute clears it first.
        /// </summary>
        private string _profile;
        private string[] _args;
        /// <summary>
        /// a_ClearCache picks the unregister arguments in both places they are used: with it only
        /// "-u", without it "-u" plus "/n".
        /// </summary>
        public RegisterOlFormStrategy(bool a_ClearCache)
        {
            _frmProgress = new frmProgress();
            _frmProgress.Init();

            _getOutlookProfile = new GetOutlookProfile();
            // Each component's log output is forwarded to this class's own events, which are
            // invoked directly and so need subscribers before In_Execute.
            _getOutlookProfile.Out_Log_Debug += x => { Out_Log_Debug(x); };
            _getOutlookProfile.Out_Log_Error += x => { Out_Log_Error(x); };

            _getOutlookVersion = new GetOutlookVersion();
            _getOutlookVersion.Out_Log_Error += x => { Out_Log_Error(x); };

            _getRequiredRegistrationAction = new GetRequiredRegistrationAction();
            _getRequiredRegistrationAction.Out_Log_Debug += x => { Out_Log_Debug(x); };
            _getRequiredRegistrationAction.Out_Log_Error += x => { Out_Log_Error(x); };

            _readFormVersionFromRegistry = new ReadFormVersionFromRegistry();
            _readFormVersionFromRegistry.Out_Log_Debug += x => { Out_Log_Debug(x); };
            _readFormVersionFromRegistry.Out_Log_Error += x => { Out_Log_Error(x); };

            _join = new Join<string[], FormVersionsFromRegistry, FormVersionsFromRegistry, CALBERELTuple<string[], FormVersionsFromRegistry, FormVersionsFromRegistry>>();

            _registerForms = new RegisterForms();
            _registerForms.Out_Log_Debug += x => { Out_Log_Debug(x); };
            _registerForms.Out_Log_Error += x => { Out_Log_Error(x); };

            _unregisterStrategy = new Unregister.UnregisterOlFormStrategy();
            _unregisterStrategy.Out_Log_Debug += x => { Out_Log_Debug(x); };
            _unregisterStrategy.Out_Log_Error += x => { Out_Log_Error(x); };

            // A null or empty profile ends the chain here, so nothing is read, registered or
            // unregistered.
            _getOutlookProfile.Out_Profile += (profile) =>
            {
                if (string.IsNullOrEmpty(profile))
                    return;

                _profile = profile;
                // The arguments go into the join first. Each of the two reads then raises
                // Out_Versions, which supplies the HKCU input and then the HKLM input.
                _join.Input1(_args);
                _readFormVersionFromRegistry.In_Execute(FormVersionRegistrySource.HKCU);
                _readFormVersionFromRegistry.In_Execute(FormVersionRegistrySource.HKLM);
            };

            _readFormVersionFromRegistry.Out_Versions += (version) =>
            {
                // The source tag set by In_Execute is the only thing that keeps the two hives in
                // separate join slots.
                if (version.RegistrySource == FormVersionRegistrySource.HKCU)
                    _join.Input2(version);
                else
                    _join.Input3(version);
            };

            _join.Output += (tuple) =>
            {
                _getRequiredRegistrationAction.In_Execute(tuple);
            };

            _getRequiredRegistrationAction.Out_Required_Action += (action) =>
            {
                // Any action other than these two ends the chain with nothing done.
                switch (action)
                {
                    case RequiredRegistrationAction.Unregister:
                        if (a_ClearCache)
                            _unregisterStrategy.In_Execute(new[] { "-u" });
                        else
                            _unregisterStrategy.In_Execute(new[] { "-u", "/n" });
                        break;
                        
                            
                    case RequiredRegistrationAction.Register:
                        _getOutlookVersion.In_Execute();
                        break;
                }

            };

            // Pairs the profile stored by the earlier callback with the detected version.
            _getOutlookVersion.Out_Version += (version) => { _registerForms.In_Execute(_profile, version); };

            // The subscription is chosen once, at construction, so later calls cannot change the
            // unregister arguments.
            if (a_ClearCache)
                _registerForms.Out_Unregister_Forms += () => { _unregisterStrategy.In_Execute(new[] { "-u" }); };
            else
                _registerForms.Out_Unregister_Forms += () => { _unregisterStrategy.In_Execute(new[] { "-u", "/n" }); };

            // forms_cnt sets the bar's range before any Running event increments it.
            _registerForms.Out_Before_Register_Forms += (forms_cnt) =>
            {
                _frmProgress.Show();
                _frmProgress.ProgressBar_Init(forms_cnt);
            };

            _registerForms.Out_Registration_Progress += (state, userMsg) =>
            {
                switch (state)
                {
                    case RegistrationProgressState.Running:
                        _frmProgress.ProgressBar_Increment();
                        break;
                    case RegistrationProgressState.Finished:
                        _frmProgress.Close();
                        // Silent mode is checked against the arguments saved by the latest
                        // In_Execute.
                        if (!CmdLineArgs.Is_Silent(_args))
                            MessageBox.Show(userMsg, ResX.MsgBox_Caption_Info, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                }
            };
        }

        public event System.Action<string> Out_Log_Error;
        public event System.Action<string> Out_Log_Debug;
        
        /// <summary>
        /// Clears the profile and stores the arguments before the profile lookup starts the chain.
        /// The FINISHED log line is written once _getOutlookProfile.In_Execute returns.
        /// </summary>
        public void In_Execute(string[] args)
        {
            Out_Log_Debug("## RegisterOlFormStrategy START ##");

            _profile = string.Empty;
            _args = args;
            _getOutlookProfile.In_Execute();

            Out_Log_Debug("## RegisterOlFormStrategy FINISHED ##");
        }


    }
}
