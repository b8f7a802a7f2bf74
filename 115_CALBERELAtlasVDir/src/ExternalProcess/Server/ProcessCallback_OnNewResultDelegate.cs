/*
 * Handler shape that matches OnNewResultCallback: a job id, the job state as an int, and
 * serialized result bytes.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public delegate void ProcessCallback_OnNewResultDelegate(string a_searchJobId, int a_searchJobState, byte[] a_resultEntry);
}
