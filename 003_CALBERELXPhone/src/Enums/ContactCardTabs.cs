/*
 * One bit per tab; All is 63, which is 1+2+4+8+16+32, every tab set.
 */
using System;

namespace CALBEREL.XPhone.Enums;

[Flags]
public enum ContactCardTabs
{
    None          = 0,
    Contact       = 1,
    Voicemail     = 2,
    CallDetails   = 4,
    FaxDetails    = 8,
    MessageDetails= 16,
    Dashboard     = 32,
    All           = 63
}
