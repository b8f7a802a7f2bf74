/*
 * Handler shape that matches SearchWorker_SendOnNewResultEvent: a worker id and serialized result
 * bytes.
 */
namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public delegate void ProcessCallback_SendOnNewResultDelegate(string a_searchWorkerId, byte[] a_resultEntry);
}
