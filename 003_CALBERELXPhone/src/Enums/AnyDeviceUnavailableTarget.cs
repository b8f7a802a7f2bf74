/*
 * Byte-backed choices Abweisen, Rufnummer and Voicemail, valued 0, 1, 2 in order.
 */
using System;

namespace CALBEREL.XPhone.Enums;

[Flags]
public enum AnyDeviceUnavailableTarget : byte
{
    Abweisen,
    Rufnummer,
    Voicemail
}
