/*
 * The three possible results of an adapter alive check; NotChecked is the zero value and therefore
 * the default.
 */
namespace CALBEREL.Atlas.VDir.Adapter
{
    public enum VDAdapterAliveMonitorState
    {
        NotChecked,
        Alive,
        Error
    }

}
