using System;
using System.ComponentModel;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Consolidated audio and telephony device. Used to show the user a list with devices, 
    /// new telephony devices are indicated to the user by a separate header row with the telephony device number, 
    /// the audio devices are indicated within this header.
    /// Example to indicate a new telephony device:
    /// Device 1 --> new device indicated with header row
    ///   Speakers Dev1
    ///   Mic Dev1
    /// Device 2 --> change of device indicated with header row
    ///   Speakers Dev2
    ///   Mic Dev2
    /// Device 1 --> no new header because of the previously used device
    ///   Speakers Dev1
    ///   Mic Dev1
    /// </summary>
    public class ConsolidatedDevice : ATPropertyChangedBase, IEquatable<ConsolidatedDevice>
    {
        public ConsolidatedDevice(IXPDevice a_telephonydevice)
            : this(a_telephonydevice, null, null)
        { }

        public ConsolidatedDevice(IXPDevice a_telephonydevice, ATTAudioDeviceConfig a_audiodevice, Func<System.Collections.Generic.IEnumerable<ATTAudioDeviceInfo>> a_getaudiodevices = null, bool a_isheaderrow = false, bool a_isVisibleInDeviceSelector = true)
        {
            // Captures the synchronization context of the constructing thread. On a thread without
            // one, null is passed.
            m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current);

            // Only the telephony device is required. A null audio device means a plain row with no
            // custom mic or speaker.
            TelephonyDevice = a_telephonydevice ?? throw new ArgumentNullException(nameof(a_telephonydevice));
            AudioDevice = a_audiodevice;
            IsHeaderRow = a_isheaderrow;
            IsVisibleInDeviceSelector = a_isVisibleInDeviceSelector;            
            m_getaudiodevices = a_getaudiodevices;

            Initalize();
        }

        public override string ToString() => $"ConsolidatedDevice: {TelephonyDevice} {AudioDevice},  Header row: {IsHeaderRow}";

        [ATSupportPropertyChanged]
        public bool IsHeaderRow
        {
            get =>  AutoGet(false);
            private set => AutoSet(value);
        }

        [ATSupportPropertyChanged]
        public bool IsVisibleInDeviceSelector
        {
            get => AutoGet(false);
            set => AutoSet(value);
        }

        public IXPDevice TelephonyDevice { get; }

        public ATTAudioDeviceConfig AudioDevice { get; }

        /// <summary>
        /// Custom selected microphone device, in case it is different from the default selected device. 
        /// If <c>null</c>, then the default selected device should be used
        /// </summary>
        [ATSupportPropertyChanged]
        public ATTAudioDeviceInfo CustomMicDevice
        {
            get => AutoGet<ATTAudioDeviceInfo>((ATTAudioDeviceInfo)null);
            private set => AutoSet(value);
        }

        /// <summary>
        /// Custom selected speaker device, in case it is different from the default selected device. 
        /// If <c>null</c>, then the default selected device should be used
        /// </summary>
        [ATSupportPropertyChanged]
        public ATTAudioDeviceInfo CustomSpeakerDevice
        {
            get => AutoGet<ATTAudioDeviceInfo>((ATTAudioDeviceInfo)null);
            private set => AutoSet(value);
        }

        #region private members

        private readonly ATPropertyObserver m_observer;
        private readonly Func<System.Collections.Generic.IEnumerable<ATTAudioDeviceInfo>> m_getaudiodevices;

        /// <summary>
        /// Only custom audio configs are observed and resolved. For a null or non-custom config,
        /// CustomMicDevice and CustomSpeakerDevice stay null, so the defaults apply.
        /// </summary>
        private void Initalize()
        {
            if (AudioDevice == null || !AudioDevice.IsCustom)
                return;

            // A custom config cannot be resolved without the device enumerator, so constructing
            // with one but no enumerator throws here.
            if (m_getaudiodevices == null)
            {
                throw new ArgumentNullException(nameof(m_getaudiodevices));
            }

            m_observer.RegisterHandler(ATTAudioDeviceConfig.CaptureIDProperty, (Action<ATTAudioDeviceConfig, PropertyChangedEventArgs>)DeviceConfig_CaptureIDChanged);
            m_observer.RegisterHandler(ATTAudioDeviceConfig.RenderIDProperty, (Action<ATTAudioDeviceConfig, PropertyChangedEventArgs>)DeviceConfig_RenderIDChanged);

            // Observation starts before the initial lookup below, so a capture or render ID change
            // made in between is not lost.
            m_observer.AddSource(AudioDevice, ATPropertyObserver.SourceReference.Weak);

            // The enumerator is called once per lookup, so the device list is fetched twice here.
            CustomMicDevice = AudioDevice.FindCaptureDevice(m_getaudiodevices());
            CustomSpeakerDevice = AudioDevice.FindRenderDevice(m_getaudiodevices());
        }

        /// <summary>
        /// The handler ignores its arguments and re-reads AudioDevice, which is the only observed
        /// source.
        /// </summary>
        private void DeviceConfig_CaptureIDChanged(ATTAudioDeviceConfig a_audioDeviceConfig, PropertyChangedEventArgs a_args)
        {
            CustomMicDevice = AudioDevice.FindCaptureDevice(m_getaudiodevices());
        }

        private void DeviceConfig_RenderIDChanged(ATTAudioDeviceConfig a_audioDeviceConfig, PropertyChangedEventArgs a_args)
        {
            CustomSpeakerDevice = AudioDevice.FindRenderDevice(m_getaudiodevices());
        }
        #endregion

        #region IEquatable implementation
        /// <summary>
        /// Equality covers the telephony device, the audio device and the header flag only.
        /// Visibility and the resolved custom devices are ignored, so a header row never equals a
        /// device row for the same devices.
        /// </summary>
        public bool Equals(ConsolidatedDevice a_other)
        {
            if (a_other == null)
                return false;

            if (ReferenceEquals(this, a_other))
                return true;

            return Equals(TelephonyDevice, a_other.TelephonyDevice) 
                && Equals(AudioDevice, a_other.AudioDevice) 
                && Equals(IsHeaderRow, a_other.IsHeaderRow);
        }

        public override bool Equals(object a_obj)
        {
            if (a_obj == null)
                return false;

            if (ReferenceEquals(this, a_obj))
                return true;

            // The exact type must match, so a derived instance never equals a base instance.
            if (a_obj.GetType() != GetType())
                return false;

            return Equals((ConsolidatedDevice)a_obj);
        }

        /// <summary>
        /// Hashes the same three fields as Equals. IsHeaderRow is set only in the constructor, so
        /// the hash is stable as long as the two devices' hashes are.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = TelephonyDevice?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (AudioDevice?.GetHashCode() ?? 0);
                return (hashCode * 397) ^ IsHeaderRow.GetHashCode();
            }
        }
        #endregion
    }
}
