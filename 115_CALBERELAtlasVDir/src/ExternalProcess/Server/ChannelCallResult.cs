/*
 * Result codes for a channel call; Success is explicitly zero and each failure kind has its own
 * code.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public enum ChannelCallResult
    {
        Success = 0,
        Error = 1,
        InvalidParam = 2,
        ChannelFault = 3,
        OtherException = 4
    }
}
