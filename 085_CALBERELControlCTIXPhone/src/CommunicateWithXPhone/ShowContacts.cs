/*
 * Takes a list of contacts and opens the Commander main window with the first contact's primary
 * e-mail, using the URI overload when the address parses as an ATUri.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.XPhone.Commander.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CALBEREL.ControlCTI.XPhone.CommunicateWithXPhone
{
    class ShowContacts
    {
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        private const string LogPrefix = "ControlCTI.XPhone.ShowContacts";

        public async void In_Execute(IEnumerable<ContactCTI> a_contacts)
        {
            Out_Log_Debug($"{LogPrefix}.ShowContacts called with '{a_contacts.Count()}' contacts");
            try
            {
                // Only the first contact matters. An empty sequence makes ElementAt throw
                // ArgumentOutOfRangeException, which the catch logs. A first contact without
                // EMAIL1 ends the call silently before any channel is opened.
                if (string.IsNullOrEmpty(a_contacts.ElementAt(0).EMAIL1))
                {
                    return;
                }

                // The channel lives only for this one UI call and is disposed after it completes.
                using (CommanderApiChannel api = new CommanderApiChannel(TimeSpan.FromSeconds(10)))
                {
                    if (ATUri.TryParse(a_contacts.ElementAt(0).EMAIL1, out ATUri uri))
                    {
                        await api.UIAutomationAsync(CommanderUIElements.ActivateMainWindow, uri).ContinueWithThreadPool();
                    }
                    else
                    {
                        await api.UIAutomationAsync(CommanderUIElements.ActivateMainWindow, a_contacts.ElementAt(0).EMAIL1).ContinueWithThreadPool();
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
