/*
 * Exposes the RdpProxy module's display name from the resource services, either as a looked-up
 * string or as a resource string object.
 */
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.RdpProxy
{
	public sealed class ResX
	{
		public ResX()
		{
		}

		public static string Ids_ModuleDisplayName
		{
			get { return ATResourceServices.GetString("RdpProxy", "ids_ModuleDisplayName"); }
		}

		public static ATResourceString Ids_ModuleDisplayNameObj
		{
			get { return new ATResourceString("RdpProxy", "ids_ModuleDisplayName"); }
		}
	}
}
