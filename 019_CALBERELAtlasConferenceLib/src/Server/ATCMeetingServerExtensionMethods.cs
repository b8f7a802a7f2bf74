using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ConferenceLib.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    /// <summary>
    /// ATC Meeting Server extension methods
    /// </summary>
    internal static partial class ATCMeetingServerExtensionMethods
    {
        #region --------- Data validation ---------------------------

        /// <summary>
        /// Validates meeting container data for new meeting creation.
        /// </summary>
        /// <param name="meetingContainer">Meeting container to validate</param>
        /// <param name="id">ID of new meeting</param>
        /// <exception cref="T:System.ArgumentNullException">Meeting container is <c>null</c></exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">Meeting container id is not as <paramref name="id" /></exception>
        public static void ThrowValidCreate(this ATCMeetingContainerDto meetingContainer, ATGuid id)
        {
            if (meetingContainer == null)
            {
                throw new ArgumentNullException(nameof(meetingContainer));
            }

            // The container must carry the id it is created under. A mismatch throws before any
            // deeper checks run.
            if (meetingContainer.Id != id)
            {
                throw new ArgumentOutOfRangeException(nameof(meetingContainer));
            }

            meetingContainer.ThrowValidSettingsId();
            meetingContainer.ValidateInitialMedia(out _);

            ATCMeetingAppointmentCollection appointments = meetingContainer.Appointments;
            // Create requests need empty appointment ids, while an update also accepts
            // appointments that carry ids.
            appointments?.ThrowValidCreateRequests();
        }

        /// <summary>
        /// Validates meeting container data for meeting update.
        /// </summary>
        /// <param name="meetingContainer">Meeting container to validate</param>
        /// <param name="id">ID of meeting to update</param>
        /// <exception cref="T:System.ArgumentNullException">Meeting container is <c>null</c></exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">Meeting container id is not as <paramref name="id" /></exception>
        public static void ThrowValidUpdate(this ATCMeetingContainerDto meetingContainer, ATGuid id)
        {
            if (meetingContainer == null)
            {
                throw new ArgumentNullException(nameof(meetingContainer));
            }

            if (meetingContainer.Id != id)
            {
                throw new ArgumentOutOfRangeException(nameof(meetingContainer));
            }

            meetingContainer.ThrowValidSettingsId();
            meetingContainer.ValidateInitialMedia(out _);

            ATCMeetingAppointmentCollection appointments = meetingContainer.Appointments;
            appointments?.ThrowValidCreateOrUpdateRequests();
        }

        #endregion

        #region --------- State Management API ---------------------------

        // @startuml
        // title Overall appointment states state diagram
        //[*] --> Initialized
        //state Initialized
        //state Activated
        //state Cancelled
        //Initialized --> Activated: StartRecord
        //Initialized --> Cancelled: Cancel
        //Cancelled --> Activated: Reset
        //Cancelled --> Initialized: Reset
        //Activated --> Initialized: Deactivate\nInitialize
        //Activated --> Cancelled: Cancel
        //Activated --> Started: Create meeting
        //Started --> Closed: Close meeting
        //state Started
        //state Closed
        //Initialized --> [*]
        //@enduml

        /// <summary>
        /// Tries to transition from current state to new state.
        /// </summary>
        /// <param name="currentState">Current state</param>
        /// <param name="newState">New state to transition to</param>
        /// <param name="transitionedState">Transitioned state. If transition returns <c>false</c>, the current state is kept.</param>
        /// <returns><c>true</c> if transition was successful, <c>false</c> otherwise</returns>
        public static bool TryTransitionTo(this ATCMeetingAppointmentState currentState, ATCMeetingAppointmentState newState,
            out ATCMeetingAppointmentState transitionedState)
        {
            // The allowed transitions follow the state diagram above. A transition to the same
            // state, any transition out of Closed, and any transition to Unknown fail.
            switch (currentState)
            {
                case ATCMeetingAppointmentState.Initialized:
                    switch (newState)
                    {
                        case ATCMeetingAppointmentState.Activated:
                        case ATCMeetingAppointmentState.Cancelled:
                            transitionedState = newState;
                            return true;
                    }

                    break;
                case ATCMeetingAppointmentState.Activated:
                    switch (newState)
                    {
                        case ATCMeetingAppointmentState.Initialized:
                        case ATCMeetingAppointmentState.Cancelled:
                        case ATCMeetingAppointmentState.Started:
                            transitionedState = newState;
                            return true;
                    }

                    break;
                case ATCMeetingAppointmentState.Cancelled:
                    switch (newState)
                    {
                        case ATCMeetingAppointmentState.Activated:
                        case ATCMeetingAppointmentState.Initialized:
                            transitionedState = newState;
                            return true;
                    }

                    break;
                case ATCMeetingAppointmentState.Started:
                    switch (newState)
                    {
                        case ATCMeetingAppointmentState.Closed:
                            transitionedState = newState;
                            return true;
                    }

                    break;
                case ATCMeetingAppointmentState.Unknown:
                    switch (newState)
                    {
                        case ATCMeetingAppointmentState.Initialized:
                        case ATCMeetingAppointmentState.Cancelled:
                        case ATCMeetingAppointmentState.Activated:
                            transitionedState = newState;
                            return true;
                    }

                    // Unknown to Unknown is not refused. It is turned into Initialized, so a state
                    // that was never set can always be started.
                    if (newState == ATCMeetingAppointmentState.Unknown)
                    {
                        // if current state is Unknown, we can always set it to Initialized
                        transitionedState = ATCMeetingAppointmentState.Initialized;
                        return true;
                    }

                    break;
            }

            // On failure the caller receives the unchanged current state.
            transitionedState = currentState;
            return false;
        }

        #endregion

        #region --------- Data helpers ---------------------------

        /// <summary>
        /// Finds media start time for the <paramref name="appointment" />
        /// </summary>
        /// <param name="appointment">Appointment</param>
        /// <param name="container">Meeting container to be used for start time of <paramref name="appointment" />.</param>
        /// <returns>Start time of media for appointment</returns>
        public static DateTime FindMediaStartTime(this ATCMeetingAppointment appointment,
            ATCMeetingContainerDto container)
        {
            var mediaAvailabilityBefore = appointment.FindMediaAvailabilityBefore(container);
            // Media becomes available earlier by the availability span. For example, a start of
            // 10:00 and a span of 15 minutes give 09:45. With no span found anywhere, the
            // appointment start is used as is.
            return (mediaAvailabilityBefore == null) ? appointment.StartTime : appointment.StartTime - mediaAvailabilityBefore.Value;
        }

        #endregion

        #region --------- Data validation ---------------------------

        /// <summary>
        /// Validates the appointment dtos that can be used to create and update appointments.
        /// Expected e.g. for the '<see cref="IATCMeetingService.UpdateMeetingRoom" />' operation.
        /// </summary>
        /// <param name="appointments">Appointments to validate.</param>
        /// <exception cref="ArgumentNullException">If appointment list is null.</exception>
        /// <exception cref="InvalidOperationException">If validation fails.</exception>
        public static void ThrowValidCreateOrUpdateRequests(this IEnumerable<ATCMeetingAppointment> appointments)
        {
            if (appointments == null)
            {
                throw new ArgumentNullException(nameof(appointments));
            }

            foreach (ATCMeetingAppointment appointment in appointments)
            {
                appointment.ThrowValidSettingsId();
                // Each appointment is converted into a full request DTO, so the same DTO rules
                // apply as for client requests.
                appointment.AsFullUpdateRequest().Build().ThrowValidCreateOrUpdateRequest();
            }
        }

        /// <summary>
        /// Validates the appointment dtos that can be used to create appointments.
        /// </summary>
        /// <param name="appointments">Appointments to validate.</param>
        /// <exception cref="ArgumentNullException">If appointment list is null.</exception>
        /// <exception cref="InvalidOperationException">If validation fails.</exception>
        public static void ThrowValidCreateRequests(this IEnumerable<ATCMeetingAppointment> appointments)
        {
            if (appointments == null)
            {
                throw new ArgumentNullException(nameof(appointments));
            }

            foreach (ATCMeetingAppointment appointment in appointments)
            {
                appointment.ThrowValidSettingsId();
                appointment.AsFullUpdateRequest().Build().ThrowValidCreateRequest();
            }
        }

        /// <summary>
        /// Validates the appointment dtos that can be used to create and update appointments.
        /// Expected e.g. for the '<see cref="IATCMeetingService.UpdateMeetingRoom" />' operation.
        /// </summary>
        /// <param name="appointments">Appointments to validate.</param>
        /// <exception cref="ArgumentNullException">If appointment list is null.</exception>
        /// <exception cref="InvalidOperationException">If validation fails.</exception>
        public static void ThrowValidCreateOrUpdateRequests(this IEnumerable<ATCMeetingAppointmentDto> appointments)
        {
            if (appointments == null)
            {
                throw new ArgumentNullException(nameof(appointments));
            }

            foreach (var appointment in appointments)
            {
                appointment.ThrowValidSettingsId();
                appointment.ThrowValidCreateOrUpdateRequest();
            }
        }

        /// <summary>
        /// Validates an appointment that can be used to create and update appointments.
        /// Expected e.g. for the '<see cref="IATCMeetingService.UpdateMeetingRoom" />' operation.
        /// </summary>
        /// <param name="appointment">Appointment to validate.</param>
        /// <exception cref="ArgumentNullException">If appointment is null.</exception>
        /// <exception cref="InvalidOperationException">If validation fails.</exception>
        public static void ThrowValidCreateOrUpdateRequest(this ATCMeetingAppointmentDto appointment)
        {
            if (appointment == null)
            {
                throw new ArgumentNullException(nameof(appointment));
            }

            appointment.IsValidCreateOrUpdateRequest(true);
        }

        /// <summary>
        /// Validates an appointment that can be used to create appointments.
        /// </summary>
        /// <param name="appointment">Appointment to validate.</param>
        /// <exception cref="ArgumentNullException">If appointment is null.</exception>
        /// <exception cref="InvalidOperationException">If validation fails.</exception>
        public static void ThrowValidCreateRequest(this ATCMeetingAppointmentDto appointment)
        {
            if (appointment == null)
            {
                throw new ArgumentNullException(nameof(appointment));
            }

            appointment.IsValidCreateRequest(true);
        }

        public static ATOperationResult IsValidCreateOrUpdateRequest(this ATCMeetingAppointmentDto appointment, bool throws = false)
        {
            if (appointment == null)
            {
                if (throws)
                {
                    throw new ArgumentNullException(nameof(appointment));
                }

                return ATOperationResult.CreateFailed("No appointment provided.");
            }

            // The update rules are tried first, then the create rules. Either one passing is
            // enough. The merged messages of both are returned only when both fail, so a caller
            // sees why neither form fits.
            ATOperationResult updateResult = appointment.IsValidUpdateRequest(false);
            if (updateResult.Success)
            {
                return updateResult;
            }

            var createResult = appointment.IsValidCreateRequest(false);
            if (createResult.Success)
            {
                return createResult;
            }

            // Reached only when both checks failed, so the merged result always holds failure
            // messages.
            ATOperationResult result = ATOperationResult.Merge(updateResult, createResult);
            if (throws && result.Failed)
            {
                throw new InvalidOperationException(result.GetConcatenatedMessages());
            }

            return result;
        }

        public static ATOperationResult IsValidUpdateRequest(this ATCMeetingAppointmentDto appointment, bool throws = false)
        {
            if (appointment == null)
            {

                if (throws)
                {
                    throw new ArgumentNullException(nameof(appointment));
                }

                return ATOperationResult.CreateFailed("No appointment provided.");
            }

            ATOperationResult result = new ATOperationResult();
            // An update must name its target, by Id or by OriginalStartTime. Only one of them is
            // needed.
            if (appointment.Id.IsEmptyGuid && appointment.OriginalStartTime == null)
            {
                result.AddMessage(
                    $"Invalid appointment update request. Neither {appointment.Id} nor {appointment.OriginalStartTime} is provided. ");
            }

            if (!HasValidTimes(appointment))
            {
                result.AddMessage(
                    $"Invalid appointment update request. Invalid {nameof(appointment.StartTime)}({appointment.StartTime}) or {nameof(appointment.EndTime)}({appointment.EndTime}) or {nameof(appointment.OriginalStartTime)}({appointment.OriginalStartTime}) . ");
            }

            result.Success = result.Messages.Count == 0;
            if (throws && result.Failed)
            {
                throw new InvalidOperationException(result.GetConcatenatedMessages());
            }

            return result;
        }

        public static ATOperationResult IsValidCreateRequest(this ATCMeetingAppointmentDto appointment, bool throws = false)
        {
            if (appointment == null)
            {

                if (throws)
                {
                    throw new ArgumentNullException(nameof(appointment));
                }

                return ATOperationResult.CreateFailed("No appointment provided.");
            }

            ATOperationResult result = new ATOperationResult();
            // A create request must not carry an id. Ids are assigned by the server.
            if (!appointment.Id.IsEmptyGuid)
            {
                result.AddMessage("Invalid appointment create request. Id is not empty. ");
            }

            if (appointment.StartTime == null)
            {
                result.AddMessage("Invalid appointment create request. StartTime is not set. ");
            }

            if (appointment.OriginalStartTime == null)
            {
                result.AddMessage("Invalid appointment create request. OriginalStartTime is not set. ");
            }

            if (!HasValidTimes(appointment))
            {
                result.AddMessage(
                    $"Invalid appointment create request. Invalid {nameof(appointment.StartTime)}({appointment.StartTime}) or {nameof(appointment.EndTime)}({appointment.EndTime}) or {nameof(appointment.OriginalStartTime)}({appointment.OriginalStartTime}) . ");
            }

            result.Success = result.Messages.Count == 0;
            if (throws && result.Failed)
            {
                throw new InvalidOperationException(result.GetConcatenatedMessages());
            }

            return result;
        }

        public static bool HasValidTimes(this ATCMeetingAppointmentDto appointment)
        {
            DateTime? endTime = appointment.EndTime.GetOptionalValueOrDefault();
            // MinValue and MaxValue are treated as unset placeholders and rejected. EndTime is
            // optional but follows the same rule when it is present.
            if (appointment.StartTime != DateTime.MinValue && appointment.StartTime != DateTime.MaxValue
                                                           && appointment.OriginalStartTime != DateTime.MinValue && appointment.OriginalStartTime != DateTime.MaxValue)
            {
                if (endTime.HasValue)
                {
                    return endTime.Value != DateTime.MinValue && endTime.Value != DateTime.MaxValue;
                }

                return true;
            }

            return false;
        }

        public static void ValidateCaps(this ATCMeetingMemberDto member, bool forceDefault = false, bool addDefault = false, ATCMeetingSettings settings = null)
        {
            if (member == null)
            {
                return;
            }

            // With forceDefault or no caps, the role defaults are set. Otherwise addDefault adds
            // the role defaults by OR, and without it the caps are cut down by AND to the role
            // maximum.
            if (forceDefault || member.Caps == null) // no caps set => set default caps
            {
                // A member with no role uses the default value of the role type for its caps.
                member.Caps = member.Role.GetOptionalValueOrDefault().DefaultCaps(settings);
            }
            else
            {

                if (addDefault)
                {
                    member.Caps = (member.Caps.GetOptionalValueOrDefault() |
                                   member.Role.GetOptionalValueOrDefault().DefaultCaps(settings));
                }
                else
                {
                    member.Caps = (member.Caps.GetOptionalValueOrDefault() &
                                   member.Role.GetOptionalValueOrDefault().MaxCaps());
                }
            }
        }

        public static void ValidateOrigin(this ATCMeetingMemberDto member, ATCMeetingMemberOrigin defaultOrigin,
            bool forceDefault = false)
        {
            if (member == null)
            {
                return;
            }

            if (member.Origin.IsUnset() || forceDefault) // no origin is set => set default origin
            {
                member.Origin = defaultOrigin;
            }
        }

        /// <summary>
        /// Finds media that is not valid for given member.
        /// </summary>
        /// <param name="member">Member to validate.</param>
        /// <param name="media">Set of media types to validate.</param>
        /// <returns>The media types which are invalid for given meeting member.</returns>
        public static ATCMeetingMediaType HasMissingMedia(this ATCMeetingMemberDto member, ATCMeetingMediaType media)
        {
            if (member == null)
            {
                return ATCMeetingMediaType.Empty;
            }

            ATCMeetingMediaType missingMedia = ATCMeetingMediaType.Empty;
            foreach (ATCMeetingMediaType type in media.ToEnumerable())
            {
                switch (type)
                {
                    case ATCMeetingMediaType.Audio:
                    case ATCMeetingMediaType.Video:
                        // Audio and video share one media id. Either type counts as present when
                        // that id is set, even if it is an empty ATGuid.
                        if (member.MediaIdAudioVideo != null)
                        {
                            continue;
                        }
                        break;
                    case ATCMeetingMediaType.Chat:
                        // Chat needs a valid, non-empty uri, not just a non-null value.
                        if (ATUri.IsUriValidAndNotEmpty(member.MediaIdChat, default(ATUri.UriKind), true))
                        {
                            continue;
                        }
                        break;
                    case ATCMeetingMediaType.ScreenSharing:
                        // Screen sharing counts as present only with at least one endpoint string,
                        // whatever the uri.
                        if (member.MediaIdScreenSharing is { Item2.Length: > 0 })
                        {
                            continue;
                        }
                        break;
                }

                // Reached for a type whose id is missing, and for any type not listed in the
                // switch. Such types are always reported as missing.
                missingMedia |= type;
            }

            return missingMedia;
        }

        public static ATCMeetingAudioMuteMemberState ToModeratorAudioMute(this bool? _lock)
        {
            // Null means no moderator mute, false means muted, and true means muted and locked.
            if (_lock == null)
            {
                return ATCMeetingAudioMuteMemberState.Unmuted;
            }

            if (!_lock.Value)
            {
                return ATCMeetingAudioMuteMemberState.MutedByModerator;
            }
            else
            {
                return ATCMeetingAudioMuteMemberState.MutedAndLockedByModerator;
            }
        }

        public static bool ValidateModeratorAudioMute(this ATCMeetingAudioMuteMemberState state)
        {
            switch (state)
            {
                case ATCMeetingAudioMuteMemberState.Unmuted:
                case ATCMeetingAudioMuteMemberState.MutedByModerator:
                case ATCMeetingAudioMuteMemberState.MutedAndLockedByModerator:
                    return true;
            }

            return false;
        }


        public static bool ValidateModeratorAudioMute(this ATCMeetingMemberDto member, bool throws = false)
        {
            if (member == null)
            {
                if (throws)
                {
                    throw new ArgumentNullException(nameof(member));
                }
                return false;
            }

            // A valid moderator mute carries no isMuted value (Item1 null) and one of the three
            // moderator-settable states.
            if (member.AudioMuteState != null && member.AudioMuteState.Value.Item1 == null &&
                member.AudioMuteState.Value.Item2.ValidateModeratorAudioMute())
            {
                return true;
            }

            if (throws)
            {
                throw new ArgumentOutOfRangeException(nameof(member),
                    $"Member {member.Id} has invalid {nameof(member.AudioMuteState)} {member.AudioMuteState}");
            }

            return false;
        }

        public static bool ValidateModeratorAudioMuteRole(this ATCMeetingMemberRole role, bool? muteLock)
        {
            switch (role)
            {
                case ATCMeetingMemberRole.None:
                case ATCMeetingMemberRole.External:
                case ATCMeetingMemberRole.Internal:
                    return true;
                case ATCMeetingMemberRole.Moderator:
                    // A moderator may be muted but not locked. A null lock counts as not locked.
                    return muteLock != true;
            }

            // Roles not listed, including Organizer, are rejected.
            return false;
        }

        public static bool AudioMuteRoleEquals(this ATCMeetingMemberRole? memberRole, ATCMeetingMemberRole role)
        {
            if (memberRole == null)
            {
                return false;
            }

            // Organizer also matches a request for Moderator, so moderator mute settings reach
            // organizers as well.
            return memberRole.Value == role ||
                   (memberRole.Value == ATCMeetingMemberRole.Organizer && role == ATCMeetingMemberRole.Moderator);
        }

        /// <summary>
        /// Tries to resolve an ATCMeetingMemberDto object for adding. Fills all the missing members to a valid value.
        /// </summary>
        /// <param name="member">The member</param>
        /// <param name="meetingServices">The services</param>
        /// <returns>The results of the operation.</returns>
        public static ATOperationResult TryResolveMemberToAdd(this ATCMeetingMemberDto member, IATCMeetingServices meetingServices)
        {
            if (member == null)
            {
                return ATOperationResult.CreateFailed("No member provided.");
            }

            // Members added without an id get a new one before they are resolved, so later steps
            // always see a non-empty id.
            if (member.Id.IsEmptyGuid)
            {
                member.Id = ATGuid.NewGuid();
            }

            return member.TryResolveMember(meetingServices);
        }

        /// <summary>
        /// Completes a member for adding: a member that brings its user data (display name or
        /// contact information) is taken as it is, one without is completed from its role.
        /// </summary>
        /// <param name="member">The member</param>
        /// <param name="meetingServices">The services</param>
        /// <returns>The results of the operation.</returns>
        public static ATOperationResult TryResolveMember(this ATCMeetingMemberDto member, IATCMeetingServices meetingServices)
        {
            if (member.DisplayName.IsSet() || member.ContactInfo.IsSet())
            {
                return ATOperationResult.CreateSucceeded();
            }

            return member.TryUpdateValidMemberWithoutMemberUserData();
        }

        private static ATOperationResult TryUpdateValidMemberWithoutMemberUserData(this ATCMeetingMemberDto member)
        {
            if (member.Role == null)
            {
                member.Role = ATCMeetingMemberRole.None;
            }

            // Role is set just above, so reading its value does not fail on null.
            ATCMeetingMemberRole role = member.Role.Value.Value;
            if (role == ATCMeetingMemberRole.None)
            {
                ATUri userId = member.UserId.HasValue ? (ATUri)member.UserId.Value : null;
                // A member with no role keeps its user id only when it is a valid e-mail uri.
                // Otherwise the id is cleared, and the result is still success.
                if (ATUri.IsUriValidAndNotEmpty(userId, true, ATUri.UriKind.Mailto))
                {
                    return ATOperationResult.CreateSucceeded();
                }

                member.UserId = ATUri.Empty;
                return ATOperationResult.CreateSucceeded();
            }

            // Members with any other role cannot be completed without user data.
            return ATOperationResult.CreateFailed(
                $"Could not update member {member.UserId} with role {role} since no update data was provided.");
        }
        #endregion

        /// <summary>
        /// Adds a new component to the accessible times of the appointment.
        /// </summary>
        /// <param name="accessibleTimes">The accessible times of the appointment.</param>
        /// <param name="to">The time to that for the accessibility of media.</param>
        /// <returns>The new accessible times for the appointment.</returns>
        public static (DateTime? from, DateTime? to)[] AddAccessibleTo(
            this (DateTime? from, DateTime? to)[] accessibleTimes, DateTime to)
        {
            // Null or empty input gives a single range with no start.
            if (accessibleTimes == null || accessibleTimes.Length == 0)
            {
                return new (DateTime? from, DateTime? to)[] { new(null, to) };
            }

            List<(DateTime? from, DateTime? to)> times = accessibleTimes.ToList();
            DateTime? from = null;
            // find start of last accessible time
            foreach ((DateTime? from, DateTime? to) time in times)
            {
                // Picks the latest non-null start among all ranges, whatever their order in the
                // array. Ranges with a null start are ignored here.
                if (time.from != null && (from == null || from < time.from))
                {
                    from = time.from;
                }
            }

            // No range has a start, so the result is a single open-start range ending at the given
            // time. The ranges passed in are discarded.
            if (from == null)
            {
                return new (DateTime? from, DateTime? to)[] { new(null, to) };
            }

            // The end is clamped so the last range never ends before it starts. For example, last
            // from 10:00 and to 09:30 give the range (10:00, 10:00).
            if (to < from)
            {
                to = from.Value;
            }

            // Any existing range with the same start is replaced, not added again, so repeated
            // calls keep one entry for the latest start.
            times.RemoveAll(x => x.from == from.Value);
            times.Add((from, to));
            return times.ToArray();
        }

        /// <summary>
        /// Adds a new component to the accessible times of the appointment.
        /// </summary>
        /// <param name="accessibleTimes">The accessible times of the appointment.</param>
        /// <param name="from">The time to that for the accessibility of media.</param>
        /// <returns>The new accessible times for the appointment.</returns>
        public static (DateTime? from, DateTime? to)[] AddAccessibleFrom(
            this (DateTime? from, DateTime? to)[] accessibleTimes, DateTime from)
        {
            // Null or empty input gives a single range with no end.
            if (accessibleTimes == null || accessibleTimes.Length == 0)
            {
                return new (DateTime? from, DateTime? to)[] { new(from, null) };
            }

            List<(DateTime? from, DateTime? to)> times = accessibleTimes.ToList();

            // remove all times that from is greater than given from
            times.RemoveAll(x => x.from >= from);

            // add new time with given from
            times.Add((from, null));
            return times.ToArray();
        }
        #region --------- Settings helpers ---------------------------

        /// <summary>
        /// Tries to create an array of audio mute settings for moderator users like "organizer" from the given <paramref name="settings"/>.
        /// </summary>
        /// <param name="settings">Settings where to get the audio mute properties from</param>
        /// <returns>An array of roles and lock state for the given <paramref name="settings"/>.<br/>
        /// Should be used to create room moderator audio mute state.</returns>
        public static (ATCMeetingMemberRole role, bool locked)[] TryCreateModeratorAudioMuteOnJoin(this ATCMeetingSettings settings)
        {
            if (settings == null)
            {
                return null;
            }

            var res = new Lazy<List<(ATCMeetingMemberRole role, bool locked)>>();

            foreach (var role in AudioMuteHandler.AudioMuteRoles)
            {
                // Mute-and-lock wins over plain mute when both are set for a role, because the
                // else-if checks plain mute only when lock is not set.
                if (settings.GetProperty(role, ATCMeetingSettingsProperty.AudioMuteAndLockOnJoin) == true)
                {
                    res.Value.Add((role, true));
                }
                else if (settings.GetProperty(role, ATCMeetingSettingsProperty.AudioMuteOnJoin) == true)
                {
                    res.Value.Add((role, false));
                }
            }

            // Returns null, not an empty array, when no role has a mute-on-join setting. The Lazy
            // list is created only on the first Add, so IsValueCreated tells whether any role
            // matched.
            return res.IsValueCreated ? res.Value.ToArray() : null;
        }

        /// <summary>
        /// Updates the members role and maxCaps values according to the given <paramref name="settings"/> and corresponding <paramref name="memberRole"/>.
        /// </summary>
        /// <param name="settings">Settings where to apply caps</param>
        /// <param name="roomMember">The member of the room which caps should be updated.</param>
        /// <param name="memberRole">The member role that should be applied. Used to get the corresponding member caps from the <paramref name="settings"/>.</param>
        /// <param name="meetingMember">The meeting member caps. Used to get the caps that could be used to update room member instead of settings caps.</param>
        /// <returns><c>True</c> if the caps were changed. <c>False</c> otherwise.</returns>
        public static bool TryUpdateMemberCaps(this ATCMeetingSettings settings, ATCMeetingMemberDto roomMember, ATCMeetingMemberRole memberRole, ATCMeetingMemberDto meetingMember = null)
        {
            if (roomMember == null)
            {
                return false;
            }

            // Room caps that are unset are first taken from the meeting member. This is only so
            // that oldCaps reflects the caps the member had before.
            if (roomMember.Caps.IsNullOrUnset() && meetingMember != null)
            {
                roomMember.Caps = meetingMember.Caps;
            }

            ATCMeetingCaps oldCaps = roomMember.Caps.GetOptionalValueOrDefault();

            // The role defaults always replace the caps. The result reports whether this differs
            // from the earlier caps, so a caller can skip notifying when nothing changed.
            roomMember.Caps = memberRole.DefaultCaps(settings);
            return oldCaps != roomMember.Caps.GetOptionalValueOrDefault();
        }

        /// <summary>
        /// Applies moderator upgrade to the room <paramref name="roomMember"/> if it is eligible according to the given <paramref name="settings"/> and corresponding <paramref name="memberRole"/>.
        /// </summary>
        /// <param name="settings">The settings to be used</param>
        /// <param name="roomMember">Room member to apply moderator upgrade</param>
        /// <param name="memberRole">The role to apply</param>
        /// <returns><c>True</c> if role was upgraded to moderator. <c>False</c> - otherwise</returns>
        public static bool TryApplyModeratorUpgrade(this ATCMeetingSettings settings, ATCMeetingMemberDto roomMember,
            ATCMeetingMemberRole memberRole)
        {
            // Only members with the Internal role whose id is in ModeratorUpgradeMembers are
            // promoted. Other roles, or a missing list, leave the member unchanged.
            if (roomMember == null || memberRole != ATCMeetingMemberRole.Internal ||
                settings.ModeratorUpgradeMembers == null ||
                settings.ModeratorUpgradeMembers.All(moderatorUpgradeMemberId =>
                    roomMember.Id != moderatorUpgradeMemberId))
            {
                return false;
            }

            roomMember.Role = ATCMeetingMemberRole.Moderator;
            return true;
        }

        /// <summary>
        /// Validates settings.
        /// </summary>
        /// <param name="settings">Settings to validate.</param>
        /// <exception cref="InvalidOperationException">If validation fails.</exception>
        public static void ThrowValid(this ATCMeetingSettings settings)
        {
            settings.IsValid(true);
        }

        /// <summary>
        /// Validates settings.
        /// </summary>
        /// <param name="settings">Settings to validate.</param>
        /// <param name="throws">Throw exceptions or dont</param>
        /// <returns>Validation succeeded or failed.</returns>
        public static bool IsValid(this ATCMeetingSettings settings, bool throws = false)
        {
            // Null settings are valid here, since a container or appointment may have none. The
            // checks run in order and stop at the first failure.
            return settings == null || (settings.IsValidProperties(throws)
                                        && settings.IsValidMedia(throws: throws)
                                        && settings.IsValidLanguage(throws)
                                        && settings.IsValidSetAvailability(throws)
                                        && settings.IsValidTemplateName(throws)
                                        && settings.IsValidModeratorUpgradeMembers(throws));
        }

        /// <summary>
        /// Validates settings to be used as default settings.
        /// </summary>
        /// <param name="settings">Settings to validate.</param>
        /// <param name="throws">Throw exceptions or dont</param>
        /// <returns>Validation succeeded or failed.</returns>
        public static bool IsValidDefault(this ATCMeetingSettings settings, bool throws = false)
        {
            // Default settings must exist, and their initial media is required through force.
            return settings != null && (settings.IsValidProperties(throws)
                                        && settings.IsValidMedia(force: true, throws: throws)
                                        && settings.IsValidLanguage(throws)
                                        && settings.IsValidSetAvailability(throws)
                                        && settings.IsValidTemplateName(throws)
                                        && settings.IsValidModeratorUpgradeMembers(throws));
        }

        /// <summary>
        /// Validates availability settings.
        /// </summary>
        /// <param name="settings">Settings to validate.</param>
        /// <param name="throws">Throw exceptions or dont</param>
        /// <returns>Validation succeeded or failed.</returns>
        public static bool IsValidSetAvailability(this ATCMeetingSettings settings, bool throws = false)
        {
            if (settings == null)
            {
                return true;
            }

            if (settings.MediaAvailabilityBefore == null)
            {
                if (throws)
                {
                    throw new ArgumentNullException(nameof(ATCMeetingSettings.MediaAvailabilityBefore),
                        $"{nameof(ATCMeetingSettings.MediaAvailabilityBefore)} not set.");
                }

                return false;
            }

            if (settings.MediaAvailabilityBeforeEnd == null)
            {
                if (throws)
                {
                    throw new ArgumentNullException(nameof(ATCMeetingSettings.MediaAvailabilityBeforeEnd),
                        $"{nameof(ATCMeetingSettings.MediaAvailabilityBeforeEnd)} not set.");
                }

                return false;
            }

            // Reached only when both spans are set, so both the null and the sign rules hold on
            // success.
            return settings.IsNonNegativeAvailability(throws);
        }

        /// <summary>
        /// Validates availability settings to be non-negative.
        /// </summary>
        /// <param name="settings">Settings to validate.</param>
        /// <param name="throws">Throw exceptions or dont</param>
        /// <returns>Validation succeeded or failed.</returns>
        public static bool IsNonNegativeAvailability(this ATCMeetingSettings settings, bool throws = false)
        {
            if (settings == null)
            {
                return true;
            }

            // A null span compares as false here, so this check alone does not reject missing
            // spans. IsValidSetAvailability checks for null first.
            if (settings.MediaAvailabilityBefore < TimeSpan.Zero)
            {
                if (throws)
                {
                    throw new ArgumentOutOfRangeException(nameof(ATCMeetingSettings.MediaAvailabilityBefore),
                        $"{nameof(ATCMeetingSettings.MediaAvailabilityBefore)} must not be negative: {settings.MediaAvailabilityBefore}.");
                }

                return false;
            }

            if (settings.MediaAvailabilityBeforeEnd < TimeSpan.Zero)
            {
                if (throws)
                {
                    throw new ArgumentOutOfRangeException(nameof(ATCMeetingSettings.MediaAvailabilityBeforeEnd),
                        $"{nameof(ATCMeetingSettings.MediaAvailabilityBeforeEnd)} must not be negative: {settings.MediaAvailabilityBeforeEnd}.");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates language settings.
        /// </summary>
        /// <param name="settings">Settings to validate.</param>
        /// <param name="throws">Throw exceptions or dont</param>
        /// <returns>Validation succeeded or failed.</returns>
        public static bool IsValidLanguage(this ATCMeetingSettings settings, bool throws = false)
        {
            if (settings == null)
            {
                return true;
            }

            // A language without a two-letter ISO name is treated as not set.
            if (string.IsNullOrEmpty(settings?.Language?.TwoLetterISOLanguageName))
            {
                if (throws)
                {
                    throw new ArgumentNullException(nameof(settings), $"{nameof(settings.Language)} not set.");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates media settings.
        /// </summary>
        /// <param name="settings">Settings to validate.</param>
        /// <param name="force">Force validation to fail if media is nor set.</param>
        /// <param name="throws">Throw exceptions or dont</param>
        /// <returns>Validation succeeded or failed or no media in settings</returns>
        public static bool IsValidMedia(this ATCMeetingSettings settings, bool force = false, bool throws = false)
        {
            if (settings == null)
            {
                // Without force, missing settings or missing initial media count as valid. With
                // force they fail, and throw only if throws is also set.
                if (force && throws)
                {
                    throw new ArgumentNullException(nameof(settings));
                }

                return !force;
            }

            // initial media must be set
            if (settings.InitialMedia == ATCMeetingMediaType.Empty)
            {
                if (force && throws)
                {
                    throw new ArgumentNullException(nameof(settings), "Initial media not set.");
                }

                return !force;
            }

            // you can disable only audio, chat and screen sharing media
            var disabledMedia = settings.DisabledMedia
                                & ~(ATCMeetingMediaType.Audio | ATCMeetingMediaType.Chat |
                                    ATCMeetingMediaType.ScreenSharing)
                                & MediaTypeAll;
            if (disabledMedia != ATCMeetingMediaType.Empty)
            {
                if (throws)
                {
                    throw new ArgumentOutOfRangeException(nameof(settings),
                        $"Disable of media {disabledMedia} not supported");
                }

                return false;
            }

            var intersectionMedia = settings.InitialMedia & settings.DisabledMedia;
            // Rejected only when every initial media type is also disabled. A partial overlap,
            // such as initial Audio|Chat with Chat disabled, passes.
            if (settings.InitialMedia != ATCMeetingMediaType.Empty &&
                settings.InitialMedia == intersectionMedia)
            {
                if (throws)
                {
                    throw new ArgumentOutOfRangeException(nameof(settings),
                        $"Disable of media {intersectionMedia} not allowed");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates properties settings.
        /// </summary>
        /// <param name="settings">Settings to validate.</param>
        /// <param name="throws">Throw exceptions or dont</param>
        /// <returns>Validation succeeded or failed.</returns>
        public static bool IsValidProperties(this ATCMeetingSettings settings, bool throws = false)
        {
            // Without a properties collection there is nothing to check, and null settings pass
            // too.
            if (settings?.Properties == null)
            {
                return true;
            }

            // The organizer must always be able to add members, present screen sharing and speak.
            // Any of these properties set for the organizer fails validation.
            if (settings.GetProperty(ATCMeetingMemberRole.Organizer, ATCMeetingSettingsProperty.DisableAddMember) == true)
            {
                if (throws)
                {
                    throw new InvalidOperationException(
                        $"{ATCMeetingSettingsProperty.DisableAddMember} for role {ATCMeetingMemberRole.Organizer} is not allowed.");
                }

                return false;
            }

            if (settings.GetProperty(ATCMeetingMemberRole.Organizer, ATCMeetingSettingsProperty.DisableScreenSharingPresenter) == true)
            {
                if (throws)
                {
                    throw new InvalidOperationException(
                        $"{ATCMeetingSettingsProperty.DisableScreenSharingPresenter} for role {ATCMeetingMemberRole.Organizer} is not allowed.");
                }

                return false;
            }

            if (settings.GetProperty(ATCMeetingMemberRole.Organizer, ATCMeetingSettingsProperty.AudioMuteAndLockOnJoin) == true)
            {
                if (throws)
                {
                    throw new InvalidOperationException(
                        $"{ATCMeetingSettingsProperty.AudioMuteAndLockOnJoin} for role {ATCMeetingMemberRole.Organizer} is not allowed.");
                }

                return false;
            }

            // Moderators may not be muted and locked on join. This matches
            // ValidateModeratorAudioMuteRole, which rejects a lock for the Moderator role.
            if (settings.GetProperty(ATCMeetingMemberRole.Moderator, ATCMeetingSettingsProperty.AudioMuteAndLockOnJoin) == true)
            {
                if (throws)
                {
                    throw new InvalidOperationException(
                        $"{ATCMeetingSettingsProperty.AudioMuteAndLockOnJoin} for role {ATCMeetingMemberRole.Moderator} is not allowed.");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates template name settings.
        /// </summary>
        /// <param name="settings">Settings to validate.</param>
        /// <param name="throws">Throw exceptions or dont</param>
        /// <returns>Validation succeeded or failed.</returns>
        public static bool IsValidTemplateName(this ATCMeetingSettings settings, bool throws = false)
        {
            if (settings == null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(settings.TemplateName))
            {
                if (throws)
                {
                    throw new ArgumentNullException(nameof(ATCMeetingSettings.TemplateName),
                        $"{nameof(ATCMeetingSettings.TemplateName)} is not set.");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates moderator upgrade members settings.
        /// </summary>
        /// <param name="settings">Settings to validate.</param>
        /// <param name="throws">Throw exceptions or dont</param>
        /// <returns>Validation succeeded or failed.</returns>
        public static bool IsValidModeratorUpgradeMembers(this ATCMeetingSettings settings, bool throws = false)
        {
            if (settings == null)
            {
                return true;
            }

            // An empty list is accepted. Only a null list fails, despite the message text.
            if (settings.ModeratorUpgradeMembers == null)
            {
                if (throws)
                {
                    throw new ArgumentNullException(nameof(ATCMeetingSettings.ModeratorUpgradeMembers),
                        $"{nameof(ATCMeetingSettings.ModeratorUpgradeMembers)} is not set or empty.");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates the id of the settings for <see cref="ATCMeetingContainerDto"/>
        /// </summary>
        /// <param name="meetingContainer">Meeting to validate</param>
        public static void ThrowValidSettingsId(this ATCMeetingContainerDto meetingContainer)
        {
            meetingContainer.HasValidSettingsId(true);
        }

        /// <summary>
        /// Checks the <see cref="ATCMeetingContainerDto"/> for valid settings id.
        /// </summary>
        /// <param name="meetingContainer">The container to check</param>
        /// <param name="throws">Throw exception if data is not valid. Or just return <c>false</c>.</param>
        /// <returns><c>True</c> if <paramref name="meetingContainer"/> has valid settings data. Otherwise <c>False</c></returns>
        public static bool HasValidSettingsId(this ATCMeetingContainerDto meetingContainer, bool throws = false)
        {
            // Settings ids are accepted when they are missing or empty, equal the container id, or
            // when the settings are a reset. Any other id throws when throws is set.
            if (meetingContainer.Settings == null || meetingContainer.Settings.Id.IsEmptyGuid ||
                meetingContainer.Settings.Id == meetingContainer.Id ||
                meetingContainer.Settings.IsReset)
            {
                return true;
            }
            else if (throws)
            {
                throw new ArgumentException(
                    $"Invalid settings id '{meetingContainer.Settings.Id}' for meeting '{meetingContainer.Id}'.",
                    nameof(ATCMeetingAppointmentDto.Id));
            }

            return false;
        }

        /// <summary>
        /// Checks the <see cref="ATCMeetingContainerDto" /> for valid default settings id.
        /// </summary>
        /// <param name="meetingContainer">The container to check</param>
        /// <param name="throws">Throw exception if data is not valid. Or just return <c>false</c>.</param>
        /// <returns><c>True</c> if <paramref name="meetingContainer" /> has valid settings data. Otherwise <c>False</c></returns>
        public static bool HasValidDefaultSettingsId(this ATCMeetingContainerDto meetingContainer,
            bool throws = false)
        {
            if (meetingContainer.DefaultSettings == null)
            {
                if (throws)
                {
                    throw new ArgumentNullException(nameof(ATCMeetingContainerDto.DefaultSettings));
                }
                return false;
            }

            // Default settings must carry the container's own id. There is no empty-id or reset
            // exemption here, unlike HasValidSettingsId.
            if (meetingContainer.DefaultSettings.Id == meetingContainer.Id)
            {
                return true;
            }

            if (throws)
            {
                throw new ArgumentException(
                    $"Invalid default settings id '{meetingContainer.DefaultSettings?.Id}' for meeting '{meetingContainer.Id}'.",
                    nameof(ATCMeetingAppointmentDto.Id));
            }

            return false;
        }

        #endregion

        #region --------- Appointment validation ---------------------------

        /// <summary>
        /// Validates the settings of the given <paramref name="appointments"/>.
        /// </summary>
        /// <param name="appointments">Appointments to check</param>
        /// <exception cref="InvalidOperationException">If validation fails.</exception>
        public static void ThrowValidSettings(this IEnumerable<ATCMeetingAppointment> appointments)
        {
            appointments.HasValidSettings(true);
        }

        /// <summary>
        /// Validates the settings of the given <paramref name="appointments"/>.
        /// </summary>
        /// <param name="appointments">Appointments to check</param>
        /// <exception cref="InvalidOperationException">If validation fails.</exception>
        public static void ThrowValidSettings(this IEnumerable<ATCMeetingAppointmentDto> appointments)
        {
            appointments.HasValidSettings(true);
        }

        public static bool HasValidSettings(this IEnumerable<ATCMeetingAppointment> appointments, bool throws = false)
        {
            return appointments == null || appointments.All(appointment => appointment.Settings.IsValid(throws)
                                                                           && appointment.HasValidSettingsId(throws));
        }

        public static bool HasValidSettings(this IEnumerable<ATCMeetingAppointmentDto> appointments, bool throws = false)
        {
            return appointments == null || appointments.All(appointment => appointment.Settings.IsValid(throws)
                                                                           && appointment.HasValidSettingsId(throws));
        }

        /// <summary>
        /// Validates the id of the settings for <see cref="ATCMeetingAppointment"/>
        /// </summary>
        /// <param name="appointment">Appointment to validate</param>
        /// <param name="throws">Throw exception if data is not valid. Or just return <c>false</c>.</param>
        public static void ThrowValidSettingsId(this ATCMeetingAppointment appointment, bool throws = false)
        {
            appointment.HasValidSettingsId(true);
        }

        /// <summary>
        /// Checks the <see cref="ATCMeetingAppointment"/> for valid settings id.
        /// </summary>
        /// <param name="appointment">The appointment to check</param>
        /// <param name="throws">Throw exception if data is not valid. Or just return <c>false</c>.</param>
        /// <returns><c>True</c> if <paramref name="appointment"/> has valid settings data. Otherwise <c>False</c></returns>
        public static bool HasValidSettingsId(this ATCMeetingAppointment appointment, bool throws = false)
        {
            // Same acceptance rule as for containers: no settings, an empty id, the appointment's
            // own id, or reset settings.
            if (appointment.Settings == null || appointment.Settings.Id.IsEmptyGuid ||
                appointment.Settings.Id == appointment.Id || appointment.Settings.IsReset)
            {
                return true;
            }
            else if (throws)
            {
                throw new ArgumentException(
                    $"Invalid settings id '{appointment.Settings.Id}' for appointment '{appointment.Id}'.",
                    nameof(ATCMeetingAppointmentDto.Id));
            }

            return false;
        }

        /// <summary>
        /// Validates the id of the settings for <see cref="ATCMeetingAppointmentDto"/>
        /// </summary>
        /// <param name="appointment">Appointment to validate</param>
        /// <param name="throws">Throw exception if data is not valid. Or just return <c>false</c>.</param>
        public static void ThrowValidSettingsId(this ATCMeetingAppointmentDto appointment, bool throws = false)
        {
            appointment.HasValidSettingsId(true);
        }

        /// <summary>
        /// Checks the <see cref="ATCMeetingAppointmentDto"/> for valid settings id.
        /// </summary>
        /// <param name="appointment">The appointment to check</param>
        /// <param name="throws">Throw exception if data is not valid. Or just return <c>false</c>.</param>
        /// <returns><c>True</c> if <paramref name="appointment"/> has valid settings data. Otherwise <c>False</c></returns>
        public static bool HasValidSettingsId(this ATCMeetingAppointmentDto appointment, bool throws = false)
        {
            // Same rule as for ATCMeetingAppointment. It applies to the DTO form.
            if (appointment.Settings == null || appointment.Settings.Id.IsEmptyGuid ||
                appointment.Settings.Id == appointment.Id || appointment.Settings.IsReset)
            {
                return true;
            }
            else if (throws)
            {
                throw new ArgumentException(
                    $"Invalid settings id '{appointment.Settings.Id}' for appointment '{appointment.Id}'.",
                    nameof(ATCMeetingAppointmentDto.Id));
            }

            return false;
        }

        #endregion

        #region --------- Meeting validation ---------------------------

        /// <summary>
        /// Validates the meeting container and it's components on being valid for the initial media to set.
        /// </summary>
        /// <param name="container">Container to validate</param>
        /// <param name="initialMedia">Returns the media type that is the initial media for the meeting or <c>null</c></param>
        /// <param name="force">If no media is set for the container <c>false</c> will returned if <c>true</c>.</param>
        public static void ValidateInitialMedia(this ATCMeetingContainerDto container, out ATCMeetingMediaType? initialMedia, bool force = false)
        {
            initialMedia = null;

            if (container == null)
            {
                return;
            }

            // Without any settings, validation is skipped unless force is set. initialMedia then
            // stays null.
            if ((container.Settings ?? container.DefaultSettings) == null && !force)
            {
                return;
            }

            initialMedia = container.FindInitialMedia();
        }

        /// <summary>
        /// Checks if any of the given <paramref name="media"/> types are enabled in the <paramref name="container"/>.
        /// </summary>
        /// <param name="container">Container to check</param>
        /// <param name="media">Media to check</param>
        /// <returns>True if any media are enabled. False - otherwise.</returns>
        public static bool IsMediaTypeEnabled(this ATCMeetingContainerDto container, ATCMeetingMediaType media)
        {
            if (media == ATCMeetingMediaType.Empty)
            {
                return false;
            }

            var settings = container.Settings ?? container.DefaultSettings;
            // Returns true only when none of the requested media bits is disabled. With no
            // settings at all, nothing counts as disabled.
            return ((settings?.DisabledMedia ?? ATCMeetingMediaType.Empty) & media) == ATCMeetingMediaType.Empty;
        }

        /// <summary>
        /// Checks which of the given <paramref name="media" />types are enabled in the <paramref name="room" />.
        /// </summary>
        /// <param name="room">Room to check</param>
        /// <param name="container">Container to use to check room if room settings are not set</param>
        /// <param name="media">Media to check</param>
        /// <returns>True if any media are enabled. False - otherwise.</returns>
        public static bool IsMediaTypeEnabled(this ATCMeetingRoomDto room, ATCMeetingContainerDto container,
            ATCMeetingMediaType media)
        {
            if (media == ATCMeetingMediaType.Empty)
            {
                return false;
            }

            var settings = room?.Appointment?.Settings;
            // Appointment settings count only when they carry their own InitialMedia. Otherwise
            // their DisabledMedia is ignored and the container decides.
            return (settings?.InitialMedia > ATCMeetingMediaType.Empty)
                ? (settings.DisabledMedia & media) == ATCMeetingMediaType.Empty
                : container.IsMediaTypeEnabled(media);
        }

        /// <summary>
        /// Checks which of the given <paramref name="media" />types are enabled in the <paramref name="appointment" />.
        /// </summary>
        /// <param name="appointment">Appointment settings to check</param>
        /// <param name="container">Container to use to check room if room settings are not set</param>
        /// <param name="media">Media to check</param>
        /// <returns>True if any media are enabled. False - otherwise.</returns>
        public static bool IsMediaTypeEnabled(this ATCMeetingAppointment appointment, ATCMeetingContainerDto container,
            ATCMeetingMediaType media)
        {
            if (media == ATCMeetingMediaType.Empty)
            {
                return false;
            }

            var settings = appointment?.Settings;
            // Same rule as for rooms: the appointment's own media settings apply only when
            // InitialMedia is set on them.
            return (settings?.InitialMedia > ATCMeetingMediaType.Empty)
                ? (settings.DisabledMedia & media) == ATCMeetingMediaType.Empty
                : container.IsMediaTypeEnabled(media);
        }

        /// <summary>
        /// Merges the settings structure of current appointment with that of the meeting container.
        /// </summary>
        /// <param name="appointment"></param>
        /// <param name="meetingContainer"></param>
        /// <param name="appointmentId"></param>
        /// <returns>Merged settings.</returns>
        public static ATCMeetingSettings MergeSettings(this ATCMeetingAppointment appointment,
            ATCMeetingContainerDto meetingContainer, ATGuid? appointmentId = null)
        {
            // The container settings are merged onto a Reset base under an empty id. The
            // appointment settings are merged on top under the appointment id. Null appointment
            // settings give null, not the container settings.
            return appointment.Settings?.MergeTo(appointmentId ?? appointment.Id, ATCMeetingSettings.Reset
                .MergeTo(ATGuid.Empty, meetingContainer.Settings));
        }

        /// <summary>
        /// Merges the appointment settings structure of current container with goven appointment.
        /// </summary>
        /// <param name="appointment">Current appointment to be merged</param>
        /// <param name="meetingContainer">Meeting container to be merged with given appointment</param>
        /// <returns>Merged settings.</returns>
        public static ATCMeetingSettings MergeSettings(this ATCMeetingAppointmentDto appointment, ATCMeetingContainerDto meetingContainer)
        {
            // A default appointment id gets a fresh ATGuid as the id of the merged settings, so
            // each call for such an appointment yields a different settings id.
            return appointment.Settings?.MergeTo((appointment.Id == default) ? ATGuid.NewGuid() : appointment.Id,
                ATCMeetingSettings.Reset.MergeTo(ATGuid.Empty, meetingContainer.Settings));
        }

        /// <summary>
        /// Finds initial media for the given <paramref name="container"/>.
        /// </summary>
        /// <param name="container">Meeting container</param>
        /// <param name="initialMediaDefault">Media to be used if no settings for media are set</param>
        /// <returns>Media to be initial</returns>
        public static ATCMeetingMediaType FindInitialMedia(this ATCMeetingContainerDto container,
            ATCMeetingMediaType? initialMediaDefault = null)
        {
            var settings = container.Settings ?? container.DefaultSettings;
            var init = settings?.InitialActiveMedia ?? default;
            if (init == default)
            {
                // With no initial active media anywhere, the given default is used, and Audio when
                // none is given.
                init = initialMediaDefault.GetValueOrDefault(ATCMeetingMediaType.Empty.Default());
            }

            return init;
        }

        /// <summary>
        /// Finds initial media for the given <paramref name="room" />..
        /// </summary>
        /// <param name="room">Meeting room appointment</param>
        /// <param name="container">Meeting container to be used if room settings are not set</param>
        /// <param name="initialMediaDefault">Media to be used if no settings for media are set</param>
        /// <returns>Media to be initial</returns>
        public static ATCMeetingMediaType FindInitialMedia(this ATCMeetingRoomDto room, ATCMeetingContainerDto container,
            ATCMeetingMediaType? initialMediaDefault = null)
        {
            // A room with its own InitialMedia uses its InitialActiveMedia. Otherwise it falls
            // back to the container, then to the defaults.
            return (room?.Appointment?.Settings?.InitialMedia > ATCMeetingMediaType.Empty)
                ? room.Appointment.Settings.InitialActiveMedia
                : container.FindInitialMedia(initialMediaDefault);
        }

        /// <summary>
        /// Finds initial media for the given <paramref name="appointment" />..
        /// </summary>
        /// <param name="appointment">Meeting appointment</param>
        /// <param name="container">Meeting container to be used if appointment settings are not set</param>
        /// <param name="initialMediaDefault">Media to be used if no settings for media are set</param>
        /// <returns>Media to be initial</returns>
        public static ATCMeetingMediaType FindInitialMedia(this ATCMeetingAppointment appointment,
            ATCMeetingContainerDto container, ATCMeetingMediaType? initialMediaDefault = null)
        {
            return (appointment?.Settings?.InitialMedia > ATCMeetingMediaType.Empty)
                ? appointment.Settings.InitialActiveMedia
                : container.FindInitialMedia(initialMediaDefault);
        }

        /// <summary>
        /// Finds the time span to set media availability before the appointment beginning.
        /// </summary>
        /// <param name="container">Container to find the time span for.</param>
        /// <returns>Time span to be used for media as becoming and returnable time.</returns>
        public static TimeSpan? FindMediaAvailabilityBefore(this ATCMeetingContainerDto container)
        {
            return container.Settings?.MediaAvailabilityBefore ?? container.DefaultSettings?.MediaAvailabilityBefore;
        }

        /// <summary>
        /// Finds the time span to set media availability before the appointment beginning.
        /// </summary>
        /// <param name="appointment">Appointment to find the time span for.</param>
        /// <param name="container">Meeting container to be used when no time span is set in settings of the <paramref name="appointment"/></param>
        /// <returns>Time span to be used for media as becoming available.</returns>
        public static TimeSpan? FindMediaAvailabilityBefore(this ATCMeetingAppointment appointment, ATCMeetingContainerDto container)
        {
            // The appointment settings win. Otherwise the container settings are used, then the
            // container default settings, and null if none of them sets a span.
            return appointment.Settings?.MediaAvailabilityBefore ??
                   container.FindMediaAvailabilityBefore();
        }

        /// <summary>
        /// Finds the time span to set media availability after appointmentttt end.
        /// </summary>
        /// <param name="container">Container to find the time span for.</param>
        /// <returns>Time span to be used for media as returnable time.</returns>
        public static TimeSpan? FindMediaAvailabilityBeforeEnd(this ATCMeetingContainerDto container)
        {
            return container.Settings?.MediaAvailabilityBeforeEnd ?? container.DefaultSettings?.MediaAvailabilityBeforeEnd;
        }

        /// <summary>
        /// Finds the time span to set media availability after appointmentttt end.
        /// </summary>
        /// <param name="appointment">Appointment to find the time span for.</param>
        /// <param name="container">Meeting container to be used when no time span is set in settings of the <paramref name="appointment"/></param>
        /// <returns>Time span to be used for media as returnable time.</returns>
        public static TimeSpan? FindMediaAvailabilityBeforeEnd(this ATCMeetingAppointment appointment, ATCMeetingContainerDto container)
        {
            // Same fallback order as FindMediaAvailabilityBefore: appointment settings, then
            // container settings, then container defaults.
            return appointment.Settings?.MediaAvailabilityBeforeEnd ??
                   container.FindMediaAvailabilityBeforeEnd();
        }

        #endregion

        #region --------- Options validation ---------------------------

        /// <summary>
        /// Validates the <paramref name="options"/>.
        /// </summary>
        /// <param name="options">Options to validate</param>
        /// <param name="throws">Throw exceptions or just return validation state.</param>
        /// <returns>
        /// True if options <paramref name="options"/> are enabled. False - otherwise.
        /// </returns>
        public static bool IsValid(this ATCMeetingOptionsDto options, bool throws = false)
        {
            if (options == null)
            {
                return true;
            }

            // Validate member audio mute options
            if (options.SetModeratorAudioMute != null &&
                options.SetModeratorAudioMute.Value.atmute?.Any(
                    x => !x.role.ValidateModeratorAudioMuteRole(x.muted)) == true)
            {
                if (throws)
                {
                    throw new ArgumentOutOfRangeException(nameof(options),
                        "SetModeratorAudioMute.State has invalid value 'Mute'");
                }

                return false;
            }

            // Validate member audio mute on join options
            if (options.SetModeratorAudioMute != null &&
                options.SetModeratorAudioMute.Value.telmute?.Any(x =>
                    !x.role.ValidateModeratorAudioMuteRole(x.muted)) == true)
            {
                if (throws)
                {
                    throw new ArgumentOutOfRangeException(nameof(options),
                        "SetModeratorAudioMute.State has invalid value 'MuteOnJoin'");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates the <paramref name="options"/>.
        /// </summary>
        /// <param name="options">Options to validate</param>
        /// <param name="throws">Throw exceptions or just return validation state.</param>
        /// <returns>
        /// True if all options are enabled. False - otherwise.
        /// </returns>
        public static bool IsValid(this ATCMeetingOptionsDto[] options, bool throws = false)
        {
            if (options == null)
            {
                return true;
            }

            // Null arrays are valid. With throws set, the first invalid option throws and later
            // ones are not checked.
            return options.All(x => x.IsValid(throws));
        }

        /// <summary>
        /// Validates <paramref name="options"/> and throws exception if validation failed.
        /// </summary>
        /// <param name="options">Options to validate</param>
        /// <exception cref="ArgumentOutOfRangeException">If option member <c>x</c> is invalid.</exception>
        public static void ThrowValid(this ATCMeetingOptionsDto options)
        {
            options.IsValid(true);
        }

        /// <summary>
        /// Validates <paramref name="options"/> and throws exception if validation failed.
        /// </summary>
        /// <param name="options">Options to validate</param>
        /// <exception cref="ArgumentOutOfRangeException">If option member <c>x</c> is invalid.</exception>
        public static void ThrowValid(this ATCMeetingOptionsDto[] options)
        {
            options.IsValid(true);
        }

        #endregion

        #region --------- Data helpers ---------------------------

        /// <summary>
        /// Creates copy of the <paramref name="container"/> if required.
        /// </summary>
        /// <param name="container">Container to be copied if <paramref name="clone"/> is true</param>
        /// <param name="clone">Flags if container should be copied or not.</param>
        /// <returns>The copy of the instance or passed container</returns>
        public static ATCMeetingContainerDto AutoClone(this ATCMeetingContainerDto container, bool clone)
        {
            // A null container, or clone set to false, returns the same instance, so changes made
            // by the caller affect the original.
            return (container == null || !clone) ? container : container.Clone();
        }

        /// <summary>
        /// Creates copy of the <paramref name="member" /> if required.
        /// </summary>
        /// <param name="member">Member to be copied if <paramref name="clone" /> is true</param>
        /// <param name="clone">Flags if member should be copied or not.</param>
        /// <returns>The copy of the instance or passed member</returns>
        public static ATCMeetingMemberDto AutoClone(this ATCMeetingMemberDto member, bool clone)
        {
            return (member == null || !clone) ? member : member.Clone();
        }

        /// <summary>
        /// Creates copy of the <paramref name="members" /> if required.
        /// </summary>
        /// <param name="members">Members to be copied if <paramref name="clone" /> is true</param>
        /// <param name="clone">Flags if member should be copied or not.</param>
        /// <returns>The copy of the instance or passed member</returns>
        public static ATCMeetingMemberDto[] AutoClone(this ATCMeetingMemberDto[] members, bool clone)
        {
            // Each member is cloned. Null entries in the array make Clone throw.
            return (members == null || !clone) ? members : members.Select(member => member.Clone()).ToArray();
        }

        /// <summary>
        /// Creates copy of the <paramref name="room" /> if required.
        /// </summary>
        /// <param name="room">Room to be copied if <paramref name="clone" /> is true</param>
        /// <param name="clone">Flags if room should be copied or not.</param>
        /// <returns>The copy of the instance or passed member</returns>
        public static ATCMeetingRoomDto AutoClone(this ATCMeetingRoomDto room, bool clone)
        {
            return room == null || !clone ? room : room.Clone();
        }

        /// <summary>
        /// Creates copy of the <paramref name="rooms" /> if required.
        /// </summary>
        /// <param name="rooms">Rooms to be copied if <paramref name="clone" /> is true</param>
        /// <param name="clone">Flags if room should be copied or not.</param>
        /// <returns>The copy of the instance or passed member</returns>
        public static ATCMeetingRoomDto[] AutoClone(this ATCMeetingRoomDto[] rooms, bool clone)
        {
            return rooms == null || !clone ? rooms : rooms.Select(room => room.Clone()).ToArray();
        }

        /// <summary>
        /// Creates copy of the <paramref name="options" /> if required.
        /// </summary>
        /// <param name="options">The option to be copied if <paramref name="clone" /> is true</param>
        /// <param name="clone">Flags if options should be copied or not.</param>
        /// <returns>The copy of the instance or passed member</returns>
        public static ATCMeetingOptionsDto AutoClone(this ATCMeetingOptionsDto options, bool clone)
        {
            return options == null || !clone ? options : options.Clone();
        }

        /// <summary>
        /// Creates copies of the <paramref name="options" /> if required.
        /// </summary>
        /// <param name="options">The options to be copied if <paramref name="clone" /> is true</param>
        /// <param name="clone">Flags if options should be copied or not.</param>
        /// <returns>The copies of the instances or passed options</returns>
        public static ATCMeetingOptionsDto[] AutoClone(this ATCMeetingOptionsDto[] options, bool clone)
        {
            // Each option is cloned. Null entries in the array make Clone throw.
            return options == null || !clone ? options : options.Select(o => o.Clone()).ToArray();
        }

        /// <summary>
        /// Gets an array of all supported media types and their id for the given <paramref name="room" /> object.
        /// </summary>
        /// <param name="room">The room to find media ids for.</param>
        /// <param name="filter">Filter current operation to only given <paramref name="filter"/> media types.</param>
        /// <returns>Key value pair array of media types and their ids.</returns>
        public static (ATCMeetingMediaType mediaType, object id)[] ToMediaIds(this ATCMeetingRoomDto room,
            ATCMeetingMediaType? filter = null)
        {
            if (room == null)
            {
                return EmptyMediaIds;
            }

            var mediaIds = new Lazy<List<(ATCMeetingMediaType mediaType, object id)>>();
            if (room.MediaIdAudioVideo != null)
            {
                mediaIds.Value.Add((ATCMeetingMediaType.Audio, room.MediaIdAudioVideo.Value));
            }

            if (room.MediaIdScreenSharing != null)
            {
                mediaIds.Value.Add((ATCMeetingMediaType.ScreenSharing, (room.MediaIdScreenSharing.Value)));
            }

            if (room.MediaIdChat != null)
            {
                mediaIds.Value.Add((ATCMeetingMediaType.Chat, room.MediaIdChat.Value));
            }

            if (mediaIds.IsValueCreated)
            {
                // A filter keeps entries whose type shares any bit with it. A filter of Empty
                // gives an empty result.
                return filter != null ? mediaIds.Value.Where(x => (x.mediaType & filter.Value) != 0).ToArray() : mediaIds.Value.ToArray();
            }

            return EmptyMediaIds;
        }

        /// <summary>
        /// Gets an array of all supported media types and their id for the given <paramref name="member" /> object.
        /// </summary>
        /// <param name="member">The member to find media ids for.</param>
        /// <param name="filter">Filter current operation to only given <paramref name="filter"/> media types.</param>
        /// <returns>Key value pair array of media types and their ids.</returns>
        public static (ATCMeetingMediaType mediaType, object id)[] ToMediaIds(this ATCMeetingMemberDto member,
            ATCMeetingMediaType? filter = null)
        {
            if (member == null)
            {
                return EmptyMediaIds;
            }

            var mediaIds = new Lazy<List<(ATCMeetingMediaType mediaType, object id)>>();
            if (member.MediaIdAudioVideo != null)
            {
                mediaIds.Value.Add((ATCMeetingMediaType.Audio, member.MediaIdAudioVideo.Value));
            }

            if (member.MediaIdScreenSharing != null)
            {
                // Members report the whole screen sharing tuple here, while rooms report an
                // ATGuid.
                mediaIds.Value.Add((ATCMeetingMediaType.ScreenSharing, (member.MediaIdScreenSharing)));
            }

            if (member.MediaIdChat != null)
            {
                mediaIds.Value.Add((ATCMeetingMediaType.Chat, member.MediaIdChat));
            }

            if (mediaIds.IsValueCreated)
            {
                return filter != null ? mediaIds.Value.Where(x => (x.mediaType & filter.Value) != 0).ToArray() : mediaIds.Value.ToArray();
            }

            return EmptyMediaIds;
        }

        /// <summary>
        /// Resets the media ids of the member to default value
        /// </summary>
        /// <param name="member">Member to reset the media ids for.</param>
        /// <param name="filter">Filter current operation to only given <paramref name="filter"/> media types.</param>
        public static void ResetMediaIds(this ATCMeetingMemberDto member, ATCMeetingMediaType? filter = null)
        {
            if (member == null)
            {
                return;
            }

            // Without a filter all ids are set to their empty values, not to null. Such ids still
            // count as set for null checks such as HasMissingMedia.
            var mtf = filter ?? ATCMeetingMediaType.All;
            if ((mtf & ATCMeetingMediaType.Audio) != 0)
            {
                member.MediaIdAudioVideo = ATGuid.Empty;
            }

            if ((mtf & ATCMeetingMediaType.ScreenSharing) != 0)
            {
                member.MediaIdScreenSharing = (ATUri.Empty, Array.Empty<string>());
            }

            if ((mtf & ATCMeetingMediaType.Chat) != 0)
            {
                member.MediaIdChat = ATUri.Empty;
            }
        }

        /// <summary>
        /// Sets the value for the given media id of the given member.
        /// </summary>
        /// <param name="member">Member to set the value for.</param>
        /// <param name="media">Media to set the value for.</param>
        /// <param name="id">Value to be set for the media.</param>
        /// <returns><c>True</c> if value was set. <c>False</c> - otherwise</returns>
        public static bool SetMediaId(this ATCMeetingMemberDto member, ATCMeetingMediaType media, object id)
        {
            if (member == null)
            {
                return false;
            }

            switch (media)
            {
                case ATCMeetingMediaType.Audio:
                    if (id == null)
                    {
                        // A null id resets a set id to the empty value and reports a change. A
                        // missing id stays null and reports no change.
                        if (member.MediaIdAudioVideo != null)
                        {
                            member.MediaIdAudioVideo = ATGuid.Empty;
                            return true;
                        }
                    }
                    else
                    {
                        // The id must be a boxed ATGuid. Another type throws InvalidCastException.
                        if ((ATGuid)id != member.MediaIdAudioVideo)
                        {
                            member.MediaIdAudioVideo = (ATGuid)id;
                            return true;
                        }
                    }
                    break;
                case ATCMeetingMediaType.ScreenSharing:
                    if (id == null)
                    {
                        if (member.MediaIdScreenSharing != null)
                        {
                            member.MediaIdScreenSharing = (ATUri.Empty, Array.Empty<string>());
                            return true;
                        }
                    }
                    else
                    {
                        // Compared with EqualTo rather than by reference, so an equal uri with
                        // equal endpoints counts as unchanged.
                        if (member.MediaIdScreenSharing == null ||
                            !member.MediaIdScreenSharing.EqualTo(((ATUri, string[])?)id))
                        {
                            member.MediaIdScreenSharing = ((ATUri, string[]))id;
                            return true;
                        }
                    }
                    break;
                case ATCMeetingMediaType.Chat:
                    if (id == null)
                    {
                        if (member.MediaIdChat != null)
                        {
                            member.MediaIdChat = ATUri.Empty;
                            return true;
                        }
                    }
                    else
                    {
                        if ((ATUri)id != member.MediaIdChat)
                        {
                            member.MediaIdChat = (ATUri)id;
                            return true;
                        }
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Copies the media ids to member.
        /// </summary>
        /// <param name="member">Member to copy the ids from.</param>
        /// <param name="memberTarget">Member to copy media ids to.</param>
        /// <param name="filter">Filter current operation to only given <paramref name="filter"/> media types.</param>
        public static void CopyMediaIds(this ATCMeetingMemberDto member, ATCMeetingMemberDto memberTarget,
            ATCMeetingMediaType? filter = null)
        {
            // Copying a member onto itself is skipped, and so is a missing source or target.
            if (member == null || memberTarget == null || ReferenceEquals(memberTarget, member))
            {
                return;
            }

            // Without a filter all three media ids are copied, null values included, so the target
            // may lose ids it had.
            var mtf = filter ?? ATCMeetingMediaType.All;
            if ((mtf & ATCMeetingMediaType.Audio) != 0)
            {
                memberTarget.MediaIdAudioVideo = member.MediaIdAudioVideo;
            }

            if ((mtf & ATCMeetingMediaType.ScreenSharing) != 0)
            {
                memberTarget.MediaIdScreenSharing = member.MediaIdScreenSharing;
            }

            if ((mtf & ATCMeetingMediaType.Chat) != 0)
            {
                memberTarget.MediaIdChat = member.MediaIdChat;
            }
        }

        /// <summary>
        /// Sets the value for the given media id of the given room.
        /// </summary>
        /// <param name="room">Room to set the value for.</param>
        /// <param name="media">Media to set.</param>
        /// <param name="id">Value to be set for the media.</param>
        /// <returns><c>True</c> if value was set. <c>False</c> - otherwise</returns>
        public static bool SetMediaId(this ATCMeetingRoomDto room, ATCMeetingMediaType media, object id)
        {
            if (room == null)
            {
                return false;
            }

            switch (media)
            {
                case ATCMeetingMediaType.Audio:
                    if (id == null)
                    {
                        if (room.MediaIdAudioVideo != null)
                        {
                            room.MediaIdAudioVideo = ATGuid.Empty;
                            return true;
                        }
                    }
                    else
                    {
                        if ((ATGuid)id != room.MediaIdAudioVideo)
                        {
                            room.MediaIdAudioVideo = (ATGuid)id;
                            return true;
                        }
                    }
                    break;
                case ATCMeetingMediaType.ScreenSharing:
                    if (id == null)
                    {
                        if (room.MediaIdScreenSharing != null)
                        {
                            // Room screen sharing ids are ATGuid values, unlike member ids, which
                            // are (uri, endpoints) tuples.
                            room.MediaIdScreenSharing = ATGuid.Empty;
                            return true;
                        }
                    }
                    else
                    {
                        if ((ATGuid)id != room.MediaIdScreenSharing)
                        {
                            room.MediaIdScreenSharing = (ATGuid)id;
                            return true;
                        }
                    }
                    break;
                case ATCMeetingMediaType.Chat:
                    if (id == null)
                    {
                        if (room.MediaIdChat != null)
                        {
                            // Room chat ids are DateTime values. DateTime.MinValue serves as the
                            // empty value, and ToMediaKeys skips it.
                            room.MediaIdChat = DateTime.MinValue;
                            return true;
                        }
                    }
                    else
                    {
                        if ((DateTime)id != room.MediaIdChat)
                        {
                            room.MediaIdChat = (DateTime)id;
                            return true;
                        }
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Sets the value for the given media state of the given room.
        /// </summary>
        /// <param name="room">Room to set the value for.</param>
        /// <param name="media">Media to set the id for.</param>
        /// <param name="id">Id of the media.</param>
        /// <param name="state">Value to be set for the media.</param>
        /// <returns><c>True</c> if value was set. <c>False</c> - otherwise</returns>
        public static bool SetMediaState(this ATCMeetingRoomDto room, ATCMeetingMediaType media, object id,
            ATCMeetingMediaState state)
        {
            // Only screen sharing updates for the room's current screen sharing id are applied. A
            // non-ATGuid id makes the cast throw InvalidCastException.
            if (room == null || media != ATCMeetingMediaType.ScreenSharing ||
                id == null || (ATGuid)id != room.MediaIdScreenSharing)
            {
                return false;
            }

            // Only the bits under MaskState decide the room state. A masked value not listed
            // leaves ScreenSharingState unchanged, but the method still returns true.
            switch (state & ATCMeetingMediaState.MaskState)
            {
                case ATCMeetingMediaState.Idle:
                    room.ScreenSharingState = ATCMeetingScreenSharingState.Idle;
                    break;
                case ATCMeetingMediaState.Disconnected:
                    room.ScreenSharingState = ATCMeetingScreenSharingState.Disabled;
                    break;
                case ATCMeetingMediaState.Connecting:
                    room.ScreenSharingState = ATCMeetingScreenSharingState.Connecting;
                    break;
                case ATCMeetingMediaState.Connected:
                    room.ScreenSharingState = ATCMeetingScreenSharingState.Connected;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Updates the media state of the given media type for the given id for a member member..
        /// </summary>
        /// <param name="member">Member to set the value for.</param>
        /// <param name="media">Media type to be updated.</param>
        /// <param name="id">Value to value to check.</param>
        /// <param name="state">State to be set for the media.</param>
        /// <returns><c>True</c> if value was set. <c>False</c> - otherwise</returns>
        public static bool SetMediaState(this ATCMeetingMemberDto member, ATCMeetingMediaType media, object id,
            ATCMeetingMediaState state)
        {
            if (member == null)
            {
                return false;
            }

            switch (media)
            {
                case ATCMeetingMediaType.Audio:
                    // Audio ids must be boxed ATGuid values. Any other type returns false before
                    // the id comparison.
                    if (id is not ATGuid)
                    {
                        return false;
                    }

                    // The state is applied only to the member whose audio/video id matches. An
                    // update for another media id is ignored and returns false.
                    if ((ATGuid?)id != member.MediaIdAudioVideo)
                    {
                        return false;
                    }

                    // The current mute state is passed as the fallback. A state that is not
                    // Connected therefore keeps the member's previous mute state and only clears
                    // isMuted.
                    member.AudioMuteState = state.GetAudioMuteState(member.AudioMuteState.GetValueOrDefault().Item2);
                    return true;

                case ATCMeetingMediaType.ScreenSharing:
                    // Screen sharing ids are (uri, endpoints) tuples. Only the uri part is
                    // compared with the member's id below.
                    if (!(id is ValueTuple<ATUri, string[]> screenSharingId))
                    {
                        return false;
                    }

                    if (screenSharingId.Item1 != member.MediaIdScreenSharing?.Item1)
                    {
                        return false;
                    }

                    // Members have no connecting state of their own, so Connecting is shown as
                    // Idle. Masked values not listed leave the state unchanged but still return
                    // true.
                    switch (state & ATCMeetingMediaState.MaskState)
                    {
                        case ATCMeetingMediaState.Disconnected:
                            member.ScreenSharingState = ATCMeetingScreenSharingMemberState.Disabled;
                            break;
                        case ATCMeetingMediaState.Idle:
                        case ATCMeetingMediaState.Connecting:
                            member.ScreenSharingState = ATCMeetingScreenSharingMemberState.Idle;
                            break;
                        case ATCMeetingMediaState.Connected:
                            member.ScreenSharingState = ATCMeetingScreenSharingMemberState.Connected;
                            break;
                    }

                    return true;
            }

            return false;
        }


        /// <summary>
        /// Finds media id key for the given <paramref name="media" /> to access room media id list.
        /// </summary>
        /// <param name="media">Media type to use</param>
        /// <param name="id">Raw id of the media with type <paramref name="media" />.</param>
        /// <returns>Tuple containing media type and media id initialized or normalized for media keys</returns>
        public static (ATCMeetingMediaType mediaType, object id) GetMediaIdKey(this ATCMeetingMediaType media, object id)
        {
            if (id == null)
            {
                return (media, null);
            }

            // Boxed ATGuid and DateTime ids are returned unboxed and boxed again, so the key keeps
            // the same value type.
            if (id is ATGuid)
            {
                return (media, ((ATGuid?)id).Value);
            }

            if (id is DateTime)
            {
                return (media, ((DateTime?)id).Value);
            }

            if (id is ValueTuple<ATUri, string[]>)
            {
                // Screen sharing keys use only the uri part, so ids with different endpoint lists
                // map to the same key. A null uri is normalized to ATUri.Empty.
                return (media, (((ATUri, string[])?)id).Value.Item1 ?? ATUri.Empty);
            }

            return (media, id);
        }

        /// <summary>
        /// Finds the member id and speaker id for screen sharing presenter.
        /// </summary>
        /// <param name="member">Member to validate speaker media id for.</param>
        /// <param name="mediaId">Speaker id to be found</param>
        /// <param name="mediaState">Media state to be checked.</param>
        /// <returns>
        /// <c>Null</c> if speaker of given media state is not available.<br />
        /// The member id and speaker id otherwise.
        /// </returns>
        public static (ATGuid memberId, string speakedId)? GetScreenSharingPresenter(this ATCMeetingMemberDto member,
            object mediaId, ATCMeetingMediaState mediaState)
        {
            // A presenter is reported only while the media state carries the MemberActive bit.
            if (member == null || (mediaState & ATCMeetingMediaState.MemberActive) == 0)
            {
                return null;
            }

            // The first endpoint string is taken as the speaker id. Ids with no endpoints, or ids
            // that are not screen sharing tuples, give null.
            if (mediaId is ValueTuple<ATUri, string[]> screenSharingId && screenSharingId.Item2 is { Length: > 0 })
            {
                return (member.Id, screenSharingId.Item2[0]);
            }

            return null;
        }

        /// <summary>
        /// Converts the given list of room members to array of pair of media types and media ids.
        /// </summary>
        /// <param name="room">The room to search media for</param>
        /// <param name="filter">Filter current operation to only given <paramref name="filter"/> media types.</param>
        /// <returns>Key value pair list of media types and media ids.</returns>
        public static (ATCMeetingMediaType mediaType, object id)[] ToMediaKeys(this ATCMeetingRoomDto room, ATCMeetingMediaType? filter = null)
        {
            if (room == null)
            {
                return EmptyMediaIds;
            }

            var mediaIds = new Lazy<List<(ATCMeetingMediaType mediaType, object id)>>();
            if (room.MediaIdAudioVideo != null)
            {
                // Unlike ToMediaIds, empty ids are left out, so the keys hold only media that
                // really exist.
                if (!room.MediaIdAudioVideo.Value.IsEmptyGuid)
                {
                    mediaIds.Value.Add((ATCMeetingMediaType.Audio, room.MediaIdAudioVideo.Value));
                }
            }

            if (room.MediaIdScreenSharing != null)
            {
                if (!room.MediaIdScreenSharing.Value.IsEmptyGuid)
                {
                    mediaIds.Value.Add((ATCMeetingMediaType.ScreenSharing, (room.MediaIdScreenSharing.Value)));
                }
            }

            if (room.MediaIdChat != null)
            {
                if (room.MediaIdChat.Value != DateTime.MinValue)
                {
                    mediaIds.Value.Add((ATCMeetingMediaType.Chat, room.MediaIdChat.Value));
                }
            }

            if (mediaIds.IsValueCreated)
            {
                return filter != null ? mediaIds.Value.Where(x => (x.mediaType & filter.Value) != 0).ToArray() : mediaIds.Value.ToArray();
            }

            return EmptyMediaIds;
        }

        /// <summary>
        /// Converts the given list of room members to array of pair of media types and media ids.
        /// </summary>
        /// <param name="member">The member to search media for</param>
        /// <param name="filter">Filter current operation to only given <paramref name="filter"/> media types.</param>
        /// <returns>Key value pair list of media types and media ids.</returns>
        public static (ATCMeetingMediaType mediaType, object id)[] ToMediaKeys(this ATCMeetingMemberDto member,
            ATCMeetingMediaType? filter = null)
        {
            if (member == null)
            {
                return EmptyMediaIds;
            }

            var mediaIds = new Lazy<List<(ATCMeetingMediaType mediaType, object id)>>();
            if (member.MediaIdAudioVideo != null)
            {
                if (!member.MediaIdAudioVideo.Value.IsEmptyGuid)
                {
                    mediaIds.Value.Add((ATCMeetingMediaType.Audio, member.MediaIdAudioVideo.Value));
                }
            }

            if (member.MediaIdScreenSharing != null)
            {
                // Only the uri part of the screen sharing id is used as the key. This matches
                // GetMediaIdKey.
                if (!ATUri.IsUriNullOrEmpty(member.MediaIdScreenSharing.Value.Item1))
                {
                    mediaIds.Value.Add((ATCMeetingMediaType.ScreenSharing, member.MediaIdScreenSharing.Value.Item1));
                }
            }

            if (member.MediaIdChat != null)
            {
                if (!ATUri.IsUriNullOrEmpty(member.MediaIdChat))
                {
                    mediaIds.Value.Add((ATCMeetingMediaType.Chat, member.MediaIdChat));
                }
            }

            if (mediaIds.IsValueCreated)
            {
                return filter != null ? mediaIds.Value.Where(x => (x.mediaType & filter.Value) != 0).ToArray() : mediaIds.Value.ToArray();
            }

            return EmptyMediaIds;
        }

        /// <summary>
        /// Converts the given list of room members to a list of media ids for the given type.
        /// </summary>
        /// <param name="members">The list of room members to search ids for.</param>
        /// <param name="type">The type of media to search ids for.</param>
        /// <returns>Media ids list to lookup for the members of the given type.</returns>
        public static object[] ToMediaKeys(this IEnumerable<ATCMeetingMemberDto> members, ATCMeetingMediaType type)
        {
            if (members == null || type == ATCMeetingMediaType.Empty)
            {
                return Array.Empty<object>();
            }

            // Multi-flag types are rejected, because each member yields ids of a single kind.
            if (!type.IsOnlyOneBitSet())
            {
                throw new ArgumentOutOfRangeException(nameof(type));
            }

            var mediaKeys = new Lazy<List<object>>();
            members.ForEach(member =>
            {
                // Video reads the shared audio/video id.
                if (type == ATCMeetingMediaType.Audio || type == ATCMeetingMediaType.Video)
                {
                    if (member.MediaIdAudioVideo != null)
                    {
                        if (!member.MediaIdAudioVideo.Value.IsEmptyGuid)
                        {
                            mediaKeys.Value.Add(member.MediaIdAudioVideo.Value);
                        }
                    }
                }

                if (type == ATCMeetingMediaType.ScreenSharing)
                {
                    if (member.MediaIdScreenSharing != null)
                    {
                        if (!ATUri.IsUriNullOrEmpty(member.MediaIdScreenSharing.Value.Item1))
                        {
                            mediaKeys.Value.Add(member.MediaIdScreenSharing.Value.Item1);
                        }
                    }
                }

                if (type == ATCMeetingMediaType.Chat)
                {
                    if (member.MediaIdChat != null)
                    {
                        if (!ATUri.IsUriNullOrEmpty(member.MediaIdChat))
                        {
                            mediaKeys.Value.Add(member.MediaIdChat);
                        }
                    }
                }
            });

            // Members with no matching id give an empty array, never null.
            return mediaKeys.IsValueCreated ? mediaKeys.Value.ToArray() : Array.Empty<object>();
        }

        /// <summary>
        /// Indicates whether a given media type is set to only one of the bit flags.
        /// </summary>
        /// <param name="media">The media type to check.</param>
        /// <returns><c>True</c> if media type is set to only one bit flag. <c>False</c> - otherwise</returns>
        public static bool IsOnlyOneBitSet(this ATCMeetingMediaType media)
        {
            // Clearing the lowest set bit leaves zero only for a single flag. For example, 4 & 3
            // is 0, so it is true; 6 & 5 is 4, so it is false. Empty is excluded because 0 & -1
            // would also give 0.
            return media != ATCMeetingMediaType.Empty && ((media & (media - 1)) == 0);
        }

        /// <summary>
        /// Converts media to its default.
        /// </summary>
        /// <param name="media">The media type to convert.</param>
        /// <returns>If <paramref name="media"/> is unset (<see cref="ATCMeetingMediaType.Empty"/>) set to <see cref="ATCMeetingMediaType.Audio"/>. The <paramref name="media"/> otherwise.</returns>
        public static ATCMeetingMediaType Default(this ATCMeetingMediaType media)
        {
            return media == ATCMeetingMediaType.Empty ? ATCMeetingMediaType.Audio : media;
        }

        /// <summary>
        /// Checks if the given option is used for the given media.
        /// </summary>
        /// <param name="option">The option to check.</param>
        /// <param name="media">The media to check.</param>
        /// <returns><c>True</c> of <paramref name="option"/> is used by media <paramref name="media"/>. False - otherwise</returns>
        public static bool IsUsedByMedia(this ATCMeetingOptionsDto option, ATCMeetingMediaType media)
        {
            if (option == null)
            {
                return false;
            }

            // Any bit shared with UpdateMedia marks the option as used for that media. The checks
            // below look only at the option's content for single media types.
            if ((option.UpdateMedia & media) != 0)
            {
                return true;
            }

            switch (media)
            {
                case ATCMeetingMediaType.ScreenSharing:
                    return option.ScreenSharingPresenter != null || option.ScreenSharingEndpoints != null;
                case ATCMeetingMediaType.Chat:
                    return option.ChatMessage != null;
            }

            return false;
        }

        /// <summary>
        /// Gets the audio mute state of <paramref name="role"/> for the given <paramref name="room"/>.
        /// </summary>
        /// <param name="room">The room may contain required audio mute states for the roles.</param>
        /// <param name="role">The role that may have audio mute state in the room</param>
        /// <returns>The preset audio mute state from the room for the given role if found. <c>Null</c> otherwise.</returns>
        public static (bool? isMuted, ATCMeetingAudioMuteMemberState state)? GetAudioMuteStateOnJoin(
            this ATCMeetingRoomDto room, ATCMeetingMemberRole role)
        {
            // Null or empty settings mean no preset. When a role appears more than once, the first
            // entry wins.
            if ((room?.ModeratorAudioMuteOnJoin?.Length ?? 0) == 0)
            {
                return null;
            }

            for (var i = 0; i < room.ModeratorAudioMuteOnJoin.Length; i++)
            {
                if (room.ModeratorAudioMuteOnJoin[i].Role == role)
                {
                    // isMuted is left null, since only the moderator mute state is preset and not
                    // the live media state.
                    return (null,
                        room.ModeratorAudioMuteOnJoin[i].MuteOnJoin
                            ? ATCMeetingAudioMuteMemberState.MutedAndLockedByModerator
                            : ATCMeetingAudioMuteMemberState.MutedByModerator);
                }
            }

            return null;
        }

        public static (bool? isMuted, ATCMeetingAudioMuteMemberState state) GetAudioMuteState(
            this ATCMeetingMediaState mediaState,
            ATCMeetingAudioMuteMemberState state = ATCMeetingAudioMuteMemberState.Unmuted)
        {
            // The mute flag is known only when the masked state is Connected. In every other state
            // isMuted is null and the passed-in state is returned unchanged.
            bool? isMuted = ((mediaState & ATCMeetingMediaState.MaskState) != ATCMeetingMediaState.Connected)
                ? default(bool?)
                : (mediaState & ATCMeetingMediaState.MemberMuted) == ATCMeetingMediaState.MemberMuted;

            if (isMuted != null)
            {
                if (isMuted.Value)
                {
                    state = ATCMeetingAudioMuteMemberState.MutedByMember;

                    // Checked in order of strength: locked by moderator first, then muted by
                    // moderator, then muted by system. A muted state with none of these bits stays
                    // MutedByMember.
                    if ((mediaState & ATCMeetingMediaState.MemberMutedAndLockedByModerator) != 0)
                    {
                        state = ATCMeetingAudioMuteMemberState.MutedAndLockedByModerator;
                    }
                    else if ((mediaState & ATCMeetingMediaState.MemberMutedByModerator) != 0)
                    {
                        state = ATCMeetingAudioMuteMemberState.MutedByModerator;
                    }
                    else if ((mediaState & ATCMeetingMediaState.MemberMutedBySystem) != 0)
                    {
                        state = ATCMeetingAudioMuteMemberState.MutedBySystem;
                    }
                }
                else
                {
                    state = ATCMeetingAudioMuteMemberState.Unmuted;
                }
            }

            return (isMuted, state);
        }

        /// <summary>
        /// Update member media data from the given options
        /// </summary>
        /// <param name="member">Member to be updates</param>
        /// <param name="options">Options containing information for member to be updated.</param>
        /// <returns>Updated member.</returns>
        public static ATCMeetingMemberDto TransferMediaData(this ATCMeetingMemberDto member, ATCMeetingOptionsDto[] options)
        {
            if (member == null)
            {
                return null;
            }

            // Both values are always overwritten from the options of this member.
            member.MediaIdAudioVideo = options.GetFirstKeyObject<ATGuid?>(
                nameof(member.MediaIdAudioVideo), ATCMeetingOptionType.Member, member.Id);
            member.AudioMuteState = options.GetFirstKeyObject<(bool? isMute, ATCMeetingAudioMuteMemberState state)?>(
                nameof(member.AudioMuteState), ATCMeetingOptionType.Member, member.Id);
            return member;
        }

        #endregion

        #region --------- Common extensions ---------------------------

        /// <summary>
        /// Kept apart from Combine because it uses yield return. The argument checks in Combine
        /// then run as soon as Combine is called, not on the first MoveNext of the result. Pairing
        /// stops at the end of the shorter sequence, so extra items in the longer one are dropped
        /// without an error. For example, three sources and two results give two pairs.
        /// </summary>
        private static IEnumerable<(T1 source, T2 result)> CombineIterator<T1, T2>(IEnumerable<T1> source, IEnumerable<T2> result)
        {
            using IEnumerator<T1> sourceEnumerator = source.GetEnumerator();
            using IEnumerator<T2> resultEnumerator = result.GetEnumerator();
            // Both enumerators are advanced before each pair is yielded. A pair is produced only
            // when both sides still have an item.
            bool sourceMove = sourceEnumerator.MoveNext();
            bool resultMove = resultEnumerator.MoveNext();
            while (sourceMove && resultMove)
            {
                yield return (sourceEnumerator.Current, resultEnumerator.Current);
                sourceMove = sourceEnumerator.MoveNext();
                resultMove = resultEnumerator.MoveNext();
            }
        }

        /// <summary>
        /// Pairs items of source and result by position. A null argument throws here, eagerly, and
        /// not when the sequence is enumerated.
        /// </summary>
        public static IEnumerable<(T1 source, T2 result)> Combine<T1, T2>(this IEnumerable<T1> source, IEnumerable<T2> result)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            return CombineIterator(source, result);
        }

        #endregion

        #region --------- Constants ---------------------------

        /// <summary>
        /// All media types.
        /// </summary>
        private const ATCMeetingMediaType MediaTypeAll = ATCMeetingMediaType.All;

        /// <summary>
        /// Used to present an empty array of key value pairs for eg. media member ids of room and members.
        /// E.g. for empty room.
        /// </summary>
        private static readonly (ATCMeetingMediaType mediaType, object id)[] EmptyMediaIds =
            Array.Empty<(ATCMeetingMediaType mediaType, object id)>();

        #endregion
    }
}
