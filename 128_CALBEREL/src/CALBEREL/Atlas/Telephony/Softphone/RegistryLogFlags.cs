/*
 * Flags enum with a base On bit and two more bits, InputReport and OutputButtons, which can be
 * combined freely.
 */
using System;
using System.CodeDom.Compiler;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    [Flags]
    internal enum RegistryLogFlags : int
    {
        Off = 0,
        On = 1,
        InputReport = 2,
        OutputButtons = 4,
        /// <summary>
        /// Value 7, from 1 | 2 | 4.
        /// </summary>
        DefaultOn = On | InputReport | OutputButtons
    }
}
