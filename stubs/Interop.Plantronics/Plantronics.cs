// Stand-in for the Plantronics Hub/Spokes COM interop (Interop.Plantronics.dll, device runtime, not served): the
// members that 139's HIDPhonePlantronics calls. No headset runtime is reached. The attached headset is
// COMSessionManager.ActiveDevice (null: none). The call commands the program sends are recorded in the session's
// COMCallCommand.Sent, the mute it sets is kept in the device listener. A test raises the runtime's events through
// COMSessionManager.LastSession, COMSessionManager.RaiseDeviceStateChanged and COMDeviceListener.RaiseHeadsetButtonPressed.
using System;
using System.Collections.Generic;

namespace Interop.Plantronics
{
    public enum CallState
    {
        CallState_AcceptCall,
        CallState_TerminateCall,
        CallState_HoldCall,
        CallState_Resumecall,
        CallState_RejectCall,
    }

    public enum CallAudioRoute
    {
        AudioRoute_ToHeadset,
    }

    public enum CallRingTone
    {
        RingTone_Unknown,
    }

    public enum COMDeviceEventType
    {
        DeviceEventType_HeadsetButtonPressed,
    }

    public enum DeviceHeadsetButton
    {
        HeadsetButton_Mute,
    }

    public delegate void PlantronicsSessionManagerEvents_onDeviceStateChanged_Delegate(COMStateDeviceEventArgs deviceEventArgs);
    public delegate void PlantronicsSessionEvents_onCallStateChanged_Delegate(COMCallEventArgs callEventArgs);
    public delegate void PlantronicsDeviceListenerEvents_onHeadsetStateChanged_Delegate(COMDeviceListenerEventArgs args);
    public delegate void PlantronicsDeviceListenerEvents_onHeadsetButtonPressed_Delegate(COMDeviceListenerEventArgs args);

    public class COMCall
    {
        public int Id { get; set; }
    }

    public class COMContact
    {
    }

    public class COMStateDeviceEventArgs
    {
    }

    public class COMCallEventArgs
    {
        public COMCall call { get; set; }
        public CallState CallState { get; set; }
        public string CallSource { get; set; }
    }

    public class COMDeviceListenerEventArgs
    {
        public COMDeviceEventType DeviceEventType { get; set; }
        public DeviceHeadsetButton HeadsetButton { get; set; }
    }

    public class COMCallManagerState
    {
        public COMCall[] Calls { get; } = new COMCall[0];
    }

    public class COMSessionManager
    {
        /// <summary>
        /// The attached headset; null when none is attached.
        /// </summary>
        public static COMDevice ActiveDevice { get; set; }

        /// <summary>
        /// The session created last.
        /// </summary>
        public static COMSession LastSession { get; private set; }

        public event PlantronicsSessionManagerEvents_onDeviceStateChanged_Delegate onDeviceStateChanged_event;

        public COMCallManagerState CallManagerState { get; } = new COMCallManagerState();

        public COMSession CreateSession() => LastSession = new COMSession();

        public void Unregister(COMSession session)
        {
        }

        public void RaiseDeviceStateChanged(COMStateDeviceEventArgs args) => onDeviceStateChanged_event?.Invoke(args);
    }

    public class COMSession
    {
        public event PlantronicsSessionEvents_onCallStateChanged_Delegate onCallStateChanged_event;

        public COMCallCommand CallCommand { get; } = new COMCallCommand();

        public COMDevice GetActiveDevice() => COMSessionManager.ActiveDevice;

        /// <summary>
        /// Hands out the session's call command object.
        /// </summary>
        public void get_Device<T>(out T device) where T : class => device = CallCommand as T;

        public void RaiseCallStateChanged(COMCallEventArgs args) => onCallStateChanged_event?.Invoke(args);
    }

    public class COMDevice
    {
        public ushort ProductId { get; set; }

        public COMDeviceListener Listener { get; } = new COMDeviceListener();

        public void Connect()
        {
        }

        public void get_Listener(out COMDeviceListener listener) => listener = Listener;
    }

    public class COMDeviceListener
    {
        public bool mute { get; set; }

        public event PlantronicsDeviceListenerEvents_onHeadsetStateChanged_Delegate onHeadsetStateChanged_event;
        public event PlantronicsDeviceListenerEvents_onHeadsetButtonPressed_Delegate onHeadsetButtonPressed_event;

        public void RaiseHeadsetButtonPressed(COMDeviceListenerEventArgs args) => onHeadsetButtonPressed_event?.Invoke(args);
    }

    /// <summary>
    /// Records each command with the call it was given for.
    /// </summary>
    public class COMCallCommand
    {
        public List<(string Command, COMCall Call)> Sent { get; } = new List<(string, COMCall)>();

        public void IncomingCall(COMCall call, COMContact contact, CallRingTone ringTone, CallAudioRoute audioRoute) => Sent.Add((nameof(IncomingCall), call));
        public void OutgoingCall(COMCall call, COMContact contact, CallAudioRoute audioRoute) => Sent.Add((nameof(OutgoingCall), call));
        public void InsertCall(COMCall call, COMContact contact) => Sent.Add((nameof(InsertCall), call));
        public void AnsweredCall(COMCall call) => Sent.Add((nameof(AnsweredCall), call));
        public void HoldCall(COMCall call) => Sent.Add((nameof(HoldCall), call));
        public void ResumeCall(COMCall call) => Sent.Add((nameof(ResumeCall), call));
        public void TerminateCall(COMCall call) => Sent.Add((nameof(TerminateCall), call));
    }
}
