using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Common;
using VALMEBEX.IceLink;
using NAudio.CoreAudioApi;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
	/// <summary>
	/// IceLink based implementation of the ATTSoftphone interface.
	/// </summary>
	public sealed partial class SoftphoneIceLink : ATTSoftphoneBase<FMCall>, IATTSoftphoneClient, IATTSoftphoneBase, INotifyPropertyChanged
	{

		private readonly DeviceServiceCallback m_deviceServiceCallback;
		/// <summary>
		/// The default value for each config name, as a read-only lookup.
		/// </summary>
		private readonly IReadOnlyDictionary<string, string> m_configDefaults;

		#region Local Media

		private LocalMedia? m_localMedia;
		/// <summary>
		/// The pending start of m_localMedia; null when no start is running.
		/// </summary>
		private Task? m_localMediaStart;

		/// <summary>
		/// A 2 s delay before local media is stopped.
		/// </summary>
		private static readonly TimeSpan LocalMediaStopDelay = TimeSpan.FromSeconds(2);

		#endregion


		#region Audio Devices

		private IATTSoftphone m_availabeConnection;
		private MMDeviceEnumerator? m_deviceService;
		private IDisposable? m_ringing;
		/// <summary>
		/// Starts at New while nothing is ringing; m_ringbackState below starts the same way.
		/// </summary>
		private ATTSoftphoneCallBase.CallState m_ringingState = ATTSoftphoneCallBase.CallState.New;
		/// <summary>
		/// When set, the time at which a delay of the given duration started before the next
		/// ringing.
		/// </summary>
		private (DateTime time, TimeSpan duration)? m_delayNextRinging;
		private IDisposable? m_ringback;
		private ATTSoftphoneCallBase.CallState m_ringbackState = ATTSoftphoneCallBase.CallState.New;
		private IDisposable? m_onHook;

		#endregion


		#region HIDPhone

		private IATTHIDPhone? m_hidPhone;
		private readonly PowerManagement m_powerManagement;
		/// <summary>
		/// A long counter for queued HID phone open requests.
		/// </summary>
		private long m_openHIDPhoneQueueCounter;

		#endregion


		#region Config Properties

		/// <summary>
		/// Builds the property descriptors and the three lookups between properties and config
		/// names once per type, before any instance exists.
		/// </summary>
		static SoftphoneIceLink()
		{
			// These fields are assigned here rather than at their declarations so that they exist
			// before m_configProperties is built from them at the end of this constructor; a field
			// initializer would run before this body.
			SelectedAudioCaptureDeviceProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.SelectedAudioCaptureDevice);
			SelectedAudioCaptureDevice2Property = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.SelectedAudioCaptureDevice2);
			SelectedAudioRenderDeviceProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.SelectedAudioRenderDevice);
			SelectedAudioRenderDevice2Property = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.SelectedAudioRenderDevice2);
			SelectedRingDevicesProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.SelectedRingDevices);
			SelectedRingToneExternalProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.SelectedRingToneExternal);
			SelectedRingToneInternalProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.SelectedRingToneInternal);
			MicrophoneVolumeProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.MicrophoneVolume);
			SpeakerVolumeProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.SpeakerVolume);
			RingVolumeProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.RingVolume);
			DefaultAudioRenderConsoleDeviceProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.DefaultAudioRenderConsoleDevice);
			AutoSelectRingDeviceFlagsProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.AutoSelectRingDeviceFlags);
			DefaultAudioCaptureCommunicationDeviceProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.DefaultAudioCaptureCommunicationDevice);
			DefaultAudioRenderCommunicationDeviceProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.DefaultAudioRenderCommunicationDevice);
			StreamDumpFolderProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.StreamDumpFolder);
			StreamDumpFlagsProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.StreamDumpFlags);
			EnableStreamDumpProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.EnableStreamDump);
			EnableHIDPhoneProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.EnableHIDPhone);
			HIDPhoneFlagsProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.HIDPhoneFlags);
			PauseHIDPhoneProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.PauseHIDPhone);
			HIDPhoneStateProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.HIDPhoneState);
			EnableAudioDuckingProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.EnableAudioDucking);
			EnableEchoCancellerProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.EnableEchoCanceller);
			EnableOnHookSignalProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.EnableOnHookSignal);
			EnableQoSSnapshotProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.EnableQoSSnapshot);
			QoSSnapshotFrequencyProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.QoSSnapshotFrequency);
			IsEnabledProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.IsEnabled);
			SignalVolumeProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.SignalVolume);
			AudioDeviceConfigProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.AudioDeviceConfig);
			SelectedAudioDeviceConfigProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.SelectedAudioDeviceConfig);
			UsedAudioDeviceConfigProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.UsedAudioDeviceConfig);
			EnableVideoProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.EnableVideo);
			VideoModelProperty = ATPropertyInfo.Create<IATTSoftphoneClient>(c => c.VideoModel);

			// Only properties listed here are mapped to config names. Properties created above but
			// left out, such as PauseHIDPhone, HIDPhoneState, IsEnabled, VideoModel,
			// AudioDeviceConfig, UsedAudioDeviceConfig and the default device properties, have no
			// config name. The flag after each name is the "required" value carried into both
			// lookups below.
			m_configProperties = new Dictionary<ATPropertyInfo, (string name, bool required)>()
			{
				{ SelectedAudioCaptureDeviceProperty, ("AudioCaptureDevice", false) },
				{ SelectedAudioCaptureDevice2Property, ("AudioCaptureDevice2", false) },
				{ SelectedAudioRenderDeviceProperty, ("AudioRenderDevice", false) },
				{ SelectedAudioRenderDevice2Property, ("AudioRenderDevice2", false) },
				{ SpeakerVolumeProperty, ("SpeakerVolume", false) },
				{ RingVolumeProperty, ("RingVolume", false) },
				{ SignalVolumeProperty, ("SignalVolume", false) },
				{ MicrophoneVolumeProperty, ("MicrophoneVolume", false) },
				{ SelectedRingDevicesProperty, ("RingDevices", false) },
				{ AutoSelectRingDeviceFlagsProperty, ("AutoSelectRingDeviceFlags", true) },
				{ SelectedRingToneExternalProperty, ("RingtoneExternal", true) },
				{ SelectedRingToneInternalProperty, ("RingtoneInternal", true) },
				{ EnableAudioDuckingProperty, ("EnableAudioDucking", true) },
				{ EnableHIDPhoneProperty, ("EnableHIDPhone", true) },
				{ HIDPhoneFlagsProperty, ("HIDPhoneFlags", true) },
				{ EnableStreamDumpProperty, ("EnableStreamDump", true) },
				{ StreamDumpFlagsProperty, ("StreamDumpFlags", true) },
				{ StreamDumpFolderProperty, ("StreamDumpFolder", true) },
				{ EnableEchoCancellerProperty, ("EnableEchoCanceller", true) },
				{ EnableOnHookSignalProperty, ("EnableOnHookSignal", true) },
				{ EnableQoSSnapshotProperty, ("EnableQoSSnapshot", true) },
				{ QoSSnapshotFrequencyProperty, ("QoSSnapshotFrequency", true) },
				{ SelectedAudioDeviceConfigProperty, ("AudioDeviceConfig", false) },
				{ EnableVideoProperty, ("EnableVideo", true) },
			};
			// Built from m_configProperties, so every config name there must be unique;
			// ToDictionary throws on a duplicate key, which would fail the static constructor and
			// make the whole type unusable.
			m_configPropertiesByConfigName = m_configProperties.ToDictionary(x => x.Value.name, x => (x.Key, x.Value.required));
			// Keyed by the property's Name, so two entries in m_configProperties that share a
			// property name also make this ToDictionary throw during type initialization.
			m_configPropertiesByPropertyName = m_configProperties.ToDictionary(x => x.Key.Name, x => (x.Key, x.Value.name, x.Value.required));
		}

		/// <summary>
		/// The selected audio capture device.
		/// </summary>
		public static readonly ATPropertyInfo SelectedAudioCaptureDeviceProperty;

		/// <summary>
		/// The selected audio capture device2.
		/// </summary>
		public static readonly ATPropertyInfo SelectedAudioCaptureDevice2Property;

		/// <summary>
		/// The selected audio render device.
		/// </summary>
		public static readonly ATPropertyInfo SelectedAudioRenderDeviceProperty;

		/// <summary>
		/// The selected audio render device2.
		/// </summary>
		public static readonly ATPropertyInfo SelectedAudioRenderDevice2Property;

		/// <summary>
		/// The selected ring devices.
		/// </summary>
		public static readonly ATPropertyInfo SelectedRingDevicesProperty;

		/// <summary>
		/// The selected ringtone external.
		/// </summary>
		public static readonly ATPropertyInfo SelectedRingToneExternalProperty;

		/// <summary>
		/// The selected ringtone internal.
		/// </summary>
		public static readonly ATPropertyInfo SelectedRingToneInternalProperty;

		/// <summary>
		/// The microphone volume.
		/// </summary>
		public static readonly ATPropertyInfo MicrophoneVolumeProperty;

		/// <summary>
		/// The speaker volume.
		/// </summary>
		public static readonly ATPropertyInfo SpeakerVolumeProperty;

		/// <summary>
		/// The ring volume.
		/// </summary>
		public static readonly ATPropertyInfo RingVolumeProperty;

		/// <summary>
		/// The default audio render console device.
		/// </summary>
		public static readonly ATPropertyInfo DefaultAudioRenderConsoleDeviceProperty;

		/// <summary>
		/// The auto select ring device flags.
		/// </summary>
		public static readonly ATPropertyInfo AutoSelectRingDeviceFlagsProperty;

		/// <summary>
		/// The default audio capture communication device.
		/// </summary>
		public static readonly ATPropertyInfo DefaultAudioCaptureCommunicationDeviceProperty;

		/// <summary>
		/// The default audio render communication device.
		/// </summary>
		public static readonly ATPropertyInfo DefaultAudioRenderCommunicationDeviceProperty;

		/// <summary>
		/// The output folder for the stream dump.
		/// </summary>
		public static readonly ATPropertyInfo StreamDumpFolderProperty;

		/// <summary>
		/// Stream dump flags.
		/// </summary>
		public static readonly ATPropertyInfo StreamDumpFlagsProperty;

		/// <summary>
		/// The enable stream dump.
		/// </summary>
		public static readonly ATPropertyInfo EnableStreamDumpProperty;

		/// <summary>
		/// The enable HID phone.
		/// </summary>
		public static readonly ATPropertyInfo EnableHIDPhoneProperty;

		/// <summary>
		/// The HID phone flags.
		/// </summary>
		public static readonly ATPropertyInfo HIDPhoneFlagsProperty;

		/// <summary>
		/// The pause HID phone.
		/// </summary>
		public static readonly ATPropertyInfo PauseHIDPhoneProperty;

		/// <summary>
		/// The HID phone state.
		/// </summary>
		public static readonly ATPropertyInfo HIDPhoneStateProperty;

		/// <summary>
		/// The enable audio ducking.
		/// </summary>
		public static readonly ATPropertyInfo EnableAudioDuckingProperty;

		/// <summary>
		/// The enable echo canceller.
		/// </summary>
		public static readonly ATPropertyInfo EnableEchoCancellerProperty;

		/// <summary>
		/// The enable on hook signal.
		/// </summary>
		public static readonly ATPropertyInfo EnableOnHookSignalProperty;

		/// <summary>
		/// The enable QoS snapshot.
		/// </summary>
		public static readonly ATPropertyInfo EnableQoSSnapshotProperty;

		/// <summary>
		/// The QoS snapshot frequency.
		/// </summary>
		public static readonly ATPropertyInfo QoSSnapshotFrequencyProperty;

		/// <summary>
		/// The is enabled.
		/// </summary>
		public static readonly ATPropertyInfo IsEnabledProperty;

		/// <summary>
		/// The signal volume.
		/// </summary>
		public static readonly ATPropertyInfo SignalVolumeProperty;

		/// <summary>
		/// The audio device config.
		/// </summary>
		public static readonly ATPropertyInfo AudioDeviceConfigProperty;

		/// <summary>
		/// The selected audio device config.
		/// </summary>
		public static readonly ATPropertyInfo SelectedAudioDeviceConfigProperty;

		/// <summary>
		/// The used audio device config.
		/// </summary>
		public static readonly ATPropertyInfo UsedAudioDeviceConfigProperty;

		/// <summary>
		/// The enable video.
		/// </summary>
		public static readonly ATPropertyInfo EnableVideoProperty;

		/// <summary>
		/// The video model.
		/// </summary>
		public static readonly ATPropertyInfo VideoModelProperty;

		/// <summary>
		/// Mapping of properties to config name.
		/// </summary>
		private static readonly IReadOnlyDictionary<ATPropertyInfo, (string name, bool required)> m_configProperties;

		/// <summary>
		/// Mapping of config name to properties.
		/// </summary>
		private static readonly IReadOnlyDictionary<string, (ATPropertyInfo property, bool required)> m_configPropertiesByConfigName;

		/// <summary>
		/// Mapping of property name to properties and config name.
		/// </summary>
		private static readonly IReadOnlyDictionary<string, (ATPropertyInfo property, string name, bool required)> m_configPropertiesByPropertyName;

		#endregion


		#region Devices

		/// <summary>
		/// A shared empty array, so an empty ring device selection can be returned without
		/// allocating a new array.
		/// </summary>
		private static readonly string[] m_emptyRingDevices = new string[0];
		/// <summary>
		/// A shared read-only empty list of device configs, used in place of a new empty list.
		/// </summary>
		private static readonly IReadOnlyList<ATTAudioDeviceConfig> m_emptyDeviceConfig = new List<ATTAudioDeviceConfig>().AsReadOnly();

		/// <summary>
		/// Two device configs count as equal only if they are the same instance, so a list rebuilt
		/// with equal content still counts as changed.
		/// </summary>
		private static readonly LambdaEqualityComparer2<ATTAudioDeviceConfig> m_compareDeviceConfigByReference = new LambdaEqualityComparer2<ATTAudioDeviceConfig>((x, y) => object.ReferenceEquals(x, y), x => x.GetHashCode());
		/// <summary>
		/// Compares two lists item by item by instance identity, so equal contents in the same
		/// order give true. No hash function is given, which leaves this comparer for pairwise
		/// equality checks.
		/// </summary>
		private static readonly LambdaEqualityComparer2<IReadOnlyList<ATTAudioDeviceConfig>> m_compareDeviceConfigListByReference = new LambdaEqualityComparer2<IReadOnlyList<ATTAudioDeviceConfig>>((x, y) => x.SequenceEqual(y, m_compareDeviceConfigByReference), null);
		/// <summary>
		/// The whole tuple is compared by reference, so a newly created tuple with the same three
		/// configs counts as different from the previous one.
		/// </summary>
		private static readonly IEqualityComparer<Tuple<ATTAudioDeviceConfig, ATTAudioDeviceConfig, ATTAudioDeviceConfig>> m_compareUsedAudioDeviceConfigByReference = new LambdaEqualityComparer2<Tuple<ATTAudioDeviceConfig, ATTAudioDeviceConfig, ATTAudioDeviceConfig>>((x, y) => object.ReferenceEquals(x, y), x => x.GetHashCode());

		/// <summary>
		/// A 200 ms delay before a device refresh runs; m_refreshDevicePending holds the task
		/// waiting out this delay.
		/// </summary>
		private static readonly TimeSpan m_refreshDeviceDelay = TimeSpan.FromMilliseconds(200);
		private Task? m_refreshDevicePending;
		/// <summary>
		/// A 1 s timeout when taking the lock for a device refresh.
		/// </summary>
		private static readonly TimeSpan m_refreshDeviceLockTimeout = TimeSpan.FromMilliseconds(1000);
		private MMDevice? m_activeCaptureDeviceObject;
		/// <summary>
		/// The two MMDevice items and the two flags of the active render device are kept together
		/// in one tuple, so they are read and replaced as a unit.
		/// </summary>
		private Tuple<MMDevice, MMDevice, bool, bool>? m_activeRenderDeviceObject;

		#endregion


		#region OnHook

		/// <summary>
		/// A 500 ms delay before the on-hook signal.
		/// </summary>
		private static readonly TimeSpan SignalOnHookDelay = TimeSpan.FromMilliseconds(500);

		#endregion


		#region HIDPhone

		/// <summary>
		/// A 900 ms delay before the HID phone is opened.
		/// </summary>
		private static readonly TimeSpan OpenHIDPhoneDelay = TimeSpan.FromMilliseconds(900);
		private HashSet<string>? m_serverConfigNames;
		private bool m_hasLocalIceServers;

		#endregion


		#region PropertyChanged

		/// <summary>
		/// ThreadStatic gives each thread its own flag, so setting it on one thread has no effect
		/// on property changes raised on another thread.
		/// </summary>
		[ThreadStatic] private static bool m_isInternalPropertySet;

		#endregion


		#region Constructors

		/// <summary>
		/// Creates a new instance using the given log.
		/// </summary>
		/// <param name="a_log">The log.</param>
		public SoftphoneIceLink(IATLog a_log) : this(a_log, false)
		{
		}

		#endregion


		#region IDisposable

		/// <summary>
		/// Starts false and is part of the IDisposable state of this instance.
		/// </summary>
		private bool m_disposed = false;

		#endregion

	}

}
