/*
 * Loads the adapter list from the server asynchronously and accepts a notice that the adapters
 * changed.
 */
using CALBEREL.Atlas.VDir.Contacts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
    internal interface IAdapterLoader
    {
        Task<List<IVDCAdapter>> GetAdaptersFromServerAsync();
        void AdaptersChanged();
    }
}
