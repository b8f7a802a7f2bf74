using System;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
  /// <summary>
  /// Flags of the EmulateDeviceFlags setting: emulated capture (with one source type out of
  /// EmulateSourceTypeMask) and emulated render instead of the audio devices.
  /// </summary>
  [Flags]
  internal enum EmulateDevice
  {
    None = 0x0000,
    EmulateSource = 0x0001,
    EmulateDisableHardwareDevices = 0x0002,
    EmulateSourceLoop = 0x0010,
    EmulateSourceSinus = 0x0100,
    EmulateSourcePing = 0x0200,
    EmulateSourceFile = 0x0300,
    EmulateSourceEcho = 0x0400,
    EmulateSourceTypeMask = 0x0F00,
    EmulateSink = 0x1000,
    EmulateSinkDetectPing = 0x2000,
  }

  /// <summary>
  /// Flags of the NAudioFlags setting.
  /// </summary>
  [Flags]
  internal enum NAAudioFlags
  {
    Empty = 0x00,
    EnableCaptureAutoConvert = 0x01,
    EnableRenderAutoConvert = 0x02,
    IgnoreCaptureInputTimestamp = 0x04,
  }

  /// <summary>
  /// Flags of the PowerManagementFlags setting.
  /// </summary>
  [Flags]
  internal enum PowerFlags
  {
    None = 0x00,
    EnableExecution = 0x01,
    EnableOffHook = 0x02,
  }

  public enum FMCallType
  {
    Undefined,
    Incoming,
    Outbound,
  }

  /// <summary>
  /// Bits of the AudioBufferFlags setting (1 and 2 choose the buffer, see NABufferedWaveProviderFactory).
  /// </summary>
  internal static class AudioBufferFlags
  {
    public const int None = 0x00;
    public const int EnableLatencyLogging = 0x10;
  }

  /// <summary>
  /// Bits of the FMAudioFlags setting (default 29: DMO with AEC, AGC, NS and NF).
  /// </summary>
  internal static class FMAudioFlags
  {
    public const int useDmoWithAEC = 0x001;
    public const int useDmoWithoutAEC = 0x002;
    public const int enableAGC = 0x004;
    public const int enableNS = 0x008;
    public const int enableNF = 0x010;
    public const int dmoEnableAEC = 0x020;
    public const int MicEnabledFollowsLocalMedia = 0x040;
    public const int AsyncMicReady = 0x080;
    public const int DelayStart = 0x100;
  }

  /// <summary>
  /// Bits of the AudioSignalFlags setting; 2, 4, 8 and 32 switch off the ringback, busy, ringing
  /// and on-hook tones.
  /// </summary>
  internal static class ConfigAudioSignalFlags
  {
    public const int SignalFollowsSpeaker = 0x01;
    public const int NoRingbackWithEarlyMedia = 0x10;
    public const int NoRingbackOnIceConnectedWithMedia = 0x40;
  }

  /// <summary>
  /// Bits of the TestFlags setting (2 reports logged audio gaps as TX packet rate).
  /// </summary>
  internal static class TestFlags
  {
    public const int AbortStartCall = 0x01;
    public const int AutoAnswer = 0x04;
    public const int MockRTPAudioStream = 0x08;
  }

  /// <summary>
  /// Bits of the StreamDumpFlags setting.
  /// </summary>
  internal static class ConnectionStreamDumpFlags
  {
    public const int NARender = 0x01;
    public const int DisableAlways = 0x100;
  }
}
