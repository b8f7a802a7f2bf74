using System;

namespace CALBEREL.Atlas.OS
{
    /// <summary> PE Type is managed code </summary>
    public enum PEType
    {
        Unknown = 0,
        i286    = 1,
        i386    = 2,
        x64     = 3
    }

    /// <summary> Configured Machine Type </summary>
    public enum MachineType
    {
        Unknown = -1,
        Native  = 0,
        x86     = 0x014c,  //Intel386 and later processors and compatible processors
        Itanium = 0x0200,  //Intel Itanium processor family
        x64     = 0x8664   //x64 processor family
    }

    /// <summary>
    /// The values match the SCS_* codes of the Win32 GetBinaryType API, which is why the members
    /// are not in numeric order.
    /// </summary>
    public enum BinaryType : uint
    {
        SCS_32BIT_BINARY = 0,
        SCS_64BIT_BINARY = 6,
        SCS_DOS_BINARY = 1,
        SCS_OS216_BINARY = 5,
        SCS_PIF_BINARY = 3,
        SCS_POSIX_BINARY = 4,
        SCS_WOW_BINARY  = 2
    }
}
