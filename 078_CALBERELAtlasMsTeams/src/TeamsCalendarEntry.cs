/*
 * Plain data for one calendar entry: identifier, start and end with offset, and the Teams
 * availability to show.
 */
using System;

namespace CALBEREL.Atlas.MsTeams
{
    internal class TeamsCalendarEntry
    {
        public string Id;
        public DateTimeOffset StartTime;
        public DateTimeOffset EndTime;
        public TeamsConnection.Availabilities ShowAs;
    }
}
