/*
 * Declares the softphone API surface. It holds bit-flag enums for ring device auto-selection and
 * HID phone capabilities, plus key constants for HID device data. A HID phone interface is layered
 * in three steps: open and close, then trace events, then caller-supplied gating delegates. Three
 * softphone interfaces follow. IATTSoftphone is the connection side and extends IATTPhone.
 * IATTSoftphoneBase covers the init, configure, open and close lifecycle of an implementation.
 * IATTSoftphoneClient adds audio devices, ringing, HID, diagnostics and video.
 * IATTSoftphoneBase.OpenAsync receives an IATTSoftphone, and that is how an implementation is
 * linked to the connection it exposes as Connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.Atlas.Telephony.Fmc;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    #region public enum ATTAutoSelectRingDeviceFlags

    /// <summary>
    /// Bit flags, so values combine with OR. Empty (0) selects no source.
    /// </summary>
    [ATDoNotModify]
    [Flags]
    public enum ATTAutoSelectRingDeviceFlags
    {
        Empty                       = 0x00000000,
        DefaultConsoleDevice        = 0x00000001,
        SelectedDevice              = 0x00000002,
        SelectedDevice2             = 0x00000004,
        DefaultCommunicationDevice  = 0x00000008,

        /// <summary>
        /// Combines bits 0x1 and 0x2, giving 0x3. Code testing for SelectedDevice against Default
        /// must use a bitwise AND, not equality.
        /// </summary>
        Default = DefaultConsoleDevice | SelectedDevice,
    }

    #endregion

    #region public enum ATTHIDPhoneCaps, Flags

    /// <summary>
    /// Splits the 32 bits into two bands. Bits 0–11 hold input capabilities the device can send,
    /// such as hook, flash, mute and drop. Bits 12–23 hold lamp outputs. For example, CallDrop |
    /// LampRinging = 0x2008; AND with Mask_CapsOutput gives 0x2000 and AND with Mask_CapsInput
    /// gives 0x0008.
    /// </summary>
    [ATDoNotModify]
    [Flags]
    public enum ATTHIDPhoneCaps : uint
    {
        Empty           = 0x00000000,

        CallHookSwitch  = 0x00000001,
        CallFlash       = 0x00000002,
        PhoneMuteUnmute = 0x00000004,
        CallDrop        = 0x00000008,

        /// <summary>
        /// Covers bits 0–11. Any new input capability must stay below 0x1000 to be caught by this
        /// mask.
        /// </summary>
        Mask_CapsInput  = 0x00000FFF,

        LampOffHook     = 0x00001000,
        LampRinging     = 0x00002000,
        LampConnected   = 0x00004000,
        LampHold        = 0x00008000,
        LampPhoneMute   = 0x00010000,

        /// <summary>
        /// Covers bits 12–23. A new lamp bit must lie between 0x1000 and 0x800000.
        /// </summary>
        Mask_CapsOutput = 0x00FFF000,
        /// <summary>
        /// Sets all 32 bits, including bits 24–31 that no member uses. The uint base type is what
        /// lets the literal 0xFFFFFFFF be a constant here.
        /// </summary>
        Mask_All        = 0xFFFFFFFF,
    }

    /// <summary>
    /// Being const, these strings are copied into every calling assembly at build time. Changing a
    /// value therefore only takes effect in callers after they are rebuilt.
    /// </summary>
    [ATDoNotModify]
    public static class ATTHIDPhoneDefines
    {
        public const string DevicePath      = "DevicePath";
        public const string ProductID       = "PID";
        public const string VendorID        = "VID";
        public const string PhoneConfig      = "Config";
        public const string PhoneFlags      = "Flags";
    }

    /// <summary>
    /// Lacks [Flags], but the values are distinct bits, so both can be OR-ed into 0x03.
    /// </summary>
    [ATDoNotModify]
    public enum ATTHIDPhoneFlags
    {
        Empty                 = 0x00,
        DisableExternalPhone  = 0x01,
        DisableInternalPhone  = 0x02,
    }

    #endregion

    #region public interface IATTHIDPhone

    /// <summary>
    /// OpenAsync reports success as a bool rather than only through IsOpen. The log argument
    /// defaults to null. The type is IDisposable as well as having Close, so callers can release it
    /// either way.
    /// </summary>
    [ATDoNotModify]
    public interface IATTHIDPhone : IDisposable
    {
        Task<bool>          OpenAsync(IATTLine a_line, IReadOnlyDictionary<string, string> a_hidDeviceInfo, IATLog a_log = null);
        bool                IsOpen {get;}
        string              DevicePath {get;}
        ATTHIDPhoneCaps     Caps {get;}
        void                Close();
    }

    #endregion

    #region public interface IATTHIDPhone2

    [ATDoNotModify]
    public interface IATTHIDPhone2 : IATTHIDPhone
    {
        event EventHandler<ATEventArg<string>>                        StateTrace;
        /// <summary>
        /// callId is nullable, so handlers must accept commands that carry no call id.
        /// </summary>
        event EventHandler<ATEventArg<(ATGuid? callId, string json)>> CommandTrace;
    }

    #endregion

    #region public interface IATTHIDPhone3

    /// <summary>
    /// Gating conditions are passed as delegates rather than values. Whatever the caller's function
    /// returns at the moment the phone invokes it decides the result.
    /// </summary>
    [ATDoNotModify]
    public interface IATTHIDPhone3 : IATTHIDPhone2
    {
        void SetEnableRingingState(Func<bool> a_enableRingingState);
        void SetEnableActiveState(Func<bool> a_enableActiveState);
        /// <summary>
        /// Receives the same (callId, json) pair that CommandTrace carries and returns whether that
        /// command is allowed.
        /// </summary>
        void SetEnableCommand(Func<(ATGuid? callId, string json), bool> a_enableCommand);
    }

    #endregion

    #region public interface IATTSoftphone

    /// <summary>
    /// ATContractMap links this interface to IATTPhone. Only some properties carry
    /// ATSupportPropertyChanged(true). IsSoftphoneEnabled, CanOpenSoftphone, SoftphoneGuid and
    /// IsDefaultSoftphone do not.
    /// </summary>
    [ATContractMap(typeof(IATTSoftphone), typeof(IATTPhone))]
    [ATDoNotModify]
    public interface IATTSoftphone : IATTPhone, INotifyPropertyChanged
    {
        event EventHandler<ATEventArg<ATTSoftphoneData>> OnSoftphoneData;

        [ATSupportPropertyChanged(true)] bool IsSoftphoneOpen {get;}

        [ATSupportPropertyChanged(true)] bool CanHaveActiveSoftphoneCalls {get;}

        bool CanAnswerIncomingSoftphoneCall(IATTCall a_call);

        [ATSupportPropertyChanged(true)] bool IsSelectedSoftphoneType {get;}

        [ATSupportPropertyChanged(true)] ATTFmcDeviceTypes LocalSoftphoneTypes {get;}

        [ATSupportPropertyChanged(true)] ATTFmcDeviceTypes ActiveLocalSoftphoneTypes {get;}

        [ATSupportPropertyChanged(true)] ATTFmcDeviceTypes ActiveServerSoftphoneTypes {get;}

        [ATSupportPropertyChanged(true)] bool IsLocalSoftphoneActive {get;}

        bool IsSoftphoneEnabled {get;}

        bool CanOpenSoftphone {get;}

        ATGuid SoftphoneGuid {get;}

        bool IsDefaultSoftphone {get;}

        /// <summary>
        /// The softphone class id is required. The config and options strings default to null.
        /// </summary>
        Task OpenSoftphoneAsync(ATGuid a_softphoneClass, string a_softphoneConfig = null, string a_options = null);

        Task CloseSoftphoneAsync(string a_options = null);

        Task<ATTSoftphoneData> GetSoftphoneDataAsync(string a_dataClass, long a_dataId);

        Task SetSoftphoneDataAsync(ATTSoftphoneData a_data);

        Task SetSoftphoneConfigAsync(ATGuid a_softphoneClass, string a_softphoneConfig);

        void SoftphoneKeepAlive(string a_options = null);

        ATClientVersionInfo ClientVersion { get; }

        (DateTime time, string diag)[] GetServerDiagnostic(ATGuid a_guidCall, string a_options = null);

        /// <summary>
        /// The return type is nullable, so a caller must handle null. The defaults are to use the
        /// cache and not to throw.
        /// </summary>
        TimeSpan? GetClientToServerClockDifference(bool a_useCache = true, bool a_throw = false);

        ATSimpleMessenger Messenger {get;}

        void Remove();
    }

    #endregion

    #region public interface IATTSoftphoneBase

    /// <summary>
    /// Lifecycle contract for a softphone implementation. IsInitialized and IsOpen report the init
    /// and open stages separately.
    /// </summary>
    [ATDoNotModify]
    public interface IATTSoftphoneBase : INotifyPropertyChanged
    {
        ATGuid ClassID { get; }

        ATGuid SoftphoneGuid {get;}

        /// <summary>
        /// Configuration is optional. a_enableOpen defaults to true.
        /// </summary>
        Task InitAsync(IReadOnlyDictionary<string, string> a_configuration = null, bool a_enableOpen = true);

        Task DeinitAsync();

        bool IsInitialized {get;}

        /// <summary>
        /// Takes a params array, so it can be called with zero or more property selectors.
        /// </summary>
        Dictionary<string, string> GetConfiguration(params object[] a_properties);

        /// <summary>
        /// Returns a list of exceptions, so individual configuration failures can be reported as
        /// results. a_resetDefaults defaults to false.
        /// </summary>
        Task<List<Exception>> SetConfigurationAsync(IReadOnlyDictionary<string, string> a_configuration, bool a_resetDefaults = false);

        /// <summary>
        /// The connection passed here is what the Connection property returns.
        /// </summary>
        Task OpenAsync(IATTSoftphone a_connection);

        Task CloseAsync();

        bool IsOpen {get;}

        bool IsInService {get;}

        bool CanMakeTestCall {get;}

        bool IsSelectedSoftphone {get;}

        bool IsLocalSoftphoneActive {get;}

        bool CanHaveActiveSoftphoneCalls {get;}

        bool CanAnswerIncomingSoftphoneCall(IATTCall a_call);

        IATTSoftphone Connection {get;}

        void CancelAllCalls();
    }

    #endregion

    #region public interface IATTSoftphoneClient

    /// <summary>
    /// Extends the base lifecycle with audio, ring, HID, diagnostics, test call and video settings.
    /// The events deliver QoS snapshots and HID commands.
    /// </summary>
    [ATDoNotModify]
    public interface IATTSoftphoneClient : IATTSoftphoneBase
    {
        event EventHandler<ATTQoSSnapshotEventArgs> OnQoSSnapshot;
        event EventHandler<ATTHIDCommandEventArgs>  OnHIDCommand;

        ATReadOnlyObservableCollection<string>          AudioCaptureDevices {get;}
        ATReadOnlyObservableCollection<string>          AudioRenderDevices {get;}

        ATReadOnlyObservableCollection<ATTAudioDeviceInfo>   AudioDevices {get;}

        IReadOnlyList<ATTAudioDeviceConfig>              AudioDeviceConfig {get;set;}
        IReadOnlyList<ATTAudioDeviceConfig>              SelectedAudioDeviceConfig {get;set;}
        /// <summary>
        /// Three configurations packed into one Tuple. Which slot means what is fixed by the
        /// implementation, so readers must not reorder Item1–Item3.
        /// </summary>
        Tuple<ATTAudioDeviceConfig, ATTAudioDeviceConfig, ATTAudioDeviceConfig> UsedAudioDeviceConfig {get;}

        string                                          SelectedAudioCaptureDevice {get;set;}
        /// <summary>
        /// Second-device properties sit beside the primary ones for both capture and render.
        /// </summary>
        string                                          SelectedAudioCaptureDevice2 {get;set;}
        string                                          SelectedAudioRenderDevice {get;set;}
        string                                          SelectedAudioRenderDevice2 {get;set;}

        ATReadOnlyObservableCollection<string>          RingDevices {get;}
	    string							                DefaultAudioRenderConsoleDevice { get; }
	    string							                DefaultAudioCaptureCommunicationDevice { get; }
	    string							                DefaultAudioRenderCommunicationDevice { get; }
        string[]                                        SelectedRingDevices {get;set;}
        /// <summary>
        /// Uses ATTAutoSelectRingDeviceFlags, where each set bit enables one source.
        /// </summary>
        ATTAutoSelectRingDeviceFlags                    AutoSelectRingDeviceFlags {get;set;}
        ATReadOnlyObservableCollection<string>          RingTones {get;}
        string                                          SelectedRingToneInternal {get;set;}
        string                                          SelectedRingToneExternal {get;set;}
        float                                           MicrophoneVolume {get;set;}
        float                                           SpeakerVolume {get;set;}
        float                                           RingVolume {get;set;}
        float                                           SignalVolume {get;set;}

        bool                                            EnableHIDPhone {get;set;}
        ATTHIDPhoneFlags                                HIDPhoneFlags {get;set;}
        bool                                            PauseHIDPhone {get;set;}
        ATTHIDPhoneState                                HIDPhoneState {get;}

        bool                                            EnableAudioDucking {get;set;}
        bool                                            EnableEchoCanceller {get;set;}
        bool                                            EnableOnHookSignal {get;set;}
        bool                                            EnableQoSSnapshot {get;set;}
        TimeSpan                                        QoSSnapshotFrequency {get;set;}
        bool                                            EnableStreamDump {get;set;}
        string                                          StreamDumpFolder {get;set;}
        int                                             StreamDumpFlags {get;set;}

        /// <summary>
        /// Playback is stopped by disposing the returned handle. The two overloads differ in taking
        /// either a fixed volume or a Func&lt;float&gt; that supplies the volume.
        /// </summary>
        IDisposable                                     PlayRingTone(string a_ringtone = null, string a_device = null, float? a_volume = null);
        IDisposable                                     PlayRingTone(Func<float> a_getVolume, string a_ringtone = null, string a_device = null);
        /// <summary>
        /// Also returns an IDisposable handle. Input level is pushed through the optional
        /// IProgress&lt;float&gt;.
        /// </summary>
        IDisposable                                     StartMicrophoneMonitor(string a_device = null, Func<float> a_getVolume = null, IProgress<float> a_reportInputLevel = null);

        /// <summary>
        /// Base exposes CanMakeTestCall alongside this. Stream dump defaults to on for test calls.
        /// </summary>
        Task<ATTSoftphoneTestCall> MakeTestCallAsync(bool a_enableStreamDump = true, string a_options = null);

        bool                                            IsEnabled {get;set;}

        bool                                            EnableVideo {get;set;}
        ATTSoftphoneClientVideoModel                    VideoModel {get; set;}
    }

    #endregion
}
