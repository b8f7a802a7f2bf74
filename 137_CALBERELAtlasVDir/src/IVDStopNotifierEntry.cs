/*
 * Declares the single callback an implementer receives when the virtual directory is stopping.
 */
namespace CALBEREL.Atlas.VDir
{
	public interface IVDStopNotifierEntry
	{
		void OnVDirStopping();
	}
}
