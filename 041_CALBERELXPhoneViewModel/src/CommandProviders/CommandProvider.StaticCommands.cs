/*
 * Builds the shared, static command objects that the CommandProvider offers for each context type,
 * such as contacts, journal entries, conversations, toasts, labels and the empty context. Each
 * command bundles an id, an execute delegate, optional predicates and text selectors. The
 * predicates follow the pairing that names like IsEnabledChatShow and IsVisibleChatShow show: the
 * first decides enabled, the second visible. ProviderCommands maps each context type to the ids
 * this provider answers for, so one id such as ContactCardOpen can be backed by several typed
 * commands. Field initializers create the first group of commands, and the static constructor then
 * sets App before building the rest.
 */
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserService;
using CALBEREL.Common;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;
using VALMEBEX.IceLink.WinForms;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model.Extensions;
using System.Windows.Controls.Primitives;
using System.Net.Mail;
using CALBEREL.XPhone.Controls;
using CALBEREL.GUI.Windows;
using System.Collections;
using Microsoft.Win32;
using NAudio.Wave;
using Newtonsoft.Json;

#pragma warning disable 1998

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
	public partial class CommandProvider : IXPCommandProvider<XPContact>, IXPCommandProvider<XPJournalEntry>, IXPCommandProvider<XPCMember>, IXPCommandProvider<XPConversation>, IXPCommandProvider<Tuple<XPContact, string>>, IXPCommandProvider<string>, IXPCommandProvider<CLSGroup>, IXPCommandProvider<XPEmptyContext>, IXPCommandProvider<XPJournalToast>, IXPCommandProvider<XPFederationContactRequest>, IXPCommandProvider<Label>, IXPCommandProvider<XPCToast>, IXPCommandProvider<IEnumerable<XPContact>>, IDisposable
	{
        #region Static Commands

        /// <summary>
        /// Shown on a chat toast only while the toast's conversation has a meeting being offered or
        /// running. Both the label and the tooltip use the same join text, and the click is handled
        /// by ExecuteJoinWebMeeting.
        /// </summary>
        public static readonly ATCommand<XPCToast> JoinWebMeetingCommand = new ATCommand<XPCToast>(ATCommandId.JoinWebMeeting, ExecuteJoinWebMeeting,
            null,
            (a_toast, a_data) =>
            {
                // Visibility is computed each time it is asked for, so the entry appears and
                // disappears as the conversation's meeting state changes.
                return a_toast.Conversation.IsMeetingV2OfferingOrActive();
            },
            null,
            (a_toast, a_data) => { return Properties.Resource.WebMeetingJoin; }, 
            (a_toast, a_data) => { return Properties.Resource.WebMeetingJoin; });

        /// <summary>
        /// Copies the conversation's web meeting URL to the clipboard. The visibility predicate
        /// uses the same null-conditional chain as the execute body, so the entry is hidden
        /// whenever there would be nothing to copy.
        /// </summary>
        public static readonly ATCommand<XPCToast> CopyWebMeetingUrlCommand = new ATCommand<XPCToast>(ATCommandId.CopyWebMeetingUrl, (c, cd) =>
        {
            // Clipboard access can throw, for example when another process holds the clipboard, so
            // the call is wrapped rather than left to fault the caller.
            try
            {
                // A missing conversation, missing meeting info or null URL all collapse to null
                // through the ?. chain, and IsNullOrEmpty treats that the same as an empty URL, so
                // nothing is copied.
                if (!string.IsNullOrEmpty(c.Conversation?.MeetingInfo?.WebMeetingUrl))
                {
                    // The chain is read a second time here; the check above has already ruled out
                    // null at every step.
                    Clipboard.SetText(c.Conversation.MeetingInfo.WebMeetingUrl); 
                }
            }
            catch (Exception e)
            {
                // The error is logged before being handed back, so a caller that ignores the
                // returned task still leaves a trace.
                App.Logger.ERROR(e);
                // The exception goes back as a faulted task instead of being rethrown, so it
                // surfaces to whoever awaits the command.
                return Task.FromException(e);
            }

            // When there is no URL, this path is also taken and counts as success, with nothing
            // copied.
            return Task.CompletedTask;
        },
        null,
        (c, cd) => !string.IsNullOrEmpty(c.Conversation?.MeetingInfo?.WebMeetingUrl),
        null,
        (c, cd) => Properties.Resource.WebMeetingCopyUrl,
        (c, cd) => Properties.Resource.WebMeetingCopyUrl);

        /// <summary>
        /// Hidden command, keyed on a collection of contacts, that asks the UI to create a meeting
        /// for them. Its label and tooltip are a fixed literal rather than a resource, and both
        /// predicates always return true.
        /// </summary>
        public static readonly ATCommand<IEnumerable<XPContact>> CreateWebMeetingHiddenCommand = new ATCommand<IEnumerable<XPContact>>(ATCommandId.CreateWebMeetingHidden, (c, cd) =>
            {
                // CheckBeginInvokeOnUI runs the action at once when already on the UI thread and
                // otherwise queues it on the dispatcher, so the message is always sent from the UI
                // thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // The contact collection is passed unchanged inside CreateMeetingMessage to
                    // whichever recipients registered with the default messenger.
                    Messenger.Default.Send(new CreateMeetingMessage(c));
                });
                // The task completes with true straight away; when the send was queued, this
                // happens before any recipient has handled the message.
                return Task.FromResult(true);
            },
            (c, cd) => true,
            (c, cd) => { return true; },
            null,
            (c, cd) => { return "CreateWebMeetingHidden"; },
            (c, cd) => { return "CreateWebMeetingHidden"; });

        /// <summary>
        /// Offers contact creation from a journal entry. Visibility is left to
        /// IsVisibleCreateContact, and no enabled predicate is given.
        /// </summary>
        public static readonly ATCommand<XPJournalEntry> CreateContactCommand = new ATCommand<XPJournalEntry>(ATCommandId.JournalCreateContact, (xpContact, commandData) => ExecuteNewContact(xpContact, commandData),
            null, (xpContact, commandData) => IsVisibleCreateContact(xpContact, commandData),
            null,
            (a_c, a_d) => Properties.Resource.Contact_CreateContact,
            (a_c, a_d) => Properties.Resource.Contact_CreateContact_ToolTip);

        /// <summary>
        /// Journal variant of sending a contact as vCard. Because of &amp;&amp;, IsResolved is only
        /// consulted when CheckDefaultMailApp passes.
        /// </summary>
        public static readonly ATCommand<XPJournalEntry> SendContactAsVcfJournalCommand = new ATCommand<XPJournalEntry>(ATCommandId.SendContactAsVcf, (a_j, a_d) => ExecuteSendContactAsVcf(a_j, a_d),
            null, (journalEntry, data) => CheckDefaultMailApp() && IsResolved(journalEntry),
            null,
            (a_c, a_d) => Properties.Resource.Contact_SendAsVcf,
            (a_c, a_d) => Properties.Resource.Contact_SendAsVcf_Tooltip);

        /// <summary>
        /// Contact variant sharing the SendContactAsVcf id with the journal command above. It
        /// checks ContainsRequiredValues on the contact instead of journal resolution, and it also
        /// short-circuits on the mail app check.
        /// </summary>
        public static readonly ATCommand<XPContact> SendContactAsVcfContactCommand = new ATCommand<XPContact>(ATCommandId.SendContactAsVcf, (a_j, a_d) => ExecuteSendContactAsVcf(a_j, a_d),
            null, (contact, data) => CheckDefaultMailApp() && ContainsRequiredValues(contact),
            null,
            (a_c, a_d) => Properties.Resource.Contact_SendAsVcf,
            (a_c, a_d) => Properties.Resource.Contact_SendAsVcf_Tooltip);

        /// <summary>
        /// The first of four ContactCardOpen commands, one per context type. Each is registered
        /// under the same id, so the context type chooses which one runs. This one and the journal
        /// entry variant carry no predicates.
        /// </summary>
        public static readonly ATCommand<XPContact> OpenContactCardWithXPContactCommand = new ATCommand<XPContact>(ATCommandId.ContactCardOpen, (contact, commandData) => ExecuteOpenContactCardWithXPContact(contact, commandData),
            null, null, null,
            (c, d) => Properties.Resource.ContactCard_Open,
            (c, d) => Properties.Resource.ContactCard_Open, null, ATCommand.Feature.Empty);

        /// <summary>
        /// Same id and texts as the contact variant; only the context type and the execute method
        /// differ.
        /// </summary>
        public static readonly ATCommand<XPJournalEntry> OpenContactCardWithXPJournalEntryCommand = new ATCommand<XPJournalEntry>(ATCommandId.ContactCardOpen, (contact, commandData) => ExecuteOpenContactCardWithXPJournalEntry(contact, commandData),
            null, null, null,
            (c, d) => Properties.Resource.ContactCard_Open,
            (c, d) => Properties.Resource.ContactCard_Open, null, ATCommand.Feature.Empty);

        /// <summary>
        /// Member variant; unlike the contact and journal variants, it has a visibility check.
        /// </summary>
        public static readonly ATCommand<XPCMember> OpenContactCardWithXPCMemberCommand = new ATCommand<XPCMember>(ATCommandId.ContactCardOpen, (member, commandData) => ExecuteOpenContactCardWithXPCMember(member, commandData),
            null, (member, commandData) => CanExecuteOpenContactCardWithXPCMember(member, commandData),
            null,
            (c, d) => Properties.Resource.ContactCard_Open,
            (c, d) => Properties.Resource.ContactCard_Open, null, ATCommand.Feature.Empty);

        /// <summary>
        /// Conversation variant, also gated by its own visibility check.
        /// </summary>
        public static readonly ATCommand<XPConversation> OpenContactCardWithXPConversationCommand = new ATCommand<XPConversation>(ATCommandId.ContactCardOpen,
            (c, d) => ExecuteOpenContactCardWithXPConversation(c, d),
            null, (c, d) => CanExecuteOpenContactCardWithXPConversation(c, d), null,
            (c, d) => Properties.Resource.ContactCard_Open,
            (c, d) => Properties.Resource.ContactCard_Open, null, ATCommand.Feature.Empty);
        #endregion

        /// <summary>
        /// Maps each context type to the command ids this provider serves for it. Keys are exact
        /// Type objects, and several ids appear under more than one key: ContactCardOpen under four
        /// types, SendContactAsVcf under XPContact and XPJournalEntry, Help under XPEmptyContext
        /// and string, and TeamPanelLabelAdd under CLSGroup and Label. Each such pairing matches a
        /// separate typed command built in this file.
        /// </summary>
        private static readonly Dictionary<Type, List<ATCommandId>> ProviderCommands = new()
		{
			{
				typeof(XPContact), new List<ATCommandId> {
					ATCommandId.PresenceSetStatus,
					ATCommandId.SetContactPresence,
					ATCommandId.CallCenterQueueDetailsOpen,
					ATCommandId.ContactCardOpen,
					ATCommandId.UmSendFax,
					ATCommandId.UmSendFaxDropDown,
					ATCommandId.UmSendFaxDropDownSet,
					ATCommandId.UmSendSms,
					ATCommandId.SendContactAsVcf,
					ATCommandId.ContactDblClickSend
				}
			},
			{
				typeof(XPJournalEntry), new List<ATCommandId> {
					ATCommandId.ContactCardOpen,
					ATCommandId.JournalOpenFaxViewer,
					ATCommandId.JournalOpenVoiceMail,
					ATCommandId.JournalCreateContact,
					ATCommandId.SendContactAsVcf,
					ATCommandId.JournalCopyCallNumber,
					ATCommandId.JournalSubmitEntryToDatev
				}
			},
			{ typeof(XPCMember), new List<ATCommandId> { ATCommandId.ContactCardOpen } },
			{
				typeof(XPConversation), new List<ATCommandId> {
					ATCommandId.ContactCardOpen,
					ATCommandId.ChatShow,
					ATCommandId.ChatHide,
					ATCommandId.DashboardOpen,
					ATCommandId.DashboardClose,
					ATCommandId.OpenDialPad,
					ATCommandId.ConversationSubmitToDatev,
					ATCommandId.ConversationCopyCallNumber
				}
			},
			{ typeof(Tuple<XPContact, string>), new List<ATCommandId> { ATCommandId.UmSendFax } },
			{
				typeof(CLSGroup), new List<ATCommandId> {
					ATCommandId.OpenCreateGroup,
					ATCommandId.TeamPanelLabelAdd
				}
			},
			{
				typeof(XPEmptyContext), new List<ATCommandId> {
					ATCommandId.ConversationNew,
					ATCommandId.ChatStart,
					ATCommandId.NewEmptyFax,
					ATCommandId.NewEmptySms,
					ATCommandId.OpenAnalyticsWebsite,
					ATCommandId.StartTeamPanel,
					ATCommandId.CreateOutlookMeeting,
					ATCommandId.CreateOffice365Meeting,
					ATCommandId.CreateNotesMeeting,
					ATCommandId.UserConfiguration,
					ATCommandId.MainWindowDropDown,
					ATCommandId.VideoTutorials,
					ATCommandId.Help,
					ATCommandId.Feedback,
					ATCommandId.ApplicationClose,
					ATCommandId.Undo,
					ATCommandId.Cut,
					ATCommandId.Copy,
					ATCommandId.Paste,
					ATCommandId.PasteExecute,
					ATCommandId.Delete,
					ATCommandId.SelectAll,
					ATCommandId.CutImage,
					ATCommandId.CopyImage,
					ATCommandId.PasteImage,
					ATCommandId.DeleteImage,
					ATCommandId.DownloadVoicemailFileCommand,
					ATCommandId.UploadVoicemailFileCommand
				}
			},
			{ typeof(XPJournalToast), new List<ATCommandId> { ATCommandId.JournalAnswerToastVoiceMail, ATCommandId.JournalAnswerToastFax } },
			{ typeof(XPFederationContactRequest), new List<ATCommandId> { ATCommandId.FederationOpenContactRequest } },
			{ typeof(XPCToast), new List<ATCommandId> { ATCommandId.JoinWebMeeting, ATCommandId.CopyWebMeetingUrl } },
			{ typeof(string), new List<ATCommandId> { ATCommandId.Help} },
			{ typeof(Label), new List<ATCommandId> { ATCommandId.TeamPanelLabelRename, ATCommandId.TeamPanelLabelDelete, ATCommandId.TeamPanelLabelAdd} },
			{ typeof(IEnumerable<XPContact>), new List<ATCommandId> { ATCommandId.CreateWebMeetingHidden } }
        };

        /// <summary>
        /// Pairs a conversation with a command id. Being static, the list is one shared instance
        /// across all CommandProvider objects.
        /// </summary>
        private static readonly List<Tuple<XPConversation, ATCommandId>> LastExecutedCommands = new List<Tuple<XPConversation, ATCommandId>>();

#region Identifier
        /// <summary>
        /// Static field initializers above run before this body. Those earlier commands only touch
        /// App inside lambdas that run later, which is why the App assignment here comes in time
        /// for them.
        /// </summary>
        static CommandProvider()
        {
            // Assigned first so that every command built below, and every predicate that reads
            // App.Telephony or App.Configuration, sees the master view model.
            App = MasterViewModel.Instance;
            // Visible only when the contact's presence flags include Status and the contact is not
            // a call center queue. HasFlag tests the single Status bit, so other flags set
            // alongside it do not matter.
            SetContactPresenceCommand = new ATCommand<XPContact>(ATCommandId.SetContactPresence, ExecuteSetContactPresence,
                null, (c, d) => c.PresenceFlags.HasFlag(USMPresenceState.Status) && !c.IsCallCenterQueue(), null,
                (c, d) => Properties.Resource.Principal_ContactsChangePresenceAndTeamInfo,
                (c, d) => Properties.Resource.Principal_ContactsChangePresenceAndTeamInfo);
            // The three label commands are always visible and have no enabled predicate; their
            // label and tooltip share one resource each.
            TeamPanelRenameLabelCommand = new ATCommand<Label>(ATCommandId.TeamPanelLabelRename, ExecuteTeamPanelLabelRename, null,
                (c, d) => true, null,
                (c, d) => Properties.Resource.TeamPanelRenameLabel,
                (c, d) => Properties.Resource.TeamPanelRenameLabel);
            TeamPanelDeleteLabelCommand = new ATCommand<Label>(ATCommandId.TeamPanelLabelDelete, ExecuteTeamPanelLabelDelete, null,
                                (c, d) => true, null,
                                (c, d) => Properties.Resource.TeamPanelRemoveLabel,
                                (c, d) => Properties.Resource.TeamPanelRemoveLabel);
            // Add-label for a Label context. The CLSGroup command below reuses both the id and the
            // method-group name, each bound to its own delegate type.
            TeamPanelAddLabelCommand = new ATCommand<Label>(ATCommandId.TeamPanelLabelAdd, ExecuteTeamPanelLabelAdd, null,
                                (c, d) => true, null,
                                (c, d) => Properties.Resource.TeamPanelAddLabel,
                                (c, d) => Properties.Resource.TeamPanelAddLabel);
            // CLSGroup variant of add-label; unlike the Label variant, its visibility depends on
            // IsTeamPanelAddLabelMainCommandVisible.
            TeamPanelAddLabelMainCommand = new ATCommand<CLSGroup>(ATCommandId.TeamPanelLabelAdd, ExecuteTeamPanelLabelAdd, null,
                                (c, d) => IsTeamPanelAddLabelMainCommandVisible(c, d), null,
                                (c, d) => Properties.Resource.TeamPanelAddLabel,
                                (c, d) => Properties.Resource.TeamPanelAddLabel);
            // Enabled only when the contact's call center info has a queue; a null CallCenterInfo
            // makes the ?. chain yield null and so disables it. Visibility is decided separately
            // by IsShowQueueDetailsVisible.
            m_cmdShowQueueDetails = new ATCommand<XPContact>(ATCommandId.CallCenterQueueDetailsOpen, QueueDetailsOpen_Execute,
                (a_group, a_data) => a_group.CallCenterInfo?.Queue != null,
                (a_group, a_data) => IsShowQueueDetailsVisible(a_group, a_data),
                null, (a_group, a_data) => Properties.Resource.TeamDeskShowHotlineDetails,
                (a_group, a_data) => Properties.Resource.TeamDeskShowHotlineDetails, null, ATCommand.Feature.Empty);
            // ChatShow has both an enabled and a visibility check, while ChatHide and the two
            // dashboard commands have only visibility checks.
            ChatShowCommand = new ATCommand<XPConversation>(ATCommandId.ChatShow, ExecuteChatShow, IsEnabledChatShow, IsVisibleChatShow, null,
                (c, d) => Properties.Resource.Principal_ConversationShowChat, (c, d) => Properties.Resource.Principal_ConversationShowChatTooltip);
            ChatHideCommand = new ATCommand<XPConversation>(ATCommandId.ChatHide, ExecuteChatHide, null, IsVisibleChatHide, null,
                (c, d) => Properties.Resource.Principal_ConversationHideChat, (c, d) => Properties.Resource.Principal_ConversationHideChatTooltip);
            DashboardOpenCommand = new ATCommand<XPConversation>(ATCommandId.DashboardOpen, ExecuteDashboardOpen, null, IsVisibleDashboardOpen, null,
                (c, d) => Properties.Resource.Principal_ConversationDashboardOpen, (c, d) => Properties.Resource.Principal_ConversationDashboardOpenTooltip);
            DashboardCloseCommand = new ATCommand<XPConversation>(ATCommandId.DashboardClose, ExecuteDashboardClose, null, IsVisibleDashboardClose, null,
                (c, d) => Properties.Resource.Principal_ConversationDashboardClose, (c, d) => Properties.Resource.Principal_ConversationDashboardCloseTooltip);
            // The label and the tooltip both use the create-group tooltip resource.
            OpenCreateGroupCommand = new ATCommand<CLSGroup>(ATCommandId.OpenCreateGroup, ExecuteOpenCreateGroup, null,
                (c, d) => true, null, (c, d) => Properties.Resource.Principal_ContactsCreateNewGroupTooltip,
                (c, d) => Properties.Resource.Principal_ContactsCreateNewGroupTooltip);
            // The voicemail upload and download commands are non-generic, so their delegates take
            // only command data. Both sit under XPEmptyContext, and both predicates always return
            // true.
            UploadVoicemailFileCommand = new ATCommand(ATCommandId.UploadVoicemailFileCommand, null,
                (c) => { return true; },
                (c) => { return true; }, null,
                (c) => Properties.Resource.ConfigurationVoicemail_OwnNameRecorderUploadBtn, (c) => Properties.Resource.ConfigurationVoicemail_OwnNameRecorderUploadBtn);
            DownloadVoicemailFileCommand = new ATCommand(ATCommandId.DownloadVoicemailFileCommand, null,
                (c) => { return true; },
                (c) => { return true; }, null,
                (c) => Properties.Resource.ConfigurationVoicemail_OwnNameRecorderDownloadBtn, (c) => Properties.Resource.ConfigurationVoicemail_OwnNameRecorderDownloadBtn);
            // Executing completes at once with true and does nothing else. The entry is shown only
            // when the conversation can dial digits.
            OpenDialPadCommand = new ATCommand<XPConversation>(ATCommandId.OpenDialPad, (c, d) => Task.FromResult(true),
                (c, d) => true,
                (c, d) => c.CanDialDigits(),
                null,
                (c, d) => Properties.Resource.Principal_ConversationOpenDialPad,
                (c, d) => Properties.Resource.Principal_ConversationOpenDialPadTooltip);
            // Always enabled, but shown only for speech conversations.
            ConversationCopyCallNumberCommand = new ATCommand<XPConversation>(ATCommandId.ConversationCopyCallNumber, (c, d) => ExecuteConversationCopyCallNumber(c, d),
                (c, d) => true,
                (c, d) => c.IsSpeechConversation(),
                null,
                (c, d) => Properties.Resource.Principal_ConversationCopyCallNumber,
                (c, d) => Properties.Resource.Principal_ConversationCopyCallNumberToolTip);
            // Always enabled; visibility comes from IsVisibleConversationSubmitToDatev.
            ConversationSubmitToDatevCommand = new ATCommand<XPConversation>(ATCommandId.ConversationSubmitToDatev, (c, d) => ExecuteConversationSubmitToDatev(c, d),
                (c, d) => true,
                (c, d) => IsVisibleConversationSubmitToDatev(c, d),
                null,
                (c, d) => Properties.Resource.Journal_SubmitToDatev,
                (c, d) => Properties.Resource.Journal_SubmitToDatev);
            // Always enabled and visible, with no execute delegate passed.
            MainWindowDropDownCommand = new ATCommand(ATCommandId.MainWindowDropDown, null,
                (data) => { return true; },
                (data) => { return true; }, null,
                (data) => Properties.Resource.Principal_DropDown,
                (data) => Properties.Resource.Principal_DropDownTooltip
            );
            // Visibility depends on IsVideoTutorialVisible, which takes no arguments. Label and
            // tooltip are a fixed literal rather than a resource.
            VideoTutorialsCommand = new ATCommand(ATCommandId.VideoTutorials, (data) => ExecuteVideoTutorials(data),
                (data) => { return true; },
                (data) => IsVideoTutorialVisible(), null,
                (data) => "Video-Tutorials",
                (data) => "Video-Tutorials"
            );
            // Same shape as the video tutorials entry, but using resource texts and
            // IsFeedbackVisible.
            FeedbackCommand = new ATCommand(ATCommandId.Feedback, (data) => ExecuteFeedback(data),
                (data) => { return true; },
                (data) => IsFeedbackVisible(), null,
                (data) => Properties.Resource.Principal_Feedback,
                (data) => Properties.Resource.Principal_Feedback
            );
            // Help exists twice under one id: this non-generic command for the empty context, and
            // the string-typed one below.
            HelpCommand = new ATCommand(ATCommandId.Help, (data) => ExecuteHelp(data),
                (data) => { return true; },
                (data) => { return true; }, null,
                (data) => Properties.Resource.Principal_Help,
                (data) => Properties.Resource.Principal_HelpTooltip
            );
            // String-context Help passes the string on to ExecuteHelpString; its predicates always
            // return true.
            HelpStringCommand = new ATCommand<string>(ATCommandId.Help, (str, data) => ExecuteHelpString(str, data),
                (s, data) => { return true; },
                (s, data) => { return true; }, null,
                (s, data) => Properties.Resource.Principal_Help,
                (s, data) => Properties.Resource.Principal_HelpTooltip
            );

            // Only a label selector is supplied, with no tooltip argument.
            ApplicationCloseCommand = new ATCommand(ATCommandId.ApplicationClose, (data) => ExecuteApplicationClose(data),
                (data) => { return true; },
                (data) => { return true; }, null,
                (data) => Properties.Resource.Principal_ApplicationClose
            );
            UserConfigurationCommand = new ATCommand(ATCommandId.UserConfiguration, (data) => ExecuteUserConfiguration(data),
                (data) => { return true; },
                (data) => { return true; }, null,
                (data) => Properties.Resource.Principal_OpenConfiguration,
                (data) => Properties.Resource.Principal_ConfigurationOpenTooltip
            );
            // IsVisibleUmSendSms is called with null for both contact and data, so availability is
            // judged with no contact context. The same result drives both enabled and visible.
            NewSmsCommand = new ATCommand(ATCommandId.NewEmptySms, (data) => ExecuteNewSms(data),
                (data) => { return IsVisibleUmSendSms(null, null); },
                (data) => { return IsVisibleUmSendSms(null, null); }, null,
                (data) => Properties.Resource.Principal_ContactsSendSms,
                (data) => Properties.Resource.Principal_ContactsSendSms
            );
            // Fax counterpart of the empty SMS command, checked the same way through
            // IsVisibleUmSendFax with null arguments.
            NewFaxCommand = new ATCommand(ATCommandId.NewEmptyFax, (data) => ExecuteNewFax(data),
                (data) => { return IsVisibleUmSendFax(null, null); },
                (data) => { return IsVisibleUmSendFax(null, null); }, null,
                (data) => Properties.Resource.Principal_ContactsSendFax,
                (data) => Properties.Resource.Principal_ContactsSendFax
            );
            // Enabled and visible together only for users for whom IsUserAnalyticsTeamleader
            // holds.
            OpenAnalyticsWebsiteCommand = new ATCommand(ATCommandId.OpenAnalyticsWebsite, (data) => ExecuteOpenAnalyticsWebsite(data),
                (data) => { return IsUserAnalyticsTeamleader(); },
                (data) => { return IsUserAnalyticsTeamleader(); }, null,
                (data) => Properties.Resource.Principal_OpenAnalyticsWebsite,
                (data) => Properties.Resource.Principal_OpenAnalyticsWebsite
            );
            // Enabled and visible together only when IsUserAllowedToStartTeamPanel holds.
            StartTeamPanelCommand = new ATCommand(ATCommandId.StartTeamPanel, (data) => ExecuteStartTeamPanel(data),
                (data) => { return IsUserAllowedToStartTeamPanel(); },
                (data) => { return IsUserAllowedToStartTeamPanel(); }, null,
                (data) => Properties.Resource.Principal_StartTeamPanel,
                (data) => Properties.Resource.Principal_StartTeamPanel
            );
            // One method decides both enabled and visible, and one method supplies both label and
            // tooltip, so the two always agree.
            ContactDblClickSendCommand = new ATCommand<XPContact>(ATCommandId.ContactDblClickSend, 
                ExecuteContactDblClickSend, 
                ContactDblClickSendCommandCanExecute,
                ContactDblClickSendCommandCanExecute, 
                null,
                ContactDblClickSendCommandText,
                ContactDblClickSendCommandText,
                null,
                ATCommand.Feature.Empty
                );
            // The meeting commands split their conditions. Visibility needs meetings enabled in
            // the collaboration template; a missing configuration or template counts as disabled,
            // because null == true is false. Being enabled additionally needs at least one CTI line
            // among the telephony devices. So the entry can show but stay disabled when no CTI line
            // is attached.
            CreateOutlookMeetingCommand = new ATCommand(ATCommandId.CreateOutlookMeeting, (data) => ExecuteCreateOutlookMeeting(data), (data) =>
            {
                // Any stops at the first CTI device. With no CTI device, the Outlook check is
                // never run and the entry stays disabled.
                if (App.Telephony.Devices.Any(x => x.Type == XPDeviceType.CTI) && CanShowExecuteCreateOutlookMeeting(EnDefaultMailClient.Outlook))
                {
                    return true;
                }
                return false;
            },
            (data) =>
            {
                // The Outlook show-check runs before the configuration lookup; ?. with == true
                // treats a missing configuration or template as not enabled.
                if (CanShowExecuteCreateOutlookMeeting(EnDefaultMailClient.Outlook) && App.Configuration?.CollaborationTemplate?.MeetingEnabled == true)
                {
                    return true;
                }
                return false;
            },
            null,
            (data) => Properties.Resource.Principal_CreateOutlookMeeting,
            (data) => Properties.Resource.Principal_CreateOutlookMeeting
            );
            // Same shape as Outlook, except that the show-check takes no mail client argument.
            CreateOffice365MeetingCommand = new ATCommand(ATCommandId.CreateOffice365Meeting, (data) => ExecuteCreateOffice365Meeting(data), (data) =>
            {
                if (App.Telephony.Devices.Any(x => x.Type == XPDeviceType.CTI) && CanShowExecuteCreateOffice365Meeting())
                    return true;
                return false;
            },
            (data) =>
            {
                // Visibility again needs MeetingEnabled to be exactly true, not just non-null.
                if (CanShowExecuteCreateOffice365Meeting() && App.Configuration?.CollaborationTemplate?.MeetingEnabled == true)
                {
                    return true;
                }
                return false;
            },
            null,
            (data) => Properties.Resource.Principal_CreateOffice365Meeting,
            (data) => Properties.Resource.Principal_CreateOffice365Meeting
            );
            // Unlike Outlook and Office 365, both checks also require Notes to be the default
            // e-mail client. So with Notes not the default, the entry is hidden and disabled even
            // when CTI and meetings are available.
            CreateNotesMeetingCommand = new ATCommand(ATCommandId.CreateNotesMeeting, (data) => ExecuteCreateNotesMeeting(data), (data) =>
            {
                if (App.Telephony.Devices.Any(x => x.Type == XPDeviceType.CTI) && IsDefaultEmailClient(EnDefaultMailClient.Notes) && CanShowExecuteCreateNotesMeeting())
                    return true;
                return false;
            },
            (data) =>
            {
                // All three conditions must hold, evaluated left to right and stopping at the
                // first false one.
                if (CanShowExecuteCreateNotesMeeting() && IsDefaultEmailClient(EnDefaultMailClient.Notes) && App.Configuration?.CollaborationTemplate?.MeetingEnabled == true)
                {
                    return true;
                }
                return false;
            },
            null,
            (data) => Properties.Resource.Principal_CreateNotesMeeting,
            (data) => Properties.Resource.Principal_CreateNotesMeeting
            );
            // The journal copy-number and Datev commands supply no predicates, only texts.
            CopyCallNumberCommand = new ATCommand<XPJournalEntry>(ATCommandId.JournalCopyCallNumber, ExecuteCopyCallNumber, null, null, null,
                (a_group, a_data) => Properties.Resource.Journal_CopyCallNumber,
                (a_group, a_data) => Properties.Resource.Journal_CopyCallNumberToolTip);
            JournalSubmitEntryToDatevCommand = new ATCommand<XPJournalEntry>(ATCommandId.JournalSubmitEntryToDatev, ExecuteJournalSubmitEntryToDatev, null, null, null,
                (a_group, a_data) => Properties.Resource.Journal_SubmitEntryToDatev,
                (a_group, a_data) => Properties.Resource.Journal_SubmitEntryToDatevToolTip);
            // Fax drop-down for a contact; visibility uses the same IsVisibleUmSendFax check as
            // the single fax command.
            UmSendFaxDropDown = new ATCommand<XPContact>(ATCommandId.UmSendFaxDropDown, ExecuteOpenFaxDropDown, null,
                (a_contact, a_data) => IsVisibleUmSendFax(a_contact, a_data), null,
                (a_group, a_data) => Properties.Resource.Um_SendFax, (a_group, a_data) => Properties.Resource.Um_SendFax);
            // The label is a pair of a text and a number, while the tooltip fills the number into
            // the resource's {0} placeholder. Both take the number from the command data through
            // GetNumber, not from the contact. For example, if GetNumber returns "100", the
            // tooltip is the resource text with {0} replaced by "100".
            UmSendSmsCommand = new ATCommand<XPContact>(ATCommandId.UmSendSms, ExecuteSendSmsAsync,
                CanExecuteSendSms,
                IsVisibleUmSendSms, null,
                (a_c, a_d) => new Tuple<string, string>(Properties.Resource.Um_SendSmsTo, GetNumber(a_d)),
                (a_c, a_d) => string.Format(Properties.Resource.Um_SendSms_ToolTip, GetNumber(a_d)));

            // Mirrors the SMS command with the fax resources, the fax enabled check and
            // IsVisibleUmSendFax.
            UmSendFaxCommand = new ATCommand<XPContact>(ATCommandId.UmSendFax, ExecuteSendFaxAsync,
                CanExecuteSendFax,
                IsVisibleUmSendFax, null,
                (a_c, a_d) => new Tuple<string, string>(Properties.Resource.Um_SendFaxTo, GetNumber(a_d)),
                (a_c, a_d) => string.Format(Properties.Resource.Um_SendFax_ToolTip, GetNumber(a_d)));
            // Fax viewer and voicemail commands on journal entries supply no predicates.
            OpenFaxViewerCommand = new ATCommand<XPJournalEntry>(ATCommandId.JournalOpenFaxViewer, ExecuteOpenFax, null, null, null,
                (a_c, a_d) => Properties.Resource.Um_OpenFax, (a_c, a_d) => Properties.Resource.Um_OpenFax_ToolTip);
            OpenVoiceMailCommand = new ATCommand<XPJournalEntry>(ATCommandId.JournalOpenVoiceMail, ExecuteOpenVoiceMail, null, null, null,
                (a_c, a_d) => Properties.Resource.Um_OpenVoicemail, (a_c, a_d) => Properties.Resource.Um_OpenVoicemail_ToolTip);
            // The two toast answer commands give only a label, no tooltip, and are marked with
            // Feature.Toast.
            JournalAnswerToastVoiceMailCommand = new ATCommand<XPJournalToast>(ATCommandId.JournalAnswerToastVoiceMail, ExecuteOpenVoiceMailByToast, null, null, null,
                (a_c, a_d) => Properties.Resource.JournalToast_Show, null, null, ATCommand.Feature.Toast);

            JournalAnswerToastFaxCommand = new ATCommand<XPJournalToast>(ATCommandId.JournalAnswerToastFax, ExecuteOpenFaxByToast, null, null, null,
                (a_c, a_d) => Properties.Resource.JournalToast_Show, null, null, ATCommand.Feature.Toast);

            // The image clipboard commands give only an enabled check and a label, marked
            // Feature.TextBoxContextMenu.
            CutImageCommand = new ATCommand(ATCommandId.CutImage, (d) => ExecuteCutImage(d),
                (d) => { return CanExecuteCutImage(d); }, null, null,
                (d) => Properties.Resource.TextBoxContextMenu_Cut, null, null, ATCommand.Feature.TextBoxContextMenu);
            CopyImageCommand = new ATCommand(ATCommandId.CopyImage, (d) => ExecuteCopyImage(d),
                (d) => { return CanExecuteCopyImage(d); }, null, null,
                (d) => Properties.Resource.TextBoxContextMenu_Copy, null, null, ATCommand.Feature.TextBoxContextMenu);
            PasteImageCommand = new ATCommand(ATCommandId.PasteImage, (d) => ExecutePasteImage(d),
                (d) => { return CanExecutePasteImage(d); }, null, null,
                (d) => Properties.Resource.TextBoxContextMenu_Paste, null, null, ATCommand.Feature.TextBoxContextMenu);
            DeleteImageCommand = new ATCommand(ATCommandId.DeleteImage, (d) => ExecuteDeleteImage(d),
                (d) => { return CanExecuteDeleteImage(d); }, null, null,
                (d) => Properties.Resource.TextBoxContextMenu_Delete, null, null, ATCommand.Feature.TextBoxContextMenu);

            // Unlike Cut, Copy and Paste, Undo reuses its enabled check for visibility as well.
            UndoCommand = new ATCommand(ATCommandId.Undo, (d) => ExecuteUndo(d),
                (d) => { return CanExecuteUndo(d); }, (d) => { return CanExecuteUndo(d); }, null,
                (d) => Properties.Resource.TextBoxContextMenu_Undo, null, null, ATCommand.Feature.TextBoxContextMenu);

            CutCommand = new ATCommand(ATCommandId.Cut, (d) => ExecuteCut(d),
                (d) => { return CanExecuteCut(d); }, null, null,
                (d) => Properties.Resource.TextBoxContextMenu_Cut, null, null, ATCommand.Feature.TextBoxContextMenu);
            CopyCommand = new ATCommand(ATCommandId.Copy, (d) => ExecuteCopy(d),
                (d) => { return CanExecuteCopy(d); }, null, null,
                (d) => Properties.Resource.TextBoxContextMenu_Copy, null, null, ATCommand.Feature.TextBoxContextMenu);
            PasteCommand = new ATCommand(ATCommandId.Paste, (d) => ExecutePaste(d),
                (d) => { return CanExecutePaste(d); }, null, null,
                (d) => Properties.Resource.TextBoxContextMenu_Paste, null, null, ATCommand.Feature.TextBoxContextMenu);
            // Runs the same ExecutePaste as Paste; only its check, which also drives visibility,
            // and its label differ.
            PasteExecuteCommand = new ATCommand(ATCommandId.PasteExecute, (d) => ExecutePaste(d),
                (d) => { return CanExecutePasteExecute(d); }, (d) => { return CanExecutePasteExecute(d); }, null,
                (d) => Properties.Resource.TextBoxContextMenu_PasteExecute, null, null, ATCommand.Feature.TextBoxContextMenu);
            DeleteCommand = new ATCommand(ATCommandId.Delete, (d) => ExecuteDelete(d),
                (d) => { return CanExecuteDelete(d); }, null, null,
                (d) => Properties.Resource.TextBoxContextMenu_Delete, null, null, ATCommand.Feature.TextBoxContextMenu);
            // Select-all keeps the pattern of the text box commands: an enabled check and a label,
            // with no visibility check.
            SelectAllCommand = new ATCommand(ATCommandId.SelectAll, (d) => ExecuteSelectAll(d),
                (d) => { return CanExecuteSelectAll(d); }, null, null,
                (d) => Properties.Resource.TextBoxContextMenu_SelectAll, null, null, ATCommand.Feature.TextBoxContextMenu);

            // Enabled only while the server connection state is Connected, read at the moment of
            // each check. MasterViewModel.Instance is the same object that was assigned to App
            // above.
            FederationOpenContactRequestCommand = new ATCommand<XPFederationContactRequest>(
                ATCommandId.FederationOpenContactRequest,
                ExecuteOpenFederationRequest,
                (a_request, a_d) => MasterViewModel.Instance.Server.ConnectionState == ATConnectionState.Connected,
                null,
                null,
                (c, d) => Properties.Resource.FederationContactRequest_Open,
                (c, d) => Properties.Resource.FederationContactRequest_Open,
                null,
                ATCommand.Feature.Empty);
        }

#endregion

    }
}
