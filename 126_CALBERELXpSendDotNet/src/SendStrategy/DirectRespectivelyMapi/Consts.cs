/*
 * Collects named constants for driving Outlook and MAPI: send-method names, item property names,
 * MAPI type codes and property tags, property-schema strings, message classes, user-property names
 * and names of custom header properties. Every nested class is static and holds only const fields,
 * so there is no shared state and no order of calls.
 */
using System;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
	static class Consts
	{
		public static class Client_Send_Mail_Methods
		{
			public const String Email = "Email";
			public const String InternalInterface = "InternalInterface";
		}

		/// <summary>
		/// Item property names kept as plain strings, as late-bound property access needs.
		/// </summary>
		public static class MailItem_Properties
		{
			public const String MessageClass = "MessageClass";
			public const String Subject      = "Subject";
			public const String Body         = "Body";
			public const String To           = "To";
		}

		public static class Mapi
		{
			/// <summary>
			/// MAPI property type codes, the value found in the low 16 bits of a property tag.
			/// </summary>
			public static class DataTypes
			{
				public const int Pt_String8  = 0x001E;
				public const int Pt_Boolean  = 0x000B;
				public const int Pt_Long     = 0x0003;
				public const int Pt_Systime  = 0x0040;
			}

			public static class MethodNames
			{
				public const String GetIDsFromNames = "GetIDsFromNames";
			}

			public static class Properties
			{
				/// <summary>
				/// A MAPI tag puts the property ID in the high 16 bits and the type in the low 16:
				/// 0x10800003 ends in 0x0003 (Pt_Long), 0x00390040 ends in 0x0040 (Pt_Systime), and
				/// 0x0042001E ends in 0x001E (Pt_String8).
				/// </summary>
				public const int    PR_ICON_INDEX            = unchecked((int)0x10800003);
				public const int    PR_CLIENT_SUBMIT_TIME    = unchecked((int)0x00390040);
				public const int    PR_SENT_REPRESENTING_NAME     = unchecked((int)0x0042001E);
				/// <summary>
				/// The same tags written as proptag schema URLs. The trailing 001F is the MAPI
				/// Unicode string type, which has no entry in DataTypes.
				/// </summary>
				public const String EMAIL1_PR_SMTP_ADDRESS   = @"http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
				public const String CITY2_PR_HOME_ADDRESS_CITY_W  = @"http://schemas.microsoft.com/mapi/proptag/0x3A59001F";
				public const String CNO2_PR_HOME_TELEPHONE_NUMBER_W  = @"http://schemas.microsoft.com/mapi/proptag/0x3A09001F";
				public const String COUNTRY1_PR_BUSINESS_ADDRESS_COUNTRY_W  = @"http://schemas.microsoft.com/mapi/proptag/0x3A26001F";
				public const String COUNTRY2_PR_HOME_ADDRESS_COUNTRY_W  = @"http://schemas.microsoft.com/mapi/proptag/0x3A5A001F";
				/// <summary>
				/// Unlike the entries around them, these two use the contacts URN schema rather
				/// than a proptag URL.
				/// </summary>
				public const String EMAIL2_Email2Address  = @"urn:schemas:contacts:email2";
				public const String EMAIL3_Email3Address  = @"urn:schemas:contacts:email3";
				public const String FAX1_PR_BUSINESS_FAX_NUMBER_W  = @"http://schemas.microsoft.com/mapi/proptag/0x3A23001F";
				public const String FAX2_PR_BUSINESS_HOME_PAGE_W  = @"http://schemas.microsoft.com/mapi/proptag/0x3A24001F";
				public const String SALUTATION_PR_DISPLAY_NAME_PREFIX_W    = @"http://schemas.microsoft.com/mapi/proptag/0x3A45001F";
				public const String STATE2_PR_HOME_ADDRESS_STATE_OR_PROVINCE_W  = @"http://schemas.microsoft.com/mapi/proptag/0x3A5C001F";
				public const String STREET2_PR_HOME_ADDRESS_STREET_W    = @"http://schemas.microsoft.com/mapi/proptag/0x3A5D001F";
				public const String WEB_PR_BUSINESS_HOME_PAGE_W   = @"http://schemas.microsoft.com/mapi/proptag/0x3A51001F";
				public const String ZIP2_PR_HOME_ADDRESS_POSTAL_CODE_W  = @"http://schemas.microsoft.com/mapi/proptag/0x3A5B001F";

				/// <summary>
				/// Type 0102 is MAPI binary, so these tags hold byte values rather than strings.
				/// </summary>
				public const String STORE_ENTRY_ID = @"http://schemas.microsoft.com/mapi/proptag/0x0FFB0102";
				public const String FOLDER_ID      = @"http://schemas.microsoft.com/mapi/proptag/0x0E090102";
			}

			public static class PropertyNames
			{
				public const String Fields = "Fields";
			}

			public static class PropertySets
			{
				/// <summary>
				/// GUIDs of standard MAPI named-property sets, kept in braced string form.
				/// </summary>
				public const String PS_PUBLIC_STRINGS = "{00020329-0000-0000-C000-000000000046}";
				public const String PS_INTERNET_HEADERS = "{00020386-0000-0000-C000-000000000046}";
			}
		}

		/// <summary>
		/// Custom classes extend the base IPM.Note class with extra dotted segments, so each of
		/// them still begins with NewMailItem.
		/// </summary>
		public static class MsgClasses
		{
			public const String NewFax         = "IPM.Note.CALBEREL.FAX";
			public const String NewSms         = "IPM.Note.CALBEREL.SMS";
			public const String NewMailItem    = "IPM.Note";
		}

		public static class OLForm_FAXIn_UserProperties
		{
			public const String XpDateTime = "XpDateTime";
			public const String XpDelivery = "XpDelivery";
		}

		public static class SMTP
		{
			/// <summary>
			/// A string named-property URL whose GUID is the same as PS_INTERNET_HEADERS above.
			/// </summary>
			public const String Named_Property_Guid = @"http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}";
			public const String Named_Property_Name_CALBEREL_Prefix = "X-CALBEREL";
			public const String Property_SenderNumber = "SenderNumber";
			public const String Property_FaxCopyConfSuccess = "FaxCopyConfSuccess";
			public const String Property_FaxCopyConfFailed = "FaxCopyConfFailed";
			public const String Property_ConfSuccess = "ConfSuccess";
			public const String Property_ConfFailed = "ConfFailed";
			public const String Property_Importance = "Importance";
			public const String Property_SendOptions = "SendOptions";
			public const String Property_DateUTC = "DateUTC";
			public const String Property_TimeUTC = "TimeUTC";
			public const String Property_CoverPageGuid = "CoverPageGuid";
			public const String Property_TotalFaxPages = "TotalFaxPages";
		}
	}
}
