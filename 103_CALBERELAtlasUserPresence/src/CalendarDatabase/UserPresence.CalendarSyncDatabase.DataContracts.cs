/*
 * Selects a weekday's occurrence within a month: first to fourth, or last.
 */
namespace CALBEREL.Atlas.UserPresence.CalendarDatabase
{
	public enum   DayOfWeekInMonthOccurrence_t : byte
	{
		Undefined = 0,
		First = 1,
		Second = 2,
		Third = 3,
		Fourth = 4,
		Last = 5,
	}
}
