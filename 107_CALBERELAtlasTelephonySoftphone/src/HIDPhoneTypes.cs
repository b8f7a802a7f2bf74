/*
 * Shared vocabulary for talking to an external HID phone component: flag enums pack button
 * commands, button states and lamp bits into integers, while plain enums number call states and
 * log levels. Open hands the component three callbacks, through which it reports button input (an
 * optional button index plus command words), its closing and log messages. RaiseOutputReport sends
 * lamps and call states back as raw unsigned integers. The factory's result is typed as object.
 */
namespace CALBEREL.Atlas.Telephony.Softphone
{
    #region HIDPhone types

    [System.Flags]
    public enum HidButtonCommand : ulong {
        Empty                               = 0x0_00000000,
        PickupSignalling                    = 0x0_00000001,
        PickupCampedOn                      = 0x0_00000002,
        DropDialing                         = 0x0_00000004,
        DropConnected                       = 0x0_00000008,
        Hold                                = 0x0_00000010,
        Unhold                              = 0x0_00000020,
        Reject                              = 0x0_00000040,
        DropAndPickupSignallingCampedOn     = 0x0_00000080,
        DropWhenCampedOn                    = 0x0_00000100,
        PickupSignallingCampedOn            = 0x0_00000200,
        SwapHold                            = 0x0_00000400,

        /// <summary>
        /// Call commands sit in the low 20 bits and line commands in bits 20-27, so Hold|Mute =
        /// 0x00100010 masks to 0x10 here and 0x00100000 under Mask_LineCommands.
        /// </summary>
        Mask_CallCommands                   = 0x0_000FFFFF,
        Mute                                = 0x0_00100000,
        Unmute                              = 0x0_00200000,

        Mask_LineCommands                   = 0x0_0FF00000,
        Mask_All                            = 0x0_FFFFFFFF
    }

    [System.Flags]
    public enum HidButtonState : uint {
        Empty                               = 0x0_00000000,
        HookSwitch                          = 0x0_00000001,
        Flash                               = 0x0_00000002,
        Drop                                = 0x0_00000003,
        Mute                                = 0x0_00000004,
        /// <summary>
        /// The low 16 bits hold a button code and bits 16-19 hold Off, On or Toggle, e.g. Mute|On =
        /// 0x00020004.
        /// </summary>
        Mask_Button                         = 0x0_0000FFFF,

        Off                                 = 0x0_00010000,
        On                                  = 0x0_00020000,
        Toggle                              = 0x0_00040000,
        Mask_State                          = 0x0_000F0000
    }

    [System.Flags]
    public enum HidButtonLamp : uint {
        Empty       = 0,
        /// <summary>
        /// One bit per lamp, matching the a_hidButtonLamps and a_hidButtonLampsMask words of
        /// RaiseOutputReport.
        /// </summary>
        OffHook     = 0b00000001,
        Ringing     = 0b00000010,
        Connected   = 0b00000100,
        Hold        = 0b00001000,
        Mute        = 0b00010000
    }

    /// <summary>
    /// Sequential values rather than flags, carried as the uint callState of each call paired with
    /// its Guid.
    /// </summary>
    public enum HidCallState : uint {
        Idle                    = 0,
        Dialtone                = 1,
        Dialing                 = 2,
        Signalling              = 3,
        SignallingCampedOn      = 4,
        Connected               = 5,
        Hold                    = 6,
        Busy                    = 7,
        ConferenceConnected     = 8,
        ConferenceHold          = 9,
        ConferenceMember        = 10,
        Failed                  = 11
    }

    public enum HidLogType : uint {
        Info,
        Warning,
        Error
    }
    #endregion

    #region External Interfaces

    public interface IHIDPhoneExternal {
        int Version { get; }
        
        /// <summary>
        /// The log message is a Func&lt;string&gt;, so its text is built only if the callback
        /// invokes it.
        /// </summary>
        bool Open(System.Action<(uint? hidButtonIndex, ulong[] hidButtonCommands)> a_raiseInputReport, 
                  System.Action a_raiseClosed, 
                  System.Action<(uint level, System.Func<string> message, string fileName, string func, int line)> a_raiseLogMessage); 
        void Close();
        
        /// <summary>
        /// Every argument defaults to null.
        /// </summary>
        void RaiseOutputReport(uint? a_hidButtonLamps = null, uint? a_hidButtonLampsMask = null, (System.Guid callGuid, uint callState)[] a_calls = null);
        string Trace();
    }
    public interface IHIDPhoneFactory {
        object CreateHIDPhone(ushort a_vid, ushort a_pid, string a_devicePath, string a_productName);
    }
    #endregion
}
