/*
 * Declares two adapter services: one removes MAPI adapter profiles and one checks MAPI
 * requirements.
 */
namespace CALBEREL.Atlas.VDir.Adapter
{
    public interface IVDAdapterServices
    {
        void DeleteMapiAdapterProfiles();
        void CheckMapiRequirements();
    }
}
