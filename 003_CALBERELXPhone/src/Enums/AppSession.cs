/*
 * Byte-backed session kinds; Unknown is 0, which an unassigned field holds by default.
 */
using CALBEREL.XPhone.Interfaces;
using System;

namespace CALBEREL.XPhone.Enums;

public enum AppSession : byte
{
    Unknown,

    Local,
    Console,
    RemoteDesktop0,
    RemoteDesktop1,
    RemoteDesktopSpecial,
}
