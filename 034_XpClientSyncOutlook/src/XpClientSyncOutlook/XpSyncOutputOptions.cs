/*
 * Flags choosing server sending, file writing, or both (3).
 */
using System;

namespace XpClientSyncOutlook
{
    [Flags]
    public enum XpSyncOutputOptions
    {
        Default = 0,
        ServerSend = 1,
        WriteFile = 2,
        Both = WriteFile | ServerSend
    }
}
