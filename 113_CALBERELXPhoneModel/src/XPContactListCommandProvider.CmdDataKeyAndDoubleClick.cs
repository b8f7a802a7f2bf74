/*
 * Handles a double click on a contact by trying up to three commands in turn and stopping at the
 * first one that runs, and holds the string keys used for command data. It tries the
 * server-contact command first. Next it dials the contact, but only after checking the server
 * connection and the telephony device. Last, it takes the first executable entry of the contact's
 * item menu, and runs it only if that entry is the one-click command. Each stage gets its command
 * from the root command manager or the toolbar and disposes it when the stage ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir;
using Unity;

namespace CALBEREL.XPhone.Model {
    /// <summary>
    /// XPhone specific implementation for commands
    /// </summary>
    public partial class XPContactListCommandProvider : IXPCommandProvider<CLSGroup>, IXPCommandProvider<XPContact>,
        IXPCommandProvider<List<Tuple<CLSGroup, XPContact>>>
        , IXPCommandProvider<XPEmptyContext>
        , IXPCommandProvider<XPJournalEntry>
        , IXPCommandProvider<XPConversation>
        , IXPCommandProvider<XPReminderEntry>
        , IXPCommandProvider<XPReminderGroup>
        , IXPCommandProvider<XPAppointmentGroup>
        , IXPCommandProvider<List<XPReminderEntry>>
        , IATSmartDisposable {

        /// <summary>
        /// String keys under which command data entries are stored and looked up; writer and reader
        /// must use the same constant, since the lookup matches the exact string.
        /// </summary>
        public static class CmdDataKey {
            public const string Name = "name";
            public const string Index = "index";
            public const string Contact = "contact";
            public const string SelectedContactTuple = "selected_contact_tuple";
            public const string Group = "group";
            public const string Command = "command";
            public const string GroupGuid = "group_guid";
            public const string GroupName = "group_name";
            public const string GroupIds = "group_ids";
            public const string GroupManagementList = "group_managementList";
            public const string SecondContext = "second_context";
            public const string RegisterItem = "teampanel_register";
            public const string TeamViewItem = "teampanel_view";
            public const string TeamViewInfoTextType = "teampanel_infotexttype";
            public const string DisplayOptions = "teampanel_displayoptions";
            public const string IsTeamContext = "is_team_context";
            public const string CancelTeamDisplayOptionSet = "teampanel_ignoredisplayoptionset";
            public const string HasRelationship = "has_relationship";
            public const string OwnRelationship = "own_relationship";
            public const string DisabledRelationships = "disabled_relationships";
            public const string Relationship = "relationship";
            public const string DefaultCmdText = "default_cmd_text";
            public const string DefaultRelationships = "default_relationships";
            public const string IsExternalUser = "is_external_user";
            public const string ExecutionSourceName = "execution-source-name";
        }

        /// <summary>
        /// a_atCommandData is only checked for null here. Failures in the server-contact and
        /// one-click stages are logged and swallowed, while a missing server connection, an offline
        /// device or a failing dial stage reach the caller as CLSException.
        /// </summary>
        private async Task ContactDblClickDialOffice_Execute(XPContact a_contact, IATCommandData a_atCommandData) {
            XPCommand dblclickCommand = null;

            if(a_contact == null) {
                throw new ArgumentNullException(nameof(a_contact));
            }

            if(a_atCommandData == null) {
                throw new ArgumentNullException(nameof(a_atCommandData));
            }

            var manager = Parent.Root.Main.CommandManager;
            dblclickCommand = null;

            #region New Logic
            try {
                // 1. try serverContact command
                dblclickCommand = manager.CreateCommand<XPContact>(ATCommandId.ServerContact, a_contact, XPCommandToolbarId.ContactListItemMenu);
                // IsEnabled == true treats a null command like a disabled one, so both fall
                // through to the dial stage; a thrown exception is logged and also falls through.
                if(dblclickCommand?.IsEnabled == true) {
                    await dblclickCommand.ExecuteAsync().ContinueWithThreadPool();
                    return;
                }
            } catch(Exception e) {
                XPLog.ContactList.ERROR(e);
            } finally {
                // The finally block also runs on the early return, so the command is disposed
                // after it has executed; resetting the variable keeps the next stage's finally
                // block from disposing it again.
                ATCSServices.SafeDispose(dblclickCommand);
                dblclickCommand = null;
            }

            // Both checks sit between the first and second stage: without a connected server
            // component and an online active device, neither dialing nor the one-click stage is
            // attempted.
            var compServer = Parent.Root.GetComponent<XPComponentServer>();
            if(compServer == null || compServer.ConnectionState != ATConnectionState.Connected) {
                throw new CLSException(ResX.Ids_Relationship_NoServerCmdTextObj);
            }
            var compTelephony = Parent.Root.GetComponent<XPComponentTelephony>();
            if(compTelephony?.ActiveDeviceOnline != true) {
                throw new CLSException(ResX.Ids_Relationship_NoServerCmdTextObj);
            }

            // 2. try dial
            try {
                dblclickCommand = manager.CreateCommand<XPContact>(ATCommandId.DialPhoneNumber, a_contact, XPCommandToolbarId.DblClickContactToolbar,
                    null, m_dblClickDialLookup);
                if(dblclickCommand == null) {
                    throw new Exception("Cannot create command DialCTIDefault");
                }

                // Any exception in this stage, including the one for a null command, becomes
                // CLSException, so the one-click stage runs only when the dial command exists but
                // CanExecute(null) is false.
                if(dblclickCommand.CanExecute(null)) {
                    await dblclickCommand.ExecuteAsync<XPContact>().ContinueWithThreadPool();
                    return;
                }
            } catch(Exception e) {
                XPLog.ContactList.ERROR(e);
                throw new CLSException(ResX.Ids_CannotDoActionObj);
            } finally {
                ATCSServices.SafeDispose(dblclickCommand);
                dblclickCommand = null;
            }

            // 3. try OneClickCommand
            try {
                var toolbar = GetCommandToolbar(a_contact, XPCommandToolbarId.ContactListItemMenu);
                if(toolbar.Collection?.Count > 0) {
                    var commands = toolbar.Collection;
                    // Only the first executable command in menu order is considered; if it is
                    // anything other than OneClick, nothing runs and the method returns without an
                    // error.
                    dblclickCommand = commands.FirstOrDefault(cmd => cmd.CanExecute(null));

                    if(dblclickCommand?.CommandId == ATCommandId.OneClick) {
                        XPLog.ContactList.TRACE(string.Format("Execute OneClick command: {0}", dblclickCommand));
                        await dblclickCommand.ExecuteAsync();
                    }
                }
            } catch(Exception e) {
                XPLog.ContactList.ERROR(e);
            } finally {
                ATCSServices.SafeDispose(dblclickCommand);
                dblclickCommand = null;
            }
            #endregion
        }
    }
}
