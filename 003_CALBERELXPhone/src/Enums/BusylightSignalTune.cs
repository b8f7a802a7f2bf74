/*
 * Byte-backed tune names valued 0 through 8 in declaration order, FairyTale being 0.
 */
using System;

namespace CALBEREL.XPhone.Enums;

[Flags]
public enum BusylightSignalTune : byte
{
    FairyTale,
    Funky,
    im1,
    KuandoTrain,
    OpenOffice,
    Quiet,
    TelephoneNordic,
    TelephoneOriginal,
    TelephonePickMeUp
}
