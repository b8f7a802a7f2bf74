using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.OS;
using static CALBEREL.Atlas.OS.WTSessionInfo;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Fmc;
using VALMEBEX.IceLink;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
  /// <summary>
  /// Holds every softphone setting as static state. The static constructor fills it once from
  /// registry and defaults, and AutoUpdate or Update refresh it later.
  /// </summary>
  internal static class ConfigInternal
  {
    /// <summary>
    /// Session types that count as remote audio. For these, the NAudio sink and source buffers
    /// default to 120 ms instead of 60 ms and 40 ms.
    /// </summary>
    private static readonly IReadOnlyList<WTSessionInfo.WTSSessionType> s_remoteAudioSessions;

    static ConfigInternal()
    {
      // The fields are set before Update runs at line 35. Update writes into the jitter weight
      // array, so the array must already exist.
      s_remoteAudioSessions = new List<WTSSessionType>
      {
        WTSSessionType.Console,
        WTSSessionType.RDP
      }.AsReadOnly();
      m_lastServerConfig = null;
      m_lastLog = null;
      m_lastRegistryChangeCounter = 0;
      // Matches the defaults at lines 94-96 (0, 1000 and 1000 divided by 1000), so the weights
      // read the same before and after the first Update.
      m_audioBufferJitterWeight = new float[] { 0f, 1f, 1f };

      // Runs with no server config and no log, so the first values come only from the registry or
      // the defaults. A later Update with a server config replaces them.
      Update();
    }

    /// <summary>
    /// Auto update configurations for actual softphone client
    /// </summary>
    /// <param name="a_checkRegistryCounter">Flag to control update behavior</param>
    internal static void AutoUpdate(bool a_checkRegistryCounter = true)
    {
      // Any registry failure, including reading ChangeCounter, is swallowed, and the current
      // values stay in place.
      try
      {
        // Skips the refresh while the registry change counter still equals the value stored by the
        // last Update. Passing false forces a reload.
        if (a_checkRegistryCounter && m_lastRegistryChangeCounter == ATTSoftphoneClientConfig.GetConfigValueFromRegistry("ChangeCounter", 0))
        {
          return;
        }

        // Reuses the server config and log from the last Update call. An automatic refresh
        // therefore keeps the same server source and only picks up registry changes.
        Update(m_lastServerConfig, m_lastLog);
      }
      catch
      {
        // ignore possibly deconfigured registry
      }
    }

    /// <summary>
    /// Update configurations with server configuration and registry values
    /// </summary>
    /// <param name="a_serverConfig">Server side configuration</param>
    internal static void Update(object a_serverConfig = null,
                                IATLog a_log = null)
    {
      // Stored before anything can throw, so AutoUpdate reuses these arguments even if this run
      // fails partway.
      m_lastServerConfig = a_serverConfig;
      m_lastLog = a_log;

      IATLog log = ATLogVerifier.Verify(a_log);
      try
      {
        // When the session type is unavailable, the enum's default value is tested against the
        // remote session list.
        var remoteAudio = s_remoteAudioSessions.Contains(WTSessionInfo.GetCurrentSessionType().GetValueOrDefault());
        var serverConfigFlags = ATTSoftphoneClientConfig.GetConfigValueFromRegistry("ServerConfigFlags", 0, a_log);

        // These options are passed to every GetConfigValue call. EnableRegistry is read from the
        // server config only, so a registry value cannot turn the registry off.
        var options = (
                          enableRegistry: ATTCltRoot.GetOptionBool(a_serverConfig, "INTERNAL", "EnableRegistry", true),
                          serverConfigFlags,
                          a_log: a_log
                        );

        // The counter is recorded before any values are read. If a later step throws, AutoUpdate
        // will not retry until the counter changes again. Settings after the failing one keep
        // their previous values.
        m_lastRegistryChangeCounter = ATTSoftphoneClientConfig.GetConfigValueFromRegistry("ChangeCounter", 0);

        log.TRACE(() => $"InternalConfig: remoteAudio={remoteAudio}, enableRegistry={options.enableRegistry}, serverConfigFlags=0x{serverConfigFlags:X}, serverConfig={a_serverConfig}");

        AudioBufferFlags = GetConfigValue("AudioBufferFlags", 0, a_serverConfig, options);

        AudioBufferSize = TimeSpan.FromMilliseconds(GetConfigValue("AudioBufferSize", 100, a_serverConfig, options));
        AudioBufferMinSize = TimeSpan.FromMilliseconds(GetConfigValue("AudioBufferMinSize", 10, a_serverConfig, options));
        AudioBufferSilenceStretchSize = TimeSpan.FromMilliseconds(GetConfigValue("AudioBufferSilenceStretchSize", 20, a_serverConfig, options));
        AudioBufferSilenceCompressSize = TimeSpan.FromMilliseconds(GetConfigValue("AudioBufferSilenceCompressSize", 60, a_serverConfig, options));
        AudioBufferAudioShrinkFlags = GetConfigValue("AudioBufferAudioShrinkFlags", 0, a_serverConfig, options);
        // Stored in thousandths. The default 60 becomes 0.06 and 120 becomes 0.12.
        AudioBufferMinAudioShrinkFraction = GetConfigValue("AudioBufferMinAudioShrinkFraction", 60, a_serverConfig, options) / 1000f;
        AudioBufferMaxAudioShrinkFraction = GetConfigValue("AudioBufferMaxAudioShrinkFraction", 120, a_serverConfig, options) / 1000f;
        // The weights are written into the shared array in place. A caller holding the array
        // reference sees the new values without fetching it again.
        AudioBufferJitterWeight[0] = GetConfigValue("AudioBufferJitterWeight0", 0, a_serverConfig, options) / 1000f;
        AudioBufferJitterWeight[1] = GetConfigValue("AudioBufferJitterWeight1", 1000, a_serverConfig, options) / 1000f;
        AudioBufferJitterWeight[2] = GetConfigValue("AudioBufferJitterWeight2", 1000, a_serverConfig, options) / 1000f;

        NAudioFlags = GetConfigValue("NAudioFlags", NAAudioFlags.EnableCaptureAutoConvert | NAAudioFlags.EnableRenderAutoConvert, a_serverConfig, options);

        // A remote session gets 120 ms by default, a local one 60 ms.
        NAudioSinkBufferSize = TimeSpan.FromMilliseconds(
                                   GetConfigValue("NAudioSinkBufferSize", (remoteAudio ? 120 : 60), a_serverConfig, options)
                                 );
        NAudioSinkEventSync = GetConfigValue("NAudioSinkEventSync", true, a_serverConfig, options);

        AudioSourceBufferInSize = TimeSpan.FromMilliseconds(GetConfigValue("AudioSourceBufferInSize", 650, a_serverConfig, options));
        AudioSourceBufferOutSize = TimeSpan.FromMilliseconds(GetConfigValue("AudioSourceBufferOutSize", 250, a_serverConfig, options));

        // A remote session gets 120 ms by default, a local one 40 ms.
        NAudioSourceBufferSize = TimeSpan.FromMilliseconds(
                                   GetConfigValue("NAudioSourceBufferSize", (remoteAudio ? 120 : 40), a_serverConfig, options)
                                 );
        NAudioSourceEventSync = GetConfigValue("NAudioSourceEventSync", true, a_serverConfig, options);

        EnablePcmaCodec = GetConfigValue("EnablePcmaCodec", true, a_serverConfig, options);
        EnablePcmuCodec = GetConfigValue("EnablePcmuCodec", true, a_serverConfig, options);

        StreamEncryptionPolicy = GetConfigValue("StreamEncryptionPolicy", 1, a_serverConfig, options);
        AudioMixerUnmute = GetConfigValue("AudioMixerUnmute", 2, a_serverConfig, options);

        // When emulation was chosen by the constructor, the configured emulation settings are
        // ignored and EmulateDeviceFlags is left as it is.
        if (!EmulateDevicesByConstructor)
        {
          // Setting EmulateDevices rewrites the flags first. Line 122 then uses the resulting
          // flags as its default, so a configured EmulateDeviceFlags value overrides what this
          // line set, and without one the flags from this line are kept.
          EmulateDevices = GetConfigValue("EmulateDevices", false, a_serverConfig, options);
          EmulateDeviceFlags = (EmulateDevice)GetConfigValue("EmulateDeviceFlags", (int)EmulateDeviceFlags, a_serverConfig, options);
        }
        EmulateSourceFile = GetConfigValue("EmulateSourceFile", "emulatesource.wav", a_serverConfig, options);

        FMAudioFlags = GetConfigValue("FMAudioFlags", 29, a_serverConfig, options);

        EnableAudioSignals = GetConfigValue("EnableAudioSignals", true, a_serverConfig, options);
        AudioSignalFlags = GetConfigValue("AudioSignalFlags", 0, a_serverConfig, options);

        ReNegotiateSDPTimeout = TimeSpan.FromMilliseconds(GetConfigValue("ReNegotiateSDPTimeout", 900, a_serverConfig, options));
        RTPTraceTime = TimeSpan.FromMilliseconds(GetConfigValue("RTPTraceTime", 0, a_serverConfig, options));
        TestNASourceToSink = GetConfigValue("TestNASourceToSink", false, a_serverConfig, options);

        TestFMRemoveLocalIceCandidates = GetConfigValue("TestFMRemoveLocalIceCandidates", false, a_serverConfig, options);

        RTPReceiverGapDetectionTime = TimeSpan.FromMilliseconds(GetConfigValue("RTPReceiverGapDetectionTime", 15000, a_serverConfig, options));
        RTPReceiverAudioGapDetectionTime = TimeSpan.FromMilliseconds(GetConfigValue("RTPReceiverAudioGapDetectionTime", 4000, a_serverConfig, options));
        RTPReceiverGapDetectionCommand = GetConfigValue("RTPReceiverGapDetectionCommand", "", a_serverConfig, options);

        DebugLogging = GetConfigValue("DebugLogging", false, a_serverConfig, options);

        // Runs after DebugLogging has been assigned.
        FMLogProvider.UpdateLevel();

        // -1 means not set and gives null. 0 gives TimeSpan.Zero. Any positive value is in
        // milliseconds, so 80 gives 80 ms.
        var jitterBufferSize = GetConfigValue("JitterBufferSize", -1, a_serverConfig, options);
        if (jitterBufferSize < 0)
        {
          JitterBufferSize = null;
        }
        else if (jitterBufferSize == 0)
        {
          JitterBufferSize = TimeSpan.Zero;
        }
        else
        {
          JitterBufferSize = TimeSpan.FromMilliseconds(jitterBufferSize);
        }
        OpusFECMinPacketLoss = GetConfigValue("OpusFECMinPacketLoss", 100, a_serverConfig, options);

        IceCandidatePolicy = GetConfigValue("IceCandidatePolicy", 0, a_serverConfig, options);
        IceTricklePolicy = GetConfigValue("IceTricklePolicy", 1, a_serverConfig, options);
        IceServerFilter = GetConfigValue("IceServerFilter", 1, a_serverConfig, options);
        IceAddressTypes = GetConfigValue("IceAddressTypes", 0, a_serverConfig, options);

        EnableMuteAudioStream = GetConfigValue("EnableAudioStreamMute", false, a_serverConfig, options);

        ConnectionTimeout = TimeSpan.FromMilliseconds(GetConfigValue("ConnectionTimeout", 120000, a_serverConfig, options));
        SoftphoneTypes = (ATTFmcDeviceTypes)GetConfigValue("SoftphoneDeviceTypes", 4, a_serverConfig, options);

        QoSSnapshotMedianFilterCount = GetConfigValue("QoSSnapshotMedianFilterCount", 4, a_serverConfig, options);

        EnableReorderLocalCandidates = GetConfigValue("EnableReorderLocalCandidates", true, a_serverConfig, options);
        EnableEarlyInitialSDP = GetConfigValue("EnableEarlyInitialSDP", true, a_serverConfig, options);
        IncomingICEAsync = GetConfigValue("IncomingICEAsync", false, a_serverConfig, options);
        IncomingICEDelay = TimeSpan.FromMilliseconds(GetConfigValue("IncomingICEDelay", 0, a_serverConfig, options));
        // Forces registry on with flag 0x01, the same value as SECClientOnly. TestFlags is
        // therefore read only from the registry, or falls back to 0. The server config and the
        // EnableRegistry option are ignored for it.
        TestFlags = GetConfigValue("TestFlags", 0, a_serverConfig, (true, SECNoSkip, a_log));

        EnableAudioDuckingInternal = GetConfigValue("EnableAudioDuckingInternal", false, a_serverConfig, options);

        EnableUnbeatableTieBreaker = GetConfigValue("EnableUnbeatableTieBreaker", false, a_serverConfig, options);

        ForceIceRoleControlling = GetConfigValue("ForceIceRoleControlling", false, a_serverConfig, options);

        SystemProxyFlags = GetConfigValue("SystemProxyFlags", 0, a_serverConfig, options);

        EnableIceLinkPatch = GetConfigValue("EnableIceLinkPatch", false, a_serverConfig, options);

        IceUseAdapterSpeedForCandidateLocalPreference = GetConfigValue("IceUseAdapterSpeedForCandidateLocalPreference", false, a_serverConfig, options);

        // Reset first, so an empty or removed setting clears any earlier list.
        NetworkACLs = null;
        var networkACLsString = GetConfigValue("NetworkACLs", "", a_serverConfig, options);
        if (!String.IsNullOrEmpty(networkACLsString))
        {
          // Entries are separated by '|', and empty pieces are dropped, so "a||b" yields two
          // entries. If any entry fails to parse, the exception goes to the catch at line 209 and
          // the list stays null.
          NetworkACLs = networkACLsString.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                                         .Select(x => IPAddressExtensions.ParseNetworkAddressFilter(x)).ToArray();
        }

        // Reset first, so clearing the setting also clears the filter passed to UdpSocket.
        UdpSocketErrorFilter = null;
        var udpSocketErrorFilterString = GetConfigValue("UdpSocketErrorFilter", "", a_serverConfig, options);
        if (!String.IsNullOrEmpty(udpSocketErrorFilterString))
        {
          // Each piece must be a decimal integer. A bad token makes int.Parse throw, and then line
          // 205 is not reached for this run.
          UdpSocketErrorFilter = udpSocketErrorFilterString.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                                                           .Select(int.Parse).ToArray();
        }
        // Applied globally to UdpSocket, including null when nothing is configured.
        UdpSocket.UdpSocketErrorFilterCustom = UdpSocketErrorFilter;
      }
      catch (Exception ex)
      {
        // Errors are logged and not rethrown. Values assigned before the failure stay updated and
        // later ones keep their old values.
        log.ERROR(ex);
      }
    }

    /// <summary>
    /// Get a config value from registry
    /// </summary>
    /// <param name="a_name">Name of setting in registry</param>
    /// <param name="a_default">Default value</param>
    /// <returns>Config value or default if not found</returns>
    private static T GetConfigValue<T>(
        string a_name,
        T a_default = default,
        object a_serverConfig = null,
        (bool enableRegistry,
         int serverConfigFlags,
         IATLog a_log) a_options = default)
    {
      // The source order depends on the server config flags. With neither SECClientOnly nor
      // SECClientPriority set, the order at line 256 applies: server config, then registry if
      // enabled, then the default.
      if ((a_options.serverConfigFlags & (SECClientOnly | SECClientPriority)) != 0)
      {
        // With the registry disabled, SECClientOnly alone returns the default. If
        // SECClientPriority is also set, control falls through to line 256, which reads the server
        // config and then the default.
        if (!a_options.enableRegistry)
        {
          if ((a_options.serverConfigFlags & SECClientPriority) == 0)
          {
            return a_default;
          }
        }
        else
        {
          // With the registry enabled, SECClientOnly alone reads only the registry and ignores the
          // server config.
          if ((a_options.serverConfigFlags & SECClientPriority) == 0)
          {
            return ATTSoftphoneClientConfig.GetConfigValueFromRegistry(a_name, a_default, a_options.a_log);
          }

          // With SECClientPriority set, a registry value wins. The server value, or failing that
          // the default, is used only when the registry has no entry.
          return ATTSoftphoneClientConfig.GetConfigValueFromRegistry(a_name,
                                                                     ATTCltRoot.GetOptionValue(
                                                                               a_serverConfig,
                                                                               "INTERNAL",
                                                                               a_name,
                                                                               () => a_default,
                                                                               a_options.a_log
                                                                             ),
                                                                     a_options.a_log
                                                                   );
        }
      }

      // The fallback delegate is evaluated only when the server config has no INTERNAL entry for
      // this name.
      return ATTCltRoot.GetOptionValue(a_serverConfig,
                                       "INTERNAL",
                                       a_name,
                                       () => (a_options.enableRegistry
                                              ? ATTSoftphoneClientConfig.GetConfigValueFromRegistry(a_name, a_default, a_options.a_log)
                                              : a_default),
                                       a_options.a_log
                                      );
    }

    /// <summary>
    /// Multiply time span
    /// </summary>
    /// <param name="a_timeSpan">Time span</param>
    /// <param name="a_multiplier">Multiplier</param>
    /// <returns>Multiplied value</returns>
    internal static TimeSpan Multiply(this TimeSpan a_timeSpan, int a_multiplier) => TimeSpan.FromTicks(a_timeSpan.Ticks * a_multiplier);

    /// <summary>
    /// Emulate device by constructor
    /// </summary>
    internal static Boolean EmulateDevicesByConstructor { get; set; }

    /// <summary>
    /// Emulate audio device
    /// </summary>
    internal static Boolean EmulateDevices
    {
      // True only when both bits of EmulateAllMask are set. Setting just one of them leaves this
      // false.
      get => EmulateAllMask == (EmulateDeviceFlags & EmulateAllMask);
      set
      {
        if (value)
        {
          // Clears every source mode bit before the sinus mode is set, so only one source mode
          // remains selected.
          EmulateDeviceFlags = EmulateDeviceFlags & ~EmulateSourceModeMask;
          EmulateDeviceFlags = EmulateDeviceFlags | EmulateDevice.EmulateSource | EmulateDevice.EmulateSourceSinus | EmulateDevice.EmulateSink;
        }
        else
        {
          // Clears only the EmulateAllMask bits. Source mode bits and other flags stay as they
          // were.
          EmulateDeviceFlags = EmulateDeviceFlags & ~EmulateAllMask;
        }
      }
    }

    /// <summary>
    /// Disable hardware audio devices
    /// </summary>
    internal static Boolean DisableHardwareDevices => EmulateDevices || (EmulateDeviceFlags & EmulateDevice.EmulateDisableHardwareDevices) != 0;

    /// <summary>
    /// Flags to adjust emulated audio device
    /// </summary>
    internal static EmulateDevice EmulateDeviceFlags { get; private set; }

    /// <summary>
    /// Emulate audio source file
    /// </summary>
    internal static String EmulateSourceFile { get; private set; }

    /// <summary>
    /// Jitter buffer size
    /// </summary>
    internal static TimeSpan? JitterBufferSize { get; private set; }

    /// <summary>
    /// Flags for adaptive audio buffer
    /// </summary>
    internal static Int32 AudioBufferFlags { get; private set; }

    /// <summary>
    /// Configured audio buffer size
    /// </summary>
    internal static TimeSpan AudioBufferSize { get; private set; }

    /// <summary>
    /// Configured audio buffer minimum size
    /// </summary>
    internal static TimeSpan AudioBufferMinSize { get; private set; }

    /// <summary>
    /// Configured audio buffer silence stretch size, triggered by XRunExtended Restart silence mode
    /// </summary>
    internal static TimeSpan AudioBufferSilenceStretchSize { get; private set; }

    /// <summary>
    /// Configured audio buffer silence compression size, triggered by read saturation in Restart mode
    /// </summary>
    internal static TimeSpan AudioBufferSilenceCompressSize { get; private set; }

    /// <summary>
    /// Flags for adaptive audio buffer audio shrinking
    /// </summary>
    internal static Int32 AudioBufferAudioShrinkFlags { get; private set; }

    /// <summary>
    /// Configured audio buffer audio shrink minimum fraction (below 1.0)
    /// </summary>
    internal static float AudioBufferMinAudioShrinkFraction { get; private set; }

    /// <summary>
    /// Configured audio buffer audio shrink maximum fraction (above 1.0)
    /// </summary>
    internal static float AudioBufferMaxAudioShrinkFraction { get; private set; }

    /// <summary>
    /// Configured audio buffer jitter weight
    /// </summary>
    internal static float[] AudioBufferJitterWeight { get => m_audioBufferJitterWeight; }
    /// <summary>
    /// Readonly only fixes the reference. Update changes the three elements in place.
    /// </summary>
    private static readonly float[] m_audioBufferJitterWeight;

    /// <summary>
    /// Configured input audio buffer size for traffic shaping
    /// </summary>
    internal static TimeSpan AudioSourceBufferInSize { get; private set; }

    /// <summary>
    /// Configured output audio buffer size for traffic shaping
    /// </summary>
    internal static TimeSpan AudioSourceBufferOutSize { get; private set; }

    /// <summary>
    /// Configured NAudio source buffer size
    /// </summary>
    internal static TimeSpan NAudioSourceBufferSize { get; private set; }

    /// <summary>
    /// Configured NAudio source buffer event sync flag
    /// </summary>
    internal static Boolean NAudioSourceEventSync { get; private set; }

    /// <summary>
    /// NAudio flags
    /// </summary>
    internal static NAAudioFlags NAudioFlags { get; private set; }

    /// <summary>
    /// Configured NAudio sink buffer size
    /// </summary>
    internal static TimeSpan NAudioSinkBufferSize { get; private set; }

    /// <summary>
    /// Configured NAudio sink buffer event sync flag
    /// </summary>
    internal static Boolean NAudioSinkEventSync { get; private set; }

    /// <summary>
    /// Enable Pcma codec
    /// </summary>
    internal static Boolean EnablePcmaCodec { get; private set; }

    /// <summary>
    /// Enable Pcmu codec
    /// </summary>
    internal static Boolean EnablePcmuCodec { get; private set; }

    /// <summary>
    /// Enable audio signals
    /// </summary>
    internal static Boolean EnableAudioSignals { get; private set; }

    /// <summary>
    /// Audio signal flags
    /// </summary>
    internal static Int32 AudioSignalFlags { get; private set; }

    /// <summary>
    /// Stream encryption policy
    /// </summary>
    internal static Int32 StreamEncryptionPolicy { get; private set; }

    /// <summary>
    /// Audio mixer unmute option
    /// </summary>
    internal static Int32 AudioMixerUnmute { get; private set; }

    /// <summary>
    /// Renegotiate SDP timeout
    /// </summary>
    internal static TimeSpan ReNegotiateSDPTimeout { get; private set; }

    /// <summary>
    /// Time for RTP trace result output
    /// </summary>
    internal static TimeSpan RTPTraceTime { get; private set; }

    /// <summary>
    /// RTP receiver gap detection time 
    /// </summary>
    internal static TimeSpan RTPReceiverGapDetectionTime { get; private set; }

    /// <summary>
    /// RTP receiver audio gap detection time 
    /// </summary>
    internal static TimeSpan RTPReceiverAudioGapDetectionTime { get; private set; }

    /// <summary>
    /// Action to execute if a RTP/RTCP/UDP gap was detected 
    /// </summary>
    internal static String RTPReceiverGapDetectionCommand { get; private set; }

    /// <summary>
    /// Option to test NA source instead of FM audio buffer source
    /// </summary>
    internal static Boolean TestNASourceToSink { get; private set; }

    /// <summary>
    /// Debug logging
    /// </summary>
    internal static Boolean DebugLogging { get; private set; }

    /// <summary>
    /// Opus FEC minimum packet loss
    /// </summary>
    internal static Int32 OpusFECMinPacketLoss { get; private set; }

    /// <summary>
    /// Ice candidate policy
    /// </summary>
    internal static Int32 IceCandidatePolicy { get; private set; }

    /// <summary>
    /// Ice trickle policy
    /// </summary>
    internal static Int32 IceTricklePolicy { get; private set; }

    /// <summary>
    /// Ice address types
    /// </summary>
    internal static Int32 IceAddressTypes { get; private set; }

    /// <summary>
    /// Ice server filter
    /// </summary>
    internal static Int32 IceServerFilter { get; private set; }

    /// <summary>
    /// Option to remove local candidates
    /// </summary>
    internal static Boolean TestFMRemoveLocalIceCandidates { get; private set; }

    /// <summary>
    /// Option to pause audio stream for DHE in call rendezvous event
    /// </summary>
    internal static Boolean EnableMuteAudioStream { get; private set; }

    /// <summary>
    /// Connection timeout 
    /// </summary>
    internal static TimeSpan ConnectionTimeout { get; private set; }

    /// <summary>
    /// Snapshot median filter count (0: off, 1: bypassed)
    /// </summary>
    internal static Int32 QoSSnapshotMedianFilterCount { get; private set; }

    /// <summary>
    /// Option to reorder local candidates
    /// </summary>
    internal static Boolean EnableReorderLocalCandidates { get; private set; }

    /// <summary>
    /// Incoming ICE delay for testing
    /// </summary>
    internal static TimeSpan IncomingICEDelay { get; private set; }

    /// <summary>
    /// Configured softphone types
    /// </summary>
    internal static ATTFmcDeviceTypes SoftphoneTypes { get; private set; }

    /// <summary>
    /// Enable early initial SDP
    /// </summary>
    internal static Boolean EnableEarlyInitialSDP { get; private set; }

    /// <summary>
    /// Enable async incoming ICE
    /// </summary>
    internal static Boolean IncomingICEAsync { get; private set; }

    /// <summary>
    /// FM audio flags
    /// </summary>
    internal static Int32 FMAudioFlags { get; private set; }

    /// <summary>
    /// FM test flags for SECNoSkip testing (don't check)
    /// </summary>
    internal static Int32 TestFlags { get; private set; }

    /// <summary>
    /// Internal audio audio ducking setting
    /// </summary>
    internal static Boolean EnableAudioDuckingInternal { get; private set; }

    /// <summary>
    /// Network ACLs to use for specifying allow list for connection when configuring softphone;
    /// must be of form ([IP address];[subnet mask]|...), mask is optional;
    /// if a ACL entry matches at least one local IP address remote connection is allowed;
    /// examples: 10.123.231.0;255.255.255.0|192.168.1.1;255.255.255.255 or 10.123.231.0;24|192.168.1.1
    /// </summary>
    internal static (IPAddress ipAddress, IPAddress subnetMask, int? maskLength)[] NetworkACLs { get; private set; }

    /// <summary>
    /// flag for ice tie-breaker
    /// </summary>
    internal static Boolean EnableUnbeatableTieBreaker { get; private set; }

    /// <summary>
    /// Force ICE role controlling
    /// </summary>
    internal static Boolean ForceIceRoleControlling { get; private set; }

    /// <summary>
    /// Local Use adapter speed to compare with other candidates instead of maximizing the local preference value.
    /// </summary>
    internal static Boolean IceUseAdapterSpeedForCandidateLocalPreference { get; private set; }

    /// <summary>
    /// System proxy flags
    /// </summary>
    internal static Int32 SystemProxyFlags { get; private set; }

    /// <summary>
    /// Enable IceLink patch
    /// </summary>
    internal static Boolean EnableIceLinkPatch { get; private set; }

    /// <summary>
    /// Udp socket error filter
    /// </summary>
    internal static Int32[] UdpSocketErrorFilter { get; private set; }

    /// <summary>
    /// Server config flags
    /// </summary>
    private const int SECClientOnly = 0x01;
    /// <summary>
    /// SECClientOnly and SECClientPriority are bits of the ServerConfigFlags registry value and can
    /// be combined.
    /// </summary>
    private const int SECClientPriority = 0x02;
    /// <summary>
    /// Has the same value as SECClientOnly. It is passed where serverConfigFlags is expected, so
    /// GetConfigValue treats it as client-only.
    /// </summary>
    private const int SECNoSkip = 0x01;

    /// <summary>
    /// Both bits must be set for EmulateDevices to read true.
    /// </summary>
    private const EmulateDevice EmulateAllMask = (EmulateDevice)0x1001;
    /// <summary>
    /// Source mode bits, cleared before a new source mode is chosen.
    /// </summary>
    private const EmulateDevice EmulateSourceModeMask = (EmulateDevice)0x0F00;

    private static object m_lastServerConfig;
    private static IATLog m_lastLog;
    /// <summary>
    /// Zero until the first Update stores the registry counter. A stored counter of zero matches a
    /// missing ChangeCounter, which defaults to zero.
    /// </summary>
    private static int m_lastRegistryChangeCounter;
  }
}
