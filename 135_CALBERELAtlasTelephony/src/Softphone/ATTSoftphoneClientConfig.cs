using CALBEREL.Atlas.Log;
using CSScriptLibrary;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// Client configuration helper class
	/// </summary>
	public partial class ATTSoftphoneClientConfig
	{
		private static IATLog s_clientLog = null;

		#region Client config keys + values
		/// <summary>
		/// Client registry configuration key.
		/// </summary>
		public const string SoftphoneRegistryKey = @"Software\CALBEREL\Softphone";

		/// <summary>
		/// Client registry readonly configuration key.
		/// </summary>
		public const string SoftphoneRegistryReadOnlyKey = @"Software\CALBEREL\Softphone\ReadOnly";

		/// <summary>
		/// Assembly filename of the softphone client implementation.
		/// type = string
		/// </summary>
		public const string SoftphoneClient = "SoftphoneClient";

		/// <summary>
		/// Enable softphone client.
		/// type = bool
		/// </summary>
		public const string Enable = "Enable";

		/// <summary>
		/// Enable softphone video stream.
		/// type = bool
		/// </summary>
		public const string EnableVideo = "EnableVideo";

		/// <summary>
		/// Enable softphone stream dump.
		/// type = bool
		/// </summary>
		public const string EnableStreamDump = "EnableStreamDump";

		/// <summary>
		/// Folder for softphone stream dumps.
		/// type = string
		/// </summary>
		public const string StreamDumpFolder = "StreamDumpFolder";

		/// <summary>
		/// Softphone stream dump flags.
		/// type = <see cref="DumpFlags"/>
		/// </summary>
		public const string StreamDumpFlags = "StreamDumpFlags";

		/// <summary>
		/// Enable HID Phone support.
		/// type = bool
		/// </summary>
		public const string EnableHIDPhone = "EnableHIDPhone";
		/// <summary>
		/// Enable HID Phone support with EarlyMedia.
		/// type = <see cref="HIDPhoneFlags"/>
		/// </summary>
		public const string HIDPhoneFlags = "HIDPhoneFlags";

		/// <summary>
		/// Enable HID Phone autopause support.
		/// type = bool
		/// </summary>
		public const string EnableHIDAutoPause = "EnableHIDAutoPause";
		/// <summary>
		/// HID Phone autopause for Lync calls only 'audio', 'video', 'screenShare' or 'all' (seperated by '|')
		/// type = <see cref="ATTLyncTypesFlags"/>
		/// </summary>
		public const string HIDAutoPauseLyncTypes = "HIDAutoPauseLyncTypes";

		/// <summary>
		/// HID Connector
		/// type = string
		/// </summary>
		public const string HIDPhoneConnector = "HIDPhoneConnector";

		/// <summary>
		/// System power management
		/// type = <see cref="ATTPowerManagementFlags"/>
		/// </summary>
		public const string PowerManagementFlags = "PowerManagementFlags";

		/// <summary>
		/// Enable audio capture device.
		/// type = string
		/// </summary>
		public const string AudioCaptureDevice = "AudioCaptureDevice";
		/// <summary>
		/// Enable audio capture device2.
		/// type = string
		/// </summary>
		public const string AudioCaptureDevice2 = "AudioCaptureDevice2";
		/// <summary>
		/// Enable audio render device.
		/// type = string
		/// </summary>
		public const string AudioRenderDevice = "AudioRenderDevice";
		/// <summary>
		/// Enable audio render device2.
		/// type = string
		/// </summary>
		public const string AudioRenderDevice2 = "AudioRenderDevice2";

		/// <summary>
		/// External ring tone.
		/// type = string
		/// </summary>
		public const string RingtoneExternal = "RingtoneExternal";
		/// <summary>
		/// Internal ring tone.
		/// type = string
		/// </summary>
		public const string RingtoneInternal = "RingtoneInternal";

		/// <summary>
		/// Ring volume.
		/// type = int, range 0 - 100, default 100
		/// </summary>
		public const string RingVolume = "RingVolume";
		/// <summary>
		/// Signal volume.
		/// type = int, range 0 - 100, default 100
		/// </summary>
		public const string SignalVolume = "SignalVolume";
		/// <summary>
		/// Speaker volume.
		/// type = int, range 0 - 100, default 100
		/// </summary>
		public const string SpeakerVolume = "SpeakerVolume";
		/// <summary>
		/// Microphone volume.
		/// type = int, range 0 - 100, default 100
		/// </summary>
		public const string MicrophoneVolume = "MicrophoneVolume";

		/// <summary>
		/// Enable OPUS codec.
		/// type = bool, default true
		/// </summary>
		public const string EnableOpusCodec = "EnableOpusCodec";

		/// <summary>
		/// Enable PCMU codec.
		/// type = bool, default true
		/// </summary>
		public const string EnablePcmuCodec = "EnablePcmuCodec";

		/// <summary>
		/// Enable PCMA codec.
		/// type = bool, default true
		/// </summary>
		public const string EnablePcmaCodec = "EnablePcmaCodec";

		/// <summary>
		/// Encrion policy.
		/// type = bool, default not set
		/// </summary>
		public const string StreamEncryptionPolicy = "StreamEncryptionPolicy";

		/// <summary>
		/// Enable echo canceller.
		/// type = bool, default true
		/// </summary>
		public const string EnableEchoCanceller = "EnableEchoCanceller";

		/// <summary>
		/// Enable audio signals.
		/// type = bool, default true
		/// </summary>
		public const string EnableAudioSignals = "EnableAudioSignals";

		/// <summary>
		/// Change off hook signal behavior.
		/// type = <see cref="ATTOnHookFlags"/>, default Always
		/// </summary>
		public const string EnableOnHookSignal = "EnableOnHookSignal";

		/// <summary>
		/// Flag to auto select ring device, only for SoftphoneIceLinkV3.
		/// type = <see cref="ATTAutoSelectRingDeviceFlags"/>, default DefaultDevicesAny
		/// </summary>
		public const string AutoSelectRingDeviceFlags = "AutoSelectRingDeviceFlags";

		/// <summary>
		/// List of audio devices, seperated by '|', used by #<see cref="ATTAutoSelectRingDeviceFlags"/>.
		/// type = string, default null
		/// </summary>
		public const string RingDevices = "RingDevices";

		/// <summary>
		/// NAudio debug flags, only for SoftphoneIceLinkV3.
		/// type = <see cref="ATTNAudioFlags"/>, default Stacktrace
		/// </summary>
		public const string NAudioFlags = "NAudioFlags";

		/// <summary>
		/// Audio Ducking, only for SoftphoneIceLinkV3.
		/// type = bool, default true
		/// </summary>
		public const string EnableAudioDucking = "EnableAudioDucking";

		/// <summary>
		/// Audio buffer size in ms.
		/// type = int, default: read from softphone device (set by XPS at login), fallback (if 0 from device) 200(SIP) 100(WebRTC),  min(if ms below) = 20, max(if ms above) = 1000
		/// </summary>
		public const string AudioBufferSize = "AudioBufferSize";
		/// <summary>
		/// Audio buffer min size in ms.
		/// type = int, default: read from softphone device (set by XPS at login), fallback (if 0 from device) 60(SIP) 40(WebRTC),  min(if ms below) = 20, max(if ms above) = 1000
		/// </summary>
		public const string AudioBufferMinSize = "AudioBufferMinSize";
		/// <summary>
		/// Audio buffer silence stretch in ms.
		/// type = int, default: read from softphone device (set by XPS at login), fallback (if 0 from device) 20(SIP) 10(WebRTC),  min(if ms below) = 10, max(if ms above) = 200
		/// </summary>
		public const string AudioBufferSilenceStretchSize = "AudioBufferSilenceStretch";
		/// <summary>
		/// Audio buffer silence compression in ms.
		/// type = int, default: read from softphone device (set by XPS at login), fallback (if 0 from device) 20(SIP) 10(WebRTC),  min(if ms below) = 10, max(if ms above) = 200
		/// </summary>
		public const string AudioBufferSilenceCompressSize = "AudioBufferSilenceCompress";
		/// <summary>
		/// Audio buffer flags.
		/// type = <see cref="AudioBufferFlags"/>
		/// </summary>
		public const string AudioBufferFlags = "AudioBufferFlags";
		/// <summary>
		/// Audio shrink flags for compressing buffer, used by <see cref="AudioBufferFlags.ShrinkJitterWeight"/>
		/// type = <see cref="AudioShrinkFlags"/>
		/// </summary>
		public const string AudioBufferAudioShrinkFlags = "AudioBufferAudioShrinkFlags";
		/// <summary>
		/// type = double, default 0.015
		/// </summary>
		public const string AudioBufferMinAudioShrinkFraction = "AudioBufferMinAudioShrinkFraction";
		/// <summary>
		/// type = double, default 0.03
		/// </summary>
		public const string AudioBufferMaxAudioShrinkFraction = "AudioBufferMaxAudioShrinkFraction";
		/// <summary>
		/// type = int, default '30'
		/// </summary>
		public const string AudioBufferJitterWeight = "AudioBufferJitterWeight";

		/// <summary>
		/// type = int, default '2000'
		/// </summary>
		public const string EarlyCandidatesTimeout = "EarlyCandidatesTimeout";

		/// <summary>
		/// Icelink Server
		/// type = <see cref="ATUri"/>[], seperated by '|'
		/// </summary>
		public const string IceServerList = "IceServerList";
		
		/// <summary>
		/// type = int, default 500
		/// </summary>
		public const string AudioSourceBufferInSize = "AudioSourceBufferInSize";
		/// <summary>
		/// type = int, default 500
		/// </summary>
		public const string AudioSourceBufferOutSize = "AudioSourceBufferOutSize";

		/// <summary>
		/// type = int, default 50
		/// </summary>
		public const string NAudioSourceBufferSize = "NAudioSourceBufferSize";
		/// <summary>
		/// type = bool, default 'false'
		/// </summary>
		public const string NAudioSourceEventSync = "NAudioSourceEventSync";
		/// <summary>
		/// type = int, default 200
		/// </summary>
		public const string NAudioSinkBufferSize = "NAudioSinkBufferSize";
		/// <summary>
		/// type = bool, default 'true'
		/// </summary>
		public const string NAudioSinkEventSync = "NAudioSinkEventSync";
		/// <summary>
		/// type = int, default '200'
		/// </summary>
		public const string ReNegotiateSDPTimeout = "ReNegotiateSDPTimeout";

		/// <summary>
		/// Add audio device config string, ONLY for testing
		/// type = string, seperated by '|'
		/// </summary>
		public const string AudioDeviceConfig = "AudioDeviceConfig";

		/// <summary>
		/// Set RTP trace time span
		/// type = int, default 15s
		/// </summary>
		public const string RTPTraceTime = "RTPTraceTime";

		/// <summary>
		/// Set flags to test NAudioSource/NAudioSink directly, ONLY for testing
		/// type = <see cref="ATTTestNAFlags"/>
		/// </summary>
		public const string TestNASourceToSink = "TestNASourceToSink";

		/// <summary>
		/// Set the (max. Atlas 10: preferred) jitter buffer size
		/// type = int, default 50;
		/// </summary>
		public const string JitterBufferSize = "JitterBufferSize";

		/// <summary>
		/// type = bool, default 'false'
		/// </summary>
		public const string DebugLogging = "DebugLogging";

		/// <summary>
		/// type = int, default 6
		/// </summary>
		public const string OpusFECMinPacketLoss = "OpusFECMinPacketLoss";

		/// <summary>
		/// type = int, default 1
		/// </summary>
		public const string IceCandidatePolicy = "IceCandidatePolicy";

		/// <summary>
		/// type = bool, default 'true'
		/// </summary>
		public const string IceTricklePolicy = "IceTricklePolicy";
		
		/// <summary>
		/// type = int, default 7
		/// </summary>
		public const string IceServerFilter = "IceServerFilter";


		/// <summary>
		/// type = bool, default 'true'
		/// </summary>
		public const string TestFMRemoveLocalIceCandidates = "TestFMRemoveLocalIceCandidates";

		/// <summary>
		/// type = bool, default 'false'
		/// </summary>
		public const string EnableMuteAudioStream = "EnableAudioStreamMute";

		/// <summary>
		/// Flags to change HID
		/// type = <see cref="AudioMixerUnmuteFlags"/>
		/// </summary>
		public const string AudioMixerUnmute = "AudioMixerUnmute";

		/// <summary>
		/// Enable/Change client timeouts
		/// type = int
		/// </summary>
		public const string ConnectionTimeout = "ConnectionTimeout";

		/// <summary>
		/// Enable incoming ice delay
		/// type = int
		/// </summary>
		public const string IncomingICEDelay = "IncomingICEDelay";
		/// <summary>
		/// Enable async signal handling incoming ice
		/// type = bool
		/// </summary>
		public const string IncomingICEAsync = "IncomingICEAsync";

		/// <summary>
		/// type = bool, default 'false'
		/// </summary>
		public const string EnableEarlyInitialSDP = "EnableEarlyInitialSDP";
		
		/// <summary>
		/// type = bool, default 'true'
		/// </summary>
		public const string EnableReorderLocalCandidates = "EnableReorderLocalCandidates";
		
		/// <summary>
		/// Emulate XPhone softphone devices if no device is found (XPS only)
		/// type = bool
		/// </summary>
		public const string EmulateDevices = "EmulateDevices";

		/// <summary>
		/// XPhone softphone emulate device flags if no device is found (XPS only)
		/// type = <see cref="ATTClientEmulateDeviceFlags"/>
		/// </summary>
		public const string EmulateDeviceFlags = "EmulateDeviceFlags";

		/// <summary>
		/// Override source file for audio device
		/// type = string
		/// </summary>
		public const string EmulateSourceFile = "EmulateSourceFile";

		/// <summary>
		/// Enable stream snapshot generation
		/// type = <see cref="QoSSnapshotEnable"/>
		/// </summary>
		public const string EnableQoSSnapshot = "EnableQoSSnapshot";

		/// <summary>
		/// Snapshot generation frequency
		/// type = <see cref="int"/>
		/// </summary>
		public const string QoSSnapshotFrequency = "QoSSnapshotFrequency";

		/// <summary>
		/// Snapshot median filter values count
		/// type = <see cref="int"/>
		/// </summary>
		public const string QoSSnapshotMedianFilterCount = "QoSSnapshotMedianFilterCount";

		/// <summary>
		/// Enable audio signal sound or flags of (2) signals: OffHook, Ringing, Busy, CallTransfered, Error, EarlyMedia, Terminating;
		/// type = bool or <see cref="ATTAudioSignalFlags"/>
		/// </summary>
		public const string AudioSignalFlags = "AudioSignalFlags";

		/// <summary>
		/// Configure softphone device types to observe and allow connection
		/// type = <see cref="SoftphoneHostedConnectionFlags"/>
		/// </summary>
		public const string SoftphoneDeviceTypes = "SoftphoneDeviceTypes";

		#endregion Client config keys + values

		/// <summary>
		/// Config
		/// </summary>
		/// <param name="a_config">Softphone client configuration to use.</param>
		public ATTSoftphoneClientConfig(IReadOnlyDictionary<string, string> a_config = null)
		{
			if (a_config != null)
				m_config = new ConcurrentDictionary<string, string>(a_config);
			else
				m_config = new ConcurrentDictionary<string, string>();
		}
		
		#region Static methods

		/// <summary>
		/// Sets a <see cref="IATLog"/> to use by <see cref="IATTSoftphoneClient"/> implementations.
		/// </summary>
		/// <param name="a_log">Log or null.</param>
		public static void SetClientLog(IATLog a_log = null)
		{
			s_clientLog = a_log;
		}

		/// <summary>
		/// Creates an <see cref="IATTSoftphoneClient"/> instance from a client assembly.
		/// </summary>
		/// <param name="a_log">Optional logger to use.</param>
		/// <param name="a_clientAssemblyName">Client assembly file name or a full path name.</param>
		/// <param name="a_clientAssemblySubFolder">Sub folder name (default 'Softphone') if the assembly is not an absolute path.</param>
		/// <param name="a_emulateDevices">Overload for CreateInstance (by 10.1.0.1315 only Softphone_IceLink_V3)</param>
		public static IATTSoftphoneClient CreateClient(IATLog a_log = null, string a_clientAssemblyName = null, string a_clientAssemblySubFolder = "Softphone", bool a_emulateDevices = false)
		{
			var assemblyFilename = a_clientAssemblyName;
			if (string.IsNullOrEmpty(assemblyFilename))
			{
				// With no explicit assembly name, the registry value is used, falling back to the
				// IceLink V3 plug-in file name.
				assemblyFilename = GetConfigValueFromRegistry(ATTSoftphoneClientConfig.SoftphoneClient, "TelephonySoftphoneIceLinkV3.dll");
			}

			// Relative names resolve against the process base folder, not the current working
			// directory.
			if (!Path.IsPathRooted(assemblyFilename))
				assemblyFilename = Path.Combine(ProcessFolder, assemblyFilename);

			// Second attempt: the same file name inside the sub folder, e.g. "X.dll" becomes
			// ProcessFolder\Softphone\X.dll with the default sub folder.
			if (!File.Exists(assemblyFilename))
				assemblyFilename = Path.Combine(ProcessFolder, a_clientAssemblySubFolder, Path.GetFileName(assemblyFilename));

			if (!File.Exists(assemblyFilename))
				throw new InvalidOperationException(string.Format("Client assembly '{0}' not found", assemblyFilename));

			// IceLink custom init start
			try
			{
				// FM.dll is looked for next to the plug-in; failures here are ignored so loading
				// the plug-in itself still proceeds.
				var fmAssemblyPath = Path.Combine(Path.GetDirectoryName(assemblyFilename), "FM.dll");
				if (File.Exists(fmAssemblyPath))
				{
					// Load at least a version of FM.dll before CS-Script is doing it in its own AssemblyResolver
					Assembly.LoadFile(fmAssemblyPath);
				}
			}
			catch { }
			// IceLink custom init end

			var assembly = Assembly.LoadFile(assemblyFilename);
			var clientType = typeof(IATTSoftphoneClient);
			// The first loadable type assignable to IATTSoftphoneClient is used; if several exist,
			// which one wins depends on type enumeration order.
			var implType = GetLoadableTypes(assembly).FirstOrDefault(x => clientType.IsAssignableFrom(x));
			if (implType == null)
				throw new InvalidOperationException(string.Format("IATTSoftphoneClient implementation in assembly '{0}' not found", assemblyFilename));

			// The constructor with the extra bool is only requested when emulation is wanted, so
			// plug-ins with just the (log) constructor still load.
			if (a_emulateDevices)
				return Activator.CreateInstance(implType, s_clientLog ?? a_log, a_emulateDevices) as IATTSoftphoneClient;
			else
			return Activator.CreateInstance(implType, s_clientLog ?? a_log) as IATTSoftphoneClient;
		}

		/// <summary>
		/// Returns loadable types of an assembly.
		/// </summary>
		/// <param name="a_assembly">Assembly to inspect.</param>
		/// <returns>Loadable types.</returns>
		private static IEnumerable<Type> GetLoadableTypes(Assembly a_assembly)
		{
			if (a_assembly == null)
				throw new ArgumentNullException("a_assembly");

			try
			{
				// GetTypes throws if any type cannot be loaded; the exception still carries the
				// types that did load.
				return a_assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				// Unloadable types appear as null entries and are dropped.
				return ex.Types.Where(t => t != null);
			}
		}

		private static string ProcessFolder { get { return AppDomain.CurrentDomain.BaseDirectory; } }

		/// <summary>
		/// Existing entries are never overwritten, so the key read first wins for a duplicate name.
		/// </summary>
		private static void DoReadConfigFromRegistry(string a_key, Dictionary<string, string> a_reg)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(a_key))
			{
				if (key != null && key.ValueCount > 0)
				{
					foreach (var name in key.GetValueNames())
					{
						if (!string.IsNullOrEmpty(name) && !a_reg.ContainsKey(name))
						{
							object value = key.GetValue(name);
							if (value != null)
							{
								// Multi-string values are flattened to one '|' separated string,
								// the same format WriteConfigToRegistry splits again.
								if (value is string[])
									value = string.Join("|", value as string[]);

								a_reg.Add(name, value.ToString());
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Reads the known keys from registry into a <see cref="Dictionary{String, String}">dictionary</see> and returns that.
		/// </summary>
		/// <returns>Read config.</returns>
		public static Dictionary<string, string> ReadConfigFromRegistry()
		{
			var ret = new Dictionary<string, string>();
			// The writable key is read before the ReadOnly key, so a user value overrides a
			// read-only value of the same name.
			DoReadConfigFromRegistry(ATTSoftphoneClientConfig.SoftphoneRegistryKey, ret);
			DoReadConfigFromRegistry(ATTSoftphoneClientConfig.SoftphoneRegistryReadOnlyKey, ret);

			return ret;
		}

		/// <summary>
		/// Writes a type-safe value to application registry config.
		/// </summary>
		/// <typeparam name="T">Type of value.</typeparam>
		/// <param name="a_name">Name.</param>
		/// <param name="a_value">Value.</param>
		public static void WriteConfigToRegistry<T>(string a_name, T a_value)
		{
			if (string.IsNullOrWhiteSpace(a_name))
				throw new ArgumentNullException("a_name");

			// A null value deletes the registry value instead of writing it,
			// while false or 0 are stored like any other value.
			if (a_value == null)
			{
				WriteConfigToRegistry(new Dictionary<string, string> { { a_name, null } });
			}
			else if (typeof(T) == typeof(string[]))
			{
				var keys = new Dictionary<string, string>();
				// String arrays are joined with '|'; the dictionary overload only splits them back
				// for names in m_regStringArrayNames.
				keys.Add(a_name, string.Join("|", a_value as string[]));
				WriteConfigToRegistry(keys);
			}
			else
				WriteConfigToRegistry(new Dictionary<string, string> { { a_name, a_value.ToString() } });
		}
		/// <summary>
		/// Writes values to application registry config.
		/// </summary>
		/// <param name="a_config">Key value pairs.</param>
		public static void WriteConfigToRegistry(Dictionary<string, string> a_config)
		{
			if (a_config == null)
				return;

			// Writes always go to the writable key; the ReadOnly key is never changed here.
			using (var key = Registry.CurrentUser.CreateSubKey(ATTSoftphoneClientConfig.SoftphoneRegistryKey))
			{
				foreach (var kv in a_config)
				{
					// Each value is written independently; a failure on one entry is swallowed and
					// the rest are still written.
					try
					{
						if (kv.Value == null)
							key.DeleteValue(kv.Key, false);
						else
						{
							// Names listed here are stored as multi-string values, e.g. "a|b"
							// becomes two strings; on failure the plain string is stored.
							if (m_regStringArrayNames.Contains(kv.Key))
							{
								try
								{
									key.SetValue(kv.Key, kv.Value.Split('|'));
								}
								catch { key.SetValue(kv.Key, kv.Value); }
							}
							else if (m_regDWordNames.Contains(kv.Key))
							{
								try
								{
									int val = 0;
									// DWord values accept "0x" hex or decimal, e.g. "0x10" and
									// "16" both store 16; unparsable text falls back to a string
									// value.
									if (kv.Value.StartsWith("0x")) 
										val = Int32.Parse(kv.Value.Substring(2), NumberStyles.HexNumber);
									else
										val = Int32.Parse(kv.Value);

									// The int is stored as its unsigned bit pattern, so -1 is
									// written as 0xFFFFFFFF.
									key.SetValue(kv.Key, (uint)val);
								}
								catch { key.SetValue(kv.Key, kv.Value); }
							}
							else
								key.SetValue(kv.Key, kv.Value);
						}
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Reads and converts a single registry value; HKCU64 and then HKCU64  R/O.
		/// </summary>
		/// <typeparam name="T">Type of value.</typeparam>
		/// <param name="a_key">Key.</param>
		/// <param name="a_default">Default value.</param>
		/// <param name="a_log">Optional <see cref="IATLog"/> to trace results.</param>
		/// <returns>Value from registry or <paramref name="a_default"/> if is does not exist.</returns>
		public static T GetConfigValueFromRegistry<T>(string a_key, T a_default = default(T), IATLog a_log = null)
		{
			if (string.IsNullOrWhiteSpace(a_key))
				throw new ArgumentNullException("a_key");

			// Lookup order: writable key first, then ReadOnly key; the default is returned when
			// the writable key itself is missing, even if the ReadOnly key exists.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ATTSoftphoneClientConfig.SoftphoneRegistryKey))
			{
				if (key == null)
				{
					return a_default;
				}
				object val = key.GetValue(a_key);
				string trace = ATTSoftphoneClientConfig.SoftphoneRegistryKey;

				if (val == null)
				{
					using (RegistryKey keyRO = Registry.CurrentUser.OpenSubKey(ATTSoftphoneClientConfig.SoftphoneRegistryReadOnlyKey))
					{
						if (keyRO == null)
						{
							return a_default;
						}

						val = keyRO.GetValue(a_key);
						if (val == null)
						{
							return a_default;
						}

						// Only used for the trace text, to show which key supplied the value.
						trace = ATTSoftphoneClientConfig.SoftphoneRegistryReadOnlyKey;
					}
				}
				T ret = default(T);
				// A value that exists but cannot be converted to T yields the default and a
				// warning, not an exception.
				if (ATTCltRoot.ConvertValue(val, out ret))
				{
					a_log?.TRACE(() => $"Registry: {trace}:{a_key}={ret}");
					return ret;
				}
				else
				{ 
					a_log?.WARNING(() => $"Registry: Convert of {trace}:{a_key}={val} failed, using default {a_default}");
				}
				return a_default;
			}
		}
		#endregion Static methods

		/// <summary>
		/// Gets the <see cref="String"/> value of a key.
		/// </summary>
		/// <param name="a_key">Member key.</param>
		/// <param name="a_default">Default value if the key is not provided.</param>
		/// <returns>Value in the current profile, Default or another available config.</returns>
		public string GetValue(string a_key, string a_default = null)
		{
			return GetValue<string>(a_key, a_default);
		}

		/// <summary>
		/// Gets the value of a key.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="a_key">Member key.</param>
		/// <param name="a_default">Default value if the key is not provided.</param>
		/// <returns>Value in the current profile, Default or another available config.</returns>
		public T GetValue<T>(string a_key, T a_default = default(T))
		{
			string strVal;
			// A stored value that fails conversion to T is treated like a missing key and yields
			// the default.
			if (m_config.TryGetValue(a_key, out strVal))
			{
				T val;
				if (ATTCltRoot.ConvertValue(strVal, out val))
				{
					return val;
				}
			}
			return a_default;
		}

		/// <summary>
		/// Gets the <see cref="String"/> value of a key.
		/// </summary>
		/// <param name="a_key">Member key.</param>
		/// <param name="a_default">Default value if the key is not provided.</param>
		/// <returns>Value in the current profile, Default or another available config.</returns>
		public string GetOrAddValue(string a_key, string a_default = null)
		{
			return GetOrAddValue<string>(a_key, a_default);
		}

		/// <summary>
		/// Gets the value of a key.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="a_key">Member key.</param>
		/// <param name="a_default">Default value if the key is not provided.</param>
		/// <returns>Value in the current profile, Default or another available config.</returns>
		public T GetOrAddValue<T>(string a_key, T a_default = default(T))
		{
			// The result is added only when the key is absent; an existing but unconvertible value
			// stays in place while the default is returned.
			var ret = GetValue<T>(a_key, a_default);
			try
			{
				if (ret == null)
					m_config.TryAdd(a_key, null);
				else
					m_config.TryAdd(a_key, ret.ToString());
			}
			catch { }
			return ret;
		}

		/// <summary>
		/// Sets the <see cref="Object"/> value of a key in the default profile.
		/// </summary>
		/// <param name="a_key">Member key.</param>
		/// <param name="a_value">Member value.</param>
		public void SetValue(string a_key, object a_value)
		{
			if (string.IsNullOrWhiteSpace(a_key))
				throw new ArgumentNullException("a_key");

			if (a_value == null)
			{
				// Null values are kept as null entries rather than removed from the dictionary.
				m_config.AddOrUpdate(a_key, (string)null, (k, o) => null);
			}
			else
			{
				var val = a_value.ToString();
				m_config.AddOrUpdate(a_key, val, (k, o) => val);
			}
		}

		/// <summary>
		/// Clears configuration.
		/// </summary>
		public void Clear()
		{
			m_config.Clear();
		}

		/// <summary>
		/// Export current configuration.
		/// </summary>
		/// <returns>Current config.</returns>
		public Dictionary<string, string> Export()
		{
			// Returns a snapshot copy; later changes to this config do not affect it.
			return new Dictionary<string, string>(m_config);
		}

		readonly ConcurrentDictionary<string, string> m_config;
		/// <summary>
		/// Only names in this set are written as multi-string registry values.
		/// </summary>
		readonly static HashSet<string> m_regStringArrayNames = new HashSet<string>() { AudioDeviceConfig };
		/// <summary>
		/// Empty set: no name is currently converted to a DWord when written.
		/// </summary>
		readonly static HashSet<string> m_regDWordNames = new HashSet<string>() {  };

		/// <summary>
		/// Converts a '|' delimited string to a typed Array of Atlas URI.
		/// </summary>
		/// <param name="a_iceServerList">Server string, e.g. 'TURN://10.18.251.127?username=&lt;username&gt;:secret=&lt;secret&gt;;turn:10.18.251.126:3478?udp,tcp|STUN://10.18.251.127'</param>
		/// <returns>New converted object.</returns>
		public static ATUri[] IceServerListFromString(string a_iceServerList)
		{
			if (string.IsNullOrEmpty(a_iceServerList))
				return null;

			// Empty segments are skipped, e.g. "a||b" gives two entries.
			return IceServerListFromString(a_iceServerList.Split(m_seperator, StringSplitOptions.RemoveEmptyEntries));
		}

		static char[] m_seperator = new char[] { '|' };

		/// <summary>
		/// One URI per entry; null gives null.
		/// </summary>
		public static ATUri[] IceServerListFromString(IEnumerable<string> a_iceServerList)
		{
			return a_iceServerList?.Select(x => new ATUri(x)).ToArray();
		}

		/// <summary>
		/// Converts a collection of Atlas URI to a '|' delimited string.
		/// </summary>
		/// <param name="a_iceServerList">Collection of Atlas URI.</param>
		/// <returns>String representation.</returns>
		public static string IceServerListToString(IEnumerable<ATUri> a_iceServerList)
		{
			// Null gives an empty string, while IceServerListFromString returns null for empty
			// input, so the round trip is not symmetric.
			if (a_iceServerList == null)
				return string.Empty;

			// Only valid, non-empty STUN or TURN URIs in either case are kept; others are silently
			// dropped.
			return string.Join("|",
				a_iceServerList.Where(x => ATUri.IsUriValidAndNotEmpty(x, true, ATUri.UriKind.Stun, ATUri.UriKind.Turn, ATUri.UriKind.Turn_Secure, ATUri.UriKind.Stun_Secure)).Select(x => x.Uri));
		}
	}
}
