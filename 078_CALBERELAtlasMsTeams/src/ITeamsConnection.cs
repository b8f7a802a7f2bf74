/*
 * Declares the Teams side of the sync. It reports connection state, presence and user information
 * through events and matching properties, and offers calls to start, stop, set or reset presence,
 * delete the endpoint, and read calendar and conversation data.
 */
namespace CALBEREL.Atlas.MsTeams
{
   using System;
   using System.Threading.Tasks;
   using CALBEREL.Atlas.Connection;
   internal interface ITeamsConnection
   {
      event EventHandler<ATEventArg<ATConnectionState>> ConnectionStateChanged;
      event EventHandler<ATEventArg<TeamsPresence?>> PresenceStateChanged;
      event EventHandler<ATEventArg<(byte[] userToken, string userName)>> UserInformationChanged;

      ATConnectionState ConnectionState { get; }
      /// <summary>
      /// Nullable, so consumers must handle a missing Teams presence.
      /// </summary>
      TeamsPresence? PresenceState { get; }
      DateTime? LastNetworkErrorTime { get; }
      (byte[] userToken, string userName) UserInformation { get; }

      void Start();
      /// <summary>
      /// Overload that takes a parent window handle and a user token, in the same byte array form
      /// that UserInformation reports.
      /// </summary>
      void Start(IntPtr a_parentWindow, byte[] a_userToken);
      Task StopAsync();
      Task<bool> SetEndpointPresenceAsync((TeamsConnection.Availabilities Availability, TeamsConnection.Activities Activity) a_presenceState);
      Task DeleteEndpointAsync();
      Task<bool> ResetPresenceAsync();
      Task<bool> SetPresenceAsync((TeamsConnection.Availabilities Availability, TeamsConnection.Activities Activity) a_presenceState);
      Task<TeamsCalendarEntry> GetCurrentLastStartedCalenderEntry();
      Task<bool> GetConversations();
   }
}
