/*
 * Decides when each meeting's next media start should be attempted and queues that attempt on a
 * timed action scheduler. Nothing is scheduled until UnblockScheduling is called. A scheduling
 * pass first removes everything queued for the meeting. It then starts media right away for
 * appointments that are already due and queues one timed callback for the earliest future
 * activated appointment. That callback schedules the following start itself. _queuedStartTimes
 * remembers the time each meeting's callback was actually queued at, so a single appointment can
 * later be dequeued by that time rather than by its nominal start.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Server.Interfaces;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    internal class ATCMeetingAppointmentScheduler
    {
        /// <summary>
        /// Used by GetNextStartAttemptTime as the delay before retrying a start whose media start
        /// time has already passed.
        /// </summary>
        internal static readonly TimeSpan StartRetryInterval = TimeSpan.FromSeconds(30);

        private readonly IATCMeetingServer _server;
        private readonly IATLog Log;
        private readonly string _logSource;

        /// <summary>
        /// Starts as true, so every public scheduling entry point returns without doing anything
        /// until UnblockScheduling has been called once.
        /// </summary>
        public bool BlockScheduling { get; private set; } = true;
        internal readonly ATTimedActionScheduler AppointmentStartScheduler;
        /// <summary>
        /// Keyed by meeting id, so a meeting holds only the latest pair: the appointment's
        /// StartTime and the time its callback was queued for. The two differ whenever
        /// GetNextStartAttemptTime picks a media start or retry time.
        /// </summary>
        private readonly ConcurrentDictionary<ATGuid, (DateTime AppointmentStart, DateTime AttemptTime)> _queuedStartTimes = new ConcurrentDictionary<ATGuid, (DateTime AppointmentStart, DateTime AttemptTime)>();

        public ATCMeetingAppointmentScheduler(IATCMeetingServer server, IATLog log = null)
        {
            _logSource = GetType().Name ?? "";
            Log = new ATLogSourceHelper(log, () => _logSource, true);

            AppointmentStartScheduler = new ATTimedActionScheduler(false, log);
            _server = server ?? throw new ArgumentNullException(nameof(server));
        }

        public void UnblockScheduling()
        {
            BlockScheduling = false;
        }

        public override string ToString()
        {
            return _logSource;
        }

        public async Task ScheduleAppointmentsAsync(ATCMeetingContainerImpl meeting, ATCMeetingContainerDto meetingContainerDto, ATCMeetingOptionsDto[] options = null)
        {
            if (BlockScheduling) { return; }
            // A null type filter means no appointment is skipped because of its type.
            await ScheduleAppointmentsAsync(meeting, meetingContainerDto, options, null).ConfigureAwait(false);
        }

        public async Task ScheduleNonAdHocAppointmentsAsync(ATCMeetingContainerImpl meeting, ATCMeetingContainerDto meetingContainerDto, ATCMeetingOptionsDto[] options = null)
        {
            if (BlockScheduling) { return; }
            // Passing AdHoc as the skip type leaves ad hoc appointments out of both the immediate
            // media check and the choice of the next appointment.
            await ScheduleAppointmentsAsync(meeting, meetingContainerDto, options, ATCMeetingAppointmentType.AdHoc).ConfigureAwait(false);
        }

        public async Task<bool> UnscheduleAppointments(ATGuid meetingId)
        {
            Log.TRACE(() => $"Try unscheduling all appointments for for meeting '{meetingId}'.");

            // Dequeues every timed action stored under this meeting id, whatever its time, and
            // reports only whether the scheduler call succeeded.
            var tryRemoveAppointmentStart = await AppointmentStartScheduler.TryDequeueAllAsync(meetingId).ConfigureAwait(false);
            return tryRemoveAppointmentStart.Success;
        }

        public async Task<bool> UnscheduleAppointment(ATGuid meetingId, ATCMeetingAppointment meetingAppointment)
        {
            return await TryRemoveAppointmentStartAsync(meetingId, meetingAppointment).ConfigureAwait(false);
        }

        private async Task<bool> TryRemoveAppointmentStartAsync(ATGuid meetingId, ATCMeetingAppointment meetingAppointment)
        {
            // The scheduler finds an entry by time plus meeting id. The recorded attempt time is
            // used only when it belongs to this same appointment start. Otherwise the
            // appointment's own StartTime is tried.
            var dequeueTime = _queuedStartTimes.TryGetValue(meetingId, out var queued) && queued.AppointmentStart == meetingAppointment.StartTime
                ? queued.AttemptTime
                : meetingAppointment.StartTime;
            var removedAppointment = await AppointmentStartScheduler.TryDequeueAsync(dequeueTime, meetingId).ConfigureAwait(false);
            Log.TRACE(() => $"Try remove appointment '{meetingAppointment}' for meeting '{meetingId}' from '{nameof(AppointmentStartScheduler)}'.");

            // A failed dequeue, such as nothing queued at that time, is traced and reported as
            // false instead of thrown.
            if (removedAppointment.Failed)
            {
                Log.TRACE(() => removedAppointment.GetConcatenatedMessages());
                return false;
            }
            return true;
        }

        private async Task ScheduleAppointmentsAsync(ATCMeetingContainerImpl meeting, ATCMeetingContainerDto meetingContainerDto, ATCMeetingOptionsDto[] options = null, ATCMeetingAppointmentType? skipWhenOfType = null)
        {
            if (BlockScheduling) { return; }

            if (meeting == null)
            {
                throw new ArgumentNullException(nameof(meeting));
            }

            if (meetingContainerDto == null)
            {
                throw new ArgumentNullException(nameof(meetingContainerDto));
            }

            if (meeting.IsDeleted)
            {
                Log.TRACE(() => $"Skip scheduling appointments for deleted meeting '{meeting.Id}'.");
                return;
            }

            // Clearing the meeting's queued actions first means repeated passes replace the
            // earlier schedule rather than stacking duplicate callbacks.
            await UnscheduleAppointments(meeting.Id).ConfigureAwait(false);

            // Taken once, so every appointment in this pass is compared against the same instant.
            var now = DateTime.UtcNow;

            ATCMeetingAppointment nextAppointment = null;
            if (meetingContainerDto.Appointments != null)
            {
                foreach (var appointment in meetingContainerDto.Appointments)
                {
                    if (appointment.IsEnded) { continue; }
                    if (appointment.State == ATCMeetingAppointmentState.Closed) { continue; }

                    if (skipWhenOfType != null && appointment.Type == skipWhenOfType)
                    {
                        continue;
                    }

                    // Appointments whose start has passed are checked for media at once and never
                    // queued. One starting exactly at now falls through to the future branch.
                    if (appointment.StartTime < now)
                    {
                        if (appointment.State == ATCMeetingAppointmentState.Activated ||
                            appointment.State == ATCMeetingAppointmentState.Started)
                        {
                            meeting.CheckStartRoomMedia(appointment, options);
                        }
                    }
                    else if (appointment.State == ATCMeetingAppointmentState.Activated)
                    {
                        // Keeps the activated appointment with the earliest StartTime. On equal
                        // start times the first one in the list wins, because the comparison is
                        // strict.
                        if (nextAppointment == null || appointment.StartTime < nextAppointment.StartTime)
                        {
                            nextAppointment = appointment;
                        }
                    }
                }
            }

            if (nextAppointment != null)
            {
                // if an appointment is currently running this will schedule the next activated appointment
                //  as the running appointment will check and schedule the next start as well from internal callback
                await ScheduleAppointmentAsync(nextAppointment, meetingContainerDto, meeting, options).ConfigureAwait(false);
            }
        }

        private async Task ScheduleAppointmentAsync(ATCMeetingAppointment meetingAppointment, ATCMeetingContainerDto meetingContainerDto, ATCMeetingContainerImpl meeting, ATCMeetingOptionsDto[] options = null)
        {
            if (meetingAppointment == null) { return; }
            Log.TRACE(() => $"Schedule Appointment '{meetingAppointment}' for meeting '{meeting.Id}'.");

            await ScheduleAppointmentStartAsync(meetingAppointment, meetingContainerDto, meeting, options).ConfigureAwait(false);
        }

        private async Task ScheduleAppointmentStartAsync(ATCMeetingAppointment meetingAppointment, ATCMeetingContainerDto meetingContainerDto, ATCMeetingContainerImpl meeting, ATCMeetingOptionsDto[] options = null)
        {
            var meetingId = meeting.Id;
            // Worked through in GetNextStartAttemptTime: the attempt may come before, at or, never
            // after, the appointment's StartTime when media start has passed.
            var startTime = GetNextStartAttemptTime(meetingAppointment, meetingContainerDto, DateTime.UtcNow);
            Log.TRACE(() => $"Schedule Media Start for meeting '{meetingId}' with appointment '{meetingAppointment}' at '{startTime:o}'.");

            // Recorded before enqueueing so TryRemoveAppointmentStartAsync can find the entry by
            // its real queue time.
            _queuedStartTimes[meetingId] = (meetingAppointment.StartTime, startTime);
            // The action is stored under the meeting id, which lets UnscheduleAppointments remove
            // it in bulk.
            await AppointmentStartScheduler.EnqueueAsync(startTime, () =>
            {
                meeting.CheckStartRoomMediaAndScheduleNextAsync(meetingAppointment, options);
            }, meetingId).ConfigureAwait(false);
        }

        /// <summary>
        /// If the media start time is still ahead, it is used. Otherwise the result is now plus 30
        /// seconds, capped at StartTime. Example: now 10:00:00 with media start already past and
        /// StartTime 10:05 gives 10:00:30. With StartTime 10:00:20 it gives 10:00:20.
        /// </summary>
        internal static DateTime GetNextStartAttemptTime(ATCMeetingAppointment meetingAppointment, ATCMeetingContainerDto meetingContainerDto, DateTime utcNow)
        {
            var mediaStart = meetingAppointment.FindMediaStartTime(meetingContainerDto);
            if (mediaStart > utcNow)
            {
                return mediaStart;
            }

            var expectedStartAttemptTime = utcNow + StartRetryInterval;
            if (expectedStartAttemptTime <= meetingAppointment.StartTime)
            {
                return expectedStartAttemptTime;
            }

            return meetingAppointment.StartTime;
        }
    }
}
