/*
 * Implements the command handlers for conversations, contact groups, journal entries and contacts.
 * Each command pairs an execute method with visibility, enable or text predicates, and these read
 * license, workplace and client-template settings. Chat and dashboard commands share
 * per-conversation flags kept in ConversationViewState; each of their execute methods, after
 * changing those flags, raises IsVisible on the four chat and dashboard commands so the predicates
 * are re-evaluated. LastExecutedCommands remembers the command last recorded for each
 * conversation, so closing the dashboard can bring back a chat opened by a start-chat command.
 * Team-panel labels are stored as one XML list of item positions per group under the application
 * data folder.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Common;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.License;
using System.Windows;
using System.ComponentModel;
using CALBEREL.XPhone.Classes;
using CALBEREL.Atlas.VDir;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewModel.Classes;
using Application = System.Windows.Application;
using DataFormats = System.Windows.DataFormats;
using CALBEREL.XPhone.Enums;
using System.Windows.Controls;
using System.Text;
using System.Xml;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    /// <summary>
    /// Ein HelferLein, um die Kommandos von Atlas UI abzubilden. Jedes Kommando hat drei Funktionen:
    /// - ExecuteCommand, ausfuehren des Kommandos
    /// - isAvailable, die Rueckgabe, ob das Kommando in aktuellem Kontext ausgefuehrt werden darf
    /// - textProvider, der Rueckgabe, den Text vom Kommando.
    /// </summary>
    public partial class CommandProvider :
        IXPCommandProvider<XPContact>,
        IXPCommandProvider<XPJournalEntry>,
        IXPCommandProvider<XPCMember>,
        IXPCommandProvider<XPConversation>,
        IXPCommandProvider<Tuple<XPContact, string>>,
        IXPCommandProvider<string>,
        IXPCommandProvider<CLSGroup>,
        IXPCommandProvider<XPEmptyContext>,
        IXPCommandProvider<XPJournalToast>,
        IXPCommandProvider<XPFederationContactRequest>,
        IXPCommandProvider<Label>,
        IXPCommandProvider<XPCToast>,
        IXPCommandProvider<IEnumerable<XPContact>>,
        IDisposable
    {
        /// <summary>
        /// Adds a label in the team panel when the user wants to add a label to cls group.
        /// </summary>
        private static Task ExecuteTeamPanelLabelAdd(CLSGroup a_group, IATCommandData a_data)
        {
            // Expects a tuple of label text, target group and panel position under the key
            // "LabelAdd"; the null check below ends the command with a false result when no tuple
            // arrives.
            a_data.GetCommandData<Tuple<string, CLSGroup, Point>>("LabelAdd", out var labelAddParams);

            if (labelAddParams == null)
            {
                return Task.FromResult(false);
            }

            // Get persisted position data - if there are any null it will create a new list
            var itemPositionCollection = ReadPersistedItemPositionCollection(Guid.Empty, labelAddParams.Item2.Id) ??
                                         new List<TeamPanelItemPositionData>();

            // Persist the item position
            var itemPosition = new TeamPanelItemPositionData();

            // The file is chosen by the group inside the command data (Item2), not by a_group, and
            // it is read and saved with Guid.Empty as the user argument; only the group id goes
            // into the file name.
            if (!string.IsNullOrEmpty(labelAddParams.Item1))
            {
                itemPosition.DisplayName = labelAddParams.Item1;
                itemPosition.ClsGroupGuid = labelAddParams.Item2.Id;
                itemPosition.ItemPosition = labelAddParams.Item3;
                // A new GUID string gives every label its own ContactId, so several labels in one
                // group never share an entry. IsLabel and Animate mark the entry for the panel.
                itemPosition.ContactId = Guid.NewGuid().ToString();
                itemPosition.IsLabel = true;
                itemPosition.Animate = true;
            }

            // The list is appended in memory and then written back whole, so existing entries are
            // kept and the new one goes last.
            itemPositionCollection.Add(itemPosition);

            // Errors while saving are reported through the messenger and not returned, so the
            // command still completes with true.
            SaveItemPositionCollectionToFile(itemPositionCollection, Guid.Empty, labelAddParams.Item2.Id);

            return Task.FromResult(true);
        }

        private static bool IsTeamPanelAddLabelMainCommandVisible(CLSGroup a_group, IATCommandData a_data)
        {
            try
            {
                // Adding a label is offered only for groups whose team layout is customised; if
                // the lookup throws, the message is shown as an error and the command stays
                // hidden.
                if (MasterViewModel.Instance.Contacts.TeamList.GetIsCustomizedTeamPositioning(a_group))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Messenger.Default.Send(e.Message, MessengerToken.ShowError);
            }

            return false;
        }

        /// <summary>
        /// Returns the list stored in the group's XML file, or null when the file is missing or
        /// cannot be opened or deserialized. Errors are sent as ShowError messages, not thrown.
        /// a_userGuid plays no part in the path.
        /// </summary>
        private static List<TeamPanelItemPositionData> ReadPersistedItemPositionCollection(Guid a_userGuid,
            Guid a_clsGroup)
        {
            List<TeamPanelItemPositionData> returnValue = null;

            try
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CALBEREL\TeamPanel");
                // The file name is the group GUID plus ".xml" under the application data folder,
                // e.g. "…\CALBEREL\TeamPanel\<group id>.xml".
                var fileName = $@"{path}\{a_clsGroup}{".xml"}";

                // A missing file is not treated as an error: null is returned and the caller
                // starts a new list.
                if (File.Exists(fileName))
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(List<TeamPanelItemPositionData>));

                    using (FileStream fs = new FileStream(fileName, FileMode.Open))
                    {
                        returnValue = (List<TeamPanelItemPositionData>)deserializer.Deserialize(fs);
                    }
                }
            }
            catch (Exception e)
            {
                Messenger.Default.Send(e.Message, MessengerToken.ShowError);
            }

            return returnValue;
        }

        /// <summary>
        /// Writes the list to "&lt;group id&gt;.xml" in the TeamPanel subfolder of the application
        /// data folder, creating the folder first. FileMode.Create truncates an existing file, so
        /// the stored list is replaced, not appended to. userGuid does not affect the path.
        /// </summary>
        private static void SaveItemPositionCollectionToFile(List<TeamPanelItemPositionData> a_itemPositionCollection,
            Guid userGuid, Guid a_clsGroup)
        {
            try
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CALBEREL\TeamPanel");
                var fileName = $@"{path}\{a_clsGroup}{".xml"}";

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                XmlSerializer serializer = new XmlSerializer(typeof(List<TeamPanelItemPositionData>));

                XmlWriterSettings settings = new XmlWriterSettings();
                // The file is written as ISO-8859-1 with indentation and CRLF line breaks. The XML
                // declaration names this encoding, so the reader in
                // ReadPersistedItemPositionCollection decodes it the same way.
                settings.Encoding = Encoding.GetEncoding("iso-8859-1");
                // With CloseOutput set, disposing the XmlWriter also closes the file stream; the
                // outer using then disposes a stream that is already closed, which FileStream
                // permits.
                settings.CloseOutput = true;
                settings.NewLineChars = "\r\n";
                settings.Indent = true;

                using (var outputStream = System.IO.File.Open(fileName, FileMode.Create))
                {
                    using (var xmlWriter = XmlWriter.Create(outputStream, settings))
                    {
                        serializer.Serialize(xmlWriter, a_itemPositionCollection);
                    }
                }
            }
            catch (Exception e)
            {
                Messenger.Default.Send(e.Message, MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Returns a list of commands supported by this provider.
        /// </summary>
        public IReadOnlyList<ATCommandId> GetSupportedCommands(Type a_contextType)
        {
            List<ATCommandId> supportedCommands;

            // Returns null, not an empty list, when no commands are registered for the context
            // type, so callers must check for null.
            if (!ProviderCommands.TryGetValue(a_contextType, out supportedCommands))
            {
                return null;
            }

            return supportedCommands;
        }

        #region XPConverstion Commands

        private static Task QueueDetailsOpen_Execute(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Shows the real time chat history for the given conversation.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <param name="a_data">Additional command data.</param>
        public static Task ExecuteChatShow(XPConversation a_conversation, IATCommandData a_data)
        {
            if (null == a_conversation)
            {
                return null;
            }

            // The flag is set before anything else, so the predicates run by the refresh at the
            // end already see the chat as shown.
            ConversationViewState.GetOrAdd(a_conversation).IsChatVisible = true;

            // The Chat message carries the conversation and true to ask for its chat view to open.
            Messenger.Default.Send(Tuple.Create(a_conversation, true), MessengerToken.Chat);

            // Showing the chat closes the dashboard. That close may set IsChatVisible again and
            // resend the Chat message when the last command was a start-chat command, which leaves
            // the chat open.
            ExecuteDashboardClose(a_conversation, a_data);

            // Recorded after the dashboard close, so the close still sees the previous command;
            // afterwards this command becomes the conversation's last one.
            UpdateLastExecutedCommand(a_conversation, a_data);

            RefreshChatAndDashboardCommandsVisiblity();

            return null;
        }

        /// <summary>
        /// Determines whether the ExecuteChatShow command is enabled for the given conversation.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <param name="a_data">Additional command data.</param>
        private static bool IsEnabledChatShow(XPConversation a_conversation, IATCommandData a_data)
        {
            // A command that is not visible is never enabled, so every license, workplace and SIP
            // rule of the visibility check applies here as well.
            if (!IsVisibleChatShow(a_conversation, a_data))
            {
                return false;
            }

            //No IM commands in onlinemeetings and consultation calls
            if (a_conversation.MeetingRoom == null && a_conversation.MeetingInfo != null && a_conversation.Flags.HasFlag(XPCFlags.Meeting))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether the Chat Show command is visible for the given conversation.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <param name="a_data">Additional command data.</param>
        private static bool IsVisibleChatShow(XPConversation a_conversation, IATCommandData a_data)
        {
            var config = App.Configuration;

            // Both the license and the workplace must grant the Chat feature; each refusal is
            // written to the trace log before the command is hidden.
            if (!config.License.HasFeature(ATFeature.Chat))
            {
                App.Logger.TRACE("Chat is not allowed: no license for chat.");
                return false;
            }

            if (!config.Workplace.HasFeature(ATFeature.Chat))
            {
                App.Logger.TRACE("Chat is not allowed: no workplace for chat.");
                return false;
            }

            // A two-party conversation needs a primary member whose URI is SIP or secure SIP; a
            // conference skips this check. A null conversation passes this block and is rejected
            // just below.
            if (a_conversation != null && !a_conversation.IsConference)
            {
                XPCMember member = a_conversation.PrimaryMember;

                if (null == member || null == member.Uri)
                {
                    return false;
                }

                if (member.Uri.Kind != ATUri.UriKind.Sip && member.Uri.Kind != ATUri.UriKind.Sip_Secure)
                {
                    return false;
                }
            }

            if (a_conversation == null)
            {
                return false;
            }

            // Offered only while the chat is not yet shown; GetOrAdd creates the view state the
            // first time a conversation is seen.
            return !ConversationViewState.GetOrAdd(a_conversation).IsChatVisible;
        }

        /// <summary>
        /// Closes the chat window.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <param name="a_data">Additional command data.</param>
        /// <returns>A Task.</returns>
        private static Task ExecuteChatHide(XPConversation a_conversation, IATCommandData a_data)
        {
            if (null == a_conversation)
            {
                return null;
            }

            // register conversation
            ConversationViewState.GetOrAdd(a_conversation).IsChatVisible = false;
            
            // Sending false with the conversation asks for its chat view to be hidden.
            Messenger.Default.Send(Tuple.Create(a_conversation, false), MessengerToken.Chat);

            var command = a_data as XPCommand;

            // Only hides that come with one of the three chat-opening command ids are recorded.
            // When ExecuteDashboardOpen calls this with its own command data, nothing is recorded
            // unless that data carries one of these ids, so the remembered chat command is kept
            // for ExecuteDashboardClose.
            if (command != null && (command.CommandId == ATCommandId.ConversationStartChat
                                    || command.CommandId == ATCommandId.ContactCardMediaButtonOpenChat
                                    || command.CommandId == ATCommandId.ChatOpen))
                {
                    UpdateLastExecutedCommand(a_conversation, a_data);
                }

            RefreshChatAndDashboardCommandsVisiblity();

            return null;
        }

        /// <summary>
        /// Determines whether the Close Chat Window command is visible for the conversation.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <param name="a_data">Additional command data.</param>
        private static bool IsVisibleChatHide(XPConversation a_conversation, IATCommandData a_data)
        {
            // Uses the same license and workplace checks as IsVisibleChatShow but returns the
            // stored flag itself, while Show returns its negation, so Show and Hide are never both
            // visible for a conversation.
            var config = App.Configuration;

            if (!config.License.HasFeature(ATFeature.Chat))
            {
                App.Logger.TRACE("Chat is not allowed: no license for chat.");
                return false;
            }

            if (!config.Workplace.HasFeature(ATFeature.Chat))
            {
                App.Logger.TRACE("Chat is not allowed: no workplace for chat.");
                return false;
            }

            if (a_conversation == null)
            {
                return false;
            }

            return ConversationViewState.GetOrAdd(a_conversation).IsChatVisible;
        }

        /// <summary>
        /// Processes the dashboard request.
        /// </summary>
        /// <param name="a_param">a tuple consisting of the given conversation and a value indicating whether
        ///                     - Negative, if the dashboard processing is finished and the dashboard can be closed.
        ///                     - Positive, if the dashboard processing has started and the dashboard should be opened,
        ///                     - Zero, if the dashboard has been opened and the dashboard window can be displayed</param>
        private static void ProcessDashboardRequest(Tuple<XPConversation, int> a_param)
        {
            if (a_param != null && a_param.Item1 != null)
            {
                // A value of -1 or below hides the Open Dashboard command, while zero or a
                // positive value allows it. For example, (conv, 1) and (conv, 0) set
                // CanShowDashboard to true and (conv, -1) sets it to false. The refresh runs even
                // when the tuple is null.
                ConversationViewState.GetOrAdd(a_param.Item1).CanShowDashboard = a_param.Item2 > -1;
            }

            RefreshChatAndDashboardCommandsVisiblity();
        }

        /// <summary>
        /// Opens the dashboard for a given conversation.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <param name="a_data">Additional command data.</param>
        public static Task ExecuteDashboardOpen(XPConversation a_conversation, IATCommandData a_data)
        {
            if (null == a_conversation)
            {
                return null;
            }

            bool hide;
            // A "Hide" flag in the command data skips opening once. It is reset to false, so the
            // next run with the same data opens the dashboard, and on this run neither the
            // dashboard flag nor the chat changes.
            if (a_data != null && a_data.GetCommandData("Hide", out hide) && hide)
            {
                a_data.SetCommandData("Hide", false);
            }
            else
            {
                ConversationViewState.GetOrAdd(a_conversation).IsDashboardVisible = true;
                // Opening the dashboard hides the chat and passes the dashboard's command data on,
                // which decides whether ExecuteChatHide records a last command.
                ExecuteChatHide(a_conversation, a_data);
            }

            RefreshChatAndDashboardCommandsVisiblity();

            return null;
        }

        /// <summary>
        /// Determines whether the Open Dashboard command is visible for the given conversation.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <param name="a_data">Additional command data.</param>
        private static bool IsVisibleDashboardOpen(XPConversation a_conversation, IATCommandData a_data)
        {
            var conversationState = ConversationViewState.GetOrAdd(a_conversation);
            // The dashboard request must have allowed it (CanShowDashboard), the feature must be
            // licensed and enabled for the workplace, and the conversation must exist, must not be
            // a conference and must not already show the dashboard.
            return conversationState.CanShowDashboard 
                   && IsDashboardEnabled() 
                   && a_conversation != null
                   && !a_conversation.IsConference
                   && !conversationState.IsDashboardVisible; // USC20190 dashboard already open - don't show open dashboard Command
        }

        /// <summary>
        /// Closes the dashboard for a given conversation.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <param name="a_data">Additional command data.</param>
        public static Task ExecuteDashboardClose(XPConversation a_conversation, IATCommandData a_data)
        {
            if (null == a_conversation)
            {
                return null;
            }

            ConversationViewState.GetOrAdd(a_conversation).IsDashboardVisible = false;
            
            // If the conversation's last command was one of the two start-chat ids and the call is
            // neither inactive nor media-disconnected, the chat is shown again. For example, with
            // the entry (conv, ConversationStartChat) during an active call, closing the dashboard
            // shows the chat again. ChatOpen is not in this list, although ExecuteChatHide records
            // it.
            var lastExecutedItem = LastExecutedCommands.FirstOrDefault(a_t => (a_t.Item1).Equals(a_conversation));

            if (lastExecutedItem != null)
            {
                if (lastExecutedItem.Item2 == ATCommandId.ConversationStartChat || lastExecutedItem.Item2 == ATCommandId.ContactCardMediaButtonOpenChat) // USC20517 - to adjust in case of hide or open dashboard
                {
                    if (a_conversation.State != XPCState.Inactive && a_conversation.MediaState != XPCMediaState.Disconnected)
                    {
                        ConversationViewState.GetOrAdd(a_conversation).IsChatVisible = true;
                        Messenger.Default.Send(Tuple.Create(a_conversation, true), MessengerToken.Chat);
                    }
                }
            }
  
            RefreshChatAndDashboardCommandsVisiblity();

            return null;
        }

        /// <summary>
        /// Gets a value indicating whether the dashboard is enabled.
        /// </summary>
        private static bool IsDashboardEnabled()
        {
            // The result is cached in a nullable static after the first read with a configuration.
            // While App.Configuration is null nothing is cached, false is returned and the next
            // call tries again. Once cached, later license or workplace changes are not read
            // again.
            if (!_isDashboardEnabled.HasValue)
            {
                XPComponentConfiguration config = App.Configuration;

                if (config != null)
                {
                    _isDashboardEnabled = config.License.HasFeature(ATFeature.Dashboard)
                                          && config.Workplace.HasFeature(ATFeature.Dashboard);
                }
            }

            return _isDashboardEnabled.HasValue && _isDashboardEnabled.Value;
        }

        /// <summary>
        /// Determines whether the Close Dashboard command is visible for the given conversation.
        /// </summary>
        /// <param name="a_conversation">The conversation.</param>
        /// <param name="a_data">Additional command data.</param>
        private static bool IsVisibleDashboardClose(XPConversation a_conversation, IATCommandData a_data)
        {
            // Unlike Open, this checks neither the license nor CanShowDashboard, so a dashboard
            // marked as visible on a non-conference conversation always offers Close.
            return (a_conversation != null) 
                   && !a_conversation.IsConference 
                   && ConversationViewState.GetOrAdd(a_conversation).IsDashboardVisible;
        }

        /// <summary>
        /// Raises the commands chnaged events for the chat and dashboard commands. 
        /// </summary>
        private static void RefreshChatAndDashboardCommandsVisiblity()
        {
            // Only the IsVisible feature is raised for the four commands; their other features are
            // not re-evaluated by this refresh.
            DashboardOpenCommand.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
            DashboardCloseCommand.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
            ChatShowCommand.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
            ChatHideCommand.RaiseFeaturesChanged(ATCommand.Feature.IsVisible);
        }

        #endregion

        #region CLSGroup Commands

        private static Task ExecuteOpenCreateGroup(CLSGroup a_group, IATCommandData a_data)
        {
            // The owner window comes from the "CommandOwnerWindow" command data and falls back to
            // the application's main window when none is given.
            a_data.GetCommandData("CommandOwnerWindow", out Window window);

            Window groupCreator = null;
            // The view factory hands the new window back through a callback. The messenger
            // delivers the message synchronously, so groupCreator is set before ShowDialog, which
            // blocks until the dialog closes.
            Messenger.Default.Send(ViewFactoryCallbackMessage.CreateGroupCreator(wnd => groupCreator = wnd, window ?? Application.Current.MainWindow));

            groupCreator.ShowDialog();

            return Task.FromResult(true);
        }

        #endregion

        #region XPJournal commands

        private static bool IsVisibleConversationSubmitToDatev(XPConversation a_conversation, IATCommandData a_data)
        {
            // The null-conditional call combined with "!= true" treats a missing integration and a
            // false connection result the same way: the command is hidden.
            if (MasterViewModel.Instance.DatevIntegration?.ConnectedToDatev() != true)
            {
                return false;
            }

            // Only speech conversations can be submitted, and only while the accounting integration
            // reports a connection.
            if (a_conversation.MediaFlags.HasFlag(XPCMediaFlags.Speech))
            {
                return true;

            }

            return false;
        }

        private static Task ExecuteConversationSubmitToDatev(XPConversation a_conversation, IATCommandData a_data)
        {
            try
            {
                // A failed submission is logged as a warning at error level and not shown to the
                // user, and the command returns true either way.
                MasterViewModel.Instance.DatevIntegration.SubmitConversationToDatev(a_conversation);
            }
            catch (Exception e)
            {
                //Log
                App.Logger.WARNING(e, null, ATLogLevel.Error);
            }

            return Task.FromResult(true);
        }

        private static Task ExecuteConversationCopyCallNumber(XPConversation a_conversation, IATCommandData a_data)
        {
            try
            {
                // The null-conditional chain yields null if any link is missing, and in that case
                // nothing is copied.
                string callNumber = a_conversation?.PrimaryMember?.PartnerMediaParty?.ContactUri?.Number;

                if (!string.IsNullOrEmpty(callNumber))
                {
                    // Clipboard access in WPF needs the UI (STA) thread, so the call is marshalled
                    // through the dispatcher and blocks until the text is set.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Clipboard.SetText(callNumber);
                    });
                }
            }
            catch (Exception e)
            {
                //Log
                App.Logger.WARNING(e, null, ATLogLevel.Error);
            }

            return Task.FromResult(true);
        }

        private static void UpdateLastExecutedCommand(XPConversation a_conversation, IATCommandData a_data)
        {
            // The old entry is removed before the new one is added, which keeps one entry per
            // conversation. Data that is not an XPCommand is recorded as ATCommandId.None, which
            // ExecuteDashboardClose treats like any other non-chat command.
            var lastExecutedItem = LastExecutedCommands.FirstOrDefault(a_t => (a_t.Item1).Equals(a_conversation));

            if (lastExecutedItem != null)
            {
                LastExecutedCommands.Remove(lastExecutedItem);
            }

            var command = a_data as XPCommand;
            LastExecutedCommands.Add(Tuple.Create(a_conversation, command?.CommandId ?? ATCommandId.None));
        }

        private static void OnConversationStateChanged(XPConversation a_conversation, PropertyChangedEventArgs a_args)
        {
            // A conversation's entry is dropped once it terminates, so ended conversations do not
            // stay in the list; other state changes leave it as it is.
            if (a_conversation.State == XPCState.Terminated)
            {
                var lastExecutedItem = LastExecutedCommands.FirstOrDefault(a_t => (a_t.Item1).Equals(a_conversation));

                if (lastExecutedItem != null)
                {
                    LastExecutedCommands.Remove(lastExecutedItem);
                }
            }
        }

        #endregion

        #region XPContact Commands
        
        private static Task ExecuteContactDblClickSend(XPContact a_contact, IATCommandData a_data)
        {

            // The execute, text and can-execute methods each call this helper, so the
            // configuration and the registry are read again on every call.
            var res = GetContactDoubleClickSendProtocolInfo(a_contact);

            if (!res.isValid)
            {
                return null;
            }

            try
            {
                // Starts the protocol URL through the shell in the form protocol:"number"; for
                // example, protocol p and number 123 give p:"123". A launch error is logged and
                // the command returns false.
                Process.Start(res.protocol + @":""" + res.number + @"""");

                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                App.Logger.ERROR(e, null, ATLogLevel.Error, null, null, 0);
                return Task.FromResult(false);
            }
        }

        private static string ContactDblClickSendCommandText(XPContact a_contact, IATCommandData a_data)
        {
            var res = GetContactDoubleClickSendProtocolInfo(a_contact);

            // When the lookup fails both parts are null, and the concatenation yields a single
            // space.
            return res.protocol + " " + res.number;
        }

        private static bool ContactDblClickSendCommandCanExecute(XPContact a_contact, IATCommandData a_data)
        {
            var res = GetContactDoubleClickSendProtocolInfo(a_contact);

            return res.isValid;
        }

        private static (bool isValid, string protocol, string number) GetContactDoubleClickSendProtocolInfo(XPContact a_contact)
        {
            try
            {
                string protocol;
                // The protocol name comes from the client template key "contact.doubleclicksend"
                // and counts only if HKLM SOFTWARE\Classes holds a non-empty open command for it.
                // The contact's first call number flagged IsCTI is then formatted as dialable for
                // the active device.
                if (App.Configuration.ClientTemplate.Get("Contact.DoubleClickSend".ToLower(), out protocol)
                    && !string.IsNullOrEmpty(ATRegistryHelper.ReadLocalMachine<string>(@"SOFTWARE\Classes\" + protocol + @"\shell\open\command\", ""))
                    )
                {
                    XPCallNumber callNumber = a_contact?.CallNumbers?.FirstOrDefault(a_n => a_n.IsCTI);
                    if (callNumber != null)
                    {
                        var number = callNumber.FormatWithActiveDevice(App.Telephony).CallNumberAttachedToActiveDevice
                            .GetCallNumber(enumCallNumberFormat.CNFMT_DIALABLE);

                        return (true, protocol, number);
                    }
                }
            }
            catch (Exception e)
            {
                App.Logger.ERROR(e, null, ATLogLevel.Error, null, null, 0);
            }
            // Any failure, including a missing protocol, registry entry or CTI number, yields
            // (false, null, null), which hides and disables the command.
            return (false, null, null);

        }

        #endregion
        
        /// <summary>
        /// True only when the detected default mail client equals a_client, the presence component
        /// exists and groupware local sync is set to SyncWithMapiOrNotes.
        /// </summary>
        private static bool IsDefaultEmailClient(EnDefaultMailClient a_client)
        {
            if (GetDefaultMailClient.Execute() != a_client)
            {
                return false;
            }

            XPComponentPresence component = MasterViewModel.Instance?.Model?.GetComponent<XPComponentPresence>();

            if (null == component)
            {
                return false;
            }

            if (MasterViewModel.Instance.UserPresence.UserConfig.GroupWareLocalSyncType == AUPGroupWareLocalSyncType.SyncWithMapiOrNotes)
            {
                return true;
            }

            return false;
        }

        private static bool CanShowExecuteCreateOutlookMeeting(EnDefaultMailClient a_client)
        {
            if (!OutlookIntegrationInstalled())
            {
                return false;
            }

            XPComponentConfiguration configuration = App.Configuration;

            // The meeting add-in counts as enabled when "OutlookAddinMeeting.Disable" reads 0,
            // which is also the default passed in. Telephony conferencing further requires a
            // non-empty user email in the master data.
            bool addInOutlookEnabled = configuration.ClientTemplate.Get("OutlookAddinMeeting.Disable", 0) == 0;
            bool hasTelephonyConferencing = configuration.TelephonyTemplate.ConferencingEnabled &&
                                            string.IsNullOrEmpty(configuration.MasterData.Email) == false;

            if (addInOutlookEnabled == false
                || hasTelephonyConferencing == false)
            {
                return false;
            }

            XPComponentPresence component = MasterViewModel.Instance?.Model?.GetComponent<XPComponentPresence>();

            if (null == component)
            {
                return false;
            }

          

            // After the installation, add-in, conferencing and presence checks, either MAPI or
            // Notes local sync or automatic groupware with any sync type except NoSync is enough.
            // For example, GroupWareAutoEnabled true with NoSync returns false.
            if (MasterViewModel.Instance.UserPresence.UserConfig.GroupWareLocalSyncType == AUPGroupWareLocalSyncType.SyncWithMapiOrNotes
                ||(MasterViewModel.Instance.UserPresence.UserConfig.GroupWareAutoEnabled 
                && MasterViewModel.Instance.UserPresence.UserConfig.GroupWareLocalSyncType != AUPGroupWareLocalSyncType.NoSync))
            {
                return true;
            }
            
            return false;
        }
        
        private static bool OutlookIntegrationInstalled()
        {
            string outlookIntegration = "";

            // Reads the key under Wow6432Node first and the plain key only if the first gave
            // nothing. Each key is read twice, once to test for null and once to take its string
            // value.
            if (RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "FEATURE_OUTLOOKINTEGRATION") != null) // 64-Bit
            {
                outlookIntegration = RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "FEATURE_OUTLOOKINTEGRATION").ToString();
            }

            if (string.IsNullOrEmpty(outlookIntegration) && RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "FEATURE_OUTLOOKINTEGRATION") != null) // 32-Bit
            {
                outlookIntegration = RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "FEATURE_OUTLOOKINTEGRATION").ToString();
            }

            // The feature counts as installed only when the value's text is exactly "1"; any other
            // value, or no value, returns false.
            if (!String.IsNullOrEmpty(outlookIntegration) && outlookIntegration.Equals("1"))
            {
                return true;
            }

            return false;
        }
    }
}
