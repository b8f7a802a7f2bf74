/*
 * Creates, starts and tears down the IceLink softphone and keeps its audio device settings
 * applied. The constructor puts read-only views over private device and ringtone lists and
 * registers observer handlers that re-apply ducking, the HID phone, volumes and the active devices
 * whenever the matching ATTAudioDeviceConfig property changes. InitAsync moves off STA threads,
 * reads the client configuration and hands the base InitAsync two callbacks. One creates the
 * device enumerator and loads selections, ringtones and settings; the other, only when opening is
 * enabled, loads an optional HID phone assembly and sets power flags. DeinitAsync releases local
 * media through the base teardown, and Dispose releases the helpers created here.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALMEBEX.IceLink;
using VALMEBEX.IceLink.AForge;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using NAudio.Wave;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.Telephony.Softphone;
using static CALBEREL.Atlas.Telephony.SoftphoneXmlLib.Defines;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
  /// <summary>
  /// The SoftphoneIceLink is the basic softphone component for the TAPI interfce. <see cref="ATTSoftphoneBase"/>.
  /// </summary>
  public sealed partial class SoftphoneIceLink
    : ATTSoftphoneBase<FMCall>, IATTSoftphoneClient
  {
    #region Fields

    /// <summary>
    /// Private writable lists behind the read-only properties set up in the constructor;
    /// m_devicesRender backs RingDevices, not AudioRenderDevices.
    /// </summary>
    private readonly ATObservableCollection<String> m_devicesAudioCapture = new ATObservableCollection<String>(true);
    private readonly ATObservableCollection<String> m_devicesAudioRender = new ATObservableCollection<String>(true);
    private readonly ATObservableCollection<String> m_devicesRender = new ATObservableCollection<String>(true);
    private readonly ATObservableCollection<ATTAudioDeviceInfo> m_devicesAudio = new ATObservableCollection<ATTAudioDeviceInfo>(true);
    private readonly ATObservableCollection<String> m_ringtones = new ATObservableCollection<String>(true);
    /// <summary>
    /// Fixed class identifier built from SoftphoneClass.IceLink and returned unchanged by ClassID.
    /// </summary>
    private readonly ATGuid m_classID = new ATGuid(SoftphoneClass.IceLink);
    private readonly ATTaskQueueEx m_localMediaQueue = new ATTaskQueueEx(null);
    /// <summary>
    /// Holds the a_enableOpen argument of the last InitAsync call; it stays true until InitAsync
    /// runs.
    /// </summary>
    private Boolean m_enableOpen = true;
    private readonly Object m_ringingLock = new Object();
    private readonly Object m_ringbackLock = new Object();
    private readonly Object m_onHookLock = new Object();
    private readonly ATTaskQueueEx m_deviceUpdateQueue = new ATTaskQueueEx(null);
    /// <summary>
    /// Observer that dispatches ATTAudioDeviceConfig property changes to the handlers registered in
    /// the constructor; Dispose releases it.
    /// </summary>
    private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(
      ATPropertyObserver.SourceReference.Strong, null, true, true);
    private readonly ATTaskQueueEx m_openHIDPhoneQueue = new ATTaskQueueEx(null);
    private Int32 m_defaultPauseHIDPhone = -1;

    #endregion

    public SoftphoneIceLink(IATLog a_log = null, Boolean a_emulateDevices = false) : base(a_log)
    {
      // EmulateDevicesByConstructor records that emulation came from this argument rather than
      // from configuration; both flags are set together.
      if (a_emulateDevices)
      {
        ConfigInternal.EmulateDevicesByConstructor = true;
        ConfigInternal.EmulateDevices = true;
      }

      // The IceLink log provider is static, so it is only installed when a log was passed and no
      // FMLogProvider is set yet; a later instance keeps the provider of the first.
      if (a_log != null && !(VALMEBEX.IceLink.Log.Provider is FMLogProvider))
      {
        VALMEBEX.IceLink.Log.Provider = new FMLogProvider(Log);
      }

      //
      // SDK/framework initialization
      //
      VALMEBEX.IceLink.License.SetKey("YOUR-ICELINK-LICENSE-KEY");
      // Default only: InitAsync overwrites this from the "EnableOpusCodec" key, which also
      // defaults to true.
      EnableOpusCodec = true;

      //
      // Audio devices
      //
      AudioCaptureDevices = new ATReadOnlyObservableCollection<String>(
          m_devicesAudioCapture, true);
      // Each public collection wraps its private list, so callers see updates but only this class
      // can change the contents.
      AudioRenderDevices = new ATReadOnlyObservableCollection<String>(
          m_devicesAudioRender, true);
      AudioDevices = new ATReadOnlyObservableCollection<ATTAudioDeviceInfo>(
          m_devicesAudio, true);
      RingDevices = new ATReadOnlyObservableCollection<String>(
          m_devicesRender, true);
      RingTones = new ATReadOnlyObservableCollection<String>(
          m_ringtones, true);

      //
      // create mmdevice service with callback for device changed notification
      //
      m_deviceServiceCallback = new DeviceServiceCallback(this);
      // m_configDefaults keeps the configuration as returned by GetConfiguration when the object
      // is built, before InitAsync loads client values.
      m_powerManagement = new PowerManagement(Log);
      m_configDefaults = GetConfiguration();

      //
      // auto apply ducking after changed
      //
      m_observer.RegisterHandler<ATTAudioDeviceConfig>(
         ATTAudioDeviceConfig.EnableAudioDuckingProperty,
         (s, c) =>
         {
           // The try/catch only covers exceptions thrown while starting the refresh; the returned
           // task goes to ATCSServices.Forget and is not awaited here.
           try
           {
             ATCSServices.Forget(RefreshActiveRenderDeviceAsync(true));
           }
           catch (Exception e)
           {
             Log.ERROR(e);
           }
           return;
         });

      //
      // auto refresh HIDPhone after enabled changed
      //
      m_observer.RegisterHandler<ATTAudioDeviceConfig>(
        ATTAudioDeviceConfig.EnableHIDPhoneProperty,
        (s, c) =>
        {
          try
          {
            // A change of either EnableHIDPhone or HIDPhoneFlags reopens the HID phone through the
            // same OpenHIDPhoneAsync call.
            ATCSServices.Forget(OpenHIDPhoneAsync());
          }
          catch (Exception e)
          {
            Log.ERROR(e);
          }
          return;
        }
      );

      //
      // auto refresh HIDPhone after HID phone flags changed
      //
      m_observer.RegisterHandler<ATTAudioDeviceConfig>(
        ATTAudioDeviceConfig.HIDPhoneFlagsProperty,
        (s, c) =>
        {
          try
          {
            ATCSServices.Forget(OpenHIDPhoneAsync());
          }
          catch (Exception e)
          {
            Log.ERROR(e);
          }
          return;
        }
      );

      //
      // auto refresh speaker and microphone volume
      //
      m_observer.RegisterHandler<ATTAudioDeviceConfig>(
         ATTAudioDeviceConfig.MicrophoneVolumeProperty,
         (s, c) =>
         {
           try
           {
             // Pushes the new microphone volume straight into every currently active audio source,
             // so running calls pick it up without being restarted.
             GetActiveAudioSources().ForEach(x => x.Volume = ActiveMicrophoneVolume);
           }
           catch (Exception e)
           {
             Log.ERROR(e);
           }
           return;
         });
      m_observer.RegisterHandler<ATTAudioDeviceConfig>(
         ATTAudioDeviceConfig.SpeakerVolumeProperty,
         (s, c) =>
         {
           try
           {
             // Same as the microphone handler, applied to the sinks that GetActiveAudioSinks(true)
             // returns.
             GetActiveAudioSinks(true).ForEach(x => x.Volume = ActiveSpeakerVolume);
           }
           catch (Exception e)
           {
             Log.ERROR(e);
           }
           return;
         });

      //
      // auto refresh audio device after selection changed
      //
      m_observer.RegisterHandler<ATTAudioDeviceConfig>(
         ATTAudioDeviceConfig.CaptureIDProperty,
         (s, c) =>
         {
           try
           {
             // Changing the capture or render ID in the device config triggers the same refresh
             // that the SelectedAudio*Device setters start.
             ATCSServices.Forget(RefreshActiveCaptureDeviceAsync());
           }
           catch (Exception e)
           {
             Log.ERROR(e);
           }
           return;
         });
      m_observer.RegisterHandler<ATTAudioDeviceConfig>(
         ATTAudioDeviceConfig.RenderIDProperty,
         (s, c) =>
         {
           try
           {
             ATCSServices.Forget(RefreshActiveRenderDeviceAsync(true));
           }
           catch (Exception e)
           {
             Log.ERROR(e);
           }
           return;
         });

      //
      // finally
      //
      Log.INFO(() => $"TelephonyIceLink({GetHashCode()}) V3 created");
    }

    #region IATDisposable

    /// <summary>
    /// The m_disposed guard runs the release steps only once, while base.Dispose is still called on
    /// every call.
    /// </summary>
    protected override void Dispose(Boolean a_disposing)
    {
      if (!m_disposed)
      {
        m_disposed = true;

        //
        // deinit dispose managed properties, fields...
        //
        if (a_disposing)
        {
          // The endpoint callback is only unregistered when disposing; any exception is swallowed
          // so the rest of the teardown still runs.
          try
          {
            if (m_deviceService != null)
              m_deviceService.UnregisterEndpointNotificationCallback(m_deviceServiceCallback);
          }
          catch
          {
          }
        }

        // unregister HID phone command trace
        if (m_hidPhone is IATTHIDPhone2 phone2)
          phone2.CommandTrace -= OnHIDPhoneCommandTrace;

        // dispose HID phone
        ATCSServices.SafeDispose(m_hidPhone, a_disposing);
        // The HID phone is released after its CommandTrace handler is removed, then the ringing,
        // ringback and on-hook objects, power management and the observer follow.
        ATCSServices.SafeDispose(m_ringing, a_disposing);
        ATCSServices.SafeDispose(m_ringback, a_disposing);
        ATCSServices.SafeDispose(m_onHook, a_disposing);
        ATCSServices.SafeDispose(m_powerManagement, a_disposing);
        ATCSServices.SafeDispose(m_observer, a_disposing);

        // Log is checked for null because the constructor's a_log argument is optional.
        if (Log != null)
          Log.INFO(() => $"TelephonyIceLink({GetHashCode()}) V3 disposed");
      }

      //
      // deinit dispose unmanaged properties, fields...
      //

      base.Dispose(a_disposing);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Shared NAudio mixer helper instance, created once per softphone.
    /// </summary>
    internal readonly NAAudioMixerHelpers AudioMixerHelpers = new NAAudioMixerHelpers();

    private readonly Object m_refreshDeviceLock = new Object();

    /// <summary>
    /// Plays a raw dump file on the default render endpoint, using the Console role when
    /// a_defaultConsoleDevice is true and Communications otherwise, and returns the player as
    /// IDisposable. The file starts with an Int32 sample rate and one channel-count byte, and
    /// 16-bit PCM samples follow.
    /// </summary>
    public static IDisposable PlayStreamDump(String a_file, Boolean a_defaultConsoleDevice = true)
    {
      byte[] data = File.ReadAllBytes(a_file);

      //
      // find first default playback console device
      //
      String playbackDevice = NAHelpers.GetDefaultAudioEndpointName(DataFlow.Render, a_defaultConsoleDevice ? Role.Console : Role.Communications);

      // Header is sizeof(int) + 1 = 5 bytes; for a 1000-byte file the audio stream covers bytes 5
      // to 999, that is 995 bytes.
      int headerSize = sizeof(int) + 1;
      // Files shorter than the 5-byte header are rejected; a file of exactly 5 bytes passes and
      // yields an empty audio stream.
      if (data.Length < headerSize)
        throw new InvalidOperationException("Invalid Dump");

      //
      // Start play from given buffer.
      //
      return new NAPlaySound(new RawSourceWaveStream(new MemoryStream(data, headerSize, data.Length - headerSize), new WaveFormat(BitConverter.ToInt32(data, 0), 16, data[sizeof(int)])), playbackDevice);
    }

    #region Internal

    private readonly ConcurrentDictionary<ATGuid, Tuple<DateTime, Boolean>> m_testCalls = new ConcurrentDictionary<ATGuid, Tuple<DateTime, Boolean>>();

    /// <summary>
    /// Called when QoS Snapshot data available
    /// </summary>
    public event EventHandler<ATTQoSSnapshotEventArgs> OnQoSSnapshot;

    /// <summary>
    /// Called when an internal HID command was executed.
    /// </summary>
    public event EventHandler<ATTHIDCommandEventArgs> OnHIDCommand;

    /// <summary>
    /// Forwards HID phone command traces as OnHIDCommand events and returns early when the event
    /// argument is null.
    /// </summary>
    private void OnHIDPhoneCommandTrace(Object sender, ATEventArg<(ATGuid? callId, String hidcommand)> e)
    {
      if (e?.Data == null)
        return;

      // The event arguments are passed as a factory lambda together with the handler and sender.
      ATCSServices.SaveInvoke(OnHIDCommand, this, () => new ATTHIDCommandEventArgs(e.Data.callId, e.Data.hidcommand));
    }

    #endregion

    #region ATTSoftphoneBase

    public override ATGuid ClassID => m_classID;

    public override ATTFmcDeviceTypes SoftphoneTypes => ConfigInternal.SoftphoneTypes;

    /// <summary>
    /// Runs the whole method again on a thread-pool (MTA) thread when called from an STA thread and
    /// awaits it, so the rest of the method never runs on an STA thread.
    /// </summary>
    public override async Task InitAsync(IReadOnlyDictionary<String, String> a_configuration = null, Boolean a_enableOpen = true)
    {
      try
      {
        if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
        {
          await Task.Run(() => InitAsync(a_configuration, a_enableOpen)).ContinueWithThreadPool();
          return;
        }

        // Initializing after Dispose fails with an ObjectDisposedException wrapped in
        // ATTSoftphoneException.
        if (m_disposed)
          throw new ATTSoftphoneException(new ObjectDisposedException("TelephonySoftphoneIceLink"));

        // Parses the key/value dictionary once; both callbacks below read it through closure.
        var config = new ATTSoftphoneClientConfig(a_configuration);

        // commit
        m_enableOpen = a_enableOpen;

        //
        // register logger in client console
        //
        if (m_enableOpen)
          NAHelpers.SetLog(Log);

        //
        // only open softphone if enabled, otherwise continue with entry point
        //
        var enableOpen = a_enableOpen && config.GetValue<Boolean>("Enable", true);
        // IsEnabled requires both the argument and the "Enable" key, which defaults to true;
        // a_enableOpen true with Enable=false gives IsEnabled false.
        AutoSet(enableOpen, IsEnabledProperty);

        // The base InitAsync receives the configuration, the combined flag and two callbacks: one
        // loads devices and settings, the other opens hardware only when enableOpen is true.
        await CALBEREL.Atlas.TPL.TaskExtensions.ContinueWithThreadPool(
          InitAsync(a_configuration, enableOpen, () =>
         {
           // throw, not overwritten by overrides
           if (m_deviceService != null)
             throw new ATTSoftphoneException(new InvalidOperationException("Already initalized"));

           //
           // create enumerator and register callback for device change notifications
           //
           m_deviceService = new MMDeviceEnumerator();
           // With hardware devices disabled the enumerator exists but gets no change
           // notifications; the unregister call in Dispose sits inside a try/catch.
           if (!ConfigInternal.DisableHardwareDevices)
             m_deviceService.RegisterEndpointNotificationCallback(m_deviceServiceCallback);

           //
           // load user config from client xml
           //
           RefreshDevices();
           // A non-empty AudioDeviceConfig takes precedence; the single render and capture keys
           // are only read when it yields no entries.
           SelectedAudioDeviceConfigString = config.GetValue<String>("AudioDeviceConfig", null);
           if (SelectedAudioDeviceConfig.Count == 0)
           {
             SelectedAudioRenderDevice = config.GetValue<String>("AudioRenderDevice", null);
             SelectedAudioCaptureDevice = config.GetValue<String>("AudioCaptureDevice", null);
           }

           // The secondary devices are always read from configuration and, unlike the primary
           // ones, start no device refresh when set.
           SelectedAudioRenderDevice2 = config.GetValue<String>("AudioRenderDevice2", null);
           SelectedAudioCaptureDevice2 = config.GetValue<String>("AudioCaptureDevice2", null);

           //
           // Search the ringtones (prefer in the assembly location, then process location, then Common installation path)
           //
           var possibleRingToneSources = new[]
           {
             Path.Combine(AssemblyFolder, @"Sounds"),
             Path.Combine(ProcessFolder, @"Sounds"),
             Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), @"CALBEREL\Sounds"),
             AssemblyFolder,
             ProcessFolder
           };

           // Fallback used when none of the candidate folders holds a .wav file.
           RingtoneFolder = AssemblyFolder;

           var containedRingtones = new List<String>();
           // The first existing folder with at least one .wav file wins; folders without one are
           // skipped, so the list ends empty if no folder qualifies.
           foreach (String sourceDir in possibleRingToneSources)
           {
             if (Directory.Exists(sourceDir))
             {
               containedRingtones = Directory.EnumerateFiles(sourceDir, "*.wav").Select(f => Path.GetFileName(f)).ToList();
               if (containedRingtones.Count > 0)
               {
                 RingtoneFolder = sourceDir;
                 break;
               }
             }
           }

           // After sorting, the first name starting with "Standard" (any case) is moved to the
           // front; ["Alarm.wav","Bell.wav","standard.wav"] becomes
           // ["standard.wav","Alarm.wav","Bell.wav"].
           containedRingtones.Sort();

           // move "default ringtone" to first position in list
           Int32 defaultRingToneIdx = containedRingtones.FindIndex(x => x.StartsWith("Standard", StringComparison.InvariantCultureIgnoreCase));
           // The index must be above 0: -1 means no match and 0 is already in front.
           if (defaultRingToneIdx > 0)
           {
             var defaultRingTone = containedRingtones[defaultRingToneIdx];
             containedRingtones.RemoveAt(defaultRingToneIdx);
             containedRingtones.Insert(0, defaultRingTone);
           }

           // Replaces the whole ringtone list contents in one call.
           m_ringtones.Swap(containedRingtones);

           // Device selection and ringtone setting must be done in the following order
           SelectedRingDevices = config.GetValue("RingDevices", String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
           // Flags are cast from an integer configuration value; the ring devices above are a
           // comma list, with empty entries dropped.
           AutoSelectRingDeviceFlags = (ATTAutoSelectRingDeviceFlags)config.GetValue("AutoSelectRingDeviceFlags", 3);

           // It's necessary to use GetOrAddValue here since it initiates the ring device selection
           SelectedRingToneExternal = config.GetOrAddValue("RingtoneExternal", SelectedRingToneExternal);
           SelectedRingToneInternal = config.GetOrAddValue("RingtoneInternal", SelectedRingToneInternal);
           // GetOrAddValue uses the current property value as the fallback.
           SpeakerVolume = config.GetOrAddValue("SpeakerVolume", SpeakerVolume);
           MicrophoneVolume = config.GetOrAddValue("MicrophoneVolume", MicrophoneVolume);
           RingVolume = config.GetOrAddValue("RingVolume", RingVolume);
           SignalVolume = config.GetOrAddValue("SignalVolume", SignalVolume);

           // don't overwrite the client ringtone selection if the specified ringtone doesn't exist here
           if (!String.IsNullOrEmpty(SelectedRingToneExternal) && !m_ringtones.Contains(SelectedRingToneExternal))
             SelectedRingToneExternal = m_ringtones.FirstOrDefault();
           if (!String.IsNullOrEmpty(SelectedRingToneInternal) && !m_ringtones.Contains(SelectedRingToneInternal))
             SelectedRingToneInternal = m_ringtones.FirstOrDefault();

           // stream dump settings
           StreamDumpFolder = config.GetOrAddValue("StreamDumpFolder", StreamDumpFolder);
           StreamDumpFlags = config.GetOrAddValue("StreamDumpFlags", StreamDumpFlags);
           EnableStreamDump = config.GetOrAddValue("EnableStreamDump", EnableStreamDump);

           // enable audio ducking
           EnableAudioDucking = config.GetOrAddValue("EnableAudioDucking", EnableAudioDucking);

           // HIDPhone flag
           EnableHIDPhone = config.GetOrAddValue("EnableHIDPhone", EnableHIDPhone);
           HIDPhoneFlags = config.GetOrAddValue("HIDPhoneFlags", HIDPhoneFlags);

           // use video
           EnableVideo = config.GetOrAddValue("EnableVideo", EnableVideo);
           // Read with GetValue rather than GetOrAddValue, with true as default, unlike the
           // neighbouring settings.
           EnableOpusCodec = config.GetValue("EnableOpusCodec", true);

           EnableEchoCanceller = config.GetOrAddValue("EnableEchoCanceller", EnableEchoCanceller);

           EnableOnHookSignal = config.GetOrAddValue("EnableOnHookSignal", EnableOnHookSignal);

           // enable QoS Snapshot
           EnableQoSSnapshot = config.GetOrAddValue("EnableQoSSnapshot", EnableQoSSnapshot);

           QoSSnapshotFrequency = config.GetOrAddValue("QoSSnapshotFrequency", QoSSnapshotFrequency);

           // The settings callback completes synchronously.
           return Task.FromResult(true);
         }, () =>
         {
           // only open softphone if enabled, otherwise continue with entry point
           if (enableOpen)
           {
             // trace startup config
             TraceDevices();

             // preload for all call flows! (tonefactory, stream dump, ...)
             EnableIceLinkUnmanagedDllLoad();

             //
             // load HIDPhone object
             //
             var hidConnector = config.GetValue("HIDPhoneConnector", "TelephonyHID.dll");
             // The HID connector is skipped when hardware devices are disabled or the
             // "HIDPhoneConnector" value is blank.
             if (!ConfigInternal.DisableHardwareDevices && !String.IsNullOrWhiteSpace(hidConnector))
             {
               //
               // load AssemblyLocation first, then Process folder
               //
               try
               {
                 // A relative name is tried in the assembly folder first; if that file is missing,
                 // only the file name is tried in the process folder, so "TelephonyHID.dll"
                 // becomes AssemblyFolder\TelephonyHID.dll or else ProcessFolder\TelephonyHID.dll.
                 if (!Path.IsPathRooted(hidConnector))
                   hidConnector = Path.Combine(AssemblyFolder, hidConnector);

                 if (!File.Exists(hidConnector))
                   hidConnector = Path.Combine(ProcessFolder, Path.GetFileName(hidConnector));

                 if (File.Exists(hidConnector))
                 {
                   var hidAssembly = System.Reflection.Assembly.LoadFile(hidConnector);
                   var hidType = typeof(IATTHIDPhone);
                   // Takes the first type in the assembly assignable to IATTHIDPhone;
                   // CreateInstance with "as" leaves m_hidPhone null if the instance does not
                   // implement it.
                   var type = hidAssembly.GetTypes().FirstOrDefault(x => hidType.IsAssignableFrom(x));
                   if (type != null)
                   {
                     m_hidPhone = hidAssembly.CreateInstance(type.FullName) as IATTHIDPhone;
                     if (m_hidPhone is IATTHIDPhone2 phone2)
                       phone2.CommandTrace += OnHIDPhoneCommandTrace;

                     // Phones implementing IATTHIDPhone3 also receive the ringing-state,
                     // active-state and command enable settings.
                     if (m_hidPhone is IATTHIDPhone3 ext)
                     {
                       ext.SetEnableRingingState(HIDEnableRingingState);
                       ext.SetEnableActiveState(HIDEnableActiveState);
                       ext.SetEnableCommand(HIDEnableCommand);
                     }
                   }
                 }
               }
               catch (Exception e)
               {
                 // Any load failure is logged as a warning and initialization continues without a
                 // HID phone.
                 Log.WARNING(e);
               }
             }

             //
             // Power management
             //
             m_powerManagement.Flags = (PowerFlags)config.GetValue("PowerManagementFlags", 3);
           }
           return Task.FromResult(true);
         }));
      }
      catch (Exception e)
      {
        // On failure the error is logged, teardown is started without being awaited, and the
        // exception is rethrown to the caller.
        Log.ERROR(e);
        ATCSServices.Forget(DeinitAsync());
        throw;
      }
    }

    /// <summary>
    /// Uses the same STA hop as InitAsync; errors during teardown are logged but not rethrown.
    /// </summary>
    public override async Task DeinitAsync()
    {
      if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
      {
        await Task.Run(() => DeinitAsync()).ContinueWithThreadPool();
        return;
      }

      try
      {
        await CALBEREL.Atlas.TPL.TaskExtensions.ContinueWithThreadPool(DeinitAsync(null, async () =>
        {
          // releases what the locked init created: local media, the HID phone (the headset is closed) and the device enumerator
          await DisposeLocalMediaAsync();
        }));
      }
      catch (Exception e)
      {
        Log.ERROR(e);
      }
    }
    #endregion

    #region Devices

    /// <summary>
    /// All available audio capture device names.
    /// </summary>
    public ATReadOnlyObservableCollection<String> AudioCaptureDevices { get; private set; }

    /// <summary>
    /// All available audio render device names.
    /// </summary>
    public ATReadOnlyObservableCollection<String> AudioRenderDevices { get; private set; }

    /// <summary>
    /// All available audio device names
    /// </summary>
    public ATReadOnlyObservableCollection<ATTAudioDeviceInfo> AudioDevices { get; private set; }

    /// <summary>
    /// Returns the selected audio capture device name.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public String SelectedAudioCaptureDevice
    {
      get => AutoGet<String>();
      set
      {
        // Blank or whitespace names are stored as null.
        if (String.IsNullOrWhiteSpace(value))
          value = null;

        AutoSet(value);
        // Every assignment restarts the capture refresh without awaiting it, even when the value
        // has not changed.
        ATCSServices.Forget(RefreshActiveCaptureDeviceAsync());
      }
    }

    /// <summary>
    /// Returns the selected audio capture device name.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public String SelectedAudioCaptureDevice2
    {
      get => AutoGet<String>();
      set
      {
        if (String.IsNullOrWhiteSpace(value))
          value = null;

        AutoSet(value);
      }
    }

    /// <summary>
    /// Returns the selected audio render device name.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public String SelectedAudioRenderDevice
    {
      get => AutoGet<String>();
      set
      {
        if (String.IsNullOrWhiteSpace(value))
          value = null;

        AutoSet(value);
        // Every assignment starts the render refresh without awaiting it, passing true as the
        // config handlers do.
        ATCSServices.Forget(RefreshActiveRenderDeviceAsync(true));
      }
    }

    /// <summary>
    /// Returns the selected audio render device name.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public String SelectedAudioRenderDevice2
    {
      get => AutoGet<String>();
      set
      {
        if (String.IsNullOrWhiteSpace(value))
          value = null;

        AutoSet(value);
      }
    }

    /// <summary>
    /// Returns all available ring device names.
    /// </summary>
    public ATReadOnlyObservableCollection<String> RingDevices { get; private set; }

    /// <summary>
    /// Last applied default audio render console device name used.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public String DefaultAudioRenderConsoleDevice { get => AutoGet<String>(); private set => AutoSet(value); }

    #endregion

    #endregion

    #region Softphone methods
    #endregion
  }
}
