/*
 * Defines the serializable enums for fixed-mobile convergence: forwarding modes, device types,
 * automatic device selection, the one-number service state, and configuration and softphone data
 * events.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Telephony.Fmc {
	[DataContract]
	[Flags]
	public enum ATTFmcForwardModes {
		/// <summary>
		/// The values are single bits that can be combined; 2 is skipped, so NoAnswer | Busy is 12
		/// and Unconditional | NoAnswer is 5.
		/// </summary>
		[EnumMember] Unknown = 0,
		[EnumMember] Unconditional = 1,
		[EnumMember] NoAnswer = 4,
		[EnumMember] Busy = 8,
		[EnumMember] BusySoftphoneDesktop = 16,
		[EnumMember] BusySoftphoneMobile = 32,
		[EnumMember] UnavailableSoftphoneDesktop = 64,
		[EnumMember] UnavailableSoftphoneMobile = 128
	}

	[DataContract]
	[Flags]
	public enum ATTFmcDeviceTypes {
		[EnumMember] EMPTY = 0,
		[EnumMember] MOBILE = 1,
		[EnumMember] HOMEOFFICE = 2,
		[EnumMember] SOFTPHONE = 4,
		[EnumMember] CUSTOM_1 = 8,
		[EnumMember] CUSTOM_2 = 16,
		[EnumMember] OFFICE = 32,
		[EnumMember] SOFTPHONE_MOBILE = 64
	}

	[DataContract]
	public enum ATTFmcAutoDeviceSelection {
		[EnumMember] Off = 0,
		[EnumMember] SoftphoneDesktopOfflineToMobile = 1,
		[EnumMember] SoftphoneDesktopToMobile = 2,
		[EnumMember] SoftphoneMobileToDesktop = 3,
		[EnumMember] SoftphoneDialed = 4,
	}

	[DataContract]
	public enum ATTFmcOneNumberService {
		[EnumMember] Unknown = 0,
		[EnumMember] Enabled = 1,
		[EnumMember] Disabled = 2,
		[EnumMember] Legacy = 3,
	}

	[DataContract]
	[Flags]
	public enum ATTFmcConfigEvents {
		[EnumMember] Empty = 0,
		[EnumMember] DeviceChange = 1,
		[EnumMember] DeviceListChange = 2,
	}

	[DataContract]
	[Flags]
	public enum ATTFmcSipSoftphoneDataEvents {
		[EnumMember] Empty = 0,
		[EnumMember] DataChange = 1,
	}
}
