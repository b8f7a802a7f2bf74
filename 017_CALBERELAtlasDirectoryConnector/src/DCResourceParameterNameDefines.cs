using System;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// 
	/// </summary>
	public class DCResourceParameterNameDefines
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public DCResourceParameterNameDefines()
		{
		}
		#endregion

		#region Sub classes


		/// <summary>
		/// 
		/// </summary>
		public class Common
		{
			#region Constructors

			/// <summary>
			/// The private constructor stops instantiation; only the constants are used. Code
			/// matches on the string values, so changing a value breaks existing mappings even if
			/// the name stays the same.
			/// </summary>
			private Common() {}
			#endregion

			#region Constants

			/// <summary>
			/// 
			/// </summary>
			public const String PreFlight		= "PreFlight";
			/// <summary>
			/// 
			/// </summary>
			public const String Index			= "Index";
			/// <summary>
			/// 
			/// </summary>
			public const String Connector		= "Connector";
			/// <summary>
			/// 
			/// </summary>
			public const String CycleCounter	= "CycleCounter";

			#endregion

			/// <summary>
			/// 
			/// </summary>
			public class ParentIdentification
			{
				#region Constructors

				/// <summary>
				/// Constructor
				/// </summary>
				private ParentIdentification() {}
				#endregion

				#region Constants

				/// <summary>
				/// 
				/// </summary>
				public const String OEContainerGuid		= "OEContainerGuid";
				/// <summary>
				/// 
				/// </summary>
				public const String OEParentIdentifier	= "OEParentIdentifier";
				/// <summary>
				/// 
				/// </summary>
				public const String DestinationBase		= "DestinationBase";
				/// <summary>
				/// 
				/// </summary>
				public const String NameForPreflight	= "NameForPreflight";

				#endregion
			}	// of class ParentIdentification
		}	// of class Common

		/// <summary>
		/// 
		/// </summary>
		public class DialParameter
		{
			#region Constructors

			/// <summary>
			/// The private constructor stops instantiation. The RR_ and other values are lookup
			/// keys, so they must stay exactly as written, including case.
			/// </summary>
			private DialParameter() {}
			#endregion

			#region Constants

			/// <summary>
			/// 
			/// </summary>
			public const String AreaCode				= "AreaCode";
			/// <summary>
			/// 
			/// </summary>
			public const String CountryCode				= "CountryCode";
			/// <summary>
			/// 
			/// </summary>
			public const String HomeNumber				= "HomeNumber";
			/// <summary>
			/// 
			/// </summary>
			public const String Name					= "Name";
			/// <summary>
			/// 
			/// </summary>
			public const String Description				= "Description";
			/// <summary>
			/// 
			/// </summary>
			public const String InternalCnoLength		= "InternalCnoLength";
			/// <summary>
			/// 
			/// </summary>
			public const String StripTrkAccessCodeInc	= "StripTrkAccessCodeInc";
			/// <summary>
			/// 
			/// </summary>
			public const String StripTrkAccessCodeOut	= "StripTrkAccessCodeOut";
			/// <summary>
			/// 
			/// </summary>
			public const String TrkAccessCode			= "TrkAccessCode";
			/// <summary>
			/// 
			/// </summary>
			public const String TrkAccessCodePrivate	= "TrkAccessCodePrivate";

			// reverse reference
			// @AC_DPList				= 'RR_DisplayToDialable' :    @AC_PBXList = 'RR_PhoneToDisplay
			/// <summary>
			/// 
			/// </summary>
			public const String RR_DisplayToDialable	= "RR_DisplayToDialable";
			/// <summary>
			/// 
			/// </summary>
			public const String RR_PhoneToDisplay		= "RR_PhoneToDisplay";
			/// <summary>
			/// 
			/// </summary>
			public const String RR_LineToDisplay		= "RR_LineToDisplay";

			#endregion
		}

		/// <summary>
		/// 
		/// </summary>
		public class User
		{
			#region Constructors

			/// <summary>
			/// The private constructor stops instantiation. Several names differ from their values:
			/// WindowsLoginName is "WindowsAccountName", WindowsLoginSID is "WindowsAccountSID",
			/// MobileNumber is "MobileTelephoneNumber", PrivateNumber is "HomePhoneNumber",
			/// Streetname is "Street" and eMail is "Email". Matching always uses the value, so
			/// search for the value when tracing where a field is used. Password and
			/// PasswordEncrypted are separate keys.
			/// </summary>
			private User() {}
			#endregion

			#region Constants

			/// <summary>
			/// 
			/// </summary>
			public const String WindowsLoginName		= "WindowsAccountName";
			/// <summary>
			/// 
			/// </summary>
			public const String WindowsLoginSID			= "WindowsAccountSID";
			/// <summary>
			/// 
			/// </summary>
			public const String IndexHistory			= "IndexHistory";
			/// <summary>
			/// 
			/// </summary>
			public const String FirstName				= "FirstName";
			/// <summary>
			/// 
			/// </summary>
			public const String LastName				= "LastName";
			/// <summary>
			/// 
			/// </summary>
			public const String PrimaryLineSource		= "PrimaryLineSource";
			/// <summary>
			/// 
			/// </summary>
			public const String Description				= "Description";
			/// <summary>
			/// 
			/// </summary>
			public const String SystemId				= "SystemID";
			/// <summary>
			/// 
			/// </summary>
			public const String SystemType				= "SystemType";
			/// <summary>
			/// 
			/// </summary>
			public const String AccountName				= "AccountName";
			/// <summary>
			/// 
			/// </summary>
			public const String XmppAddress				= "XmppAddress";
			/// <summary>
			/// 
			/// </summary>
			public const String Password				= "Password";
			/// <summary>
			/// 
			/// </summary>
			public const String PasswordEncrypted		= "PasswordEncrypted";
			/// <summary>
			/// 
			/// </summary>
			public const String LineTag					= "LineTag";
			/// <summary>
			/// 
			/// </summary>
			public const String UserMailBoxName			= "UserMailBoxName";
			/// <summary>
			/// 
			/// </summary>
			public const String UserMailBoxSource		= "UserMailBoxSource";
			/// <summary>
			/// 
			/// </summary>
			public const String TelephoneNumber			= "TelephoneNumber";
			/// <summary>
			/// 
			/// </summary>
			public const String MobileNumber			= "MobileTelephoneNumber";
			/// <summary>
			/// 
			/// </summary>
			public const String HomeOfficeNumber		= "HomeOfficeNumber";
			/// <summary>
			/// 
			/// </summary>
			public const String PrivateNumber			= "HomePhoneNumber";
			/// <summary>
			/// 
			/// </summary>
			public const String FaxNumber				= "FaxNumber";
			/// <summary>
			/// 
			/// </summary>
			public const String Salutation				= "Salutation";
			/// <summary>
			/// 
			/// </summary>
			public const String Department				= "Department";
			/// <summary>
			/// 
			/// </summary>
			public const String PostalCode				= "PostalCode";
			/// <summary>
			/// 
			/// </summary>
			public const String Streetname				= "Street";
			/// <summary>
			/// 
			/// </summary>
			public const String Country					= "Country";
			/// <summary>
			/// 
			/// </summary>
			public const String Company					= "Company";
			/// <summary>
			/// 
			/// </summary>
			public const String RoomNumber				= "RoomNumber";
			/// <summary>
			/// 
			/// </summary>
			public const String eMail					= "Email";
			/// <summary>
			/// 
			/// </summary>
			public const String Position				= "Position";
			/// <summary>
			/// 
			/// </summary>
			public const String Title					= "Title";
			/// <summary>
			/// 
			/// </summary>
			public const String City					= "City";
			/// <summary>
			/// 
			/// </summary>
			public const String UserDefined1			= "UserDefined1";
			/// <summary>
			/// 
			/// </summary>
			public const String UserDefined2			= "UserDefined2";
			/// <summary>
			/// 
			/// </summary>
			public const String UserDefined3			= "UserDefined3";
			/// <summary>
			/// 
			/// </summary>
			public const String UserDefined4			= "UserDefined4";
			/// <summary>
			/// 
			/// </summary>
			public const String Photo					= "Photo";

			/// <summary>
			/// 
			/// </summary>
			public const String DynamicLineType			= "DynamicLineType";

			#endregion
		}

		/// <summary>
		/// 
		/// </summary>
		public class Line
		{
			#region Constructors

			/// <summary>
			/// The private constructor stops instantiation. TAPILineAdress keeps that spelling in
			/// its value, so correcting the spelling would stop it matching existing keys. LineTag
			/// has the same value as User.LineTag.
			/// </summary>
			private Line() {}
			#endregion

			#region Constants

			/// <summary>
			/// 
			/// </summary>
			public const String DialParamName				= "DialParamName";
			/// <summary>
			/// 
			/// </summary>
			public const String DialParamGuid				= "DialParamGuid";
			/// <summary>
			/// 
			/// </summary>
			public const String InternalCNo					= "InternalCNo";
			/// <summary>
			/// 
			/// </summary>
			public const String Name						= "Name";
			/// <summary>
			/// 
			/// </summary>
			public const String PBXName						= "PBXName";
			/// <summary>
			/// 
			/// </summary>
			public const String PBXIndex					= "PBXIndex";
			/// <summary>
			/// 
			/// </summary>
			public const String PhoneNumber					= "PhoneNumber";
			/// <summary>
			/// 
			/// </summary>
			public const String PBXGuid						= "PBXGuid";
			/// <summary>
			/// 
			/// </summary>
			public const String LineTag						= "LineTag";
			/// <summary>
			/// 
			/// </summary>
			public const String TAPILineName				= "TAPILineName";
			/// <summary>
			/// 
			/// </summary>
			public const String TAPILinePermanentID			= "TAPILinePermanentID";
			/// <summary>
			/// 
			/// </summary>
			public const String TAPILineNameExternal		= "TAPILineNameExternal";
			/// <summary>
			/// 
			/// </summary>
			public const String TAPILineAdress				= "TAPILineAdress";
			/// <summary>
			/// 
			/// </summary>
			public const String MXPIMEI						= "MXPIMEI";
			/// <summary>
			/// 
			/// </summary>
			public const String ConsoleIdentification		= "ConsoleIdentification";
			/// <summary>
			/// 
			/// </summary>
			public const String AddOrUpdateLineExt		 	= "AddOrUpdateLineExt";


			// reverse reference
			// @AC_DPList		= 'AC_PBXList' :  @AC_PBXList = ':AC_DPList
			/// <summary>
			/// 
			/// </summary>
			public const String AC_PBXList					= "AC_PBXList";
			/// <summary>
			/// 
			/// </summary>
			public const String AC_DPList					= "AC_DPList";
			/// <summary>
			/// 
			/// </summary>
			public const String AC_Flags					= "AC_Flags";
			/// <summary>
			/// 
			/// </summary>
			public const String SIP_URI_Attribute			= "SIP_URI_Attribute";
			/// <summary>
			/// 
			/// </summary>
			public const String TEL_URI_Attribute			= "TEL_URI_Attribute";

			#endregion
		}

		/// <summary>
		/// 
		/// </summary>
		public class PBX
		{
			#region Constructors

			/// <summary>
			/// The private constructor stops instantiation. Name, Description and DialParamName
			/// share their values with other groups here, so the key alone does not tell which
			/// resource type it belongs to; the resource type has to be known as well.
			/// </summary>
			private PBX() {}
			#endregion

			#region Constants

			/// <summary>
			/// 
			/// </summary>
			public const String Description					= "Description";
			/// <summary>
			/// 
			/// </summary>
			public const String DialParamName				= "DialParamName";
			/// <summary>
			/// 
			/// </summary>
			public const String HostIPAddress				= "HostIPAddress";
			/// <summary>
			/// 
			/// </summary>
			public const String Name						= "Name";
			/// <summary>
			/// 
			/// </summary>
			public const String Port						= "Port";
			/// <summary>
			/// 
			/// </summary>
			public const String SCCProxyPort				= "SCCProxyPort";
			/// <summary>
			/// 
			/// </summary>
			public const String Typ							= "Typ";
			/// <summary>
			/// 
			/// </summary>
			public const String VarConfig					= "VarConfig";

			#endregion
		}

		/// <summary>
		/// 
		/// </summary>
		public class OE
		{
			#region Constructors

			/// <summary>
			/// The private constructor stops instantiation. DN and Name are plain keys, and
			/// Description has the same value as in the other groups.
			/// </summary>
			private OE() {}
			#endregion

			#region Constants

			/// <summary>
			/// 
			/// </summary>
			public const String Description					= "Description";

			// Parameter DN: der OE? wird im Ordner _container_ finden. ist kandidat fuer _parent_
			/// <summary>
			/// 
			/// </summary>
			public const String DN							= "DN";
			/// <summary>
			/// 
			/// </summary>
			public const String Name						= "Name";

			#endregion
		}

		/// <summary>
		/// 
		/// </summary>
		public class Team
		{
			#region Constructors

			/// <summary>
			/// The private constructor stops instantiation. Sek and Chef have the same values as
			/// Assistant and Leader, so both names address the same key. Append is lowercase
			/// "append", unlike the other values, and must keep that case to match.
			/// </summary>
			private Team() {}
			#endregion

			#region Constants

			/// <summary>
			/// 
			/// </summary>
			public const String Description					= "Description";
			/// <summary>
			/// 
			/// </summary>
			public const String Name						= "Name";
			/// <summary>
			/// 
			/// </summary>
			public const String Assistant					= "Assistant";
			/// <summary>
			/// 
			/// </summary>
			public const String Leader						= "Leader";
			/// <summary>
			/// 
			/// </summary>
			public const String Member						= "Member";
			/// <summary>
			/// 
			/// </summary>
			public const String Sek							= "Assistant";
			/// <summary>
			/// 
			/// </summary>
			public const String Chef						= "Leader";
			/// <summary>
			/// 
			/// </summary>
			public const String Append						= "append";			
			#endregion
		}
		#endregion
	}
}
