/*
 * How to handle an error state: NoAction, which is zero and the default, or CloseAndRestart.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public enum VDSingleProcessErrorStateStrategy
    {
        NoAction = 0,
        CloseAndRestart
    };
}
