/*
 * Lets an adapter report whether activating it requires an index rebuild.
 */
namespace CALBEREL.Atlas.VDir.Adapter
{
    public interface IVDClientProcessAdapterSupport
    {
        bool IsIndexRebuildOnActivationRequired();
    }
}
