/*
 * Pairs one attendee's address with a media state; the address stays fixed while code in the same
 * assembly may replace the state.
 */
namespace CALBEREL.XPhone.DesktopSharing
{
	#region Using Directives

	using System;

	using CALBEREL.Atlas;
	using CALBEREL.XPhone.Model;

	#endregion Using Directives

	internal class WdsAttendee
	{
		internal WdsAttendee(ATUri a_attendeeUri, XPCMediaState a_state)
		{
			// A null address is rejected here, so AttendeeUri is never null once an instance
			// exists.
			if (a_attendeeUri == null)
			{
				throw new ArgumentNullException(nameof(a_attendeeUri));
			}
			this.AttendeeUri = a_attendeeUri;
			this.State = a_state;
		}

		internal ATUri AttendeeUri { get; private set; }
		internal XPCMediaState State { get; set; }
	}
}
