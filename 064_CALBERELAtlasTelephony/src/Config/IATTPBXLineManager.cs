using System;
using System.Collections;

namespace CALBEREL.Atlas.Telephony.Config;

//----------------------------------------------------------------------------
// IATTPBXLineManager
//
// PBX Line manager interface
//----------------------------------------------------------------------------
public interface IATTPBXLineManager
{
	//----------------------------------------------------------------------
	// touch
	//----------------------------------------------------------------------

	// get a new PBX line object
	ATTPBXLineObjectSerial GetNew();
	
	// get a new PBX line object and autoconfig 
	ATTPBXLineObjectSerial GetNewAutoConfig(string a_sNumber, bool a_bTryFindExisting);
	
	// get a new PBX line object and autoconfig
	ATTPBXLineObjectSerial GetNewAutoConfig(object a_pbx, string a_sNumber, bool a_bTryFindExisting);

	// get a new PBX line object and autoconfig, use Guid for applying flags
	ATTPBXLineObjectSerial GetNewAutoConfig(object a_pbx, object a_dialParam, string a_sNumber, bool a_bTryFindExisting);

	// get a new PBX line object and autoconfig, use Guid for applying flags
	ATTPBXLineObjectSerial GetNewAutoConfig(object a_pbx, object a_dialParam, string a_sNumber, bool a_bTryFindExisting, bool a_bVerifyDevice);

	// get a new PBX line object and autoconfig, specify flags
	ATTPBXLineObjectSerial GetNewAutoConfig(object a_pbx, object a_dialParam, string a_sNumber, ATTPBXAutoConfig a_flags);

	// get a new PBX line object and autoconfig, specify flags and cache
	ATTPBXLineObjectSerial GetNewAutoConfig(object a_pbx, object a_dialParam, string a_sNumber, ATTPBXAutoConfig a_flags, WeakReference a_cache);

	// get a new PBX line object and autoconfig, specify flags and cache and logging
	ATTPBXLineObjectSerial GetNewAutoConfig(object a_pbx, object a_dialParam, string a_sNumber, ATTPBXAutoConfig a_flags, WeakReference a_cache, System.Text.StringBuilder a_logging);

	// Try to create additional lines with specific configuration 
	System.Threading.Tasks.Task<bool> ExecuteCreatePBXLinesAsync(object a_pbx, System.Threading.CancellationToken a_cancel, ATTPBXCreateLineFlags? a_forceFlags = null);

	//----------------------------------------------------------------------
	// touch
	//----------------------------------------------------------------------

	// modify an existing PBXLine object
	// a_object must contain the new data
	void Modify(ref ATTPBXLineObjectSerial a_object);

	// create a PBXLine in the database
	// a_object must contain the new data
	void Create(ref ATTPBXLineObjectSerial a_NewObject);

	// bulk updates pbx lines of a pbx in one db transaction
	// item can be either ATTPBXLineObjectSerial or ATGuid, in
	// the latter case the line is deleted.
	// Returns a list of modified items
	ArrayList MultiUpdate(ArrayList a_list);

	// delete a PBXLine object from database
	void Delete(ATGuid a_guid);

	// delete a all PBX lines object from database
	void DeletePBX(ATGuid a_pbxGuid);

	//----------------------------------------------------------------------
	// query
	//----------------------------------------------------------------------
	
	// query for all PBXLine objects
	// returns a list with objects of type ATTPBXLineObjectSerial
	ArrayList Query(ATTPBXLineQueryParam a_queryParam, string a_value);

	// query for all PBXLine objects of a certain PBX
	// returns a list with objects of type ATTPBXLineObjectSerial
	ArrayList QueryPBX(ATGuid a_pbxGuid, ATTPBXLineQueryParam a_queryParam, string a_value);

	// query for all varconfig names
	ArrayList GetVarConfigInfo(ATTPBXLineObjectSerial a_object);

	// the internal cache will be invalidated
	// by calling this method. This can for example used
	// if the database is shared by more than one server
	// or if the database was modified externally
	void ReloadAll();

	// Return a flags that describe how the passed line is used
	ATTPBXLineUsage Usage(ATGuid a_guid);

	// Return the User Pblx Line TypeFlags if a DialParam is used by any user
	ATTUserLineTypes GetLineType(ATGuid a_guid);

	// Return the PBXSystem if a DialParam is used by any user
	ATTPBXSystem GetPBXSystem(ATGuid a_guid);

	// Returns the owner pbx type of a specified line guid or ATTPBXType.Unknown
	ATTPBXType GetPBXType(ATGuid a_guid);

	// return time of last change to the database on client side
	// use this function to be able to regenerate PIS personalized lines if they depend
	// on dependencies that are not part of the export (e.g. user format template) 
	System.DateTime ModifyTimeStamp(bool a_withDependencies);
}
