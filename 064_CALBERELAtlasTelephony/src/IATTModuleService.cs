using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.StunTurn;

namespace CALBEREL.Atlas.Telephony
{
	/// <summary>
	/// The contract attribute names this interface as its own service contract.
	/// </summary>
	[ATContract(typeof(IATTModuleService))]
    public interface IATTModuleService
	{
		/// <summary>
		/// Interface to Virtualline: Conferenece mask
		/// </summary>
		/// <param name="a_userId">User ID</param>
		/// <param name="a_isXPhoneUserGuid">isXPhoneUserGuid</param>
		/// <param name="a_guidLine">Line GUID</param>
		/// <param name="a_guidCall">Call GUID</param>
		/// <param name="a_caps">Requested capabilities.</param>
		/// <returns>The capabilities supported by the line.</returns>
		enumTransferModes ACMaskConferenceCaps(System.Guid a_userId, bool a_isXPhoneUserGuid, ATGuid a_guidLine, ATGuid a_guidCall, enumTransferModes a_caps);

		/// <summary>
		/// Interface to Virtualline: Conference function
		/// </summary>
		/// <param name="a_userId">User ID</param>
		/// <param name="a_isXPhoneUserGuid">isXPhoneUserGuid</param>
		/// <param name="a_guidLine">Line GUID.</param>
		/// <param name="a_guidCall">Call GUID.</param>
		/// <param name="a_action">The action to perform - a conference.</param>
		/// <returns>true on success, or false on failure.</returns>
		bool ACConference(System.Guid a_userId, bool a_isXPhoneUserGuid, ATGuid a_guidLine, ATGuid a_guidCall, enumTransferModes a_action);

		/// <summary>
		/// Scans this client for call stations which contain a specific
		/// telephone number. Either address or DID address.
		/// </summary>
		/// <param name="a_hashLineAddress">The telephone number to search for.</param>
		/// <param name="a_typeFilter">Filter by specific call stations.</param>
		/// <param name="a_flagsFilter">Filter using flags.</param>
		/// <returns>
		/// Tuples list containing item1 = virtual line GUID,
		/// item2 = local TAPI line GUID, item3 = PBX line GUID.
		/// </returns>
		List<Tuple<ATGuid, ATGuid, ATGuid>> FindVirtualLines(
			string a_hashLineAddress,
			enumVirtualLineType a_typeFilter = default(enumVirtualLineType),
			enumVirtualLineFlags a_flagsFilter = default(enumVirtualLineFlags));

		/// <summary>
		/// Scans this client for call stations which contain a specific
		/// telephone number. Either address or DID address.
		/// </summary>
		/// <param name="a_hashLineAddress">Any of the telephone numbers to search for.</param>
		/// <param name="a_typeFilter">Filter by specific call stations.</param>
		/// <param name="a_flagsFilter">Filter using flags.</param>
		/// <returns>
		/// Tuples list containing item1 = virtual line GUID,
		/// item2 = local TAPI line GUID, item3 = PBX line GUID.
		/// </returns>
		List<Tuple<ATGuid, ATGuid, ATGuid>> FindVirtualLines(
			IEnumerable<string> a_hashLineAddress,
			enumVirtualLineType a_typeFilter = default(enumVirtualLineType),
			enumVirtualLineFlags a_flagsFilter = default(enumVirtualLineFlags));

		/// <summary>
		/// Scans this client for call stations which contain a specific
		/// telephone number. Either address or DID address.
		/// </summary>
		/// <param name="a_hashLineAddress">The telephone number to search for.</param>
		/// <param name="a_typeFilter">Filter by specific call stations.</param>
		/// <param name="a_flagsFilter">Filter using flags.</param>
		/// <returns>PBXLineGuid Guids of the PBX lines found.</returns>
		List<ATGuid> FindPBXLines(
			string a_hashLineAddress,
			enumVirtualLineType a_typeFilter = default(enumVirtualLineType),
			enumVirtualLineFlags a_flagsFilter = default(enumVirtualLineFlags));

		/// <summary>
		/// Scans this client for call stations which contain a specific
		/// telephone number. Either address or DID address.
		/// </summary>
		/// <param name="a_hashLineAddress">Any of the telephone numbers to search for.</param>
		/// <param name="a_typeFilter">Filter by specific call stations.</param>
		/// <param name="a_flagsFilter">Filter using flags.</param>
		/// <returns>PBXLineGuid Guids of the PBX lines found.</returns>
		List<ATGuid> FindPBXLines(
			IEnumerable<string> a_hashLineAddress,
			enumVirtualLineType a_typeFilter = default(enumVirtualLineType),
			enumVirtualLineFlags a_flagsFilter = default(enumVirtualLineFlags));

		/// <summary>
		/// Executes a NAT type test using STUN/TURN.
		/// </summary>
		/// <param name="a_stunUrl">The STUN address to use.</param>
		/// <param name="a_stunPort">port</param>
		/// <param name="a_satelliteGuid">satellite GUID</param>
		NatTypeTestResult ExecuteNatTypeTest(string a_stunUrl, int a_stunPort, ATGuid a_satelliteGuid);

		/// <summary>
		/// Add's a time info about how long a call takes.
		/// </summary>
		void TraceLineServiceWaitTime(ATGuid a_lineGuid, TimeSpan a_time, bool a_success, string a_method);

       
	}
}
