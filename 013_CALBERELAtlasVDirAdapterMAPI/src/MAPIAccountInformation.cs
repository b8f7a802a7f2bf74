/*
 * Checks whether the current Windows identity is the system account; IsValidAccount negates this,
 * so a null identity counts as valid.
 */
using System.Security.Principal;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	public class MAPIAccountInformation
	{
		public static bool IsValidAccount()
		{
			return !IsSystem();
		}
		
		public static bool IsSystem()
		{
			WindowsIdentity wi = WindowsIdentity.GetCurrent();

			if (wi == null)
			{
				return false;
			}

			bool bIsSystem = wi.IsSystem;
			wi.Dispose();

			return bIsSystem;
		}
	}
}
