using System;
using System.Collections;
using System.Collections.Generic;
using CALBEREL.Atlas.Net;
namespace CALBEREL.Atlas.Telephony.Config;

//----------------------------------------------------------------------------
// IATTPBXManager
//
// PBX manager interface
//----------------------------------------------------------------------------
public interface IATTPBXManager
{
	//----------------------------------------------------------------------
	// touch
	//----------------------------------------------------------------------

	// get a new PBX object
	ATTPBXObjectSerial GetNew();

	// get a new PBX line variant config object
	ATTVarConfigObjectSerial GetNewPBXLineVarConfig();

	//----------------------------------------------------------------------
	// touch
	//----------------------------------------------------------------------

	// modify an existing PBX object
	// a_object must contain the new data
	void Modify(ref ATTPBXObjectSerial a_object);

	// create a PBX in the database
	// a_object must contain the new data
	void Create(ref ATTPBXObjectSerial a_NewObject);

	// delete a PBX object
	void Delete(ATGuid a_guid);

	//----------------------------------------------------------------------
	// query
	//----------------------------------------------------------------------
	
	// query for all PBX objects
	// returns a list with objects of type ATTPBXObjectSerial
	ArrayList Query(ATTPBXQueryParam a_queryParam, string a_value);

	// query for all PBX names
	Hashtable QueryNames();

	// query for all PBX types
	Hashtable QueryTypes();

	// query for all PBXLineVarConfig objects with a certain PBX
	Hashtable QueryPBXLineVarConfigNames(ATGuid a_guid);

	// get a single variant config object
	ATTVarConfigObjectSerial GetPBXLineVarConfig(ATGuid a_varConfigGuid);

	// get a single variant config object for the default in a PBX object
	ATTVarConfigObjectSerial GetDefaultPBXLineVarConfig(ATGuid a_guid);

	// query for varconfig names varconfig stored in a pbx
	ArrayList GetVarConfigInfo(ATTPBXObjectSerial a_object);

	// query for PBX line varconfig names varconfig stored in a pbx
	ArrayList GetPBXLineVarConfigInfo(ATTPBXObjectSerial a_object);

	// the internal cache will be invalidated
	// by calling this method. This can for example used
	// if the database is shared by more than one server
	// or if the database was modified externally
	void ReloadAll();

	// query for all pbx types and return hash of names
	[Obsolete("The PBX-Types should not used without order in a_tyeOrder")]
	Hashtable PBXTypeList();

	// query for all pbx types and return hash of names
	Hashtable PBXTypeList(out ArrayList a_typeOrder);

	// query for all pbx types and return list of typle wiith Type, Name and HasConnectionTest
	System.Collections.Generic.List<Tuple<ATTPBXType, string, bool>> PBXTypeInfo();

	// query for avaliable pbx TAPI types
	System.Collections.Generic.List<Tuple<string, bool>> PBXTypeInfoTAPI();

	// query for all log modes and rreturn hash of names
	[Obsolete("The LogModes should not used without order in a_logModeOrder")]
	Hashtable PBXLogModeList();

	// query for all log modes and rreturn hash of names
	Hashtable PBXLogModeList(out ArrayList a_logModeOrder);

	// return time of last change to the database on client side
	// use this function to be able to regenerate PIS personalized lines if they depend
	// on dependencies that are not part of the export (e.g. user format template) 
	System.DateTime ModifyTimeStamp(bool a_withDependencies);

	// convert pbx type to pbx system
	ATTPBXSystem PBXTypeToPBXSystem(ATTPBXType a_type);

	// convert pbx type to pbx config
	ATTPBXConfig PBXTypeToPBXConfig(ATTPBXType a_type);

	// Retrieves the list of available SIP gateway provider types
	// key: provider type, value: name of provider type
	Dictionary<ATTSipGwType, string> SipGatewayTypeList();

	// Indicates, if a connection test is supported for the passed pbx type configuration
	bool IsConnectionTestSupported(ATTPBXType a_type);

	// Executes connection test for a PBX object
	// returns tuple: test result, detailed message of failure (valid only for ATTPBXConnectionTestResult.Failed), ATInternetConnectivity
	System.Threading.Tasks.Task<(ATTPBXConnectionTestResult, string, ATInternetConnectivity)> ExecuteConnectionTestAsync(ATTPBXObjectSerial a_object, bool a_forceAuthentication = false, System.Threading.CancellationToken? a_token = null);

	/// <summary>
	/// Gibt die Default-Konfiguration für den angegebenen PBX-Typ zurück
	/// </summary>
	/// <param name="pbxType">Typ der PBX</param>
	/// <returns>Konfiguration</returns>
	Dictionary<string, string> GetDefaultConfiguration(ATTPBXType pbxType);
}
