using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using VALMEBEX.IceLink;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
  using CallState = ATTSoftphoneCallBase.CallState;

  /// <summary>
  /// The IATTSoftphoneClient settings, the configuration by config names, the local media shared
  /// by the calls, ringing and the HID phone.
  /// </summary>
  public sealed partial class SoftphoneIceLink
  {
    /// <summary>
    /// The camera of the local media created last (null: none).
    /// </summary>
    internal VALMEBEX.IceLink.AForge.CameraSource m_webcamSource;

    #region ATTSoftphoneBase

    protected override FMCall CreateCall(ATGuid a_callId)
    {
      return new FMCall(this, a_callId);
    }

    /// <summary>
    /// The config name and current value of the given properties (ATPropertyInfo, property or
    /// config names), or of all configurable properties.
    /// </summary>
    public override Dictionary<String, String> GetConfiguration(params Object[] a_properties)
    {
      var properties = a_properties == null || a_properties.Length == 0
        ? m_configProperties.Keys
        : a_properties.Select(FindConfigProperty).Where(p => p != null);
      return properties.ToDictionary(p => m_configProperties[p].name, p => ToConfigString(GetType().GetProperty(p.Name).GetValue(this)));
    }

    /// <summary>
    /// Sets the configurable properties named in the configuration, or with a_resetDefaults the
    /// others to their defaults. Properties fixed by the server configuration are left alone.
    /// </summary>
    public override Task<List<Exception>> SetConfigurationAsync(IReadOnlyDictionary<String, String> a_configuration, Boolean a_resetDefaults = false)
    {
      var errors = new List<Exception>();
      foreach (var entry in m_configPropertiesByConfigName)
      {
        String value;
        if (!(a_configuration?.TryGetValue(entry.Key, out value) ?? false) && !(a_resetDefaults && m_configDefaults.TryGetValue(entry.Key, out value)))
          continue;
        if (!CanSetProperty(entry.Value.property.Name))
          continue;
        try
        {
          SetConfigValue(entry.Value.property, value);
        }
        catch (Exception e)
        {
          errors.Add(e);
        }
      }
      return Task.FromResult(errors);
    }

    private ATPropertyInfo FindConfigProperty(Object a_property)
    {
      if (a_property is ATPropertyInfo info)
        return m_configProperties.ContainsKey(info) ? info : null;
      var name = a_property?.ToString() ?? String.Empty;
      if (m_configPropertiesByConfigName.TryGetValue(name, out var byConfigName))
        return byConfigName.property;
      return m_configPropertiesByPropertyName.TryGetValue(name, out var byPropertyName) ? byPropertyName.property : null;
    }

    private static String ToConfigString(Object a_value)
    {
      switch (a_value)
      {
        case String[] list:
          return String.Join(",", list);
        case IReadOnlyList<ATTAudioDeviceConfig> configs:
          return String.Join("|", configs.Select(c => c.Key));
        default:
          return Convert.ToString(a_value, CultureInfo.InvariantCulture);
      }
    }

    private void SetConfigValue(ATPropertyInfo a_property, String a_value)
    {
      var property = GetType().GetProperty(a_property.Name);
      if (property.PropertyType == typeof(String[]))
        property.SetValue(this, (a_value ?? String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
      else if (property.PropertyType == typeof(IReadOnlyList<ATTAudioDeviceConfig>))
        SelectedAudioDeviceConfigString = a_value;
      else if (property.PropertyType == typeof(String))
        property.SetValue(this, a_value);
      else
        property.SetValue(this, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(a_value));
    }

    /// <summary>
    /// Applies the values the server configuration (PRIVATE section) gives for configurable
    /// properties; those can no longer be set locally.
    /// </summary>
    private void SetServerConfiguration(Object a_serverConfig)
    {
      var names = new HashSet<String>();
      foreach (var entry in m_configPropertiesByConfigName)
      {
        var value = ATTCltRoot.GetOptionString(a_serverConfig, ServerConfigKey_Private, entry.Key, null);
        if (value == null)
          continue;
        try
        {
          SetConfigValue(entry.Value.property, value);
          names.Add(entry.Key);
        }
        catch (Exception e)
        {
          Log.ERROR(e);
        }
      }
      m_serverConfigNames = names;
    }

    private Boolean IsPropertyServerConfig(ATPropertyInfo a_property)
    {
      return m_configProperties.TryGetValue(a_property, out var config) && m_serverConfigNames?.Contains(config.name) == true;
    }

    private Boolean CanSetProperty(String a_propertyName)
    {
      return !(m_configPropertiesByPropertyName.TryGetValue(a_propertyName, out var config) && m_serverConfigNames?.Contains(config.name) == true);
    }

    #endregion

    #region IATTSoftphoneClient

    public IReadOnlyList<ATTAudioDeviceConfig> AudioDeviceConfig
    {
      get => AutoGet(a_property: AudioDeviceConfigProperty, a_defaultValue: m_emptyDeviceConfig);
      set => AutoSet(value ?? m_emptyDeviceConfig, m_compareDeviceConfigListByReference, AudioDeviceConfigProperty);
    }

    /// <summary>
    /// The device configs chosen by the user, in order of preference; a change reselects the
    /// active devices.
    /// </summary>
    public IReadOnlyList<ATTAudioDeviceConfig> SelectedAudioDeviceConfig
    {
      get => AutoGet(a_property: SelectedAudioDeviceConfigProperty, a_defaultValue: m_emptyDeviceConfig);
      set
      {
        AutoSet(value ?? m_emptyDeviceConfig, m_compareDeviceConfigListByReference, SelectedAudioDeviceConfigProperty);
        ATCSServices.Forget(RefreshActiveCaptureDeviceAsync());
        ATCSServices.Forget(RefreshActiveRenderDeviceAsync(true));
      }
    }

    /// <summary>
    /// The selected device configs as their keys separated by '|'; unknown keys are skipped.
    /// </summary>
    private String SelectedAudioDeviceConfigString
    {
      get => ToConfigString(SelectedAudioDeviceConfig);
      set => SelectedAudioDeviceConfig = (value ?? String.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
        .Select(k => AudioDeviceConfig.FirstOrDefault(c => c.KeyEquals(k))).Where(c => c != null).ToList().AsReadOnly();
    }

    /// <summary>
    /// The selected config, its counterpart among the available ones and the one in effect.
    /// </summary>
    public Tuple<ATTAudioDeviceConfig, ATTAudioDeviceConfig, ATTAudioDeviceConfig> UsedAudioDeviceConfig => AutoGet<Tuple<ATTAudioDeviceConfig, ATTAudioDeviceConfig, ATTAudioDeviceConfig>>(a_property: UsedAudioDeviceConfigProperty, a_defaultValue: null);

    /// <summary>
    /// The config whose per-device values (volumes, HID phone, ...) apply.
    /// </summary>
    private ATTAudioDeviceConfig ActiveAudioDeviceConfig => UsedAudioDeviceConfig?.Item3;

    /// <summary>
    /// Takes the result of ATTAudioDeviceConfig.FindFirstWithExistingDevices; a config of a
    /// temporary list (a_temporary) is not reported as selected. The observer follows the config
    /// in effect.
    /// </summary>
    private void SetUsedAudioDeviceConfig(Tuple<ATTAudioDeviceConfig, ATTAudioDeviceConfig, Tuple<ATTAudioDeviceInfo, ATTAudioDeviceInfo>> a_config, Boolean a_temporary)
    {
      var oldValue = UsedAudioDeviceConfig;
      var newValue = a_config == null ? null : Tuple.Create(a_temporary ? null : a_config.Item1, a_config.Item2, a_config.Item2 ?? a_config.Item1);
      if (!AutoSet(newValue, m_compareUsedAudioDeviceConfigByReference, UsedAudioDeviceConfigProperty))
        return;
      if (oldValue?.Item3 != null)
        m_observer.RemoveSource(oldValue.Item3);
      if (newValue?.Item3 != null)
        m_observer.AddSource(newValue.Item3);
    }

    [ATSupportPropertyChanged(true)]
    public String DefaultAudioCaptureCommunicationDevice { get => AutoGet<String>(); private set => AutoSet(value); }

    [ATSupportPropertyChanged(true)]
    public String DefaultAudioRenderCommunicationDevice { get => AutoGet<String>(); private set => AutoSet(value); }

    public String[] SelectedRingDevices
    {
      get => AutoGet(a_property: SelectedRingDevicesProperty, a_defaultValue: m_emptyRingDevices);
      set => AutoSet(value ?? m_emptyRingDevices, SelectedRingDevicesProperty);
    }

    public ATTAutoSelectRingDeviceFlags AutoSelectRingDeviceFlags
    {
      get => AutoGet(a_property: AutoSelectRingDeviceFlagsProperty, a_defaultValue: ATTAutoSelectRingDeviceFlags.Default);
      set => AutoSet(value, AutoSelectRingDeviceFlagsProperty);
    }

    public ATReadOnlyObservableCollection<String> RingTones { get; private set; }

    /// <summary>
    /// The ringtone of internal calls; the first ringtone until one is chosen.
    /// </summary>
    public String SelectedRingToneInternal
    {
      get => AutoGet(a_property: SelectedRingToneInternalProperty, a_defaultValue: m_ringtones.FirstOrDefault());
      set => AutoSet(value, SelectedRingToneInternalProperty);
    }

    public String SelectedRingToneExternal
    {
      get => AutoGet(a_property: SelectedRingToneExternalProperty, a_defaultValue: m_ringtones.FirstOrDefault());
      set => AutoSet(value, SelectedRingToneExternalProperty);
    }

    /// <summary>
    /// Volumes go from 0 to 1; a change reaches the active sources and sinks.
    /// </summary>
    public Single MicrophoneVolume
    {
      get => AutoGet(a_property: MicrophoneVolumeProperty, a_defaultValue: 1f);
      set
      {
        if (AutoSet(value, MicrophoneVolumeProperty))
          GetActiveAudioSources().ForEach(x => x.Volume = ActiveMicrophoneVolume);
      }
    }

    public Single SpeakerVolume
    {
      get => AutoGet(a_property: SpeakerVolumeProperty, a_defaultValue: 1f);
      set
      {
        if (AutoSet(value, SpeakerVolumeProperty))
          GetActiveAudioSinks(true).ForEach(x => x.Volume = ActiveSpeakerVolume);
      }
    }

    public Single RingVolume { get => AutoGet(a_property: RingVolumeProperty, a_defaultValue: 1f); set => AutoSet(value, RingVolumeProperty); }

    public Single SignalVolume { get => AutoGet(a_property: SignalVolumeProperty, a_defaultValue: 1f); set => AutoSet(value, SignalVolumeProperty); }

    public Boolean EnableHIDPhone
    {
      get => AutoGet(a_property: EnableHIDPhoneProperty, a_defaultValue: true);
      set
      {
        if (AutoSet(value, EnableHIDPhoneProperty))
          ATCSServices.Forget(OpenHIDPhoneAsync());
      }
    }

    public ATTHIDPhoneFlags HIDPhoneFlags
    {
      get => AutoGet(a_property: HIDPhoneFlagsProperty, a_defaultValue: ATTHIDPhoneFlags.Empty);
      set
      {
        if (AutoSet(value, HIDPhoneFlagsProperty))
          ATCSServices.Forget(OpenHIDPhoneAsync());
      }
    }

    /// <summary>
    /// While set the HID phone is closed.
    /// </summary>
    public Boolean PauseHIDPhone
    {
      get => AutoGet(a_property: PauseHIDPhoneProperty, a_defaultValue: m_defaultPauseHIDPhone > 0);
      set
      {
        if (AutoSet(value, PauseHIDPhoneProperty))
          ATCSServices.Forget(OpenHIDPhoneAsync());
      }
    }

    public ATTHIDPhoneState HIDPhoneState => AutoGet(a_property: HIDPhoneStateProperty, a_defaultValue: ATTHIDPhoneState.Closed);

    public Boolean EnableAudioDucking
    {
      get => AutoGet(a_property: EnableAudioDuckingProperty, a_defaultValue: true);
      set
      {
        if (AutoSet(value, EnableAudioDuckingProperty))
          ATCSServices.Forget(RefreshActiveRenderDeviceAsync(false));
      }
    }

    public Boolean EnableEchoCanceller { get => AutoGet(a_property: EnableEchoCancellerProperty, a_defaultValue: true); set => AutoSet(value, EnableEchoCancellerProperty); }

    public Boolean EnableOnHookSignal { get => AutoGet(a_property: EnableOnHookSignalProperty, a_defaultValue: true); set => AutoSet(value, EnableOnHookSignalProperty); }

    public Boolean EnableQoSSnapshot { get => AutoGet(a_property: EnableQoSSnapshotProperty, a_defaultValue: false); set => AutoSet(value, EnableQoSSnapshotProperty); }

    public TimeSpan QoSSnapshotFrequency { get => AutoGet(a_property: QoSSnapshotFrequencyProperty, a_defaultValue: TimeSpan.FromSeconds(5)); set => AutoSet(value, QoSSnapshotFrequencyProperty); }

    public Boolean EnableStreamDump { get => AutoGet(a_property: EnableStreamDumpProperty, a_defaultValue: false); set => AutoSet(value, EnableStreamDumpProperty); }

    public String StreamDumpFolder { get => AutoGet<String>(a_property: StreamDumpFolderProperty, a_defaultValue: null); set => AutoSet(value, StreamDumpFolderProperty); }

    public Int32 StreamDumpFlags { get => AutoGet(a_property: StreamDumpFlagsProperty, a_defaultValue: 0); set => AutoSet(value, StreamDumpFlagsProperty); }

    /// <summary>
    /// Without a volume the ring volume applies (see DoPlayRingTone).
    /// </summary>
    public IDisposable PlayRingTone(String a_ringtone = null, String a_device = null, Single? a_volume = null)
    {
      return DoPlayRingTone(a_ringtone, a_device, a_volume == null ? null : (Func<Single>)(() => a_volume.Value), true);
    }

    public IDisposable PlayRingTone(Func<Single> a_getVolume, String a_ringtone = null, String a_device = null)
    {
      return DoPlayRingTone(a_ringtone, a_device, a_getVolume, true);
    }

    /// <summary>
    /// Monitors the given or the selected capture device.
    /// </summary>
    public IDisposable StartMicrophoneMonitor(String a_device = null, Func<Single> a_getVolume = null, IProgress<Single> a_reportInputLevel = null)
    {
      return new NAMicMonitor(a_device ?? SelectedAudioCaptureDevice ?? DefaultAudioCaptureCommunicationDevice, null, a_reportInputLevel, a_getVolume);
    }

    /// <summary>
    /// Calls the first test call number of the FMC data; the call is marked as test call before
    /// it is published, so its softphone call is created as one.
    /// </summary>
    public async Task<ATTSoftphoneTestCall> MakeTestCallAsync(Boolean a_enableStreamDump = true, String a_options = null)
    {
      var connection = Connection ?? throw new ATTSoftphoneException(new InvalidOperationException("Not open"));
      var number = connection.Line.GetFeatureFmc()?.TestCallNumbers.FirstOrDefault()
        ?? throw new ATTSoftphoneException(new InvalidOperationException("No test call number"));
      var makeCallParams = new ATTMakeCallParams { OnPreCallPublish = (c, i) => m_testCalls.TryAdd(c.Guid, Tuple.Create(DateTime.Now, a_enableStreamDump)) };
      var call = await connection.Line.MakeCallAsync(new ATTCallNumber(number.Item1), makeCallParams).ContinueWithThreadPool();
      return new ATTSoftphoneTestCall(call);
    }

    /// <summary>
    /// Switching off closes the softphone at the server, switching on opens it again.
    /// </summary>
    public Boolean IsEnabled
    {
      get => AutoGet(a_property: IsEnabledProperty, a_defaultValue: false);
      set
      {
        if (AutoSet(value, IsEnabledProperty))
          UpdateActiveServerConnection();
      }
    }

    public Boolean EnableVideo { get => AutoGet(a_property: EnableVideoProperty, a_defaultValue: false); set => AutoSet(value, EnableVideoProperty); }

    public ATTSoftphoneClientVideoModel VideoModel { get => AutoGet<ATTSoftphoneClientVideoModel>(a_property: VideoModelProperty, a_defaultValue: null); set => AutoSet(value, VideoModelProperty); }

    #endregion

    #region Local media

    /// <summary>
    /// Opus is offered and answered only while set.
    /// </summary>
    internal Boolean EnableOpusCodec { get; set; }

    internal LocalMedia LocalMedia => m_localMedia;

    /// <summary>
    /// Creates the local media shared by all calls when there is none, takes a usage for the call
    /// and starts it (a_start), waiting for the start unless a_startAsync. The start is a task of
    /// its own that AnswerCallPending or InitIncomingAsync may start later.
    /// </summary>
    private async Task<Tuple<LocalMedia, Task>> StartLocalMediaAsync(FMCall a_call, Boolean a_start, Boolean a_startAsync, LocalMedia a_media, String a_mediaId)
    {
      var media = a_media;
      var start = m_localMediaStart;
      if (media == null || start == null)
      {
        var videoModel = EnableVideo && IsVideoEnabled ? VideoModel : null;
        media = FMLocalMedia<Object>.Create(this, a_call, ActiveEnableEchoCanceller ? FMAecContext.Create(this) : null, videoModel, GetStreamDumpFolder(a_call?.EnableStreamDump));
        var created = media;
        start = new Task(() => created.Start().ToTask().GetAwaiter().GetResult());
        m_localMedia = media;
        m_localMediaStart = start;
        Log.TRACE(() => $"LocalMedia {created.Id} created, replacing {a_mediaId ?? "none"}");
      }
      media.FM().AddUsage(a_call);
      if (a_start && start.Status == TaskStatus.Created)
        start.Start();
      if (a_start && !a_startAsync)
        await start.ContinueWithThreadPool();
      return Tuple.Create(media, start);
    }

    #endregion

    #region Ringing

    /// <summary>
    /// The ringing calls by id, kept by RefreshRingTone.
    /// </summary>
    private readonly ConcurrentDictionary<ATGuid, IATTCall> m_activeRingingCalls = new ConcurrentDictionary<ATGuid, IATTCall>();

    internal Boolean IsRinging => m_ringing != null;

    /// <summary>
    /// Ringing for an incoming call in signalling state that this softphone may answer (no test
    /// call); null when no entry rings.
    /// </summary>
    private CallState? FindRingingState(params Tuple<IATTCall, enumCallStates, enumCallStateFlags, enumCallStateFlags2>[] a_states)
    {
      return a_states.Any(t => t.Item2 == enumCallStates.CS_SIGNALLING && (t.Item3 & enumCallStateFlags.CSA_INCALL) != 0
        && FindTestCall(t.Item1.Guid) == null && CanAnswerIncomingSoftphoneCall(t.Item1)) ? CallState.Ringing : (CallState?)null;
    }

    private static Boolean IsRingbackState(CallState a_state) => FindRingbackState(a_state) != null;

    private (IATTCall, CallState) GetRingingCall()
    {
      var call = m_activeRingingCalls.Values.FirstOrDefault();
      return (call, call == null ? CallState.New : m_ringingState);
    }

    /// <summary>
    /// Plays the ringtone while a call rings and stops it when none does.
    /// </summary>
    private void RefreshRingTone()
    {
      var calls = Connection?.Line.CallList ?? new List<IATTCall>();
      var ringing = calls.Where(c => FindRingingState(Tuple.Create(c, c.State, c.Flags, c.Flags2)) != null).ToList();
      foreach (var id in m_activeRingingCalls.Keys.Except(ringing.Select(c => c.Guid)).ToList())
        m_activeRingingCalls.TryRemove(id, out _);
      ringing.ForEach(c => m_activeRingingCalls[c.Guid] = c);

      IDisposable oldRinging = null;
      lock (m_ringingLock)
      {
        if (ringing.Count > 0 && m_ringing == null)
        {
          m_ringing = DoPlayRingTone();
          m_ringingState = CallState.Ringing;
        }
        else if (ringing.Count == 0)
        {
          oldRinging = m_ringing;
          m_ringing = null;
          m_ringingState = CallState.New;
        }
      }
      oldRinging.SafeDispose();
    }

    #endregion

    #region HID phone and server connection

    /// <summary>
    /// When the softphone was last opened at the server; null while it is closed.
    /// </summary>
    private DateTime? m_activeServerStatus;

    private async Task OpenServerSocketAsync(Boolean a_reopen, String a_reason)
    {
      Log.TRACE(() => $"Open softphone at server: reopen={a_reopen}, {a_reason}");
      await ConnectSignalling().ContinueWithThreadPool();
      if (Connection?.IsSoftphoneOpen == true)
        m_activeServerStatus = DateTime.Now;
    }

    private void CloseServerSocket()
    {
      m_activeServerStatus = null;
      var connection = Connection;
      if (connection?.IsSoftphoneOpen == true)
        ATCSServices.Forget(connection.CloseSoftphoneAsync());
    }

    /// <summary>
    /// Opens the HID phone on the line while it is enabled and not paused, else closes it.
    /// </summary>
    private async Task OpenHIDPhoneAsync(Int64 a_counter)
    {
      var phone = m_hidPhone;
      var connection = Connection;
      if (phone == null)
        return;
      if (!ActiveEnableHIDPhone || PauseHIDPhone || connection == null)
      {
        if (phone.IsOpen)
          phone.Close();
        return;
      }
      if (!phone.IsOpen)
      {
        var info = new Dictionary<String, String> { { ATTHIDPhoneDefines.PhoneFlags, ((Int32)ActiveHIDPhoneFlags).ToString(CultureInfo.InvariantCulture) } };
        var opened = await phone.OpenAsync(connection.Line, info, Log).ContinueWithThreadPool();
        Log.TRACE(() => $"HIDPhone #{a_counter} opened={opened}");
      }
    }

    /// <summary>
    /// Activates the opened HID phone for the calls that exist: it is handed its ringing and active state gates again and
    /// so shows their state at once, not only with the next change of the line. Without calls there is nothing to show.
    /// </summary>
    private void InvokeHIDActivate(Boolean a_activate)
    {
      if (a_activate && m_hidPhone is IATTHIDPhone3 phone && phone.IsOpen)
      {
        phone.SetEnableRingingState(HIDEnableRingingState);
        phone.SetEnableActiveState(HIDEnableActiveState);
      }
    }

    private void OnHIDStatusChanged(Object a_context)
    {
      AutoSet(new ATTHIDPhoneState(m_hidPhone?.IsOpen == true, PauseHIDPhone, m_defaultPauseHIDPhone > 0), HIDPhoneStateProperty);
    }

    #endregion
  }
}
