/*
 * Names the MAPI property tags of contact attributes as uint constants. Each tag holds the
 * property identifier in its high 16 bits and the property type in its low 16 bits, so the
 * constants differ in both parts.
 */
namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// MAPI property tags of the contact properties the default mappings read
	/// (the numbers the MAPIMappingInitializer uses for the same attributes).
	/// </summary>
	public static class MAPITAGS
	{
		/// <summary>
		/// The type code in the low word of every tag below ending in 001E; masking a tag with
		/// 0xFFFF and comparing it to this value shows whether it holds an 8-bit string.
		/// </summary>
		public const uint PT_STRING8 = MapiPropType.PT_STRING8;

		/// <summary>
		/// Unlike the string tags, this one ends in 0102, the MAPI binary type, so its value is
		/// read as bytes rather than text.
		/// </summary>
		public const uint PR_ENTRYID = 0x0FFF0102;
		/// <summary>
		/// Taken from MapiTags instead of a literal, so it always matches the value that class
		/// defines.
		/// </summary>
		public const uint PR_BODY = MapiTags.PR_BODY;
		public const uint PR_DISPLAY_NAME = 0x3001001E;
		public const uint PR_ACCOUNT = 0x3A00001E;
		public const uint PR_GIVEN_NAME = 0x3A06001E;
		public const uint PR_BUSINESS_TELEPHONE_NUMBER = 0x3A08001E;
		public const uint PR_HOME_TELEPHONE_NUMBER = 0x3A09001E;
		public const uint PR_INITIALS = 0x3A0A001E;
		public const uint PR_SURNAME = 0x3A11001E;
		public const uint PR_COMPANY_NAME = 0x3A16001E;
		public const uint PR_TITLE = 0x3A17001E;
		public const uint PR_DEPARTMENT_NAME = 0x3A18001E;
		public const uint PR_BUSINESS2_TELEPHONE_NUMBER = 0x3A1B001E;
		public const uint PR_CELLULAR_TELEPHONE_NUMBER = 0x3A1C001E;
		public const uint PR_OTHER_TELEPHONE_NUMBER = 0x3A1F001E;
		public const uint PR_BUSINESS_FAX_NUMBER2 = 0x3A23001E;
		public const uint PR_BUSINESS_FAX_NUMBER = 0x3A24001E;
		public const uint PR_COUNTRY = 0x3A26001E;
		public const uint PR_LOCALITY = 0x3A27001E;
		public const uint PR_STATE_OR_PROVINCE = 0x3A28001E;
		public const uint PR_STREET_ADDRESS = 0x3A29001E;
		public const uint PR_POSTAL_CODE = 0x3A2A001E;
		/// <summary>
		/// Ends in 0040, the MAPI time type, so this value is a date rather than a string.
		/// </summary>
		public const uint PR_BIRTHDAY = 0x3A420040;
		public const uint PR_DISPLAY_NAME_PREFIX = 0x3A45001E;
		public const uint PR_BUSINESS_HOME_PAGE = 0x3A51001E;
		public const uint PR_HOME_ADDRESS_CITY = 0x3A59001E;
		public const uint PR_HOME_ADDRESS_COUNTRY = 0x3A5A001E;
		public const uint PR_HOME_ADDRESS_POSTAL_CODE = 0x3A5B001E;
		public const uint PR_HOME_ADDRESS_STATE_OR_PROVINCE = 0x3A5C001E;
		/// <summary>
		/// The home address tags run consecutively from 3A59 to 3A5D in their identifier part.
		/// </summary>
		public const uint PR_HOME_ADDRESS_STREET = 0x3A5D001E;
	}
}
