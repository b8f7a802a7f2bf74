using System;
using System.CodeDom.Compiler;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    /// <summary>
    /// Flags: Empty: no flags; <br/>
    /// <see cref="AutoUpdateStateOffHook" />: add this flag to enforce an state update to
    /// make line and press of line button compliant to OFFHOOK state. <br/>
    /// <see cref="EnableToggleButton_0_to_1" />: add this flag to map HID sequence 0-to-1 to
    /// ATCL <see cref="HidButtonState.Toggle"/> command.<br/>
    /// <see cref="EnableToggleButton_1_to_0" />: add this flag to map HID sequence 1-to-0 to
    /// ATCL <see cref="HidButtonState.Toggle"/> command.<br/>
    /// <see cref="KeepOffHookWithCampedOn" />: add this flag to keep hook switch off-hook when call is camped on.
    /// <see cref="DropWhenCampedOn_LockCampedOnCall" />: add this flag to keep hook switch off-hook when user
    /// has dropped the camped on call. Thus, the user has an off-hook and can initiate a new call.
    /// The flag <see cref="DropWhenCampedOn_LockCampedOnCall"/> does have influence to
    /// <see cref="DropWhenCampedOn_EnableWithHookSwitchOn" /> as without <see cref="KeepOffHookWithCampedOn"/>; use in combination
    /// with <see cref="KeepOffHookWithCampedOn"/> to keep hook switch off-hook.<br/>
    /// <see cref="DropWhenCampedOn_EnableWithHookSwitchOn" />: add this flag to enable a repeated drop
    /// of the camped on call when hook switch is already in on-hook state. It does have no influence to
    /// <see cref="DropWhenCampedOn_LockCampedOnCall"/>; use in combination with <see cref="DropWhenCampedOn_LockCampedOnCall"/>
    /// to keep hook switch off-hook; or use any other combination for alternative results.
    /// Android USBPhone callmanagers hook switch off is supposed to match always the above statements. Future has to
    /// show if all flags that are explained above will make sense.<br/>
    /// <see cref="EnableTeamsFake" />: add this flag to launch a fake <see cref="TeamsFakeLauncher"/>
    /// for those users who use the Teams client instead of the Telops client.
    /// </summary>
    [Flags]
    internal enum ConfigFlags : int
    {
        /// <summary>
        /// Each flag is one bit, so flags combine by OR, e.g. KeepOffHookWithCampedOn |
        /// DropWhenCampedOn_LockCampedOnCall is 0x18, the pair named above for keeping the hook
        /// switch off-hook.
        /// </summary>
        Empty = 0x00,
        AutoUpdateStateOffHook = 0x01,
        /// <summary>
        /// Setting both toggle flags (0x06) maps both edges, 0-to-1 and 1-to-0, to Toggle.
        /// </summary>
        EnableToggleButton_0_to_1 = 0x02,
        EnableToggleButton_1_to_0 = 0x04,
        KeepOffHookWithCampedOn = 0x08,
        DropWhenCampedOn_LockCampedOnCall = 0x10,
        DropWhenCampedOn_EnableWithHookSwitchOn = 0x20,
        EnableTeamsFake = 0x40,
        EnableExternalPhone = 0x80
    }
}
