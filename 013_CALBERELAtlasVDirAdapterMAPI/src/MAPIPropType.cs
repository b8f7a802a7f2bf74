namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// be carefull MAPIDEFS.h
	/// </summary>
	public class MapiPropType
	{
		/// <summary>
		/// Property type constants. A tag is built as (id &lt;&lt; 16) | type.
		/// </summary>
		public const uint PROP_TYPE_MASK = 0x0000FFFF;
	
		
		
		/// <summary>
		/// VT_R4
		/// </summary>
		public const uint PT_R4  = 0x0004;

		public const uint PT_BINARY = 0x0102;
		/// <summary>
		/// VT_EMPTY
		/// </summary>
		public const uint PT_UNSPECIFIED = 0;
		/// <summary>
		/// VT_NULL
		/// </summary>
		public const uint PT_NULL = 1;
		/// <summary>
		/// VT_I2
		/// </summary>
		public const uint PT_I2 = 2;
		/// <summary>
		/// VT_I2
		/// </summary>
		public const uint PT_SHORT = 2;
		/// <summary>
		/// 4-byte signed integer (long).
		/// </summary>
		public const uint PT_LONG = 3;
		/// <summary>
		/// VT_R4
		/// </summary>
		public const uint PT_FLOAT = 4;
		/// <summary>
		/// VT_R8
		/// </summary>
		public const uint PT_DOUBLE = 5;

	
		/// <summary>
		/// VT_CY
		/// </summary>
		public const uint PT_CURRENCY = 6;
		/// <summary>
		/// VT_R8
		/// </summary>
		public const uint PT_APPTIME = 7;
		public const uint PT_ERROR = 10;

		public const uint PT_BOOLEAN = 11;
		public const uint PT_OBJECT = 13;
		/// <summary>
		/// VT_I8
		/// </summary>
		public const uint PT_I8 = 20;

		/// <summary>
		/// A NULL-terminated string of 1-byte characters.
		/// VT_LPSTR
		/// </summary>
		public const uint PT_STRING8 = 30;
		/// <summary>
		/// A NULL-terminated string of 2-byte characters.
		/// </summary>
		public const uint PT_UNICODE = 31;

		public const uint PT_SYSTIME = 64;

		public const uint PT_CLSID  = 72;
		
		public const uint PT_SVREID = 251;

		public const uint PT_SRESTRICT = 253;
		public const uint PT_ACTIONS = 254;

		/// <summary>
		/// The same values as PT_UNICODE, PT_STRING8 and PT_BINARY, in hexadecimal form.
		/// </summary>
		public const uint Unicode = 0x001F;
		public const uint String8 = 0x001E;
		public const uint Binary = 0x0102;

		/// <summary>
		/// Here TSTRING always means Unicode.
		/// </summary>
		public const uint PT_TSTRING = PT_UNICODE;
		
		/// <summary>
		/// Makes a property tag (ULONG) from PropID (USHORT) and PropType (USHORT)
		/// </summary>
		/// <param name="ulPropType"></param>
		/// <param name="ulPropID"></param>
		/// <returns></returns>
		public static uint PROP_TAG(uint ulPropType, uint ulPropID)
		{
			return ((ulPropID) << 16 | (ulPropType));
		}

		public static uint PROP_TYPE(uint nPropTag)
		{
			return (nPropTag & PROP_TYPE_MASK);
		}

		/// <summary>
		/// Get type of PropTag
		/// </summary>
		/// <param name="nPropTag"></param>
		/// <returns></returns>
		public static uint GetType(uint nPropTag)
		{
			return (nPropTag & PROP_TYPE_MASK);
		}

		/// <summary>
		/// Get type of PropTag
		/// </summary>
		/// <param name="nPropTag"></param>
		/// <returns></returns>
		public static uint GetType(int nPropTag)
		{
			return (uint)(nPropTag & PROP_TYPE_MASK);
		}

		/// <summary>
		/// Tests only the low byte. PT_UNICODE (31) fits in a byte, so a type such as 0x101F also
		/// matches.
		/// </summary>
		public static bool IsUnicode(uint nTag)
		{
			uint u = nTag & 0x000000FF;

			if (PT_UNICODE == u)
			{
				return true;
			}

			return false;
		}

		public static bool IsString8(uint nTag)
		{
			uint u = nTag & 0x000000FF;

			if (PT_STRING8 == u)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Matches on the low byte, so PR_BODY_ERROR (0x1000000A) counts as an error.
		/// </summary>
		public static bool IsError(uint nTag)
		{
			uint u = nTag & 0x000000FF;

			if (MapiPropType.PT_ERROR == u)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Clears only the low 12 bits, so an id bit in 0xF000 survives. Example:
		/// SetType(0x3001001E, 31) = 0x3001001F.
		/// </summary>
		public static uint SetType(uint nTag, uint nType)
		{
			return ((nTag & 0xFFFFF000) | nType);
		}
	}
}
