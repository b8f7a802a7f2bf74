using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.UserService.Appointment
{
	/// <summary>
	/// Contract definition for Client-Server connection (callback side)
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(ATGuid))]
	[ServiceKnownType(typeof(USMAppointmentFullSyncData))]
	[ServiceKnownType(typeof(USMAppointmentUpdateSyncData))]
	[ServiceKnownType(typeof(USMAppointmentEntry))]
	[ServiceKnownType(typeof(UserPresence.CalendarSync.CalendarSyncSource))]
	[ATContract(typeof(IUSMAppointmentContract), null, IsCallback=true)]
	[ATWcfShieldExceptions(true, true)]
	public interface IUSMAppointmentCallbackContract
	{
		/// <summary>
		/// Called by the service to announce an appointment change.
		/// </summary>
		/// <param name="a_syncData"></param>
		/// <returns></returns>
		[OperationContract(Name="IUSMAppointmentCallbackContract.UpdateAppointments", IsOneWay	=true)]
		[ATDynamicCallbackInvokerOperationBehavior]
		void UpdateAppointments(USMAppointmentUpdateSyncData a_syncData);
	}

	/// <summary>
	/// Contract definition for Client-Server connection (client side)
	/// </summary>
	[ATContract(typeof(IUSMAppointmentContract), null, CallbackContract=typeof(IUSMAppointmentCallbackContract))]
	[ATWcfShieldExceptions(true, true)]
	[ServiceKnownType(typeof(ATGuid))]
	[ServiceKnownType(typeof(USMAppointmentFullSyncData))]
	[ServiceKnownType(typeof(USMAppointmentUpdateSyncData))]
	[ServiceKnownType(typeof(USMAppointmentEntry))]
	[ServiceKnownType(typeof(UserPresence.CalendarSync.CalendarSyncSource))]
	[ServiceContract(CallbackContract=typeof(IUSMAppointmentCallbackContract), SessionMode=SessionMode.Required)]
	public interface IUSMAppointmentContract
	{
		/// <summary>
		/// Synchronize appointment. Returns complete list of all appointments if the sent timestamp
		/// does not match the own timestamp or an empty list of appointments if the sent timestamp matches the own one.
		/// </summary>
		/// <param name="a_clientTimestamp">timestamp of client</param>
		/// <returns>a synchronisation object which contains a complete list of appointments or nothing if synchronisation is up to date.</returns>
		[OperationContract(Name="IUSMAppointmentContract.SynchronizeAsync")]
		Task<USMAppointmentFullSyncData> SynchronizeAsync(string a_clientTimestamp);

		/// <summary>
		/// Return an appointment list including an update timestamp.
		/// </summary>
		/// <returns>the list of appointments or null if there are no appointments</returns>
		[OperationContract(Name="IUSMAppointmentContract.GetAppointmentListAsync")]
		Task<USMAppointmentFullSyncData> GetAppointmentListAsync();
	}
}
