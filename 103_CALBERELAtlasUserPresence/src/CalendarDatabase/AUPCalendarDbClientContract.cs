/************************************************************************************************/
/// <summary>
///     IAUPCalendarDbClientContract.
/// </summary>
/// <created>   12/04/2023 11:32:32 </created>
/************************************************************************************************/
namespace CALBEREL.Atlas.UserPresence.CalendarDatabase
{
	using System;
	using System.Collections.Generic;
	using System.Security.Cryptography.X509Certificates;
	using System.ServiceModel;
	using CALBEREL.Atlas.Connection;
	using CALBEREL.Atlas.UserPresence.CalendarSync;


	/************************************************************************************************/
	/// <summary>
	///     Client contract of the calendar database service.
	/// </summary>
	/// <created>   12/04/2023 11:32:32  </created>
	/************************************************************************************************/
	[ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IAUPCalendarDbClientCallbackContract))]
	[ATContract(typeof(IAUPCalendarDbClientContract), CallbackContract = typeof(IAUPCalendarDbClientCallbackContract))]
	[ATWcfShieldExceptionsAttribute(true, true)]
	public interface IAUPCalendarDbClientContract
	{
		/********************************************************************************************/
		#region .  public methods  .
		/// <inheritdoc />
		[OperationContract(Name = "IAUPCalendarDbClientContract.GetAppointmentsForUser")]
		List<CalendarSourceAppointment> GetAppointmentsForUser(ATGuid a_user, DateTime a_earliest_utc, DateTime a_latest_utc, Boolean a_convertToUtc, Boolean a_includeMembers, int a_maxSplitCount);

		/// <inheritdoc />
		[OperationContract(Name = "IAUPCalendarDbClientContract.GetAppointmentDefinitionsForUser")]
		List<CalendarSourceAppointment> GetAppointmentDefinitionsForUser(ATGuid a_user, DateTime a_earliest_utc, DateTime a_latest_utc, Boolean a_includeMembers);

		/// <inheritdoc />
		[OperationContract(Name = "IAUPCalendarDbClientContract.AddOrUpdateAppointmentDefinition")]
		String AddOrUpdateAppointmentDefinition(ATGuid a_user, CalendarSyncSource a_source, CalendarSourceAppointment a_appointment);

		/// <inheritdoc />
		[OperationContract(Name = "IAUPCalendarDbClientContract.DeleteAppointmentDefinitionByKey")]
		Boolean DeleteAppointmentDefinitionByKey(ATGuid a_user, CalendarSyncSource a_source, String a_appointmentKey);

		/// <inheritdoc />
		[OperationContract(Name = "IAUPCalendarDbClientContract.DeleteAppointmentDefinition")]
		Boolean DeleteAppointmentDefinition(ATGuid a_user, CalendarSyncSource a_source, CalendarSourceAppointment a_appointment);
		#endregion public methods
		/********************************************************************************************/
	}

	/************************************************************************************************/
	/// <summary>
	///     A WCF callback contract interface for the calendar database service.
	/// </summary>
	/// <created>
	///     13/04/2023  11:31:25
	/// </created>
	/************************************************************************************************/
	[ServiceContract(Namespace = "http://CALBEREL.XPhone.AUPCalendarDbServiceContract")]
	[ATWcfShieldExceptions(true, true)]
	public interface IAUPCalendarDbServiceCallbackContract : IATServiceBaseCallbackContract, IAUPCalendarDbClientCallbackContract
	{
		/// <summary>
		///     Processes the unknown message described by a_requestMessage
		/// </summary>
		/// <created>
		///     13/04/2023  11:31:25
		/// </created>
		/// <param name="a_requestMessage">
		///     Message describing a_request message
		/// </param>
		/// <returns>
		///     The Message 
		/// </returns>
		[OperationContract(Action = "*", ReplyAction = "*")]
		System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
	}

	/************************************************************************************************/
	/// <inheritdoc />
	[ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IAUPCalendarDbServiceCallbackContract), Namespace = "http://CALBEREL.XPhone.AUPCalendarDbServiceContract")]
	[ATWcfShieldExceptions(true, true)]
	public interface IAUPCalendarDbServiceContract : IATServiceBaseContract, IAUPCalendarDbClientContract
	{
		/// <summary>
		///     Processes the unknown message described by a_requestMessage
		/// </summary>
		/// <created>
		///     13/04/2023  11:31:25
		/// </created>
		/// <param name="a_requestMessage">
		///     Message describing a_request message
		/// </param>
		/// <returns>
		///     The Message 
		/// </returns>
		[OperationContract(Action = "*", ReplyAction = "*")]
		System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
	}


}
