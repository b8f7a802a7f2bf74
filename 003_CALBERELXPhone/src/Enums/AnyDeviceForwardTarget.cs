using System;

namespace CALBEREL.XPhone.Enums;

/// <summary>
/// Aus is 0 and is the default value. Rufnummer is 1 and Voicemail is 2.
/// </summary>
[Flags] //-> erlaube logische Bitverknüpfung wenn man wollte
public enum AnyDeviceForwardTarget : byte
{
    Aus,
    Rufnummer,
    Voicemail
}
