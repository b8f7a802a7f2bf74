/*
 * Each AddCommand overload takes a command id and one kind of context object, picks the matching
 * command and puts it on the given toolbar; an id an overload does not handle adds nothing. Some
 * cases add a command only when the context passes a check, such as not being temporary, not being
 * a group chat, having a certain communication type, or having the current user in a call center
 * queue. Other cases hand the decision to helper methods. Commands added with ATCommandMode.Main
 * go in the main mode, and the rest use the toolbar's default mode. For conversations, the
 * ChatShow and ContactCardOpen cases also register the conversation and its primary member as weak
 * sources on property observers.
 */
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.DesktopSharing;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
#pragma warning disable CA2007
namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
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
		#region AddCommand
		/// <summary>
		///     Adds multiple Commands
		/// </summary>
		public void AddCommand(ATCommandId a_commandId, Label a_context, IXPCommandToolbar a_toolbar)
		{
			// For label contexts, delete uses the toolbar's default mode while rename and add use
			// Main mode; the add command here differs from the one the CLSGroup overload uses for
			// the same id.
			switch(a_commandId)
			{
				case ATCommandId.TeamPanelLabelDelete:
					a_toolbar.AddCommand(TeamPanelDeleteLabelCommand, a_context);
					break;
				case ATCommandId.TeamPanelLabelRename:
					a_toolbar.AddCommand(TeamPanelRenameLabelCommand, a_context, ATCommandMode.Main);
					break;
				case ATCommandId.TeamPanelLabelAdd:
					a_toolbar.AddCommand(TeamPanelAddLabelCommand, a_context, ATCommandMode.Main);
					break;
			}
		}

		/// <inheritdoc />
		public void AddCommand(ATCommandId a_commandId, XPFederationContactRequest a_context, IXPCommandToolbar a_toolbar)
		{
			// Federation contact requests support only one id, and any other id leaves the toolbar
			// unchanged.
			if(a_commandId == ATCommandId.FederationOpenContactRequest)
			{
				a_toolbar.AddCommand(FederationOpenContactRequestCommand, a_context, ATCommandMode.Main);
			}
		}

		/// <summary>
		///     Adds multiple Commands
		/// </summary>
		/// <param name="a_commandId"></param>
		/// <param name="a_context"></param>
		/// <param name="a_toolbar"></param>
		public void AddCommand(ATCommandId a_commandId, XPContact a_context, IXPCommandToolbar a_toolbar)
		{
			switch(a_commandId)
			{
				case ATCommandId.SetContactPresence:
					// AddContextObserver is called on the entry returned by the toolbar and is
					// passed XPContact.PresenceFlagsProperty, tying this entry to that presence
					// property of the contact.
					a_toolbar.AddCommand(SetContactPresenceCommand, a_context, ATCommandMode.Main).AddContextObserver(XPContact.PresenceFlagsProperty);
					break;
				case ATCommandId.ContactCardOpen:
				{
					if(!a_context.IsTemporary()) //do not show command in case of conversation created by external integration API
					{
						a_toolbar.AddCommand(OpenContactCardWithXPContactCommand, a_context, ATCommandMode.Main);
					}

					break;
				}
				// The fax and SMS ids are handed to helper methods with the contact and toolbar,
				// and those helpers decide what gets added.
				case ATCommandId.UmSendFax:
					AddUmSendFaxCommand(a_context, a_toolbar);
					break;
				case ATCommandId.UmSendSms:
					AddUmSendSmsCommand(a_context, a_toolbar);
					break;
				case ATCommandId.UmSendFaxDropDown:
					AddUmSendFaxDropDownCommand(a_context, a_toolbar);
					break;
				case ATCommandId.UmSendFaxDropDownSet:
					AddUmSendFaxDropDownCommandSet(a_context, a_toolbar);
					break;
				// This is the same helper name the journal overload uses, with the toolbar passed
				// first and the contact second.
				case ATCommandId.SendContactAsVcf:
					AddSendContactAsVcfCommandIfPossible(a_toolbar, a_context);
					break;
				case ATCommandId.ContactDblClickSend:
					a_toolbar.AddCommand(ContactDblClickSendCommand, a_context);
					break;
				case ATCommandId.CallCenterQueueDetailsOpen:
				// to check if cc function is enabled look if callcenter container has user
				{
					// Each null-conditional link makes the result null when the queue, container
					// or user list is missing, and FirstOrDefault returns null when no user has
					// IsSelf set, so any of these cases skips the command.
					var a_member = a_context.CallCenterInfo?.Queue?.Container?.User?.FirstOrDefault(a_x => a_x.IsSelf);
					if(a_member != null)
					{
						a_toolbar.AddCommand(m_cmdShowQueueDetails, a_context);
					}

					break;
				}
			}
		}

		/// <summary>
		///     Adds multiple Commands
		/// </summary>
		/// <param name="a_commandId"></param>
		/// <param name="a_context"></param>
		/// <param name="a_toolbar"></param>
		public void AddCommand(ATCommandId a_commandId, CLSGroup a_context, IXPCommandToolbar a_toolbar)
		{
			switch(a_commandId)
			{
				// colleagues
				case ATCommandId.OpenCreateGroup:
					// Both group ids add their command in Main mode.
					a_toolbar.AddCommand(OpenCreateGroupCommand, a_context, ATCommandMode.Main);
					break;
				// team view main menue
				case ATCommandId.TeamPanelLabelAdd:
					// The same TeamPanelLabelAdd id maps to TeamPanelAddLabelMainCommand for
					// groups, not the command used for label contexts.
					a_toolbar.AddCommand(TeamPanelAddLabelMainCommand, a_context, ATCommandMode.Main);
					break;
			}
		}

		/// <summary>
		///     Adds multiple Commands
		/// </summary>
		public void AddCommand(ATCommandId a_commandId, XPJournalEntry a_context, IXPCommandToolbar a_toolbar)
		{
			switch(a_commandId)
			{
				case ATCommandId.ContactCardOpen:
				{
					//"aller" anrufenden ist es evtl. gar kein Partner
					bool groupChat = a_context.BaseEntry.ComState.IsGroupChat();
					// A partner counts only when the URI is non-null and also reports IsValid.
					bool partner = (a_context.BaseEntry.PartnerComIdUri != null) && a_context.BaseEntry.PartnerComIdUri.IsValid;
					// Fax, SMS and voicemail entries qualify even when they have no valid partner
					// URI.
					bool selfClient = (a_context.BaseEntry.ComState.GetComType() == ATComType.Fax) || (a_context.BaseEntry.ComState.GetComType() == ATComType.Sms) || (a_context.BaseEntry.ComState.GetComType() == ATComType.VoiceMail);
					// Group chats are excluded first. For example, a fax entry with a null partner
					// URI that is not a group chat gets the command, while a group chat with a
					// valid partner does not.
					if(!groupChat && (partner || selfClient))
					{
						a_toolbar.AddCommand(OpenContactCardWithXPJournalEntryCommand, a_context, ATCommandMode.Main);
					}

					break;
				}
				// These journal ids go to helpers that take the toolbar first and do their own
				// checks.
				case ATCommandId.JournalOpenFaxViewer:
					AddOpenFaxCommandIfPossible(a_toolbar, a_context);
					break;
				case ATCommandId.JournalOpenVoiceMail:
					AddOpenVoiceMailCommandIfPossible(a_toolbar, a_context);
					break;
				case ATCommandId.JournalCreateContact:
					AddCreateContactCommandIfPossible(a_toolbar, a_context);
					break;
				case ATCommandId.SendContactAsVcf:
					AddSendContactAsVcfCommandIfPossible(a_toolbar, a_context);
					break;
				case ATCommandId.JournalCopyCallNumber:
					AddCopyCallNumberIfPossible(a_toolbar, a_context);
					break;
				case ATCommandId.JournalSubmitEntryToDatev:
					// Submitting to Datev is offered only for phone entries; for fax, SMS and
					// other types the helper is not called at all.
					if(a_context.BaseEntry.ComState.GetComType() == ATComType.Phone)
					{
						AddJournalSubmitEntryToDatevIfPossible(a_toolbar, a_context);
					}

					break;
			}
		}

		/// <summary>
		///     Adds multiple Commands
		/// </summary>
		/// <param name="a_commandId"></param>
		/// <param name="a_context"></param>
		/// <param name="a_toolbar"></param>
		public void AddCommand(ATCommandId a_commandId, XPJournalToast a_context, IXPCommandToolbar a_toolbar)
		{
			// Both toast ids check the communication type of the wrapped journal entry, so a
			// voicemail toast never gets the fax command and a fax toast never gets the voicemail
			// command.
			switch(a_commandId)
			{
				case ATCommandId.JournalAnswerToastVoiceMail:
					// add command to play a voicemail
					if(a_context.JournalEntry.BaseEntry.ComState.GetComType() == ATComType.VoiceMail)
					{
						a_toolbar.AddCommand(JournalAnswerToastVoiceMailCommand, a_context);
					}

					break;
				case ATCommandId.JournalAnswerToastFax:
					// add command to open a fax
					if(a_context.JournalEntry.BaseEntry.ComState.GetComType() == ATComType.Fax)
					{
						a_toolbar.AddCommand(JournalAnswerToastFaxCommand, a_context);
					}

					break;
			}
		}

		/// <summary>
		///     Adds multiple Commands
		/// </summary>
		/// <param name="a_commandId"></param>
		/// <param name="a_context"></param>
		/// <param name="a_toolbar"></param>
		public void AddCommand(ATCommandId a_commandId, XPCMember a_context, IXPCommandToolbar a_toolbar)
		{
			// ContactCardOpen is the only id handled for conversation members.
			switch(a_commandId)
			{
				case ATCommandId.ContactCardOpen:
					a_toolbar.AddCommand(OpenContactCardWithXPCMemberCommand, a_context, ATCommandMode.Main);
					break;
			}
		}

		/// <summary>
		///     Adds multiple Commands
		/// </summary>
		/// <param name="a_commandId"></param>
		/// <param name="a_context"></param>
		/// <param name="a_toolbar"></param>
		public void AddCommand(ATCommandId a_commandId, XPConversation a_context, IXPCommandToolbar a_toolbar)
		{
			switch(a_commandId)
			{
				case ATCommandId.ChatShow:
					a_toolbar.AddCommand(ChatShowCommand, a_context);
					// Besides adding the command, the conversation and its primary member are
					// registered with PropertyObserverForChatShow using weak source references;
					// ChatHide registers nothing.
					PropertyObserverForChatShow.TryAddSource(a_context, ATPropertyObserver.SourceReference.Weak);
					PropertyObserverForChatShow.TryAddSource(a_context.PrimaryMember, ATPropertyObserver.SourceReference.Weak);
					break;
				case ATCommandId.ChatHide:
					a_toolbar.AddCommand(ChatHideCommand, a_context);
					break;
				case ATCommandId.ContactCardOpen:
					a_toolbar.AddCommand(OpenContactCardWithXPConversationCommand, a_context, ATCommandMode.Main);
					// The contact card case registers the same two objects on PropertyObserver, a
					// different observer from the one ChatShow uses.
					PropertyObserver.TryAddSource(a_context, ATPropertyObserver.SourceReference.Weak);
					PropertyObserver.TryAddSource(a_context.PrimaryMember, ATPropertyObserver.SourceReference.Weak);
					break;
				case ATCommandId.DashboardOpen:
					a_toolbar.AddCommand(DashboardOpenCommand, a_context);
					break;
				case ATCommandId.DashboardClose:
					a_toolbar.AddCommand(DashboardCloseCommand, a_context);
					break;
				case ATCommandId.OpenDialPad:
					// Of the conversation commands, only the dial pad and the contact card are
					// added in Main mode.
					a_toolbar.AddCommand(OpenDialPadCommand, a_context, ATCommandMode.Main);
					break;
				case ATCommandId.ConversationCopyCallNumber:
					a_toolbar.AddCommand(ConversationCopyCallNumberCommand, a_context);
					break;
				case ATCommandId.ConversationSubmitToDatev:
					a_toolbar.AddCommand(ConversationSubmitToDatevCommand, a_context);
					break;
			}
		}

		/// <summary>
		///     Adds multiple Commands
		/// </summary>
		/// <param name="a_commandId"></param>
		/// <param name="a_context"></param>
		/// <param name="a_toolbar"></param>
		public void AddCommand(ATCommandId a_commandId, Tuple<XPContact, string> a_context, IXPCommandToolbar a_toolbar)
		{
			switch(a_commandId)
			{
				// Only the fax id is handled for a contact paired with a string, and it is passed
				// to the AddUmSendFaxCommand overload that takes the tuple.
				case ATCommandId.UmSendFax:
					AddUmSendFaxCommand(a_context, a_toolbar);
					break;
			}
		}

		/// <summary>
		/// A plain string context supports only Help, and the string is passed to the help command
		/// as its context.
		/// </summary>
		public void AddCommand(ATCommandId a_commandId, string a_context, IXPCommandToolbar a_toolbar)
		{
			if(a_commandId == ATCommandId.Help)
			{
				a_toolbar.AddCommand(HelpStringCommand, a_context);
			}
		}
		#endregion
	}
}
