/*
 * Defines numeric ids for named MAPI contact properties and turns an id into a readable name.
 * MAPIPids.ToString forwards to one static MAPIPidsDescriptor, whose dictionary is filled once in
 * its constructor; known ids give their name and all others give uppercase hex. Only the ids
 * registered in initDescriptions have names, so the entry-id and instant messaging constants
 * always print as hex.
 */
using System.Collections.Generic;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	internal class MAPIPidsDescriptor
	{
		/// <summary>
		/// Keyed by property id; only add writes to it, and add runs only during construction.
		/// </summary>
		Dictionary<uint, string> m_descriptions;

		internal string ToString(uint a_tag)
		{
			string desc = null;

			if (m_descriptions.TryGetValue(a_tag, out desc))
			{
				return desc;
			}

			// Fallback for unregistered ids: PidLidEmail1OriginalEntryId 0x8085 is not registered,
			// so it yields "0x8085".
			return string.Format("0x{0}", a_tag.ToString("X"));
		}

		internal string ContainsDesc(uint a_tag)
		{
			string desc = null;

			if (m_descriptions.TryGetValue(a_tag, out desc))
			{
				return desc;
			}

			// Unlike ToString, this returns null for an unknown id, so callers can tell it apart
			// from a formatted fallback.
			return null;
		}

		internal MAPIPidsDescriptor()
		{
			m_descriptions = new Dictionary<uint, string>();
			initDescriptions();
		}


		void add(uint a_tag, string a_desc)
		{
			// Null or empty names and repeated ids are skipped, so the first name given for an id
			// is kept and the dictionary Add never throws on a duplicate.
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
			add(MAPIPids.PidLidEmail1EmailAddress, "Email1EmailAddress");
			add(MAPIPids.PidLidEmail1AddressType, "Email1EmailAddressType");
			add(MAPIPids.PidLidEmail1DisplayName, "Email1DisplayName");
			add(MAPIPids.PidLidEmail1OriginalDisplayName, "Email1OriginalDisplayName");

			add(MAPIPids.PidLidEmail2EmailAddress, "Email2EmailAddress");
			add(MAPIPids.PidLidEmail2AddressType, "Email2EmailAddressType");
			add(MAPIPids.PidLidEmail2DisplayName, "Email2DisplayName");
			add(MAPIPids.PidLidEmail2OriginalDisplayName, "Email2OriginalDisplayName");

			add(MAPIPids.PidLidEmail3EmailAddress, "Email3EmailAddress");
			add(MAPIPids.PidLidEmail3AddressType, "Email3EmailAddressType");
			add(MAPIPids.PidLidEmail3DisplayName, "Email3DisplayName");
			add(MAPIPids.PidLidEmail3OriginalDisplayName, "Email3OriginalDisplayName");

			add(MAPIPids.PidLidFax1EmailAddress, "Fax1EmailAddress");
			add(MAPIPids.PidLidFax1OriginalDisplayName, "Fax1OriginalDisplayName");

			add(MAPIPids.PidLidFax2EmailAddress, "Fax2EmailAddress");
			add(MAPIPids.PidLidFax2OriginalDisplayName, "Fax2OriginalDisplayName");

			add(MAPIPids.PidLidFax3EmailAddress, "Fax3EmailAddress");
			add(MAPIPids.PidLidFax3OriginalDisplayName, "Fax3OriginalDisplayName");
			
			add(MAPIPids.PidLidHomeAddress, "HomeAddress");
			add(MAPIPids.PidLidWorkAddress, "WorkAddress");
			add(MAPIPids.PidLidOtherAddress, "OtherAddress");

			add(MAPIPids.PidLidFileUnder, "FileUnder");
			add(MAPIPids.PidLidDepartment, "Department");
			add(MAPIPids.PidLidEmailList, "EmailList");
		}
	}

	public static class MAPIPids
	{
		public class Guids
		{
			public const string PSETID_Task = "00062003-0000-0000-c000-000000000046";
			public const string PSETID_Address = "00062004-0000-0000-c000-000000000046";
		}

		/// <summary>
		/// The two kinds of named-property identifier in MAPI: a numeric id or a string name.
		/// </summary>
		public const int MNID_ID = 0;
		public const int MNID_STRING = 1;


		/* Email-1, 2, 3 */
		public const uint PidLidEmail1DisplayName = 0x8080;
		/// <summary>
		/// The three email slots share one layout, offset by 0x10 per slot: display name at +0,
		/// address type at +2, address at +3, original display name at +4 and original entry id at
		/// +5.
		/// </summary>
		public const uint PidLidEmail1AddressType = 0x8082;
		public const uint PidLidEmail1EmailAddress = 0x8083;
		public const uint PidLidEmail1OriginalDisplayName = 0x8084;
		public const uint PidLidEmail1OriginalEntryId = 0x8085;
		public const uint PidLidInstantMessagingAddress = 0x8062;
		
		public const uint PidLidEmail2DisplayName = 0x8090;
		public const uint PidLidEmail2AddressType = 0x8092;
		public const uint PidLidEmail2EmailAddress = 0x8093;
		public const uint PidLidEmail2OriginalDisplayName = 0x8094;
		public const uint PidLidEmail2OriginalEntryId = 0x8095;

		public const uint PidLidEmail3DisplayName = 0x80A0;
		public const uint PidLidEmail3AddressType = 0x80A2;
		public const uint PidLidEmail3EmailAddress = 0x80A3;
		public const uint PidLidEmail3OriginalDisplayName = 0x80A4;
		public const uint PidLidEmail3OriginalEntryId = 0x80A5;

		/* Fax-1, 2, 3 */
		public const uint PidLidFax1EmailAddress = 0x80B3;
		/// <summary>
		/// The fax slots follow the same 0x10 spacing from base 0x80B0, with the address at +3 and
		/// the original display name at +4 of each block.
		/// </summary>
		public const uint PidLidFax1OriginalDisplayName = 0x80B4;

		public const uint PidLidFax2EmailAddress = 0x80C3;
		public const uint PidLidFax2OriginalDisplayName = 0x80C4;

		public const uint PidLidFax3EmailAddress = 0x80D3;
		public const uint PidLidFax3OriginalDisplayName = 0x80D4;

		/* Address */
		public const uint PidLidHomeAddress = 0x801A;
		public const uint PidLidWorkAddress = 0x801B;
		public const uint PidLidOtherAddress = 0x801C;

		public const uint PidLidFileUnder = 0x8005;
		public const uint PidLidDepartment = 0x8010;

		/* PSETID_Address */
		public const uint PidLidEmailList = 0x8027;

		public static string ToString(uint a_tag)
		{
			return s_pidDescriptor.ToString(a_tag);
		}

		/// <summary>
		/// Initialised with the type, so the dictionary is built once and shared by every ToString
		/// call.
		/// </summary>
		static MAPIPidsDescriptor s_pidDescriptor = new MAPIPidsDescriptor();

		public const uint PiLidInstantMessagingAddress = 0x8062;

	}
}
