/*
 * Declares the CommandProvider class with every context type it serves as a command provider, plus
 * its shared static command instances and logger holder. It also implements joining a web meeting
 * from a conversation toast. The join closes the toast first and then asks the view layer to show
 * the meeting through the messenger.
 */
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
	/// <summary>
	/// Webmeeting 
	/// </summary>
	public partial class CommandProvider : IXPCommandProvider<XPContact>, IXPCommandProvider<XPJournalEntry>, IXPCommandProvider<XPCMember>,
		IXPCommandProvider<XPConversation>, IXPCommandProvider<Tuple<XPContact, string>>, IXPCommandProvider<string>,
		IXPCommandProvider<CLSGroup>, IXPCommandProvider<XPEmptyContext>, IXPCommandProvider<XPJournalToast>,
		IXPCommandProvider<XPFederationContactRequest>, IXPCommandProvider<Label>, IXPCommandProvider<XPCToast>,
		IXPCommandProvider<IEnumerable<XPContact>>, IDisposable
	{
        private static bool? _isDashboardEnabled;
        /// <summary>
        /// Static and readonly, so one MasterViewModel reference is shared by every
        /// CommandProvider. It is assigned only during static initialization, and it supplies the
        /// logger used by ExecuteJoinWebMeeting.
        /// </summary>
        private static readonly MasterViewModel App;
        /// <summary>
        /// The command fields are static readonly. Each command instance is therefore created once,
        /// in a static initializer or static constructor, and shared by all providers and toolbars.
        /// </summary>
        private static readonly ATCommand<XPContact> SetContactPresenceCommand;
        private static readonly ATCommand<Label> TeamPanelRenameLabelCommand;
        private static readonly ATCommand<Label> TeamPanelDeleteLabelCommand;
        private static readonly ATCommand<Label> TeamPanelAddLabelCommand;
        private static readonly ATCommand<CLSGroup> TeamPanelAddLabelMainCommand;
        private static readonly ATCommand<XPContact> m_cmdShowQueueDetails;
        private static readonly ATCommand<XPConversation> ChatShowCommand;
        private static readonly ATCommand<XPConversation> ChatHideCommand;
        private static readonly ATCommand<XPConversation> DashboardOpenCommand;
        private static readonly ATCommand<XPConversation> DashboardCloseCommand;
        private static readonly ATCommand<CLSGroup> OpenCreateGroupCommand;
        private static readonly ATCommand UploadVoicemailFileCommand;
        private static readonly ATCommand DownloadVoicemailFileCommand;
        private static readonly ATCommand<XPConversation> OpenDialPadCommand;
        private static readonly ATCommand<XPConversation> ConversationCopyCallNumberCommand;
        private static readonly ATCommand<XPConversation> ConversationSubmitToDatevCommand;
        private static readonly ATCommand MainWindowDropDownCommand;
        private static readonly ATCommand VideoTutorialsCommand;
        private static readonly ATCommand FeedbackCommand;
        private static readonly ATCommand HelpCommand;
        private static readonly ATCommand<string> HelpStringCommand;
        private static readonly ATCommand ApplicationCloseCommand;
        private static readonly ATCommand UserConfigurationCommand;
        private static readonly ATCommand NewSmsCommand;
        private static readonly ATCommand NewFaxCommand;
        private static readonly ATCommand OpenAnalyticsWebsiteCommand;
        private static readonly ATCommand StartTeamPanelCommand;
        private static readonly ATCommand<XPContact> ContactDblClickSendCommand;
        private static readonly ATCommand CreateOutlookMeetingCommand;
        private static readonly ATCommand CreateOffice365MeetingCommand;
        private static readonly ATCommand CreateNotesMeetingCommand;
        private static readonly ATCommand<XPJournalEntry> CopyCallNumberCommand;
        private static readonly ATCommand<XPJournalEntry> JournalSubmitEntryToDatevCommand;
        private static readonly ATCommand<XPContact> UmSendFaxDropDown;
        private static readonly ATCommand<XPContact> UmSendSmsCommand;
        private static readonly ATCommand<XPContact> UmSendFaxCommand;
        private static readonly ATCommand<XPJournalEntry> OpenFaxViewerCommand;
        private static readonly ATCommand<XPJournalEntry> OpenVoiceMailCommand;
        private static readonly ATCommand<XPJournalToast> JournalAnswerToastVoiceMailCommand;
        private static readonly ATCommand<XPJournalToast> JournalAnswerToastFaxCommand;
        private static readonly ATCommand CutImageCommand;
        private static readonly ATCommand CopyImageCommand;
        private static readonly ATCommand PasteImageCommand;
        private static readonly ATCommand DeleteImageCommand;
        /// <summary>
        /// Constant key string shared by the edit and image clipboard commands declared around it.
        /// </summary>
        private const string ContextMenuTarget = "ContextMenuTarget";
        private static readonly ATCommand UndoCommand;
        private static readonly ATCommand CutCommand;
        private static readonly ATCommand CopyCommand;
        private static readonly ATCommand PasteCommand;
        private static readonly ATCommand PasteExecuteCommand;
        private static readonly ATCommand DeleteCommand;
        private static readonly ATCommand SelectAllCommand;
        private static readonly ATCommand<XPFederationContactRequest> FederationOpenContactRequestCommand;

        #region Execute
        /// <summary>
        /// Joins the meeting attached to a toast's conversation. A toast without a conversation or
        /// meeting info is ignored without any message.
        /// </summary>
        private static async Task ExecuteJoinWebMeeting(XPCToast a_toast, IATCommandData a_data)
        {
            try
            {
                // The null-conditional check covers both a missing conversation and a conversation
                // without meeting info.
                if (a_toast.Conversation?.MeetingInfo != null)
                {
                    // The toast close is awaited before ShowMeetingMessage is sent, so the meeting
                    // view opens only after the toast has finished closing.
                    await a_toast.CloseAsync().ContinueWithThreadPool();
                    Messenger.Default.Send(new ShowMeetingMessage(a_toast.Conversation));
                }
            }
            catch (Exception exc)
            {
                // Failures from closing the toast or sending the message are logged as errors
                // here. The returned task still completes normally, so callers never see the
                // exception.
                App.Logger.ERROR(exc);
            }
        }
        #endregion
    }
}
