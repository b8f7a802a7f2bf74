namespace CALBEREL.Atlas.Telephony
{
	//---------Enums------------------------------------------
	
	// Phone states (bit masks)
	public enum enumPhoneStates
	{
		PS_UNKNOWN				= 0x0000,
		PS_ONHOOK				= 0x0001,
		PS_OFFHOOK				= 0x0002,
		/// <summary>
		/// PS_MUTE is ONHOOK|OFFHOOK (0x1|0x2 = 0x3), so the low nibble holds one state value, not
		/// independent flags. Compare (state &amp; PS_MASK) == PS_MUTE; testing (state &amp;
		/// PS_ONHOOK) != 0 would also match a muted phone.
		/// </summary>
		PS_MUTE					= 0x0003,
		PS_MASK					= 0x000f,
		PSA_HANDSET_SPEAKER		= 0x0010,
		PSA_HANDSET_MIC			= 0x0020,
		PSA_SPEAKER				= 0x0040,
		PSA_MIC					= 0x0080,
		PSA_HEADSET_SPEAKER		= 0x0100,
		PSA_HEADSET_MIC			= 0x0200,
		PSA_INSERVICE			= 0x0400,
		PSA_OUTOFSERVICE		= 0x0800,
		/// <summary>
		/// In service for the owner of the line only (named by other client versions; the first
		/// free attribute bit).
		/// </summary>
		PHONE_STATE_INSERVICE_OWNER	= 0x1000,
		/// <summary>
		/// The treatment of the phone's properties changed, so its device data is read again
		/// (named by other client versions; the next free attribute bit).
		/// </summary>
		PropertyTreatment		= 0x2000,
		/// <summary>
		/// PSA_MASK covers bits 4 to 19 (0x00010 through 0x80000), so the attributes never overlap
		/// the state nibble or the PSC_ bits from 0x100000 upward.
		/// </summary>
		PSA_MASK				= 0xffff0,
		PSC_HANDSET				= 0x0100000,
		PSC_SPEAKER				= 0x0200000,
		PSC_HEADSET				= 0x0400000,
		/// <summary>
		/// PSC_MASK is bit 31 through 20 and would overflow an int, so unchecked makes it negative.
		/// Test it with a bitwise AND, never with a signed comparison.
		/// </summary>
		PSC_MASK				= unchecked((int)0xfff00000),
	}

	// Phone change (bit mask)
	public enum enumPhoneChange
	{
		PC_EMPTY				= 0x00,
		/// <summary>
		/// All 32 bits set (-1), so it also matches any change bit added later.
		/// </summary>
		PC_ALL_MASK				= unchecked((int)0xffffffff),
		PC_STATE				= 0x0001,
		PC_ATTRIBUTES			= 0x0002,
		PC_CAPS					= 0x0004,
		PC_DISPLAY				= 0x0008,
		PC_FEATURES				= 0x0010,
		/// <summary>
		/// The softphone of the phone was closed (named by other client versions; the next free bit).
		/// </summary>
		PHONE_CHANGE_CLOSE		= 0x0020,
		/// <summary>
		/// The phone's previous state changed, beside PC_STATE for its new state (named by other
		/// client versions; the next free bit).
		/// </summary>
		eOLD_STATE				= 0x0040,
	}

	// Property flags
	public enum enumPropertyFlags
	{
		PROPERTY_NORMAL			= 0x00,
		PROPERTY_READONLY		= 0x01,
		PROPERTY_VERSION		= 0x02,
		PROPERTY_TEMPLATE		= 0x04,
		PROPERTY_CAP			= 0x08,
		PROPERTY_REGCFG			= 0x10,
		PROPERTY_STREAM_ENABLE	= 0x20,
		PROPERTY_STREAM_DISABLE	= 0x40,
		PROPERTY_DYNAMIC		= 0x80,
		PROPERTY_EVENT_DISABLE	= 0x100,
		/// <summary>
		/// READONLY|CAP (0x01|0x08 = 0x09); test it with (flags &amp; PROPERTY_READONLYCAP) ==
		/// PROPERTY_READONLYCAP to require both.
		/// </summary>
		PROPERTY_READONLYCAP	= 0x09,
	}

	// Virtual Line change flags
	public enum enumVirtualLineChange
	{
		VLC_NOCHANGE					= 0x00,
		VLC_NAME						= 0x01,
		VLC_ACTIVE_OWNERS				= 0x02,
		VLC_SECURITY_PUBLICLINE			= 0x04,
		VLC_SECURITY_OWNER				= 0x08,
		VLC_SECURITY_PARENT				= 0x10,
		VLC_SECURITY_OTHER				= 0x20,
		VLC_CHILDINDEX					= 0x40,
		VLC_TYPE						= 0x80,
		VLC_FLAGS						= 0x100,
		VLC_MAINLINE					= 0x200,
	}
	
	// Virtual Line type
	public enum enumVirtualLineType
	{
		VLTYPE_UNKNOWN					= 0x00,
		VLTYPE_STATIC					= 0x01,
		VLTYPE_DYNAMIC					= 0x02,
		VLTYPE_REMOTE					= 0x04,
		VLTYPE_SYSTEM					= 0x08,
		/// <summary>
		/// Line types that other client versions name and that have no bit of their own above; the
		/// next free bits. Their dynamic user child lines are VLTYPE_DYNAMIC.
		/// </summary>
		Group							= 0x10,
		Family							= 0x20,
		ChildLinesAggregate				= 0x40,
		Conference						= 0x80,
	}

	// Virtual Line flags
	public enum enumVirtualLineFlags
	{
		VLFLAGS_NONE					= 0x00,
		VLFLAGS_RIGHT_INIT_OWNER		= 0x01,
		VLFLAGS_PARENT_IS_USER			= 0x02,
		VLFLAGS_CONFIG_NO_SELECT		= 0x04,
		VLFLAGS_CONFIG_SETUP_STATIC		= 0x08,
		VLFLAGS_CONFIG_NO_QUERY			= 0x10,
		/// <summary>
		/// Not the same bit as VLC_MAINLINE (0x200) in enumVirtualLineChange; the two enums must
		/// not be mixed.
		/// </summary>
		VLFLAGS_MAINLINE				= 0x20,
		VLFLAGS_ANYDEVICE				= 0x40,
		VLFLAGS_ANYDEVICE_STANDALONE	= 0x80,
		VLFLAGS_CONFERENCE				= 0x100,
		/// <summary>
		/// A child virtual line, which takes name and main-line state from its parent (named by
		/// other client versions; the next free bit).
		/// </summary>
		ChildVLine						= 0x200,
	}

	// TAPI Errors
	public enum enumTelErrors
	{
		/// <summary>
		/// These numbers are exchanged between client and server. Keep existing values; 100s are
		/// engine and line errors, 200s are COM port errors and 300s are protocol errors.
		/// </summary>
		TEL_ERROR_NONE				= 0,		// no error
		TEL_ERROR_UNKNOWN			= 1,		// unknown error
		TEL_ERROR_COMERROR			= 2,		// unknown com error
		TEL_ERROR_COMERROREXTENDED	= 3,		// extended com error
		TEL_ERROR_EXCEPTION			= 4,		// unknown exception

		TEL_ERROR_CREATEOBJECT		= 100,		// can't open engine com object
		TEL_ERROR_READONLY			= 101,		// read only
		TEL_ERROR_PROPERTIES		= 102,		// error on setting/retrieving properties

		TEL_ERROR_OUTOFSERVICE		= 103,		// line/phone is out of service
		TEL_ERROR_INVALIDNUMBER		= 104,		// given number is invalid
		TEL_ERROR_DIAL				= 105,		// error during linePrepareAddToConference
		TEL_ERROR_PICKUP			= 106,		// error during lineGetNewCall
		TEL_ERROR_DROP				= 107,		// error during lineDrop
		TEL_ERROR_START				= 108,		// error during lineMakeCall
		TEL_ERROR_HOLD				= 109,		// error during lineHold
		TEL_ERROR_COMPLETE			= 110,		// error during lineCompleteTransfer
		TEL_ERROR_CONSULTATION		= 111,		// error during lineSetupTransfer
		TEL_ERROR_CALLSTATE			= 112,		// attempt to drop call with no connected state
		TEL_ERROR_CALLHANDLE		= 113,		// can't get call handle
		TEL_ERROR_NOTIMPL			= 114,		// function not implemented
		TEL_ERROR_INVALIDARG		= 115,		// error return by various functions ( e.g. setCallState )
		TEL_ERROR_FAILED			= 116,		// error return by various functions ( e.g. setCallState )
		TEL_ERROR_VERSION			= 117,		// XPhone version missmatch (Atlas-Server - XPhone)
		TEL_ERROR_STOP				= 118,		// can't stop tapi funciton

		TEL_ERROR_PARK				= 119,		// can't park call
		TEL_ERROR_REDIRECT			= 120,		// can't redirect call
		TEL_ERROR_CONFERENCE		= 121,		// can't conference call

		TEL_ERROR_LINEID			= 122,		// can't get line id
		TEL_ERROR_LINEPICKUP		= 123,		// can't pickup line
		TEL_ERROR_LINESENDINFO		= 124,		// can't send user info
		TEL_ERROR_LINESETCALLINFO	= 125,		// can't set call info

		TEL_ERROR_NOKEY				= 126,		// no keypad feature defined (Phone Key: HookSwitch)
		TEL_ERROR_LINENAME			= 127,		// virtual line name

		TEL_ERROR_NOLIC				= 128,		// no license

		TEL_ERROR_FORWARD			= 129,		// can't forward call

		TEL_ERROR_PENDING			= 130,		// transfer is pending
		TEL_ERROR_AGENT				= 131,		// agent error
		TEL_ERROR_SEC_DENIED		= 132,		// logon denied because of security settings
		TEL_ERROR_SEC_AUTH_USERABORT= 133,		// logon abort by user
		TEL_ERROR_SEC_AUTH_ERROR	= 134,		// logon error

		TEL_ERROR_LINECLOSE			= 135,		// lineClose
		TEL_ERROR_START_NET			= 136,		// StartNet Error
		TEL_ERROR_START_AUTH		= 137,		// StartAuth Error
		TEL_ERROR_LINEDEVICE		= 138,		// lineInitialize, lineGetNumDevs, lineNegotiateAPIVersion, lineNegotiateExtVersion
		TEL_ERROR_LINEACCESS		= 139,		// lineGetDevCaps problem. Check BCSIM Config
		TEL_ERROR_LINEOPEN			= 140,		// lineOpen Error, device is busy
		TEL_ERROR_NOTRUNK			= 141,		// Device is not a trunk line

		TEL_ERROR_ASSISTED_FAILED		=	142,	// Hout, Hin, Parkin: target is not connected and has no more alerting calls
		TEL_ERROR_ASSISTED_VERIFY		=	143,	// Hout, Hin, Parkin: CTI-Link has failed to get dial tone or confirmation response for a tone type (like busy) from the operator
		TEL_ERROR_ASSISTED_BUSY			=	144,	// Hout, Parkin: target is busy
		TEL_ERROR_ASSISTED_FORWARD		=	145,	// HIN: target has call forwared status
		TEL_ERROR_ASSISTED_PICKUP		=	146,	// HIN: can't seize device, or has already done for this HIN-Reqest
		TEL_ERROR_ASSISTED_DROP			=	147,	// HIN: Error during drop a call (no exclusive access)
		TEL_ERROR_ASSISTED_TIMOUT		=	148,	// HIN: Indication timers for verification has expired
		TEL_ERROR_ASSISTED_DEST_FAILED	=	149,	// HOUT: transfer or callpark to the destination has failed, when calling the destination manually
		TEL_ERROR_ASSISTED_DEST_BUSY	=	150,	// HOUT: the destination is busy, when calling the destination manually
		TEL_ERROR_ASSISTED_CONNECT_FAILED=	151,	// HOUT: server was not able to connect with the android client

		TEL_ERROR_COMPORT_OPEN		= 200,		// can't open comport
		TEL_ERROR_COMPORT_TIMEOUTS	= 201,		// can't get com timeouts
		TEL_ERROR_COMPORT_DCBBUILD	= 202,		// can't build com dcb
		TEL_ERROR_COMPORT_STATE		= 203,		// can't set com state
		TEL_ERROR_COMPORT_CTSOFF	= 204,		// timeout waiting for CTS on
		TEL_ERROR_COMPORT_NOTOPEN	= 205,		// port  is not open

		TEL_ERROR_PROTOCOL_BUFOVER	= 300,		// buffer overflow
		TEL_ERROR_PROTOCOL_ACKTIMEOUT= 301,		// timeout waiting for acknowledge
		TEL_ERROR_PROTOCOL_RXERROR	= 302,		// receive error
		TEL_ERROR_PROTOCOL_CHECKSUM	= 303,		// crc check failed
		TEL_ERROR_PROTOCOL_INITCORNET= 304,		// can't init cornet
	}

	// Telephony source logger modes (bit mask)
	public enum enumLogModes
	{
		LOG_OFF						= 0x0000,

		LOG_LINE_MIN				= 0x0001,
		LOG_LINE_CALLBACK			= 0x0002,
		LOG_LINE_STRUCT				= 0x0004,
		LOG_LINE_MASK				= 0x00ff,
		LOG_PHONE_MIN				= 0x0100,
		LOG_PHONE_CALLBACK			= 0x0200,
		LOG_PHONE_STRUCT			= 0x0400,
		LOG_PHONE_DISPLAY			= 0x0800,
		LOG_PHONE_MASK				= 0xff00,
		/// <summary>
		/// LINE_MIN|LINE_CALLBACK|PHONE_MIN|PHONE_CALLBACK (0x0003|0x0300 = 0x0303), without the
		/// struct dumps or the display.
		/// </summary>
		LOG_SMART					= 0x0303,
		/// <summary>
		/// Every line bit plus PHONE_MIN, PHONE_CALLBACK and PHONE_STRUCT (0x00ff|0x0700); only
		/// PHONE_DISPLAY (0x0800) is left out.
		/// </summary>
		LOG_NORMAL_MASK				= 0x07ff,
		/// <summary>
		/// Covers only the line and phone bits; LOG_SAVE, LOG_RESET and LOG_ONLINE lie above 0xffff
		/// and must be set on their own.
		/// </summary>
		LOG_ALL_MASK				= 0xffff,

		LOG_SAVE					= 0x10000,
		LOG_RESET					= 0x20000,
		LOG_ONLINE					= 0x100000,
	}

	// Telephony logger modes 2 (bit mask)
	public enum enumLogModes2
	{
		LOG2_OFF					= 0x0000,

		LOG2_NET					= 0x0001,
		LOG2_LAYERS					= 0x0002,
		LOG2_ASN1					= 0x0004,
		LOG2_CSTA					= 0x0008,
		LOG2_UNKNOWN				= 0x0010,
		LOG2_IPHONECMD				= 0x0020,
		LOG2_CONTEXT_MASK			= 0x0fff,

		LOG2_INFO					= 0x01000,
		LOG2_WARNING				= 0x02000,
		LOG2_ERROR					= 0x04000,

		LOG2_SAVE					= 0x10000,
		LOG2_RESET					= 0x20000,
		LOG2_SYSLOG					= 0x40000,

		LOG2_EVENT					= 0x100000,

		/// <summary>
		/// The low bits 0x3a are LAYERS|CSTA|UNKNOWN|IPHONECMD (0x02|0x08|0x10|0x20), leaving out
		/// NET and ASN1. The high nibble 0xf000 turns on INFO, WARNING, ERROR and bit 0x8000.
		/// </summary>
		LOG2_NORMAL_MASK			= 0x0f03a,
		/// <summary>
		/// SAVE, RESET, SYSLOG and EVENT lie above 0xffff and are not included.
		/// </summary>
		LOG2_ALL_MASK				= 0xffff,
	}

	// Information flags (bit mask) from OXAuxiliaryServiceManager
	public enum enumQueueInfo
	{
		QUEUEINFO_UNKNOWN			= 0x0000,
		QUEUEINFO_CALLSWAITING		= 0x0001,
	}

	// Menu Keys
	public enum enumMenuKeys
	{
		/// <summary>
		/// Bit values, so several keys can be reported in one value.
		/// </summary>
		MENUKEY_OK					= 0x01,
		MENUKEY_LEFT				= 0x02,
		MENUKEY_RIGHT				= 0x04,
	}

	// enum to supply dedicated transfer modes
	public enum enumTransferModes
	{
		/// <summary>
		/// Zero, so it can only be tested by equality; (mode &amp; TRANSFER_UNKNOWN) is always 0.
		/// </summary>
		TRANSFER_UNKNOWN			= 0,

		TRANSFER_DEFAULT			= 0x01,
		TRANSFER_CONSULTATION		= 0x02,
		TRANSFER_BLIND				= 0x04,
		TRANSFER_CONFERENCE			= 0x08,
		TRANSFER_CONFERENCE_REM		= 0x10,
		TRANSFER_PARK				= 0x20,
		TRANSFER_REDIRECT			= 0x40,
		TRANSFER_HOLD				= 0x80,
		TRANSFER_CONFERENCE_AUTO	= 0x100,
		TRANSFER_SWAPHOLD			= 0x200,
		TRANSFER_HANDOVER			= 0x400,
		TRANSFER_VOICEMAIL			= 0x800,

		/// <summary>
		/// CONFERENCE|CONFERENCE_REM|CONFERENCE_AUTO (0x008|0x010|0x100 = 0x118).
		/// </summary>
		TRANSFER_MASK_CONFERENCE	= 0x118,
		/// <summary>
		/// CONSULTATION|BLIND|SWAPHOLD (0x002|0x004|0x200 = 0x206). Update the masks whenever a
		/// related mode is added.
		/// </summary>
		TRANSFER_MASK_CONSULTATION	= 0x206,
	}

	// security flags (bitmask) telling what the problem has been (if any)
	public enum enumServiceChangeReason
	{
		// also see enum enumSecurityBreach in OXPermission (covered by range from 0x0000 SCR_NONE to 0x00ff SCR_SEC_UNKNOWN)
		SCR_NONE							=	0x000000,	// not specified internal sever error
		/// <summary>
		/// Each group has its own byte: security 0x0000ff, server 0x00ff00, client 0xff0000, and
		/// line and PBX errors from 0x1000000 up. A group is tested by masking that byte, so new
		/// values must stay inside their group's range.
		/// </summary>
		SCR_SEC_UNKNOWN						=	0x000001,	// unknown security error
		SCR_SEC_LINE_OWNERCHANGED			=	0x000002,	// target service has been changed

		// server stopping An AgentError was detected or a module called AmphiErrExit
		SCR_SRV_UNKNOWN						=	0x000100,	// unknown error on telephony application
		SCR_SRV_SHUTDOWN					=	0x000200,	// telephony application has been stopped 
		SCR_SRV_CONFIG						=	0x000400,	// error on readnig/writing the configuration (telephony application)
		SCR_SRV_KEEPALIVE					=	0x000800,	// server doesn't respond
		SCR_SRV_LICENSE						=	0x001000,
		SCR_SRV_TCPCONNECTION_CLOSED		=	0x002000,	// server TCP connection closed

		// client closing
		SCR_CLT_UNKNOWN						=	0x010000,
		SCR_CLT_KEEPALIVE					=	0x020000,	// keep alive timout expire
		SCR_CLT_TCPCONNECTION_CLOSED		=	0x040000,	// client TCP connection closed
		SCR_CLT_REMOTING_ERROR				=	0x080000,	// fax client .net remoting error
		SCR_CLT_AUTHENTICATION				=	0x100000,	// fax client authentication error

		// line errors
		SCR_PBXLINE_ERROR					=	0x1000000,	//error on a call control function
		SCR_PBXLINE_OUTOFSERVICE			=	0x2000000,	//target service is out of service

		// pbx error
		SCR_PBX_ERROR						=	0x4000000	//pbx error - client must be restart telephony server
	}

	// SortMode for Javascript API
	public enum enumSortMode
	{
		SORTEMODE_NONE						=	0x0000,
		/// <summary>
		/// Single bits, so several sort criteria can be combined in one value.
		/// </summary>
		SORTEMODE_SIGNALLING				=	0x0001,
		SORTEMODE_CONNECTED					=	0x0002,
		SORTEMODE_TIME						=	0x0004,
		SORTEMODE_CONFERENCE				=	0x0008
	}
	
	//  Parameter to indicate the URI's destination number format
	public enum enumURINumberFormat
	{
		UNFMT_UNKNOWN						=	0x0000,
		
		UNFMT_TEL							=	0x0001,
		UNFMT_TEL_TEL						=	0x0002,
		UNFMT_TEL_GLOBAL					=	0x0004,
		UNFMT_TEL_LOCAL						=	0x0008,
		/// <summary>
		/// The TEL variants use the low byte and the SIP variants the high byte, so one TEL and one
		/// SIP flag can be combined and told apart with these masks.
		/// </summary>
		UNFMT_TEL_MASK						=	0x00ff,
		
		UNFMT_SIP							=	0x0100,
		UNFMT_SIP_SIP						=	0x0200,
		UNFMT_SIP_TEL						=	0x0400,
		UNFMT_SIP_USER						=	0x0800,
		UNFMT_SIP_USERPWD					=	0x1000,
		UNFMT_SIP_HOST						=	0x2000,
		UNFMT_SIP_HOSTPORT					=	0x4000,
		UNFMT_SIP_MASK						=	0xff00
	}

	// Telephony Events
	public enum enumTelephonyEvents
	{
		/// <summary>
		/// The numbers are shared by client and server; add new events with new values and never
		/// renumber.
		/// </summary>
		TEVT_UNKNOWN						= 0,
		TEVT_PHONESNAPSHOT					= 100,
		TEVT_DISCONNECT						= 101,
		TEVT_VIRTUALLINE_REMOVE				= 110,
		TEVT_VIRTUALLINE_ADD				= 111,
		TEVT_VIRTUALLINE_DEINIT				= 112,
		TEVT_VIRTUALLINE_CHANGE				= 113,
		TEVT_LINE_REMOVE					= 120,
		TEVT_LINE_ADD						= 121,
		TEVT_LINE_ERROR						= 122,
		TEVT_LINE_ERRORNOKEYS				= 123,
		TEVT_LINE_CLOSE						= 124,
		TEVT_LINE_PBXLINE_CHANGE			= 125,
		TEVT_DIALPARAM_CHANGE				= 126,
		TEVT_AUXSRV_EVENTS_INFO				= 127,
		TEVT_AUXSRV_EVENTS_DATA				= 128,
		TEVT_KEEPALIVE						= 129,
		TEVT_VIRTUALLINE_CHANGE_EX			= 130,	// C# delegate virtual line change style
		TEVT_LINE_SUCCESS					= 131,
	}

	// PhoneEvent flags
	public enum enumTelChange
	{
		/// <summary>
		/// TC_EMPTY is 0; an event carrying no flags equals it.
		/// </summary>
		TC_EMPTY							= 0x0,
		TC_LINE_REMOVE						= 0x1,
		TC_LINE_ADD							= 0x2,
		TC_ERROR							= 0x4,
		TC_CRASH							= 0x8,
	}

	// Serialize modes
	public enum enumSerializeMode
	{
		/// <summary>
		/// SM_COMPLETE is 0, so it can only be tested by equality, not with &amp;.
		/// </summary>
		SM_COMPLETE							= 0x0000,
		SM_COMPLETE_WITH_OLD				= 0x0001,
		SM_UPDATE_OLD						= 0x0002,
		SM_UPDATE_OLD_READONLY				= 0x0004,
		SM_UPDATE_CHANGE					= 0x0008
	}
}
