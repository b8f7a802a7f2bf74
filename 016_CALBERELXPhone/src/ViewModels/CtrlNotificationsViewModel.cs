/*
 * Backs a notification settings page: Initialize loads call, chat, message-sound and busylight
 * options from the configuration component into bindable properties, and a bool message on the
 * Configuration token writes them back through template snapshots. Setters raise change
 * notifications and, once initialization has finished, mark the page dirty, and the save runs only
 * when that flag is set. Softphone ringtone previews depend on a CtrlAudioViewModel received over
 * the messenger. Its softphone config is watched so the play commands' enabled state follows the
 * selected ringtones. Only one ringtone preview plays at a time, tracked in a shared disposable
 * handle and capped at seven seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;
using System.Windows;
using Resource = CALBEREL.XPhone.Properties.Resource;

namespace CALBEREL.XPhone.ViewModels
{
   /// <summary>
   /// Initialize must run before previews can play or edits count as changes, and Cleanup resets
   /// that state.
   /// </summary>
   internal sealed class CtrlNotificationsViewModel : ViewModelBase
   {
      /// <summary>
      /// Kept as RelayCommand fields so the CanPlay setters can call RaiseCanExecuteChanged; the
      /// public properties only expose them as ICommand.
      /// </summary>
      private readonly RelayCommand m_playInternalRingtoneCommand;
      private readonly RelayCommand m_playExternalRingtoneCommand;
      private readonly RelayCommand m_playMessageRingtoneCommand;

      /// <summary>
      /// Watches the softphone config for changes to the selected internal and external ringtones;
      /// its source is attached in Initialize or when the audio view model arrives, and it is
      /// disposed in Cleanup.
      /// </summary>
      private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong);
      /// <summary>
      /// Maps display names to sound values for the message notification picker; the first key is a
      /// localized label whose value "off" is the same sentinel that NotificationSound uses for no
      /// sound and that RefreshPlayRingtoneMessage checks.
      /// </summary>
      private readonly Dictionary<string, string> m_messageRingTones = new Dictionary<string, string>
      {
         { Resource.ConfigurationNotifications_RingtoneOff, "off" },
         { "All eyes on me", "All eyes on me.wav" },
         { "Appointed", "Appointed.wav" },
         { "Bullfrog", "Bullfrog.wav" },
         { "Case closed", "Case closed.wav" },
         { "Definite", "Definite.wav" },
         { "Open ended", "Open ended.wav" },
         { "Stairs", "Stairs.wav" },
         { "Unsure", "Unsure.wav" },
      };

      /// <summary>
      /// Supplied by the messenger reply to the request sent in the constructor; it stays null
      /// until then, which makes SoftphoneConfig null.
      /// </summary>
      private CtrlAudioViewModel m_audioViewModel;

      public CtrlNotificationsViewModel()
      {
         MessageRingToneNames = m_messageRingTones;
         // Each CanExecute reads a cached flag that the Refresh methods update, so enabled state
         // only changes when a flag setter raises CanExecuteChanged.
         m_playInternalRingtoneCommand = new RelayCommand(PlayInternalRingtone, () => CanPlayInternalRingtone);
         m_playExternalRingtoneCommand = new RelayCommand(PlayExternalRingtone, () => CanPlayExternalRingtone);
         m_playMessageRingtoneCommand = new RelayCommand(PlayMessageRingtone, () => CanPlayMessageRingtone);
         // The busylight command has no CanExecute; each press toggles the test signal.
         PlayBusyLightRingtoneCommand = new RelayCommand<System.Windows.Window>(PlayBusyLightRingtone);

         // Both handlers ignore their arguments and recompute the enabled state; before
         // initialization a refresh without force only disables the command.
         m_observer.RegisterHandler<ATTSoftphoneClientConfigModel>(
            ATTSoftphoneClientConfigModel.SelectedRingToneInternalProperty, (a_s, a_c) => RefreshPlayRingtoneInternal());

         m_observer.RegisterHandler<ATTSoftphoneClientConfigModel>(
            ATTSoftphoneClientConfigModel.SelectedRingToneExternalProperty, (a_s, a_c) => RefreshPlayRingtoneExternal());

         // The reply can arrive before or after Initialize. Before, the audio view model is only
         // stored and Initialize attaches it later; after, the observer source is swapped and both
         // ringtone commands are forced to refresh, since SoftphoneConfig now points at new data.
         Messenger.Default.Register<CtrlAudioViewModel>(this, MessengerToken.SoftphoneConfig, a_audioViewModel =>
         {
            m_audioViewModel = a_audioViewModel;
            if (m_isInitialized)
            {
               m_observer.AddOrReplaceSource(SoftphoneConfig);
               RefreshPlayRingtoneExternal(true);
               RefreshPlayRingtoneInternal(true);
            }
         });
         // Registering above before sending lets a reply delivered during this call be received.
         Messenger.Default.Send("GetAudioViewModel", MessengerToken.SoftphoneConfig);

         // A bool on the Configuration token asks this view model to save; see
         // SaveConfigurationMessageReceived.
         Messenger.Default.Register<bool>(this, MessengerToken.Configuration, SaveConfigurationMessageReceived);
      }

      #region [PROPERTIES]

      /// <summary>
      /// Gets the command to play internal ringtones.
      /// </summary>
      public ICommand PlayInternalRingtoneCommand
      {
         get { return m_playInternalRingtoneCommand; }
      }

      /// <summary>
      /// Gets the command to play external ringtones.
      /// </summary>
      public ICommand PlayExternalRingtoneCommand
      {
         get { return m_playExternalRingtoneCommand; }
      }

      /// <summary>
      /// Gets the command to play the client selected message ringtone.
      /// </summary>
      public ICommand PlayMessageRingtoneCommand
      {
         get { return m_playMessageRingtoneCommand; }
      }

      /// <summary>
      /// Gets the command to play the client selected busylight message ringtone.
      /// </summary>
      public ICommand PlayBusyLightRingtoneCommand { get; private set; }

      /// <summary>
      /// Gets the list of possible message ringtones.
      /// </summary>
      public Dictionary<string, string> MessageRingToneNames { get; private set; }

      /// <summary>
      /// Gets the softphone configuration.
      /// </summary>
      public ATTSoftphoneClientConfigModel SoftphoneConfig
      {
         // Null until the audio view model has been received; the Refresh methods check for that
         // before using it.
         get { return m_audioViewModel == null ? null : m_audioViewModel.SoftphoneConfig; }
      }

      /// <summary>
      /// Gets or sets if the client has softphone features or not.
      /// </summary>
      public bool HasSoftPhoneDevice
      {
         get { return m_hasSoftPhoneDevice; }
         // Does not mark the page dirty; this value is derived from the device in Initialize and
         // is not written by SaveConfiguration.
         set { SetHasSoftPhoneDevice(value); }
      }

      /// <summary>
      /// Gets or sets if the telephony features are enabled for the user or not.
      /// </summary>
      public bool IsTelephonyFeatureEnabled
      {
         get { return m_isTelephonyFeatureEnabled; }
         // Like HasSoftPhoneDevice, only loaded from the workplace features and never saved, so
         // changes do not set the dirty flag.
         internal set { SetIsTelephonyFeatureEnabled(value); }
      }

      /// <summary>
      /// Gets or sets if email notifications are allowed.
      /// </summary>
      public bool AllowEmailNotification
      {
         get { return m_allowEmailNotification; }
         set { SetAllowEmailNotification(value); }
      }

      /// <summary>
      /// Gets or sets if notifications are disabled for internal calls or not.
      /// </summary>
      public bool IsNotificationDeactivatedForInternalCalls
      {
         get { return m_isNotificationDeactivatedForInternalCalls; }
         set { SetIsNotificationDeactivatedForInternalCalls(value); }
      }
      
      /// <summary>
      /// Gets or sets if notifications are disabled for picked up calls or not.
      /// </summary>
      public bool IsNotificationDeactivatedForPickedUpCalls
      {
         get { return m_isNotificationDeactivatedForPickedUpCalls; }
         set { SetIsNotificationDeactivatedForPickedUpCalls(value); }
      }

      /// <summary>
      /// Gets or sets the sound for message notifications.
      /// </summary>
      public string NotificationSound
      {
         get { return m_notificationSound; }
         // Changing this also refreshes the enabled state of the message play command.
         set { SetNotificationSound(value); }
      }

      /// <summary>
      /// Gets true when the internal ringtone is played.
      /// </summary>
      public bool PlaybackInternalActive
      {
         get { return m_playbackInternalActive; }
         // Set only through PlayRingtone's callbacks, which also read it to decide whether a press
         // starts or stops the preview.
         private set { SetPlaybackInternalActive(value); }
      }

      /// <summary>
      /// Gets true when a message notification is played.
      /// </summary>
      public bool PlaybackNotificationActive
      {
         get { return m_playbackNotificationActive; }
         // Driven by NotificationSoundPlayer.IsPlaying, which Initialize subscribes to.
         private set { SetPlaybackNotificationActive(value); }
      }

      /// <summary>
      /// Gets true when the external ringtone is played.
      /// </summary>
      public bool PlaybackExternalActive
      {
         get { return m_playbackExternalActive; }
         private set { SetPlaybackExternalActive(value); }
      }

      /// <summary>
      /// Gets or sets the behavior when speech conversations come in.
      /// </summary>
      public SpeechConversationBehaviorType SpeechConversationBehavior
      {
         get { return m_speechConversationBehavior; }
         set { SetSpeechConversationBehavior(value); }
      }

      /// <summary>
      /// Gets or sets the behavior when chat conversations come in.
      /// </summary>
      public ChatConversationBehaviorType ChatConversationBehavior
      {
         get { return m_chatConversationBehavior; }
         set { SetChatConversationBehavior(value); }
      }

      /// <summary>
      /// Gets or sets whether the chat conversation goes silent on DnD.
      /// </summary>
      public bool SuppressNewChatMessagesWhileOnDnD
      {
         get { return m_suppressNewChatMessagesWhileOnDnD; }
         set { SetSuppressNewChatMessagesWhileOnDnD(value); }
      }

      /// <summary>
      /// SET/GET busylight usage property
      /// </summary>
      public BusylightUsage BusylightUsage
      {
         set { SetBusylightUsage(value); }
         get { return m_busylightUsage; }
      }

      /// <summary>
      /// SET/GET busylight signal tune property
      /// </summary>
      public BusylightSignalTune BusylightSignalTune
      {
         set { SetBusylightSignalTune(value); }
         get { return m_busylightSignalTune; }
      }

      /// <summary>
      /// SET/GET busylight volume property
      /// </summary>
      public Int32 BusylightVolume
      {
         set { SetBusylightVolume(value); }
         get { return m_busylightVolume; }
      }

      /// <summary>
      /// SET/GET busylight ringtone play active status
      /// </summary>
      public bool BusylightRingtonePlayActive
      {
         // True while the busylight test signal runs; PlayBusyLightRingtone reads it to choose
         // between start and stop.
         set { SetBusylightRingtonePlayActive(value); }
         get { return m_busylightRingtonePlayActive; }
      }


      #endregion

      #region [PUBLIC METHODS]

      /// <summary>
      /// Initializes the control to show the current configuration.
      /// </summary>
      public void Initialize()
      {
         try
         {
            // Repeated calls return early; the flag is set only at the end, so a call that throws
            // leaves the view model uninitialized and a later call loads everything again.
            if (m_isInitialized)
            {
               return;
            }
            // Loaded values go through the property setters while m_isInitialized is still false,
            // so SetDirtyWhenInitialized ignores them and loading is not counted as an edit.
            var config = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();

            // Get the information for incoming communication about voice calls
            if (config.ClientTemplate.CommanderBringToFrontOnPhoneCall)
            {
               // Maps two stored flags to one choice: bring-to-front with toast gives
               // ShowToastAndBringAcceptedConversationToFront, bring-to-front without toast gives
               // ShowConversationInsteadOfToast; SaveConfiguration writes the inverse.
               SpeechConversationBehavior = config.ClientTemplate.CommanderShowToastOnPhoneCall
                                               ? SpeechConversationBehaviorType.ShowToastAndBringAcceptedConversationToFront
                                               : SpeechConversationBehaviorType.ShowConversationInsteadOfToast;
            }
            else
            {
               // With bring-to-front off the toast flag is ignored; for example stored false/false
               // loads as this value and a later save writes false/true.
               SpeechConversationBehavior = SpeechConversationBehaviorType.ShowToastAndKeepAcceptedConversationInBackground;
            }

            // Splits the stored flags into the conversation choice and the separate DoNotDisturb
            // checkbox.
            SetChatBehavior(config.ClientTemplate.ChatBehaviour);

            // A missing device section counts as no softphone.
            HasSoftPhoneDevice = (config.Device != null && config.Device.HasSoftphoneDevice);

            // A null or empty stored sound becomes "off", so the picker and
            // RefreshPlayRingtoneMessage see the same sentinel.
            NotificationSound = String.IsNullOrEmpty(config.ClientTemplate.NotificationSound) ? "off" : config.ClientTemplate.NotificationSound;

            // Keeps PlaybackNotificationActive in step with the notification player's playing
            // state.
            NotificationSoundPlayer.IsPlaying += b => PlaybackNotificationActive = b;

            // A null section leaves the related properties at their defaults instead of failing.
            if (config.Workplace != null)
            {
               IsTelephonyFeatureEnabled = config.Workplace.HasFeature(ATFeature.CtiAndTeamPanel);
            }

            if (config.TelephonyTemplate != null)
            {
               // These three values are written back to the telephony snapshot in
               // SaveConfiguration.
               AllowEmailNotification = config.TelephonyTemplate.NotificationEMail;
               IsNotificationDeactivatedForInternalCalls = config.TelephonyTemplate.NotificationDeactivatedForInternalCalls;
               IsNotificationDeactivatedForPickedUpCalls = config.TelephonyTemplate.NotificationDeactivatedForPickedUpCalls;
            }

            if (config.AppDataRoaming != null)
            {
               // The stored presence is an integer mapped by GetBusylightUsage, while the signal
               // tune is cast straight to the enum.
               BusylightUsage = GetBusylightUsage(config.AppDataRoaming.BusylightPresence);
               BusylightSignalTune = (BusylightSignalTune)config.AppDataRoaming.BusylightSignalTune;
               BusylightVolume = config.AppDataRoaming.BusylightVolume;
            }

            // If the audio view model has not arrived yet this passes null, and the messenger
            // handler attaches the real source later.
            m_observer.AddOrReplaceSource(SoftphoneConfig);

            // Forced because m_isInitialized is still false here and a normal refresh would only
            // disable the commands.
            RefreshPlayRingtoneExternal(true);
            RefreshPlayRingtoneInternal(true);
            RefreshPlayRingtoneMessage(true);

            // Set last so the setters and refreshes above ran in the not-yet-initialized mode.
            m_isInitialized = true;

            XPConfigLog.Main.TRACE("CtrlNotificationsViewModel initialized");
         }
         catch (ATConnectionException ex)
         {
            // The server lost the connection
            XPConfigLog.Main.ERROR(ex);
            // Connection loss gets a fixed message, while any other failure below is reported with
            // its detailed text; both go to the ErrorMessage token instead of being rethrown.
            Messenger.Default.Send(GetNoServerConnectionException(), MessengerToken.ErrorMessage);
         }
         catch (Exception ex)
         {
            XPConfigLog.Main.ERROR(ex);
            Messenger.Default.Send(GetDetailedMessageException(ex, XPConfigLog.Main), MessengerToken.ErrorMessage);
         }
      }
      #endregion

      private BusylightUsage GetBusylightUsage(Int32 a_busylightPresence)
      {
         // Stored presence values map as 0 to Deactivated, 1 to PhoneAndPresence and 2 to Phone;
         // any other value, for example 5, falls back to Deactivated and is saved back as 0.
         switch (a_busylightPresence)
         {
            case 0:
               return BusylightUsage.Deactivated;
            case 1:
               return BusylightUsage.PhoneAndPresence;
            case 2:
               return BusylightUsage.Phone;
            default:
               return BusylightUsage.Deactivated;
         }
      }

      private Int32 GetBusylightPresence()
      {
         // Inverse of GetBusylightUsage, so load and save round-trip for 0, 1 and 2.
         switch (this.BusylightUsage)
         {
            case BusylightUsage.Deactivated:
               return 0;
            case BusylightUsage.PhoneAndPresence:
               return 1;
            case BusylightUsage.Phone:
               return 2;
            default:
               return 0;
         }
      }

      private Exception GetNoServerConnectionException()
      {
         // The Source is set to the Configuration token's name; GetDetailedMessageException does
         // the same.
         var exception = new Exception(Resource.Configuration_NoServerConnection);
         exception.Source = MessengerToken.Configuration.ToString();
         return exception;
      }

      private Exception GetDetailedMessageException(Exception a_exception, IATLog a_logger)
      {
         // Wraps only the detailed message text, built with the given logger, not the original
         // exception object.
         var exception = new Exception(a_exception.GetDetailedMessage(a_logger));
         exception.Source = MessengerToken.Configuration.ToString();
         return exception;
      }


      async void SaveConfigurationMessageReceived(bool a_value)
      {
         try
         {
            XPConfigLog.Main.WARNING(string.Format("CtrlNotificationsViewModel IsDirty = {0}", m_isDirty));
            // Saves only when the sender asks for it (true) and something changed; a false value
            // skips the save but the dirty flag is still cleared below.
            if (m_isDirty & a_value)
            {
               XPConfigLog.Main.WARNING("CtrlNotificationsViewModel IsDirty");
               await SaveConfiguration();
            }
            // Replies with this instance on the same token once the save has finished, whether or
            // not anything was written. If saving throws, neither this reply nor the reset of
            // m_isDirty happens, so the changes stay pending.
            Messenger.Default.Send(this, MessengerToken.Configuration);
            m_isDirty = false;
         }
         catch (ATConnectionException ex)
         {
            // The server lost the connection
            XPConfigLog.Main.ERROR(ex);
            Messenger.Default.Send(GetNoServerConnectionException(), MessengerToken.ErrorMessage);
         }
         catch (Exception ex)
         {
            XPConfigLog.Main.ERROR(ex);
            Messenger.Default.Send(GetDetailedMessageException(ex, XPConfigLog.Main), MessengerToken.ErrorMessage);
         }
      }

      /// <summary>
      /// Saves current configuration.
      /// </summary>
      async Task SaveConfiguration()
      {
         // Refuses to save unless the client is online or connecting; the thrown
         // ATConnectionException reaches the caller's connection-loss branch.
         if (XPConfigModel.Instance.State != XPClientState.OnlineAndRunning && XPConfigModel.Instance.State != XPClientState.Connecting)
         {
            XPConfigLog.Main.WARNING("Model state is {0} - throwing exception.", XPConfigModel.Instance.State);
            throw ATConnectionException.ServerNotAvailable();
         }

         var config = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
         // Without the configuration component nothing is written and the save returns normally.
         if (config == null)
         {
            return;
         }

         // Each section is edited on a snapshot and committed as a unit; the three commits run one
         // after another, so a failure in a later one leaves earlier commits in place and skips
         // the rest.
         var clientTemplateSnapshot = config.ClientTemplate.GetSnapshot();
         if (clientTemplateSnapshot != null)
         {
            // Writes the two flags that Initialize reads back into SpeechConversationBehavior; a
            // value outside these three cases leaves the snapshot's flags untouched.
            switch (SpeechConversationBehavior)
            {
               case SpeechConversationBehaviorType.ShowToastAndBringAcceptedConversationToFront:
                  clientTemplateSnapshot.CommanderBringToFrontOnPhoneCall = true;
                  clientTemplateSnapshot.CommanderShowToastOnPhoneCall = true;
                  break;
               case SpeechConversationBehaviorType.ShowToastAndKeepAcceptedConversationInBackground:
                  clientTemplateSnapshot.CommanderBringToFrontOnPhoneCall = false;
                  clientTemplateSnapshot.CommanderShowToastOnPhoneCall = true;
                  break;
               case SpeechConversationBehaviorType.ShowConversationInsteadOfToast:
                  clientTemplateSnapshot.CommanderBringToFrontOnPhoneCall = true;
                  clientTemplateSnapshot.CommanderShowToastOnPhoneCall = false;
                  break;
            }

            // The base chat behaviour replaces the stored value and the DoNotDisturb bit is added
            // on top, for example HideToastAfterShortTime with suppression on becomes
            // ShowAndHideToast | DoNotDisturb; other bits the stored value had are not carried
            // over.
            clientTemplateSnapshot.ChatBehaviour = GetChatBehavior();
            if (SuppressNewChatMessagesWhileOnDnD)
            {
               clientTemplateSnapshot.ChatBehaviour |= ATChatBehaviourEnum.DoNotDisturb;
            }

            clientTemplateSnapshot.NotificationSound = NotificationSound;

            await clientTemplateSnapshot.CommitChangesAsync().ContinueWithThreadPool();
         }

         // The telephony and roaming sections may be absent; a null section is skipped.
         var telephonyTemplateSnapshot = config.TelephonyTemplate?.GetSnapshot();
         if (telephonyTemplateSnapshot != null)
         {
            telephonyTemplateSnapshot.NotificationEMail = AllowEmailNotification;
            telephonyTemplateSnapshot.NotificationDeactivatedForInternalCalls = IsNotificationDeactivatedForInternalCalls;
            telephonyTemplateSnapshot.NotificationDeactivatedForPickedUpCalls = IsNotificationDeactivatedForPickedUpCalls;

            await telephonyTemplateSnapshot.CommitChangesAsync().ContinueWithThreadPool();
         }

         var appdataRoamingSnapshot = config.AppDataRoaming?.GetSnapshot();
         if (appdataRoamingSnapshot != null)
         {
            // Logs the snapshot values before and after the commit so the persisted busylight
            // settings can be compared in the log.
            XPConfigLog.Main.INFO(String.Format("BusylightData before CommitChangesAsync():  BusylightPresence = {0}, BusylightSignalTune = {1}, BusylightVolume = {2} ",
                                                appdataRoamingSnapshot.BusylightPresence, appdataRoamingSnapshot.BusylightSignalTune, appdataRoamingSnapshot.BusylightVolume));

            // Converts the usage back to its stored integer and the tune enum back to int, the
            // inverse of what Initialize read.
            appdataRoamingSnapshot.BusylightPresence = GetBusylightPresence();
            appdataRoamingSnapshot.BusylightSignalTune = (int)BusylightSignalTune;
            appdataRoamingSnapshot.BusylightVolume = BusylightVolume;

            await appdataRoamingSnapshot.CommitChangesAsync().ContinueWithThreadPool();

            XPConfigLog.Main.INFO(String.Format("BusylightData after CommitChangesAsync():  BusylightPresence = {0}, BusylightSignalTune = {1}, BusylightVolume = {2} ",
                                                appdataRoamingSnapshot.BusylightPresence, appdataRoamingSnapshot.BusylightSignalTune, appdataRoamingSnapshot.BusylightVolume));
         }
      }

      /// <summary>
      /// Plays one softphone ringtone preview. a_getActive and a_setActive read and write the
      /// playback flag of the chosen ringtone, so the same method serves internal and external. A
      /// press while that flag is set only stops the current preview: the handle is swapped out and
      /// disposed, the active check returns early, and the finally clears the flag.
      /// </summary>
      async void PlayRingtone(string a_ringtone, Func<bool> a_getActive, Action<bool> a_setActive)
      {
         IDisposable play = null;
         Stopwatch sw = null;
         try
         {
            // Stop currently playing ringtone, we want to avoid having multiple rings at a time.
            play = Interlocked.CompareExchange(ref m_playRingtone, null, m_playRingtone);
            // Swapping the field to null before disposing means the older loop sees its handle is
            // no longer current, exits, and does not dispose it a second time.
            play.SafeDispose();
            play = null;

            // Nothing plays before initialization, while the softphone is stopped, when the
            // ringtone name is empty, or when this ringtone's preview was already active, which is
            // the toggle-off case.
            if (!m_isInitialized || !SoftphoneConfig.IsStarted || a_getActive == null || a_getActive.Invoke() || string.IsNullOrEmpty(a_ringtone))
            {
               return;
            }

            // Rechecked at press time, independent of the cached CanPlay flag.
            if (!SoftphoneConfig.CanPlayRingTone(a_ringtone))
            {
               return;
            }

            play = SoftphoneConfig.PlayRingTone(a_ringtone);
            // Publishes the handle so a later press or Cleanup can stop it.
            m_playRingtone = play;
            a_setActive?.Invoke(true);

            // Manually implement a loop, because each loop that gets cancelled will stop ringing. With this we gain control over which loop can stop the ringtone.
            TimeSpan playTime = s_ringtonePlayTime;
            // Polls every 300 ms and stops when the softphone stops, another preview replaced this
            // handle, the active flag was cleared, Cleanup reset m_isInitialized, or the 7-second
            // cap passed; an uninterrupted preview takes about 24 polls.
            sw = Stopwatch.StartNew();
            do
            {
               await Task.Delay(300);
            } while (SoftphoneConfig.IsStarted && play == m_playRingtone && a_getActive.Invoke() && m_isInitialized && sw.Elapsed <= playTime);
         }
         catch (Exception ex)
         {
            // Errors are only logged, since this async void method has no caller that could
            // observe them.
            XPConfigLog.Main.ERROR(ex);
         }
         finally
         {
            // Disposes only if the field still holds this call's handle, clearing it atomically; a
            // handle already taken by a newer press or by the stop at the top is left to that
            // owner.
            if (play != null && play.Equals(Interlocked.CompareExchange(ref m_playRingtone, null, play)))
            {
               play.SafeDispose();
            }
            // The flag is cleared on every exit from this method, including the early returns, so
            // the button leaves its playing state.
            a_setActive?.Invoke(false);
            sw?.Stop();
         }
      }

      void PlayInternalRingtone()
      {
         // SoftphoneConfig is dereferenced here; the command is enabled only after a refresh found
         // a config.
         PlayRingtone(SoftphoneConfig.SelectedRingToneInternal, () => PlaybackInternalActive, a_b => PlaybackInternalActive = a_b);
      }

      /// <summary>
      /// Plays the selected ringtone.
      /// </summary>
      void PlayExternalRingtone()
      {
         PlayRingtone(SoftphoneConfig.SelectedRingToneExternal, () => PlaybackExternalActive, a_b => PlaybackExternalActive = a_b);
      }

      void PlayMessageRingtone()
      {
         // Message sounds go through NotificationSoundPlayer rather than the softphone, so they do
         // not use the single-preview handle, and PlaybackNotificationActive follows the player's
         // event.
         NotificationSoundPlayer.PlayNotificationSound(NotificationSound);
      }

      /// <summary>
      /// Cached CanExecute value; the setter raises CanExecuteChanged only on a real change, so
      /// bound buttons query it again once.
      /// </summary>
      bool CanPlayInternalRingtone
      {
         get { return m_canPlayInternalRingtone; }
         set
         {
            if (value == m_canPlayInternalRingtone)
            {
               return;
            }
            m_canPlayInternalRingtone = value;
            m_playInternalRingtoneCommand.RaiseCanExecuteChanged();
         }
      }

      /// <summary>
      /// Same pattern as CanPlayInternalRingtone, for the external command.
      /// </summary>
      bool CanPlayExternalRingtone
      {
         get { return m_canPlayExternalRingtone; }
         set
         {
            if (value == m_canPlayExternalRingtone)
            {
               return;
            }
            m_canPlayExternalRingtone = value;
            m_playExternalRingtoneCommand.RaiseCanExecuteChanged();
         }
      }

      bool CanPlayMessageRingtone
      {
         get { return m_canPlayMessageRingtone; }
         set
         {
            if (value == m_canPlayMessageRingtone)
            {
               return;
            }
            m_canPlayMessageRingtone = value;
            m_playMessageRingtoneCommand.RaiseCanExecuteChanged();
         }
      }

      /// <summary>
      /// Recomputes whether the selected internal ringtone can play. The finally assigns the result
      /// on every path, so an early return or a throwing CanPlayRingTone leaves the command
      /// disabled; a_force lets Initialize and the messenger handler run it before m_isInitialized
      /// is set.
      /// </summary>
      private void RefreshPlayRingtoneInternal(bool a_force = false)
      {
         bool canPlay = false;
         try
         {
            if (!m_isInitialized && !a_force)
            {
               return;
            }

            if (SoftphoneConfig == null)
            {
               return;
            }

            canPlay = SoftphoneConfig.CanPlayRingTone(SoftphoneConfig.SelectedRingToneInternal);
         }
         finally
         {
            CanPlayInternalRingtone = canPlay;
         }
      }

      /// <summary>
      /// Same as RefreshPlayRingtoneInternal, for the external selection.
      /// </summary>
      private void RefreshPlayRingtoneExternal(bool a_force = false)
      {
         bool canPlay = false;
         try
         {
            if (!m_isInitialized && !a_force)
            {
               return;
            }

            if (SoftphoneConfig == null)
            {
               return;
            }

            canPlay = SoftphoneConfig.CanPlayRingTone(SoftphoneConfig.SelectedRingToneExternal);
         }
         finally
         {
            CanPlayExternalRingtone = canPlay;
         }
      }

      private void RefreshPlayRingtoneMessage(bool a_force = false)
      {
         // Unlike the softphone refreshes, a skipped call here leaves the flag as it was.
         if (!m_isInitialized && !a_force)
         {
            return;
         }

         // Enabled for any sound other than the "off" sentinel, including a name that is not in
         // MessageRingToneNames.
         CanPlayMessageRingtone = "off" != NotificationSound;
      }

      private void SetChatBehavior(ATChatBehaviourEnum a_chatBehaviour)
      {
         ChatConversationBehavior = GetChatBehaviorType(a_chatBehaviour);
         SuppressNewChatMessagesWhileOnDnD = ((a_chatBehaviour & ATChatBehaviourEnum.DoNotDisturb) != 0);
      }

      /// <summary>
      /// Flags are tested in a fixed order, so a stored value with several bits set resolves to the
      /// first match: ShowToast, then ShowAndHideToast, then ShowConversation. A value with none of
      /// them, such as DoNotDisturb alone, maps to HideToastAfterShortTime.
      /// </summary>
      private ChatConversationBehaviorType GetChatBehaviorType(ATChatBehaviourEnum a_chatBehaviour)
      {
         // This is how the chat behavior is encoded:
         // Popup on top: 1
         // Blinking: 2
         // No Friendly Window: 4
         if ((a_chatBehaviour & ATChatBehaviourEnum.ShowToast) != 0)
         {
            return ChatConversationBehaviorType.DontHideToastAutomatically;
         }

         if ((a_chatBehaviour & ATChatBehaviourEnum.ShowAndHideToast) != 0)
         {
            return ChatConversationBehaviorType.HideToastAfterShortTime;
         }

         if ((a_chatBehaviour & ATChatBehaviourEnum.ShowConversation) != 0)
         {
            return ChatConversationBehaviorType.NoToastAndBringToFront;
         }

         return ChatConversationBehaviorType.HideToastAfterShortTime;
      }

      /// <summary>
      /// Inverse mapping used when saving; it returns exactly one flag, and an unknown choice falls
      /// back to ShowAndHideToast, matching the default on load.
      /// </summary>
      private ATChatBehaviourEnum GetChatBehavior()
      {
         // This is how the chat behavior is encoded:
         // Popup on top: 1
         // Blinking: 2
         // No Friendly Window: 4
         switch (ChatConversationBehavior)
         {
            case ChatConversationBehaviorType.DontHideToastAutomatically:
               return ATChatBehaviourEnum.ShowToast;
            case ChatConversationBehaviorType.HideToastAfterShortTime:
               return ATChatBehaviourEnum.ShowAndHideToast;
            case ChatConversationBehaviorType.NoToastAndBringToFront:
               return ATChatBehaviourEnum.ShowConversation;
         }
         return ATChatBehaviourEnum.ShowAndHideToast;
      }

      /// <summary>
      /// Toggles a busylight test signal by sending command strings on the BusylightTestPlay token;
      /// a started signal is stopped after 10 seconds or by the next press.
      /// </summary>
      private async void PlayBusyLightRingtone(Window a_window)
      {
         var argsStop = String.Format("BUSYLIGHT=off;");
         // The start command uses the tune's enum name and the volume as they are at the moment of
         // the press.
         var args = String.Format("BUSYLIGHT=bl_red; SND={0}; VOL={1};", this.BusylightSignalTune.ToString(), this.BusylightVolume);

         if (BusylightRingtonePlayActive == true)
         {
            this.BusylightRingtonePlayActive = false;
            Messenger.Default.Send(argsStop, MessengerToken.BusylightTestPlay);
         }
         else
         {
            Messenger.Default.Send(args, MessengerToken.BusylightTestPlay);
            this.BusylightRingtonePlayActive = true;

            // Play busylight signal tune 10s
            await Task.Delay(TimeSpan.FromSeconds(10));

            Messenger.Default.Send(argsStop, MessengerToken.BusylightTestPlay);
            this.BusylightRingtonePlayActive = false;
         }
      }

      /// <summary>
      /// Sets the correct dirty flag.
      /// </summary>
      private void SetDirtyWhenInitialized()
      {
         // Used by the setters of saved properties so that values assigned during Initialize are
         // not treated as user edits.
         if (m_isInitialized)
         {
            m_isDirty = true;
         }
      }

      /// <summary>
      /// Stops playback, releases the observer and unregisters from save messages.
      /// </summary>
      public override void Cleanup()
      {
         // Cleared first so a running preview loop exits on its next poll and later edits no
         // longer mark the page dirty.
         m_isInitialized = false;

         // Stops the current ringtone preview; the loop that owns it then exits because
         // m_isInitialized is false.
         m_playRingtone.SafeDispose();

         m_observer.SafeDispose();
         // Only the bool save registration is removed here.
         Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
         base.Cleanup();

         XPConfigLog.Main.TRACE("CtrlNotificationsViewModel cleaned up");
      }

      /// <summary>
      /// False until Initialize completes and again after Cleanup; it gates previews, dirty
      /// tracking and non-forced refreshes.
      /// </summary>
      private bool m_isInitialized;
      /// <summary>
      /// Set by edits after initialization and by any NotificationSound change; cleared after each
      /// save request is answered.
      /// </summary>
      private bool m_isDirty;
      /// <summary>
      /// Upper bound for one ringtone preview, checked by PlayRingtone's polling loop.
      /// </summary>
      private static readonly TimeSpan s_ringtonePlayTime = TimeSpan.FromSeconds(7);
      /// <summary>
      /// Handle of the one softphone preview currently playing, or null; PlayRingtone replaces and
      /// clears it with Interlocked operations.
      /// </summary>
      private IDisposable m_playRingtone;
      private SpeechConversationBehaviorType m_speechConversationBehavior;
      private ChatConversationBehaviorType m_chatConversationBehavior;
      private bool m_suppressNewChatMessagesWhileOnDnD;
      private bool m_playbackInternalActive;
      private bool m_playbackExternalActive;
      private bool m_canPlayInternalRingtone;
      private bool m_canPlayExternalRingtone;
      private bool m_playbackNotificationActive;
      private bool m_canPlayMessageRingtone;
      private bool m_hasSoftPhoneDevice;
      private bool m_isTelephonyFeatureEnabled;
      private bool m_allowEmailNotification;
      private bool m_isNotificationDeactivatedForInternalCalls;
      private bool m_isNotificationDeactivatedForPickedUpCalls;
      private string m_notificationSound;
      private BusylightUsage m_busylightUsage;
      private BusylightSignalTune m_busylightSignalTune;
      private Int32 m_busylightVolume;
      private bool m_busylightRingtonePlayActive;

      #region [SET PROPERTIES]

      /// <summary>
      /// Setter for a display-only value: it raises the change but does not mark the page dirty.
      /// </summary>
      private void SetHasSoftPhoneDevice(bool a_hasSoftPhoneDevice)
      {
         if (m_hasSoftPhoneDevice == a_hasSoftPhoneDevice)
         {
            return;
         }
         m_hasSoftPhoneDevice = a_hasSoftPhoneDevice;
         RaisePropertyChanged(() => HasSoftPhoneDevice);
      }

      private void SetIsTelephonyFeatureEnabled(bool a_isTelephonyFeatureEnabled)
      {
         if (m_isTelephonyFeatureEnabled == a_isTelephonyFeatureEnabled)
         {
            return;
         }
         m_isTelephonyFeatureEnabled = a_isTelephonyFeatureEnabled;
         RaisePropertyChanged(() => IsTelephonyFeatureEnabled);
      }

      private void SetAllowEmailNotification(bool a_allowEmailNotification)
      {
         if (m_allowEmailNotification == a_allowEmailNotification)
         {
            return;
         }
         m_allowEmailNotification = a_allowEmailNotification;
         RaisePropertyChanged(() => AllowEmailNotification);

         // Saved by SaveConfiguration, so a change after initialization has to mark the page
         // dirty.
         SetDirtyWhenInitialized();
      }

      private void SetIsNotificationDeactivatedForInternalCalls(bool a_notificationDeactivatedForInternalCalls)
      {
         if (m_isNotificationDeactivatedForInternalCalls == a_notificationDeactivatedForInternalCalls)
         {
            return;
         }
         m_isNotificationDeactivatedForInternalCalls = a_notificationDeactivatedForInternalCalls;
         RaisePropertyChanged(() => IsNotificationDeactivatedForInternalCalls);

         SetDirtyWhenInitialized();
      }

      private void SetIsNotificationDeactivatedForPickedUpCalls(bool a_notificationDeactivatedForPickedUpCalls)
      {
         if (m_isNotificationDeactivatedForPickedUpCalls == a_notificationDeactivatedForPickedUpCalls)
         {
            return;
         }
         m_isNotificationDeactivatedForPickedUpCalls = a_notificationDeactivatedForPickedUpCalls;
         RaisePropertyChanged(() => IsNotificationDeactivatedForPickedUpCalls);

         SetDirtyWhenInitialized();
      }

      private void SetNotificationSound(string a_notificationSound)
      {
         if (m_notificationSound == a_notificationSound)
         {
            return;
         }
         m_notificationSound = a_notificationSound;
         // Marks dirty directly instead of through SetDirtyWhenInitialized, so the value loaded in
         // Initialize also sets the flag.
         m_isDirty = true;
         RaisePropertyChanged(() => NotificationSound);
         // Not forced, so before initialization the message command's state is left for Initialize
         // to set.
         RefreshPlayRingtoneMessage();
      }

      /// <summary>
      /// The playback flags are runtime state and do not mark the page dirty.
      /// </summary>
      private void SetPlaybackInternalActive(bool a_playbackActive)
      {
         if (m_playbackInternalActive == a_playbackActive)
         {
            return;
         }
         m_playbackInternalActive = a_playbackActive;
         RaisePropertyChanged(() => PlaybackInternalActive);
      }

      private void SetPlaybackExternalActive(bool a_playbackActive)
      {
         if (m_playbackExternalActive == a_playbackActive)
         {
            return;
         }
         m_playbackExternalActive = a_playbackActive;
         RaisePropertyChanged(() => PlaybackExternalActive);
      }

      private void SetPlaybackNotificationActive(bool a_playbackActive)
      {
         if (m_playbackNotificationActive == a_playbackActive)
         {
            return;
         }
         m_playbackNotificationActive = a_playbackActive;
         RaisePropertyChanged(() => PlaybackNotificationActive);
      }

      private void SetSpeechConversationBehavior(SpeechConversationBehaviorType a_speechConversationBehavior)
      {
         if (m_speechConversationBehavior == a_speechConversationBehavior)
         {
            return;
         }
         m_speechConversationBehavior = a_speechConversationBehavior;
         RaisePropertyChanged(() => SpeechConversationBehavior);

         SetDirtyWhenInitialized();
      }

      private void SetChatConversationBehavior(ChatConversationBehaviorType a_chatConversationBehavior)
      {
         if (m_chatConversationBehavior == a_chatConversationBehavior)
         {
            return;
         }
         m_chatConversationBehavior = a_chatConversationBehavior;
         RaisePropertyChanged(() => ChatConversationBehavior);

         SetDirtyWhenInitialized();
      }

      private void SetSuppressNewChatMessagesWhileOnDnD(bool a_value)
      {
         if (m_suppressNewChatMessagesWhileOnDnD == a_value)
         {
            return;
         }
         m_suppressNewChatMessagesWhileOnDnD = a_value;
         RaisePropertyChanged(() => SuppressNewChatMessagesWhileOnDnD);

         SetDirtyWhenInitialized();
      }

      private void SetBusylightUsage(BusylightUsage a_busylightUsage)
      {
         if (m_busylightUsage == a_busylightUsage)
         {
            return;
         }
         m_busylightUsage = a_busylightUsage;
         RaisePropertyChanged(() => BusylightUsage);

         // Busylight settings are written into the roaming snapshot, so a change marks the page
         // dirty as well.
         SetDirtyWhenInitialized();
      }

      private void SetBusylightSignalTune(BusylightSignalTune a_busylightSignalTune)
      {
         if (m_busylightSignalTune == a_busylightSignalTune)
         {
            return;
         }
         m_busylightSignalTune = a_busylightSignalTune;
         RaisePropertyChanged(() => BusylightSignalTune);

         SetDirtyWhenInitialized();
      }

      private void SetBusylightVolume(Int32 a_busylightVolume)
      {
         if (m_busylightVolume == a_busylightVolume)
         {
            return;
         }
         m_busylightVolume = a_busylightVolume;
         RaisePropertyChanged(() => BusylightVolume);

         SetDirtyWhenInitialized();
      }
     
      /// <summary>
      /// Runtime state of the test signal only; it is not saved, so the dirty flag is not touched.
      /// </summary>
      private void SetBusylightRingtonePlayActive(bool a_isActive)
      {
         if (m_busylightRingtonePlayActive == a_isActive)
         {
            return;
         }
         m_busylightRingtonePlayActive = a_isActive;
         RaisePropertyChanged(() => BusylightRingtonePlayActive);
      }
      #endregion
   }
}
