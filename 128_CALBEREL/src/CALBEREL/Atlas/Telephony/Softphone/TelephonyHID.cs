using System;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    // Don't rename this class! It will be used by reflection. Therefore rename is no save operation.
    public interface IHIDPhoneFactory
    {
        /// <summary>
        /// Create instance of an IHIDPhone implementation and return it as an 'object'.
        /// </summary>
        /// <param name="a_vid">Expected USB VendorID of HID device</param>
        /// <param name="a_pid">Expected USB ProductID of HID device</param>
        /// <param name="a_devicePath">HID backend dependent user readable designation of device e.g. DeviceInterfacePath of HID, INST33\&amp;MI_03\&amp;3\&amp;d5ef568\&amp;0\&amp;0004 </param>
        /// <param name="a_productName">Name of device as reported by device itself or OS</param>
        /// <returns>Instance of 'IHIDPhone' implementation instantiated as 'object'</returns>
        object CreateHIDPhone(ushort a_vid, ushort a_pid, string a_devicePath, string a_productName);
    }

    // Don't rename this interface! It will be used by reflection. Therefore rename is no save operation.
    public interface IHIDPhoneExternal
    {
        /// <summary>
        /// Version of IHIDPhoneExternal. Update this value for each interface change.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// Be ready to communicate accordingly to provided HID VID, PID and DevicePath
        /// </summary>
        /// <param name="a_raiseInputReport">Action to be called when input report was received</param>
        /// <param name="a_raiseClosed">Action to be called when connection to HID device is closed</param>
        /// <param name="a_raiseLogMessage">Action to be called when log entry should be sent</param>
        /// <returns>
        /// <para>true: successful</para>
        /// <para>false: unexpected Version, VendorID or ProductID; unexpected HIDButtonLampsUsage returned by compatible device</para>
        /// </returns>
        bool Open(Action<ValueTuple<uint?, ulong[]>> a_raiseInputReport, Action a_raiseClosed, Action<ValueTuple<uint, Func<string>, string, string, int>> a_raiseLogMessage);

        /// <summary>
        /// <para>Close connection to HID device.</para>
        /// <para>==> This method must ensure that no outstanding BeginWrite-operation should block.<br/>
        /// ==> Open method must be invoked to enable communication again.</para>
        /// </summary>
        void Close();

        /// <summary>
        /// Send output report to keep button lamps and the calls state of the phone in sync with ATCL.
        /// </summary>
        /// <param name="a_hidButtonLamps">When setting lamps accordingly to TAPI Lamp status, please combine any state for call #1, then for call #2, then for call #3, ...</param>
        /// <param name="a_hidButtonLampsMask">If provided (not null), then this mask is used to mask assignments in a_hidButtonLamps.</param>
        /// <param name="a_calls">Mandatory parameter with the call states accordingly to TAPI call constants, that are best fitting to the requirements of the device. For all calls, +TAPI.GetDeviceCaps(CapsType.LINEDEVCAPS, CapsChoice.ADDRESSCAPS).MaxNumOnlineCalls calls should be passed.
        /// </param>
        void RaiseOutputReport(uint? a_hidButtonLamps = null, uint? a_hidButtonLampsMask = null, ValueTuple<Guid, uint>[] a_calls = null);

        string Trace();
    }

    /// <summary>
    /// Possible input to command list for buttons (bit field count: 32+<br/>
    /// This flag list covers command list for buttons / call commands and one bit for line commands.
    /// These commands are related to calls on the line or to to the line itself.
    /// </summary>
    [Flags]
    public enum HidButtonCommand : ulong // flags
    {
        // # Mask Call Commands
        Empty = 0, // no command

        /// <summary>
        /// Each command is a single bit, so several commands can be combined in one value and
        /// tested with the masks below.
        /// </summary>
        PickupSignalling = 1 << 0, // Pickup signalling:
        PickupCampedOn = 1 << 1,   // Pickup a camped on call 
        DropDialing = 1 << 2,      // Drop a connection (dialling) 
        DropConnected = 1 << 3,    // Drop a connection (connected)
        Hold = 1 << 4,             // Hold a call
        Unhold = 1 << 5,           // Unhold a call;
        Reject = 1 << 6,           // Reject a call; same as dropping when signalling for primary line, but call was not accepted at start; 

        // ==> three commands below are subsets of the four items above; they can be calculated as "logical and" of the items found above
        DropAndPickupSignallingCampedOn = 1 << 7, // Drop and Pickup: signalling, camped on: if busy, then; if drop signalling + pickup camped on; no call => no action
        DropWhenCampedOn = 1 << 8,                // Drop when camped on => state must be signalling or camped on
        PickupSignallingCampedOn = 1 << 9,        // Pickup signalling or camped on, when possible or no call

        // ==> This command can be calculated as "logical and" of the four core commands found above
        SwapHold = 1 << 10, // Make active call on hold and return held call to active state (Unhold); Hold and Unhold should usually not be sent to the phone. Instead SwapHold should be sent.

        /// <summary>
        /// 0x000fffff is 2^20 - 1, bits 0 to 19, so bits 11 to 19 are still free for call commands.
        /// Anything from 1 &lt;&lt; 20 upward falls outside this mask.
        /// </summary>
        Mask_CallCommands = 0x000ffffful, // mask: 0000 0000 0000 1111 1111 1111 1111 1111

        // # Mask Line Commands / here follows start with 2^20
        Mute = 1 << 20,   // Mute the output signal
        Unmute = 1 << 21, // Unmute the output signal
        MuteOn = 1 << 22,  // Mute state of the device: on (absolute, not a toggle)
        MuteOff = 1 << 23, // Mute state of the device: off (absolute, not a toggle)

        /// <summary>
        /// Bits 20 to 27. Mute is 0x00100000 and Unmute 0x00200000, both inside. Bits 28 to 31
        /// belong to neither mask.
        /// </summary>
        Mask_LineCommands = 0x0ff00000ul, // mask: 0000 1111 1111 0000 0000 0000 0000 0000
        /// <summary>
        /// Only the low 32 bits of the ulong; bits 32 to 63 are outside every mask defined here.
        /// </summary>
        Mask_All = 4294967295 // mask: 1111 1111 1111 1111 1111 1111 1111 1111
    }

    /// <summary>
    /// Internal lamps of device
    /// </summary>
    [Flags]
    public enum HidButtonLamp : uint
    {
        // ## Ordering is essential here; because array index is numeric equal this Flag value

        Empty = 0x0000,  // 0000 0000 0000 0000
        /// <summary>
        /// Each lamp is one bit, so one uint can set several, e.g. OffHook | Connected is 0x0005.
        /// </summary>
        OffHook = 0x0001,  // 0000 0000 0000 0001
        Ringing = 0x0002,  // 0000 0000 0000 0010
        Connected = 0x0004,  // 0000 0000 0000 0100
        Hold = 0x0008,  // 0000 0000 0000 1000
        Mute = 0x0010,  // 0000 0000 0001 0000
    }

    /// <summary>
    /// Hook Switch states
    /// </summary>
    [Flags]
    public enum HidButtonState : uint
    {
        Empty = 0x00000, // 00000000 000 0000 00000 0000 00000 000
        HookSwitch = 0x00001, // 00000000 000 0000 00000 0000 00000 001
        Flash = 0x00002, // 00000000 000 0000 00000 0000 00000 010
        /// <summary>
        /// Drop is a button number, not a bit: 3 equals HookSwitch | Flash. Mask with Mask_Button
        /// and compare with ==; never test button values with HasFlag.
        /// </summary>
        Drop = 0x00003, // 00000000 000 0000 00000 0000 00000 011
        Mute = 0x00004, // 00000000 000 0000 00000 0000 00000 100
        Mask_Button = 0x0ffff,
        /// <summary>
        /// Bits 16 to 19 (Mask_State) carry the state apart from the button number, e.g. HookSwitch
        /// with On is 0x20001.
        /// </summary>
        Off = 0x10000, // 00000000 000 0000 00001 0000 00000 000
        On = 0x20000, // 00000000 000 0000 00010 0000 00000 000
        Toggle = 0x40000, // 00000000 000 0000 00100 0000 00000 000
        Mask_State = 0xf0000,
    }

    public enum HidLogType : uint
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Not a flags enum: members count up from 0, so Failed is 11. Inserting a member shifts the
    /// number of every later one.
    /// </summary>
    public enum HidCallState : uint
    {
        // idle state
        Idle = 0, // Call is idle.
                  // Call progress states.
        Dialtone,                  // Call is receiving dial tone to collect dialed digits.
        Dialing,                   // Call is dialing.
        Signalling,                // Call is signaling.
        SignallingCampedOn,        // Call is signaling and calling party is camped onto this call.
        Connected,                 // Call has been established and two parties are on the call.
        Hold,                      // Call is on hold.
        Busy,                      // Remote party is busy.
                                   // Conference call states.
        ConferenceConnected,       // Call is connected and is part of a conference call.
        ConferenceHold,            // Conference call is on hold.
                                   // For non conference callers.
        ConferenceMember,          // Call is conference member.
                                   // General states.
        Failed                    // Call has failed.
    }
}

namespace SimpleHID.Report
{
    /// <summary>
    /// Usage pages and usage IDs as defined by the HID Usage Tables; a changed value addresses a
    /// different control.
    /// </summary>
    public static class UsageTable
    {
        public static class LEDs
        {
            public const ushort UsagePage = 0x0008;

            public static class Usage
            {
                public const ushort Mute = 0x0009; // Mute LED
                public const ushort OffHook = 0x0017; // Off Hook LED
                public const ushort Ring = 0x0018; // Ring LED
                public const ushort Hold = 0x0020; // Hold LED
                public const ushort Speaker = 0x001E; // Speaker LED
                public const ushort Microphone = 0x0021; // Microphone LED
                public const ushort OnLine = 0x002A; // OnLine LED
            }
        }

        public static class Button
        {
            public const ushort UsagePage = 0x0009;

            public static class Usage
            {
                /// <summary>
                /// Usage 0 on the Button page means no button is pressed.
                /// </summary>
                public const ushort NoButtonPressed = 0x0000; // No Buttonm pressed
            }
        }

        public static class Telephony
        {
            public const ushort UsagePage = 0x000B;

            public static class Usage
            {
                public const ushort Headset = 0x0005; // headset
                /// <summary>
                /// Numbers repeat across pages, e.g. Line here and LEDs OnLine are both 0x002A, so
                /// a usage must always be matched together with its usage page.
                /// </summary>
                public const ushort HookSwitch = 0x0020; // 1-bit output or 1-bit input 
                public const ushort Flash = 0x0021; // 1-bit input 
                public const ushort PhoneMute = 0x002F; // phone mute	toggle	on = mute microphone,
                public const ushort SpeakerPhone = 0x002B; // 1-bit output or 1-bit input 
                public const ushort Ringer = 0x009E; // alert, simple AC signal
                public const ushort Drop = 0x0026; // 1-bit input 
                public const ushort Redial = 0x0024; // 1-bit input 
                public const ushort LineBusyTone = 0x0097; // 1-bit output 
                public const ushort Line = 0x002A; // 1-bit input 
                public const ushort SpeedDial = 0x0050; // 1-bit input 
            }
        }
    }
}
