/*
 * Serializable holder for a public StartRow integer, which starts at zero.
 */
using System;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	[Serializable()]
	public class MAPIRowCounter
	{
		public int StartRow;

		public  MAPIRowCounter()
		{
		}
	}
}
