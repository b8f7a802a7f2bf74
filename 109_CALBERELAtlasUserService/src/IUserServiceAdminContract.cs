#region using

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using CALBEREL.Atlas.Connection;

#endregion

namespace CALBEREL.Atlas.UserService
{
	#region ServiceContract IUserServiceAdminContract

	/// <summary>
	///     Contract definition for Client-Server connection (service side)
	/// </summary>
	[ServiceContract]
	[ATContract(typeof(IUserServiceAdminContract), null, IsCallback = true)]
	[ATWcfShieldExceptions(true, true)]
	public interface IUserServiceAdminCallbackContract
	{
		#region -------------------- [SERVICE] OPERATION CONTRACTS -----------------------

		/// <summary>
		/// Send data to telephone (calback client methode)
		/// </summary>
		/// <param name="a_msg"></param>
		/// <returns></returns>
		[OperationContract(Name = "IUserServiceAdminCallbackContract.SendData")]
		void SendData(string a_msg);

		#endregion
	}

	/// <summary>
	///     Contract definition for Client-Server connection (client side)
	/// </summary>
	[ATContract(typeof(IUserServiceAdminContract), null, CallbackContract = typeof(IUserServiceAdminCallbackContract))]
	[ATWcfShieldExceptions(true, true)]
	[ServiceContract(
		CallbackContract = typeof(IUserServiceAdminCallbackContract),
		SessionMode = SessionMode.Required)]
	public interface IUserServiceAdminContract
	{
		#region -------------------- OPERATION CONTRACTS (CLIENT --> SERVICE) -----------------------

		/// <summary>
		/// Get all defined rights of this userservice
		/// </summary>
		/// <returns>string which contains all rights</returns>
		[OperationContract(Name = "IUserServiceAdminContract.GetDefinedRights")]
		string GetDefinedRights();

		/// <summary>
		/// Get List of all security groups
		/// </summary>
		/// <returns>string which contains list of groups</returns>
		[OperationContract(Name = "IUserServiceAdminContract.GetSecurityGroups")]
		string GetSecurityGroups();

		/// <summary>
		/// Get all observed users on server as list of users, all active subscription for each user and subscribers per user
		/// </summary>
		/// <returns>USMSecurityGroupsWithUsers that represents a list of users on server</returns>
		[OperationContract(Name = "IUserServiceAdminContract.GetObservedUserInfos")]
		USMSecurityGroupsWithUsers GetObservedUserInfos();

		/// <summary>
		/// Get snapshot of all subscribed dataelements from all connected user service clients
		/// </summary>
		/// <returns></returns>
		[OperationContract(Name = "IUserServiceAdminContract.GetDataelementSnapshot")]
		USMDataElementSnapshot GetDataelementSnapshot();

		/// <summary>
		/// Get snapshot of subscriptions
		/// </summary>
		/// <returns></returns>
		[OperationContract(Name = "IUserServiceAdminContract.GetSubscriptionSnapshot")]
		USMSubscriptionSnapshot GetSubscriptionSnapshot();

		/// <summary>
		/// Collect all lookup collections and return List of all lookups including user guid
		/// </summary>
		/// <returns></returns>
		[OperationContract(Name = "IUserServiceAdminContract.GetSingleLookupCollectionSnapshot")
		]
		List<Tuple<string, Dictionary<int, List<ATGuid>>>> GetSingleLookupCollectionSnapshot();

		/// <summary>
		/// Get a snapshot of all rights of all single lookup users
		/// </summary>
		/// <returns></returns>
		[OperationContract(Name = "IUserServiceAdminContract.GetSingleLookupCollectionRights")
		]
		List<Tuple<string, Dictionary<int, List<string>>>> GetSingleLookupCollectionRights();


		#endregion
	}


	/// <summary>
	///     Contract definition for Client-Server connection (service side)
	/// </summary>
	[ServiceContract]
	[ATContract(typeof(IUserServiceAdminMainContract), null, IsCallback = true)]
	[ATWcfShieldExceptions(true, true)]
	public interface IUserServiceAdminMainCallbackContract : IUserServiceAdminCallbackContract, IATServiceBaseCallbackContract
	{
		/// <summary>
		/// Action and ReplyAction "*" make this the catch-all. WCF routes any callback message
		/// whose action matches no other operation here as a raw Message and sends back whatever
		/// Message is returned. A contract may hold only one such operation, inherited ones
		/// included.
		/// </summary>
		[OperationContract(Action = "*", ReplyAction = "*")]
		Message ProcessUnknownMessage(Message a_requestMessage);
	}

	/// <summary>
	///     Contract definition for Client-Server connection (client side)
	/// </summary>
	[ATContract(typeof(IUserServiceAdminMainContract), null, CallbackContract = typeof(IUserServiceAdminMainCallbackContract))]
	[ATWcfShieldExceptions(true, true)]
	[ServiceContract(
		CallbackContract = typeof(IUserServiceAdminMainCallbackContract),
		SessionMode = SessionMode.Required)]
	public interface IUserServiceAdminMainContract : IUserServiceAdminContract, IATServiceBaseContract
	{
		/// <summary>
		/// This is the catch-all for the service side of the admin connection. The interface
		/// inherits IUserServiceAdminContract and IATServiceBaseContract, so neither may declare
		/// another "*" operation. Otherwise WCF rejects the contract when the host or channel is
		/// built.
		/// </summary>
		[OperationContract(Action = "*", ReplyAction = "*")]
		Message ProcessUnknownMessage(Message a_requestMessage);
	}

	#endregion
}
