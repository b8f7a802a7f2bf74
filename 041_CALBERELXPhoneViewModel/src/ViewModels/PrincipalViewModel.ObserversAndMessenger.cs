/*
 * Connects the principal view model to model property changes and to messenger tokens, and handles
 * several of the events that result. RegisterOberserver uses three observers, and for each one it
 * registers all handlers before adding sources. m_observer covers server, telephony, presence,
 * contacts and the command manager. m_settingsObserver covers configuration. m_clientObserver
 * covers conversations, devices, device authentications and client state. RegisterMessenger
 * subscribes this instance to tokens for errors, notifications, softphone test calls, HID pause
 * requests and device selection. ShowDeviceAuthentications shows cloud PBX password dialogs one
 * after another, guarded against re-entry by m_inShowDeviceAuthentications.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Authentication;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.Classes;

namespace CALBEREL.XPhone.ViewModel.ViewModels {
    public sealed partial class PrincipalViewModel : ViewModel {

        #region  constructor & destructor

        /// <summary>
        /// Returns the first ConversationNavigationItem whose conversation equals the given one, or
        /// null if none matches. Items with a null Conversation are skipped, so Equals is never
        /// called on a null item.
        /// </summary>
        private ConversationNavigationItem GetConversationNavigationItem(XPConversation conversation) {
            return NavigationItems.OfType<ConversationNavigationItem>().FirstOrDefault(
                navigationItem => navigationItem.Conversation != null && navigationItem.Conversation.Equals(conversation));
        }

        /// <summary>
        ///     XPhone model observers registrieren
        /// </summary>
        private void RegisterOberserver() {
            m_observer.RegisterHandler<XPComponentServer>(XPComponentServer.ConnectionStateProperty, ComponentServer_ConnectionStateChanged);
            // IsOnline, IsOnlinePending and ActiveDeviceAuthentication changes all lead to the
            // same RefreshTelephonyState call, so one recomputation covers any of the three.
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.IsOnlineProperty, (GetSelf, GetChangeArgs) => { RefreshTelephonyState(); });
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.IsOnlinePendingProperty, (GetSelf, GetChangeArgs) => { RefreshTelephonyState(); });
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveDeviceAuthenticationProperty, (GetSelf, GetChangeArgs) => { RefreshTelephonyState(); });
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveDeviceProperty, ComponentTelephony_ActiveDeviceChanged);
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveDeviceOnlineProperty, ComponentTelephony_ActiveDeviceOnlineChanged);
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ActiveForwardingProperty, ComponentTelephony_ActiveForwardingChanged);
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.ForwardingProperty, ComponentTelephony_ForwardingChanged);
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.AgentStateProperty, ComponentTelephony_AgentStateChanged);
            m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.AgentProviderProperty, ComponentTelephony_AgentProviderChanged);
            // Presence IsOnline and IsEnabled share one handler, so either change takes the same
            // path.
            m_observer.RegisterHandler<XPComponentPresence>(XPComponentPresence.IsOnlineProperty, ComponentPresence_IsOnlineOrIsEnabledChanged);
            m_observer.RegisterHandler<XPComponentPresence>(XPComponentPresence.IsEnabledProperty, ComponentPresence_IsOnlineOrIsEnabledChanged);
            m_observer.RegisterHandler<XPComponentPresence>(XPComponentPresence.UserPresenceProperty, ComponentPresence_UserPresenceChanged);
            // LoggedInUser is reread from MasterViewModel.Instance.Contacts.Self rather than taken
            // from the sender argument.
            m_observer.RegisterHandler<XPComponentContacts>(XPComponentContacts.SelfProperty, (contacts, args) => LoggedInUser = MasterViewModel.Instance.Contacts.Self );
            m_observer.RegisterHandler<XPCommandManager>(XPCommandManager.CommandExecuteExceptionProperty, CommandManager_CommandExecuteException);
            m_observer.RegisterHandler<LyncMonitor>(LyncMonitor.IsLyncRunningProperty, LyncMonitor_IsLyncRunningChanged);
            // No source is added in this method for the ATTSoftphoneTestCall, config model, audio
            // device collection and IATTSoftphoneClient handlers. SoftphoneTestCall adds the test
            // call as a source with AddOrReplaceSource when one is made.
            m_observer.RegisterHandler<ATTSoftphoneTestCall>(ATTSoftphoneTestCall.StateProperty, SoftphoneTestCall_StateChanged);
            m_observer.RegisterHandler<ATTSoftphoneClientConfigModel>(ATTSoftphoneClientConfigModel.SelectedDeviceProperty, (ATTSoftphoneClientConfigModel model, PropertyChangedEventArgs args) => SetConsolidatedDeviceSelection());
            // Each UpdateConsolidatedDeviceCollection caller passes its own label string, such as
            // this one, the telephony devices label, or "RaisePauseHIDPhone".
            m_observer.RegisterHandler<ATReadOnlyObservableCollection<ATTAudioDeviceConfig>>(ATReadOnlyObservableCollection<ATTAudioDeviceConfig>.ItemProperty, (ATReadOnlyObservableCollection<ATTAudioDeviceConfig> devices, PropertyChangedEventArgs args) => UpdateConsolidatedDeviceCollection("ATTSoftphoneClientConfigModel.Devices"));
            m_observer.RegisterHandler<IATTSoftphoneClient>(p => p.HIDPhoneState, Softphone_HIDPhoneStateChanged);
            // Every source of m_observer is added here with a second argument of 0, after all of
            // its handlers exist. The trailing comments name the events each source is expected to
            // deliver.
            m_observer.AddSource(MasterViewModel.Instance.Contacts, 0); // SelfChanged
            m_observer.AddSource(ComponentServer, 0); // ConnectionStateChanged
            m_observer.AddSource(ComponentTelephony, 0); // IsOnlineChanged, IsOnlinePendingChanged, ActiveDeviceChanged, ActiveForwardingChanged, AgentStateChanged
            m_observer.AddSource(MasterViewModel.Instance.Presence, 0); // IsOnlineChanged, IsEnabledChanged, UserPresenceChanged
            m_observer.AddSource(CommandManager, 0);  //  CommandExecuteExceptionChanged


            // MasterData and Voicemail changes assign nothing. They only re-raise PropertyChanged
            // for LoggedInUser so that bindings read it again.
            m_settingsObserver.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.MasterDataProperty, (configuration, args) => RaisePropertyChanged(() => LoggedInUser));
            m_settingsObserver.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.VoicemailProperty, (configuration, args) => RaisePropertyChanged(() => LoggedInUser));
            m_settingsObserver.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.ClientTemplateProperty, (configuration, args) => ClientTemplateChanged());
            m_settingsObserver.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.WorkplaceProperty, WorkplaceChanged);
            m_settingsObserver.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.AppDataRoamingProperty, (configuration, args) => DataRoamingChanged());
            m_settingsObserver.AddSource(MasterViewModel.Instance.Configuration);

            m_clientObserver.RegisterHandler<ATReadOnlyObservableCollection<XPConversation>>(ATReadOnlyObservableCollection<XPConversation>.ItemProperty, Conversation_ItemChanged);
            m_clientObserver.RegisterHandler<ATReadOnlyObservableCollection<IXPDevice>>(ATReadOnlyObservableCollection<IXPDevice>.ItemProperty, (ATReadOnlyObservableCollection<IXPDevice> devices, PropertyChangedEventArgs args) => UpdateConsolidatedDeviceCollection("XPComponentTelephony.Devices"));
            // Changes to the DeviceAuthentication collection, and IsNoticed changes on each of its
            // items, both call ShowDeviceAuthentications(false). That walks through every
            // authentication not yet noticed.
            m_clientObserver.RegisterAutoObservableCollectionHandler<XPComponentTelephony, XPDeviceAuthentication>(XPComponentTelephony.DeviceAuthenticationProperty, null, (s, o, c) => ShowDeviceAuthentications(false), a_registerItemObserver: a => {
                a.RegisterHandler<XPDeviceAuthentication>(XPDeviceAuthentication.IsNoticedProperty, (s, c) => ShowDeviceAuthentications(false));
            });
            m_clientObserver.RegisterHandler<XPhoneClient>(XPhoneClient.StateProperty, XPhoneClient_StateChanged);
            // Conversations and Devices feed the item handlers above. ComponentTelephony feeds the
            // DeviceAuthentication handler, and the client model feeds the StateProperty handler.
            m_clientObserver.AddSource(MasterViewModel.Instance.Model.Main.ConversationManager.Conversations);
            m_clientObserver.AddSource(ComponentTelephony.Devices);
            m_clientObserver.AddSource(ComponentTelephony);
            m_clientObserver.AddSource(MasterViewModel.Instance.Model);
        }

        /// <summary>
        /// Aktion beim Wechsel des Connectionstates.
        /// Pfrüft ob der Webview funktioniert sowie die Datum/Uhrzeit
        /// </summary>
        private void XPhoneClient_StateChanged(XPhoneClient a_arg1, PropertyChangedEventArgs a_arg2) {
            // Only the OnlineAndRunning state triggers the checks; every other state change is
            // ignored here.
            if (MasterViewModel.Instance.Model.State == XPClientState.OnlineAndRunning) {
                ValidateDateTime();
                IsWebView2Available();
            }
        }

        /// <summary>
        /// Überprüft die Datum/Uhrzeit
        /// </summary>
        private void ValidateDateTime() {
            // Any exception from IsClientDateTimeValid is swallowed, and ErrorMessage is left
            // unchanged.
            try {
                if (!MasterViewModel.Instance.Configuration.IsClientDateTimeValid()) {
                    ErrorMessage = Properties.Resource.Principal_ClientDateTimeInvalid;
                }
            } catch {
                // Ignored
            }
        }

        /// <summary>
        /// Überprüft ob für Meetings, Dashboards oder beide Webview2 konfiguriert ist
        /// Wenn der Webview nicht korrekt installiert ist wird eine Fehlermeldung angezeigt
        /// </summary>
        private void IsWebView2Available() {
            // The flag is set before the checks run. Later transitions back to OnlineAndRunning
            // skip them while the flag stays true.
            if (m_webView2AvailabilityChecked) {
                return;
            }
            m_webView2AvailabilityChecked = true;
            // The combined message takes precedence. For example, if meetings are enabled but
            // unavailable and dashboards are fine, Principal_NoWebViewMeetings is set. If neither
            // case applies, ErrorMessage is not touched.
            if (ConfigurationWebView2Helper.IsMeetingEnabledButNotAvailable() && ConfigurationWebView2Helper.IsDashboardEnabledButNotAvailable()) {
                ErrorMessage = Properties.Resource.Principal_NoWebViewMeetingsDashboard;
            } else if (ConfigurationWebView2Helper.IsMeetingEnabledButNotAvailable()) {
                ErrorMessage = Properties.Resource.Principal_NoWebViewMeetings;
            } else if (ConfigurationWebView2Helper.IsDashboardEnabledButNotAvailable()) {
                ErrorMessage = Properties.Resource.Principal_NoWebViewDashboard;
            }
        }

        /// <summary>
        ///     XP-View Messenger Token registrieren
        /// </summary>
        private void RegisterMessenger() {
            Messenger.Default.Register<string>(this, MessengerToken.ShowBusyLight, a_args => {
                PresenceExternalClientConnect.Instance.PlayBusyLight(a_args);
            });
            // registerd from child viewmodels. e.g.: log in view, log in pwd view, setup...
            Messenger.Default.Register<string>(this, MessengerToken.ShowError, ErrorMessageProcessing);
            // ShowError is registered for both string and Exception payloads, and the messenger
            // dispatches by payload type. SoftphoneTestCall's catch block sends a string on
            // ShowError, which arrives back here.
            Messenger.Default.Register<Exception>(this, MessengerToken.ShowError, ErrorMessageProcessing);
            // The plain string payload sets only the text and leaves the hyperlink text and
            // command as they were. The MessageWithHyperLink registration below sets all three.
            Messenger.Default.Register<string>(this, MessengerToken.NotificationMessage, a_s => {
                NotificationMessage = a_s;
            });
            // The bool payload is ignored; any ApplicationExit message leads to Cleanup.
            Messenger.Default.Register<bool>(this, MessengerToken.ApplicationExit, ApplicationExit);
            Messenger.Default.Register<ATTSoftphoneClientConfigModel>(this, MessengerToken.SoftphoneConfig, SoftphoneConfig_Changed);
            // This token is used in both directions: commands arrive as strings, and replies go
            // out as bool and int. Because this registration is typed to string, those replies are
            // not delivered back to this handler.
            Messenger.Default.Register<string>(this, MessengerToken.SoftphoneTestCall, SoftphoneTestCall);
            Messenger.Default.Register<string>(this, MessengerToken.PauseHIDPhone, RaisePauseHIDPhone);
            // The three device tokens come from ApplicationControllerState rather than
            // MessengerToken. Each carries the ConsolidatedDevice to act on.
            Messenger.Default.Register<ConsolidatedDevice>(this, ApplicationControllerState.SetActiveConsolidateDevice, SetActiveDeviceAsync);
            Messenger.Default.Register<ConsolidatedDevice>(this, ApplicationControllerState.SetActiveAudioDeviceForConsolidatedDevice, SetActiveAudioDevice);
            Messenger.Default.Register<ConsolidatedDevice>(this, ApplicationControllerState.SetActiveConsolidatedDeviceWithLastUsedAudioDevice, SetActiveDeviceWithLastUsedAudioDevice);
            Messenger.Default.Register<bool>(this, MessengerToken.CreateReminderDialog, a_b => ShowReminderDialog());
            Messenger.Default.Register<MessageWithHyperLink>(this, MessengerToken.NotificationMessage, a_s => {
                NotificationMessage = a_s.Message;
                NotificationMessageLinkText = a_s.HyperLinkText;
                NotificationMessageHyperLinkCommand = a_s.HyperLinkCommand;
            });
        }

        private void ApplicationExit(bool a_o) {
            Cleanup();
        }

        /// <summary>
        /// When no softphone config exists, the remote config is dropped silently. Exceptions from
        /// attaching it go only to SoftphoneLogger.
        /// </summary>
        private void SoftphoneConfig_Changed(ATTSoftphoneClientConfigModel a_remoteconfig) {
            try {
                m_softphoneConfig?.AttachRemoteConfig(a_remoteconfig);
            } catch (Exception ex) {
                MasterViewModel.Instance.SoftphoneLogger.ERROR(ex);
            }
        }
        /// <summary>
        /// The handler is async void, so messenger sends do not wait for it. m_softphoneLock
        /// serializes commands so that, for example, a DropTestCall cannot run while MakeTestCall
        /// is awaiting MakeTestCallAsync.
        /// </summary>
        private async void SoftphoneTestCall(string a_cmd) {
            using (await m_softphoneLock.LockAsync()) {
                try {
                    switch (a_cmd) {
                        case "BeginMakeTestCall":
                            // BeginMakeTestCall answers with two messages in order. The first is
                            // CanMakeTestCall, or false without a softphone. The second is the
                            // test call state as an int, or 0 without a test call.
                            Messenger.Default.Send(m_softphone?.CanMakeTestCall ?? false, MessengerToken.SoftphoneTestCall);
                            Messenger.Default.Send((int?)m_softphoneTestCall?.State ?? 0, MessengerToken.SoftphoneTestCall);
                            break;
                        case "EndMakeTestCall":
                            break;
                        case "MakeTestCall":
                            // Any previous test call is reset first. The new one then replaces the
                            // previous observer source, so its StateProperty changes reach
                            // SoftphoneTestCall_StateChanged, and its initial state is sent right
                            // away.
                            ResetSoftphoneTestCall();
                            if (m_softphone != null) {
                                m_softphoneTestCall = await m_softphone.MakeTestCallAsync(true);
                                m_observer.AddOrReplaceSource(m_softphoneTestCall);
                                Messenger.Default.Send((int)m_softphoneTestCall.State, MessengerToken.SoftphoneTestCall);
                            }
                            break;
                        case "DropTestCall":
                            ResetSoftphoneTestCall();
                            break;
                    }
                } catch (Exception ex) {
                    // The exception is converted to display text in the context of
                    // ATTSoftphoneException. It is shown through the ShowError token and logged to
                    // SoftphoneLogger.
                    Messenger.Default.Send(XPExceptionToDisplayConverter.Convert(ex, typeof(ATTSoftphoneException)).GetDetailedMessage(MasterViewModel.Instance.Logger), MessengerToken.ShowError);
                    MasterViewModel.Instance.SoftphoneLogger.ERROR(ex);
                }
            }
        }
        /// <summary>
        /// a_cmd is not used; the null default allows direct calls. The consolidated device
        /// collection is refreshed before EvaluatePauseHIDPhone's result is sent back on
        /// PauseHIDPhone.
        /// </summary>
        private void RaisePauseHIDPhone(string a_cmd = null) {
            UpdateConsolidatedDeviceCollection("RaisePauseHIDPhone");
            Messenger.Default.Send(EvaluatePauseHIDPhone(m_lyncMonitor), MessengerToken.PauseHIDPhone);
        }
        /// <summary>
        /// Zeigen der Abfragen für das Codieren des privaten Schlüssels für Telefonieservice Cloud
        /// Wird aufgerufen wenn z.B. ein HIDNeu angemeldet wird der noch nicht vollständig abgefragt ist
        /// oder im Header auf die Grafik "Secure" geklickt wird
        /// </summary>
        /// <param name="a_showActiveDeviceAuthentication">
        /// optionaler Wert (default=false).
        /// True wenn nur die aktive Authentifierung angezeigt werden soll
        /// </param>
        private async void ShowDeviceAuthentications(bool a_showActiveDeviceAuthentication = false) {
            // m_inShowDeviceAuthentications is 0 when idle, 1 when showing only the active
            // authentication, and 2 when showing all unnoticed ones. A call arriving while the
            // loop runs only raises the mode to 2, and only for an all-unnoticed request. For
            // example, during an active-only run (1), a new authentication sets 2, and the running
            // loop continues with unnoticed items instead of stopping.
            if (m_inShowDeviceAuthentications > 0) {
                if (!a_showActiveDeviceAuthentication) {
                    m_inShowDeviceAuthentications = 2;
                }
                return;
            }
            m_inShowDeviceAuthentications = a_showActiveDeviceAuthentication ? 1 : 2;
            try {
                XPComponentTelephony tel = MasterViewModel.Instance.Model.GetComponent<XPComponentTelephony>();
                // Returning here still passes through the finally block, which resets the flag to
                // 0.
                if (tel == null) {
                    return;
                }
                int cnt = 0;
                while (true) {
                    // In active mode the loop takes Item1 of the ActiveDeviceAuthentication tuple;
                    // otherwise it takes the first authentication that is not yet noticed.
                    XPDeviceAuthentication deviceAuthentication = a_showActiveDeviceAuthentication ? tel.ActiveDeviceAuthentication?.Item1 : tel.DeviceAuthentication.FirstOrDefault(a_x => !a_x.IsNoticed);
                    // In active mode the loop stops when there is no authentication (null
                    // propagates, and null != false is true) or when it is already actively
                    // authenticated. A dialog is shown only when IsActiveAuthenticated() returns
                    // false.
                    if (a_showActiveDeviceAuthentication && deviceAuthentication?.Authentication.Status.IsActiveAuthenticated() != false) {
                        break;
                    }
                    // In unnoticed mode FirstOrDefault returns the same item again while it stays
                    // unnoticed. The loop ends only once no unnoticed authentication is found.
                    if (deviceAuthentication == null) {
                        break;
                    }
                    // The delay applies only between consecutive dialogs, never before the first
                    // one.
                    if (cnt > 0) {
                        await Task.Delay(m_cloudPbxPasswordDelay);
                    }
                    Window cloudPbxPasswordManagementDialog = null;
                    // The view side creates the dialog window and passes it back through the
                    // callback. The next line reads cloudPbxPasswordManagementDialog right after
                    // Send, so it needs the callback to have run by then.
                    Messenger.Default.Send(ViewFactoryCallbackMessage.CreateCloudPbxPasswordManagementDialog(a_wnd => { cloudPbxPasswordManagementDialog = a_wnd; },
                        Application.Current.MainWindow, MasterViewModel.Instance.Logger, deviceAuthentication));
                    // ShowDialog blocks modally while running a nested message loop. Observer
                    // events can call this method again during that time, which is what the
                    // re-entry check at the top handles.
                    cloudPbxPasswordManagementDialog.ShowDialog();
                    cnt++;
                    // A value still at 1 means no request for all authentications arrived while
                    // the dialog was open, so the loop ends after that single active dialog.
                    if (m_inShowDeviceAuthentications == 1) {
                        break;
                    }
                    // After an active dialog has been upgraded to mode 2, the remaining iterations
                    // look up unnoticed authentications instead.
                    a_showActiveDeviceAuthentication = false;
                }
            } finally {
                // The reset runs on normal exit, early return and exceptions alike, so later
                // events can start a new dialog loop.
                m_inShowDeviceAuthentications = 0;
            }
        }
        #endregion

    }
}
