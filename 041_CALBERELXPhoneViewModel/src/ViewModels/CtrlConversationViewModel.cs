/*
 * Holds the bindable state of a conversation view for WPF through MvvmLight's ViewModelBase:
 * toolbar command lists, panel visibility flags, chat input, timed notifications and
 * screen-sharing data. Most setters share one order of steps: return on an unchanged value, return
 * once m_isDisposed is set, store the value, then raise the change notification. Panel visibility
 * setters then call FireConversationResize with the areas gained and lost, so the layout can react
 * to a single change. Toolbar list setters pass the replaced list to ToolbarHelper.Dispose.
 * Several setters call a helper only after notifying (InitializeNavigationItem,
 * SetIsChatAcceptVisible, SetOwnerTopMost, SetIsAdditionalInfoButtonVisible), so that helper runs
 * once the new value is visible to bindings.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Forms = System.Windows.Forms;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public sealed partial class CtrlConversationViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Every toolbar list setter follows the same order: return when the same list is assigned
        /// again, return after disposal, pass the old list to ToolbarHelper.Dispose, then store the
        /// new one and notify. Assigning null disposes the old list and leaves the property null.
        /// </summary>
        public IReadOnlyList<XPCommand> StartMeetingScreenSharingToolbarCommands
        {
            get => m_startMeetingScreenSharingToolbarCommands;
            private set {
                // This check has to come first: without it, reassigning the current list would
                // dispose a list that stays stored and bound.
                if (Equals(m_startMeetingScreenSharingToolbarCommands, value)) {
                    return;
                }

                // After disposal the stored list is neither disposed again nor replaced, and no
                // notification is raised.
                if (m_isDisposed) {
                    return;
                }

                var oldValue = m_startMeetingScreenSharingToolbarCommands;
                if (oldValue != null) {
                    ToolbarHelper.Dispose(oldValue);
                }

                m_startMeetingScreenSharingToolbarCommands = value;
                RaisePropertyChanged(() => StartMeetingScreenSharingToolbarCommands);
            }
        }
        public IReadOnlyList<XPCommand> MediaControlToolbarCommands
        {
            get => m_mediaControlToolbarCommands;
            private set {
                if (Equals(m_mediaControlToolbarCommands, value)) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                var oldValue = m_mediaControlToolbarCommands;
                if (oldValue != null) {
                    ToolbarHelper.Dispose(oldValue);
                }

                m_mediaControlToolbarCommands = value;
                RaisePropertyChanged(() => MediaControlToolbarCommands);
            }
        }
        public IReadOnlyList<XPCommand> CallControlToolbarCommands
        {
            get => m_callControlToolbarCommands;
            private set {
                if (Equals(m_callControlToolbarCommands, value)) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                var oldValue = m_callControlToolbarCommands;
                if (oldValue != null) {
                    ToolbarHelper.Dispose(oldValue);
                }

                m_callControlToolbarCommands = value;

                // The call control observer is rebuilt from scratch. All old sources are removed
                // first, then each command of the new list is added. A null list leaves the
                // observer with no sources at all.
                m_toolbarCallControlCommandsObserver.ClearSource();
                value?.ForEach(a_c => m_toolbarCallControlCommandsObserver.AddSource(a_c));

                RaisePropertyChanged(() => CallControlToolbarCommands);
            }
        }
        public IReadOnlyList<XPCommand> ConferenceToolbarCommands
        {
            get => m_conferenceToolbarCommands;
            private set {
                if (Equals(m_conferenceToolbarCommands, value)) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                var oldValue = m_conferenceToolbarCommands;
                if (oldValue != null) {
                    ToolbarHelper.Dispose(oldValue);
                }

                m_conferenceToolbarCommands = value;
                RaisePropertyChanged(() => ConferenceToolbarCommands);
            }
        }
        public IReadOnlyList<XPCommand> ScreenSharingToolbarCommands
        {
            get => m_screenSharingToolbarCommands;
            private set {
                if (Equals(m_screenSharingToolbarCommands, value)) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                var oldValue = m_screenSharingToolbarCommands;
                if (oldValue != null) {
                    ToolbarHelper.Dispose(oldValue);
                }

                m_screenSharingToolbarCommands = value;
                RaisePropertyChanged(() => ScreenSharingToolbarCommands);
            }
        }
        public IReadOnlyList<XPCommand> InvitationsToolbarCommands
        {
            get => m_invitationsToolbarCommands;
            private set {
                if (Equals(m_invitationsToolbarCommands, value)) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                var oldValue = m_invitationsToolbarCommands;
                if (oldValue != null) {
                    ToolbarHelper.Dispose(oldValue);
                }

                m_invitationsToolbarCommands = value;
                RaisePropertyChanged(() => InvitationsToolbarCommands);
            }
        }
        public IReadOnlyList<XPCommand> ChatControlToolbarCommands
        {
            get => m_chatControlToolbarCommands;
            private set {
                if (Equals(m_chatControlToolbarCommands, value)) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                var oldValue = m_chatControlToolbarCommands;
                if (oldValue != null) {
                    ToolbarHelper.Dispose(oldValue);
                }

                m_chatControlToolbarCommands = value;
                RaisePropertyChanged(() => ChatControlToolbarCommands);
            }
        }

        public IReadOnlyList<XPCommand> ChatAcceptToolbarCommands
        {
            get => m_chatAcceptToolbarCommands;
            private set {
                if (Equals(m_chatAcceptToolbarCommands, value)) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                var oldValue = m_chatAcceptToolbarCommands;
                if (oldValue != null) {
                    ToolbarHelper.Dispose(oldValue);
                }

                m_chatAcceptToolbarCommands = value;
                RaisePropertyChanged(() => ChatAcceptToolbarCommands);
            }
        }

        /// <summary>
        /// Compared by reference. A null assignment is ignored, so once an item is set it can be
        /// replaced but not cleared.
        /// </summary>
        public ConversationNavigationItem NavigationItem
        {
            get => m_navigationItem;
            set {
                if (ReferenceEquals(m_navigationItem, value)) {
                    return;
                }

                if (value == null) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_navigationItem = value;
                RaisePropertyChanged(() => NavigationItem);

                // Initialization runs only on a real change and only after listeners were told
                // about the new item.
                InitializeNavigationItem();
            }
        }
        public ATReadOnlyObservableCollectionVM<XPCMember> Members
        {
            get => m_members;
            private set {
                if (Equals(m_members, value)) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_members = value;
                RaisePropertyChanged(() => Members);
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification and no disposal check. Each entry
        /// pairs a toast with its own command list.
        /// </summary>
        public ATObservableCollection<Tuple<XPCToast, IReadOnlyList<XPCommand>>> Invitations { get; private set; }

        /// <summary>
        /// Item3 is the display time in seconds and drives the timer below. The other items are
        /// only passed on to bindings.
        /// </summary>
        public Tuple<String, Forms.MessageBoxIcon, Int32, String> Notification
        {
            get => m_notification;
            private set {
                // Tuple.Equals compares item by item. A new tuple with the same four values
                // therefore neither notifies nor restarts the timer.
                if (Equals(m_notification, value)) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_notification = value;
                RaisePropertyChanged(() => Notification);

                if (value != null) {
                    // A running timer is stopped before its interval is changed, so each new
                    // notification restarts the countdown. For example, Item3 = 5 gives a
                    // five-second interval counted from this assignment, even if an earlier
                    // notification still had two seconds left.
                    if (m_notificationTimer.IsEnabled) {
                        m_notificationTimer.Stop();
                    }

                    m_notificationTimer.Interval = TimeSpan.FromSeconds(value.Item3);
                    m_notificationTimer.Start();
                }
                else {
                    // Clearing the notification cancels any pending countdown.
                    m_notificationTimer.Stop();
                }
            }
        }

        public Boolean IsMediaButtonTextVisible
        {
            get => m_isMediaButtonTextVisible;
            private set {
                if (m_isMediaButtonTextVisible == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_isMediaButtonTextVisible = value;
                RaisePropertyChanged(() => IsMediaButtonTextVisible);
            }
        }

        public String NotificationText
        {
            get => m_notificationText;
            private set {
                if (m_notificationText == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_notificationText = value;
                RaisePropertyChanged(() => NotificationText);
            }
        }
        /// <summary>
        /// ErrorMessage and NotificationMessage have no equality or disposal guard. Every
        /// assignment raises a change notification, even with the same text.
        /// </summary>
        public String ErrorMessage {
            get => m_errorMessage;
            set {
                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }
        public String NotificationMessage
        {
            get => m_notificationMessage;
            set {
                m_notificationMessage = value;
                RaisePropertyChanged(() => NotificationMessage);
            }
        }

        public Boolean IsNotificationVisible
        {
            get => m_isNotificationVisible;
            private set {
                if (m_isNotificationVisible == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_isNotificationVisible = value;
                RaisePropertyChanged(() => IsNotificationVisible);
            }
        }
        public Boolean IsAssistedCall
        {
            get => m_isAssistedCall;
            private set {
                if (m_isAssistedCall == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_isAssistedCall = value;
                RaisePropertyChanged(() => IsAssistedCall);
            }
        }

        public enumCallStateFlags2 AssistedState
        {
            get => m_assistedState;
            private set {
                if (m_assistedState == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_assistedState = value;
                RaisePropertyChanged(() => AssistedState);
            }
        }
        public Boolean IsCallControlPanelVisible
        {
            get => m_isCallControlPanelVisible;
            private set {
                if (m_isCallControlPanelVisible == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_isCallControlPanelVisible = value;
                RaisePropertyChanged(() => IsCallControlPanelVisible);

                // Showing the call control panel reports MediaControlBar as added space, and
                // hiding it reports it as removed. Thanks to the guard above, the event fires only
                // on a real change.
                if (value) {
                    FireConversationResize(ConversationResizeEventArgs.ConversationArea.MediaControlBar, ConversationResizeEventArgs.ConversationArea.None);
                }
                else {
                    FireConversationResize(ConversationResizeEventArgs.ConversationArea.None, ConversationResizeEventArgs.ConversationArea.MediaControlBar);
                }
            }
        }
        public Boolean IsChatControlPanelVisible
        {
            get => m_isChatControlPanelVisible;
            private set {
                if (m_isChatControlPanelVisible == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_isChatControlPanelVisible = value;
                RaisePropertyChanged(() => IsChatControlPanelVisible);
                // SetIsChatAcceptVisible runs before this panel's resize event, so any event it
                // causes is raised first.
                SetIsChatAcceptVisible();

                if (value) {
                    FireConversationResize(ConversationResizeEventArgs.ConversationArea.ChatBar, ConversationResizeEventArgs.ConversationArea.None);
                }
                else {
                    FireConversationResize(ConversationResizeEventArgs.ConversationArea.None, ConversationResizeEventArgs.ConversationArea.ChatBar);
                }
            }
        }

        public Boolean IsChatAcceptVisible
        {
            get => m_isChatAcceptVisible;
            private set {
                if (m_isChatAcceptVisible == value) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                m_isChatAcceptVisible = value;
                RaisePropertyChanged(() => IsChatAcceptVisible);

                // Like IsChatControlPanelVisible, this flag reports the ChatBar area. Listeners
                // can therefore see ChatBar added or removed by either flag.
                if (value) {
                    FireConversationResize(ConversationResizeEventArgs.ConversationArea.ChatBar, ConversationResizeEventArgs.ConversationArea.None);
                }
                else {
                    FireConversationResize(ConversationResizeEventArgs.ConversationArea.None, ConversationResizeEventArgs.ConversationArea.ChatBar);
                }
            }
        }
        public Boolean IsChatVisible
        {
            get => m_isChatVisible;
            private set {
                if (m_isChatVisible == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_isChatVisible = value;
                RaisePropertyChanged(() => IsChatVisible);

                // Chat view and dashboard swap: showing the chat reports ChatView added and
                // Dashboard removed in one event. Hiding the chat reports only ChatView removed
                // and leaves the dashboard to its own setter.
                if (value) {
                    FireConversationResize(ConversationResizeEventArgs.ConversationArea.ChatView, ConversationResizeEventArgs.ConversationArea.Dashboard);
                }
                else {
                    FireConversationResize(ConversationResizeEventArgs.ConversationArea.None, ConversationResizeEventArgs.ConversationArea.ChatView);
                }

                // Unlike IsChatControlPanelVisible, this setter recomputes the accept flag after
                // its resize event.
                SetIsChatAcceptVisible();
            }
        }
        public Boolean IsDashboardVisible
        {
            get => m_isDashboardVisible;
            private set {
                if (m_isDashboardVisible == value) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                m_isDashboardVisible = value;
                RaisePropertyChanged(() => IsDashboardVisible);

                // Mirrors IsChatVisible: showing the dashboard reports Dashboard added and
                // ChatView removed together, while hiding reports only Dashboard removed.
                if (value) {
                    FireConversationResize(ConversationResizeEventArgs.ConversationArea.Dashboard, ConversationResizeEventArgs.ConversationArea.ChatView);
                }
                else {
                    FireConversationResize(ConversationResizeEventArgs.ConversationArea.None, ConversationResizeEventArgs.ConversationArea.Dashboard);
                }
            }
        }
        /// <summary>
        /// Unlike the panel flags above, a change here raises no resize event.
        /// </summary>
        public Boolean IsScreenSharingVisible
        {
            get => m_isScreenSharingVisible;
            private set {
                if (m_isScreenSharingVisible == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_isScreenSharingVisible = value;
                RaisePropertyChanged(() => IsScreenSharingVisible);
            }
        }

        public Boolean TryShowScreenSharing
        {
            get => m_tryShowScreenSharing;
            private set {
                if (m_tryShowScreenSharing == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_tryShowScreenSharing = value;
                RaisePropertyChanged(() => TryShowScreenSharing);
            }
        }
        public Boolean IsPoppedOut
        {
            get => m_isPoppedOut;
            // Only code in the same assembly can change this flag.
            internal set {
                if (m_isPoppedOut == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_isPoppedOut = value;
                RaisePropertyChanged(() => IsPoppedOut);
            }
        }

        /// <summary>
        /// A null assignment is stored as false through GetValueOrDefault. There is no equality
        /// check, so SetOwnerTopMost runs on every assignment, not only on changes.
        /// </summary>
        public Boolean? IsWindowPinned
        {
            get => m_isWindowPinned;
            set {
                if (m_isDisposed) {
                    return;
                }

                m_isWindowPinned = value.GetValueOrDefault();
                RaisePropertyChanged(() => IsWindowPinned);

                SetOwnerTopMost();
            }
        }

        public ChatMessageObservableCollection ChatMessages
        {
            get => m_chatMessages;
            private set {
                if (ReferenceEquals(m_chatMessages, value)) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_chatMessages = value;

                // The chat observer is pointed at the new collection, or emptied when it is null,
                // before ChatMessages is raised. Handlers of that notification find the observer
                // already switched.
                if (m_chatMessages is not null) {
                    m_chatObserver.AddOrReplaceSource(m_chatMessages);
                }
                else {
                    m_chatObserver.ClearSource();
                }

                RaisePropertyChanged(() => ChatMessages);
            }
        }

        public String ChatMessage
        {
            get => m_chatMessage;
            set {
                if (m_chatMessage == value) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_chatMessage = value;
                RaisePropertyChanged(() => ChatMessage);
            }
        }
        public Attachment Attachment
        {
            get => m_attachment;
            set {
                if (Equals(m_attachment, value)) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                m_attachment = value;
                RaisePropertyChanged(() => Attachment);
            }
        }

        /// <summary>
        /// There is no equality check, so each true assignment calls StartChatComposing again,
        /// while false only updates the flag. NavigationItem is dereferenced without a null check,
        /// so it must be set before true is assigned. A null Conversation is skipped.
        /// </summary>
        public Boolean IsOnTyping
        {
            get => m_isOnTyping;
            set {
                if (m_isDisposed) {
                    return;
                }

                m_isOnTyping = value;
                RaisePropertyChanged(() => IsOnTyping);

                if (value) {
                    NavigationItem.Conversation?.StartChatComposing();
                }
            }
        }
        public Boolean IsPresenting
        {
            get => m_isPresenting;
            private set {
                if (m_isPresenting == value) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                m_isPresenting = value;
                RaisePropertyChanged(() => IsPresenting);
            }
        }

        public WindowsFormsHost ScreenSharingHost
        {
            get => m_screenSharingHost;
            set {
                if (Equals(m_screenSharingHost, value)) {
                    return;
                }
                if (m_isDisposed) {
                    return;
                }

                m_screenSharingHost = value;
                RaisePropertyChanged(() => ScreenSharingHost);
            }
        }
        /// <summary>
        /// Size is a struct, so Equals compares width and height. An equal size with new identity
        /// raises nothing.
        /// </summary>
        public Size ScreenSharingPresenterSize
        {
            get => m_screenSharingPresenterSize;
            private set {
                if (Equals(m_screenSharingPresenterSize, value)) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                m_screenSharingPresenterSize = value;
                RaisePropertyChanged(() => ScreenSharingPresenterSize);
            }
        }

        /// <summary>
        /// Size of the shared desktop scaled to the available height, keeping its aspect ratio (never enlarged).
        /// </summary>
        public static Size GetScreenSize(Size a_desktopSize, double a_availableHeight)
        {
            // An empty size or a non-positive height returns Size.Empty, whose dimensions are
            // negative infinity, instead of dividing by zero. Callers should test IsEmpty before
            // using the result.
            if (a_desktopSize.IsEmpty || a_desktopSize.Height <= 0)
            {
                return Size.Empty;
            }

            // The height is capped at the desktop's own height, and the width follows the ratio.
            // For 1920×1080 with 540 available, the height is 540 and the width 1920·540/1080 =
            // 960. With 1500 available, the height stays 1080 and the size is unchanged.
            // a_availableHeight must not be negative, since Size rejects negative dimensions.
            double height = Math.Min(a_availableHeight, a_desktopSize.Height);
            return new Size(a_desktopSize.Width * height / a_desktopSize.Height, height);
        }

        public Window Owner
        {
            get => m_owner;
            set {
                if (Equals(m_owner, value)) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                m_owner = value;
                RaisePropertyChanged(() => Owner);

                // Both the owner and IsWindowPinned feed SetOwnerTopMost. Here it runs only on a
                // real owner change, after the notification.
                SetOwnerTopMost();
            }
        }

        public String ScreenSharingText
        {
            get => m_screenSharingText;
            private set {
                if (m_screenSharingText == value) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                m_screenSharingText = value;
                RaisePropertyChanged(() => ScreenSharingText);
            }
        }

        public Boolean ScreenSharingIsConnecting
        {
            get => m_screenSharingIsConnecting;
            private set {
                if (m_screenSharingIsConnecting == value) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                m_screenSharingIsConnecting = value;
                RaisePropertyChanged(() => ScreenSharingIsConnecting);
            }
        }
        public Boolean HasScreenSharingPresenterControl
        {
            get => m_hasScreenSharingPresenterControl;
            private set {
                if (m_hasScreenSharingPresenterControl == value) {
                    return;
                }

                if (m_isDisposed) {
                    return;
                }

                m_hasScreenSharingPresenterControl = value;
                RaisePropertyChanged(() => HasScreenSharingPresenterControl);
            }
        }



        /// <summary>
        /// Both are read through MasterViewModel.Instance on each access rather than cached, so
        /// they reflect whatever that instance holds at the time.
        /// </summary>
        public XPCommandManager CommandManager => MasterViewModel.Instance.Model.Main.CommandManager;
        public XPComponentTelephony Telephony => MasterViewModel.Instance.Telephony;

        /// <summary>
        /// CanSendAttachments and IsAttachmentsEnabled store and notify on every assignment, with
        /// no equality or disposal guard.
        /// </summary>
        public Boolean CanSendAttachments
        {
            get => m_canSendAttachments;
            private set
            {
                m_canSendAttachments = value;
                RaisePropertyChanged(() => CanSendAttachments);
            }
        }

        public Boolean IsAttachmentsEnabled
        {
            get => m_isAttachmentsEnabled;
            private set
            {
                m_isAttachmentsEnabled = value;
                RaisePropertyChanged(() => IsAttachmentsEnabled);
            }
        }

        public Boolean IsClosed
        {
            get => m_isClosed;
            // No disposal guard here. After a real change, the additional-info button and the chat
            // accept visibility are recomputed, once listeners have already seen the new IsClosed.
            private set {
                if (m_isClosed == value) {
                    return;
                }

                m_isClosed = value;
                RaisePropertyChanged(() => IsClosed);
                SetIsAdditionalInfoButtonVisible();
                SetIsChatAcceptVisible();
            }
        }

        /// <summary>
        /// This flag and the ones that follow, down to IsCTIConference, skip only unchanged values.
        /// Unlike most setters above, they still store and notify after disposal.
        /// </summary>
        public Boolean IsClosedOrScheduled
        {
            get => m_isClosedOrScheduled;
            private set {
                if (m_isClosedOrScheduled == value) {
                    return;
                }

                m_isClosedOrScheduled = value;
                RaisePropertyChanged(() => IsClosedOrScheduled);
            }
        }

        public Boolean IsModerator
        {
            get => m_isModerator;
            private set {
                if (m_isModerator == value) {
                    return;
                }

                m_isModerator = value;
                RaisePropertyChanged(() => IsModerator);
            }
        }
        public Boolean IsMeeting {
            get => m_isMeeting;
            private set {
                if (m_isMeeting == value) {
                    return;
                }

                m_isMeeting = value;
                RaisePropertyChanged(() => IsMeeting);
            }
        }

        public Boolean CanSetSubject {
            get => m_canSetSubject;
            private set {
                if (m_canSetSubject == value) {
                    return;
                }

                m_canSetSubject = value;
                RaisePropertyChanged(() => CanSetSubject);
            }
        }

        /// <summary>
        /// This setter and the next three are public, unlike most flags in this class, so outside
        /// code can change them directly.
        /// </summary>
        public Boolean IsAdditionalInfoButtonVisible {
            get => m_isAdditionalInfoButtonVisible;
            set {
                if (m_isAdditionalInfoButtonVisible == value) {
                    return;
                }

                m_isAdditionalInfoButtonVisible = value;
                RaisePropertyChanged(() => IsAdditionalInfoButtonVisible);
            }
        }

        public Boolean IsStartMeetingButtonVisible {
            get => m_isStartMeetingButtonVisible;
            set {
                if (m_isStartMeetingButtonVisible == value) {
                    return;
                }

                m_isStartMeetingButtonVisible = value;
                RaisePropertyChanged(() => IsStartMeetingButtonVisible);
            }
        }

        public Boolean IsStartMeetingPopupVisible {
            get => m_isStartMeetingPopupVisible;
            set {
                if (m_isStartMeetingPopupVisible == value) {
                    return;
                }

                m_isStartMeetingPopupVisible = value;
                RaisePropertyChanged(() => IsStartMeetingPopupVisible);
            }
        }

        public Boolean IsCTIConference {
            get => m_isCTIConference;
            set {
                if (m_isCTIConference == value) {
                    return;
                }

                m_isCTIConference = value;
                RaisePropertyChanged(() => IsCTIConference);
            }
        }

        /// <summary>
        /// Created on first read and then kept in the field, so every read returns the same command
        /// instance. ShowActionsMenu receives a three-item tuple as its parameter.
        /// </summary>
        public ICommand ShowActionsMenuCommand => m_showActionsMenuCommand ?? (m_showActionsMenuCommand = new RelayCommand<Tuple<Object, Object, Object>>(ShowActionsMenu));

        /// <summary>
        /// Also created lazily and cached. CanPopInOut is the can-execute check that decides
        /// whether PopInOut may run.
        /// </summary>
        public ICommand PopInOutCommand => m_popInOutCommand ?? (m_popInOutCommand = new RelayCommand(PopInOut, CanPopInOut));
    }
}
