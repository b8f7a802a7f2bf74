/*
 * Extends the search worker contract with a UserInfo object that can be read and written.
 */
namespace CALBEREL.Atlas.VDir.Adapter
{
    public interface IVDSearchWorkerSingleProcess:IVDSearchWorker
    {
        object UserInfo { get; set; }
    }
}
