/*
 * Compile-time defaults for the CLTMAPICONTACTS adapter: its type name, classification and
 * priority, adapter version 1.1 and the "CyclicScan" name.
 */
namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// Default values of the CLTMAPICONTACTS adapter configuration.
	/// </summary>
	internal static class CLTMAPIConstants
	{
		public const string CLTType_MAPICONTACTS = "CLTMAPICONTACTS";
		public const string Classification = "private";
		public const int Priority = 300;
	}

	internal static class Constant
	{
		public const int AdapterVersionMajor = 1;
		public const int AdapterVersionMinor = 1;
		public const string cszCyclicScan = "CyclicScan";
	}
}
