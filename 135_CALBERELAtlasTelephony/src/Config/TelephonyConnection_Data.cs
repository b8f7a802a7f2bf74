using System;
using System.Diagnostics;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Telephony.DialParam;

namespace CALBEREL.Atlas.Telephony.Config {
	// ATTPBXSystem ^= CteTePBXSystem

	public enum ATTPBXSystem {
		[EnumMember] Unknown = 0,
		/// <summary>
		/// These values travel as numbers, so existing members must keep their values. Add new
		/// systems only at the end.
		/// </summary>
		[EnumMember] Tapi2Tel = 1,
		[EnumMember] CstaTel = 2,
		[EnumMember] MXP = 3,
		[EnumMember] FreeSwitch = 4,
		[EnumMember] FreeSwitchGateway= 5,
		[EnumMember] Broadsoft = 6,
		[EnumMember] Pelvovo = 7
	}

	// ATTPBXType		^= CteTePBXType

	[DataContract]
	public enum ATTPBXType {
		/// <summary>
		/// The numeric values are persisted and exchanged with the server. Never renumber them;
		/// append new PBX types after FreeswitchInternal.
		/// </summary>
		[EnumMember] Unknown = 0,

		[EnumMember] HiPath3000 = 1,
		[EnumMember] CAP20 = 2,
		[EnumMember] TAPI = 3,
		[EnumMember] MXP = 4,
		[EnumMember] OpenScape = 5,
		[EnumMember] Nortel_CS1000 = 6,
		[EnumMember] Nortel_CS2000 = 7,
		[EnumMember] FreeSwitch = 8,
		[EnumMember] GaldeviaDMCC = 9,
		[EnumMember] Cisco = 10,
		[EnumMember] CA4000 = 11,
		[EnumMember] Telcat = 12,
		[EnumMember] AlcatelOXE = 13,
		[EnumMember] AlcatelOXO = 14,
		[EnumMember] Aastra_800 = 15,
		[EnumMember] Aastra_OpenCom = 16,
		[EnumMember] BelgaCom_500 = 17,
		[EnumMember] Aastra_400 = 18,
		[EnumMember] Aastra_MX_One = 19,
		[EnumMember] Aastra_5000 = 20,
		[EnumMember] OpenScapeOffice = 21,
		[EnumMember] Pelvovo = 22,
		[EnumMember] TelesC5 = 23,
		[EnumMember] CALBEREL_uaCSTA = 24,
		[EnumMember] OpenScapeBusiness = 25,
		[EnumMember] FreeswitchGateway = 26, // -> CteTePBXType.FreeSwitch
		[EnumMember] BroadWorks = 27,
		[EnumMember] BroadCloud = 28,	// (no more xsi support on legacy broadsoft dlan)
		[EnumMember] BroadsoftDLAN = 29,
		[EnumMember] FreeswitchInternal = 30, // [CloudVoice] "-> CteTePBXSystem.Cloud;
	}

	[DataContract]
	public enum ATTPBXConfig {
		[EnumMember] Unknown = 0,
		[EnumMember] TAPI = 1,
		[EnumMember] TCP = 2,
		[EnumMember] TR87 = 3,
		[EnumMember] MXP = 4,
		[EnumMember] FreeSwitch = 5,
		[EnumMember] Cisco = 6,
		[EnumMember] AlcatelOXE = 7,
		[EnumMember] GaldeviaDMCC = 8,
		[EnumMember] TCPUserPwd = 9,
		[EnumMember] TelesC5 = 10,
		[EnumMember] FreeSwitchGateway = 11,
		[EnumMember] BroadWorks = 12,
		[EnumMember] BroadCloud = 13,
		[EnumMember] BroadsoftDLAN = 14,
		[EnumMember] FreeSwitchInternal = 15,
		[EnumMember] Pelvovo = 16,
	}

	/// <summary>
	/// These are bit flags, so one address can report several kinds at once, for example Station |
	/// Group = 0x03.
	/// </summary>
	[Flags]
	public enum ATTPBXDeviceType {
		Invalid = 0,
		Station = 0x01,
		Group = 0x02,
		ACDGroup = 0x04,
		MXP = 0x08,
	}

	// ATTVoipCodec		^= CteSrvTelephony.IntCstPBXCodec

	[DataContract]
	public enum ATTVoipCodec {
		[EnumMember] OPUS = 0,
		[EnumMember] G722 = 1,
		[EnumMember] G711_alaw = 2,
		[EnumMember] G711_ulaw = 3
		// there is also clear channel mode without any codec
	}

	[DataContract]
	public enum ATTSipGwType {
		/// <summary>
		/// These members have implicit values from 0 upward in declaration order. Inserting or
		/// reordering them changes every later value, for example AnyNode is 13 and Elderix5000 is
		/// 14.
		/// </summary>
		[EnumMember] Default,           // [CloudVoice] A-Law, H323,FSIP2_315 opti, TUNNL, FaxT NeXoip(?)
		[EnumMember] UnifyHiPath3000,   // [CloudVoice] A-Law, H323,
		[EnumMember] UnifyOpenScapeBusiness,
		[EnumMember] UnifyOpenScapeVoice,
		[EnumMember] UnifyOpenScape4000,
		[EnumMember] GaldeviaACM,
		[EnumMember] GaldeviaIpOffice,
		[EnumMember] AlcatelOXE,
		[EnumMember] AlcatelOXO,
		[EnumMember] CiscoCallManager,
		[EnumMember] Aastra400,
		[EnumMember] AastraMxOne,       // [CloudVoice] Aastra OpenCom MXONE // [DEPRECATED]
		[EnumMember] PelvoVoV11,
		[EnumMember] AnyNode,			// [Telepresence] equal to setting SIPGatewayType {5,6,7} <--[xbs external do not change order]
		[EnumMember] Elderix5000,		    // [CloudVoice] A-Law, H323,
	}

	[DataContract]
	[Flags]
	public enum ATTPBXAutoConfig {
		/// <summary>
		/// Zero is the default. With no bits set, lookup must find exactly one line.
		/// </summary>
		[EnumMember] Find_Unique						= 0,       // find unique line over PBX masks                                 (error if multiple lines found)	

		[EnumMember] Try_Find_Unique_Without_PBX_DialParam		= 0x1,       // try disable PBX dialparam and find unique line with dialparam   (error if multiple lines found)	
		[EnumMember] Find_First							= 0x2,       // find first line over PBX masks without checking multiple lines  (no error -> first one found)	

		[EnumMember] Try_Find_Existing					= 0x4,       // if new PBX has already lines stop and use them to find unique number with dial params
		[EnumMember] Move_Existing_To_New_PBX			= 0x8,       // adapt first partial line to new PBX if TeleNumberSearch matching new PBX mask(s) (PBX guid, DialParam guid)  
		[EnumMember] Verify_Device						= 0x10,      // verify device exists on PBX and get PBXChannel if requested

		[EnumMember] Find_First_With_Verify_Device		= 0x20,      // include verify device to find first line over PBX masks without checking multiple lines  (error if no line has correct device address)	
		[EnumMember] LineAddress_From_SearchNumber		= 0x40,      // convert internal number from extension to station address (or vice versa)
		[EnumMember] AutoLineAddress_From_SearchNumber	= 0x80,      // internal number is multiple addresses [";" separated] inside CstaDev
		[EnumMember] Move_Existing_To_New_PBX_Unspecified = 0x100,   // same as Move_Existing_To_New_PBX only if old PBX was unspecified; requires other flags 
		/// <summary>
		/// The reserved bits keep the gap up to 0x1000. Reuse them only when both sides agree on
		/// their meaning.
		/// </summary>
		[EnumMember] Unused_200 = 0x200,
		[EnumMember] Unused_400 = 0x400,
		[EnumMember] Unused_800 = 0x800,

		[EnumMember] Disable_Exception_Trace		= 0x1000,    // disavle exception trace in Tapi3Net
	}

	// ATTPBXTapiEnumFlags ^= CST_TapiEnumFlags

	[DataContract]
	[Flags]
	public enum ATTPBXTapiEnumFlags {
		[EnumMember]
		Empty = 0,
		[EnumMember]
		UsePrivateEnumCache = 0x01,						// default: global enum cache; [NOT WORKING YET ON 2018-07-03]
		[EnumMember]
		DisableResetCache = 0x02,						// use existing cache and disable reset
		[EnumMember]
		DisableResetGlobalCache = 0x04					// disable clean up of global cache if not used anymore
	}

	// ATTPBXState		^= CteTePBXState

	public enum ATTPBXState {
		Unknown = 0,
		Disabled = 1,
		Started = 2,
		Started_WithLineErrors = 3,
		Stopped = 4,
		Stopped_Error = 5,

		// additional states to CteTePBXState     
		Started_WithWarnings = 6,
		Loading = 7,
	}

	// ATTPBXLineState	^= CteTeState

	public enum ATTPBXLineState {
		/// <summary>
		/// The values mirror another state enum, so keep the numbering aligned when adding states.
		/// </summary>
		Unknown			= 0,
		Disabled		= 1,
		Disabled_PBX	= 2,
		Open			= 3,
		Closed			= 4,  // PBX not configured correctly	(password wrong)
		OutOfService	= 5,  // device not exists on PBX or no login
		Error			= 6,
		NoLicense		= 7,
		ClosedDynamic	= 8,
		OpenPending		= 9,
		OpenWithRestrictions = 10,	// for in-direct paths (device cannot be used for direct calls)
		ErrorOutOfService = 11,     // out of service - up-to-date protocol text is available in error handling
	}

	[Flags]
	public enum ATTVirtualLineFlags {
		Empty = 0,
		KeepUnused = 0x01,
		Config_NoSelect = 0x02,
		Config_SetupStatic = 0x04,
		Config_SyncUserNumber = 0x08,
		ConferenceLine = 0x10,
		AnyDevice = 0x20,
		AnyDeviceStandalone = 0x40,
		SipSoftphone = 0x80,
	}

	/// <summary>
	/// The values combine a computer part and a select or address part, for example
	/// Computer_Address = 5 = Computer 2 + Address 4. Keep that arithmetic when extending the enum.
	/// </summary>
	public enum ATTVirtualLineOwnerOpenMode {
		Static = 0,
		Select = 1,
		Computer = 2,
		Computer_Select = 3,
		Address = 4,
		Computer_Address = 5,
	}

	/// <summary>
	/// The levels increase in verbosity, so comparisons such as mode &gt;= Warning depend on this
	/// order.
	/// </summary>
	public enum ATTPBXLogMode {
		[EnumMember] Off = 0,
		[EnumMember] Error = 1,
		[EnumMember] Warning = 2,
		[EnumMember] Information = 3,
		[EnumMember] Debug = 4
	}
}
