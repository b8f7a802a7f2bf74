/*
 * Declares the XPhone side of the sync. An availability enum is defined, and a connection
 * interface reports connection, presence and telephony state through events and properties. It
 * also offers start, stop, and creation or deletion of appointments.
 */
namespace CALBEREL.Atlas.MsTeams
{
   using System;
   using System.Threading.Tasks;
   using CALBEREL.Atlas.Connection;
   using CALBEREL.Atlas.UserPresence;
   using CALBEREL.Atlas.UserService;

   /// <summary>
   /// Values are explicit, so the numeric codes stay fixed even if members are reordered.
   /// </summary>
   public enum XPhoneAvailabilityStatus
   {
      Available = 0,
      Busy = 1,
      DoNotDisturb = 2,
      BeRightBack = 3,
      Away = 4,
      BusyIdle = 5,
      PresenceUnknown = 6,
      AvailableIdle = 7,
      Offline = 8
   }

   internal interface IXPhoneConnection
   {
      event EventHandler<ATEventArg<ATConnectionState>> ConnectionStateChanged;
      event EventHandler<ATEventArg<XPhoneAvailabilityStatus>> PresenceStateChanged;
      event EventHandler<ATEventArg<USMDataTelephoneState>>    TelephonyStateChanged;

      ATConnectionState        ConnectionState  { get; }
      XPhoneAvailabilityStatus PresenceState    { get; }
      USMDataTelephoneState    TelephonyState   { get; }

      void Start();
      Task StopAsync();
      /// <summary>
      /// Returns the created appointment together with a mobile flag and the status used for the
      /// in-call appointment, as a named tuple.
      /// </summary>
      Task<(IAUPAppointment appointment, bool mobile, XPhoneAvailabilityStatus inCallAppointmentStatus)> CreateInATeamsCallAppointmentAsync();
      Task<IAUPAppointment> CreateAppointmentAsync(XPhoneAvailabilityStatus a_status);
      Task DeleteAppointmentAsync(IAUPAppointment a_appointment);
      Task DeleteAllInATeamsCallAppointmentsAsync();
   }
}
