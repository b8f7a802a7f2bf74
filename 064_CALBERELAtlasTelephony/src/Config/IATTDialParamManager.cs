using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.Telephony.Config;

//----------------------------------------------------------------------------
// IATTDialParamManager
//
// Dial param manager interface
//----------------------------------------------------------------------------
public interface IATTDialParamManager
{
	//----------------------------------------------------------------------
	// touch
	//----------------------------------------------------------------------

	// get a new dial param object
	ATTDialParamObjectSerial GetNew();

	//----------------------------------------------------------------------
	// touch
	//----------------------------------------------------------------------

	// modify an existing dial param
	// a_object must contain the new data
	void Modify(ref ATTDialParamObjectSerial a_object);

	// create a dial param in the database
	// a_object must contain the new data
	void Create(ref ATTDialParamObjectSerial a_NewObject);

	// delete a dial param
	void Delete(ATGuid a_guid);

	//----------------------------------------------------------------------
	// query
	//----------------------------------------------------------------------
	
	// query for all dial params
	// returns a list with objects of type ATTDialParamObjectSerial
	System.Collections.ArrayList Query(ATTDialParamQueryParam a_queryParam, string a_value);

	// query for all dial params
	// returns a list with objects of type ATTDialParamObjectSerial
	System.Collections.Generic.List<ATTDialParamObjectSerial> QueryEx(ATTDialParamQueryParam a_queryParam, string a_value, params ATTDialParamObjectType[] a_types);

	// query either for the main dial param (PBX level) of import dial params
	System.Collections.Hashtable QueryNames();

	// query for all varconfig names
	System.Collections.ArrayList GetVarConfigInfo(ATTDialParamObjectSerial a_object);

	// the internal cache will be invalidated
	// by calling this method. This can for example used
	// if the database is shared by more than one server
	// or if the database was modified externally
	void ReloadAll();
    
    // Checks if the given number is mapped to an existing dial param
    // number-to-name (a_bWithTieLines = false) or mapped to an existing
    // tieline-serverpair (a_bWithTieLines = true)
	bool IsServerInternalNumber(ATTCallNumber a_number, bool a_bWithTieLines);

    // Checks if the given number is mapped to an existing dial param
    // number-to-name (a_bWithTieLines = false) or mapped to an existing
    // tieline-serverpair (a_bWithTieLines = true), returns php names without $ names
	System.Collections.ArrayList GetServerInternalCnoHash(ATTCallNumber a_number, bool a_bWithTieLines);

	// return timestamp of last modification, use this
	// to invalidate buffered references
	System.DateTime ModifyTimeStamp();
}
