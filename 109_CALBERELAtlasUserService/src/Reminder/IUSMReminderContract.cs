#region using

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.User;

#endregion

namespace CALBEREL.Atlas.UserService.Reminder
{
	#region ServiceContract IUSMReminderContract

	/// <summary>
	///     Contract definition for Client-Server connection (service side)
	/// </summary>
	[ServiceContract]
	[ATContract(typeof(IUSMReminderContract), null, IsCallback = true)]
	[ATWcfShieldExceptions(true, true)]
	[ServiceKnownType(typeof(USMReminderEntry))]
	[ServiceKnownType(typeof(USMReminderFullSyncData))]
	[ServiceKnownType(typeof(USMReminderIdsListSyncData))]
	[ServiceKnownType(typeof(USMReminderListSyncData))]
	[ServiceKnownType(typeof(USMReminderSyncData))]
	public interface IUSMReminderCallbackContract
	{
		#region -------------------- [SERVICE] OPERATION CONTRACTS -----------------------

		/// <summary>
		/// Called by the service if a reminder has been changed.
		/// </summary>
		/// <param name="a_syncData">Contains the changed reminders</param>
		/// <returns></returns>
		[OperationContract(Name = "IUSMReminderCallbackContract.UpdateReminders", IsOneWay = true)]
		// NOTE, dont change the values of the IsOneWay properties. Currently they're fire&forget.
		[ATDynamicCallbackInvokerOperationBehavior]
		void UpdateReminders(USMReminderListSyncData a_syncData);

		/// <summary>
		/// Called by the service if there are deleted reminders.
		/// </summary>
		/// <param name="a_syncData">Contains the deleted reminder ids</param>
		/// <returns></returns>
		[OperationContract(Name = "IUSMReminderCallbackContract.DeleteReminders", IsOneWay = true)]
		// NOTE, dont change the values of the IsOneWay properties. Currently they're fire&forget.
		[ATDynamicCallbackInvokerOperationBehavior]
		void DeleteReminders(USMReminderIdsListSyncData a_syncData);

		/// <summary>
		/// Called by the service if a reminder is due.
		/// </summary>
		/// <param name="a_syncData">Contains the due reminder</param>
		/// <returns></returns>
		[OperationContract(Name = "IUSMReminderCallbackContract.PushReminders", IsOneWay = true)]
		// NOTE, dont change the values of the IsOneWay properties. Currently they're fire&forget.
		[ATDynamicCallbackInvokerOperationBehavior]
		void PushReminders(USMReminderIdsListSyncData a_syncData);

		#endregion
	}


	/// <summary>
	///     Contract definition for Client-Server connection (client side)
	/// </summary>
	[ATContract(typeof(IUSMReminderContract), null, CallbackContract = typeof(IUSMReminderCallbackContract))]
	[ATWcfShieldExceptions(true, true)]
	[ServiceKnownType(typeof(ATUserRelationshipType))]
	[ServiceKnownType(typeof(ATGuid))]
	[ServiceKnownType(typeof(USMReminderEntry))]
	[ServiceKnownType(typeof(USMReminderFullSyncData))]
	[ServiceKnownType(typeof(USMReminderIdsListSyncData))]
	[ServiceKnownType(typeof(USMReminderListSyncData))]
	[ServiceKnownType(typeof(USMReminderSyncData))]
	[ServiceContract(
		CallbackContract = typeof(IUSMReminderCallbackContract),
		SessionMode = SessionMode.Required)]
	public interface IUSMReminderContract
	{
		#region -------------------- OPERATION CONTRACTS (CLIENT --> SERVICE) -----------------------

		/// <summary>
		/// Return an reminder list sycn data including an update timestamp.
		/// </summary>
		/// <returns></returns>
		[OperationContract(Name = "IUSMReminderContract.GetReminderListAsync")]
		Task<USMReminderFullSyncData> GetReminderListAsync();

		/// <summary>
		/// Synchronize reminder. Returns complete list of all reminders if the sent timestamp
		/// does not match the own timestamp or an empty list of reminders if the sent timestamp matches the own one.
		/// </summary>
		/// <param name="a_clientTimestamp">timestamp of client</param>
		/// <returns>a synchronisation object which contains a complete list of reminders or nothing if synchronisation is up to date.</returns>
		[OperationContract(Name = "IUSMReminderContract.SynchronizeAsync")]
		Task<USMReminderFullSyncData> SynchronizeAsync(string a_clientTimestamp);

		/// <summary>
		/// Starts a request for synchronization of the fetching of all reminders and returns it on demand by calling Synchronize2More
		/// </summary>
		/// <param name="a_clientTimestamp">timestamp of client</param>
		/// <param name="a_id">The identifier that is used to reference this request, since the callback is only identified by this id</param>
		/// <returns>Tuple(USMReminderFullSyncData (without the reminders), bool isSameAsClientTimestamp (the send clienttstamp is the same as the server timestamp))</returns>
		[OperationContract(Name = "IUSMReminderContract.Synchronize2Start")]
		Task<Tuple<USMReminderFullSyncData, bool>> Synchronize2Start(string a_clientTimestamp, string a_id);

		/// <summary>
		/// Continues a synchronization by returning the next chunk of the synchronization
		/// </summary>
		/// <param name="a_id">The previous in Synchronize2Start send identifier that identifies this current synchronization</param>
		/// <returns>Tuple(List{KeyValuePair{USMReminderEntry}} (the chunk of reminders to be sent), bool (all reminders are send)</returns>
		[OperationContract(Name = "IUSMReminderContract.Synchronize2More")]
		Task<Tuple<List<KeyValuePair<Guid, USMReminderEntry>>, bool>> Synchronize2More(string a_id);

		/// <summary>
		/// Add or update a reminder
		/// </summary>
		/// <param name="a_reminder">reminder to add or create</param>
		/// <returns>null if nothing should to changed or the changed reminders</returns>
		[OperationContract(Name = "IUSMReminderContract.AddOrUpdateReminderAsync")]
		Task<USMReminderListSyncData> AddOrUpdateReminderAsync(USMReminderEntry a_reminder);

		/// <summary>
		/// Delete the reminder
		/// </summary>
		/// <param name="a_ids">list of id's of the reminders to be deleted</param>
		/// <returns>a list of ids of the deleted reminders or null if nothing has to be deleted.</returns>
		[OperationContract(Name = "IUSMReminderContract.DeleteReminderAsync")]
		Task<USMReminderIdsListSyncData> DeleteReminderAsync(List<Guid> a_ids);

		/// <summary>
		/// Complete the reminder
		/// </summary>
		/// <param name="a_ids">list of id's of the reminders to complete</param>
		/// <returns>null if nothing should to changed or the changed reminders</returns>
		[OperationContract(Name = "IUSMReminderContract.CompleteReminderAsync")]
		Task<USMReminderListSyncData> CompleteReminderAsync(List<Guid> a_ids);

		/// <summary>
		/// Uncomplete the reminder
		/// </summary>
		/// <param name="a_ids">list of id's of the reminders to complete</param>
		/// <returns>null if nothing should to changed or the changed reminders</returns>
		[OperationContract(Name = "IUSMReminderContract.UnCompleteReminderAsync")]
		Task<USMReminderListSyncData> UnCompleteReminderAsync(List<Guid> a_ids);

		/// <summary>
		/// Start to push reminders immediately one time if the reminder time has arrived.
		/// Usefull to push reminders on client login.
		/// </summary>
		/// <returns>true if reminders has been pushed otherwise false</returns>
		[OperationContract(Name = "IUSMReminderContract.StartPushRemindersAsync")]
		Task<bool> StartPushRemindersAsync();

		#endregion
	}

	#endregion
}
