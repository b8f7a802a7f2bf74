/*
 * Option enums for contact search scheduling and sorting.
 */
using System;

namespace CALBEREL.Atlas.VDir.Contacts
{
    /// <summary>
    /// Flag values are powers of two so modes combine; Default sets none.
    /// </summary>
    [Flags]
    public enum SearchSchedulerMatchMode
    {
        Default = 0,
        IMAddressAuto = 1,
        IMAddressAutoWithFallback = 2,
        ReferenceUri = 4,
    }

    public enum SearchSchedulerPrio
    {
        High = 0,
        Medium = 1,
        Low = 2,
    }

    public enum ContactSortMode
    {
        Off = 0,
        Auto
    }
}
