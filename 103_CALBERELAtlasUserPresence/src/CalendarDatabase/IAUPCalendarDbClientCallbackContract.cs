namespace CALBEREL.Atlas.UserPresence.CalendarDatabase
{
	using System.ServiceModel;

	/************************************************************************************************/
	/// <summary>
	///     Client callback contract of the calendar database service (the server calls no operation on it yet).
	/// </summary>
	/************************************************************************************************/
	[ServiceContract]
	public interface IAUPCalendarDbClientCallbackContract
	{
	}
}
