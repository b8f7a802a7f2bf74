/*
 * Numbers dial parameter configuration versions, with Version_Current equal to 3.
 */
using CSScriptLibrary;

namespace CALBEREL.Atlas.Telephony.DialParam {
	public enum ATTDPConfigVersion {
		Auto = -1,
		Empty = 0,
		Version_1 = 1,
		Version_2 = 2,
		Version_3 = 3,
		Version_Next = Version_3 + 1,
		Version_Current = Version_3,
}
}
