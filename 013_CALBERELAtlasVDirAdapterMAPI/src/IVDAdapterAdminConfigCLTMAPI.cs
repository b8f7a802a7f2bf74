/*
 * Declares four session-bound WCF service contracts for setting up MAPI-based adapters, plus the
 * enums they use. Each contract starts with an Init operation that takes two ATGuid values.
 * Settings are exposed as properties whose get and set accessors each become a separate remote
 * operation, and further operations list folders, profiles or mailboxes and return sample rows and
 * column lists. SessionMode.Required makes every call through one proxy run in a single WCF
 * session, so Init, property writes and later queries on that channel belong to the same
 * conversation. Each operation's wire name is set explicitly as the interface name, a dot and the
 * member name, with ".get" or ".set" added for accessors.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.ServiceModel;
using System.Collections;
using System.Xml.Serialization;
using System.Data;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Mapi;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	//----------------------------------------------------------------------------
	[ServiceContract(SessionMode=SessionMode.Required)]
	[ATContract(typeof(IVDAdapterAdminConfigCLTMAPI), null)]
	[ServiceKnownType(typeof(VDIndexSchedule))]
	[ServiceKnownType(typeof(MAPIFolders))]
	[ServiceKnownType(typeof(eMapiObjectType))]
	[ServiceKnownType(typeof(MAPIProfile))]
	[ServiceKnownType(typeof(MAPIProfiles))]
	[ATWcfShieldExceptions(true, true)]
	public interface IVDAdapterAdminConfigCLTMAPI
	{
    // init
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.Init")] void Init ( ATGuid a_vdGuid, ATGuid a_adapterGuid );
		// properties
		VDIndexSchedule IndexSchedule { [OperationContract(Name="IVDAdapterAdminConfigCLTMAPI.IndexSchedule.get")] get; [OperationContract(Name="IVDAdapterAdminConfigCLTMAPI.IndexSchedule.set")] set ; } 
    /// <summary>
    /// OperationContract sits on the accessors rather than on the property because WCF exposes only
    /// methods. Each accessor is its own request, so reading FolderId and then FolderName costs two
    /// round trips.
    /// </summary>
    string FolderId { [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.FolderId.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.FolderId.set")] set; } 
    string FolderName { [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.FolderName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.FolderName.set")] set; } 
    string StoreId { [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.StoreId.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.StoreId.set")] set; } 
    /// <summary>
    /// StoreName and StoreId are separate operations, so setting one leaves the other to whatever
    /// the service holds; the contract does not couple them.
    /// </summary>
    string StoreName { [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.StoreName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.StoreName.set")] set; } 
    string ProfileName { [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.ProfileName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.ProfileName.set")] set; } 
    /// <summary>
    /// VDMapping travels whole in each get or set. Through this contract, a client that changes one
    /// part of the mapping must send the full object back through the setter.
    /// </summary>
    VDMapping Mapping { [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.Mapping.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.Mapping.set")] set; } 
    /// <summary>
    /// IndexStrategyType and ContainerClass are plain strings, so the contract checks nothing about
    /// their content beyond the type.
    /// </summary>
    string IndexStrategyType { [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.IndexStrategyType.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.IndexStrategyType.set")] set; } // V3.5.1
    string ContainerClass { [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.ContainerClass.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.ContainerClass.set")] set; } // V3.5.1
    // operation
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.SetProfile")] bool SetProfile ( string a_profileName );
		/// <summary>
		/// GetFolders takes no arguments, so anything that decides what it returns has to come from
		/// the service side, such as values set earlier in the same session.
		/// </summary>
		[OperationContract(Name="IVDAdapterAdminConfigCLTMAPI.GetFolders")] MAPIFolders GetFolders ( );
    /// <summary>
    /// The parent is passed as the same MAPIFolders type that the listing operations return. A
    /// result from GetFolders can therefore be sent straight back to go one level deeper.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetSubFolders")] MAPIFolders GetSubFolders( MAPIFolders a_parentFolder); // V3.5
    /// <summary>
    /// ClearFolders returns void but is still request-reply, because IsOneWay is not set. The
    /// caller waits until the service finishes and receives any fault it raises.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.ClearFolders")] void ClearFolders (); // V3.5
    /// <summary>
    /// A DataTable is serialized together with its schema and rows, so the returned columns can
    /// differ from folder to folder without a fixed contract type.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetSampleRecords")] DataTable GetSampleRecords ( string a_storeId, string a_folderId ); // V3.5.2
    /// <summary>
    /// Because a_counter is passed by ref, WCF writes it into the request and reads the service's
    /// copy back from the reply. After the call, the caller's MAPIRowCounter holds what the service
    /// returned.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetSampleRecords2")] DataTable GetSampleRecords2 ( string a_storeId, string a_folderId, ref MAPIRowCounter a_counter ); // V3.5.2
    /// <summary>
    /// ArrayList elements travel as object, so the type of each element must be a primitive or be
    /// listed among the ServiceKnownType entries. Otherwise serializing the reply fails.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetColumns")] ArrayList GetColumns ( string a_storeId, string a_folderId ); // V3.5.2
    /// <summary>
    /// GetParentFolders, GetSampleRecords and GetColumns all take the store and folder ids as
    /// separate strings rather than a MAPIFolders value.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetParentFolders")] MAPIFolders GetParentFolders ( string a_storeId, string a_folderId ); // V3.5.2
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.CompareEntryIds")] bool CompareEntryIds ( string a_id1, string a_id2 ); // V3.5.2
    /// <summary>
    /// CompareEntryIds2 takes four strings, while CompareEntryIds takes two; both report only a
    /// bool.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.CompareEntryIds2")] bool CompareEntryIds2 ( string a_id11, string a_id12, string a_id21, string a_id22 ); // V3.5.2
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetAllFolders")] MAPIFolders GetAllFolders (); // V3.5.4
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetDefaultSubtreeFolder")] MAPIFolders GetDefaultSubtreeFolder (); // V3.5.4
    /// <summary>
    /// a_store is a MAPIFolders value, the type returned by the listing operations, so an entry
    /// from such a list can be passed back here.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetStoreDefaultSubtreeFolder")] MAPIFolders GetStoreDefaultSubtreeFolder ( MAPIFolders a_store ); // V3.5.4
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetSharedFolders")] MAPIFolders GetSharedFolders (); // V3.5.6
    /// <summary>
    /// GetProfile returns a string, matching the string that SetProfile accepts, whereas
    /// GetProfileList returns a MAPIProfiles object.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetProfile")] string GetProfile (); 
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetDefaultProfile")] string GetDefaultProfile (); 
    /// <summary>
    /// MAPIProfiles and MAPIProfile are both registered as known types on this contract, so the
    /// list and any MAPIProfile entries it carries can be serialized.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigCLTMAPI.GetProfileList")] MAPIProfiles GetProfileList (); 
  }

	//----------------------------------------------------------------------------
	[ServiceContract(SessionMode=SessionMode.Required)]
	[ATContract(typeof(IVDAdapterAdminConfigMAPICF), null)]
	[ServiceKnownType(typeof(VDIndexSchedule))]
	[ServiceKnownType(typeof(VDPrivateAddressbookIndexConfig))]
	[ServiceKnownType(typeof(VDAccessMailbox))]
	[ServiceKnownType(typeof(MAPIRowCounter))]
	[ATWcfShieldExceptions(true, true)]
  // version: exchange 3.5 rename from IVDAdapterAdminConfig to IVDAdapterAdminConfigMAPICF 
  public interface IVDAdapterAdminConfigMAPICF
	{
    // init
    [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.Init")] void Init ( ATGuid a_vdGuid, ATGuid a_adapterGuid );
    // properties
    string ServerName { [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.ServerName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.ServerName.set")] set; } // V3.5.2
    /// <summary>
    /// This StoreId property and the GetStoreId operation further down are separate operations,
    /// each with its own wire name.
    /// </summary>
    string StoreId { [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.StoreId.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.StoreId.set")] set; } // V3.5
    string StoreName { [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.StoreName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.StoreName.set")] set; } // V3.5
    VDMapping Mapping { [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.Mapping.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.Mapping.set")] set; } 
    string IndexStrategyType { [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.IndexStrategyType.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.IndexStrategyType.set")] set; } // V3.5.1
    /// <summary>
    /// VDPrivateAddressbookIndexConfig is also registered as a known type on this contract, so
    /// subtypes of it that are listed that way can pass through here as well.
    /// </summary>
    VDPrivateAddressbookIndexConfig IndexConfig { [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.IndexConfig.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.IndexConfig.set")] set; } // V3.5.4
    // operation
    [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.SetMailbox")] VDAccessMailbox SetMailbox ( string a_sid, bool bLocalAccountConfig ); 
    /// <summary>
    /// GetMailbox returns the same VDAccessMailbox type that SetMailbox returns.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.GetMailbox")] VDAccessMailbox GetMailbox (); 
    [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.GetStoreId")] string GetStoreId ();
    /// <summary>
    /// This overload takes no parameters, unlike the GetSampleRecords in the other contracts, which
    /// take store and folder ids.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.GetSampleRecords")] DataTable GetSampleRecords (); // V3.5.2
    /// <summary>
    /// GetColumns is parameterless here, and its ArrayList elements fall under the same known-type
    /// rule as any other ArrayList reply.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.GetColumns")] ArrayList GetColumns (); // V3.5.2
    /// <summary>
    /// The two GetSampleRecords overloads share one C# name, but WCF needs operation names to be
    /// unique within a contract, so this one is published as "GetSampleRecordsWithParam". Removing
    /// either Name would make the contract fail to load with a duplicate-operation error.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.GetSampleRecordsWithParam")] DataTable GetSampleRecords ( ref MAPIRowCounter a_counter ); // V3.5.3
    /// <summary>
    /// These properties follow the operations in the source, but WCF does not depend on member
    /// order; client and service are bound by each Name string. Moving lines is harmless, but
    /// editing a Name string breaks any client built against the old one.
    /// </summary>
    string MapiProfileName { [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.MapiProfileName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.MapiProfileName.set")] set; } // 4.1.1
    ATMAPIProfileType MapiProfileType { [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.MapiProfileType.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.MapiProfileType.set")] set; } // 4.1.1
    /// <summary>
    /// ATMapiSupportType is the declared property type, and declared types are known to the
    /// serializer without a ServiceKnownType entry.
    /// </summary>
    ATMapiSupportType MapiSupportType { [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.MapiSupportType.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPICF.MapiSupportType.set")] set; } // 4.1.3
  }

  //----------------------------------------------------------------------------
  [ServiceContract(SessionMode = SessionMode.Required)]
  [ATContract(typeof(IVDAdapterAdminConfigMAPIMBF), null)]
  [ServiceKnownType(typeof(VDIndexSchedule))]
  [ServiceKnownType(typeof(MAPIFolders))]
  [ServiceKnownType(typeof(eMapiObjectType))]
  [ServiceKnownType(typeof(MAPIProfile))]
  [ATWcfShieldExceptions(true, true)]
  public interface IVDAdapterAdminConfigMAPIMBF
  {
    // init
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.Init")] void Init ( ATGuid a_vdGuid, ATGuid a_adapterGuid );
    // properties
    VDIndexSchedule IndexSchedule { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.IndexSchedule.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.IndexSchedule.set")] set; }
    string FolderId { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.FolderId.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.FolderId.set")] set; }
    string FolderName { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.FolderName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.FolderName.set")] set; }
    string StoreId { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.StoreId.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.StoreId.set")] set; }
    string StoreName { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.StoreName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.StoreName.set")] set; }
    /// <summary>
    /// MailboxAccountSid and MailboxAccount are separate settable properties, while
    /// SetMailboxAccount below takes an account and a sid together in one call.
    /// </summary>
    string MailboxAccountSid { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.MailboxAccountSid.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.MailboxAccountSid.set")] set; } // V3.5
    string MailboxAccount { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.MailboxAccount.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.MailboxAccount.set")] set; } // V3.5
    /// <summary>
    /// Profile takes and returns a whole MAPIProfile, which is registered as a known type on this
    /// contract.
    /// </summary>
    MAPIProfile Profile { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.Profile.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.Profile.set")] set; }
    VDMapping Mapping { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.Mapping.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.Mapping.set")] set; }
    string IndexStrategyType { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.IndexStrategyType.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.IndexStrategyType.set")] set; } // V3.5.1
    string ContainerClass { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.ContainerClass.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.ContainerClass.set")] set; } // V3.5.1
    // operation
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.SetProfile")] bool SetProfile ( MAPIProfile a_profile );
    /// <summary>
    /// SetProfileEx already has a method name distinct from SetProfile, so Name is not needed for
    /// uniqueness here; it keeps the "Interface.Member" naming used by every operation.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.SetProfileEx")] bool SetProfileEx ( string a_profileName, ATMAPIProfileType profileType );
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.SetMailboxAccount")] bool SetMailboxAccount ( string a_account, string a_sid ); // V3.5
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.ClearMailboxAccount")] bool ClearMailboxAccount (); // V3.5
    /// <summary>
    /// GetMailboxAccountSid maps one account string to one string result, with the work done by the
    /// service.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetMailboxAccountSid")] string GetMailboxAccountSid ( string a_account ); // V3.5
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetMailboxFolders")] MAPIFolders GetMailboxFolders (); // V3.5
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetSubFolders")] MAPIFolders GetSubFolders ( MAPIFolders a_parentFolder ); // V3.5.1
    /// <summary>
    /// ClearMailboxFolders, like the other void operations, is request-reply and blocks the caller
    /// until the service is done.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.ClearMailboxFolders")] void ClearMailboxFolders (); // V3.5
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetSampleRecords")] DataTable GetSampleRecords ( string a_storeId, string a_folderId ); // V3.5.2
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetSampleRecords2")] DataTable GetSampleRecords2 ( string a_storeId, string a_folderId, ref MAPIRowCounter a_counter ); // V3.5.3
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetColumns")] ArrayList GetColumns ( string a_storeId, string a_folderId ); // V3.5.2
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetParentFolders")] MAPIFolders GetParentFolders ( string a_storeId, string a_folderId ); // V3.5.2
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.CompareEntryIds")] bool CompareEntryIds ( string a_id1, string a_id2 ); // V3.5.2
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.CompareEntryIds2")] bool CompareEntryIds2 ( string a_id11, string a_id12, string a_id21, string a_id22 ); // V3.5.2
    /// <summary>
    /// MAPIDefaultFolders has no ServiceKnownType entry, but as a declared return type it is known
    /// to the serializer anyway. The same holds for VDAccessMailbox, ATMAPIProfileServerVersion and
    /// MAPIUISettings below.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetDefaultFolders")] MAPIDefaultFolders GetDefaultFolders ( string a_storeId ); // 4.1.1
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetProcessAccountMailbox")] VDAccessMailbox GetProcessAccountMailbox (); // 4.1.1
    /// <summary>
    /// The fully qualified System.Collections.ArrayList is the same type as the bare ArrayList used
    /// elsewhere, since the file imports System.Collections. Its elements fall under the known-type
    /// rule.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetProfileListing")] System.Collections.ArrayList GetProfileListing ();  // 4.1.1
    /// <summary>
    /// ProfileType is a settable property of its own, apart from the profileType argument that
    /// SetProfileEx takes.
    /// </summary>
    ATMAPIProfileType ProfileType { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.ProfileType.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.ProfileType.set")] set; } // 4.1.1
    ATMapiSupportType MapiSupportType { [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.MapiSupportType.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.MapiSupportType.set")] set; } // 4.1.1
    /// <summary>
    /// QueryMapiSupportType is a separate operation from the MapiSupportType accessors and takes a
    /// bool that the accessors cannot pass.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.QueryMapiSupportType")] ATMapiSupportType QueryMapiSupportType ( bool bEnforceReload ); // 4.1.3
    /// <summary>
    /// QueryMapiServerVersion likewise takes a bool and returns an ATMAPIProfileServerVersion; the
    /// flag reaches the service unchanged.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.QueryMapiServerVersion")] ATMAPIProfileServerVersion QueryMapiServerVersion ( bool bEnforceLoad ); // 4.1.3
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIMBF.GetUISettings")] MAPIUISettings GetUISettings (); // 4.1.3
  }

  //----------------------------------------------------------------------------
  [ServiceContract(SessionMode = SessionMode.Required)]
  [ATContract(typeof(IVDAdapterAdminConfigMAPIPF), null)]
  [ServiceKnownType(typeof(VDIndexSchedule))]
  [ServiceKnownType(typeof(MAPIFolders))]
  [ServiceKnownType(typeof(eMapiObjectType))]
  [ATWcfShieldExceptions(true, true)]
  // version: exchange 3.5 rename from IVDAdapterAdminConfigCLT to IVDAdapterAdminConfigMAPIPF
  public interface IVDAdapterAdminConfigMAPIPF
  {
    // init
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.Init")] void Init ( ATGuid a_vdGuid, ATGuid a_adapterGuid );
    // properties
    VDIndexSchedule IndexSchedule { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.IndexSchedule.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.IndexSchedule.set")] set; }
    string FolderId { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.FolderId.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.FolderId.set")] set; }
    string FolderName { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.FolderName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.FolderName.set")] set; }
    string StoreId { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.StoreId.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.StoreId.set")] set; }
    string StoreName { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.StoreName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.StoreName.set")] set; }
    /// <summary>
    /// ServerName is a string property, and SetProfile in this contract also takes a server name
    /// string; they are separate operations.
    /// </summary>
    string ServerName { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.ServerName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.ServerName.set")] set; } // V3.5.1
    VDMapping Mapping { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.Mapping.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.Mapping.set")] set; }
    string IndexStrategyType { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.IndexStrategyType.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.IndexStrategyType.set")] set; } // V3.5.1
    string ContainerClass { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.ContainerClass.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.ContainerClass.set")] set; } // V3.5.1
    // operation
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.SetProfile")] bool SetProfile ( string a_serverName );
    /// <summary>
    /// SetProfileEx takes a single string together with an ATMAPIProfileType, so the same argument
    /// carries either a profile name or a server name.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.SetProfileEx")] bool SetProfileEx ( string a_profileOrServerName, ATMAPIProfileType profileType );
    /// <summary>
    /// GetPublicFolders takes no arguments and returns MAPIFolders, which can then be passed to
    /// GetSubFolders as the parent.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.GetPublicFolders")] MAPIFolders GetPublicFolders ();
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.GetSubFolders")] MAPIFolders GetSubFolders ( MAPIFolders a_parentFolder ); // V3.5.1
    /// <summary>
    /// ClearPublicFolders is request-reply, so the caller sees its faults.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.ClearPublicFolders")] void ClearPublicFolders (); // V3.5.2
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.GetSampleRecords")] DataTable GetSampleRecords ( string a_storeId, string a_folderId ); // V3.5.2
    /// <summary>
    /// As in the other contracts, the ref MAPIRowCounter is sent in the request and replaced by the
    /// service's copy from the reply.
    /// </summary>
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.GetSampleRecords2")] DataTable GetSampleRecords2 ( string a_storeId, string a_folderId, ref MAPIRowCounter a_counter ); // V3.5.3
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.GetColumns")] ArrayList GetColumns ( string a_storeId, string a_folderId ); // V3.5.2
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.GetParentFolders")] MAPIFolders GetParentFolders ( string a_storeId, string a_folderId ); // V3.5.2
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.CompareEntryIds")] bool CompareEntryIds ( string a_id1, string a_id2 ); // V3.5.2
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.CompareEntryIds2")] bool CompareEntryIds2 ( string a_id11, string a_id12, string a_id21, string a_id22 ); // V3.5.2
    string MapiProfileName { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.MapiProfileName.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.MapiProfileName.set")] set; } // 4.1.2
    ATMAPIProfileType MapiProfileType { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.MapiProfileType.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.MapiProfileType.set")] set; } // 4.1.2
    ATMapiSupportType MapiSupportType { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.MapiSupportType.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.MapiSupportType.set")] set; } // 4.1.3
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.QueryMapiSupportType")] ATMapiSupportType QueryMapiSupportType ( bool bEnforceReload ); // 4.1.3
    [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.QueryMapiServerVersion")] ATMAPIProfileServerVersion QueryMapiServerVersion ( bool bEnforceLoad ); // 4.1.3
    /// <summary>
    /// MAPIServerSelection, declared at the end of this file, is the declared property type and
    /// therefore needs no ServiceKnownType entry.
    /// </summary>
    MAPIServerSelection MapiAdminServerSelection { [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.MapiAdminServerSelection.get")] get; [OperationContract(Name = "IVDAdapterAdminConfigMAPIPF.MapiAdminServerSelection.set")] set; } // 10.1
  }
  
  //----------------------------------------------------------------------------
  // new mapi adapter type: private folder
  public enum MAPIAdapterType
  {
    /// <summary>
    /// None is the first member and has no initializer, so it gets 0, the same value as Udef. Both
    /// names then stand for one value, and the name that ToString or a debugger shows for 0 is not
    /// fixed between them.
    /// </summary>
    None,
    Udef = 0,			// MAPI_UNKNOWN: no special type, any folder can be configured in the adapter
    PublicFolder = 1,	// MAPI_PUBLIC: public folder only
    ContactFolder = 2,	// MAPI_CONTACT: any contacts folder only
    /// <summary>
    /// Mailbox = 3 is the highest value, and values between the listed ones have no name.
    /// </summary>
    Mailbox = 3,		// MAPI_PRIVATE: only get in mailbox
  }
  
  //----------------------------------------------------------------------------
  public enum MAPIColumnType
  {
    /// <summary>
    /// Default takes 0 and PidLid takes 1, so an unset MAPIColumnType field reads as Default.
    /// </summary>
    Default,
    PidLid
  }

  //--------------------------------------------------------------------------
  [Serializable]
  public enum MAPIProfileType2
  {
    /// <summary>
    /// Every member has an explicit value, so reordering the declarations keeps any stored or sent
    /// integers pointing at the same members. Undefined = 0 is what an unset field holds.
    /// </summary>
    Undefined = 0,
    CreateTemporary = 1,
    CreatePersistent = 2,
    UseExisting = 3,
    UseDefault = 4,
    /// <summary>
    /// NotSupported = 5 is the last value; numbers above it have no name.
    /// </summary>
    NotSupported = 5,
  }

  /// <summary>
  /// Values of this enum are what the MapiAdminServerSelection property of the public-folder
  /// contract carries.
  /// </summary>
  [Serializable]
  public enum MAPIServerSelection // the state the VDAdapter is (maynot always be the state we want it to be in)
  {
    /// <summary>
    /// Unknown is implicitly 0, so it is the value of any field of this type that was never
    /// assigned.
    /// </summary>
    Unknown, //Unknown State
    Exchange2010, // Adapter is Running in Exchange 2010 and laters
    Exchange2013, // Adapter is Running in Exchange 2013 and laters
    /// <summary>
    /// The members take the implicit values 0 to 3 in declaration order. Inserting a member before
    /// this one would shift this one's number, and any integer already stored for it would then
    /// refer to a different member.
    /// </summary>
    Exchange2016DefaultProfile, // Adapter is Running in Exchange 2016 and laters, where call to CreateDefaultMapiProfile required.
  }
		
}
