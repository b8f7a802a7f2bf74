/*
 * Deactivated is 0, so an unassigned BusylightUsage field reads as Deactivated.
 */
using System;

namespace CALBEREL.XPhone.Enums;

[Flags]
public enum BusylightUsage : byte
{
    Deactivated,

    PhoneAndPresence,

    Phone
}
