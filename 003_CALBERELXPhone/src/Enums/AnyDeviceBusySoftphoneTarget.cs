/*
 * Byte-backed choices Abweisen, Anklopfen, Rufnummer, Voicemail, valued 0 to 3 in order.
 */
using System;

namespace CALBEREL.XPhone.Enums;

[Flags]
public enum AnyDeviceBusySoftphoneTarget : byte
{
    Abweisen,
    Anklopfen,
    Rufnummer,
    Voicemail
}
