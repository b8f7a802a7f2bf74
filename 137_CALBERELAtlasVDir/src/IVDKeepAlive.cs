/*
 * Declares a single call for renewing an implementer's time to live.
 */
namespace CALBEREL.Atlas.VDir
{
	public interface IVDKeepAlive
	{
		void RenewTimeToLive();
	}
}
