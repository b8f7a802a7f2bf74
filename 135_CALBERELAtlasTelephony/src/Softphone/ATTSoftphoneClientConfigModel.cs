/*
 * Holds a softphone client's audio settings for binding. Before Start, the device getters read the
 * client directly. Start copies the client's values into backing storage with AutoSet, builds the
 * device and ring-device lists, and snapshots all twelve properties. After that, each setter goes
 * through Apply, which stores the value, marks the model dirty and pushes the value to the client
 * at once. Save writes the registry only for config models and then re-snapshots. Cancel and
 * AttachRemoteConfig write values back through the public setters by reflection, so those values
 * reach the client as well. Client errors in Start and Apply are logged and raised as
 * OnErrorMessage instead of being thrown.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// Bindable view of a softphone client's audio settings: devices, ring devices, ringtones,
	/// volumes and HID phone. Started from the client's current values; changes go to the client at
	/// once, Save writes them to the registry (config models only), Cancel puts the start values back.
	/// </summary>
	public sealed class ATTSoftphoneClientConfigModel : ATPropertyChangedBase, IDisposable
	{
		private readonly bool m_isConfig;
		private readonly IATLog m_log;
		/// <summary>
		/// After Start, this holds the client's device configs plus the two default entries, with
		/// one entry per key as decided by KeyEquals.
		/// </summary>
		private readonly ATObservableCollection<ATTAudioDeviceConfig> m_devices = new ATObservableCollection<ATTAudioDeviceConfig>(true);
		/// <summary>
		/// After Start, this holds the client's render devices followed by the
		/// SelectedRingDeviceOff entry, which is always last.
		/// </summary>
		private readonly ATObservableCollection<ATTAudioDeviceInfo> m_ringDevices = new ATObservableCollection<ATTAudioDeviceInfo>(true);
		/// <summary>
		/// Maps each entry of AllProperties to its value at the last successful Start or Save. It
		/// stays null until Start reaches its end, and Cancel only reads it once IsStarted is true.
		/// </summary>
		private Dictionary<ATPropertyInfo, object> m_startValues;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="a_softphone">Client whose settings are shown</param>
		/// <param name="a_isConfig">true: settings dialog model, Save writes the registry</param>
		/// <param name="a_context">Context the collections raise their changes on</param>
		/// <param name="a_log">Log</param>
		public ATTSoftphoneClientConfigModel(IATTSoftphoneClient a_softphone, bool a_isConfig, SynchronizationContext a_context, IATLog a_log)
		{
			Softphone = a_softphone;
			m_isConfig = a_isConfig;
			m_log = a_log;
			// Read once at construction. Start falls back to this list when the client reports no
			// AudioDeviceConfig.
			InitialDevices = ATTAudioDeviceConfig.ReadListFromRegistry();
			Devices = new ATReadOnlyObservableCollection<ATTAudioDeviceConfig>(m_devices, a_context != null);
			RingDevices = new ATReadOnlyObservableCollection<ATTAudioDeviceInfo>(m_ringDevices, a_context != null);
		}

		public event EventHandler<ATEventArg<string>> OnErrorMessage;

		public IATTSoftphoneClient Softphone { get; private set; }
		public IReadOnlyList<ATTAudioDeviceConfig> InitialDevices { get; private set; }
		public ATReadOnlyObservableCollection<ATTAudioDeviceConfig> Devices { get; private set; }
		public ATReadOnlyObservableCollection<ATTAudioDeviceInfo> RingDevices { get; private set; }
		/// <summary>
		/// A marker entry for "no ring device". Selecting it sends an empty ring-device list to the
		/// client, and Save writes an empty string for it.
		/// </summary>
		public ATTAudioDeviceInfo SelectedRingDeviceOff => ATTAudioDeviceInfo.DefaultDisabled;
		/// <summary>
		/// The custom capture and render setters do nothing on the client unless this is true,
		/// because they write into SelectedDevice.
		/// </summary>
		public bool ShowCustomDeviceConfig => SelectedDevice != null && SelectedDevice.IsCustom;
		public bool IsStarted { get; private set; }
		public bool IsDirty { get; private set; }

		[ATSupportPropertyChanged(true)]
		public ATTAudioDeviceConfig SelectedDevice
		{
			// Before Start the client's current selection is shown.
			get { return IsStarted ? AutoGet((ATTAudioDeviceConfig)null) : Softphone?.SelectedAudioDeviceConfig?.FirstOrDefault(); }
			// A null selection is stored but not sent to the client, so the client keeps its
			// previous device.
			set { Apply(value, SelectedDeviceProperty, v => { if (v != null) Softphone.SelectedAudioDeviceConfig = new[] { v }; }); }
		}

		[ATSupportPropertyChanged(true)]
		public ATTAudioDeviceInfo SelectedCustomCaptureDevice
		{
			// Before Start, the device is looked up in the client's AudioDevices on every read.
			// After Start, the value stored by Start or the setter is returned.
			get { return IsStarted ? AutoGet((ATTAudioDeviceInfo)null) : SelectedDevice?.FindCaptureDevice(Softphone.AudioDevices); }
			set { Apply(value, SelectedCustomCaptureDeviceProperty, v => { if (ShowCustomDeviceConfig) SelectedDevice.SetCustomCaptureDevice(v); }); }
		}

		[ATSupportPropertyChanged(true)]
		public ATTAudioDeviceInfo SelectedCustomRenderDevice
		{
			get { return IsStarted ? AutoGet((ATTAudioDeviceInfo)null) : SelectedDevice?.FindRenderDevice(Softphone.AudioDevices); }
			set { Apply(value, SelectedCustomRenderDeviceProperty, v => { if (ShowCustomDeviceConfig) SelectedDevice.SetCustomRenderDevice(v); }); }
		}

		[ATSupportPropertyChanged(true)]
		public ATTAudioDeviceInfo SelectedRingDevice
		{
			// Unlike the device properties, this getter and the ringtone, volume and HID getters
			// always read backing storage, so before Start they return null, 0, false or
			// ATTHIDPhoneFlags.Empty.
			get { return AutoGet((ATTAudioDeviceInfo)null); }
			// Example: choosing a device whose RenderName is "X" sends ["X"], while choosing the
			// Off entry or null sends an empty array.
			set { Apply(value, SelectedRingDeviceProperty, v => Softphone.SelectedRingDevices = v == null || v == SelectedRingDeviceOff ? new string[0] : new[] { v.RenderName }); }
		}

		[ATSupportPropertyChanged(true)]
		public string SelectedRingToneInternal
		{
			get { return AutoGet((string)null); }
			set { Apply(value, SelectedRingToneInternalProperty, v => Softphone.SelectedRingToneInternal = v); }
		}

		[ATSupportPropertyChanged(true)]
		public string SelectedRingToneExternal
		{
			get { return AutoGet((string)null); }
			set { Apply(value, SelectedRingToneExternalProperty, v => Softphone.SelectedRingToneExternal = v); }
		}

		[ATSupportPropertyChanged(true)]
		public float MicrophoneVolume
		{
			get { return AutoGet(0f); }
			set { Apply(value, MicrophoneVolumeProperty, v => Softphone.MicrophoneVolume = v); }
		}

		[ATSupportPropertyChanged(true)]
		public float SpeakerVolume
		{
			get { return AutoGet(0f); }
			set { Apply(value, SpeakerVolumeProperty, v => Softphone.SpeakerVolume = v); }
		}

		[ATSupportPropertyChanged(true)]
		public float RingVolume
		{
			get { return AutoGet(0f); }
			set { Apply(value, RingVolumeProperty, v => Softphone.RingVolume = v); }
		}

		[ATSupportPropertyChanged(true)]
		public float SignalVolume
		{
			get { return AutoGet(0f); }
			set { Apply(value, SignalVolumeProperty, v => Softphone.SignalVolume = v); }
		}

		[ATSupportPropertyChanged(true)]
		public bool EnableHIDPhone
		{
			get { return AutoGet(false); }
			set { Apply(value, EnableHIDPhoneProperty, v => Softphone.EnableHIDPhone = v); }
		}

		[ATSupportPropertyChanged(true)]
		public ATTHIDPhoneFlags HIDPhoneFlags
		{
			get { return AutoGet(ATTHIDPhoneFlags.Empty); }
			set { Apply(value, HIDPhoneFlagsProperty, v => Softphone.HIDPhoneFlags = v); }
		}

		/// <summary>
		/// Takes the client's current values; null options keep the client's own setting.
		/// </summary>
		public void Start(bool? streamDump = null, bool? echoCanceller = null)
		{
			var client = Softphone;
			// Without a client this is a no-op. It also does nothing once started; Dispose clears
			// IsStarted again.
			if (client == null || IsStarted)
				return;
			try
			{
				// These options are set on the client before any of its values are read.
				if (streamDump.HasValue) client.EnableStreamDump = streamDump.Value;
				if (echoCanceller.HasValue) client.EnableEchoCanceller = echoCanceller.Value;

				m_devices.Clear();
				// Example: if the client lists A, B and A2, where A2 has the same key as A, the
				// result is A, B, DefaultCommunication, DefaultDisabled. The first entry of each
				// key wins, null entries are dropped, and a default is skipped if its key is
				// already present.
				foreach (var config in (client.AudioDeviceConfig ?? InitialDevices).Concat(new[] { new ATTAudioDeviceConfig(ATTAudioDeviceInfo.DefaultCommunication), ATTAudioDeviceConfig.DefaultDisabled }))
					if (config != null && !m_devices.Any(d => d.KeyEquals(config)))
						m_devices.Add(config);
				m_ringDevices.Clear();
				// Only render devices can ring. If the client reports no devices, the list
				// contains only the Off entry.
				foreach (var device in (client.AudioDevices ?? Enumerable.Empty<ATTAudioDeviceInfo>()).Where(d => d.IsRender))
					m_ringDevices.Add(device);
				m_ringDevices.Add(SelectedRingDeviceOff);

				// This must be set before the AutoSet calls: from here on, the getters read
				// backing storage, so ShowCustomDeviceConfig and SelectedDevice below see the
				// value just stored. AutoSet is used instead of the setters, so nothing is sent
				// back to the client and IsDirty is not touched.
				IsStarted = true;
				var selected = client.SelectedAudioDeviceConfig?.FirstOrDefault();
				// The client's first selected config is matched by key. With no match, the first
				// list entry is used, which is the DefaultCommunication entry when the client
				// lists no configs.
				AutoSet(m_devices.FirstOrDefault(d => selected != null && d.KeyEquals(selected)) ?? m_devices.FirstOrDefault(), SelectedDeviceProperty);
				if (ShowCustomDeviceConfig)
				{
					AutoSet(SelectedDevice.FindCaptureDevice(client.AudioDevices), SelectedCustomCaptureDeviceProperty);
					AutoSet(SelectedDevice.FindRenderDevice(client.AudioDevices), SelectedCustomRenderDeviceProperty);
				}
				var ringDevice = client.SelectedRingDevices?.FirstOrDefault();
				// The client's first ring device is matched by RenderName. With no match, or with
				// no selection, the Off entry is chosen.
				AutoSet(m_ringDevices.FirstOrDefault(d => ringDevice != null && d.RenderName == ringDevice) ?? SelectedRingDeviceOff, SelectedRingDeviceProperty);
				AutoSet(client.SelectedRingToneInternal, SelectedRingToneInternalProperty);
				AutoSet(client.SelectedRingToneExternal, SelectedRingToneExternalProperty);
				AutoSet(client.MicrophoneVolume, MicrophoneVolumeProperty);
				AutoSet(client.SpeakerVolume, SpeakerVolumeProperty);
				AutoSet(client.RingVolume, RingVolumeProperty);
				AutoSet(client.SignalVolume, SignalVolumeProperty);
				AutoSet(client.EnableHIDPhone, EnableHIDPhoneProperty);
				AutoSet(client.HIDPhoneFlags, HIDPhoneFlagsProperty);

				// Taken after all values are stored. The getters read backing storage here because
				// IsStarted is already true.
				m_startValues = AllProperties.ToDictionary(p => p, p => p.Info.GetValue(this));
				IsDirty = false;
			}
			catch (Exception ex)
			{
				// A failure anywhere leaves the model unstarted, so Save, Cancel and Apply won't
				// act on it. The error is logged and reported, not rethrown.
				IsStarted = false;
				m_log?.ERROR(ex);
				OnErrorMessage?.Invoke(this, new ATEventArg<string>(ex.Message));
			}
		}

		/// <summary>
		/// Writes the settings to the registry (config models) and keeps them as the new start values.
		/// </summary>
		public void Save()
		{
			if (!IsStarted)
				return;
			// Non-config models skip the registry but still take the new snapshot, so a later
			// Cancel returns to these values.
			if (m_isConfig)
			{
				ATTAudioDeviceConfig.WriteListToRegistry(m_devices);
				// Volumes are written with the invariant culture, so 0.5 is always "0.5" whatever
				// the locale. The HID flags are written as their integer value, and the ring
				// device as its RenderName or "".
				ATTSoftphoneClientConfig.WriteConfigToRegistry(new Dictionary<string, string>
				{
					{ ATTSoftphoneClientConfig.RingtoneInternal, SelectedRingToneInternal },
					{ ATTSoftphoneClientConfig.RingtoneExternal, SelectedRingToneExternal },
					{ ATTSoftphoneClientConfig.RingDevices, SelectedRingDevice == null || SelectedRingDevice == SelectedRingDeviceOff ? "" : SelectedRingDevice.RenderName },
					{ ATTSoftphoneClientConfig.MicrophoneVolume, MicrophoneVolume.ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{ ATTSoftphoneClientConfig.SpeakerVolume, SpeakerVolume.ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{ ATTSoftphoneClientConfig.RingVolume, RingVolume.ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{ ATTSoftphoneClientConfig.SignalVolume, SignalVolume.ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{ ATTSoftphoneClientConfig.EnableHIDPhone, EnableHIDPhone.ToString() },
					{ ATTSoftphoneClientConfig.HIDPhoneFlags, ((int)HIDPhoneFlags).ToString() },
				});
			}
			m_startValues = AllProperties.ToDictionary(p => p, p => p.Info.GetValue(this));
			IsDirty = false;
		}

		/// <summary>
		/// Puts the start values back.
		/// </summary>
		public void Cancel()
		{
			// If nothing changed since Start or Save, there is nothing to restore.
			if (!IsStarted || !IsDirty)
				return;
			// SetValue runs the public setters, so each restored value goes through Apply and is
			// sent to the client again. That sets IsDirty, which is why it is cleared afterwards.
			foreach (var entry in m_startValues)
				entry.Key.Info.SetValue(this, entry.Value);
			IsDirty = false;
		}

		/// <summary>
		/// Takes the values of another (saved) model, e.g. the settings dialog's.
		/// </summary>
		public void AttachRemoteConfig(ATTSoftphoneClientConfigModel a_remoteConfig)
		{
			if (a_remoteConfig == null || !IsStarted)
				return;
			// The device properties are left out because their values are objects from the other
			// model's lists. They are matched by key or RenderName into this model's own lists
			// below. The copied values go through the setters, so they reach the client and mark
			// this model dirty.
			foreach (var property in AllProperties.Where(p => p != SelectedDeviceProperty && p != SelectedCustomCaptureDeviceProperty && p != SelectedCustomRenderDeviceProperty && p != SelectedRingDeviceProperty))
				property.Info.SetValue(this, property.Info.GetValue(a_remoteConfig));
			var device = a_remoteConfig.SelectedDevice;
			// If there is no matching key, the current selection is kept.
			SelectedDevice = m_devices.FirstOrDefault(d => device != null && d.KeyEquals(device)) ?? SelectedDevice;
			var ringDevice = a_remoteConfig.SelectedRingDevice;
			// If there is no matching RenderName, the ring device falls back to Off rather than
			// keeping the current one.
			SelectedRingDevice = m_ringDevices.FirstOrDefault(d => ringDevice != null && d.RenderName == ringDevice.RenderName) ?? SelectedRingDeviceOff;
		}

		public bool CanPlayRingTone(ATPropertyInfo a_volumeProperty)
		{
			return IsStarted && a_volumeProperty != null && SelectedDevice != null;
		}

		public bool CanPlayRingTone(string a_ringtone)
		{
			return IsStarted && !string.IsNullOrEmpty(a_ringtone) && Softphone.RingTones != null && Softphone.RingTones.Contains(a_ringtone);
		}

		/// <summary>
		/// Plays the selected ringtone at the (changing) volume of the given property.
		/// </summary>
		public IDisposable PlayRingTone(ATPropertyInfo a_volumeProperty)
		{
			// The delegate casts the property's value to float each time the client calls it, so
			// only the volume properties work here; any other property fails when the delegate
			// runs. When playback is not allowed, the result is null.
			return CanPlayRingTone(a_volumeProperty) ? Softphone.PlayRingTone(() => (float)a_volumeProperty.Info.GetValue(this), SelectedRingToneInternal) : null;
		}

		public IDisposable PlayRingTone(string a_ringtone)
		{
			// This overload always plays at RingVolume, whatever property is being edited.
			return CanPlayRingTone(a_ringtone) ? Softphone.PlayRingTone(() => RingVolume, a_ringtone) : null;
		}

		public void Dispose()
		{
			// After this, the device getters read the client again and Apply no longer pushes to
			// it. The client itself is not disposed.
			IsStarted = false;
			Devices.SafeDispose();
			RingDevices.SafeDispose();
		}

		private void Apply<T>(T a_value, ATPropertyInfo a_property, Action<T> a_apply)
		{
			// If AutoSet returns false, or the model is not started, the client is not touched and
			// IsDirty stays as it is. Before Start, a set value is only stored.
			if (!AutoSet(a_value, a_property) || !IsStarted)
				return;
			IsDirty = true;
			try
			{
				// If the client rejects the value, the new value stays stored in the model. The
				// error is logged and raised as OnErrorMessage.
				a_apply(a_value);
			}
			catch (Exception ex)
			{
				m_log?.ERROR(ex);
				OnErrorMessage?.Invoke(this, new ATEventArg<string>(ex.Message));
			}
		}

		/// <summary>
		/// These descriptors are the snapshot keys and give reflective access to the properties
		/// through Info.
		/// </summary>
		public static readonly ATPropertyInfo SelectedDeviceProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.SelectedDevice);
		public static readonly ATPropertyInfo SelectedCustomCaptureDeviceProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.SelectedCustomCaptureDevice);
		public static readonly ATPropertyInfo SelectedCustomRenderDeviceProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.SelectedCustomRenderDevice);
		public static readonly ATPropertyInfo SelectedRingDeviceProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.SelectedRingDevice);
		public static readonly ATPropertyInfo SelectedRingToneInternalProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.SelectedRingToneInternal);
		public static readonly ATPropertyInfo SelectedRingToneExternalProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.SelectedRingToneExternal);
		public static readonly ATPropertyInfo MicrophoneVolumeProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.MicrophoneVolume);
		public static readonly ATPropertyInfo SpeakerVolumeProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.SpeakerVolume);
		public static readonly ATPropertyInfo RingVolumeProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.RingVolume);
		public static readonly ATPropertyInfo SignalVolumeProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.SignalVolume);
		public static readonly ATPropertyInfo EnableHIDPhoneProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.EnableHIDPhone);
		public static readonly ATPropertyInfo HIDPhoneFlagsProperty = ATPropertyInfo.Create<ATTSoftphoneClientConfigModel>(c => c.HIDPhoneFlags);

		/// <summary>
		/// Static initializers run in textual order, so this array must stay below the descriptors,
		/// or it would be filled with nulls. A property missing from this list is not snapshotted,
		/// restored or copied by AttachRemoteConfig.
		/// </summary>
		private static readonly ATPropertyInfo[] AllProperties =
		{
			SelectedDeviceProperty, SelectedCustomCaptureDeviceProperty, SelectedCustomRenderDeviceProperty, SelectedRingDeviceProperty,
			SelectedRingToneInternalProperty, SelectedRingToneExternalProperty, MicrophoneVolumeProperty, SpeakerVolumeProperty,
			RingVolumeProperty, SignalVolumeProperty, EnableHIDPhoneProperty, HIDPhoneFlagsProperty,
		};
	}
}
