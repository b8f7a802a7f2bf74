/*
 * Applies one request's appointment additions, updates and removals to a meeting container and
 * saves the result. The method validates the container and reloads it from storage. Unless access
 * checks are switched off, it derives the needed capabilities from which request arrays are
 * non-empty. It then edits a list copy of a cloned container's appointments, checks the Ad-Hoc and
 * planned rules on the final list, and writes the clone through SetMeetingDataAsync before
 * rescheduling the container. Exceptions thrown anywhere are caught and turned into result DTOs
 * paired with an empty change set, so callers read failures from the result.
 */
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Server;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    public partial class ATCMeetingContainerImpl
    {
        /// <summary>
        /// Add/update entries are processed in array order, and removals are applied after all of
        /// them. With access checks on and both arrays null or empty, it returns a plain single
        /// result without saving. With NoAccessCheck set, the same empty request still goes through
        /// save and scheduling.
        /// </summary>
        public async Task<(ATCMeetingDataResultDto callResult, ATCMeetingDataChangeDto changes)> SetAppointmentsAsync(IATCUserIdentification client, int? calledFromMemberId, ATCMeetingAppointmentDto[] appointmentsAddOrUpdate, ATGuid[] appointmentsRemove, string getChangeCounter, ExecutionMode exeMode)
        {
            try
            {
                this.ThrowValid(throwIfNotExists: false);
                // The read is told not to throw when stored data is absent but to throw on corrupt
                // data. Appointments are excluded from it.
                await ReadFromStorageAsync(
                        includeAppointments: false,
                        storageDataFilter: ATCMeetingStorageDataFilter.Off,
                        throwOnNotExists: false,
                        throwOnDataCorruption: true)
                    .ConfigureAwait(false);

                // The resolved member id replaces the argument, so the access check and the save
                // below both use the same value.
                calledFromMemberId = this.TryGetCalledFromMemberId(client, calledFromMemberId);

                // check access (error -> return error result)
                if (!exeMode.HasFlag(ExecutionMode.NoAccessCheck))
                {
                    // Example: two entries to add and none to remove give only CanSetAppointment.
                    // A null array makes "?.Length > 0" false, the same as an empty one.
                    ATCMeetingCaps caps = ATCMeetingCaps.Empty;
                    if (appointmentsAddOrUpdate?.Length > 0)
                        caps |= ATCMeetingCaps.CanSetAppointment;
                    if (appointmentsRemove?.Length > 0)
                        caps |= ATCMeetingCaps.CanRemoveAppointment;
                    if (caps == ATCMeetingCaps.Empty)
                    {
                        return (ATCMeetingDataResultDto.New.Single(this.Id),
                            ATCMeetingDataChangeDto.Empty());
                    }
                    // Any exception from the check is caught below and becomes an error result, so
                    // nothing is saved.
                    this.AccessCheck(client, calledFromMemberId, caps);
                }

                // Create updated container
                ATCMeetingContainerDto containerCurrent = this.Container.Clone();

                // Update Appointments, containerCurrent
                var appointments = containerCurrent.Appointments == null
                    ? new List<ATCMeetingAppointment>()
                    : containerCurrent.Appointments.ToList();

                if (appointmentsAddOrUpdate != null)
                {
                    // Planned and Ad-Hoc appointments must not share a container. The existing
                    // kind is taken from the first stored appointment only.
                    var containerHasPlannedMeetings = false;
                    var containerHasAdHocMeetings = false;
                    if (appointments?.FirstOrDefault() is not null)
                    {
                        if (appointments.First().Type == ATCMeetingAppointmentType.AdHoc)
                            containerHasAdHocMeetings = true;
                        else
                            containerHasPlannedMeetings = true;
                    }

                    foreach (var appointmentToAddOrUpdate in appointmentsAddOrUpdate)
                    {
                        // Entries without a Type leave both flags as they are, so they never
                        // trigger the mixed-type error.
                        if (appointmentToAddOrUpdate.Type.HasValue)
                        {
                            if (appointmentToAddOrUpdate.Type == ATCMeetingAppointmentType.AdHoc)
                                containerHasAdHocMeetings = true;
                            else
                                containerHasPlannedMeetings = true;
                        }

                        // Both flags only ever turn on, so once a batch or the stored list has
                        // shown both kinds, this throws for the current entry.
                        if (containerHasPlannedMeetings && containerHasAdHocMeetings)
                            throw new ArgumentOutOfRangeException(nameof(appointmentsAddOrUpdate), $"Cannot add/update appointment ('{appointmentToAddOrUpdate}') with type {appointmentToAddOrUpdate.Type}. Containers with Planned and AdHoc Meetings are currently not supported.");

                        //Validate Input: AdHoc Meetings can not have multiple appointments
                        if (appointmentToAddOrUpdate.Type == ATCMeetingAppointmentType.AdHoc)
                        {
                            // An Ad-Hoc request keeps at most one Ad-Hoc appointment, the one with
                            // its own id. Example: with an empty request Id, stored Ad-Hoc
                            // appointments A and B are both dropped before matching.
                            appointments.RemoveAll(a => a.Type == ATCMeetingAppointmentType.AdHoc && a.Id != appointmentToAddOrUpdate.Id);
                        }

                        (ATCMeetingAppointment appointment, int index) currentDbAppointmentEntry;

                        // An empty Id means "match by the calendar date of OriginalStartTime". A
                        // non-empty Id must name an existing appointment.
                        if (appointmentToAddOrUpdate.Id.IsEmptyGuid)
                        {
                            // Update Rule:
                            // - OriginalStartTime of an ATCMeetingAppointment must be unique. (by Date)

                            var currentUnclosedOriginalStartTimeMatches = new List<(ATCMeetingAppointment appointment, int index)>();
                            (ATCMeetingAppointment appointment, int index) currentClosedOriginalStartTimeMatch = (null, -2);
                            // Date matching needs a start time, so an empty-Id request without one
                            // fails.
                            DateTime requestOriginalStartTime = appointmentToAddOrUpdate.OriginalStartTime ?? throw new ArgumentNullException(nameof(ATCMeetingAppointment.OriginalStartTime));

                            // Among matches on the same date, ended appointments overwrite the
                            // single closed slot, so the last ended one in list order is kept.
                            // Appointments not yet ended are all collected.
                            appointments.Select((appointment, index) => (appointment, index)).Where(existingAppointment => existingAppointment.appointment.OriginalStartTime.Date == requestOriginalStartTime.Date)
                                .ForEach(existingAppointment =>
                                {
                                    if (existingAppointment.appointment.IsEnded)
                                    {
                                        currentClosedOriginalStartTimeMatch = existingAppointment;
                                    }
                                    else
                                    {
                                        currentUnclosedOriginalStartTimeMatches.Add(existingAppointment);
                                    }
                                });

                            // Zero open matches: the ended match is reused if there is one, and
                            // (null, -1) means add a new appointment. Exactly one open match is
                            // updated. Two or more make the target ambiguous and throw.
                            currentDbAppointmentEntry = currentUnclosedOriginalStartTimeMatches.Count switch
                            {
                                0 => currentClosedOriginalStartTimeMatch.appointment is null ? (null, -1) : currentClosedOriginalStartTimeMatch,
                                1 => currentUnclosedOriginalStartTimeMatches.First(),
                                _ => throw new NotSupportedException($"Cannot Create or Update appointment for OriginalStartTime '{appointmentToAddOrUpdate.OriginalStartTime.Value}'. Found {currentUnclosedOriginalStartTimeMatches.Count} appointments with the same OriginalStartTime.")
                            };
                        }
                        else
                        {
                            // Searching for appointment via Id for logical protec.
                            currentDbAppointmentEntry = appointments
                                .Select((appointment, index) => (appointment, index))
                                .FirstOrDefault(existingAppointment => existingAppointment.appointment.Id == appointmentToAddOrUpdate.Id);

                            // Unknown ids are rejected rather than added, so a client cannot
                            // create an appointment under an id it chose.
                            if (currentDbAppointmentEntry.appointment is null)
                                throw new NotSupportedException($"Cannot update Appointment. Could not find existing appointment with id '{appointmentToAddOrUpdate.Id}'.");
                        }

                        // A missing requested State counts as Initialized. A requested State must
                        // be reachable from Initialized, or the whole request fails.
                        if (currentDbAppointmentEntry.appointment is null)
                        {
                            // Always add new appointment
                            if (!ATCMeetingAppointmentState.Initialized.TryTransitionTo(appointmentToAddOrUpdate.State ?? ATCMeetingAppointmentState.Initialized, out var newState))
                                throw new InvalidOperationException($"Invalid appointment state: '{appointmentToAddOrUpdate.State}'. Expected Initial State to be Initialized, Activated or Cancelled");


                            // This branch is reached only with an empty request Id, so a fresh id
                            // is generated.
                            ATGuid newAppointmentId = appointmentToAddOrUpdate.Id.IsEmptyGuid ? ATGuid.NewGuid() : appointmentToAddOrUpdate.Id;
                            var appointmentToAdd = appointmentToAddOrUpdate.Clone();
                            appointmentToAdd.Id = newAppointmentId;
                            // A reset marker rebuilds the settings from the container settings for
                            // the new id. Otherwise the appointment's own settings are merged with
                            // the container's.
                            appointmentToAdd.Settings = appointmentToAdd.Settings?.IsReset == true
                                ? ATCMeetingSettings.Reset.MergeTo(newAppointmentId, containerCurrent.Settings) // reset
                                : appointmentToAdd.MergeSettings(containerCurrent); // merge
                            // Ad-Hoc appointments start Activated whatever State was requested.
                            appointmentToAdd.State = appointmentToAdd.Type is ATCMeetingAppointmentType.AdHoc ? ATCMeetingAppointmentState.Activated : newState;
                            //appointmentToAdd.OriginalStartTime - Do not change. Must be initiated by client.

                            this.EnsureOrganizerInOverrideMembers(appointmentToAdd);

                            ATCMeetingAppointment appointmentToAdd2 = appointmentToAdd.ToATCAppointment();
                            // New appointments go to the end of the list.
                            appointments.Add(appointmentToAdd2);

                            this.Log.TRACE(() => $"Appointment Add Operation: ContainerType={containerCurrent.MeetingContainerType.ToStringFast()}, AppointmentType={appointmentToAddOrUpdate.Type.ToStringFast()}");
                        }
                        else
                        {
                            // Update appointment that was not closed
                            // Ignore updated appointment that is already ended/closed
                            if (currentDbAppointmentEntry.appointment.State != ATCMeetingAppointmentState.Closed)
                            {
                                currentDbAppointmentEntry.appointment.State.TryTransitionTo(appointmentToAddOrUpdate.State.GetValueOrDefault(), out var newState);
                                // The stored id and OriginalStartTime are kept, so an update
                                // cannot move an appointment to another date and break the
                                // date-uniqueness rule.
                                var id = currentDbAppointmentEntry.appointment.Id;
                                var appointmentToUpdate = appointmentToAddOrUpdate.Clone();
                                appointmentToUpdate.Id = id;
                                appointmentToUpdate.OriginalStartTime = currentDbAppointmentEntry.appointment.OriginalStartTime;
                                appointmentToUpdate.Settings = appointmentToUpdate.Settings?.IsReset == true
                                    ? ATCMeetingSettings.Reset.MergeTo(id, containerCurrent.Settings) // reset
                                    : appointmentToUpdate.MergeSettings(containerCurrent); // merge
                                appointmentToUpdate.State = newState;

                                // The update is applied to a DTO copy of the stored appointment.
                                // The list changes only when Update reports a change.
                                var appointment = ATCMeetingAppointmentDto.FromAtcMeetingAppointment(currentDbAppointmentEntry.appointment);

                                if (appointment.Update(appointmentToUpdate, out ATCMeetingAppointmentDto appointmentAuditEntry))
                                {
                                    this.EnsureOrganizerInOverrideMembers(appointment);

                                    // The index is still valid here because the list has not
                                    // changed since it was computed in this iteration. The updated
                                    // entry is re-added at the end of the list.
                                    appointments.RemoveAt(currentDbAppointmentEntry.index);

                                    ATCMeetingAppointment appointmentToUpdate2 = appointment.ToATCAppointment();
                                    appointments.Add(appointmentToUpdate2);

                                    this.Log.TRACE(() => $"Appointment Update Operation: ContainerType={containerCurrent.MeetingContainerType.ToStringFast()}, AppointmentType={appointmentToAddOrUpdate.Type.ToStringFast()}");
                                }
                            }
                        }
                    }
                }

                if (appointmentsRemove != null)
                {
                    // Removal runs after add/update, so an id both updated and removed in one
                    // request ends up removed. Ids that are not found are ignored.
                    appointments.RemoveAll(appointmentInCurrentContainer => appointmentsRemove.Contains(appointmentInCurrentContainer.Id));
                }

                // validate input
                if (appointments.Count(a => !a.IsEnded) > 1)
                    if (appointments.Exists(a => a.Type == ATCMeetingAppointmentType.AdHoc))
                        throw new NotSupportedException("Container that have multiple appointments and contain one or more Ad-Hoc appointments are unsupported.");


                // Settings are validated on the final list, so an invalid combination aborts the
                // request before anything is saved.
                appointments.ThrowValidSettings();
                // Only the cloned container receives the new list. It is persisted through
                // SetMeetingDataAsync, which runs without queueing or a second access check.
                containerCurrent.Appointments = appointments.ToCollection();

                // save to storage
                var (callResult, changes) =
                    await this.SetMeetingDataAsync(client,
                            containerCurrent,
                            calledFromMemberId,
                            null,
                            getChangeCounter,
                            ExecutionMode.NoQueueNoAccessCheck | exeMode)
                        .ConfigureAwait(false);

                // schedule but without container check
                await this.ScheduleContainerAsync(false, ExecutionMode.NoQueueNoAccessCheck).ConfigureAwait(false);

                // The save's result and change set are returned only after scheduling has also
                // completed.
                return (callResult, changes);
            }
            catch (ATSecurityException ex)
            {
                this.Log.ERROR(ex);
                // Security failures, including those from AccessCheck, become an access-denied
                // result instead of an exception.
                return (ATCMeetingDataResultDto.New.Single(this.Id, ATCMeetingDataResult.AccessDeniedException(ex)),
                    ATCMeetingDataChangeDto.Empty());
            }
            catch (Exception ex)
            {
                this.Log.ERROR(ex);
                // Every other failure, such as the ArgumentOutOfRange and NotSupported checks
                // above, becomes a failed result with no changes reported.
                return (ATCMeetingDataResultDto.New.Single(this.Id, ATCMeetingDataResult.FailedException(ex)),
                    ATCMeetingDataChangeDto.Empty());
            }
        }
    }
}
