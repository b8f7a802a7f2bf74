using CALBEREL.Atlas.ConferenceLib.Server.Interfaces;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
	/// <summary>
	/// NullMethod implementation for IATCMeetingServer.Metrics,
	/// if no Instance was registered for this interface
	/// </summary>
	public class NullATCConferenceLibMetrics : IATCConferenceLibMetrics
	{
		public void IncrementMeetingsStartedTotal() { }
		public void IncrementMeetingsActive() { }
		public void DecrementMeetingsActive() { }
		public void ResetMeetingsActive(int value = 0) { }
		public void IncrementMeetingMemberPlanned(int value = 1) { }
		public void DecrementMeetingMemberPlanned(int value = 1) { }
		public void ResetMeetingMemberPlanned(int value = 0) { }
	}
}
