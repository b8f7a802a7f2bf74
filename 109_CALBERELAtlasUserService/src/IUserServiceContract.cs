#region using

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.UserService.Search;

#endregion

namespace CALBEREL.Atlas.UserService
{
	#region ServiceContract IUserServiceContract

	/// <summary>
	///     Contract definition for Client-Server connection (callback side)
	/// </summary>
	[ServiceContract]
	[ATContract(typeof(IUserServiceContract), null, IsCallback = true)]
	[ATWcfShieldExceptions(true, true)]
	public interface IUserServiceCallbackContract
	{
		/// <summary>
		/// Is called by the UserService to report changed dataelement values.
		/// </summary>
		/// <param name="a_subscriptionData">Contains the changed subscription data.</param>
		/// <param name="a_eventData">Contains the event data.</param>
		[OperationContract(Name = "IUserServiceCallbackContract.OnDataChanged", IsOneWay = true)]
		// NOTE, dont change the values of the IsOneWay properties. Currently they're fire&forget.
		[ATDynamicCallbackInvokerOperationBehavior]
		void OnDataChanged(List<OnSubscriptionDataChangedEventData> a_subscriptionData,
			List<OnDataChangedEventData> a_eventData);
	}

	/// <summary>
	///     Contract definition for Client-Server connection (client side)
	/// </summary>
	[ATContract(typeof(IUserServiceContract), null, CallbackContract = typeof(IUserServiceCallbackContract))]
	[ATWcfShieldExceptions(true, true)]
	[ServiceContract(
		CallbackContract = typeof(IUserServiceCallbackContract),
		SessionMode = SessionMode.Required)]
	public interface IUserServiceContract
	{
		#region -------------------- OPERATION CONTRACTS (SERVICE --> CLIENT) -----------------------

		/// <summary>
		///     Signalisiert die Registrierung von Datenelementen an der UserService
		/// </summary>
		/// <param name="a_data">Subscription data</param>
		/// <returns>IDs of the registration which can be used for change subscription</returns>
		[OperationContract(Name = "IUserServiceContract.RegisterAsync")]
		Task<ulong[]> RegisterAsync(USMSubscription[] a_data);

		/// <summary>
		/// Signalisiert die Registrierung von Datenelementen an der UserService
		/// </summary>
		/// <param name="a_data">Subscription data</param>
		/// <returns>Tuple mit IDs der Registrierungen die zum Subscriptionschange verwendet werden können und jeweils USMUserStatusFlags</returns>
		[OperationContract(Name = "IUserServiceContract.RegisterExAsync")]
		Task<(ulong, USMUserStatusFlags)[]> RegisterExAsync(USMSubscription[] a_data);

		/// <summary>
		///     Signalisiert das UserService dass alle Clients einmalig alle enthaltenen Datenelemente zurückliefern sollen. Sind A_Me
		///     TRUE werden nur die Datenelemente passend zur OwnerId zurückgeliefert.
		/// </summary>
		/// <param name="a_subscriptionId">Subscription ID</param>
		/// <param name="a_sendSubscriptionData">true if subscription data should be transfered too</param>
		[OperationContract(Name = "IUserServiceContract.SendInitialEvent", IsOneWay = true)]
		// NOTE, dont change the values of the IsOneWay properties. Currently they're fire&forget.
		void SendInitialEvent(ulong[] a_subscriptionId, bool a_sendSubscriptionData);

		/// <summary>
		///     Refresh the Subscription data that results in new objects being send to a client from the Client-Service's client.
		/// </summary>
		/// <param name="a_data">Subscription change data</param>
		/// <returns></returns>
		[OperationContract(Name = "IUserServiceContract.ChangeSubscription")]
		Task ChangeSubscriptionAsync(USMSubscriptionChangeData[] a_data);

		/// <summary>
		///     Meldet Datenelement am User-Service wieder ab
		/// </summary>
		/// <param name="a_subscriptionId">ID der Subscription</param>
		/// <returns></returns>
		[OperationContract(Name = "IUserServiceContract.UnregisterAsync")]
		Task UnregisterAsync(ulong[] a_subscriptionId);
		#endregion
	}

	/// <summary>
	///     Contract definition for Client-Server connection (client side)
	/// </summary>
	[ATWcfShieldExceptions(true, true)]
	[ServiceContract(CallbackContract = typeof(IUserServiceCallbackContract), SessionMode = SessionMode.Required,
		Namespace = "http://CALBEREL.XPhone.UserServiceServicesContract")]
	public interface IUserServiceServicesContract
		: IUserServiceContract, IUSMUserSearchService, IATServiceBaseContract
	{
		/// <summary>
		/// This is the catch-all for the combined contract. A request whose action matches no
		/// operation of IUserServiceContract, IUSMUserSearchService or IATServiceBaseContract
		/// arrives here as a raw Message. The Message returned is sent as the reply. WCF allows
		/// only one "*" operation per contract, inherited ones included, so the aggregated
		/// interfaces must not declare their own.
		/// </summary>
		[OperationContract(Action = "*", ReplyAction = "*")]
		Message ProcessUnknownMessage(Message a_requestMessage);
	}

	#endregion
}
