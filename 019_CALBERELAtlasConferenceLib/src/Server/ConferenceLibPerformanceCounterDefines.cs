/*
 * Defines constant name and help-text pairs for three meeting counters: meetings started in total,
 * meetings currently active, and members planned for active meetings.
 */
namespace CALBEREL.Atlas.ConferenceLib.Server
{
	public class ConferenceLibPerformanceCounterDefines
	{
		/// <summary>
		/// Each Name constant pairs with the Help constant directly below it.
		/// </summary>
		public const string MeetingsStartedTotalName = "Meetings Started";
		public const string MeetingsStartedTotalHelp = "Total count of meetings that have been started";


		public const string MeetingsActiveName = "Meetings Active";
		public const string MeetingsActiveHelp = "Count of currently active meetings";

		public const string MeetingMemberPlannedName = "Meeting Member Planned";
		public const string MeetingMemberPlannedHelp = "Count of Meeting Members that are sheduled for the currently active Meetings";
	}
}
