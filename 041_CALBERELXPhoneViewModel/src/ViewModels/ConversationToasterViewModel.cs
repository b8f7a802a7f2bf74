/*
 * Drives a toast window for an incoming conversation, whether a call, chat, desktop sharing or
 * conference. InitializeViewModel stores the view and the toast, subscribes to the conversation's
 * shared view-state selection event, builds the toast command toolbar, and derives the window
 * title and display flags from the media type. An observer on the chat message collection's count
 * keeps the shown last message current. Sending a quick reply, accepting a chat, creating a topic
 * or dialing sets Executed and starts a two-second timer whose tick closes the view. Cleanup
 * unhooks the timer and event, disposes the toolbar and observer, and marks the instance disposed
 * so the guarded setters and toolbar callbacks stop acting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.ViewControllerMessages;


namespace CALBEREL.XPhone.ViewModel.ViewModels
{
	public sealed class ConversationToasterViewModel : ViewModel
	{
		#region members
		/// <summary>
		/// View handed in by InitializeViewModel. The timer tick closes it, and Cleanup drops the
		/// reference.
		/// </summary>
		private IToastView m_toastView;

		/// <summary>
		/// Shared per-conversation state whose selection event this instance subscribes to. It is
		/// kept so the same instance can be unsubscribed in SetToast and Cleanup.
		/// </summary>
		private Classes.ConversationViewState m_conversationViewState;

		private IReadOnlyList<XPCommand> m_mediaToolbarCommands;

		private XPCommandToolbar<XPCToast> m_toolbar;

		private string m_lastChatMessage;

		private string m_windowTitle;
		private bool m_canRespondToIncomingChat;
		private bool m_isCti;
		private bool m_isChat;
		private bool m_isDesktopSharing;
		private bool m_isConference;
		private bool m_canShowDashboard;
		private bool m_isSoftphoneDeviceActive;
		private string m_softphoneDeviceName;

		/// <summary>
		/// Starts true and keeps that value until InitializeViewModel computes it from the toast's
		/// media.
		/// </summary>
		private bool m_isCallMadeThroughSecondaryDevice = true;
		private string m_message;
		private bool m_isAttachmentMessage;

		/// <summary>
		/// Stored in the toolbar data under "DataAddNewChatMessageHandler". When invoked, it
		/// records the given text as the conversation's auto-respond chat message in the shared
		/// ConversationViewState.
		/// </summary>
		private Action<XPConversation, string> m_actionChatMessage = (a_conversation, a_msg) =>
			{
				Classes.ConversationViewState.GetOrAdd(a_conversation).AutoRespondChatMessage = a_msg;
			};

		private ICommand m_sendChatMessageCommand;
		private ICommand m_takeNoticeCommand;
		private ICommand m_closeToasterCommand;
		private ICommand m_acceptChatCommandCommand;

		/// <summary>
		/// Captures the synchronization context that is current when the view model is constructed.
		/// The count handler registered in the constructor reacts to whatever source
		/// AddOrReplaceSource later supplies.
		/// </summary>
		private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create
		(
				ATPropertyObserver.SourceReference.Default,
				SynchronizationContext.Current
		);

		/// <summary>
		/// Runs once after StartTimer. OnTick stops it and removes its handler, so the toast closes
		/// two seconds after an action.
		/// </summary>
		private readonly DispatcherTimer m_dispatcherTimer = new DispatcherTimer();

		private bool m_isDisposed;
		#endregion

		#region constructor/-destructor

		public ConversationToasterViewModel()
		{
			// In design mode nothing is wired, so there is no timer handler and no observer
			// handler.
			if (IsInDesignModeStatic)
				return;

			m_dispatcherTimer.Tick += OnTick;
			m_dispatcherTimer.Interval = TimeSpan.FromSeconds(2);

			// Any change in the observed collection's Count re-reads the last message from the
			// toast's current chat session, not from the collection passed to the handler.
			m_observer.RegisterHandler<ATReadOnlyObservableCollection<XPChatMessage>>
			(
				ATReadOnlyObservableCollection<XPChatMessage>.CountProperty,
				(a_messages, a_args) => UpdateLastMessage(Toaster.Media.GetSource<XPChatSession>())
			);

			ConversationToasterViewModel.Logger.TRACE("ConversationToasterViewModel constructed");
		}

		#endregion

		#region properties

		/// <summary>
		/// Like the other backing-field properties here, the setter returns without notifying when
		/// the value is unchanged or after Cleanup has run.
		/// </summary>
		public bool IsSoftphoneDeviceActive
		{
			get => m_isSoftphoneDeviceActive;
			private set
			{
				if (m_isSoftphoneDeviceActive == value || m_isDisposed)
					return;
				m_isSoftphoneDeviceActive = value;
				this.RaisePropertyChanged(() => IsSoftphoneDeviceActive);
			}
		}

		public string SoftphoneDeviceName
		{
			get => m_softphoneDeviceName;
			private set
			{
				if (m_softphoneDeviceName == value || m_isDisposed)
					return;
				m_softphoneDeviceName = value;
				this.RaisePropertyChanged(() => SoftphoneDeviceName);
			}
		}

		/// <summary>
		/// Set once an action has been taken (send, accept, topic, dial or close). It blocks
		/// repeated sends and stops OnToastBeforeExecute from saving the typed text as unsent. Only
		/// a failed send resets it.
		/// </summary>
		public bool Executed
		{
			get;
			private set;
		}

		public XPCToast Toaster
		{
			get => m_toaster;
			private set
			{
				if (Equals(m_toaster, value) || m_isDisposed)
					return;
				m_toaster = value;
				this.RaisePropertyChanged(() => Toaster);
			}
		}
		private XPCToast m_toaster;

		public bool IsCTI
		{
			get => m_isCti;
			private set
			{
				if (m_isCti == value || m_isDisposed)
					return;
				m_isCti = value;
				this.RaisePropertyChanged(() => IsCTI);
			}
		}

		public bool IsChat
		{
			get => m_isChat;
			private set
			{
				if (m_isChat == value || m_isDisposed)
					return;
				m_isChat = value;
				this.RaisePropertyChanged(() => IsChat);
			}
		}

		public bool IsDesktopSharing
		{
			get => m_isDesktopSharing;
			private set
			{
				if (m_isDesktopSharing == value || m_isDisposed)
					return;
				m_isDesktopSharing = value;
				this.RaisePropertyChanged(() => IsDesktopSharing);
			}
		}

		public bool IsConference
		{
			get => m_isConference;
			private set
			{
				if (m_isConference == value || m_isDisposed)
					return;
				m_isConference = value;
				this.RaisePropertyChanged(() => IsConference);
			}
		}

		public bool CanShowDashboard
		{
			get => m_canShowDashboard;
			private set
			{
				if (m_canShowDashboard == value || m_isDisposed)
					return;
				m_canShowDashboard = value;
				this.RaisePropertyChanged(() => CanShowDashboard);
			}
		}

		public string WindowTitle
		{
			get => m_windowTitle;
			private set
			{
				if (m_windowTitle == value || m_isDisposed)
					return;
				m_windowTitle = value;
				this.RaisePropertyChanged(() => WindowTitle);
			}
		}

		public bool CanRespondToIncomingChat
		{
			get => m_canRespondToIncomingChat;
			private set
			{
				if (m_canRespondToIncomingChat == value || m_isDisposed)
					return;
				m_canRespondToIncomingChat = value;
				this.RaisePropertyChanged(() => CanRespondToIncomingChat);
			}
		}

		/// <summary>
		/// Quick-reply text typed in the toast. The setter is public so the view can bind to it.
		/// </summary>
		public string Message
		{
			get => m_message;
			set
			{
				if (m_message == value || m_isDisposed)
					return;
				m_message = value;
				this.RaisePropertyChanged(() => Message);
			}
		}

		public IReadOnlyList<XPCommand> MediaToolbarCommands
		{
			get => m_mediaToolbarCommands;
			private set
			{
				if (Equals(m_mediaToolbarCommands, value) || m_isDisposed)
					return;
				m_mediaToolbarCommands = value;
				this.RaisePropertyChanged(() => MediaToolbarCommands);
			}
		}

		public bool IsCallMadeThroughSecondaryDevice
		{
			get => m_isCallMadeThroughSecondaryDevice;
			internal set
			{
				if (m_isCallMadeThroughSecondaryDevice == value || m_isDisposed)
					return;
				m_isCallMadeThroughSecondaryDevice = value;
				this.RaisePropertyChanged(() => IsCallMadeThroughSecondaryDevice);
			}
		}

		public string LastChatMessage
		{
			get => m_lastChatMessage;
			private set
			{
				if (m_lastChatMessage == value || m_isDisposed)
					return;
				m_lastChatMessage = value;
				this.RaisePropertyChanged(() => LastChatMessage);
			}
		}

		/// <summary>
		/// Set after notice has been taken on the conversation, so notice is taken at most once.
		/// CloseToasterAsync resets it.
		/// </summary>
		public bool TookNotice
		{
			get;
			private set;
		}

		public bool IsAttachmentMessage
		{
			get => m_isAttachmentMessage;
			set
			{
				if (m_isAttachmentMessage == value || m_isDisposed)
					return;
				m_isAttachmentMessage = value;
				this.RaisePropertyChanged(() => IsAttachmentMessage);
			}
		}

		#endregion

		#region commands

		public ICommand SendChatMessageCommand
		{
			get
			{
				// Each command is created on first access and cached in its field, and Cleanup
				// clears most of these fields.
				return m_sendChatMessageCommand ?? (m_sendChatMessageCommand = new RelayCommand(SendChatMessageAsync));
			}
		}

		public ICommand TakeNoticeCommand
		{
			get
			{
				return m_takeNoticeCommand ?? (m_takeNoticeCommand = new RelayCommand(TakeNotice));
			}
		}

		public ICommand CloseToasterCommand
		{
			get
			{
				// The window is the command parameter so that CloseToasterAsync can close it.
				return m_closeToasterCommand ?? (m_closeToasterCommand = new RelayCommand<Window>(CloseToasterAsync));
			}
		}

		public ICommand AcceptChatCommand
		{
			get
			{
				return m_acceptChatCommandCommand ?? (m_acceptChatCommandCommand = new RelayCommand(AcceptChatAsync));
			}
		}

		#endregion

		#region public api

		/// <summary>
		/// Order matters: the toast must be set before the toolbar is built from it and before the
		/// flags are derived from its media. An exception is only logged, which can leave
		/// initialization partly done.
		/// </summary>
		public void InitializeViewModel(IToastView a_toastView, XPCToast a_toast)
		{
			try
			{
				m_toastView = a_toastView;

				SetToast(a_toast);

				InitializeToolbar();
				InitializeViewModel();
				InitializeSoftphone();
			}
			catch (Exception ex)
			{
				ConversationToasterViewModel.Logger.ERROR(ex);
			}
		}

		#endregion

		private void SetToast(XPCToast a_toast)
		{
			// Unhooks from the previous conversation's view state first, so replacing the toast
			// leaves no handler on the old state.
			RemoveConversationSelectionChangedhandler();

			Toaster = a_toast;

			AddConversationSelectionChangedhandler();
		}

		private void AddConversationSelectionChangedhandler()
		{
			var conv = Toaster?.Conversation;

			if (conv != null)
			{
				m_conversationViewState = Classes.ConversationViewState.GetOrAdd(conv);

				if (m_conversationViewState != null)
					m_conversationViewState.ConversationSelectionChanged += ConversationViewState_ConversationSelectionChanged;
			}
		}

		private void RemoveConversationSelectionChangedhandler()
		{
			if (m_conversationViewState != null)
				m_conversationViewState.ConversationSelectionChanged -= ConversationViewState_ConversationSelectionChanged;
		}

		private void InitializeToolbar()
		{
			// Creates the Toast toolbar with the three callbacks below. GetCommands then fills
			// Collection for this toast, and that collection is exposed as MediaToolbarCommands.
			m_toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPCToast>
			(
				XPCommandToolbarId.Toast,
				OnToastNewContext,
				OnToastBeforeExecute,
				OnToastAfterExecute,
				null,
				SynchronizationContext.Current
			);
			m_toolbar.GetCommands(Toaster, true);
			m_toolbar.ToolbarData.SetValue("DataAddNewChatMessageHandler", m_actionChatMessage);
			MediaToolbarCommands = m_toolbar.Collection;
		}

		private void InitializeViewModel()
		{
			var media = Toaster?.Media;

			if (media == null)
				return;

			// A CTI call on a device that is not the active one gives true. Any non-CTI media, or
			// a CTI call on the active device, gives false.
			IsCallMadeThroughSecondaryDevice = media.Type == XPCMediaType.CTI && !media.IsActiveDevice;

			var chat = media.GetSource<XPChatSession>();

			if (chat != null)
			{
				// monitor whether messages were added to the chat messages collection
				m_observer.AddOrReplaceSource(chat.Messages);

				// update last message text representation
				UpdateLastMessage(chat);
			}

			WindowTitle = RetrieveWindowTitle(Toaster);

			CanRespondToIncomingChat = media.Type == XPCMediaType.Chat && !Toaster.Conversation.IsConference; //We suppress the abilitiy for quick chat replies on conferences since it's confusing which room the message is being sent to

			IsCTI = media.Type == XPCMediaType.CTI;

			IsChat = media.Type == XPCMediaType.Chat;

			IsDesktopSharing = media.Type == XPCMediaType.DesktopSharing;

			IsConference = media.Type == XPCMediaType.Conference;

			// The dashboard option is offered only for CTI calls, and only when the client
			// template allows the dashboard before pickup.
			CanShowDashboard = IsCTI && MasterViewModel.Instance.Configuration.ClientTemplate.DashboardShowBeforePickup;
		}

		private void InitializeSoftphone()
		{
			// Only CTI calls on a softphone device are considered. The selected device is
			// requested through the messenger, and its callback fills selectedDevice.
			if (!IsCTI)
				return;
			var device = Toaster?.Media?.GetSource<XPCall>()?.Device;
			if (!device.IsSoftphoneDevice())
				return;
			ConsolidatedDevice selectedDevice = null;
			Messenger.Default.Send(SelectedConsolidatedDeviceCallbackMessage.GetSelectedDevice(a_selectedDevice =>
				{ selectedDevice = (ConsolidatedDevice)a_selectedDevice; }));

			// The value is read right after Send, so only a callback made during Send has an
			// effect. With no audio device display name, both softphone properties keep their
			// values.
			if (!string.IsNullOrEmpty(selectedDevice?.AudioDevice?.DisplayName))
			{
				IsSoftphoneDeviceActive = true;
				SoftphoneDeviceName = selectedDevice.AudioDevice.DisplayName;
			}
		}

		/// <summary>
		/// Selecting the conversation in the view counts as taking notice, but only the first time
		/// for this toast.
		/// </summary>
		private void ConversationViewState_ConversationSelectionChanged(object a_sender, EventArgs a_args)
		{
			try
			{
				if (TookNotice)
					return;

				if (a_sender is Classes.ConversationViewState conversationViewState && conversationViewState.Conversation != null)
				{
					conversationViewState.Conversation.TakeNotice();

					TookNotice = true;
				}
			}
			catch (Exception ex)
			{
				ConversationToasterViewModel.Logger.ERROR(ex);
			}
		}
		/// <summary>
		/// A chat gives the chat caption plus " - " and the member description. Desktop sharing
		/// gives the converter's display string. Any other media gives the generic caption with the
		/// member description. A null toast gives an empty string.
		/// </summary>
		private static string RetrieveWindowTitle(XPCToast a_toast)
		{
			if (a_toast != null)
			{
				switch (a_toast.Media.Type)
				{
					case XPCMediaType.Chat:
						return Resource.ConversationToaster_ChatCaption + " - " + a_toast.Member.Description;
					case XPCMediaType.DesktopSharing:
						return XPCToastToDisplayStringConverter.Instance.Convert(a_toast, null, null, null) as string;
					default:
						return Resource.ConversationToaster_Caption + " - " + a_toast.Member.Description;
				}
			}
			return string.Empty;
		}

		private void UpdateLastMessage(XPChatSession a_chat)
		{
			if (m_isDisposed)
				return;

			try
			{
				if (a_chat == null)
				{
					LastChatMessage = string.Empty;
					return;
				}

				// Takes the last message from a member other than self, or the chat's Toast
				// message when there is none.
				var chatMessage = a_chat.Messages.LastOrDefault(a_m => a_m.Member != null && !a_m.Member.IsSelf)?.BaseMessage ?? a_chat.Toast;

				IsAttachmentMessage = chatMessage.IsAttachmentMessage;

				if (IsAttachmentMessage)
				{
					var message = chatMessage.Attachments[0].Message;
					// Only the first attachment's text is used. Text "Hi" gives the attachment
					// caption plus ": Hi", and empty text gives the caption alone.
					LastChatMessage = Resource.ChatMessage_AttachmentImage + (string.IsNullOrEmpty(message) ? "" : ": ") + message;
				}
				else
				{
					LastChatMessage = chatMessage.Message;
				}
			}
			catch (Exception ex)
			{
				ConversationToasterViewModel.Logger.ERROR(ex);
			}
		}

#region commands

	private async void SendChatMessageAsync()
	{
		// Executed guards against a double submit. Validation failures throw into the catch block,
		// which logs them and resets Executed, so an empty Message can be retried after the user
		// types.
		if (Executed)
			return;

		try
		{
			Executed = true;

			var toast = Toaster;

			if (toast == null)
				throw new NullReferenceException("Null toaster object => message cannot be sent");

			if (string.IsNullOrEmpty(Message))
				throw new ArgumentException("Cannot send empty message");

			var conv = toast.Conversation;

			if (conv != null)
			{
				ConversationToasterViewModel.Logger.TRACE("Message to be send via toast {0}: {1}", new object[] { toast, Message });

				await conv.SendChatMessageAsync(Message);

				// After sending, the conversation is opened in the main view before the close
				// timer starts.
				MasterViewModel.Instance.ApplicationController.ConversationsViewManager?.OpenConversation(toast);

				// start timer to close the toast after we take an action
				StartTimer();
			}
		}
		catch (Exception ex)
		{
			ConversationToasterViewModel.Logger.ERROR(ex);
			Executed = false;
		}
	}

	/// <summary>
	/// Only Redirect is handled here. It opens a contact finder popup and returns a task that the
	/// finder completes through tcs. Other commands, errors, and a disposed instance yield false.
	/// </summary>
	private Task<bool> OnToastNewContext(XPCommandToolbar a_commandToolbar, XPCommand a_command)
	{
		if (m_isDisposed)
			return Task.FromResult(false);

		try
		{
			if (a_command.CommandId == ATCommandId.Redirect)
			{
				var tcs = new TaskCompletionSource<bool>();

				// The owner control comes from the parent toolbar's DropDownToast command when
				// present, otherwise from the Redirect command itself.
				var target = (a_commandToolbar.ParentToolbar as XPCommandToolbar)?.Collection.FirstOrDefault(a_c => a_c.CommandId == ATCommandId.DropDownToast) ?? a_command;

				System.Windows.Controls.Control controlTransfer;
				target.GetCommandData("Owner", out controlTransfer);

				Window contactFinder = null;

				// The window callback must run during Send, because contactFinder is used right
				// after.
				Messenger.Default.Send(ViewFactoryCallbackMessage.CreateContactFinder(a_window => contactFinder = a_window, tcs, controlTransfer, a_command, m_toastView?.Window));

				if (contactFinder.DataContext is ContactFinderPopupViewModel vm)
				{
					vm.ParentWindow = contactFinder;
					vm.Conversation = Toaster.Member.Conversation;
				}

				contactFinder.Show();

				return tcs.Task;
			}
		}
		catch (Exception ex)
		{
			ConversationToasterViewModel.Logger.ERROR(ex);
		}
		return Task.FromResult(false);
	}

	/// <summary>
	/// Before ChatAccept runs, reply text not yet sent is saved as the conversation's unsent chat
	/// message so it carries over to the opened conversation.
	/// </summary>
	private void OnToastBeforeExecute(XPCommandToolbar a_commandToolbar, XPCommand a_command)
	{
		if (m_isDisposed)
			return;

		try
		{
			var toast = Toaster;

			if (toast == null)
				return;

			if (a_command.CommandId == ATCommandId.ChatAccept)
			{
				var conv = toast.Conversation;

				if (conv == null)
					return;

				// save away unsent message if still this was not send off already
				if (!Executed)
					Classes.ConversationViewState.GetOrAdd(conv).UnsentChatMessage = Message;
			}
		}
		catch (Exception ex)
		{
			ConversationToasterViewModel.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// After ChatAccept, the conversation is opened and the close timer started. Topic creation and
	/// the default CTI dial only mark the toast executed and start the timer. Other commands change
	/// nothing.
	/// </summary>
	private void OnToastAfterExecute(XPCommandToolbar a_commandToolbar, XPCommand a_command)
	{
		if (m_isDisposed)
			return;

		try
		{
			var toast = Toaster;

			if (toast == null)
				return;

			switch (a_command.CommandId)
			{
					case ATCommandId.ChatAccept:
					{
						if (toast.Conversation == null)
							return;

						Executed = true;

						MasterViewModel.Instance.ApplicationController.ConversationsViewManager?.OpenConversation(toast);

						// start timer to close the toast after we take an action
						StartTimer();

						break;
					}
					case ATCommandId.xpCreateTopic:
					case ATCommandId.DialCTIDefault:
						{
						Executed = true;

						// start timer to close the toast after we take an action
						StartTimer();

						break;
					}
				}
		}
		catch (Exception ex)
		{
			ConversationToasterViewModel.Logger.ERROR(ex);
		}
	}

	/// <summary>
	/// Notice is taken only for an active chat, or for a chat that is still offered
	/// (Reason Chat and State Progress). Any other conversation state is left alone.
	/// </summary>
	private void TakeNotice()
	{
		try
		{
			if (TookNotice || Toaster == null)
				return;

			var conv = Toaster.Conversation;
			if (conv != null)
			{
				if (conv.MediaFlags.HasFlag(XPCMediaFlags.ChatActive) || (conv.MediaFlags.HasFlag(XPCMediaFlags.ChatOffering) && conv.Reason == XPCReason.Chat && conv.State == XPCState.Progress))
				{
					conv.TakeNotice();
					TookNotice = true;
				}
			}
		}
		catch (Exception ex)
		{
			ConversationToasterViewModel.Logger.ERROR(ex);
		}
	}

	private async void CloseToasterAsync(Window a_window)
	{
		try
		{
			var toast = Toaster;

			if (toast != null)
			{
				// Executed is set before closing, so a later accept does not store the typed text
				// as unsent.
				Executed = true;

				// Only close toast if this is not a chat media
				if (a_window != null && a_window.Tag == null)
					await toast.CloseAsync();

				TookNotice = false;
			}
		}
		catch (Exception ex)
		{
			ConversationToasterViewModel.Logger.ERROR(ex);
		}
		finally
		{
			// The window is closed in finally, so it closes even when the toast is null or
			// CloseAsync throws.
			a_window?.Close();
		}
	}

	/// <summary>
	/// Runs the toolbar's own ChatAccept command, so OnToastBeforeExecute and OnToastAfterExecute
	/// apply just as for a toolbar click.
	/// </summary>
	private async void AcceptChatAsync()
	{
		try
		{
			await MediaToolbarCommands.FirstOrDefault(a_c => a_c.CommandId == ATCommandId.ChatAccept).ExecuteAsync();
		}
		catch (Exception ex)
		{
			ConversationToasterViewModel.Logger.ERROR(ex);
		}
	}
	#endregion

	#region timer

	private void StartTimer()
	{
		m_dispatcherTimer.Start();
	}

	/// <summary>
	/// A one-shot tick: the timer is stopped and its handler removed before the view is closed.
	/// </summary>
	private void OnTick(object a_sender, EventArgs a_args)
	{
		try
		{
			ConversationToasterViewModel.Logger.TRACE("OnTick...");

			m_dispatcherTimer.Stop();
			m_dispatcherTimer.Tick -= OnTick;

			if (m_toastView != null)
			{
				m_toastView.Close();
				ConversationToasterViewModel.Logger.WARNING("Toast window forcibly closed");
			}
		}
		catch (Exception ex)
		{
			ConversationToasterViewModel.Logger.ERROR(ex);
		}
	}
	#endregion

	/// <summary>
	/// m_isDisposed is set near the end, so the Toaster and MediaToolbarCommands sets below still
	/// go through and raise change notifications. The event is removed while
	/// m_conversationViewState still refers to the subscribed state.
	/// </summary>
	public override void Cleanup()
	{
		ConversationToasterViewModel.Logger.TRACE("ConversationToasterViewModel is cleaning up for {0} | StackTrace: {1}", new object[] { Toaster?.Conversation, ATLogHelper.GetStackTraceSafe() });

		if (m_dispatcherTimer != null)
		{
			m_dispatcherTimer.Stop();
			m_dispatcherTimer.Tick -= OnTick;
		}

		RemoveConversationSelectionChangedhandler();

		Toaster = null;

		m_toastView = null;

		Classes.ToolbarHelper.Dispose(MediaToolbarCommands);
		MediaToolbarCommands = null;

		Classes.ToolbarHelper.Dispose(m_toolbar);
		m_toolbar = null;

		m_observer.SmartDispose();

		m_sendChatMessageCommand = null;
		m_takeNoticeCommand = null;
		m_closeToasterCommand = null;
		m_actionChatMessage = null;

		// From here on, the guarded setters, UpdateLastMessage and the toolbar callbacks return
		// without acting.
		m_isDisposed = true;

		base.Cleanup();
	}
}
}
