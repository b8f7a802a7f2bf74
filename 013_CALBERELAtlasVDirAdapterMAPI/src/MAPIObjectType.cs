/*
 * Maps integer MAPI object type codes 1 to 5 onto eMapiObjectType values; any other value, such as
 * 0 or 6, gives Unknown.
 */
using System;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	public class MapiObjectType
	{
	

		/// <summary>
		/// Convert from int to MapiObjectType
		/// </summary>
		/// <param name="nType"></param>
		/// <returns></returns>
		public static eMapiObjectType Convert(int nType)
		{
			// The codes are checked in order, and out-of-range input never throws.
			if (1 == nType)
			{
				return eMapiObjectType.Store;
			}
			else if (2 == nType)
			{
				return eMapiObjectType.AddrBook;
			}
			else if (3 == nType)
			{
				return eMapiObjectType.Folder;
			}
			else if (4 == nType)
			{
				return eMapiObjectType.ABCont;
			}
			else if (5 == nType)
			{
				return eMapiObjectType.Message;
			}

			return eMapiObjectType.Unknown;
		}
	}
}
