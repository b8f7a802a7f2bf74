/*
 * Starts appointment scheduling for a meeting container: unless it is deleted, it optionally
 * refreshes the container from storage, then passes it, its data and its create options to the
 * server's appointment scheduler.
 */
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
	public partial class ATCMeetingContainerImpl
	{
		private async Task SchedulerStartAsync(bool skipReadFromStorage, bool skipAdHocAppointments)
		{
			// A deleted container is only traced; nothing is read or scheduled.
			if (this.IsDeleted) { this.Log.TRACE(() => "Skip scheduling for deleted meeting container.", ATLogEventType.Information, ATLogLevel.Information, "ScheduleContainerAsync", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\ConferenceModule\\common\\ConferenceLib\\Server\\ATCMeetingContainerImpl.Media.cs", 21); }
			else {
				// The storage read runs first so scheduling uses the stored data; it takes no lock
				// and is flagged as a scheduling read.
				if (!skipReadFromStorage)
					await this.ReadFromStorageAsync(requestRoomStage: false, filter: ATCMeetingStorageDataFilter.Off, acquireLock: false, isScheduling: true).ConfigureAwait(continueOnCapturedContext: false);
				// When true, only non-ad-hoc appointments are scheduled.
				if (skipAdHocAppointments) { await this.Server.MeetingAppointmentScheduler.ScheduleNonAdHocAppointmentsAsync(this, this.Container, this.OptionsContainerCreate).ConfigureAwait(continueOnCapturedContext: false); }
				else { await this.Server.MeetingAppointmentScheduler.ScheduleAppointmentsAsync(this, this.Container, this.OptionsContainerCreate).ConfigureAwait(continueOnCapturedContext: false); }
			}
		}
	}
}
