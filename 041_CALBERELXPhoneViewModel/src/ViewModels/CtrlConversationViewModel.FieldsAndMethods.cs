/*
 * Builds and tears down the conversation view model's toolbars and follows the state of the
 * conversation. InitializeNavigationItem reads the navigation item's conversation. It creates the
 * toolbars through CreateToolbar, which records each one in m_toolbars. It then adds the
 * conversation to m_conversationObserver and takes its state once. After that, any change on the
 * conversation reruns UpdateConversationState, which also rebuilds the invitation toolbars.
 * Dispose is guarded by m_isDisposed. It releases toolbars, commands, the messenger registration
 * and the observers.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Conversation view model: fields, construction, the conversation's toolbars and state, pop
    /// in/out and disposal.
    /// </summary>
    public sealed partial class CtrlConversationViewModel
    {
        /// <summary>
        /// Each of these holds the live command collection of one toolbar from CreateToolbar.
        /// Dispose clears them.
        /// </summary>
        private IReadOnlyList<XPCommand> m_startMeetingScreenSharingToolbarCommands;
        private IReadOnlyList<XPCommand> m_mediaControlToolbarCommands;
        private IReadOnlyList<XPCommand> m_callControlToolbarCommands;
        private IReadOnlyList<XPCommand> m_conferenceToolbarCommands;
        private IReadOnlyList<XPCommand> m_screenSharingToolbarCommands;
        private IReadOnlyList<XPCommand> m_invitationsToolbarCommands;
        private IReadOnlyList<XPCommand> m_chatControlToolbarCommands;
        private IReadOnlyList<XPCommand> m_chatAcceptToolbarCommands;
        private IReadOnlyList<XPCommand> m_actionsMenuCommands;
        private ConversationNavigationItem m_navigationItem;
        private ATReadOnlyObservableCollectionVM<XPCMember> m_members;
        private Tuple<String, Forms.MessageBoxIcon, Int32, String> m_notification;
        /// <summary>
        /// Each tick clears Notification. Dispose stops the timer.
        /// </summary>
        private readonly DispatcherTimer m_notificationTimer = new DispatcherTimer();
        /// <summary>
        /// The observers are created on the SynchronizationContext current at construction, so
        /// their handlers run on that context.
        /// </summary>
        private readonly ATPropertyObserver m_toolbarCallControlCommandsObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current);
        private readonly ATPropertyObserver m_chatObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current);
        private readonly ATPropertyObserver m_conversationObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current);
        /// <summary>
        /// Every toolbar made by CreateToolbar is collected here, including the invitation
        /// toolbars. Dispose disposes them together.
        /// </summary>
        private readonly List<XPCommandToolbar> m_toolbars = new List<XPCommandToolbar>();
        private ChatMessageObservableCollection m_chatMessages;
        private XPChatSession m_chat;
        private Boolean m_isDisposed, m_isMediaButtonTextVisible, m_isNotificationVisible, m_isAssistedCall, m_isCallControlPanelVisible,
            m_isChatControlPanelVisible, m_isChatAcceptVisible, m_isChatVisible, m_isDashboardVisible, m_isScreenSharingVisible,
            m_tryShowScreenSharing, m_isPoppedOut, m_isWindowPinned, m_isOnTyping, m_isPresenting, m_screenSharingIsConnecting,
            m_hasScreenSharingPresenterControl, m_canSendAttachments, m_isAttachmentsEnabled, m_isClosed, m_isClosedOrScheduled,
            m_isModerator, m_isMeeting, m_canSetSubject, m_isAdditionalInfoButtonVisible, m_isStartMeetingButtonVisible,
            m_isStartMeetingPopupVisible, m_isCTIConference;
        private String m_notificationText, m_errorMessage, m_notificationMessage, m_chatMessage, m_screenSharingText;
        private enumCallStateFlags2 m_assistedState;
        private Attachment m_attachment;
        private WindowsFormsHost m_screenSharingHost;
        private Size m_screenSharingPresenterSize;
        private Window m_owner;
        private ICommand m_showActionsMenuCommand, m_popInOutCommand;

        /// <summary>Raised when a part of the conversation view appears (NewArea) or disappears (OldArea).</summary>
        public event EventHandler<ConversationResizeEventArgs> ConversationResizeEvent;

        /// <summary>Closes the conversation (the conversation's close command).</summary>
        public XPCommand CloseConversationCommand { get; private set; }

        /// <summary>
        /// Each observer gets its handlers before CompleteRegistration is called on it.
        /// </summary>
        public CtrlConversationViewModel()
        {
            // Each entry pairs a conversation toast with the commands of its own toolbar.
            Invitations = new ATObservableCollection<Tuple<XPCToast, IReadOnlyList<XPCommand>>>(true);
            m_notificationTimer.Tick += (a_sender, a_args) => Notification = null;
            m_toolbarCallControlCommandsObserver.RegisterHandler<XPCommand>(XPCommand.IsVisibleProperty, (a_cmd, a_change) => SetIsCallControlPanelVisible());
            m_toolbarCallControlCommandsObserver.CompleteRegistration();
            // With no chat collection, null > 0 is false, so the chat stays hidden.
            m_chatObserver.RegisterAnyChangeHandler(() => IsChatVisible = m_chatMessages?.Count > 0);
            m_chatObserver.CompleteRegistration();
            // A source that is not an XPConversation becomes null, and UpdateConversationState
            // ignores it.
            m_conversationObserver.RegisterAnyChangeHandler(a_source => UpdateConversationState(a_source as XPConversation));
            m_conversationObserver.CompleteRegistration();
            // The chat commands (CommandProvider) show or hide the chat of a conversation.
            Messenger.Default.Register<Tuple<XPConversation, bool>>(this, MessengerToken.Chat, a_chat =>
            {
                // Only a message for this view's own conversation is acted on. A null conversation
                // never matches.
                if (a_chat.Item1 != null && a_chat.Item1 == m_navigationItem?.Conversation)
                    IsChatVisible = a_chat.Item2;
            });
        }

        public void SetOwner(Window a_owner) => Owner = a_owner;

        public void StartBlinking() => SetBlinking(true);

        public void StopBlinking() => SetBlinking(false);

        private void SetBlinking(bool a_isBlinking)
        {
            // Without a navigation item, blinking requests are ignored.
            if (m_navigationItem != null)
                m_navigationItem.IsBlinking = a_isBlinking;
        }

        /// <summary>
        /// m_navigationItem must be set before this is called, because it is dereferenced directly.
        /// A navigation item without a conversation leaves everything empty.
        /// </summary>
        private void InitializeNavigationItem()
        {
            var conversation = m_navigationItem.Conversation;
            if (conversation == null)
                return;
            Members = new ATReadOnlyObservableCollectionVM<XPCMember>(conversation.Members, SynchronizationContext.Current);
            MediaControlToolbarCommands = CreateToolbar(XPCommandToolbarId.ConversationMediaControl, conversation);
            CallControlToolbarCommands = CreateToolbar(XPCommandToolbarId.ConversationCallControl, conversation);
            ConferenceToolbarCommands = CreateToolbar(XPCommandToolbarId.ConversationConferenceControl, conversation);
            ScreenSharingToolbarCommands = CreateToolbar(XPCommandToolbarId.ConversationMediaScreenSharing, conversation);
            ChatControlToolbarCommands = CreateToolbar(XPCommandToolbarId.ConversationChatControl, conversation);
            ChatAcceptToolbarCommands = CreateToolbar(XPCommandToolbarId.ConversationChatAccept, conversation);
            // The frame toolbar goes straight into the field and is shown only through
            // ShowActionsMenu.
            m_actionsMenuCommands = CreateToolbar(XPCommandToolbarId.ConversationFrame, conversation);
            CloseConversationCommand = CommandManager.CreateCommand(ATCommandId.ConversationClose, conversation, XPCommandToolbarId.ConversationFrame);
            // Replacing the source makes the observer follow only this conversation. The direct
            // call takes the current state without waiting for the first change.
            m_conversationObserver.AddOrReplaceSource(conversation);
            UpdateConversationState(conversation);
        }

        /// <summary>
        /// Creates a toolbar bound to the current SynchronizationContext and keeps it for disposal.
        /// It fills the toolbar for the context and returns its collection.
        /// </summary>
        private IReadOnlyList<XPCommand> CreateToolbar<TContext>(XPCommandToolbarId a_toolbarId, TContext a_context) where TContext : class
        {
            var toolbar = CommandManager.CreateCommandToolbar<TContext>(a_toolbarId, null, null, null, null, SynchronizationContext.Current);
            m_toolbars.Add(toolbar);
            toolbar.GetCommands(a_context);
            return toolbar.Collection;
        }

        /// <summary>Takes state, chat and invitations of the conversation into the view model (on the UI context the observers were created on).</summary>
        private void UpdateConversationState(XPConversation a_conversation)
        {
            // This also stops late observer callbacks from touching a disposed view model.
            if (a_conversation == null || m_isDisposed)
                return;
            IsClosed = a_conversation.State.HasFlag(XPCState.Terminated);
            // Example: a conversation in state Inactive gives IsClosed false but
            // IsClosedOrScheduled true.
            IsClosedOrScheduled = IsClosed || a_conversation.State == XPCState.Inactive;
            IsMeeting = a_conversation.MeetingRoom != null;
            IsCTIConference = a_conversation.ConferenceRoom != null;
            CanSetSubject = a_conversation.CanSetSubject;
            // The message collection is rebuilt only when the Chat object itself is replaced. The
            // same chat keeps its collection.
            if (!ReferenceEquals(m_chat, a_conversation.Chat))
            {
                m_chat = a_conversation.Chat;
                ChatMessages = m_chat == null ? null : new ChatMessageObservableCollection(m_chat.Messages, SynchronizationContext.Current);
                IsChatVisible = m_chatMessages?.Count > 0;
            }
            // The chat controls show only while a chat exists and the conversation is not
            // terminated.
            IsChatControlPanelVisible = m_chat != null && !IsClosed;
            var toasts = a_conversation.Messages;
            // Toasts are compared with the invitations in order, and any difference rebuilds them
            // all. Example: toasts [A, B] against invitations [A] disposes A's old toolbar and
            // creates toolbars for both A and B.
            if (!toasts.SequenceEqual(Invitations.Select(a_i => a_i.Item1)))
            {
                foreach (var invitation in Invitations.ToList())
                    ToolbarHelper.Dispose(invitation.Item2);
                Invitations.Clear();
                foreach (var toast in toasts)
                    Invitations.Add(Tuple.Create(toast, CreateToolbar(XPCommandToolbarId.Toast, toast)));
                // The first invitation's commands are shown, or null when there are none.
                InvitationsToolbarCommands = Invitations.FirstOrDefault()?.Item2;
            }
        }

        private void SetIsCallControlPanelVisible()
        {
            // The comparison with true turns a missing toolbar (null) into false.
            IsCallControlPanelVisible = m_callControlToolbarCommands?.Any(a_c => a_c.IsVisible) == true;
        }

        private void SetIsChatAcceptVisible()
        {
            // The accept commands show only for an open conversation with a visible chat and at
            // least one visible accept command.
            IsChatAcceptVisible = !IsClosed && IsChatVisible && m_chatAcceptToolbarCommands?.Any(a_c => a_c.IsVisible) == true;
        }

        private void SetIsAdditionalInfoButtonVisible()
        {
            IsAdditionalInfoButtonVisible = !IsClosed && m_navigationItem?.Conversation?.MeetingInfo != null;
        }

        private void SetOwnerTopMost()
        {
            // The owner window stays on top while it is pinned. Without an owner, nothing happens.
            if (m_owner != null)
                m_owner.Topmost = m_isWindowPinned;
        }

        private void FireConversationResize(ConversationResizeEventArgs.ConversationArea a_newArea, ConversationResizeEventArgs.ConversationArea a_oldArea)
        {
            ConversationResizeEvent?.Invoke(this, new ConversationResizeEventArgs(a_newArea, a_oldArea));
        }

        /// <summary>Opens the context menu (Item2) with the conversation's actions at the element Item1.</summary>
        private void ShowActionsMenu(Tuple<Object, Object, Object> a_param)
        {
            // The parameter's Item2 must be a ContextMenu, or nothing opens. If Item1 is not a
            // UIElement, the placement target becomes null.
            if (!(a_param?.Item2 is ContextMenu menu))
                return;
            // Only the commands that are visible when the menu opens are listed. This is a
            // snapshot.
            menu.ItemsSource = m_actionsMenuCommands?.Where(a_c => a_c.IsVisible).ToList();
            menu.PlacementTarget = a_param.Item1 as UIElement;
            menu.IsOpen = true;
        }

        private void PopInOut()
        {
            var manager = MasterViewModel.Instance.ApplicationController.ConversationsViewManager;
            if (IsPoppedOut)
                manager.PopInConversation(this);
            else
                manager.PopOutConversation(this);
            // The flag flips only after the manager call returns. Example: a popped-out view is
            // popped in, and IsPoppedOut becomes false.
            IsPoppedOut = !IsPoppedOut;
        }

        /// <summary>
        /// Popping in or out needs a conversation and a view model that is not disposed.
        /// </summary>
        private bool CanPopInOut() => m_navigationItem?.Conversation != null && !m_isDisposed;

        public void Dispose()
        {
            // A repeated Dispose does nothing.
            if (m_isDisposed)
                return;
            m_notificationTimer.Stop();
            StartMeetingScreenSharingToolbarCommands = null;
            MediaControlToolbarCommands = null;
            CallControlToolbarCommands = null;
            ConferenceToolbarCommands = null;
            ScreenSharingToolbarCommands = null;
            ChatControlToolbarCommands = null;
            ChatAcceptToolbarCommands = null;
            foreach (var invitation in Invitations.ToList())
                ToolbarHelper.Dispose(invitation.Item2);
            Invitations.Clear();
            ToolbarHelper.Dispose(m_actionsMenuCommands);
            CloseConversationCommand?.SmartDispose();
            m_toolbars.ForEach(a_t => a_t.SmartDispose());
            // From here on, UpdateConversationState and CanPopInOut treat the view model as
            // disposed.
            m_isDisposed = true;
            // This removes the chat show and hide registration made in the constructor.
            Messenger.Default.Unregister<Tuple<XPConversation, bool>>(this);
            ATCSServices.SafeDispose(m_toolbarCallControlCommandsObserver);
            ATCSServices.SafeDispose(m_chatObserver);
            ATCSServices.SafeDispose(m_conversationObserver);
        }
    }
}
