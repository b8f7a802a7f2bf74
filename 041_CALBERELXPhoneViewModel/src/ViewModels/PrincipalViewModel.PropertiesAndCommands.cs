/*
 * Exposes the main client window's bindable state and commands: notification text, the tray
 * tooltip, the presence appointment patterns used by taskbar thumb buttons, and relay commands
 * that forward to private handlers. Property setters skip unchanged values and raise change
 * notifications, and command properties build their command on first read and return that same
 * instance afterwards. Taskbar badges and presence changes reach the view through one-way binding
 * bridges that are replaced on each hookup. Hotkeys arrive as raw message parameters, are decoded
 * and passed with the open conversations to a hotkey manager, and the type of its result picks the
 * window action. Most paths read shared state through MasterViewModel.Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.ClientSync;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.DesktopSharing;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.MessengerArgs;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Unity;

using Application = System.Windows.Application;
using System.Windows;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Basic model of the client used for layout handling.
    /// </summary>
    /// <remarks>
    /// At the moment this class still has a lot of dependencies to objects from the model layer, viewmodel classes, commands,...
    /// Most of these dependencies should be removed and replaced through abstraction to reduce cross-layer coupling and make the code testable.
    /// </remarks>
    public sealed partial class PrincipalViewModel : ViewModel
    {
        private bool m_coreConfigDone;


        /// <summary>The notification message</summary>
        public string NotificationMessage
        {
            get
            {
                return m_notificationMessage;
            }
            set
            {
                // String equality compares values, so assigning the same text again raises no
                // notification and leaves the link text untouched.
                if (m_notificationMessage == value)
                    return;
                m_notificationMessage = value;
                // The link text is cleared on every new message, so a caller that wants a link
                // with a message must set NotificationMessageLinkText after setting
                // NotificationMessage; the reverse order loses the link.
                this.NotificationMessageLinkText = string.Empty;
                RaisePropertyChanged(() => NotificationMessage);
            }
        }

        public string NotificationMessageLinkText
        {
            get
            {
                return m_notificationMessageLinkText;
            }
            set
            {
                if (m_notificationMessageLinkText == value)
                    return;
                m_notificationMessageLinkText = value;
                RaisePropertyChanged(() => NotificationMessageLinkText);
            }
        }

        public ICommand NotificationMessageHyperLinkCommand
        {
            get
            {
                return m_notificationMessageHyperLinkCommand;
            }
            set
            {
                // Unlike the other setters there is no equality check here, so assigning the same
                // command again still raises a change notification.
                m_notificationMessageHyperLinkCommand = value;
                RaisePropertyChanged(() => NotificationMessageHyperLinkCommand);
            }
        }
        
        /// <summary>
        /// Whether the conversations pane has been collapsed by the user (with shift+tab).
        /// </summary>
        public bool IsConversationsPanelCollapsed
        {
            get { return m_isConversationsPanelCollapsed; }
            set
            {
                if (m_isConversationsPanelCollapsed == value)
                    return;
                m_isConversationsPanelCollapsed = value;

                RaisePropertyChanged(() => IsConversationsPanelCollapsed);
            }
        }

        public IAUPAppointmentPattern AppointmentPatternAvailable
        {
            get { return m_appointmentPatternAvailable; }
            set
            {
                // The comparison is by reference, since interface types carry no overloaded
                // equality. A different instance describing the same pattern still raises a
                // notification and re-evaluation of the thumb button command that reads this
                // property.
                if (m_appointmentPatternAvailable == value)
                    return;
                m_appointmentPatternAvailable = value;
                RaisePropertyChanged(() => AppointmentPatternAvailable);
            }
        }

        public IAUPAppointmentPattern AppointmentPatternBreak
        {
            get { return m_appointmentPatternBreak; }
            set
            {
                if (m_appointmentPatternBreak == value)
                    return;
                m_appointmentPatternBreak = value;
                RaisePropertyChanged(() => AppointmentPatternBreak);
            }
        }

        public IAUPAppointmentPattern AppointmentPatternDoNotDisturb
        {
            get { return m_appointmentPatternDoNotDisturb; }
            set
            {
                if (m_appointmentPatternDoNotDisturb == value)
                    return;
                m_appointmentPatternDoNotDisturb = value;
                RaisePropertyChanged(() => AppointmentPatternDoNotDisturb);
            }
        }

        /// <summary>The tray icon tool tip.</summary>
        public string TrayIconToolTip
        {
            get
            {
                return m_trayIconToolTip;
            }
            set
            {
                if (m_trayIconToolTip == value)
                    return;
                m_trayIconToolTip = value;
                RaisePropertyChanged(() => TrayIconToolTip);
            }
        }

        /// <summary>
        /// The current guid of the local softphone. Null if there is no local softphone connection.
        /// </summary>
        public ATGuid? SoftphoneGuid
        {
            // Null whenever no softphone client is held; otherwise the guid the client reports at
            // the moment of reading.
            get { return m_softphone?.SoftphoneGuid; }
        }

        public void ResetPauseHIDNotification()
        {
            // With the nullable state at null, the next SetPauseHIDPhoneNotification call sends a
            // message whether it receives true or false, because null equals neither.
            m_pauseHIDPhone = null;
        }

        /// <summary>
        /// We may receive an update of LyncShowPauseHIDPhoneHint for the same state.
        /// Here we check whether we are not in the lync state we were before and send a notification if needed.
        /// </summary>
        public void SetPauseHIDPhoneNotification(bool a_pause)
        {
            // Repeated updates with the same value are dropped. For example, with the state at
            // true a second true returns here, while a following false stores false and sends the
            // resume message.
            if (m_pauseHIDPhone == a_pause)
                return;

            m_pauseHIDPhone = a_pause;

            if (a_pause)
            {
                // Only the second element of the evaluated tuple is used; when it is null, "?" is
                // put into the formatted message in its place.
                var (_, auRecord) = EvaluatePauseHIDPhone(m_lyncMonitor);

                // Only recipients registered on the NotificationMessage token receive this string;
                // in this class that text ends up as the notification shown to the user.
                Messenger.Default.Send(string.Format(Resource.Principal_PauseHIDPhoneNotification, auRecord ?? "?"), MessengerToken.NotificationMessage);
            }
            else
            {
                Messenger.Default.Send(Resource.Principal_ResumeFromPauseHIDPhoneNotification, MessengerToken.NotificationMessage);
            }
        }

        /// <summary>Gets the command for shifting the navigation items.</summary>
        public ICommand SelectCategoryCommand
        {
            get
            {
                // The null-coalescing assignment builds the command once, so every binding that
                // reads the property shares one instance.
                return m_selectCategoryCommand
                    ?? (m_selectCategoryCommand = new RelayCommand(() => ShiftNavigationItems()));
            }
        }
        /// <summary>Gets or sets command for opening the DeviceManager.</summary>
        public ICommand OpenDeviceManagerCommand
        {
            get
            {
                return m_openDeviceManagerCommand
                    ?? (m_openDeviceManagerCommand = new RelayCommand(this.OpenDeviceManager));
            }
        }

        /// <summary>Gets or sets command for clearing the note.</summary>
        public ICommand ClearNoteCommand
        {
            get
            {
                return m_clearNoteCommand
                    ?? (m_clearNoteCommand = new RelayCommand<DependencyObject>(a =>
                    {
                        // The DependencyObject supplied by the binding as command parameter is
                        // passed on unchanged to ClearCompanyInfo.
                        ClearCompanyInfo(a);
                    })
                );
            }
        }

        /// <summary>Gets or sets command for command for switching view to status textbox.</summary>
        public ICommand ShowStatusTextboxCommand
        {
            get
            {
                return m_showStatusTextboxCommand
                    ?? (m_showStatusTextboxCommand = new RelayCommand<XToggleButton>(ShowStatusTextbox));
            }
        }

        /// <summary>Gets or sets command for editing the company info.</summary>
        public ICommand SetCompanyInfoCommand
        {
            get
            {
                // The can-execute predicate gets the same tuple parameter; with the MvvmLight WPF
                // relay command, WPF re-queries it on its own requery events, so the bound
                // control's enabled state follows CanSetCompanyInfo.
                return m_setCompanyInfoCommand
                    ?? (m_setCompanyInfoCommand = new RelayCommand<Tuple<object, object>>(
                                            p => SetCompanyInfo(p),
                                            p => CanSetCompanyInfo(p))
                    );
            }
        }

        /// <summary>Gets or sets command for restoring the status text.</summary>
        public ICommand RestoreCompanyInfoCommand
        {
            get
            {
                return m_restoreCompanyInfoCommand
                    ?? (m_restoreCompanyInfoCommand = new RelayCommand<System.Windows.Controls.TextBox>(
                        t =>
                        {
                            // The TextBox given as command parameter is handed to
                            // RestoreCompanyInfo as is.
                            RestoreCompanyInfo(t);
                        })
                    );
            }
        }

        /// <summary>Gets or sets command for showing help.</summary>
        public ICommand OpenHelpCommand
        {
            get
            {
                return m_openHelpCommand
                    ?? (m_openHelpCommand = new RelayCommand(OpenHelp));
            }
        }

        /// <summary>Gets or sets command for closing window.</summary>
        public ICommand CloseWindowCommand
        {
            get
            {
                return m_closeWindowCommand
                    ?? (m_closeWindowCommand = new RelayCommand(this.CloseWindow));
            }
        }

        /// <summary>Gets the command for switching the XPhone client to online mode</summary>
        public ATCommandVM SwitchToOnlineModeCommand
        {
            get
            {
                // SynchronizationContext.Current is captured on the first read only, so the
                // context of the thread that first reads this property is the one the command view
                // model keeps.
                return m_switchToOnlineModeCommand ?? (
                m_switchToOnlineModeCommand = new ATCommandVM(ComponentServer.SwitchToOnlineModeCommand, SynchronizationContext.Current));
            }
        }

        #region Thumb Buttons

        /// <summary>
        /// Gets the command for the thumb button for setting the presence to break.
        /// </summary>
        public ICommand ThumbButtonBreakCommand
        {
            get
            {
                // The predicate reads the pattern each time it is queried, so the button is
                // disabled while the pattern is null; the action reads the pattern again at
                // execution and passes that value to ThumbButtonSetPresence.
                return m_thumbButtonBreakCommand ?? (m_thumbButtonBreakCommand = new RelayCommand(() => ThumbButtonSetPresence(AppointmentPatternBreak), () => AppointmentPatternBreak != null));
            }
        }

        /// <summary>
        /// Gets the command for the thumb button for setting the presence to available.
        /// </summary>
        public ICommand ThumbButtonAvailableCommand
        {
            get
            {
                // Same scheme as the break button: enabled only while the available pattern is not
                // null, which is read again when the command runs.
                return m_thumbButtonAvailableCommand ?? (m_thumbButtonAvailableCommand = new RelayCommand(() => ThumbButtonSetPresence(AppointmentPatternAvailable), () => AppointmentPatternAvailable != null));
            }
        }

        /// <summary>
        /// Gets the command for the thumb button for setting the presence to do not disturb.
        /// </summary>
        public ICommand ThumbButtonDoNotDisturbCommand
        {
            get
            {
                // Same scheme for do-not-disturb: the predicate and the action each read the
                // pattern at the time they run.
                return m_thumbButtonDoNotDisturbCommand ?? (m_thumbButtonDoNotDisturbCommand = new RelayCommand(() => ThumbButtonSetPresence(AppointmentPatternDoNotDisturb), () => AppointmentPatternDoNotDisturb != null));
            }
        }

        #endregion Thumb Buttons

        /// <summary>Gets the command for showing the forwarding configuration.</summary>
        public ICommand OpenForwardingConfigurationCommand
        {
            get
            {
                return m_openForwardingConfigurationCommand ?? (m_openForwardingConfigurationCommand = new RelayCommand(this.OpenForwardingConfiguration));
            }
        }

        /// <summary>Gets the command for showing the presence status configuration.</summary>
        public ICommand OpenPresenceStatusCommand { get; set; }

        /// <summary>Gets the command for setting the presence of a contact.</summary>
        public ICommand SetContactPresenceCommand
        {
            get
            {
                // The contact comes from the command parameter; SetContactPresence ignores a null
                // contact.
                return m_setContactPresenceCommand ?? (m_setContactPresenceCommand = new RelayCommand<XPContact>(SetContactPresence));
            }
        }

        /// <summary>Gets command for opening the settings.</summary>
        public ICommand OpenSettingsCommand
        {
            get
            {
                return m_openSettingsCommand ?? (m_openSettingsCommand = new RelayCommand(OpenSettings));
            }
        }

        /// <summary>Gets command for opening the new adhoc meeting.</summary>
        public ICommand NewAdhocMeetingCommand
        {
            get
            {
                return m_newAdhocMeetingCommand ?? (m_newAdhocMeetingCommand = new RelayCommand(CreateNewAdhocMeeting));
            }
        }

        /// <summary>
        /// Gets command for opening  a new reminder
        /// </summary>
        public ICommand NewReminderCommand
        {
            get { return m_newReminderCommand ?? (m_newReminderCommand = new RelayCommand(CreateNewReminder)); }
        }

        /// <summary>Gets command to activate Do Not Disturb .</summary>
        public ICommand ActivateCallProtectionCommand
        {
            get { return m_activateCallProtectionCommand ?? (m_activateCallProtectionCommand = new RelayCommand(ActivateDnd)); }
        }

        public void OpenOwnContactCard()
        {
            try
            {
                // Builds a card model for the user's own contact with no flags. The card is owned
                // by the main window and sent to the application controller, which opens it.
                XPContactCard contactcard = MasterViewModel.Instance.Contacts.CreateContactCardModel(MasterViewModel.Instance.Contacts.Self, XPContactCardFlags.None, true);
                OpenContactCardArgs args = new OpenContactCardArgs { Owner = Application.Current.MainWindow, ExecutedFromTeamPanel = false, Model = contactcard };
                MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.OpenContactCard, args);
            }
            catch (Exception e)
            {
                // Any failure while building or sending the card is logged and swallowed, so the
                // command never throws back into the view.
                Logger.ERROR(e);
            }
        }


        public void JournalEntryCounterChangedAction(Action<object> a_destinationAction)
        {
            // The previous bridge, if any, is disposed first, so only the latest callback stays
            // wired to the journal counter; calling this again replaces the callback rather than
            // adding a second one.
            m_journalTaskbarBadge?.Dispose();
            // The property to watch is passed by the name of its dependency property, and the
            // bridge forwards each change of that value to the given action.
            m_journalTaskbarBadge = new ManualOneWayBindingBridge(MasterViewModel.Instance.Journal.NewEntriesCounter, XPJournalNewEntriesCounter.NewEntriesCountProperty.Name, a_destinationAction);
            m_journalTaskbarBadge.Start();
        }


        public void ExpiredReminderCounterChangedAction(Action<object> a_destinationAction)
        {
            m_reminderTaskbarBadge?.Dispose();
            // Same replace-then-start scheme as the journal badge, watching the expired reminder
            // count.
            m_reminderTaskbarBadge = new ManualOneWayBindingBridge(MasterViewModel.Instance.Contacts.Reminder, XPReminder.ExpiredEntriesCountProperty.Name, a_destinationAction);
            m_reminderTaskbarBadge.Start();
        }


        public void PresenceStatusChangedAction(Action<object> a_destinationAction)
        {
            m_presenceStatusBridge?.Dispose();
            // Same scheme for the user presence; the given action receives each new presence
            // value.
            m_presenceStatusBridge = new ManualOneWayBindingBridge(MasterViewModel.Instance.Presence, XPComponentPresence.UserPresenceProperty.Name, a_destinationAction);
            m_presenceStatusBridge.Start();
        }


        public void ActiveMeetingsCountChangedAction(Action<object> a_destinationAction)
        {
            m_activeMeetingsTaskbarBadge?.Dispose();
            // Same scheme for the meeting counter property of the meeting component.
            m_activeMeetingsTaskbarBadge = new ManualOneWayBindingBridge(MasterViewModel.Instance.Meeting, XPComponentMeeting.MeetingCounterProperty.Name, a_destinationAction);
            m_activeMeetingsTaskbarBadge.Start();
        }

        public int CalculateBadgeCounter()
        {
            // Sums three independent counts. For example, 2 new journal entries, 1 expired
            // reminder and 3 active meetings give a badge of 6.
            return MasterViewModel.Instance.Journal.NewEntriesCounter.NewEntriesCount + MasterViewModel.Instance.Contacts.Reminder.ExpiredEntriesCount + GetActiveMeetingsCount();
        }

        private int GetActiveMeetingsCount()
        {
            // The active meeting count is the third item of the meeting counter tuple.
            return MasterViewModel.Instance.Meeting.MeetingCounter.Item3;
        }

        public void UpdateTrayIconTooltip()
        {
            TrayIconToolTip = GetTooltipText();
        }

        private string GetTooltipText()
        {
            // Journal text takes precedence over presence. For example, 3 new entries give the
            // formatted plural text followed by " - " and the application title; with no new
            // entries the presence team status text is used instead.
            string result = GetJournalTooltip();
            if (!string.IsNullOrEmpty(result))
            {
                return result + " - " + Resource.Application_Title;
            }

            var info = GetPresenceStatus();
            return info.TeamStatusText + " - " + Resource.Application_Title;
        }

        private string GetJournalTooltip()
        {
            int jecnt = MasterViewModel.Instance.Journal.NewEntriesCounter.NewEntriesCount;
            // Zero or a negative count returns an empty string, which GetTooltipText treats as no
            // journal text and falls back to presence.
            if (jecnt <= 0)
            {
                return "";
            }
            else if (jecnt == 1)
            {
                // Exactly one entry uses the singular resource; counts of two or more are
                // formatted into the plural resource.
                return Resource.TrayIconTooltipNewJournalEntry;
            }
            else
            {
                return string.Format(Resource.TrayIconTooltipNewJournalEntries, jecnt);
            }
        }

        public void DoHideClientOnStartup()
        {
            // The window is hidden before the ClientHidden message is broadcast, so recipients see
            // the client already hidden.
            HideMainWindow();
            Messenger.Default.Send(ViewControllerMessage.ClientHidden());
        }

        /// <summary>
        /// Respond to hotkey action.
        /// </summary>
        /// <param name="a_window">Window (needed for some hotkeys).</param>
        /// <param name="a_lParam">Parameters.</param>
        public async Task ProcessHotkeyAsync(Window a_window, IntPtr a_lParam)
        {
            // While the configuration dialog is open every hotkey is ignored, including the ones
            // that would show or hide the window.
            if (MasterViewModel.Instance.ApplicationController.IsConfigurationDialogOpen)
                return;

            var mods = HotkeyHandler.KeyModifiersFromIntPtr(a_lParam);
            var key = HotkeyHandler.KeyFromIntPtr(a_lParam);
            // Only conversation items that hold a conversation are passed to the manager, in their
            // navigation order.
            var conversations = NavigationItems.OfType<ConversationNavigationItem>().Where(a_c => a_c.Conversation != null).Select(a_c => a_c.Conversation).ToList();
            var result = await m_hotkeyManager.ProcessHotkey(mods, key, conversations);
            // A result of any type not matched below causes no action here.
            switch (result)
            {
                case HotkeyManager.ActivateWindowResult _:
                    // Toggles the window: if it is active and in normal state it is minimized,
                    // otherwise it is brought to the front with the second argument false.
                    if (a_window.IsActive && a_window.WindowState == WindowState.Normal)
                    {
                        a_window.WindowState = WindowState.Minimized;
                    }
                    else
                    {
                        //Bring Commander to Foreground
                        ActivateApplicationWindow(a_window, false);
                    }
                    break;

                case HotkeyManager.ShiftNavigationItemsResult _:
                    // Shifting happens only when the window is active and in normal state; the
                    // same hotkey does nothing while the window is minimized or in the background.
                    if (a_window.IsActive && a_window.WindowState == WindowState.Normal)
                    {
                        //Shift list of contacts and conversations
                        ShiftNavigationItems();
                    }
                    break;

                case HotkeyManager.TeamDeskAvailableNotAvailableResult _:
                    SetTeamDeskStateToAvailableOrUnavailableByHotkey();
                    break;

                case HotkeyManager.TeamDeskWrapUpResult _:
                    SetTeamDeskStateToWrapUpByHotkey();
                    break;

                case HotkeyManager.CallHotKeyPressedResult callHotKeyPressedResult:
                    // The window comes to the front only when the result allows activation and the
                    // client configuration asks for it on phone calls; whether a call is in
                    // progress is passed along.
                    if (callHotKeyPressedResult.CanActivate)
                    {
                        if (MasterViewModel.Instance.ClientConfiguration.CommanderBringToFrontOnPhoneCall)
                        {
                            ActivateApplicationWindow(a_window, callHotKeyPressedResult.CallInProgress);
                        }
                    }
                    // Runs for every call hotkey, whether or not the window was activated; nothing
                    // is reset when no sharer exists.
                    MasterViewModel.Instance.Model.Main.ConversationManager.GetWdsSharer()?.ResetCtrlLevel();
                    break;
            }
        }

        /// <summary>Retrieves presence status from model. </summary>
        public AUPAppointmentInfo GetPresenceStatus()
        {
            // Returns the current appointment info of the user presence held by the shared
            // presence component.
            return MasterViewModel.Instance.Presence.UserPresence.CurrentInfo;
        }

        /// <summary>
        /// Method for initialise the Xphone window.
        /// </summary>
        /// <param name="a_principal">The new window.</param>
        public void SetWindow(Window a_principal)
        {
            // The window becomes the hotkey handler's target before the hotkeys are registered;
            // each call re-targets and registers again.
            HotkeyHandler.Target = a_principal;
            m_hotkeyManager.RegisterHotkeys();
        }

        /// <summary>
        /// Called when view noticed ShouldHide event.
        /// </summary>
        public void TakeNotice()
        {
            // Clearing the flag acknowledges that the view has handled the hide request.
            m_shouldHide = false;
        }

        #region Internal Implementation

        /// <summary>
        /// Select a navigation item by index. Takes the visibility of navigation items into account
        /// </summary>
        /// <param name="a_index">Index of the entry to select</param>
        public void SelectNavigationItemByIndex(int a_index)
        {
            // Root navigation items are always kept; any other item is kept only if it is a
            // conversation item whose conversation is neither collapsed nor popped out of the main
            // window. For example, with [root, collapsed A, B] the list is [root, B] and index 1
            // selects B.
            var list = NavigationItems.Where(a_n => a_n.Type != NavigationItemType.RootNavigation ? (a_n as ConversationNavigationItem) != null && !((a_n as ConversationNavigationItem).Conversation.IsCollapsed || ((CtrlConversationViewModel)a_n.View.DataContext).IsPoppedOut) : true).ToList();
            // An index at or past the number of visible items leaves the selection unchanged.
            if (list.Count > a_index)
            {
                SelectedItem = list[a_index];
            }
        }

        /// <summary>
        /// Gets the Softphone.
        /// </summary>
        internal IATTSoftphoneClient Softphone
        {
            get { return m_softphone; }
        }

        internal ATTSoftphoneClientConfigModel SoftphoneConfig
        {
            get { return m_softphoneConfig; }
        }

        internal bool IsSoftphoneActive()
        {
            // Without a client connector connection the softphone counts as inactive, whatever the
            // softphone client reports.
            if (!MasterViewModel.Instance.IsClientConnectorConnected())
            {
                return false;
            }

            // The field is copied once so the null check and the property read use the same
            // reference.
            var softphone = m_softphone;
            return softphone != null && softphone.IsLocalSoftphoneActive;
        }

        internal bool IsAnyDeviceActive()
        {
            var device = MasterViewModel.Instance.Telephony?.ActiveDevice;
            // True only when the active device counts as any device and its line reports active
            // calls.
            return device.IsAnyDevice() && device.Line.HasActiveCalls();

        }

        internal void ConversationPoppedInOrOut(XPConversation a_conversation, bool a_poppedOut)
        {
            // A conversation with no navigation item is ignored.
            ConversationNavigationItem navItem = GetConversationNavigationItem(a_conversation);

            if (navItem == null)
                return;

            // Popping out removes the item from the activation list, so it is no longer selected
            // by activation; popping back in selects it in the main window.
            if (a_poppedOut)
            {
                RemoveFromNavigationItemsActivationList(navItem);
            }
            else
            {
                SelectedItem = navItem;
            }
        }

        internal void ConversationIsCollapsedChanged(XPConversation a_conversation)
        {
            ConversationNavigationItem navItem = GetConversationNavigationItem(a_conversation);

            if (navItem == null)
                return;

            // Only collapsing acts here; expanding a conversation does not put it back into the
            // activation list.
            if (a_conversation.IsCollapsed)
                RemoveFromNavigationItemsActivationList(navItem);
        }

        #endregion

        #region Private Implementation

        private void OpenSettings()
        {
            // The view model itself is passed as sender with the open-configuration state; while
            // that dialog is open, hotkeys are ignored.
            MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.OpenConfiguration);
        }

        private async void CreateNewAdhocMeeting()
        {
            // The command sits in a using block and the await is inside it, so the command is
            // disposed only after the meeting has been created or the call has failed.
            using (var meetingNewCommand = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommand<XPEmptyContext>(ATCommandId.ConversationMeetingNew))
            {
                if (meetingNewCommand == null)
                    return;
                // The meeting is created only when the command is visible and executable for an
                // empty context; otherwise nothing happens.
                if (meetingNewCommand.IsVisible && meetingNewCommand.CanExecute(null))
                {
                    // Because the method is async void, an exception from this await is not
                    // returned to the caller but raised on the captured synchronization context.
                    await meetingNewCommand.ExecuteAsync();
                }
            }
        }

        private void CreateNewReminder()
        {
            using (var reminderNewCommand = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommand<XPEmptyContext>(ATCommandId.ReminderAdd))
            {
                if (reminderNewCommand == null)
                    return;

                // The command is used only as a visibility and permission check; the reminder is
                // created through ShowReminderDialog, not by running the command.
                if (reminderNewCommand.IsVisible && reminderNewCommand.CanExecute(null))
                {
                    ShowReminderDialog();
                }
            }
        }

        private async void ActivateDnd()
        {
            // Picks the first forwarding entry that can be set active and whose mode is
            // do-not-disturb; without such an entry nothing happens.
            var dnditem = ConsolidatedForwardingList.FirstOrDefault(x => x.Item1.CanSetActive && x.Item1.ForwardMode == ATTSimpleForwardMode.DoNotDisturb);
            if (dnditem == null)
                return;
            try
            {
                // The call protection dialog is requested first, then activation waits 1100 ms, so
                // the dialog is shown before the forwarding is switched on.
                Messenger.Default.Send(dnditem.Item1, ApplicationControllerState.OpenNewCallProtectionDialog);
                await Task.Delay(TimeSpan.FromMilliseconds(1100));
                await dnditem.Item1.SetActiveAsync();
            }
            catch (Exception e)
            {
                // Failures from sending, waiting or activating are logged and swallowed, since an
                // async void method has no caller to report to.
                Logger.ERROR(e);
            }
        }

        private void Journal_OnJournalMessage(object a_sender, ATEventArg<string> a_message)
        {
            // Going through the property setter clears any link text and notifies the view.
            this.NotificationMessage = a_message.Data;
        }

        private void Journal_OnJournalCallNotificationToOffice365(object sender, ATEventArg<Office365CallNotificationData> e)
        {
            // The message is sent from a task-pool thread rather than the caller's thread; an
            // exception inside the task is not observed here.
            Task.Factory.StartNew(() =>
            {
                Messenger.Default.Send(ViewControllerMessage.CreateOffice365CallNotification(e.Data));
            });
        }

        private static void SetContactPresence(XPContact a_contact)
        {
            if (a_contact != null)
            {
                // The controller gets a tuple of the contact, a presence object newly created for
                // the contact's Uri, and the main window as owner.
                MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.OpenContactPresenceInfo, Tuple.Create(a_contact, MasterViewModel.Instance.Presence.Create(a_contact.Uri, true), Application.Current.MainWindow));
            }
        }

        private void OpenForwardingConfiguration()
        {
            try
            {
                // Stops early when no forwarding is active or the active one has no device.
                var item = ActiveForwarding;
                if (item == null)
                    return;

                var lineModel = item.Item1.Device;
                if (lineModel == null)
                    return;

                // A line that is not an IATTLine yields null and skips the dialog.
                var line = lineModel.Line as IATTLine;
                // The configuration dialog is opened only when the line is an IATTLine and neither
                // the FEATURE_FORWARD nor the FEATURE_BUSY flag is read-only.
                if (line != null &&
                    !line.FeaturesReadonly.HasFlag(enumFeatures.FEATURE_FORWARD) &&
                    !line.FeaturesReadonly.HasFlag(enumFeatures.FEATURE_BUSY))
                {
                    Window configuration = null;
                    // The view factory hands the created window back through the callback, which
                    // stores it in the local variable.
                    Messenger.Default.Send(ViewFactoryCallbackMessage.CreateForwardingConfiguration(a_wnd => configuration = a_wnd));
                    // ShowDialog blocks until the user closes the window; only then is its view
                    // model cleaned up.
                    configuration.ShowDialog();
                    configuration.CleanUpViewModel();
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }

        private void CreateConsolidatedForwardingList()
        {
            try
            {
                var componentTelephony = ComponentTelephony;
                var localDevice = componentTelephony?.ActiveDevice;
                // Without an active device the list is left exactly as it was, not cleared.
                if (localDevice != null)
                {
                    var consolidatedForwarding = new List<Tuple<XPForwarding, string>>();
                    foreach (XPForwarding forwarding in componentTelephony.Forwarding)
                    {
                        // Every forwarding of the telephony component is added, paired with an
                        // empty string as second item.
                        consolidatedForwarding.Add(Tuple.Create(forwarding, ""));
                    }

                    Logger.INFO("CreateConsolidatedForwardingList");

                    // The list is wrapped in a read-only observable collection bound to the
                    // caller's synchronization context and replaces the previous one.
                    ConsolidatedForwardingList = new ATReadOnlyObservableCollectionVM<Tuple<XPForwarding, string>>(consolidatedForwarding, SynchronizationContext.Current);
                }
            }
            catch (Exception e)
            {
                // Errors during the build are logged, and ConsolidatedForwardingList then keeps
                // its old value.
                Logger.ERROR(e);
            }
        }

        #endregion
    }
}
