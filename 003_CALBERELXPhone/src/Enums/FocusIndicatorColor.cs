/*
 * Byte-backed color choices: Blue 0, Darkblue 1, Orange 2, Pink 3.
 */
using System;

namespace CALBEREL.XPhone.Enums;

[Flags]
public enum FocusIndicatorColor : byte
{
    Blue,
    Darkblue,
    Orange,
    Pink
}
