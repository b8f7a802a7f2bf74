/*
 * Looks up an adapter by id asynchronously and sets a priority value for an adapter.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.VDir.Contacts;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
    internal interface IAdapterCache
    {
        Task<IVDCAdapter> GetAdapter(ATGuid a_adapterId);
        void SetAdapterPrio(ATGuid a_adapterId, int a_currentAdapterPrio);
    }
}
