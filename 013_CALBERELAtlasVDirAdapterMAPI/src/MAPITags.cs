using System;

using System.Collections.Generic;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// From "MAPITags.h"
	/// 
	/// Tag values used to identify MAPI properties.
	/// </summary>
	public class MapiTags
	{
		/// <summary>
		/// The low 16 bits of a tag hold the property type, and the high 16 bits hold the id.
		/// </summary>
		public const uint PROP_TYPE_MASK = 0x0000FFFF;

		/// <summary>
		/// The same value as PT_NULL with an id of zero.
		/// </summary>
		public const uint NULL = 0x00000001;

		/// <summary>
		/// The display name.
		/// </summary>
		public const uint DISPLAY_NAME = 0x3001001E;
		/// <summary>
		/// The ordinary postal address at work.
		/// </summary>
		public const uint BUSINESSADDRESSSTREET = 0x3A29001E;
		/// <summary>
		/// Postal code for postal address at work.
		/// </summary>
		public const uint BUSINESSADDRESSPOSTALCODE = 0x3A2A001E;
		/// <summary>
		/// City for postal address at work.
		/// </summary>
		public const uint BUSINESSADDRESSCITY = 0x3A27001E;
		/// <summary>
		/// Country name for postal address at work.
		/// </summary>
		public const uint BUSINESSADDRESSCOUNTRY = 0x3A26001E;
		/// <summary>
		/// State or province for postal address at work.
		/// </summary>
		public const uint BUSINESSADDRESSSTATE = 0x3A28001E;

		public const uint HOMEADDRESSSTREET = 0x3A5D001E;
		public const uint HOMEADDRESSPOSTALCODE = 0x3A5B001E;
		public const uint HOMEADDRESSCITY = 0x3A59001E;
		public const uint HOMEADDRESSCOUNTRY = 0x3A5A001E;
		public const uint HOMEADDRESSSTATE = 0x3A5C001E;

		public const uint OTHERADDRESSSTREET = 0x3A63001E;
		public const uint OTHERADDRESSPOSTALCODE = 0x3A61001E;
		public const uint OTHERADDRESSCITY = 0x3A5F001E;
		public const uint OTHERADDRESSCOUNTRY = 0x3A60001E;
		public const uint OTHERADDRESSSTATE = 0x3A62001E;

		public const uint MANAGERNAME = 0x3A4E001E;
		public const uint FIRSTNAME = 0x3A06001E;
		public const uint NICKNAME = 0x3A4F001E;
		public const uint LASTNAME = 0x3A11001E;
		public const uint SUFFIX = 0x3A05001E;

		public const uint JOBTITLE = 0x3A17001E;
		public const uint COMPANY_NAME = 0x3A16001E;
		public const uint ASSISTANTTELEPHONENUMBER = 0x3A2E001E;
		public const uint BUSINESSFAXNUMBER = 0x3A23001E;
		public const uint BUSINESSFAXNUMBER2 = 0x3A24001E;
		public const uint CARTELEPHONENUMBER = 0x3A1E001E;
		public const uint HOMETELEPHONENUMBER = 0x3A09001E;
		public const uint HOMEFAXNUMBER = 0x3A25001E;
		public const uint ISDNNUMBER = 0x3A2D001E;
		public const uint MOBILETELEPHONENUMBER = 0x3A1C001E;
		public const uint OTHERTELEPHONENUMBER = 0x3A1F001E;
		/// <summary>
		/// Same value as BUSINESSFAXNUMBER2.
		/// </summary>
		public const uint OTHERFAXNUMBER = 0x3A24001E;
		public const uint PAGERNUMBER = 0x3A21001E;

		public const uint ASSISTANTNAME = 0x3A30001E;
		public const uint ANNIVERSARY = 0x3A410040;
		public const uint BIRTHDAY = 0x3A420040;
		public const uint TITLE = 0x3A45001E;

		public const uint COMPANYMAINTELEPHONENUMBER = 0x3A57001E;
		public const uint RADIOTELEPHONENUMBER = 0x3A1D001E;
		public const uint TELEXNUMBER = 0x3A2C001E;
		public const uint WEBPAGE = 0x3A51001E;
		public const uint DEPARTMENT = 0x3A18001E;

		public const uint BUSINESSTELEPHONENUMBER = 0x3A08001E;
		/// <summary>
		/// Same value as OFFICE2_TELEPHONE_NUMBER.
		/// </summary>
		public const uint BUSINESSTELEPHONENUMBER2 = 0x3A1B001E;

		/// <summary>
		/// Specifies an identifier for an address-book object.
		/// </summary>
		public const uint ENTRYID = 0x0FFF0102;		// 268370178

		/// <summary>
		/// The e-mail account held on a particular site or service.
		/// </summary>
		public const uint ACCOUNT = 0x3A00001E;
		/// <summary>
		/// The message body.
		/// </summary>
		public const uint BODY = 0x3004001E;
		/// <summary>
		/// The callback telephone number.
		/// </summary>
		public const uint CALLBACK_TELEPHONE_NUMBER = 0x3A02001E;
		/// <summary>
		/// The primary telephone number.
		/// </summary>
		public const uint PRIMARY_TELEPHONE_NUMBER = 0x3A1A001E;
		/// <summary>
		/// The office two telephone number.
		/// </summary>
		public const uint OFFICE2_TELEPHONE_NUMBER = 0x3A1B001E;
		/// <summary>
		/// The home two telephone number.
		/// </summary>
		public const uint HOME2_TELEPHONE_NUMBER = 0x3A2F001E;
		/// <summary>
		/// The TTY/TDD telephone number.
		/// </summary>
		public const uint TTYTDD_PHONE_NUMBER = 0x3A4B001E;
		/// <summary>
		/// The type of MAPI object, for example, MAPI_MESSAGE, MAPI_FOLDER, MAPI_ATTACH, or MAPI_STORE.
		/// </summary>
		public const uint OBJECT_TYPE = 0x0FFE0003;
		/// <summary>
		/// The contact's initials.
		/// </summary>
		public const uint INITIALS = 0x3A0A001E;

		/// <summary>
		/// These end in 0x1F, so they are Unicode-typed, unlike most of the tags here, which end in
		/// 0x1E.
		/// </summary>
		public const uint EMAIL2_ADDRESS = 0x3003001F;
		public const uint EMAIL1_ADDRESS = 0x39FE001F;
		public const uint EMAIL3_ADDRESS = 0x8011001E;

		public const uint EMAIL1_DISPLAY_NAME = 0x803A001E;
		public const uint EMAIL2_DISPLAY_NAME = 0x803B001E;
		public const uint EMAIL3_DISPLAY_NAME = 0x803C001E;
		public const uint CUSTOMERID = 0x3A4A001F;
		public const uint PRIVATE = 0x8049000B;
		public const uint USER1 = 0x802D001F;
		public const uint USER2 = 0x802E001F;
		public const uint USER3 = 0x802F001F;
		public const uint USER4 = 0x8030001F;
		public const uint CATEGORY = 0x804A001F;
		/// <summary>
		/// The same id as PidLidFileUnder, 0x8005, here given the Unicode type.
		/// </summary>
		public const uint SAVEAS = 0x8005001F;


		public const uint PR_BODY = 0x1000001E;

		/// <summary>
		/// Example: 0x3A150000 | 30 = 0x3A15001E.
		/// </summary>
		public const uint PR_POSTAL_ADDRESS = 0x3A150000 | MapiPropType.PT_STRING8;
		public const uint PR_MIDDLE_NAME = 0x3A440000 | MapiPropType.PT_STRING8;

		/// <summary>
		/// "Photo" flag that indicates whether or not this Contact has a photo
		/// </summary>
		public const uint PR_CONTACTPHOTO_HASPHOTO = 0x7FFD0003;
		/// <summary>
		/// PR_CONTACTPHOTO_PHOTODATA and PR_ATTACHMENT_CONTACTPHOTO share the value 0x7FFF000B,
		/// which is boolean-typed. The data tag uses the binary type instead.
		/// </summary>
		public const uint PR_CONTACTPHOTO_PHOTODATA = 0x7FFF000B;
		public const uint PR_ATTACHMENT_CONTACTPHOTO = 0x7FFF000B;
		public const uint PR_ATTACHMENT_CONTACTPHOTODATA = 0x7FFF0102;


		/// <summary>
		/// Example: 0x1A0000 + 30 = 0x001A001E. The PR_MESSAGE_CLASS and _A variants are the same
		/// value.
		/// </summary>
		public const uint PR_MESSAGE_CLASS = 0x1a0000 + MapiPropType.PT_STRING8;
		public const uint PR_MESSAGE_CLASS_A = 0x1a0000 + MapiPropType.PT_STRING8;
		public const uint PR_MESSAGE_CLASS_W = 0x1A0000 + MapiPropType.PT_UNICODE;

		public const uint PR_HASATTACH = 0x0E1B0000 + MapiPropType.PT_BOOLEAN;

		/// <summary>
		/// Convert from uint to MapiTagNames
		/// </summary>
		/// <param name="nTag"></param>
		/// <returns></returns>
		public static MapiTagNames Convert(uint nTag)
		{
			try
			{
				return (MapiTagNames)nTag;
			}
			catch
			{
				return MapiTagNames.PR_NULL;
			}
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
		/// Check whether TAG is ENTRYID
		/// </summary>
		/// <param name="nPropTag"></param>
		/// <returns></returns>
		public static bool IsEntryId(uint nPropTag)
		{
			if (ENTRYID == nPropTag)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Check whether TAG is ENTRYID
		/// </summary>
		/// <param name="nPropTag"></param>
		/// <returns></returns>
		public static bool IsEntryId(int nPropTag)
		{
			if ( ENTRYID == (uint)nPropTag)
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Readable names for tags, with a local table checked before the enum names.
	/// </summary>
	public class MapiTagDescriptor
	{

		/// <summary>
		///  Message error: Body array too large.
		/// </summary>
		public const uint PR_BODY_ERROR	= 0x10000000 | MapiPropType.PT_ERROR;

		public const uint PR_BODY = 0x1000001e;		

		public const uint PR_BODY_W		= 0x1000001f;	

		/// <summary>
		/// Message error: 
		/// </summary>
		public const uint PR_HTML_ERROR	= 0x10130000 | MapiPropType.PT_ERROR;

		/// <summary>
		/// Message error: 
		/// </summary>
		public const uint PR_RTF_COMPRESSED_ERROR	= 0x10090000 | MapiPropType.PT_ERROR;

		public const uint PR_USER1		= 0x802D0000 + MapiPropType.PT_STRING8;

		public const uint PR_USER2		= 0x802E0000 + MapiPropType.PT_STRING8;

		public const uint PR_USER3		= 0x802F0000 + MapiPropType.PT_STRING8;

		public const uint PR_USER4		= 0x80300000 + MapiPropType.PT_STRING8;

		public const uint PR_CATEGORY	= 0x804A0000 + MapiPropType.PT_STRING8;

		public const uint PR_SAVEAS		= 0x80050000 + MapiPropType.PT_STRING8;	

		Dictionary<uint, string> m_descriptions;

		public string GetDescription(uint a_tag)
		{
			string desc = null;

			if (m_descriptions.TryGetValue(a_tag, out desc))
			{
				return desc;
			}

			// Unknown tags return the literal "NotFound", not null.
			return "NotFound";
		}

		public string ContainsDescription(uint a_tag)
		{
			string desc = null;

			if (m_descriptions.TryGetValue(a_tag, out desc))
			{
				return desc;
			}

			return null;
		}

		/// <summary>
		/// return the string "PR_BODY" and not its numeric value
		/// </summary>
		/// <param name="a_tag"></param>
		/// <returns></returns>
		public static string ToString(uint a_tag)
		{
			MapiTagNames tag = (MapiTagNames)a_tag;
			string desc = null;

			desc = s_Instance.ContainsDescription(a_tag);
			
			if (desc != null)
			{
				return desc;
			}
			
			desc = tag.ToString();
			
			if (desc.Length < 1)
			{
				return desc;
			}
			
			if (!char.IsNumber(desc[0]))
			{
				return desc;
			}

			return string.Format("0x{0}", a_tag.ToString("X"));
		}

		public MapiTagDescriptor()			
		{
			m_descriptions = new Dictionary<uint, string>();
			initDescriptions();
		}

		/// <summary>
		/// Null or empty descriptions are ignored. For duplicate tags, the first registration wins.
		/// </summary>
		void add(uint a_tag, string a_desc)
		{
			if (a_desc == null)
			{
				return;
			}

			if (a_desc.Length < 1)
			{
				return;
			}

			if (m_descriptions.ContainsKey(a_tag))
			{
				return;
			}

			m_descriptions.Add(a_tag, a_desc);
		}
		void initDescriptions()
		{
			add(PR_BODY, "PR_BODY");
			add(PR_BODY_ERROR, "PR_BODY_ERROR");
			add(PR_HTML_ERROR, "PR_HTML_ERROR");
			add(PR_RTF_COMPRESSED_ERROR, "PR_RTF_COMPRESSED_ERROR");
			add(PR_USER1, "PR_USER1");
			add(PR_USER2, "PR_USER2");
			add(PR_USER3, "PR_USER3");
			add(PR_USER4, "PR_USER4");
			add(PR_CATEGORY, "PR_CATEGORY");

			add(PR_SAVEAS, "PR_SAVEAS");
			
		}

		/// <summary>
		/// Created when the type initialises; the static ToString depends on it.
		/// </summary>
		static MapiTagDescriptor s_Instance = new MapiTagDescriptor();
	}
}
