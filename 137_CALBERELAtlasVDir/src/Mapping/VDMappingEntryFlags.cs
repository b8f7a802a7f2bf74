using System;

namespace CALBEREL.Atlas.VDir.Mapping
{
    [Flags]
    public enum VDMappingEntryFlags
    {
        None = 0,
        Hidden = 1,
        ReadonlySource = 2,
        ReadonlyTransferStrategy = 4,
        Required = 16
    }
}
