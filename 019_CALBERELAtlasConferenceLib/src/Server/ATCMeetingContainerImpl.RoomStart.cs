/*
 * Starts the media room for a meeting appointment on this container. It first checks that the
 * instance is not deleted, has no room yet, was given an appointment, is inside the allowed time
 * window and that the appointment is Activated or Started. It then restores the room from storage
 * or builds a new one and registers it with the server. Next it prepares the room members and
 * starts each initial media type, marks the appointment Started, stores the room and members,
 * raises a change event and updates metrics. Exceptions are logged, not rethrown, and a room
 * attached during the call is detached again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public partial class ATCMeetingContainerImpl
    {
        /// <summary>
        /// Every guard failure returns quietly with a log entry. Any exception thrown inside is
        /// caught below, so callers never see a failure through the returned task.
        /// </summary>
        private async Task DoCheckStartRoomMediaAsync(ATCMeetingAppointment appointment, ATCMeetingOptionsDto[] options)
        {
            // Set only after this.Room is assigned. The catch block therefore detaches only a room
            // attached by this call, and not after early failures such as member access
            // initialization.
            bool roomCreated = false; // Indicates whether a MeetingRoom was attached

            try
            {
                if (this.IsDeleted)
                {
                    Log.WARNING(() => $"Meeting '{this.Id}'. Starting room skipped. Instance is already deleted.");
                    return;
                }

                if (this.Room != null)
                {
                    Log.TRACE(() => $"Meeting '{this.Id}'. Starting room skipped. Room already exists.", ATLogEventType.Information);
                    return;
                }

                if (appointment == null)
                {
                    Log.TRACE(() => "Starting room skipped. Appointment is null", ATLogEventType.Information);
                    return;
                }

                // A missing availability value is treated as zero, so it cannot move the latest
                // start time.
                var extendStartable = appointment.FindMediaAvailabilityBeforeEnd(this.Container) ?? TimeSpan.Zero;
                DateTime now = DateTime.UtcNow;
                DateTime minStart = appointment.FindMediaStartTime(this.Container);
                // Worked example with start 10:00, end 11:00 and extendStartable 50 min: maxStart
                // begins at 10:05, and 11:00 - 50 min is 10:10, which is later, so maxStart
                // becomes 10:10. With no end time and extendStartable 20 min, maxStart becomes
                // 10:20.
                DateTime maxStart = appointment.StartTime + TimeSpan.FromMinutes(5);
                if (appointment.EndTime == null) // No end time specified => use 5 minutes after appointment start time or, if later, extendStartable after appointment start time
                {
                    if (maxStart < appointment.StartTime + extendStartable)
                    {
                        maxStart = appointment.StartTime + extendStartable;
                    }
                }
                else if (maxStart < appointment.EndTime - extendStartable)
                {
                    maxStart = (DateTime)appointment.EndTime - extendStartable;
                }

                // Both bounds are inclusive, so a time exactly equal to minStart or maxStart is
                // allowed.
                if (now < minStart || now > maxStart)
                {
                    Log.WARNING(() => $"Meeting '{this.Id}'. Cannot start room before {minStart.ToString("yyyy-MM-ddTHH:mm:ss.fff")} or after {maxStart.ToString("yyyy-MM-ddTHH:mm:ss.fff")}. Now is {now.ToString("yyyy-MM-ddTHH:mm:ss.fff")}");
                    return;
                }

                // Started is accepted as well as Activated, so a room can be brought up again for
                // an appointment that is already running.
                if (appointment.State != ATCMeetingAppointmentState.Activated && appointment.State != ATCMeetingAppointmentState.Started)
                {
                    Log.WARNING(() => $"Meeting '{this.Id}'. Cannot start room for appointment '{appointment.Id}' in state {appointment.State}");
                    return;
                }

                // Thrown here while roomCreated is still false, so the catch only logs and
                // detaches nothing.
                if (!await this.InitMemberAccessAsync().ConfigureAwait(false))
                {
                    throw new ApplicationException("Failed to initialize MemberAccess.");
                }

                bool roomExists = await this.Server.Storage.MeetingRoomExistsAsync(appointment.Id);
                ATCMeetingStorageDto existingMeetingRoomStorageDto = null;
                if (roomExists)
                {
                    // Restore MeetingRoom. Reload all data from storage.
                    existingMeetingRoomStorageDto = await this.Server.Storage.ReadMeetingByIdAsync(this.Id, ATCMeetingStorageDataFilter.RoomData | ATCMeetingStorageDataFilter.RoomMemberId);
                    // Takes the first stored room whose appointment id matches the requested
                    // appointment.
                    var room = existingMeetingRoomStorageDto?.Rooms?.FirstOrDefault(x => x.Room?.Appointment?.Id == appointment.Id)?.Room;
                    if (room == null)
                    {
                        throw new NullReferenceException($"Could not restore existing MeetingRoom. MeetingRoom for Appointment '{appointment.Id}' not found.");
                    }

                    if (room.Appointment?.Id != appointment.Id)
                    {
                        throw new NotSupportedException($"Appointment of an existing MeetingRoom cannot be changed. Room Appointment '{room.Appointment?.Id}'. Attempted change to Appointment '{appointment.Id}'");
                    }
                    else
                    {
                        // The passed appointment replaces the stored one, so the checks above and
                        // the later processing use the same appointment object.
                        this.Room = room;
                        this.Room.Appointment = appointment;
                    }
                }
                else
                {
                    // New MeetingRoom
                    this.Room = new ATCMeetingRoomDto
                    {
                        Id = appointment.Id,
                        Appointment = appointment,
                        StartedTime = now,
                    };
                }

                // From here on, any exception makes the catch block call DetachRoom.
                roomCreated = true;

                // Enrich log context with RoomId after room is successfully set
                this.UpdateLogSource();

                // Try create ModeratorMuteOnJoin before this.Server.AddRoom()
                ATCMeetingSettings settings = this.Container.FindSettings(appointment);
                // Set on the room before the per-member join mute states are computed from
                // this.Room further down.
                this.Room.ModeratorAudioMuteOnJoin = settings.TryCreateModeratorAudioMuteOnJoin();
                this.Server.AddRoom(this, this.Room.Id);  // After call addRoom, the container instance is visible under its Room.Id

                Log.TRACE(() => $"Meeting '{this.Id}' Room '{this.Room.Id}'. Meeting room starting. Client '{this.Server.Client?.ClientId}'.", ATLogEventType.Information);

                // *** Prepare all data first! This allows reverting everything even with handled exception
                var roomMembers = ResolveMeetingRoomMembers(appointment);
                // ToDictionary throws on duplicate member ids, which lands in the catch and
                // detaches the room. The attached-members map always starts empty here.
                this.RoomMembers = new ConcurrentDictionary<ATGuid, ATCMeetingMemberDto>(roomMembers.ToDictionary(x => x.Id));
                this.RoomMembersAttached = new ConcurrentDictionary<ATGuid, ATGuid>();
                foreach (var roomMember in this.RoomMembers.Values)
                {
                    // Apply settings from container
                    this.ApplySettingsToRoomMember(settings, roomMember);

                    // Muting
                    ATCMeetingMemberRole role = this.GetMemberRole(roomMember.Id, includeClientId: false) ?? default;

                    roomMember.AudioMuteState = this.Room.GetAudioMuteStateOnJoin(role);
                }

                bool changed = false;
                ATCMeetingMediaType unavailableMedia = ATCMeetingMediaType.Empty;
                // The initial media flags are split into single media types, and each type is
                // started on its own.
                var mediaTypes = this.Room
                    .FindInitialMedia(this.Container)
                    .ToEnumerable();
                foreach (ATCMeetingMediaType m in mediaTypes)
                {
                    // throws: false makes a failed start return false instead of throwing, so one
                    // unavailable media type does not abort the whole room start.
                    if (await this.StartRoomMediaAsync(
                            room: this.Room,
                            media: m,
                            roomMembers: roomMembers,
                            calledFromMemberId: null,
                            options: options,
                            throws: false)
                        .ConfigureAwait(false))
                    {
                        changed = true;
                    }
                    else
                    {
                        // Failed types are OR-ed together, so two failing types end up as one
                        // combined flag value.
                        unavailableMedia |= m;
                    }
                }

                // Written only when something failed. If every type started, a restored room keeps
                // the unavailable-media value it had in storage.
                if (unavailableMedia != ATCMeetingMediaType.Empty)
                {
                    this.Room.ServerUnavailableMedia = unavailableMedia;
                    Log.TRACE(() => $"Meeting '{this.Id}' Room '{this.Room.Id}'. Set server unavailable media to '{unavailableMedia}'.", ATLogEventType.Information);
                }

                var existingRoomMembers = this.RoomMembers.Values.Select(x => this.ToRoomMemberStorageDto(x)).ToList();
                // The room entry is an Update when the room already existed in storage and a
                // Create otherwise, and all current room members are written with it.
                var storageDto = new ATCMeetingStorageDto(this.Id, ATCMeetingStorageDataOperation.Update)
                {
                    Rooms = new List<ATCMeetingRoomStorageDto>()
                    {
                        new ATCMeetingRoomStorageDto(this.Room.Id, roomExists ? ATCMeetingStorageDataOperation.Update : ATCMeetingStorageDataOperation.Create)
                        {
                            Room = this.Room,
                            Filter = ATCMeetingStorageDataFilter.Room,
                        }
                    },
                    RoomMembers = existingRoomMembers,

                    Filter = ATCMeetingStorageDataFilter.ContainerId | ATCMeetingStorageDataFilter.RoomId | ATCMeetingStorageDataFilter.RoomData | ATCMeetingStorageDataFilter.RoomMemberId | ATCMeetingStorageDataFilter.RoomMemberData
                };

                // Marks the appointment Started without queueing, access checks or events. The
                // returned change set is reused below for the room change event.
                var appointmentStatusChanges = await this.SetAppointmentsAsync(
                    calledFromMemberId: null,
                    appointments: new[] { new ATCMeetingAppointmentDto() { Id = appointment.Id, State = ATCMeetingAppointmentState.Started } },
                    appointmentsRemove: Array.Empty<ATGuid>(),
                    extendMeetingTime: null,
                    meetingRecordInfo: null,
                    executionMode: ExecutionMode.NoQueueNoAccessCheckNoEvent).ConfigureAwait(false);
                // The validation result does not stop the start, because throwIfNotValid is false.
                appointmentStatusChanges.Item1.ValidateMeeting0(throwIfNotValid: false);

                // Storage is written after the appointment state change. A failure here still
                // triggers the room detach in the catch block.
                await this.Server.Storage.WriteMeetingAsync(storageDto).ConfigureAwait(false);
                Log.TRACE(() => $"Meeting '{this.Id}' Room '{this.Room.Id}'. Meeting room has been successfully stored to database.", ATLogEventType.Information);

                // The change event is raised only if at least one media type started. The stored
                // room and appointment state are written either way.
                if (changed)
                {
                    ATCMeetingDataChangeDto change = appointmentStatusChanges.Item2
                        .GetOrAddSingle(this.Id)
                        .AddRoom(this.Room.Id, ATCMeetingDataChange.MembersAll | ATCMeetingDataChange.MemberChanged | ATCMeetingDataChange.RoomChanged);
                    Log.TRACE(() => $"Meeting '{this.Id}' Room '{this.Room.Id}'. Meeting room has been successfully started. Sending change: '{change}'", ATLogEventType.Information);
                    this.Server.RaiseMeetingChanged(change);
                }

                // Track meeting started metrics
                if (this.Room != null)
                {
                    // Runs once for each room start that reaches this point without an exception.
                    // The planned count is the number of prepared room members, or 0 if there are
                    // none.
                    this.Server.ConferenceLibMetrics.IncrementMeetingsStartedTotal();
                    this.Server.ConferenceLibMetrics.IncrementMeetingsActive();
                    this.Server.ConferenceLibMetrics.IncrementMeetingMemberPlanned(this.RoomMembers?.Count ?? 0);
                }
            }
            catch (Exception e)
            {
                Log.ERROR(e);
                // this.Room is checked again because an exception may come before a room exists,
                // or after the room has been cleared.
                if (roomCreated && this.Room != null)
                {
                    Log.WARNING(() => $"Meeting '{this.Id}' Room '{this.Room.Id}'. Detach room because of exception");
                    this.DetachRoom();
                }
            }
        }
    }
}
