/*
 * Applies a client's changes to a meeting's subject, settings and appointments and reports them
 * back as a result and a change record. It reloads the stored meeting and checks access unless
 * told not to. It then merges incoming settings into the appointments, compares the request with a
 * clone of the current container, writes only the difference to storage and then swaps in the new
 * container. A changed room appointment and member caps revalidated by SetMemberDataAsync are
 * folded into the same result and change pair. Errors are logged and returned as empty changes
 * with an access-denied or failed result rather than thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Server;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Security;

#nullable enable

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public partial class ATCMeetingContainerImpl
    {
        /// <summary>
        /// Set new meeting data (subject, settings, appointments)
        /// and send the changes to other clients.
        /// </summary>
        /// <param name="client">(client who changes the meeting)</param>
        /// <param name="container">(meeting data to be processed)</param>
        /// <param name="calledFromMemberId">(set if caller is member of this meeting)</param>
        /// <param name="getChangeCounter"></param>
        /// <param name="exeMode"></param>
        /// <returns></returns>
        internal async Task<(
            ATCMeetingDataResultDto Result,
            ATCMeetingDataChangeDto Changes)> SetMeetingDataAsync(
            ATCMeetingClientImpl client,
            ATCMeetingContainerDto container,
            ATGuid? calledFromMemberId,
            Func<long> getChangeCounter,
            ExecutionMode exeMode)
        {
            try
            {
                ThrowValid(false, false);
                // Reloading before Container is cloned means the later comparison is made against
                // freshly read stored state.
                await ReadFromStorageAsync(false, ATCMeetingStorageDataFilter.Off, false, true)
                    .ConfigureAwait(false);

                calledFromMemberId = TryGetCalledFromMemberId(client, calledFromMemberId);

                //
                // check access
                //
                if ((exeMode & ExecutionMode.NoAccessCheck) == 0)
                {
                    // Required caps start empty and gain one flag per section present, so a
                    // request carrying only a subject needs CanSetSubject alone. The fourth
                    // AccessCheck argument is true only when the requested initial media differs
                    // from the current one.
                    ATCMeetingCaps caps = ATCMeetingCaps.Empty;
                    if (container.Subject != null)
                    {
                        caps |= ATCMeetingCaps.CanSetSubject;
                    }

                    if (container.Settings != null)
                    {
                        caps |= ATCMeetingCaps.CanSetSettings;
                    }

                    AccessCheck(client, calledFromMemberId, caps,
                        container.FindInitialMedia(Container.FindInitialMedia()) !=
                            Container.FindInitialMedia(),
                        true);
                }

                //
                // merge settings
                //
                ATCMeetingContainerDto containerNew = Container.Clone();
                if (container.Settings != null)
                {
                    // A reset replaces the requested settings with the meeting defaults, and
                    // otherwise they are merged onto those defaults. The result is written back
                    // into the caller's container object.
                    container.Settings = !container.Settings.IsReset
                        ? container.Settings.MergeTo(Id, containerNew.DefaultSettings)
                        : containerNew.DefaultSettings;
                }

                if (container.Appointments != null)
                {
                    // Appointments without settings pass through untouched. Reset ones take
                    // container.Settings, which must already be merged above, so this block has to
                    // stay after the settings merge.
                    List<ATCMeetingAppointment> appointments = container.Appointments
                        .Select(appointment =>
                        {
                            if (appointment.Settings == null)
                            {
                                return appointment;
                            }

                            if (!appointment.Settings.IsReset)
                            {
                                return appointment.AsFullUpdateRequest()
                                    .SetSettings(appointment.MergeSettings(container)).Build()
                                    .ToATCAppointment();
                            }

                            return appointment.AsFullUpdateRequest()
                                .SetSettings(container.Settings).Build()
                                .ToATCAppointment();
                        })
                        .ToList();
                    container.Appointments = new ATCMeetingAppointmentCollection(appointments);
                }

                // Validation runs after both merges, so it checks the final merged values.
                container.ThrowValidSettings();

                // When Update finds no difference, empty results are returned with no storage
                // write and no event.
                if (!containerNew.Update(container, out ATCMeetingContainerDto containerChanges))
                {
                    // nothing changed
                    return (ATCMeetingDataResultDto.Empty(),
                        ATCMeetingDataChangeDto.Empty());
                }

                //
                // write changes to storage
                //
                ATCMeetingStorageDto storage = new ATCMeetingStorageDto(Id,
                    ATCMeetingStorageDataOperation.Update)
                {
                    Container = containerChanges,
                    Filter = ATCMeetingStorageDataFilter.Container
                };
                // Storage is written before Container is replaced, so if the write throws, the
                // in-memory meeting stays as it was and the catch returns a failure.
                await Server.Storage.WriteMeetingAsync(storage, false).ConfigureAwait(false);

                Container = containerNew;

                ATCMeetingDataChangeDto changes = ATCMeetingDataChangeDto.New.Single(Id,
                    ATCMeetingDataChange.MeetingChanged);
                ATCMeetingDataResultDto result = ATCMeetingDataResultDto.New.Single(containerChanges);

                //
                // update appointment of room
                //
                if (Room != null)
                {
                    // Only the changed appointment whose Id matches the room's appointment is
                    // relevant here.
                    ATCMeetingAppointment? appointmentChanged = containerChanges.Appointments?
                        .FirstOrDefault(aChange => aChange.Id == Room!.Appointment.Id);

                    if (appointmentChanged != null && !Room.Appointment.Equals(appointmentChanged))
                    {
                        ATCMeetingRoomDto roomNew = Room.Clone();
                        roomNew.Appointment = appointmentChanged;
                        // The room is updated in place, and its diff is reported as a successful
                        // room result.
                        Room.Update(roomNew, out ATCMeetingRoomDto roomChanges);
                        changes.AddRoom(Room.Id, ATCMeetingDataChange.RoomChanged);
                        result.AddRoom(roomChanges, ATCMeetingDataResult.Success);
                    }
                }

                //
                // validate caps of members against new settings
                //
                if (containerChanges.Settings != null)
                {
                    // Members are cloned so that cap validation does not touch the live member
                    // objects. Container.Settings here is already the new settings.
                    ATCMeetingMemberDto[] members = Members.Select(m =>
                    {
                        ATCMeetingMemberDto member = m.Value.Member.Clone();
                        if (member.Caps != null)
                            member.ValidateCaps(true, false, Container.Settings);
                        return member;
                    }).ToArray();

                    // This runs without its own queueing, access check or event. Its results are
                    // merged into this call's pair, so a single meeting event covers both.
                    var memberResultAndChange = await SetMemberDataAsync(client, members,
                        Room == null ? null : new ATGuid[] { Room.Id },
                        calledFromMemberId, null, getChangeCounter,
                        ExecutionMode.NoQueueNoAccessCheckNoEvent);

                    MergeMemberResultAndChange(memberResultAndChange, result, changes);
                }

                if ((exeMode & ExecutionMode.NoEvent) == 0)
                {
                    // Items[0] is the meeting result created from containerChanges, since it was
                    // the first item added.
                    InitPendingChange(getChangeCounter, changes, result.Items[0]);
                    Server.RaiseMeetingChanged(changes);
                }

                return (result, changes);
            }
            catch (ATSecurityException ex)
            {
                // Security failures are reported as access denied, while every other exception
                // becomes a generic failure below.
                Log.ERROR(ex);
                return (ATCMeetingDataResultDto.Empty(ATCMeetingDataResult.
                    AccessDeniedException(ex)),
                    ATCMeetingDataChangeDto.Empty());
            }
            catch (Exception exOther)
            {
                Log.ERROR(exOther);
                return (ATCMeetingDataResultDto.Empty(ATCMeetingDataResult.
                    FailedException(exOther)),
                    ATCMeetingDataChangeDto.Empty());
            }
        }
    }
}
