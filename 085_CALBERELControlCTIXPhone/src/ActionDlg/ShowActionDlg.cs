/*
 * Opens the Commander action dialog through a Commander API channel and turns a picked contact
 * into an ActionDlgSearchResult with separately built contact and other-field data. The result
 * leaves only through Out_SearchResults, together with the original search kind, and failures
 * leave only through Out_Log_Error.
 */
using CALBEREL.Atlas.TPL;
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;
using CALBEREL.ControlCTI.XPhone.ParseCopyDataStruct;
using CALBEREL.XPhone.Commander.Api;
using System;

namespace CALBEREL.ControlCTI.XPhone.ActionDlg
{
    /// <summary>
    /// Shows the Commander's action dialog (contact picker) and hands on the picked contact with its
    /// preferred number; a dialog left without a contact gives no result.
    /// </summary>
    internal class ShowActionDlg
    {
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<ActionDlgSearchResult, ToSearch4> Out_SearchResults;

        private const string LogPrefix = "ControlCTI.XPhone.ShowActionDlg - ";
        private readonly CreateContact _createContact = new CreateContact();
        private readonly CreateOtherFields _createOtherFields = new CreateOtherFields();

        /// <summary>
        /// async void, so callers cannot await or catch anything; every outcome is reported through
        /// the three events instead.
        /// </summary>
        public async void In_Execute(string a_actionDlgTitle, ToSearch4 a_search4, IntPtr a_hWndParent)
        {
            try
            {
                // Other ToSearch4 values get the default (zero) mode flags in the block below.
                Out_Log_Debug($"{LogPrefix}In_Execute called with '{a_actionDlgTitle}' for '{a_search4}'");
                // Fax numbers are offered for a fax, the number to dial for a call.
                var mode = new CommanderActionDialogMode
                {
                    Flags = a_search4 == ToSearch4.FAX ? CommanderActionDialogModeFlags.ClickToCallFax
                          : a_search4 == ToSearch4.Voice ? CommanderActionDialogModeFlags.DialNumber
                          : default(CommanderActionDialogModeFlags)
                };
                // The channel stays open until the awaited dialog result has been handled and is
                // disposed afterwards; it is created with a 20 second timeout.
                using (CommanderApiChannel api = new CommanderApiChannel(TimeSpan.FromSeconds(20)))
                {
                    Tuple<CALBEREL.Atlas.VDir.Contacts.VDCContact, string> result = await api.ShowActionDlgAsync(a_actionDlgTitle, mode, a_hWndParent).ContinueWithThreadPool();
                    // A null result or one without a contact raises nothing and logs nothing, so
                    // subscribers get no signal for a cancelled dialog.
                    if (result != null && result.Item1 != null)
                    {
                        // Sender and CoverPage are fresh empty objects, and a_search4 is handed
                        // back so the receiver knows whether the pick was for fax or voice.
                        Out_SearchResults?.Invoke(new ActionDlgSearchResult(_createContact.In_Execute(result.Item1), new Sender(), new CoverPage(),
                                                                            _createOtherFields.In_Execute(result.Item1), result.Item2), a_search4);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by Out_SearchResults subscribers also end up here, because the
                // invocation is inside the try.
                Out_Log_Error($"{LogPrefix}Exception: {ex}");
            }
        }
    }
}
