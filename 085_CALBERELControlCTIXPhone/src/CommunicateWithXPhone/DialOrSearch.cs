/*
 * Brings the Commander main window forward with a number or search text, passing it as a parsed
 * URI when it parses as one and as plain text otherwise.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Commander.Api;
using System;
using System.Reflection;

namespace CALBEREL.ControlCTI.XPhone.CommunicateWithXPhone
{
    class DialOrSearch
    {

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        private const string LogPrefix = "ControlCTI.XPhone.In_DialOrSearch";

        /// <summary>
        /// Being async void, the method hands control back to the caller at the first await, and
        /// the caller cannot observe completion; exceptions thrown in the try are logged through
        /// Out_Log_Error rather than propagated.
        /// </summary>
        public async void In_Execute(string a_numberOrSearchString)
        {
            try
            {
                Out_Log_Debug($"{LogPrefix}.In_Execute called with '{a_numberOrSearchString}'");
                using (CommanderApiChannel api = new CommanderApiChannel(TimeSpan.FromSeconds(20)))
                {
                    // A string that ATUri accepts goes through the URI overload, and anything else
                    // falls to the string overload.
                    if (ATUri.TryParse(a_numberOrSearchString, out ATUri uri))
                    {
                        await api.UIAutomationAsync(CommanderUIElements.ActivateMainWindow, uri).ContinueWithThreadPool();
                    }
                    else
                    {
                        await api.UIAutomationAsync(CommanderUIElements.ActivateMainWindow, a_numberOrSearchString).ContinueWithThreadPool();
                    }
                }
            }
            catch (Exception ex)
            {
                Out_Log_Error($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }
    }
}
