/*
 * Value type pairing a Teams availability and activity with a forced flag.
 */
namespace CALBEREL.Atlas.MsTeams
{
   internal struct TeamsPresence
   {
      public TeamsConnection.Availabilities Availability;
      public TeamsConnection.Activities Activity;
      public bool Forced;
   }
}
