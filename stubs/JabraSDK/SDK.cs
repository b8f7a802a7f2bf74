// Stand-in for the Jabra SDK (JabraSDK.dll, device library, not served): the members that 107's HIDPhoneJabra
// calls. No USB device is driven. The attached headsets are the Device objects in ServiceFactory.Devices (none
// by default); a device service reports its first scan as done as soon as a handler subscribes to it. A test
// raises device and button events through the service the program created (DeviceService.Current). Hook,
// ringer, hold and mute set by the program are kept in the Device's properties; the client id is kept, not checked.
using System;
using System.Collections.Generic;

namespace JabraSDK
{
    public enum ButtonId
    {
        OffHook,
        OnHook,
        Flash,
        Mute,
        PhoneMute,
        Ring,
        Silent,
        RedialLast,
        Search,
        RejectCall,
        SpecialButtonDown,
        SpecialButtonUp,
    }

    public enum ClientStateId
    {
        NotManaged,
        Managed,
    }

    public interface IDevice
    {
        int DeviceId { get; }
        ushort ProductId { get; }
        bool IsHookStateSupported { get; }
        bool IsOffHook { get; }
        bool IsRinging { get; }
        bool IsCallOnHoldSupported { get; }
        bool IsOnHold { get; }
        bool IsMicrophoneMuteSupported { get; }
        bool IsMicrophoneMuted { get; }
        void SetHookState(bool offHook);
        void SetRinger(bool ringing);
        void SetCallOnHold(bool onHold);
        void SetMicrophoneMuted(bool muted);
    }

    /// <summary>
    /// An attached headset, given as plain data.
    /// </summary>
    public class Device : IDevice
    {
        public int DeviceId { get; set; }
        public ushort ProductId { get; set; }
        public bool IsHookStateSupported { get; set; }
        public bool IsOffHook { get; set; }
        public bool IsRinging { get; set; }
        public bool IsCallOnHoldSupported { get; set; }
        public bool IsOnHold { get; set; }
        public bool IsMicrophoneMuteSupported { get; set; }
        public bool IsMicrophoneMuted { get; set; }

        public void SetHookState(bool offHook) => IsOffHook = offHook;
        public void SetRinger(bool ringing) => IsRinging = ringing;
        public void SetCallOnHold(bool onHold) => IsOnHold = onHold;
        public void SetMicrophoneMuted(bool muted) => IsMicrophoneMuted = muted;
    }

    public class DeviceAddedEventArgs : EventArgs
    {
        public DeviceAddedEventArgs(IDevice device) => Device = device;
        public IDevice Device { get; }
    }

    public class DeviceRemovedEventArgs : EventArgs
    {
        public DeviceRemovedEventArgs(IDevice device) => Device = device;
        public IDevice Device { get; }
    }

    public class RawButtonInputEventArgs : EventArgs
    {
        public RawButtonInputEventArgs(int deviceId) => DeviceId = deviceId;
        public int DeviceId { get; }
    }

    public class TranslatedButtonInputEventArgs : EventArgs
    {
        public TranslatedButtonInputEventArgs(int deviceId, ButtonId buttonId, bool? value)
        {
            DeviceId = deviceId;
            ButtonId = buttonId;
            Value = value;
        }

        public int DeviceId { get; }
        public ButtonId ButtonId { get; }
        public bool? Value { get; }
    }

    public interface IDeviceService : IDisposable
    {
        event EventHandler<DeviceAddedEventArgs> DeviceAdded;
        event EventHandler<DeviceRemovedEventArgs> DeviceRemoved;
        event EventHandler FirstScanDone;
        event EventHandler<RawButtonInputEventArgs> RawButtonInput;
        event EventHandler<TranslatedButtonInputEventArgs> TranslatedButtonInput;
        IEnumerable<IDevice> AvailableDevices { get; }
    }

    public interface IIntegrationService
    {
        ClientStateId ClientState { get; set; }
        void ConnectClient(Guid clientGuid, string clientName, Version version);
        void DisconnectClient(Guid clientGuid);
    }

    public interface IServiceFactory
    {
        bool DetectNonJabraDevice { get; set; }
        void SetClientId(string clientId);
        IDeviceService CreateDeviceService();
        IIntegrationService CreateIntegrationService();
    }

    public class ServiceFactory : IServiceFactory
    {
        /// <summary>
        /// The attached headsets.
        /// </summary>
        public static List<IDevice> Devices { get; } = new List<IDevice>();

        public string ClientId { get; private set; }
        public bool DetectNonJabraDevice { get; set; }

        public void SetClientId(string clientId) => ClientId = clientId;

        public IDeviceService CreateDeviceService() => DeviceService.Current = new DeviceService();

        public IIntegrationService CreateIntegrationService() => new IntegrationService();
    }

    public class DeviceService : IDeviceService
    {
        private EventHandler m_firstScanDone;

        /// <summary>
        /// The service created last.
        /// </summary>
        public static DeviceService Current { get; internal set; }

        public event EventHandler<DeviceAddedEventArgs> DeviceAdded;
        public event EventHandler<DeviceRemovedEventArgs> DeviceRemoved;
        public event EventHandler<RawButtonInputEventArgs> RawButtonInput;
        public event EventHandler<TranslatedButtonInputEventArgs> TranslatedButtonInput;

        /// <summary>
        /// There is nothing to scan, so a new subscriber is told at once that the first scan is done.
        /// </summary>
        public event EventHandler FirstScanDone
        {
            add
            {
                m_firstScanDone += value;
                value?.Invoke(this, EventArgs.Empty);
            }
            remove => m_firstScanDone -= value;
        }

        public IEnumerable<IDevice> AvailableDevices => ServiceFactory.Devices.ToArray();

        public bool IsDisposed { get; private set; }

        public void AddDevice(IDevice device)
        {
            ServiceFactory.Devices.Add(device);
            DeviceAdded?.Invoke(this, new DeviceAddedEventArgs(device));
        }

        public void RemoveDevice(IDevice device)
        {
            ServiceFactory.Devices.Remove(device);
            DeviceRemoved?.Invoke(this, new DeviceRemovedEventArgs(device));
        }

        public void RaiseRawButtonInput(RawButtonInputEventArgs e) => RawButtonInput?.Invoke(this, e);

        public void RaiseTranslatedButtonInput(TranslatedButtonInputEventArgs e) => TranslatedButtonInput?.Invoke(this, e);

        public void Dispose() => IsDisposed = true;
    }

    public class IntegrationService : IIntegrationService
    {
        public ClientStateId ClientState { get; set; }
        public Guid? ConnectedClient { get; private set; }

        public void ConnectClient(Guid clientGuid, string clientName, Version version) => ConnectedClient = clientGuid;

        public void DisconnectClient(Guid clientGuid) => ConnectedClient = null;
    }
}
