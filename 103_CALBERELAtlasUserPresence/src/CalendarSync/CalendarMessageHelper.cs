namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
	/// <summary>
	/// Values of the calendar message fields (see CalendarMessageRecipient).
	/// </summary>
	public static class CalendarMessageHelper
	{
		/// <summary>
		/// Bits of CalendarMessageRecipient.RecipientFlags.
		/// </summary>
		public enum CalendarRecipientFlags
		{
			NoResponseNeeded = 0,
			Organizer = 2,
			Sendable = 4,
			Exception = 16,
			ExceptionalDelete = 32,
		}
	}
}
