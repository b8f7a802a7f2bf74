/*
 * Kinds of search worker; Undefined is the zero default, followed by Index and Search.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public enum SingleProcessAdapterSearchWorkerType
    {
        Undefined = 0,
        Index,
        Search
    }
}
