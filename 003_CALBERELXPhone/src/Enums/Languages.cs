/*
 * Byte-backed language choices: English 0, German 1, French 2, Italian 3.
 */
using System;

namespace CALBEREL.XPhone.Enums;

[Flags]
public enum Languages : byte
{
    English,
    German,
    French,
    Italian
}
