/*
 * Bundles access to telephony configuration behind one interface of read-only properties: a
 * manager per configuration area and the directory config objects of the containers the entries
 * live in. Callers fetch a manager here and then use its own query, modify and reload operations.
 */
using CALBEREL.Atlas.Directory;
using CALBEREL.Atlas.Telephony.Config.MXP;

namespace CALBEREL.Atlas.Telephony.Config;

//----------------------------------------------------------------------------
// IATTConfigManager
//
// Config manager interface
//----------------------------------------------------------------------------
public interface IATTConfigManager
{
	//----------------------------------------------------------------------
	// managers
	//----------------------------------------------------------------------

	IATTPBXManager PBXManager { get; }
	IATTPBXLineManager PBXLineManager { get; }
	IATTDialParamManager DialParamManager { get; }
	IATTVirtualLineManager VirtualLineManager { get; }
	IATTGeneralSettingsManager GeneralSettingsManager { get; }
	/// <summary>
	/// Typed from the MXP sub-namespace imported above, unlike the other managers.
	/// </summary>
	IATTMXPSettingsManager MXPSettingsManager { get; }

	//----------------------------------------------------------------------
	// directories
	//----------------------------------------------------------------------

	IATDirectoryConfigObject TelephonyLogContainer { get; }
	/// <summary>
	/// These containers are directory config objects, not managers, and offer no query methods
	/// here.
	/// </summary>
	IATDirectoryConfigObject PBXContainer { get; }
	IATDirectoryConfigObject PBXLineContainer { get; }
	IATDirectoryConfigObject DialParamContainer { get; }
};
