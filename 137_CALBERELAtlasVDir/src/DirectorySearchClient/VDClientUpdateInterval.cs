/*
 * Update interval choices, stored in one byte, from one hour through manual.
 */
using System;

namespace CALBEREL.Atlas.VDir.DirectorySearchClient
{
    [Flags]
    public enum VDClientUpdateInterval : byte
    {
        H1 = 0,
        H2 = 1,
        H4 = 2,
        Daily = 3,
        Weekly = 4,
        Manually = 5
    }
}
