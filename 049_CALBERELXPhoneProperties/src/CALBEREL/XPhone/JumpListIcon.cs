/*
 * Names the icon positions and the argument strings for jump list tasks, with a helper that turns
 * an enum value into its integer icon index.
 */
using System;

namespace CALBEREL.XPhone
{
	/// <summary>
	/// Icon indexes and task arguments for the Jumplist.
	/// </summary>
	public class JumpListIcon
	{
		#region global and local variables
		/// <summary>
		/// Values count from zero in declared order, so reordering members changes every later
		/// index.
		/// </summary>
		public enum IconIndex : int
		{
			StatusOffline,
			StatusOnline,
			StatusDoNotDisturb,
			StatusBusy,
			StatusAway,
			ReminderNew,
			ReminderNewWhite,
			MeetingNew,
			MeetingNewWhite
		};
		public const string JumpTaskStatusNew = "/statusNew";
		public const string JumpTaskReminderNewNew = "/reminderNew";
		public const string JumpTaskMeetingNewNew = "/meetingNew";
		public static int GetIconIndex(Enum a_index)
		{
			// A null argument throws when unboxed.
			return (int)((IconIndex)a_index);
		}
		#endregion
	}
}
