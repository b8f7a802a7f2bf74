/*
 * Acts as the XPhone implementation of IControlCTI, a front that the host calls through In_
 * methods and that answers through Out_ events. The constructor builds one instance of each
 * helper, such as the dial, contact-resolve, parse and action-dialog helpers. It routes their
 * debug and error logs into this class's two log events and routes their results into the matching
 * public events. Dial requests check the Atlas server connection first. When the connection is
 * down, the user sees an error and a reconnect starts in the background. Otherwise the dial runs
 * on a pool task. Action-dialog results for voice that carry a number are dialed here, and all
 * other results go on to the host.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using CALBEREL.Component.contracts;
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.Component.contracts.ControlCTI.ResolveSender;
using System.Threading.Tasks;
using CALBEREL.ControlCTI.XPhone.ActionDlg;
using CALBEREL.ControlCTI.XPhone.CommunicateWithXPhone;
using CALBEREL.ControlCTI.XPhone.ParseCopyDataStruct;
using CALBEREL.ControlCTI.XPhone.ResolveContact;
using CALBEREL.XPhone.Commander.Api;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;
using CALBEREL.GetUMSettings.Atlas;

namespace CALBEREL.ControlCTI.XPhone
{
    public class ControlCTIXPhone : IControlCTI
    {
        /// <summary>
        /// Each helper is created once per instance and kept for its lifetime, so any state it
        /// holds, such as queued resolve jobs, is shared across calls.
        /// </summary>
        private readonly ShowContacts _showContacts;
        private readonly DialOrSearch _dialOrSearch;
        private readonly ResolveContact.ResolveContact _resolveContact;
        private readonly Parse_COPYDATASTRUCT _parse;
        private readonly ShowActionDlg _showActionDlg;
        private readonly CreateContactsString _createContactsString;
        private readonly SendEMail _sendEMail;
        private readonly ClientState _clientState;


        public ControlCTIXPhone()
        {
            _showContacts = new ShowContacts();
            _dialOrSearch = new DialOrSearch();
            _clientState = new ClientState();
            _resolveContact = new ResolveContact.ResolveContact();
            _parse = new Parse_COPYDATASTRUCT();
            _showActionDlg = new ShowActionDlg();
            _createContactsString = new CreateContactsString();
            _sendEMail = new SendEMail();


            // Every helper's log output is raised again through this object's Out_Log_Debug and
            // Out_Log_Error, so the host subscribes in one place.
            _showContacts.Out_Log_Debug += x => this.Fire_Out_Log_Debug(x);
            _showContacts.Out_Log_Error += x => this.Fire_Out_Log_Error(x);

            _dialOrSearch.Out_Log_Debug += x => this.Fire_Out_Log_Debug(x);
            _dialOrSearch.Out_Log_Error += x => this.Fire_Out_Log_Error(x);

            _showActionDlg.Out_Log_Debug += x => this.Fire_Out_Log_Debug(x);
            _showActionDlg.Out_Log_Error += x => this.Fire_Out_Log_Error(x);
            // Action-dialog results go through OutActionDlg first, which may dial the number
            // itself instead of passing the result on.
            _showActionDlg.Out_SearchResults += (x, y) => this.OutActionDlg(x, y);

            _resolveContact.Out_Log_Debug       += x => this.Fire_Out_Log_Debug(x);
            _resolveContact.Out_Log_Error       += x => this.Fire_Out_Log_Error(x);
            // Result events invoke the public events directly, so resolved contacts, parsed lists
            // and built strings reach the host only through Out_Resolved_Contact,
            // Out_Parse_Contacts_String and Out_Create_Contacts_String.
            _resolveContact.Out_ResolvedContact += x => this.Out_Resolved_Contact(x);

            _parse.Out_Log_Debug += x => this.Fire_Out_Log_Debug(x);
            _parse.Out_Log_Error += x => this.Fire_Out_Log_Error(x);
            _parse.Out_SearchResults += x => this.Out_Parse_Contacts_String(x);

            _createContactsString.Out_Log_Error += x => this.Fire_Out_Log_Error(x);
            _createContactsString.Out_Contacts  += x => this.Out_Create_Contacts_String(x);

            _clientState.Out_Log_Debug += x => this.Fire_Out_Log_Debug(x);
            _clientState.Out_Log_Error += x => this.Fire_Out_Log_Error(x);

            _sendEMail.Out_Log_Error += x => this.Fire_Out_Log_Error(x);
        }

        /// <summary>
        /// When nobody is subscribed, the message is dropped.
        /// </summary>
        private void Fire_Out_Log_Debug(string a_msg)
        {
            if (Out_Log_Debug != null)
                Out_Log_Debug(a_msg);
        }
        private void Fire_Out_Log_Error(string a_msg)
        {
            if (Out_Log_Error != null)
                Out_Log_Error(a_msg);
        }


        public void In_DialOrSearch(string a_numberOrSearchString, bool a_bCheckServerConnection = true)
        {
            // Passing false for a_bCheckServerConnection skips the check, and the dial goes ahead
            // whatever the connection state.
            if (a_bCheckServerConnection && ClientConnection.ClientConnector.State != CALBEREL.Atlas.Connection.ATConnectionState.Connected)
            {
                // Nothing is dialed in this branch. The user gets the error, and the connection is
                // rebuilt on a background task without waiting, so a later call can succeed.
                MessageBox.Show(ResX.Err_User_NoServerConnection + " " + ResX.Err_Technical_NoServerConnection2,
                    "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                var cl = Task.Factory.StartNew(() => ClientConnection.CreateWithNoParentAsync());
            }
            else
            {
                // The dial runs on a pool thread, so the caller, often the UI thread, is not
                // blocked, and any exception stays inside that task.
                Task.Factory.StartNew(() => this._dialOrSearch.In_Execute(a_numberOrSearchString));
            }
        }

        /// <summary>
        /// returns the actual state of the Client
        /// </summary>
        /// <returns></returns>
        public ClientStateFlags GetClientState()
        {
            // Example: if the helper reports Connected and TelOnline, the result is
            // ConnectedToServer combined with TelephonyIsConnected.
            ClientStateFlags clientStateFlags;

            // Reading .Result blocks the calling thread until the helper's task finishes.
            var returnValue = this._clientState.In_Execute().Result;

            //Convert
            clientStateFlags = 0;
            // The three stages the client reports and the three state flags are mapped. Any other
            // Commander flag is dropped, and if none is set the result is 0.
            if (returnValue.HasFlag(CommanderApiClientStateFlags.Connected))
                clientStateFlags = clientStateFlags | ClientStateFlags.ConnectedToServer;
            if (returnValue.HasFlag(CommanderApiClientStateFlags.ProcessRunning))
                clientStateFlags = clientStateFlags | ClientStateFlags.ModelIsStarted;
            if (returnValue.HasFlag(CommanderApiClientStateFlags.TelOnline))
                clientStateFlags = clientStateFlags | ClientStateFlags.TelephonyIsConnected;
            if (returnValue.HasFlag(CommanderApiClientStateFlags.NotLoggedIn))
                clientStateFlags = clientStateFlags | ClientStateFlags.NotLoggedIn;
            if (returnValue.HasFlag(CommanderApiClientStateFlags.PhoneActive))
                clientStateFlags = clientStateFlags | ClientStateFlags.PhoneActive;
            if (returnValue.HasFlag(CommanderApiClientStateFlags.IsCallOut))
                clientStateFlags = clientStateFlags | ClientStateFlags.IsCallOut;

           return clientStateFlags;
        }

        /// <summary>
        /// returns the actual state of the Client
        /// </summary>
        /// <returns></returns>
        public Task<CommanderApiClientStateFlags> GetClientStateAsync()
        {
            // The blocking wait moves to a pool thread. Unlike GetClientState, this returns the
            // Commander flags without converting them.
            return Task.Factory.StartNew(() =>
                                         {
                                             return  _clientState.In_Execute().Result;
                                         });
        }
        /// <summary>
        /// Kontaktinfo anzeigen
        /// </summary>
        /// <param name="contacts"></param>
        public void In_ShowContacts(IEnumerable<ContactCTI> contacts)
        {
            _showContacts.In_Execute(contacts);
        }

        public void In_Start()
        {
            // When the instance is already started, the call does nothing.
            if (!CommanderInstance.Instance.IsStarted)
            {
                // The wait makes In_Start synchronous, so the caller is blocked until the
                // channel's task completes.
                var task = new CommanderApiChannel(GetAutoStart()).UIAutomationAsync(default(CommanderUIElements), null);
                task.Wait();
            }
        }

        public bool In_IsStarted()
        {
            return CommanderInstance.Instance.IsStarted;
        }

        private TimeSpan? GetAutoStart()
        {

            // The pause is a fixed 30 seconds, so the positive branch is taken and the method
            // returns a 30-second TimeSpan.
            var startpause = TimeSpan.FromSeconds(Convert.ToInt32(30));
            return startpause > TimeSpan.Zero ? startpause : (TimeSpan?)null;

        }

        public void In_ShutDown()
        {
        }

        #region region interface <<< ISearch2
        /* >>EVENT - HOST1 */
        public event Action<string> Out_Log_Error;
        /* >>EVENT - HOST2 */
        public event Action<string> Out_Log_Debug;
        #endregion

        #region In_ActionDlg
        public void In_ActionDlg(string a_actionDlgTitle, ToSearch4 a_search4, IntPtr a_hWndParent)
        {
            _showActionDlg.In_Execute(a_actionDlgTitle, a_search4, a_hWndParent);
        }

        private void OutActionDlg(ActionDlgSearchResult a_result, ToSearch4 a_search4)
        {
            // Only voice requests with a non-empty preferred number are dialed here. Voice
            // requests without a number, and every other search type, go to Out_ActionDlg.
            if (a_search4.Equals(ToSearch4.Voice) && !string.IsNullOrEmpty(a_result.PreferredNumber))
            {
                // This uses the same connection check and background reconnect as In_DialOrSearch,
                // but here the check cannot be turned off.
                if (ClientConnection.ClientConnector.State != CALBEREL.Atlas.Connection.ATConnectionState.Connected)
                {
                    MessageBox.Show(ResX.Err_User_NoServerConnection + " " + ResX.Err_Technical_NoServerConnection2,
                        "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    var cl = Task.Factory.StartNew(() => ClientConnection.CreateWithNoParentAsync());
                }
                else
                {
                    Task.Factory.StartNew(() => this._dialOrSearch.In_Execute(a_result.PreferredNumber));
                }
            }
            else
            {
                // When the host has not subscribed, the result is discarded.
                if (Out_ActionDlg != null)
                {
                    Out_ActionDlg(a_result, a_search4);
                }
            }
        }

        /* >>EVENT - HOST1 */
        public event Action<ActionDlgSearchResult, ToSearch4> Out_ActionDlg;

        /// <summary>
        /// In_Resolve_Contact
        /// </summary>
        /// <param name="a_request"></param>
        public void In_Resolve_Contact(ResolveContactRequest a_request)
        {
            _resolveContact.In_Execute(a_request);
        }

        /* >>EVENT - HOST-1 */
        public event Action<ResolvedContact> Out_Resolved_Contact;

        /// <summary>
        /// In_Resolve_persisted_Contacts
        /// </summary>
        public void In_Resolve_persisted_Contacts()
        {
            _resolveContact.In_Execute_persisted_Resolve_Jobs();
        }
        #endregion
        #region void In_CleanUp
        public void In_CleanUp()
        {
            _resolveContact.In_CleanUp();
        }
        #endregion
        #region In_CultureInfo
        public void In_CultureInfo(CultureInfo a_culture)
        {
            // ResX is static, so the culture applies to every later resource lookup, including the
            // no-connection messages shown above.
            CALBEREL.ControlCTI.XPhone.ResX.Culture = a_culture;
        }
        #endregion

        #region In_Parse_Contacts_String

        public void In_Parse_Contacts_String(string a_string)
        {
            // The parsed list comes back through Out_Parse_Contacts_String, raised via the _parse
            // subscription.
            _parse.In_Execute(a_string);
        }
        /* >>EVENT - HOST-1 */
        public event Action<IEnumerable<ActionDlgSearchResult>> Out_Parse_Contacts_String;
        #endregion
        #region In_Create_Contacts_String
        public void In_Create_Contacts_String(IEnumerable<ActionDlgSearchResult> a_contacts)
        {
            // The built text arrives through Out_Create_Contacts_String, not as a return value.
            _createContactsString.In_Execute(a_contacts);
        }
        /* >>EVENT - HOST-1 */
        public event Action<String> Out_Create_Contacts_String;
        #endregion

        #region In_SendEMail
        public void In_SendEMail(SendEMailData a_data)
        {
            this._sendEMail.In_Execute(a_data);
        }
        #endregion
    }
}
