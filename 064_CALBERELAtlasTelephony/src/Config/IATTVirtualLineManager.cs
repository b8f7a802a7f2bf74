using System;
using System.Collections;
using System.Collections.Generic;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Telephony.Config;

//----------------------------------------------------------------------------
// IATTVirtualLineManager
//
// Virtual Line manager interface
//----------------------------------------------------------------------------
public interface IATTVirtualLineManager
{
	//----------------------------------------------------------------------
	// get a new object
	//----------------------------------------------------------------------

	// get a new virtual line object
	ATTVirtualLineObjectSerial GetNew();

	//----------------------------------------------------------------------
	// touch
	//----------------------------------------------------------------------

	// modify an existing object
	// a_object must contain the new data
	void Modify(ref ATTVirtualLineObjectSerial a_object);

	// create a virtual line in the database
	// the Name member will be formatted according to defined rules
	// a_object must contain the new data
	void Create(ref ATTVirtualLineObjectSerial a_NewObject);

	// update/create/delete multiple virtual lines
	// call this method if you modify more than one virtual
	// line at a single request, it wraps all operations
	// in one transaction and is thus faster then doing
	// multiple calls of other methods.
	// a_listUpdate is a list that has to contain items of type
	// ATTVirtualLineObjectSerial (modified or new)
	// a_listDelete is a list that has to contain ATGuid items
	// The list returned contains the added lines
	ArrayList MultiUpdate(ArrayList a_listUpdate, ATGuidCollection a_listDelete);

	// delete a virtual line 
	void Delete(ATGuid a_guid);

	// try to delete a virtual line - no exception if cannot delete
	bool TryDelete(ATGuid a_guid);

	//----------------------------------------------------------------------
	// query
	//----------------------------------------------------------------------
	
	// query for all objects
	// returns a list with objects of type ATTVirtualLineObjectSerial
	ArrayList Query(ATTVirtualLineQueryParam a_queryParam, string a_value);
    
	// the internal cache will be invalidated
	// by calling this method. This can for example used
	// if the database is shared by more than one server
	// or if the database was modified externally
	void ReloadAll();

	// change the name of the dependend object
	void FormatName(ref ATTVirtualLineObjectSerial a_object);

	//a_newParentUser kommt von SetUserMainLine und ist der User, der des Parent update bekommt.
	void FormatName(ref ATTVirtualLineObjectSerial a_object, ATUserSerial a_newParentUser);

	// sync user data like name a.s.o. to virtual lines
	// will occure if a_user is a user
	bool SyncUserData(ATUserSerial a_user);

	// sync user data like name a.s.o. to primary line
	bool SyncPrimaryLine(ref ATTVirtualLineObjectSerial a_object, ATUserSerial a_user);

	// create MXP line for user, if there is no user or no MXP pbx, null is returned
	// sets MXPValid to the current certificate validity
	ATTFMCUserState CreateFmcLine(ATGuid a_pbxFsGateway, ATUserSerial a_user, out ATTVirtualLineObjectSerial a_object, bool? a_anyDeviceStandalone = null);

	// tries to create a FMC line
	// returns the MXP state of the user
	// The use case for this function are:
	//  - Add the user to the MXP waiting list
	//  - update the MXP waiting list state
	//	- update other MXP line attributes (MXPValid)
	// To enforce a MXP client activation, use CreateFmcLine
	ATTFMCUserState TryCreateFmcLine(ATGuid a_pbxFsGateway, ATUserSerial a_user, bool? a_anyDeviceStandalone = null);

	// check if a FMC line exists
	// sets the MXPValid to the current cert validity state
	ATTFMCUserState HasFmcLine(ATGuid a_pbxFsGateway, ATUserSerial a_user);
    
	// delete MXP line for user, no exception if there is no user or no line
	void DeleteFmcLine(ATUserSerial a_user);

	// get virtual line user data object
	ATTUserDataObjectSerial GetUserData(ATGuid a_guidUser);

	// modify an existing user data object
	void ModifyUserData(ref ATTUserDataObjectSerial a_data);
    
	// get user main line
	ATGuid GetUserMainLine(ATGuid a_guidUser);
    
	// set user main line
	ATGuid SetUserMainLine(ATGuid a_guidUser, ATGuid a_guidVirtualLine);

	// get user line types
	ATTUserLineTypes GetUserLineTypes(ATGuid a_guidUser);

	// Returns a flags that describe the closest access of the passsed line
	ATTUserLineTypes GetLineType(ATGuid a_guidVirtualLine);

	// Create a data set for DB-Query for external authorisation
	// list: <item name="listParam1">
	//   item1 = ATGuid VirtualLineGuid
	//   item2 = ATGuid PBXLineGuid (item2 can be NULL!!!)
	//   item3 = ATSecuredObjectImpl flags
	List<Tuple<ATGuid, ATGuid, CALBEREL.Atlas.Security.ATSecuredObjectImpl>> GetAuthorisationLookupData(ATGuid a_userGuid);

	// Remove all virtual Lines from the specified user
	void DeleteAllByUser(ATGuid a_userGuid);
};
