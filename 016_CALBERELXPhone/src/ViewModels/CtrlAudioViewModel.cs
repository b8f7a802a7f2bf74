namespace CALBEREL.XPhone.ViewModels
{
  using CALBEREL.Atlas;
  using CALBEREL.Atlas.ClientConfig;
  using CALBEREL.Atlas.Connection;
  using CALBEREL.Atlas.Model;
  using CALBEREL.Atlas.Telephony.Softphone;
  using CALBEREL.XPhone.Enums;
  using CALBEREL.XPhone.Extensions;
  using CALBEREL.XPhone.Model;
  using CALBEREL.XPhone.Model.Extensions;
  using CALBEREL.XPhone.Properties;
  using CALBEREL.XPhone.Views;
  using GalaSoft.MvvmLight;
  using GalaSoft.MvvmLight.Command;
  using GalaSoft.MvvmLight.Messaging;
  using System;
  using System.Collections.Specialized;
  using System.Diagnostics;
  using System.Linq.Expressions;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Input;
  using XPhone.Views;

  /// <summary>
  /// View model for the audio configuration tab
  /// </summary>
  internal sealed class CtrlAudioViewModel : ViewModelBase
  {
    #region const

    private static readonly TimeSpan AudioPlayTime = TimeSpan.FromSeconds(7);
    private static readonly TimeSpan AudioPlayExtraTime = TimeSpan.FromSeconds(2);

    #endregion

    #region Member

    private ATTSoftphoneClientConfigModel m_softphoneConfig;
    private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current);

    private bool m_isInitialized;
    private IDisposable m_micMonitor;
    private IDisposable m_playAudioSample;

    private float m_currentInputLevel;
    private readonly Progress<float> m_currentInputLevelMonitor;
    private readonly EventHandler<float> m_currentInputLevelHandler;

    private bool m_speakerPlayActive;
    private bool m_speakerSignalPlayActive;
    private bool m_ringtonePlayActive;

    private bool m_canPlayRingtoneAudioSample;
    private bool m_canPlaySpeakerAudioSample;

    private bool m_hasMicrophone;

    private readonly RelayCommand m_playSpeakerAudioSampleCommand;
    private readonly RelayCommand m_playSpeakerSignalAudioSampleCommand;
    private readonly RelayCommand m_playRingtoneAudioSampleCommand;
    private readonly RelayCommand m_makeTestCallCommand;
    private readonly object m_enableHIDPHoneLock = new object();
    private bool m_canMakeTestCall;
    private bool m_enableHIDPHone;
    private bool m_enableExtendedIntegration;
    private readonly ManualResetEventSlim m_testCallActiveEvent = new ManualResetEventSlim();

    private bool m_showPauseHIDPhone;
    private string m_showPauseHIDPhoneText;
    private bool m_testCallActive;

    private CtrlAudio m_ctrlAudio;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="CtrlAudioViewModel"/> class.
    /// </summary>
    public CtrlAudioViewModel()
    {
      // create all RelayCommands
      this.m_playSpeakerAudioSampleCommand = new RelayCommand(this.PlaySpeakerAudioSample, () => this.CanPlaySpeakerAudioSample);
      // The signal sample uses the speaker availability check, because both play on the speaker
      // device.
      this.m_playSpeakerSignalAudioSampleCommand = new RelayCommand(this.PlaySpeakerSignalAudioSample, () => this.CanPlaySpeakerAudioSample);
      this.m_playRingtoneAudioSampleCommand = new RelayCommand(this.PlayRingtoneAudioSample, () => this.CanPlayRingtoneAudioSample);
      this.m_makeTestCallCommand = new RelayCommand(this.StartOrStopTestCall, () => this.CanMakeTestCall);

      // Mic test
      this.m_currentInputLevelMonitor = new Progress<float>();
      this.m_currentInputLevelHandler = (s, v) =>
      {
        // The monitor reports a fraction, and this scales it to percent. For example, 0.42 becomes
        // 42.
        this.CurrentInputLevel = v * 100;
      };
      this.m_currentInputLevelMonitor.ProgressChanged += this.m_currentInputLevelHandler;

      // do real stuff if softphone config changed
      this.m_observer.RegisterHandler<ATTSoftphoneClientConfigModel>(ATTSoftphoneClientConfigModel.SelectedDeviceProperty, (s, c) =>
      {
        this.StartMicrophoneMonitor();
        this.RefreshPlaySpeakerAudioSample();
      });

      // do real stuff if softphone config changed
      this.m_observer.RegisterHandler<ATTSoftphoneClientConfigModel>(ATTSoftphoneClientConfigModel.SelectedCustomCaptureDeviceProperty, (s, c) =>
      {
        this.StartMicrophoneMonitor();
      });

      // do real stuff if softphone config changed
      this.m_observer.RegisterHandler<ATTSoftphoneClientConfigModel>(ATTSoftphoneClientConfigModel.SelectedCustomRenderDeviceProperty, (s, c) =>
      {
        this.RefreshPlaySpeakerAudioSample();
      });

      // do real stuff if softphone config changed
      this.m_observer.RegisterHandler<ATTSoftphoneClientConfigModel>(ATTSoftphoneClientConfigModel.SelectedRingDeviceProperty, (s, c) =>
      {
        this.RefreshPlayRingtoneAudioSample();
      });

      // check if register and import have the same value -> then update UI
      this.m_observer.RegisterHandler<ATTSoftphoneClientConfigModel>(ATTSoftphoneClientConfigModel.EnableHIDPhoneProperty, (s, c) =>
      {
        this.SetEnableHIDPhone();
        this.SetEnableExtendedIntegration();
      });

      // check if register and import have the same value -> then update UI
      this.m_observer.RegisterHandler<ATTSoftphoneClientConfigModel>(ATTSoftphoneClientConfigModel.HIDPhoneFlagsProperty, (s, c) =>
      {
        this.SetEnableHIDPhone();
        this.SetEnableExtendedIntegration();
      });

      // Register for config start/stop message
      Messenger.Default.Register<bool>(this, MessengerToken.Configuration, async (o) =>
      {
        try
        {
          await this.StopSoftphoneConfig(o);
        }
        catch (ATConnectionException ex)
        {
          XPConfigLog.Main.ERROR(ex);
          Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
        }
        catch (Exception ex)
        {
          XPConfigLog.Main.ERROR(ex);
          Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
        }
      });

      // Test Call
      Messenger.Default.Register<bool>(this, MessengerToken.SoftphoneTestCall, (canMakeTestCall) =>
      {
        this.CanMakeTestCall = canMakeTestCall;
      });

      // This shares the token with the bool registration above and is told apart by payload type.
      // A state above 1 counts as an active test call.
      Messenger.Default.Register<int>(this, MessengerToken.SoftphoneTestCall, (testCallState) =>
      {
        this.TestCallActive = testCallState > 1;
      });

      Messenger.Default.Register<(bool showPauseHIDPhone, string showPauseHIDPhoneText)>(this, MessengerToken.PauseHIDPhone, (arg) =>
      {
        (var showPauseHIDPhone, var showPauseHIDPhoneText) = arg;
        this.ShowPauseHIDPhone = showPauseHIDPhone;
        this.ShowPauseHIDPhoneText = showPauseHIDPhoneText;
      });

      Messenger.Default.Register<string>(this, MessengerToken.SoftphoneConfig, (cmd) =>
      {
        // The config is handed out only after Initialize completed. Before that it may not be
        // started yet.
        if (cmd == "GetRemoteConfig" && this.m_isInitialized)
          Messenger.Default.Send(this.SoftphoneConfig, MessengerToken.SoftphoneConfig);
        if (cmd == "GetAudioViewModel")
          Messenger.Default.Send(this, MessengerToken.SoftphoneConfig);
      });

      // Announces this instance to other view models as soon as it is built, ahead of Initialize.
      Messenger.Default.Send(this, MessengerToken.SoftphoneConfig);
    }

    #region Commands

    /// <summary>
    /// Gets the command to play a specific local audio file. (Speaker)
    /// </summary>
    public ICommand PlaySpeakerAudioSampleCommand { get { return this.m_playSpeakerAudioSampleCommand; } }
    /// <summary>
    /// Gets the command to play a specific local audio file. (Speaker Signal)
    /// </summary>
    public ICommand PlaySpeakerSignalAudioSampleCommand { get { return this.m_playSpeakerSignalAudioSampleCommand; } }
    /// <summary>
    /// Gets the command to play a specific local audio file. (Ringtone)
    /// </summary>
    public ICommand PlayRingtoneAudioSampleCommand { get { return this.m_playRingtoneAudioSampleCommand; } }

    /// <summary>
    /// Gets the command to test a call.
    /// </summary>
    public ICommand MakeTestCallCommand { get { return this.m_makeTestCallCommand; } }

    /// <summary>
    /// Gets or sets the current software config for representing all properties displayed by UI.
    /// </summary>
    public ATTSoftphoneClientConfigModel SoftphoneConfig
    {
      get { return this.m_softphoneConfig; }
      set
      {
        this.m_softphoneConfig = value;
        this.RaisePropertyChanged(() => this.SoftphoneConfig);
      }
    }

    /// <summary>
    /// Gets or sets if a microphone is available.
    /// </summary>
    public bool HasMicrophone
    {
      get { return this.m_hasMicrophone; }
      private set
      {
        if (this.m_hasMicrophone == value) return;
        this.m_hasMicrophone = value;
        this.RaisePropertyChanged(() => this.HasMicrophone);
      }
    }

    /// <summary>
    /// Gets or sets if a speaker is playing.
    /// </summary>
    public bool SpeakerPlayActive
    {
      get { return this.m_speakerPlayActive; }
      private set
      {
        if (this.m_speakerPlayActive == value) return;
        this.m_speakerPlayActive = value;
        this.RaisePropertyChanged(() => this.SpeakerPlayActive);
      }
    }

    /// <summary>
    /// Gets or sets if a speaker is playing.
    /// </summary>
    public bool SpeakerSignalPlayActive
    {
      get { return this.m_speakerSignalPlayActive; }
      private set
      {
        if (this.m_speakerSignalPlayActive == value) return;
        this.m_speakerSignalPlayActive = value;
        this.RaisePropertyChanged(() => this.SpeakerSignalPlayActive);
      }
    }
    /// <summary>
    /// Gets or sets if a ringtone is playing.
    /// </summary>
    public bool RingtonePlayActive
    {
      get { return this.m_ringtonePlayActive; }
      private set
      {
        if (this.m_ringtonePlayActive == value) return;
        this.m_ringtonePlayActive = value;
        this.RaisePropertyChanged(() => this.RingtonePlayActive);
      }
    }


    /// <summary>
    /// Gets or sets the current input level
    /// </summary>
    public float CurrentInputLevel
    {
      get { return this.m_currentInputLevel; }
      set
      {
        if (this.m_currentInputLevel == value)
          return;

        this.m_currentInputLevel = value;
        this.RaisePropertyChanged(() => this.CurrentInputLevel);
      }
    }

    private void SetEnableExtendedIntegration()
    {
      // The extended integration is on when the NoExtendedIntegration flag is cleared. The event
      // fires only on a real change.
      if (this.m_enableExtendedIntegration == ((this.SoftphoneConfig.HIDPhoneFlags & ATTHIDPhoneFlags.DisableExternalPhone) == 0))
        return;

      this.m_enableExtendedIntegration = (this.SoftphoneConfig.HIDPhoneFlags & ATTHIDPhoneFlags.DisableExternalPhone) == 0;
      this.RaisePropertyChanged(() => this.EnableExtendedHeadsetIntegration);
    }

    private void SetEnableHIDPhone()
    {
      // Syncs the backing field from the config. The event is raised outside the lock so handlers
      // cannot run while the lock is held.
      lock (this.m_enableHIDPHoneLock)
      {
        if (this.SoftphoneConfig.EnableHIDPhone == this.m_enableHIDPHone) return;
        this.m_enableHIDPHone = this.SoftphoneConfig.EnableHIDPhone;
      }
      this.RaisePropertyChanged(() => this.EnableHIDPhone);
    }

    /// <summary>
    /// Gets or sets whether HID Phone should be enabled or not
    /// </summary>
    public bool EnableHIDPhone
    {
      get
      {
        lock (this.m_enableHIDPHoneLock)
        {
          return this.m_enableHIDPHone;
        }
      }
      set
      {
        lock (this.m_enableHIDPHoneLock)
        {
          if (value == this.m_enableHIDPHone) return;
          this.m_enableHIDPHone = value;
        }
        this.RaisePropertyChanged(() => this.EnableHIDPhone);
        // Writing to the config is delayed by 500 ms and skipped if the value changed again in the
        // meantime. Rapid toggling therefore only commits the last state.
        Task.Delay(500).ContinueWith(t =>
                {
                  lock (this.m_enableHIDPHoneLock)
                  {
                    // The lock only guards this comparison. The config write below runs outside it
                    // and off the UI thread.
                    if (this.m_enableHIDPHone != value) return;
                  }

                  this.SoftphoneConfig.EnableHIDPhone = value;
                });
      }
    }

    /// <summary>
    /// Gets or sets whether Extended HID Phone Integration should be enabled or not
    /// </summary>
    public bool EnableExtendedHeadsetIntegration
    {
      get { return this.m_enableExtendedIntegration; }
      set
      {
        if (value == this.m_enableExtendedIntegration)
          return;
        this.m_enableExtendedIntegration = value;
        // The flag is written to the config after 500 ms. Unlike EnableHIDPhone, this does not
        // check whether the value was flipped again, so every change is written. The property
        // change is raised only after the write.
        Task.Delay(500).ContinueWith(t =>
                {
                  if (value) this.SoftphoneConfig.HIDPhoneFlags &= ~ATTHIDPhoneFlags.DisableExternalPhone;
                  else this.SoftphoneConfig.HIDPhoneFlags |= ATTHIDPhoneFlags.DisableExternalPhone;
                  this.RaisePropertyChanged(() => this.EnableExtendedHeadsetIntegration);
                });
      }
    }



    /// <summary>
    /// Gets the visibility of the umsg if another soundsystem is utilitzing the hid input stream
    /// </summary>
    public bool ShowPauseHIDPhone
    {
      get
      {
        return this.m_showPauseHIDPhone;
      }
      set
      {
        if (this.m_showPauseHIDPhone == value) return;
        this.m_showPauseHIDPhone = value;
        this.RaisePropertyChanged(() => this.ShowPauseHIDPhone);
      }
    }

    /// <summary>
    /// Gets the text of the message if another soundsystem is utilitzing the hid input stream
    /// </summary>
    public string ShowPauseHIDPhoneText
    {
      get
      {
        if (string.IsNullOrEmpty(this.m_showPauseHIDPhoneText)) return Resource.ConfigurationAudio_PauseHIDPhone;
        // The resource text contains a fixed product name, which is replaced by the name of the
        // other sound system when one is given.
        return Resource.ConfigurationAudio_PauseHIDPhone.Replace("Skype For Business", this.m_showPauseHIDPhoneText);
      }
      private set
      {
        if (this.m_showPauseHIDPhoneText == value) return;
        this.m_showPauseHIDPhoneText = value;
        this.RaisePropertyChanged(() => this.ShowPauseHIDPhoneText);
      }
    }

    /// <summary>
    /// Gets if test call is active.
    /// </summary>
    public bool TestCallActive
    {
      get { return this.m_testCallActive; }
      private set
      {
        if (this.m_testCallActive == value) return;
        this.m_testCallActive = value;
        // The event mirrors TestCallActive so StartOrStopTestCall can wait for the call to become
        // active.
        if (value) this.m_testCallActiveEvent.Set();
        else this.m_testCallActiveEvent.Reset();
        this.RaisePropertyChanged(() => this.TestCallActive);
      }
    }

    /// <summary>
    /// Gets if a call can be started
    /// </summary>
    public bool CanMakeTestCall
    {
      get { return this.m_canMakeTestCall; }
      private set
      {
        if (this.m_canMakeTestCall == value) return;
        this.m_canMakeTestCall = value;
        this.RaisePropertyChanged(() => this.CanMakeTestCall);
        this.m_makeTestCallCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Update device lists after the list changed
    /// </summary>
    /// <param name="a_sender">The event sender</param>
    /// <param name="a_args">The event args</param>
    private void OnDeviceCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
    {
      try
      {
        // Device list changes can arrive before a control is attached, so this waits until both
        // the config and the control are set.
        if (this.SoftphoneConfig != null && this.m_ctrlAudio != null)
        {
          // refresh the device selection parameters. 
          this.m_ctrlAudio.SelectComboBoxItemsAfterDeviceListChanged();
        }
      }
      catch (Exception ex)
      {
        XPConfigLog.Main.ERROR(ex);
      }
    }
    /// <summary>
    /// Update device lists after the list changed
    /// </summary>
    /// <param name="a_sender">The event sender</param>
    /// <param name="a_args">The event args</param>
    private void OnRingDeviceCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
    {
      try
      {
        if (this.SoftphoneConfig != null && this.m_ctrlAudio != null)
        {
          // refresh the device selection parameters. 
          this.m_ctrlAudio.SelectRingDeviceComboBoxItemsAfterRingDeviceListChanged();
        }
      }
      catch (Exception ex)
      {
        XPConfigLog.Main.ERROR(ex);
      }
    }

    /// <summary>
    /// Starts the input monitor.
    /// </summary>
    /// <param name="a_force">Indicates whether the start is forced.</param>
    private void StartMicrophoneMonitor(bool a_force = false)
    {
      // assume microphone not present
      bool hasMic = false;
      try
      {
        // Any previous monitor is disposed first, so at most one runs, even when the method
        // returns early below.
        ATCSServices.SafeDispose(this.m_micMonitor);
        this.m_micMonitor = null;

        IATTSoftphoneClient client = this.SoftphoneConfig.Softphone;

        // is initializing or started?
        if (client == null || !this.m_isInitialized && !a_force)
          return;

        var device = this.SoftphoneConfig.SelectedDevice;

        // if no device, go out 
        if (device == null) return;

        // check existing device
        var checkedCaptureDevice = device.FindCaptureDevice(client.AudioDevices);
        if (checkedCaptureDevice == null) return;

        // A matching capture device exists even if no best match is found below. So HasMicrophone
        // can be true while no monitor runs.
        hasMic = true;

        // get the best match for that device.
        var captureDevice = checkedCaptureDevice.FindExistingCaptureDevice(client.AudioDevices, true);
        if (captureDevice == null) return;

        // switch to the best match capture name.
        this.m_micMonitor = client.StartMicrophoneMonitor(
          captureDevice.CaptureName,
          () => device.MicrophoneVolume.GetValueOrDefault(this.SoftphoneConfig.MicrophoneVolume),
          this.m_currentInputLevelMonitor);
      }
      catch (Exception ex)
      {
        XPConfigLog.Main.ERROR(ex);
      }
      finally
      {
        // This runs on every exit path, including exceptions, so HasMicrophone always reflects the
        // last attempt.
        this.HasMicrophone = hasMic;
      }
    }

    /// <summary>
    /// Plays the ringtone sample.
    /// </summary>
    private async void PlayAudioSample(ATPropertyInfo a_volumeProperty, Func<bool> a_getActive, Action<bool> a_setActive)
    {
      IDisposable play = null;
      Stopwatch sw = null;
      try
      {
        // Take and clear the running sample so any earlier playback loop sees a different instance
        // on its next check and ends. Only one sample plays at a time, whichever button was
        // pressed.
        play = Interlocked.CompareExchange(ref this.m_playAudioSample, null, this.m_playAudioSample);
        ATCSServices.SafeDispose(play);
        play = null;

        // When the same sample is already active, pressing again only stops it, because the
        // dispose above has already run. This makes the button work as a toggle.
        if (!this.m_isInitialized ||
            !this.SoftphoneConfig.IsStarted ||
            a_volumeProperty == null ||
            a_getActive == null || a_getActive())
          return;

        play = this.SoftphoneConfig.PlayRingTone(a_volumeProperty);
        this.m_playAudioSample = play;

        a_setActive?.Invoke(true);

        TimeSpan playTime = AudioPlayTime;
        sw = Stopwatch.StartNew();
        float volume0 = (float)a_volumeProperty.Info.GetValue(this.SoftphoneConfig);

        // This polls every 300 ms. The loop ends when the config stops, a newer sample takes over,
        // the active flag is cleared or the view model is cleaned up.
        while (true)
        {
          await Task.Delay(300);
          if (!this.SoftphoneConfig.IsStarted)
            break;
          if (play != this.m_playAudioSample)
            break;
          if (!a_getActive())
            break;
          if (!this.m_isInitialized)
            break;

          // Playback stops about 7 seconds after start unless the volume changed since the last
          // check. Each change adds 2 seconds, so moving the slider during the 7-second window
          // extends playback to 9 seconds, and so on.
          if (sw.Elapsed > playTime)
          {
            float volume1 = (float)a_volumeProperty.Info.GetValue(this.SoftphoneConfig);
            if (volume1 == volume0)
              break;
            volume0 = volume1;
            playTime += AudioPlayExtraTime;
          }
        }
      }
      catch (Exception ex)
      {
        XPConfigLog.Main.ERROR(ex);
      }
      finally
      {
        // Dispose only if this call still owns the slot. A newer sample may have replaced it, and
        // that one must keep playing.
        if (play != null && play == Interlocked.CompareExchange(ref this.m_playAudioSample, null, play))
        {
          ATCSServices.SafeDispose(play);
        }
        a_setActive?.Invoke(false);
        sw?.Stop();
      }
    }

    /// <summary>
    /// Plays the speaker sample.
    /// </summary>
    private void PlaySpeakerAudioSample()
    {
      this.PlayAudioSample(ATTSoftphoneClientConfigModel.SpeakerVolumeProperty, () => this.SpeakerPlayActive, b => { this.SpeakerPlayActive = b; });
    }

    /// <summary>
    /// Plays the speaker signal sample.
    /// </summary>
    private void PlaySpeakerSignalAudioSample()
    {
      this.PlayAudioSample(ATTSoftphoneClientConfigModel.SignalVolumeProperty, () => this.SpeakerSignalPlayActive, b => { this.SpeakerSignalPlayActive = b; });
    }

    /// <summary>
    /// Plays the ringtone sample.
    /// </summary>
    private void PlayRingtoneAudioSample()
    {
      this.PlayAudioSample(ATTSoftphoneClientConfigModel.RingVolumeProperty, () => this.RingtonePlayActive, b => { this.RingtonePlayActive = b; });
    }

    /// <summary>
    /// Gets or sets if the Ringtone can be played or not.
    /// </summary>
    public bool CanPlayRingtoneAudioSample
    {
      get { return this.m_canPlayRingtoneAudioSample; }
      set
      {
        if (value == this.m_canPlayRingtoneAudioSample) return;
        this.m_canPlayRingtoneAudioSample = value;
        this.m_playRingtoneAudioSampleCommand.RaiseCanExecuteChanged();
        this.RaisePropertyChanged(() => this.CanPlayRingtoneAudioSample);
      }
    }
    /// <summary>
    /// Gets or sets if the Speaker can be played or not.
    /// </summary>
    public bool CanPlaySpeakerAudioSample
    {
      get { return this.m_canPlaySpeakerAudioSample; }
      set
      {
        if (value == this.m_canPlaySpeakerAudioSample) return;
        this.m_canPlaySpeakerAudioSample = value;
        this.m_playSpeakerAudioSampleCommand.RaiseCanExecuteChanged();
        this.m_playSpeakerSignalAudioSampleCommand.RaiseCanExecuteChanged();
        this.RaisePropertyChanged(() => this.CanPlaySpeakerAudioSample);
      }
    }

    /// <summary>
    /// Ensures that the ringtone preview is working, ot not.
    /// </summary>
    /// <param name="a_force">Indicates if an initialize call shall be enforced.</param>
    private void RefreshPlayRingtoneAudioSample(bool a_force = false)
    {
      bool canPlay = false;
      try
      {
        // Until initialized, only a forced call queries the config. Otherwise the sample stays
        // disabled.
        if (!(this.m_isInitialized || a_force)) return;
        canPlay = this.SoftphoneConfig.CanPlayRingTone(ATTSoftphoneClientConfigModel.RingVolumeProperty);
      }
      finally
      {
        // This is set in finally, so the sample is reported as not playable when CanPlayRingTone
        // throws. The exception still propagates.
        this.CanPlayRingtoneAudioSample = canPlay;
      }
    }
    /// <summary>
    /// Ensures if the speaker preview is working, or not.
    /// </summary>
    /// <param name="a_force">Indicates if an initialize call shall be enforced.</param>
    private void RefreshPlaySpeakerAudioSample(bool a_force = false)
    {
      bool canPlay = false;
      try
      {
        if (!(this.m_isInitialized || a_force)) return;
        // The speaker preview is checked through the ringtone path with the speaker volume
        // property, the same way PlayAudioSample plays it.
        canPlay = this.SoftphoneConfig.CanPlayRingTone(ATTSoftphoneClientConfigModel.SpeakerVolumeProperty);
      }
      finally
      {
        this.CanPlaySpeakerAudioSample = canPlay;
      }
    }

    /// <summary>
    /// Makes a Test Call
    /// </summary>
    private async void StartOrStopTestCall()
    {
      try
      {
        if (this.TestCallActive)
        {
          // Dropping and starting are both done by messages, and the result comes back through the
          // int message handler.
          Messenger.Default.Send("DropTestCall", MessengerToken.SoftphoneTestCall);
        }
        else
        {
          var oldCursor = Mouse.OverrideCursor;
          try
          {
            Mouse.OverrideCursor = Cursors.Wait;
            Messenger.Default.Send("MakeTestCall", MessengerToken.SoftphoneTestCall);
            try
            {
              // Waits up to 3 seconds for the call to become active, only to keep the wait cursor
              // visible. A timeout or failure is ignored.
              await this.m_testCallActiveEvent.WaitHandle.ToTask(TimeSpan.FromSeconds(3));
            }
            catch { }
          }
          finally
          {
            Mouse.OverrideCursor = oldCursor;
          }
        }
      }
      catch (Exception ex)
      {
        XPConfigLog.Main.ERROR(ex);
        Messenger.Default.Send(ex, MessengerToken.Configuration);
      }
    }

    #endregion

    /// <summary>
    /// Release all occupied resources.
    /// </summary>
    private void ReleaseResources()
    {
      // The softphone client is disposed before the config model that holds it.
      ATCSServices.SafeDispose(this.m_softphoneConfig?.Softphone);
      ATCSServices.SafeDispose(this.m_softphoneConfig);
      ATCSServices.SafeDispose(this.m_micMonitor);
      ATCSServices.SafeDispose(this.m_playAudioSample);
      // Detaching the handler stops late progress reports from reaching a cleaned-up view model.
      if (this.m_currentInputLevelMonitor != null && this.m_currentInputLevelHandler != null)
        this.m_currentInputLevelMonitor.ProgressChanged -= m_currentInputLevelHandler;
      ATCSServices.SafeDispose(this.m_observer);
      ATCSServices.SafeDispose(this.m_testCallActiveEvent);
    }

    /// <summary>
    /// Initialize the view model.
    /// </summary>
    /// <param name="a_ctrlAudio">Configuration control to initialize with</param>
    public async Task Initialize(CtrlAudio a_ctrlAudio)
    {
      try
      {
        // A second call after success does nothing. After a failure, m_isInitialized stays false
        // and resources are released below.
        if (this.m_isInitialized) return;

        this.m_ctrlAudio = a_ctrlAudio;

        await this.StartSoftphoneConfig();

        // These are forced because m_isInitialized is still false here. This keeps observer
        // callbacks, which may fire during start, from acting early.
        this.StartMicrophoneMonitor(true);

        this.RefreshPlayRingtoneAudioSample(true);
        this.RefreshPlaySpeakerAudioSample(true);

        // This is set only after the monitor and sample checks, so unforced paths run only after
        // setup.
        this.m_isInitialized = true;
        Messenger.Default.Send(this, MessengerToken.Configuration);

        Messenger.Default.Send("BeginMakeTestCall", MessengerToken.SoftphoneTestCall);
        Messenger.Default.Send("Get", MessengerToken.PauseHIDPhone);

        XPConfigLog.Main.TRACE("CtrlAudioViewModel initialized");
      }
      catch (ATConnectionException ex)
      {
        XPConfigLog.Main.ERROR(ex);
        Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
      }
      catch (Exception ex)
      {
        XPConfigLog.Main.ERROR(ex);
        Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
      }

      // Any failure above leaves m_isInitialized false, and everything acquired so far is
      // disposed.
      if (!this.m_isInitialized)
      {
        ReleaseResources();
      }
    }

    /// <summary>
    /// Initializes the config.
    /// </summary>
    public async Task StartSoftphoneConfig()
    {
      // If the config is already started, it is reused and the client is not created again.
      if (this.SoftphoneConfig != null && this.SoftphoneConfig.IsStarted)
        return;

      var conf = ATTSoftphoneClientConfig.ReadConfigFromRegistry();
      IATTSoftphoneClient client = ATTSoftphoneClientConfig.CreateClient(XPConfigLog.Main);
      this.SoftphoneConfig = new ATTSoftphoneClientConfigModel(client, true, SynchronizationContext.Current, XPConfigLog.Main);
      // The device config must be assigned before InitAsync so the client starts with the model's
      // initial devices.
      client.AudioDeviceConfig = this.SoftphoneConfig.InitialDevices;
      await client.InitAsync(conf);

      // Add immediately because AddOrReplaceSource asynchronously invokes the callback
      this.m_observer.AddOrReplaceSource(this.SoftphoneConfig, ATPropertyObserver.SourceReference.Strong);

      
      // Bei den Audio-Einstellungen die Aufzeichnung für Softphone ein,- bzw. abschaltbar machen
      // If Softphone Stream Dump is true or not
      bool? streamDump = default;
      // activate softphone echo cancellation for xpconfigration (test call / sample call) if configured
      bool? echoCancellation = default;
      XPComponentConfiguration configuration = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
      if (configuration != null)
      {
        // Both options are left null unless the client template enables them. Null lets Start use
        // its own default.
        if (configuration.ClientTemplate.GetBool("Telephony.SoftphoneStreamDump", false))
          streamDump = true;

        if (configuration.ClientTemplate.GetBool("Telephony.SoftphoneEchoCanceller", false))
          echoCancellation = true;
      }
      this.SoftphoneConfig.Start(streamDump: streamDump, echoCanceller: echoCancellation);

      // Trigger the configuration control to refresh RefreshHidPhoneAndExtendedIntegrationVisibility
      this.SetEnableHIDPhone();
      this.SetEnableExtendedIntegration();

      // These handlers are removed again in StopSoftphoneConfig, but only if the config is still
      // started then.
      this.SoftphoneConfig.Devices.CollectionChanged += OnDeviceCollectionChanged;
      this.SoftphoneConfig.RingDevices.CollectionChanged += OnRingDeviceCollectionChanged;

      Messenger.Default.Send(this.SoftphoneConfig, MessengerToken.SoftphoneConfig);
    }

    /// <summary>
    /// Stops the config.
    /// </summary>
    /// <param name="a_save">Indicates if the config object shall be saved or not.</param>
    public async Task StopSoftphoneConfig(bool a_save)
    {
      if (this.SoftphoneConfig != null && this.SoftphoneConfig.IsStarted)
      {
        IATTSoftphoneClient client = this.SoftphoneConfig.Softphone;
        if (a_save)
        {
          if (this.SoftphoneConfig.IsDirty)
          {
            // Saving dirty changes needs the model to be running or reconnecting. Otherwise this
            // throws ServerNotAvailable before anything is saved, and the client stays
            // initialized.
            if (XPConfigModel.Instance != null && XPConfigModel.Instance.State != XPClientState.OnlineAndRunning && XPConfigModel.Instance.State != XPClientState.TryReconnect)
            {
              XPConfigLog.Main.WARNING("Model state is {0} - throwing ServerNotAvailable exception.", XPConfigModel.Instance.State);
              throw ATConnectionException.ServerNotAvailable();
            }
          }
          // Save runs even when nothing is dirty. The dirty check only controls the connection
          // check.
          this.SoftphoneConfig.Save();
        }
        else
        {
          this.SoftphoneConfig.Cancel();
        }

        this.SoftphoneConfig.Devices.CollectionChanged -= OnDeviceCollectionChanged;
        this.SoftphoneConfig.RingDevices.CollectionChanged -= OnRingDeviceCollectionChanged;

        // The client is deinitialized after saving or cancelling, so the save happens while it is
        // still live.
        if (client != null)
          await client.DeinitAsync();
      }
    }

    /// <summary>
    /// Cleanup the ViewModel as it is no longer needed.
    /// </summary>
    public override void Cleanup()
    {
      // This is cleared first so pending sample loops and observer callbacks stop acting on
      // released resources.
      this.m_isInitialized = false;
      this.ReleaseResources();

      Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
      Messenger.Default.Unregister<bool>(this, MessengerToken.SoftphoneTestCall);
      Messenger.Default.Unregister<int>(this, MessengerToken.SoftphoneTestCall);
      Messenger.Default.Unregister<(bool showPauseHIDPhone, string showPauseHIDPhoneText)>(this, MessengerToken.PauseHIDPhone);
      Messenger.Default.Unregister<string>(this, MessengerToken.SoftphoneConfig);
      // Tells the test call owner that this screen no longer drives test calls, mirroring
      // BeginMakeTestCall in Initialize.
      Messenger.Default.Send("EndMakeTestCall", MessengerToken.SoftphoneTestCall);

      base.Cleanup();
      XPConfigLog.Main.TRACE("CtrlAudioViewModel cleaned up");
    }
  }
}
