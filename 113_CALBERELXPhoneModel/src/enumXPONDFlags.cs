namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Bits of the template setting "Telephony.AgentONDFlags" (agent calls on any device). Dial
    /// (1) and DelayRinging (0x10) are the bits the dial device code tests; the other
    /// values are not named in the sources and take the free bits.
    /// </summary>
    [System.Flags]
    internal enum enumXPONDFlags
    {
        XPONDF_DIAL = 0x01,
        XPONDF_NOPOPUP = 0x02,
        XPONDF_HIDE = 0x04,
        XPONDF_DIALPOPUP = 0x08,
        XPONDF_DELAYRINGING = 0x10,
        XPONDF_WILLJOURNAL = 0x20,
    }
}
