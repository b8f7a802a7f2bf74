/*
 * Mapping entry options as bit flags. Combine them with |, for example Hidden | Required is 17,
 * and test each bit with &.
 */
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
        WriteOnly = 8,
        Required = 16,
        AllowEmpty = 32,
        IsSync = 64,
        IsCacheOnly = 128,
        TreatAsLongValue = 256,
        PrimaryKeyCandidate = 512,
        HashPrimaryKeyCandidate = 1024,
        HashImplicitPrimaryKeyCandidate = 2048,
        ConfirmGuidCreation = 4096
    }
}
