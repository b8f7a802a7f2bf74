/*
 * Declares the session-bound WCF service contract for the contact list manager and its duplex
 * callback contract. Clients sync from a timestamp or fetch the whole list. They then change
 * groups, contacts, server group visibility and relationships through task-returning operations.
 * Most change operations return a type that is also the parameter of a one-way callback below. For
 * example, AddGroup and OnAddGroup share a tuple type, and RemoveGroup2 and OnRemoveGroup2 share
 * CLSRemoveGroupResult. The server therefore sends clients the same shape that a caller gets back.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.ContactList.Wcf
{
	/// <summary>
	/// SessionMode.Required needs a binding that supports sessions, and CallbackContract makes the
	/// contract duplex. ServiceKnownType registers payload types with the serializer so they can
	/// travel where a declared type is a base type or object.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required,
		CallbackContract = typeof(ICLContactListManagerCallbackContract))]
	[ServiceKnownType(typeof(CLSFullSyncData))]
	[ServiceKnownType(typeof(VDCContact))]
	[ServiceKnownType(typeof(CALBEREL.Atlas.VDir.DirectorySearch.VDSContact))]
	[ServiceKnownType(typeof(CLSContact))]
	[ServiceKnownType(typeof(ATUserRelationshipType))]
	[ATContractAttribute(typeof(ICLContactListManagerContract), null, CallbackContract = typeof(ICLContactListManagerCallbackContract))]
	[ATWcfShieldExceptions(true, true)]
	public interface ICLContactListManagerContract
	{
		/// <summary>
		/// Every operation sets an explicit Name, so the wire action comes from that string and not
		/// from the C# method name. Renaming a method is harmless, but editing a Name breaks peers
		/// built against the old one.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.Synchronize")]
		Task<CLSFullSyncData> Synchronize(string a_clientTimestamp);

		/// <summary>
		/// Start takes the client timestamp plus a caller-chosen id and returns sync data with a
		/// bool. More takes only that id and returns further contacts keyed by Guid with a bool.
		/// Each More call must therefore reuse the id given to Start.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.Synchronize2Start")]
		Task<Tuple<CLSFullSyncData, bool>> Synchronize2Start(string a_clientTimestamp, string a_id);

		[OperationContract(Name = "ICLContactListManagerContract.Synchronize2More")]
		Task<Tuple<List<KeyValuePair<Guid, CLSContact>>, bool>> Synchronize2More(string a_id);



		/// <summary>
		/// The flag is passed to the service. OnGetAll below carries the same CLSFullSyncData type
		/// that this operation returns.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.GetAll")]
		Task<CLSFullSyncData> GetAll(bool a_bFireEventToClients);

		[OperationContract(Name = "ICLContactListManagerContract.GetAll2Start")]
		Task<Tuple<CLSFullSyncData, bool>> GetAll2Start(bool a_bFireEventToClients, string a_id);

		[OperationContract(Name = "ICLContactListManagerContract.GetAll2More")]
		Task<Tuple<List<KeyValuePair<Guid, CLSContact>>, bool>> GetAll2More(string a_id);

		[OperationContract(Name = "ICLContactListManagerContract.RemoveContactList")]
		Task<CLSFullSyncData> RemoveContactList();

		/// <summary>
		/// AddGroup returns the same tuple type that OnAddGroup carries. AddGroup2 also takes a
		/// team index and returns CLSAddGroupResult, the parameter type of OnAddGroup2.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.AddGroup")]
		Task<Tuple<string, string, CLSGroup, List<Guid>>> AddGroup(CLSGroup a_group, int a_index);
		// ReSharper disable once TooManyArguments
		[OperationContract(Name = "ICLContactListManagerContract.AddGroup2")]
		Task<CLSAddGroupResult> AddGroup2(
			// ReSharper disable once TooManyArguments
			CLSGroup a_group, int a_index, int a_teamIndex);

		[OperationContract(Name = "ICLContactListManagerContract.UpdateGroup")]
		Task<Tuple<string, string, CLSGroup>> UpdateGroup(CLSGroup a_group);

		/// <summary>
		/// The tuple result maps into CLSRemoveGroupResult through its tuple constructor: Item1 and
		/// Item2 are the timestamps, Item3 the group and Item4 the order. RemoveGroup2 returns that
		/// class directly.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.RemoveGroup")]
		Task<Tuple<string, string, Guid, List<Guid>>> RemoveGroup(Guid a_groupId);

		[OperationContract(Name = "ICLContactListManagerContract.RemoveGroup2")]
		Task<CLSRemoveGroupResult> RemoveGroup2(Guid a_groupId);

		/// <summary>
		/// MoveGroup and MoveTeamGroup each return the tuple type carried by OnMoveGroup and
		/// OnMoveTeamGroup respectively.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.MoveGroup")]
		Task<Tuple<string, string, List<Guid>>> MoveGroup(Guid a_groupId, int a_newIndex);

		[OperationContract(Name = "ICLContactListManagerContract.MoveTeamGroup")]
		Task<Tuple<string, string, List<Guid>>> MoveTeamGroup(Guid a_groupId, int a_newIndex);

		/// <summary>
		/// Unlike the Move operations, which move one group to an index, these take the complete
		/// Guid list to store as the order.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.SetGroupOrder")]
		Task<Tuple<string, string, List<Guid>>> SetGroupOrder(List<Guid> a_groupOrder);

		[OperationContract(Name = "ICLContactListManagerContract.SetTeamGroupOrder")]
		Task<Tuple<string, string, List<Guid>>> SetTeamGroupOrder(List<Guid> a_groupOrder);

		/// <summary>
		/// All known server groups travel as one string. The result has the same type as the
		/// parameter of OnKnownServerGroupsChanged.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.SetKnownServerGroupsChanged")]
		Task<CLSKnownServerGroupsChangedResult> SetKnownServerGroupsChanged(string a_allKnownServerGroups);

        /// <summary>
        /// The caller supplies the contact list Guid alongside the directory contact and the target
        /// group. AddOrUpdateContacts takes the same Guid and contact pairs as a list.
        /// </summary>
        [OperationContract(Name = "ICLContactListManagerContract.AddOrUpdateContact")]
		Task<Tuple<string, string, CLSContact>> AddOrUpdateContact(Guid a_clsContactId, VDCContact a_contact,
			// ReSharper disable once TooManyArguments
			Guid a_groupId);

		[OperationContract(Name = "ICLContactListManagerContract.AddOrUpdateContacts")]
		Task<Tuple<string, string, List<CLSContact>>> AddOrUpdateContacts(List<Tuple<Guid, VDCContact>> a_contacts,
			// ReSharper disable once TooManyArguments
			Guid a_groupId);

		/// <summary>
		/// Every contact-changing operation from here through RemoveContactsFromGroups returns the
		/// tuple type that OnUpdateContacts carries.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.MoveContactToGroup")]
		Task<Tuple<string, string, List<Guid>, List<CLSContact>>> MoveContactToGroup(Guid a_contactId,
			bool a_bUserContact,
			// ReSharper disable once TooManyArguments
			Guid a_fromGroupGuid, Guid a_toGroupGuid);

		/// <summary>
		/// Each item holds a Guid, a bool and a Guid. These are the same types, in the same order,
		/// as the contactId, bUserContact and fromGroupGuid parameters of MoveContactToGroup.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.MoveContactsToGroup")]
		Task<Tuple<string, string, List<Guid>, List<CLSContact>>> MoveContactsToGroup(
			List<Tuple<Guid, bool, Guid>> a_contacts, Guid a_toGroupGuid);

		[OperationContract(Name = "ICLContactListManagerContract.CopyContactToGroup")]
		Task<Tuple<string, string, List<Guid>, List<CLSContact>>> CopyContactToGroup(Guid a_contactId,
			bool a_bUserContact, Guid a_toGroupGuid);

		[OperationContract(Name = "ICLContactListManagerContract.RemoveContact")]
		Task<Tuple<string, string, List<Guid>, List<CLSContact>>> RemoveContact(Guid a_contactId);

		[OperationContract(Name = "ICLContactListManagerContract.RemoveContactFromGroup")]
		Task<Tuple<string, string, List<Guid>, List<CLSContact>>>
			RemoveContactFromGroup(Guid a_contactId, Guid a_groupId);

		[OperationContract(Name = "ICLContactListManagerContract.RemoveContacts")]
		Task<Tuple<string, string, List<Guid>, List<CLSContact>>> RemoveContacts(Tuple<List<Guid>, List<Guid>> a_tuple);

		[OperationContract(Name = "ICLContactListManagerContract.RemoveContactsFromGroups")]
		Task<Tuple<string, string, List<Guid>, List<CLSContact>>> RemoveContactsFromGroups(
			List<Tuple<Guid, List<Guid>, List<Guid>>> a_list);



		/// <summary>
		/// The result lists the hidden server groups for the contact list and for the team panel
		/// separately. OnServerGroupsVisibilityChanged carries this same result type.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.ChangeServerGroupsVisibility")]
		Task<CLSChangeServerGroupsVisibilityResult> ChangeServerGroupsVisibility(CLSChangeServerGroupsVisibility a_changeServerGroupsVisibility);

		//--------------------------------------------------------------------- 
		// Relationship
		//---------------------------------------------------------------------
		[OperationContract(Name = "ICLContactListManagerContract.GetAllRelationships")]
		Task<List<CLSRelationshipInfo>> GetAllRelationships(ATUri a_userid);

		[OperationContract(Name = "ICLContactListManagerContract.GetRelationship")]
		Task<ATUserRelationshipType> GetRelationship(ATUri a_contactId);

		/// <summary>
		/// GetRelationship, GetRelationshipV6 and GetRelationshipV7 sit side by side under distinct
		/// wire names. Each later variant returns a wider tuple than the one before.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.GetRelationshipV6")]
		Task<Tuple<ATUserRelationshipType, List<ATUserRelationshipType>, bool>> GetRelationshipV6(ATUri a_contactId);

		[OperationContract(Name = "ICLContactListManagerContract.GetRelationshipV7")]
		Task<Tuple<ATUserRelationshipType, List<ATUserRelationshipType>, bool, bool>> GetRelationshipV7(ATUri a_contactId);

		[OperationContract(Name = "ICLContactListManagerContract.SetRelationship")]
		Task SetRelationship(ATUri a_contactId, ATUserRelationshipType a_relationship);

		/// <summary>
		/// The Multiple variants take a HashSet, so any contact id reaches the service at most once
		/// per call.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerContract.SetRelationshipMultiple")]
		Task SetRelationshipMultiple(HashSet<ATUri> a_contactIds, ATUserRelationshipType a_relationship);

		[OperationContract(Name = "ICLContactListManagerContract.SetDefaultRelationship")]
		Task SetDefaultRelationship(ATUri a_contactId);

		[OperationContract(Name = "ICLContactListManagerContract.SetDefaultRelationshipMultiple")]
		Task SetDefaultRelationshipMultiple(HashSet<ATUri> a_contactIds);

		[OperationContract(Name = "ICLContactListManagerContract.HasAccessToUser")]
		Task<Tuple<List<string>, List<string>> > HasAccessToUser(ATUri a_user, ATUri a_userObj);

		[OperationContract(Name = "ICLContactListManagerContract.HasAccessToLine")]
		Task<Tuple<List<string>, List<string>>> HasAccessToLine(ATUri a_user, ATUri a_lineObj);

		[OperationContract(Name = "ICLContactListManagerContract.RelationshipDiagnostic")]
		Task<Dictionary<string, string>> RelationshipDiagnostic(ATUri a_user1, ATUri a_user2);
	}

	/// <summary>
	/// The service invokes these operations on connected clients. IsOneWay means the service does
	/// not wait for a reply, and WCF requires one-way operations to return void.
	/// </summary>
	[ServiceContract]
	[ATContract(typeof(ICLContactListManagerContract), null, IsCallback = true)]
	[ATWcfShieldExceptions(true, true)]
	public interface ICLContactListManagerCallbackContract
	{
		#region Operation Contracts

		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnGetAll", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnGetAll(CLSFullSyncData a_data);

		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnAddGroup", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnAddGroup(Tuple<string, string, CLSGroup, List<Guid>> a_param);

		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnAddGroup2", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnAddGroup2(CLSAddGroupResult a_param);

		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnMoveGroup", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnMoveGroup(Tuple<string, string, List<Guid>> a_param);

		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnMoveTeamGroup", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnMoveTeamGroup(Tuple<string, string, List<Guid>> a_param);

		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnUpdateGroup", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnUpdateGroup(Tuple<string, string, CLSGroup> a_param);

		/// <summary>
		/// The wire Name ends in OnRemoveGroupWithContacts while the method is OnRemoveGroup. Peers
		/// match on the Name, so it must stay as written.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnRemoveGroupWithContacts", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnRemoveGroup(Tuple<string, string, Guid, List<Guid>> a_param);

		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnRemoveGroup2", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnRemoveGroup2(CLSRemoveGroupResult a_param);

		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnServerGroupsVisibilityChanged", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnServerGroupsVisibilityChanged(CLSChangeServerGroupsVisibilityResult a_param);

		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnUpdateContacts", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnUpdateContacts(Tuple<string, string, List<Guid>, List<CLSContact>> a_param);

		/// <summary>
		/// The wire Name is OnSectionChanged while the method is OnContactListChanged. Unlike the
		/// other callbacks, this one carries only an integer client delay and no change data.
		/// </summary>
		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnSectionChanged", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnContactListChanged(int a_clientDelay);

		[OperationContract(Name = "ICLContactListManagerCallbackContract.OnKnownServerGroupsChanged", IsOneWay = true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnKnownServerGroupsChanged(CLSKnownServerGroupsChangedResult a_data);

		#endregion
	}
}
