/*
 * Integer codes for search worker kinds: None is zero and the others run from one to three.
 */
namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// Search
	/// </summary>
	public class MAPISearchWorkerType
	{
		public const int None = 0;
		public const int Query = 1;
		public const int IndexQuery = 2;
		public const int CancelIndexQuery = 3;

	}
}
